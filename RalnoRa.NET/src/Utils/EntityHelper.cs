/*
 * Defines attributes that give a grid column a data template name through DataTemplate and a
 * parameter object through Parameters. Entity-link attributes pack their constructor arguments
 * into an EntityLinkParameters object. Enum attributes pass the enum type, alone or wrapped. List
 * attributes copy a list of entities into ListCellTemplateAttributeParameters, which finds the Id
 * and display properties by reflection and turns a stored id into display text in GetValue. The
 * search and dictionary parameter classes follow the same pattern, with a presenter or a
 * dictionary as the source. Type must be set before Value or Display, because their setters look
 * up properties on it.
 */
using System;
using System.Linq;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Property bag whose filled members depend on which EntityLinkCellTemplateAttribute
    /// constructor built it; members a constructor does not set keep their defaults, null for the
    /// strings and types and false for LockView.
    /// </summary>
    public class EntityLinkParameters
    {
        /// <summary>
        /// Text the cell shows when it links to nothing.
        /// </summary>
        public string NullText { get; set; }
        /// <summary>
        /// The built-in constructors set at most one of EntityLinkType, EntityLinkTypeField and
        /// DocumentTypeField; only the constructor that takes a ready-made EntityLinkParameters can
        /// mix them.
        /// </summary>
        public Type EntityLinkType { get; set; }
        public string EntityLinkTypeField { get; set; }
        public string DocumentTypeField { get; set; }
        public DocTypeField DocumentFieldType { get; set; }

        /// <summary>
        /// The linked record is named either by the pair SerieIdField and NumberField or by
        /// KeyIdField (or EntityField); no built-in constructor sets both the pair and KeyIdField.
        /// </summary>
        public string SerieIdField { get; set; }
        public string NumberField { get; set; }
        public string KeyIdField { get; set; }

        /// <summary>
        /// Set only by the entityLinkTypeField constructor when isKeyId is false, and then in place
        /// of KeyIdField.
        /// </summary>
        public string EntityField { get; set; }

        /// <summary>
        /// Only the entityLinkTypeField constructor sets this; every other constructor leaves it
        /// false.
        /// </summary>
        public bool LockView { get; set; }

    }

    /// <summary>
    /// Always reports the "cell_entityLink" template and hands its EntityLinkParameters object out
    /// unchanged as Parameters.
    /// </summary>
    public class EntityLinkCellTemplateAttribute : LinkCellTemplateAttribute
    {
        const string _dataTemplate = "cell_entityLink";

        EntityLinkParameters _parameters;

        /// <summary>
        /// With keyIdField omitted, KeyIdField stays null and only EntityLinkType is set.
        /// </summary>
        public EntityLinkCellTemplateAttribute(Type entityLinkType, string keyIdField = null)
        {
            _parameters = new EntityLinkParameters
            {
                EntityLinkType = entityLinkType,
                KeyIdField = keyIdField
            };
        }

        /// <summary>
        /// isKeyId decides where entityField lands. For example, ("TypeField", "Customer", isKeyId:
        /// false) gives EntityField = "Customer" with KeyIdField null, while the default isKeyId:
        /// true puts "Customer" in KeyIdField instead.
        /// </summary>
        public EntityLinkCellTemplateAttribute(string entityLinkTypeField, string entityField = null, bool isKeyId = true, bool lockView = false)
        {
            if(isKeyId)
            {
                _parameters = new EntityLinkParameters()
                {
                    EntityLinkTypeField = entityLinkTypeField,
                    KeyIdField = entityField,
                    LockView = lockView,
                };
            }
            else
            {
                _parameters = new EntityLinkParameters()
                {
                    EntityLinkTypeField = entityLinkTypeField,
                    EntityField = entityField,
                    LockView = lockView,
                };
            }
            
        }

        /// <summary>
        /// The document type comes from a field named by documentTypeField, and the record is found
        /// by a single key field.
        /// </summary>
        public EntityLinkCellTemplateAttribute(string documentTypeField, DocTypeField documentFieldType, string keyIdField)
        {
            _parameters = new EntityLinkParameters
            {
                DocumentTypeField = documentTypeField,
                KeyIdField = keyIdField,
                DocumentFieldType = documentFieldType
            };
        }

        /// <summary>
        /// Same document type source as the constructor above, but the record is found by series
        /// and number fields instead of a key field.
        /// </summary>
        public EntityLinkCellTemplateAttribute(string documentTypeField, DocTypeField documentFieldType, string serieIdField, string numberField)
        {
            _parameters = new EntityLinkParameters
            {
                DocumentTypeField = documentTypeField,
                DocumentFieldType = documentFieldType,
                SerieIdField = serieIdField,
                NumberField = numberField
            };
        }

        /// <summary>
        /// Fixed linked type together with a series and number pair; KeyIdField stays null.
        /// </summary>
        public EntityLinkCellTemplateAttribute(Type entityLinkType, DocTypeField documentFieldType, string serieIdField, string numberField)
        {
            _parameters = new EntityLinkParameters
            {
                EntityLinkType = entityLinkType,
                DocumentFieldType = documentFieldType,
                SerieIdField = serieIdField,
                NumberField = numberField
            };
        }

        /// <summary>
        /// The caller's object is stored by reference, so later changes by the caller or through
        /// NullText act on the same object. If parameters is null, Parameters returns null and
        /// reading or writing NullText throws NullReferenceException.
        /// </summary>
        public EntityLinkCellTemplateAttribute(EntityLinkParameters parameters)
        {
            _parameters = parameters;
        }


        public override string DataTemplate
        {
            get { return _dataTemplate; }
        }

        public override object Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Text the cell shows when it links to nothing (travels in Parameters).
        /// </summary>
        public string NullText
        {
            get { return _parameters.NullText; }
            // When NullText is given as a named attribute argument, it is assigned after the
            // constructor has run, so _parameters already exists for the built-in constructors.
            set { _parameters.NullText = value; }
        }
    }

    /// <summary>
    /// Read-only pair handed to the "cell_enum" template: the enum type and the propertyIsInt flag
    /// as given to EnumCellTemplateAttribute.
    /// </summary>
    public class EnumCellTemplateAttributeParameters
    {
        Type _enum;
        bool _propertyIsInt;

        public EnumCellTemplateAttributeParameters(Type myenum, bool propertyIsInt)
        {
            _enum = myenum;
            _propertyIsInt = propertyIsInt;
        }

        public Type Enum
        {
            get
            {
                return _enum;
            }
        }

        public bool PropertyIsInt
        {
            get
            {
                return _propertyIsInt;
            }
        }
    }

    /// <summary>
    /// Reports "cell_enum" and its parameters only when an enum type is given. With a null type,
    /// DataTemplate and Parameters stay null, but the grouping and filtering flags are still set.
    /// </summary>
    public class EnumCellTemplateAttribute : CellTemplateAttribute
    {

        string _dataTemplate = null;

        EnumCellTemplateAttributeParameters _parameters = null;
        bool _isCellTemplate = false;

        /// <summary>
        /// The defaults make the column groupable and filterable, not a cell template, and treat
        /// the property as an int.
        /// </summary>
        public EnumCellTemplateAttribute(Type myenum, bool isCellTemplate = false, bool propertyIsInt = true, bool isGroupable = true, bool isFilterable = true)
        {
            IsGroupable = isGroupable;
            IsFilterable = isFilterable;
            // This null check decides whether the attribute names a template at all.
            if(myenum != null)
            {
                _dataTemplate = "cell_enum";
                _parameters = new EnumCellTemplateAttributeParameters(myenum, propertyIsInt);
            }
            _isCellTemplate = isCellTemplate;
        }

        public override string DataTemplate
        {
            get
            {
                return _dataTemplate;
            }
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Whether the grid may group by the column (true unless the attribute says otherwise).
        /// </summary>
        public bool IsGroupable { get; private set; }

        /// <summary>
        /// Whether the grid may filter the column (true unless the attribute says otherwise).
        /// </summary>
        public bool IsFilterable { get; private set; }
    }

    /// <summary>
    /// Unlike EnumCellTemplateAttribute, Parameters is the enum Type itself rather than a wrapper,
    /// and IsCellTemplate defaults to true.
    /// </summary>
    public class EnumObjectCellTemplateAttribute : CellTemplateAttribute
    {

        string _dataTemplate = null;

        Type _enum = null;
        bool _isCellTemplate = false;

        public EnumObjectCellTemplateAttribute(Type myenum, bool isCellTemplate = true)
        {
            if(myenum != null)
            {
                _dataTemplate = "cell_enumObject";
                _enum = myenum;
            }
            _isCellTemplate = isCellTemplate;
        }

        public override string DataTemplate
        {
            get
            {
                return _dataTemplate;
            }
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get { return _enum; }
        }
    }

    /// <summary>
    /// Same shape as EnumObjectCellTemplateAttribute, but it uses the "cell_enumBitwise" template
    /// and IsCellTemplate defaults to false.
    /// </summary>
    public class EnumBitwiseCellTemplateAttribute : CellTemplateAttribute
    {

        string _dataTemplate = null;

        Type _enum = null;
        bool _isCellTemplate = false;

        public EnumBitwiseCellTemplateAttribute(Type myenum, bool isCellTemplate = false)
        {
            if(myenum != null)
            {
                _dataTemplate = "cell_enumBitwise";
                _enum = myenum;
            }
            _isCellTemplate = isCellTemplate;
        }

        public override string DataTemplate
        {
            get
            {
                return _dataTemplate;
            }
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get { return _enum; }
        }
    }

    /// <summary>
    /// Typed front end that copies a List&lt;T&gt; into the untyped List, binds Value to "Id" and
    /// Display to "Description" (or the given field), and records typeof(T) for the reflection
    /// lookups.
    /// </summary>
    public class ListCellTemplateAttributeParameters<T> : ListCellTemplateAttributeParameters
    {

        /// <summary>
        /// A null list becomes an empty list, so GetValue then returns an empty string for any id
        /// that converts.
        /// </summary>
        public ListCellTemplateAttributeParameters() : this (null, null, null) { }
        public ListCellTemplateAttributeParameters(System.Collections.Generic.List<T> list) : this(list, null, "Description") {}
        public ListCellTemplateAttributeParameters(System.Collections.Generic.List<T> list, string dataTemplate) : this(list, dataTemplate, "Description") { }
        /// <summary>
        /// The list with its "Description" shown; matchByObject compares the cell value with the
        /// list's objects themselves instead of their Id.
        /// </summary>
        public ListCellTemplateAttributeParameters(System.Collections.Generic.List<T> list, bool matchByObject) : this(list, null, "Description")
        {
            // Assigned after the chained constructor has filled List, Display and Value.
            MatchByObject = matchByObject;
        }

        public ListCellTemplateAttributeParameters(System.Collections.Generic.List<T> list, string dataTemplate, string descriptionField)
        {
            // The copy is a new List<object>, so items added to or removed from the source list
            // later do not show in List, although the items themselves are the same objects.
            var tmp = list == null ? new System.Collections.Generic.List<object>() : list.Select(x => (object)x).ToList();
            // Must come before Display and Value are set: their setters call _type.GetProperty,
            // and with Type still null they would throw NullReferenceException.
            Type = typeof(T);
            // A null, empty or whitespace field name falls back to "Description".
            if (string.IsNullOrWhiteSpace(descriptionField))
                descriptionField = "Description";
            List = tmp;
            Display = descriptionField;
            // If T has no public property named Id, ValueProp stays null and every GetValue call
            // returns null through its catch.
            Value = "Id";
            DataTemplate = dataTemplate;
        }
    }

    /// <summary>
    /// Holds the entity list plus cached PropertyInfo objects for the value and display members;
    /// GetValue uses them to turn a stored id into display text.
    /// </summary>
    public abstract class ListCellTemplateAttributeParameters
    {

        bool _matchByObject = false;
        Type _type;
        System.Collections.Generic.List<object> _list;
        string _value;
        string _display;

        /// <summary>
        /// Cached lookups refreshed on every Value or Display assignment, so GetValue does not
        /// search the type on each call.
        /// </summary>
        System.Reflection.PropertyInfo _valueProp;
        System.Reflection.PropertyInfo _displayProp;

        public bool MatchByObject
        {
            get
            {
                return _matchByObject;
            }
            set
            {
                _matchByObject = value;
            }
        }

        public Type Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public System.Collections.Generic.List<object> List
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
            }
        }

        public string DataTemplate
        {
            get;
            set;
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // GetProperty returns null when Type has no public instance property of that name.
                // It throws ArgumentNullException for a null name and AmbiguousMatchException when
                // the name matches more than one property.
                _valueProp = _type.GetProperty(_value);
            }
        }

        public System.Reflection.PropertyInfo ValueProp
        {
            get
            {
                return _valueProp;
            }
        }

        public string Display
        {
            get
            {
                return _display;
            }
            set
            {
                _display = value;
                // Object initializers such as { Display = "Name" } run after the constructor, so
                // they rebind DisplayProp from Description to Name.
                _displayProp = _type.GetProperty(_display);
            }
        }
        public System.Reflection.PropertyInfo DisplayProp
        {
            get
            {
                return _displayProp;
            }
        }

        /// <summary>
        /// Converts the id to the Value property's type, finds the one list item whose value equals
        /// it, and returns that item's display text. For example, with items (Id 1, "Cash") and (Id
        /// 2, "Card") and an int Id, valueId 2L converts to 2 and gives "Card", while 5 gives "". A
        /// null valueId throws inside the try for a value-type Id, so it gives null; for a
        /// reference-type Id it gives "".
        /// </summary>
        public string GetValue(object valueId)
        {
            try
            {
                // Convert.ChangeType needs valueId to implement IConvertible unless it already has
                // the target type; otherwise it throws InvalidCastException, which becomes a null
                // result.
                var convertedValueId = Convert.ChangeType(valueId, _valueProp.PropertyType);

                var strValue = string.Empty;
                if (convertedValueId != null)
                {
                    // SingleOrDefault throws when two items share the id, and an item whose value
                    // property is null throws on Equals. Both cases end in the catch and return
                    // null, not "".
                    var objFromList = List.SingleOrDefault(x => _valueProp.GetValue(x, null).Equals(convertedValueId));
                    if (objFromList != null)
                    {
                        // A matching item with a null display value leaves the result as an empty
                        // string.
                        var objFromList_DisplayProp = _displayProp.GetValue(objFromList, null);
                        if (objFromList_DisplayProp != null)
                            strValue = objFromList_DisplayProp.ToString();
                    }
                }
                return strValue;
            }
            catch (Exception)
            {
                // Null marks a failed conversion or lookup, as opposed to the empty string for "no
                // match".
                return null;
            }
        }
    }

    /// <summary>
    /// Uses the caller's parameter object as is; IsCellTemplate defaults to false.
    /// </summary>
    public class CustomListCellTemplateAttribute : ListCellTemplateAttribute
    {

        bool _isCellTemplate = false;
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = null;

        public CustomListCellTemplateAttribute(ListCellTemplateAttributeParameters listCellTemplateAttributeParameters, bool isCellTemplate = false)
        {
            _listCellTemplateAttributeParameters = listCellTemplateAttributeParameters;
            _isCellTemplate = isCellTemplate;
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

    }

    /// <summary>
    /// The field initializer calls EntityTypesProvider.GetAll each time an instance of this
    /// attribute is created. No template name is passed, so the parameters' DataTemplate is null.
    /// </summary>
    public class EntityTypesCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = new ListCellTemplateAttributeParameters<RalnoRa.Entities.EntityTypes>(new RalnoRa.Data.EntityTypesProvider().GetAll());

    }

    public class PaymentTypesCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        /// <summary>
        /// Copies GlobalVars.GlobalListPaymentType as it stands when the attribute instance is
        /// created; a null global list gives an empty list, and later changes to the global list do
        /// not reach an instance that already exists.
        /// </summary>
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = new ListCellTemplateAttributeParameters<RalnoRa.Entities.PaymentTypeBE>(GlobalVars.GlobalListPaymentType, "cell_paymentTypes");

    }

    public class PaymentModesCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = new ListCellTemplateAttributeParameters<RalnoRa.Entities.PaymentModeBE>(GlobalVars.GlobalListPaymentMode, "cell_paymentModes");

    }

    public class RegionsCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = new ListCellTemplateAttributeParameters<RalnoRa.Entities.XConfigRegionBE>(GlobalVars.GlobalListRegions, "cell_regions");

    }

    public class SalesmansCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        /// <summary>
        /// Employees are shown by Name instead of the default Description.
        /// </summary>
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = 
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.UserBE>(GlobalVars.GlobalListEmployee, "cell_salesmans")
               { Display = "Name" };

    }

    public class DocumentSeriesCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = 
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.XConfigDocumentsSeriesBE>(GlobalVars.GlobalListXConfigDocumentsSeries, "cell_documentsSeries");
    }

    public class DocumentTypesCellTemplateAttribute : ListCellTemplateAttribute
    {

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters;
        /// <summary>
        /// Built in the constructor rather than in a field initializer, with the same result: a
        /// fresh copy of the document types list per instance.
        /// </summary>
        public DocumentTypesCellTemplateAttribute()
        {
            _listCellTemplateAttributeParameters = 
                new ListCellTemplateAttributeParameters<RalnoRa.Entities.XConfigDocumentsTypesBE>(GlobalVars.GlobalListXConfigDocumentsTypes, "cell_documentsTypes");
        }

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }
    }

    public class BarcodeTypeCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.ItemBarcodeTypeBE>(GlobalVars.GlobalListItemBarcodeTypeBE, "cell_barcodeType");
    }

    public class BarcodeAttributeMaskCellTemplateAttribute : CellTemplateAttribute
    {
        /// <summary>
        /// Names a template only; Parameters is not overridden in this class.
        /// </summary>
        public override string DataTemplate
        {
            get
            {
                return "cell_barcodeAttributeMask";
            }
        }
    }

    public class FamilyCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.ItemGroupBE>(GlobalVars.GlobalListItemGroups, "cell_family");

    }

    public class CurrencyNameCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.DocumentCurrencyBE>(GlobalVars.GlobalCurrencyList, "cell_currencyName");

    }
    public class CurrencyKeyCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        /// <summary>
        /// Uses the same currency list as CurrencyNameCellTemplateAttribute but shows each
        /// currency's KeyId instead of its Description.
        /// </summary>
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.DocumentCurrencyBE>(GlobalVars.GlobalCurrencyList, "cell_currencyKey", "KeyId");
    }

    public class UnitOfSaleItemCellTemplateAttribute : ListCellTemplateAttribute
    {
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters;
        public UnitOfSaleItemCellTemplateAttribute()
        {            
            _listCellTemplateAttributeParameters =
                new ListCellTemplateAttributeParameters<RalnoRa.Entities.ItemUnitBE>(GlobalVars.GlobalListItemUnit, "cell_unitOfSaleItem");
        }

        /// <summary>
        /// A null or whitespace displayField falls back to "Description" in the list parameters
        /// constructor.
        /// </summary>
        public UnitOfSaleItemCellTemplateAttribute(string displayField)
        {
            _listCellTemplateAttributeParameters =
                new ListCellTemplateAttributeParameters<RalnoRa.Entities.ItemUnitBE>(GlobalVars.GlobalListItemUnit, "cell_unitOfSaleItem", displayField);
        }

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

    }

    public class BalanceTypeCellTemplateAttribute : ListCellTemplateAttribute
    {
        /// <summary>
        /// The field initializer below runs before this base constructor call, so the parameters
        /// already exist when the base constructor runs.
        /// </summary>
        public BalanceTypeCellTemplateAttribute():base(true)
        {

        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.BalanceTypeBE>(GlobalVars.GlobalListBalanceType, "cell_balanceType");

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }
    }

    /// <summary>
    /// A business account's type, picked from the account types (GlobalListAccountType).
    /// </summary>
    public class AccountTypeCellTemplateAttribute : ListCellTemplateAttribute
    {
        /// <summary>
        /// As with BalanceTypeCellTemplateAttribute, the field initializer runs before the base
        /// constructor call.
        /// </summary>
        public AccountTypeCellTemplateAttribute() : base(true)
        {

        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.AccountTypeBE>(GlobalVars.GlobalListAccountType, "cell_accountType");

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }
    }

    public class AccountHeadingCellTemplateAttribute : ListCellTemplateAttribute
    {
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters;
        bool _isCellTemplate = false;

        /// <summary>
        /// Default form: account headings shown by Name, with IsCellTemplate false.
        /// </summary>
        public AccountHeadingCellTemplateAttribute()
        {
            _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.AccountHeadingBE>(GlobalVars.GlobalListAccountHeading, "cell_accountHeading")
            { Display = "Name" };
        }

        /// <summary>
        /// Takes the caller's parameters in place of the global account heading list;
        /// IsCellTemplate defaults to false.
        /// </summary>
        public AccountHeadingCellTemplateAttribute(ListCellTemplateAttributeParameters listCellTemplateAttributeParameters, bool isCellTemplate = false)
        {
            _listCellTemplateAttributeParameters = listCellTemplateAttributeParameters;
            _isCellTemplate = isCellTemplate;
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }
    }

    public class AccountCategoryCellTemplateAttribute : ListCellTemplateAttribute
    {
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters;
        bool _isCellTemplate = false;

        /// <summary>
        /// Default form: account categories shown by Name, with IsCellTemplate false.
        /// </summary>
        public AccountCategoryCellTemplateAttribute()
        {
            _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.AccountCategoriesBE>(GlobalVars.GlobalListAccountCategories, "cell_accountCategory")
            { Display = "Name" };
        }

        /// <summary>
        /// Takes the caller's parameters in place of the global category list; IsCellTemplate
        /// defaults to false.
        /// </summary>
        public AccountCategoryCellTemplateAttribute(ListCellTemplateAttributeParameters listCellTemplateAttributeParameters, bool isCellTemplate = false)
        {
            _listCellTemplateAttributeParameters = listCellTemplateAttributeParameters;
            _isCellTemplate = isCellTemplate;
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }
    }

    public class FixedExpensesAndRevenuesCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        /// <summary>
        /// Shown by Name instead of Description.
        /// </summary>
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.FixedExpensesAndRevenues>(GlobalVars.GlobalListFixedExpensesAndRevenues, "cell_fixedExpensesAndRevenues")
            { Display = "Name" };
    }

    public class BusinessAccountCellTemplateAttribute : ListCellTemplateAttribute
    {
    
        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        /// <summary>
        /// Business accounts are shown by Name instead of Description.
        /// </summary>
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
        new ListCellTemplateAttributeParameters<RalnoRa.Entities.BusinessAccount>(GlobalVars.GlobalListBusinessAccount, "cell_businessAccount")
        { Display = "Name" };

    }
    public class WarehouseCellTemplateAttribute : ListCellTemplateAttribute
    {

        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters = 
            new ListCellTemplateAttributeParameters<RalnoRa.Entities.WarehouseBE>(GlobalVars.GlobalListWarehouses, "cell_warehouse");


    }
    public class PriceTablesCellTemplateAttribute : ListCellTemplateAttribute
    {
    
        public override object Parameters
        {
            get
            {
                return _listCellTemplateAttributeParameters;
            }
        }

        /// <summary>
        /// No template name is given, so DataTemplate is null and items are shown by Description.
        /// </summary>
        ListCellTemplateAttributeParameters _listCellTemplateAttributeParameters =
        new ListCellTemplateAttributeParameters<RalnoRa.Entities.PriceTable>(GlobalVars.GlobalListPriceTablesHeaders);


    }

    /// <summary>
    /// Typed front end that stores a presenter as the data source and binds Value to "Id" and
    /// Display to "Description" on typeof(T).
    /// </summary>
    public class SearchCellTemplateAttributeParameters<T> : SearchCellTemplateAttributeParameters
    {

        /// <summary>
        /// Leaves both the presenter and the template name null.
        /// </summary>
        public SearchCellTemplateAttributeParameters() : this(null, null) { }

        public SearchCellTemplateAttributeParameters(PresenterBase<T> presenter, string dataTemplate = null)
        {
            Presenter = presenter;
            // Must precede the Value and Display assignments, whose setters look up properties on
            // Type.
            Type = typeof(T);
            Value = "Id";
            Display = "Description";
            DataTemplate = dataTemplate;
        }
    }

    /// <summary>
    /// Same reflection caching as ListCellTemplateAttributeParameters, with a presenter in place of
    /// a list.
    /// </summary>
    public abstract class SearchCellTemplateAttributeParameters
    {

        PresenterBase _presenter;
        Type _type;
        string _value;
        string _display;
        System.Reflection.PropertyInfo _valueProp;
        System.Reflection.PropertyInfo _displayProp;

        public PresenterBase Presenter
        {
            get
            {
                return _presenter;
            }
            set
            {
                _presenter = value;
            }
        }

        public Type Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string DataTemplate
        {
            get;
            set;
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // GetProperty returns null for an unknown name and throws for a null name or while
                // Type is unset.
                _valueProp = _type.GetProperty(_value);
            }
        }

        public System.Reflection.PropertyInfo ValueProp
        {
            get
            {
                return _valueProp;
            }
        }

        public string Display
        {
            get
            {
                return _display;
            }
            set
            {
                _display = value;
                _displayProp = _type.GetProperty(_display);
            }
        }
        public System.Reflection.PropertyInfo DisplayProp
        {
            get
            {
                return _displayProp;
            }
        }

        /// <summary>
        /// Returns an empty string when valueId converts to the Value property's type. It returns
        /// null when the conversion throws or ValueProp is null.
        /// </summary>
        public string GetValue(object valueId)
        {
            try
            {
                var convertedValueId = Convert.ChangeType(valueId, _valueProp.PropertyType);

                return string.Empty;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Uses the caller's search parameters as is; IsCellTemplate defaults to false.
    /// </summary>
    public class CustomSearchCellTemplateAttribute : SearchCellTemplateAttribute
    {

        bool _isCellTemplate = false;
        SearchCellTemplateAttributeParameters _searchCellTemplateAttributeParameters = null;

        public CustomSearchCellTemplateAttribute(SearchCellTemplateAttributeParameters searchCellTemplateAttributeParameters, bool isCellTemplate = false)
        {
            _searchCellTemplateAttributeParameters = searchCellTemplateAttributeParameters;
            _isCellTemplate = isCellTemplate;
        }

        public override bool IsCellTemplate
        {
            get
            {
                return _isCellTemplate;
            }
        }

        public override object Parameters
        {
            get
            {
                return _searchCellTemplateAttributeParameters;
            }
        }

    }

    /// <summary>
    /// Keeps the typed dictionary and also hands an untyped copy to the base class as Dic, along
    /// with the key and value types.
    /// </summary>
    public class DictionaryCellTemplateAttributeParameters<K, V> : DictionaryCellTemplateAttributeParameters
    {
        System.Collections.Generic.Dictionary<K, V> _dictionary;

        public DictionaryCellTemplateAttributeParameters(System.Collections.Generic.Dictionary<K, V> dic, string dataTemplate)
        {

            // A null dic throws NullReferenceException at dic.Keys below, so a dictionary is
            // required.
            _dictionary = dic;

            System.Collections.Generic.Dictionary<object, object> dicObj = new System.Collections.Generic.Dictionary<object, object>();

            // Dictionary enumerates Keys and Values in the same order, so index i pairs each key
            // with its own value.
            var dicKeys = dic.Keys.ToList();
            var dicValues = dic.Values.ToList();

            for (int i = 0; i < dic.Count; i++)
            {
                // Add cannot meet a duplicate here, because the source keys are already unique.
                dicObj.Add(dicKeys[i], dicValues[i]);
            }

            Dic = dicObj;
            KeyType = typeof(K);
            ValueType = typeof(V);
            Display = "Description";
            DataTemplate = dataTemplate;
        }

        /// <summary>
        /// Returns the original dictionary. Entries added to it after construction do not appear in
        /// the Dic copy.
        /// </summary>
        public System.Collections.Generic.Dictionary<K, V> Dictionary
        {
            get
            {
                return _dictionary;
            }
        }
    }
}
