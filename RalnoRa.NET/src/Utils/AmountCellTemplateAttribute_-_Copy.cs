/*
 * Plain parameter holders and more cell-template attributes for amounts, quantities, dates,
 * percentages, int-to-bool values, object display properties, PIT/RMA links, images and
 * extendable-object fields. Attributes give a template key through DataTemplate and usually a
 * parameters object through Parameters, and their properties write through to that object.
 * DateCellTemplateAttribute picks one of three keys in its constructor from its flags. Most
 * holders are simple get/set. QuantityCellTemplateParameters takes its default decimal places from
 * the current thread culture and ignores negative values.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public class AmountCellTemplateParameters
    {
        private string _currencyField;
        public string CurrencyField
        {
            get { return _currencyField; }
            set { _currencyField = value; }
        }

        private bool _isPrice;
        public bool IsPrice
        {
            get { return _isPrice; }
            set { _isPrice = value; }
        }
    }

    public class QuantityCellTemplateParameters
    {
        /// <summary>
        /// Read once, from the culture of the thread that builds the object, for example 2 under
        /// en-US. A later culture change does not update it.
        /// </summary>
        private int _decimalPlaces = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalDigits;

        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                // A negative value is ignored and the previous value is kept: setting -1 after the
                // default of 2 leaves 2. Zero is accepted.
                if (value >= 0) _decimalPlaces = value;
            }
        }

        /// <summary>
        /// Stays NotDefined unless QuantityCellTemplateAttribute is given a document type.
        /// </summary>
        private EDocumentType _documentType = EDocumentType.NotDefined;

        public EDocumentType DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; }
        }
    }

    public class ObjectDisplayPropertyParameters
    {
        private string _propName;

        public ObjectDisplayPropertyParameters(string propName)
        {
            this._propName = propName;
        }

        public string PropName
        {
            get { return _propName; }
        }

    }

    /// <summary>
    /// Inherits CurrencyField and IsPrice, so the debit/credit attribute can expose both alongside
    /// its two labels.
    /// </summary>
    public class AmountWithDebitCreditCellTemplateParameters : AmountCellTemplateParameters
    {

        private string _positiveBalanceLabel;
        public string PositiveBalanceLabel
        {
            get { return _positiveBalanceLabel; }
            set { _positiveBalanceLabel = value; }
        }


        private string _negativeBalanceLabel;
        public string NegativeBalanceLabel
        {
            get { return _negativeBalanceLabel; }
            set { _negativeBalanceLabel = value; }
        }
    }

    public class ExtendableObjectParameters
    {
        private string _path;
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        private string _tableName;
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        private string _fieldName;
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        private Type _fieldType;
        public Type FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        /// <summary>
        /// Left at the enum's default value unless the extendable-object attribute sets it, which
        /// its constructor always does.
        /// </summary>
        private ExtraFieldFormatType _formatType;
        public ExtraFieldFormatType FormatType
        {
            get { return _formatType; }
            set { _formatType = value; }
        }
    } 

    /// <summary>
    /// What an amount column holds: a total amount or a unit price.
    /// </summary>
    public enum AmountType
    {
        Amount,
        Price
    }

    /// <summary>
    /// Amount column attribute; its constructors set at most one of IsPrice or the decimal places,
    /// while CurrencyField and IsPrice can also be set as named properties.
    /// </summary>
    public class AmountCellTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_amount";
        public AmountCellTemplateAttribute() { }
        public AmountCellTemplateAttribute(bool isPrice)
        {
            this._parameters.IsPrice = isPrice;
        }

        /// <summary>
        /// An amount column of the given kind: a Price column is shown as a price (IsPrice).
        /// </summary>
        public AmountCellTemplateAttribute(AmountType amountType)
        {
            // Only AmountType.Price sets IsPrice to true; Amount leaves it false.
            this._parameters.IsPrice = amountType == AmountType.Price;
        }

        public AmountCellTemplateAttribute(int decimalPlaces)
        {
            // Decimal places are kept on the attribute, not in the parameters object, so a
            // consumer using only Parameters never sees them and must read DecimalPlaces.
            this._decimalPlaces = decimalPlaces;
        }

        public override string DataTemplate { get { return _dataTemplate; } }

        private AmountCellTemplateParameters _parameters = new AmountCellTemplateParameters();
        public override object Parameters { get { return _parameters; } }

        public override ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get
            {
                return ColumnHorizontalContentAlignment.Right;
            }
        }

        public string CurrencyField { get { return this._parameters.CurrencyField; } set { this._parameters.CurrencyField = value; } }

        public bool IsPrice
        {
            get { return this._parameters.IsPrice; }
            set { this._parameters.IsPrice = value; }
        }

        /// <summary>
        /// Stays -1 for every constructor except the int one; DecimalPlaces has no setter, so that
        /// constructor is the only way to change it.
        /// </summary>
        private int _decimalPlaces = -1;
        public int DecimalPlaces
        {
            get
            {
                return this._decimalPlaces;
            }
        }
    }


    public class QuantityCellTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_quantity";
        public override string DataTemplate { get { return _dataTemplate; } }

        private QuantityCellTemplateParameters _parameters = new QuantityCellTemplateParameters();

        public override object Parameters { get { return _parameters; } }

        public override ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get
            {
                return ColumnHorizontalContentAlignment.Right;
            }
        }

        public QuantityCellTemplateAttribute() { }

        public QuantityCellTemplateAttribute(EDocumentType documentType)
        {
            // Goes through the property, so the value lands in the shared parameters object.
            this.DocumentType = documentType;
        }


        /// <summary>
        /// Passes straight to the parameters setter, so negative values are ignored there.
        /// </summary>
        public int DecimalPlaces { get => _parameters.DecimalPlaces; set => _parameters.DecimalPlaces = value; }

        public EDocumentType DocumentType { get => _parameters.DocumentType; set => _parameters.DocumentType = value; }
    }

    public class DateCellTemplateAttribute : CellTemplateAttribute
    {

        /// <summary>
        /// Not const because the constructor may replace the key.
        /// </summary>
        private string _dataTemplate = "cell_date";
        /// <summary>
        /// JustTimeValue only takes effect when isDateTime is true; a date-only column always uses
        /// "cell_date". The report library names the same choices otherwise: isHour is
        /// JustTimeValue, withTime is isDateTime, withDays false (with time) shows the time alone,
        /// and timeVisibility false shows the date alone.
        /// </summary>
        public DateCellTemplateAttribute(bool isDateTime = false, bool JustTimeValue = false, bool isHour = false,
            bool withTime = false, bool withDays = true, bool timeVisibility = true)
        {
            // Traces: isDateTime gives "cell_dateTime"; isDateTime with isHour gives
            // "cell_dateTime2"; withTime with withDays false gives "cell_dateTime2"; isDateTime
            // with timeVisibility false stays "cell_date".
            if ((isDateTime || withTime) && timeVisibility)
            {
                _dataTemplate = "cell_dateTime";
                if (JustTimeValue || isHour || !withDays)
                {
                    _dataTemplate = "cell_dateTime2";
                }
            }
        }
        public override string DataTemplate { get { return _dataTemplate; } }
    }
    public class PercentageCellTemplateAttribute : CellTemplateAttribute
    {
        public override string DataTemplate { get { return _dataTemplate; } }

        private string _dataTemplate = "cell_tax";
    }
    public class PercentageCompletedCellTemplateAttribute : CellTemplateAttribute
    {
        public override string DataTemplate { get { return _dataTemplate; } }

        private string _dataTemplate = "cell_percentage_completed";
    }

    /// <summary>
    /// Recibe un número y lo transforma en true o false
    /// </summary>
    public class IntToBoolCellTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_int_to_bool";
        public override string DataTemplate { get { return _dataTemplate; } }
        public IntToBoolCellTemplateAttribute() { }
    }

    public class ObjectDisplayPropertyCellTemplateAttribute : CellTemplateAttribute
    {
        private ObjectDisplayPropertyParameters _parameters;

        public ObjectDisplayPropertyCellTemplateAttribute(string propName)
        {
            // A null or empty name leaves Parameters null, and DataTemplate is always null for
            // this attribute.
            if (!string.IsNullOrEmpty(propName))
                this._parameters = new ObjectDisplayPropertyParameters(propName);
            else
                this._parameters = null;
        }

        public override string DataTemplate
        {
            get
            {
                return null;
            }
        }
        public override object Parameters
        {
            get
            {
                return this._parameters;
            }
        }
    }

    public class PITorRMALinkCellTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_PitOrRmaLink";
        private Type _parameters;

        /// <summary>
        /// Parameters is the Type object itself: Intervention when isPIT is true, otherwise RMA.
        /// </summary>
        public PITorRMALinkCellTemplateAttribute(bool isPIT)
        {
            if (isPIT)
                this._parameters = typeof(Intervention);
            else
                this._parameters = typeof(RMA);
        }

        public override string DataTemplate
        {
            get
            {
                return _dataTemplate;
            }
        }
        public override object Parameters
        {
            get
            {
                return this._parameters;
            }
        }
    }

    public class ImageTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_image";
        private bool _isCellTemplate;
        private object _parameters;

        /// <summary>
        /// This constructor leaves _parameters null, while the Type constructor leaves
        /// _isCellTemplate false, so each overload sets only one of the two.
        /// </summary>
        public ImageTemplateAttribute(bool isCellTemplate)
        {
            this._isCellTemplate = isCellTemplate;
        }

        public ImageTemplateAttribute(Type type)
        {
            _parameters = type;
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override string DataTemplate
        {
            get
            {
                return _dataTemplate;
            }
        }

        public override object Parameters
        {
            get
            {
                return _parameters;
            }
        }
    }

    public class ExtendableObjectCellTemplateAttribute : CellTemplateAttribute
    {
        public ExtendableObjectCellTemplateAttribute(string path, string tableName, string fieldName, Type fieldType, Type classType, ExtraFieldFormatType formatType)
        {
            this._parameters.Path = path;
            this._parameters.TableName = tableName;
            this._parameters.FieldName = fieldName;
            this._parameters.FieldType = fieldType;
            this._parameters.FormatType = formatType;

            // Value-type fields such as int, decimal or DateTime are right-aligned; others keep
            // the enum's default value. A null fieldType throws NullReferenceException here, after
            // the parameters have already been filled.
            if (fieldType.IsValueType)
            {
                _contentAlignment = ColumnHorizontalContentAlignment.Right;
            }
        }

        private const string _dataTemplate = "cell_extendableObject_customValue";
        private ColumnHorizontalContentAlignment _contentAlignment;

        public override string DataTemplate { get { return _dataTemplate; } }

        public override object Parameters { get { return _parameters; } }

        public override ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get
            {
                return _contentAlignment;
            }
        }

        /// <summary>
        /// Its initializer runs before the constructor body, so the assignments at the top of the
        /// constructor have an object to write to.
        /// </summary>
        private ExtendableObjectParameters _parameters = new ExtendableObjectParameters();
    }
}
