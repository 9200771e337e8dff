/*
 * Parameters for cells whose raw value is a key looked up in a dictionary. GetValue converts the
 * raw value to the key type, finds the entry and turns it into display text. Three attributes
 * supply such parameters: one takes them from the caller, one builds country codes from
 * Localization, and one builds printer drivers from DokPrinterProvider. The last two fetch their
 * dictionary each time an attribute instance is created.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Utils
{
    public class DictionaryCellTemplateAttributeParameters
    {
        private Type _keyType;
        public Type KeyType 
        {
            get { return _keyType; }
            set { _keyType = value; }
        }

        private Type _valueType;
        public Type ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        private Dictionary<object, object> _dic;
        public Dictionary<object, object> Dic
        {
            get { return _dic; }
            set { _dic = value; }
        }

        private string _display;
        private PropertyInfo _displayProp;
        public string Display
        {
            get { return _display; }
            // ValueType must be set before Display, or GetProperty runs on null and throws. An
            // unknown name leaves _displayProp null, and GetValue then returns null for
            // non-string, non-int values.
            set { _display = value; _displayProp = this._valueType.GetProperty(_display); }
        }

        public string DataTemplate { get; set; }

        public string GetValue(object valueId)
        {
            try
            {
                string str = string.Empty;

                // Converts the raw value to the key type so that boxed equality in the dictionary
                // matches: with an int key type, "5" becomes 5. If the conversion fails, it
                // throws, and the catch returns null.
                object typedKey = Convert.ChangeType(valueId, _keyType);
                object value = null;

                // A missing key or a null value gives an empty string, which is distinct from the
                // null returned on an exception.
                if (typedKey != null && _dic.TryGetValue(typedKey, out value) && value != null)
                {
                    // Strings and ints are shown as they are, for example 7 shows as "7"; any
                    // other value is shown through the Display property, and a null property value
                    // gives an empty string.
                    if (value.GetType() == typeof(string) || value.GetType() == typeof(int))
                    {
                        str = value.ToString();
                    }
                    else
                    {
                        var obj = _displayProp.GetValue(value, null);
                        if (obj != null)
                        {
                            str = obj.ToString();
                        }
                    }
                }

                return str;
            }
            catch(Exception)
            {
                return null;
            }
        }
    }

    public class CustomDicCellTemplateAttribute : DictionaryCellTemplateAttribute
    {
        private DictionaryCellTemplateAttributeParameters _dictionaryCellTemplateAttributeParameters;
        private bool _isCellTemplate;

        /// <summary>
        /// isCellTemplate defaults to true; the other two dictionary attributes always report
        /// false.
        /// </summary>
        public CustomDicCellTemplateAttribute(DictionaryCellTemplateAttributeParameters listCellTemplateAttributeParameters, bool isCellTemplate = true)
        {
            _dictionaryCellTemplateAttributeParameters = listCellTemplateAttributeParameters;
            _isCellTemplate = isCellTemplate;
        }

        public override bool IsCellTemplate { get { return _isCellTemplate; } }

        public override object Parameters { get { return _dictionaryCellTemplateAttributeParameters; } }
    }

    public class CountriesCellTemplateAttribute : DictionaryCellTemplateAttribute
    {
        /// <summary>
        /// The field initializer runs on every instantiation, so the country list is fetched again
        /// for each attribute instance.
        /// </summary>
        private DictionaryCellTemplateAttributeParameters _dictionaryCellTemplateAttributeParameters = new DictionaryCellTemplateAttributeParameters<string, string>(Localization.Localization.GetISO31661Alpha2(),
            "cell_countries");

        public override bool IsCellTemplate { get { return false; } }

        public override object Parameters { get { return _dictionaryCellTemplateAttributeParameters; } }
    }


    public class DokPrintersDriversDicCellTemplateAttribute : DictionaryCellTemplateAttribute
    {
        private DictionaryCellTemplateAttributeParameters _dictionaryCellTemplateAttributeParameters;

        public DokPrintersDriversDicCellTemplateAttribute()
        {
            // A new provider is built and queried for printer drivers in every constructor call;
            // DataTemplate passes the value the inherited property returns at that moment.
            _dictionaryCellTemplateAttributeParameters = new DictionaryCellTemplateAttributeParameters<int, string>(new RalnoRa.Data.DokPrinterProvider(null).GetPrinterDrivers(), DataTemplate);
        }
        public override bool IsCellTemplate { get { return false; } }

        public override object Parameters { get { return _dictionaryCellTemplateAttributeParameters; } }
    }
}
