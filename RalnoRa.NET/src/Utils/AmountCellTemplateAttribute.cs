/*
 * Attributes that tell the grid how to render a column. Each gives a template key through
 * DataTemplate and settings through Parameters, and some also give a right alignment. The amount
 * attributes keep their settings in a parameters object they own, and their public properties read
 * and write that same object. Parameters therefore shows whatever was set by constructor arguments
 * or by named properties in the attribute usage. The sensitive-data attribute hands its parameters
 * to the base constructor, and the mask attribute uses the mask string itself as its parameters.
 */
using System;

namespace RalnoRa.Utils
{
    //attribute: Template | Properties
    //cell_amount | CurrencyField
    //cell_amount | CurrencyField, IsPrice

    public class AmountWithCurrencyFieldCellTemplateAttribute : CellTemplateAttribute
    {
        /// <summary>
        /// The currency field names another property of the row whose value supplies the currency
        /// for this amount (the report library calls it currencyPropertyName).
        /// </summary>
        public AmountWithCurrencyFieldCellTemplateAttribute(string currencyField = null, string currencyPropertyName = null) : base(isCellTemplate: true)
        {
            // currencyField wins when both are given: ("Cur", "X") gives "Cur", while (null, "X")
            // gives "X". If both are null, CurrencyField stays null.
            this._parameters.CurrencyField = currencyField ?? currencyPropertyName;
        }

        private const string _dataTemplate = "cell_amount_w_currencyField";
        public override string DataTemplate { get { return _dataTemplate; } }

        public override object Parameters { get { return _parameters; } }

        public override ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get
            {
                return ColumnHorizontalContentAlignment.Right;
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so _parameters already exists
        /// when the constructor writes CurrencyField.
        /// </summary>
        private AmountCellTemplateParameters _parameters = new AmountCellTemplateParameters();
        /// <summary>
        /// The setter writes through to the object Parameters returns, so a named argument in an
        /// attribute usage changes what consumers read.
        /// </summary>
        public string CurrencyField { get { return this._parameters.CurrencyField; } set { this._parameters.CurrencyField = value; } }

        public bool IsPrice
        {
            get { return this._parameters.IsPrice; }
            set { this._parameters.IsPrice = value; }
        }
    }

    public class AmountWithDebitCreditCellTemplateAttribute : CellTemplateAttribute
    {
        /// <summary>
        /// Defaults label positive balances "D" and negative ones "C"; IsPrice stays false unless
        /// set as a named property.
        /// </summary>
        public AmountWithDebitCreditCellTemplateAttribute(string p = "D", string n = "C") : base(isCellTemplate: true)
        {
            this._parameters.PositiveBalanceLabel = p;
            this._parameters.NegativeBalanceLabel = n;
        }

        public AmountWithDebitCreditCellTemplateAttribute(string p, string n, bool isPrice) : base(isCellTemplate: true)
        {
            this._parameters.IsPrice = isPrice;
            this._parameters.PositiveBalanceLabel = p;
            this._parameters.NegativeBalanceLabel = n;
        }

        private const string _dataTemplate = "cell_amount_with_credit_debit";
        public override string DataTemplate { get { return _dataTemplate; } }

        /// <summary>
        /// Declared after the constructors but initialized before their bodies run, so the label
        /// assignments above never hit null.
        /// </summary>
        private AmountWithDebitCreditCellTemplateParameters _parameters = new AmountWithDebitCreditCellTemplateParameters();
        public override object Parameters { get { return _parameters; } }

        public override ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get
            {
                return ColumnHorizontalContentAlignment.Right;
            }
        }

        /// <summary>
        /// CurrencyField and IsPrice come from AmountCellTemplateParameters, which the debit/credit
        /// parameters inherit.
        /// </summary>
        public string CurrencyField { get { return this._parameters.CurrencyField; } set { this._parameters.CurrencyField = value; } }
        public bool IsPrice { get { return this._parameters.IsPrice; } set { this._parameters.IsPrice = value; } }

        public string PositiveBalanceLabel
        {
            get { return this._parameters.PositiveBalanceLabel; }
            set { this._parameters.PositiveBalanceLabel = value; }
        }

        public string NegativeBalanceLabel
        {
            get { return this._parameters.NegativeBalanceLabel; }
            set { this._parameters.NegativeBalanceLabel = value; }
        }
    }

    #region SensitiveData
    public class SensitiveDataCellTemplateAttribute : CellTemplateAttribute
    {
        public SensitiveDataCellTemplateAttribute(Type dataType = null, string property = null, bool ignoreAsSensitive = false)
            // BinaryFile is Base type, property is propertyName to be masked, ignoreAsSensitive says whether we should try data masking (IAccessor is implemented on the client side of application)
            : base(new SensitiveDataParameters(dataType, property, ignoreAsSensitive))
        {
        }

        /// <summary>
        /// This overload always passes ignoreAsSensitive as false and also sets EntityProperty
        /// through an object initializer.
        /// </summary>
        public SensitiveDataCellTemplateAttribute(Type dataType, string property, string entityProperty)
            : base(new SensitiveDataParameters(dataType, property, false) { EntityProperty = entityProperty })
        {
        }


        /// <summary>
        /// Returns an empty key, not null; the key comes from none of the template names used by
        /// the other attributes.
        /// </summary>
        public override string DataTemplate
        {
            get { return ""; }
        }

    }
    #endregion

    public class MaskCellTemplateAttribute : CellTemplateAttribute
    {
        /// <summary>
        /// Alignment defaults to Right; the mask string is stored as-is and returned directly as
        /// Parameters.
        /// </summary>
        public MaskCellTemplateAttribute(string mask, ColumnHorizontalContentAlignment horizontalContentAlignment = ColumnHorizontalContentAlignment.Right)
        {
            this._parameters = mask;
            this._horizontalContentAlignment = horizontalContentAlignment;
        }

        private const string _dataTemplate = "cell_mask";
        public override string DataTemplate { get { return _dataTemplate; } }

        private string _parameters;
        public override object Parameters { get { return _parameters; } }

        private ColumnHorizontalContentAlignment _horizontalContentAlignment;
        public override ColumnHorizontalContentAlignment HorizontalContentAlignment { get { return _horizontalContentAlignment; } }
    }
}
