/*
 * Converts enum values to and from display text for type-descriptor UI: a field's
 * EnumDisplayNameAttribute wins, otherwise the member name is used. ConvertTo and
 * GetStandardValues call GetDisplayName per value, while ConvertFrom searches the mapping built in
 * the constructor. Failures give empty text, null, or the base EnumConverter result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace RalnoRa.Utils
{
    public class EnumTypeConverter : EnumConverter
    {
        private IEnumerable<EnumMapper> _mappings;

        public EnumTypeConverter(Type enumType) : base(enumType)
        {
            try
            {
                // This LINQ query is deferred, so it re-runs Enum.GetValues and GetDisplayName
                // each time ConvertFrom enumerates it.
                _mappings = (from object enumValue in Enum.GetValues(enumType)
                             select new EnumMapper(enumValue, GetDisplayName(enumValue)));
            }
            catch 
            {
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            try
            {
                // Only an enum instance headed for string gets its display name; every other pair
                // goes to the base converter.
                if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
                {
                    return GetDisplayName(value);
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
            catch 
            {
                return null;
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The match ignores case under the given culture, and the first hit wins, so
                // duplicate display names resolve to whichever value Enum.GetValues lists first.
                var mapper = _mappings.FirstOrDefault(mapping => String.Compare(mapping.Description, (string)value, true, culture) == 0);
                if (mapper != null)
                {
                    return mapper.Enum;
                }
            }
            // Non-string input and unmatched text fall through to EnumConverter.
            return base.ConvertFrom(context, culture, value);
        }

        public string GetDisplayName(object enumValue)
        {
            try
            {
                // The field lookup gives null for a combined flags value or an undefined number, which
                // lands in the catch below.
                var attribute = EnumFields.Find(EnumType, enumValue).GetCustomAttributes(typeof(EnumDisplayNameAttribute), false).FirstOrDefault() as EnumDisplayNameAttribute;

                if (attribute != null)
                {
                    return attribute.DisplayName;
                }

                return Enum.GetName(EnumType, enumValue);
            }
            catch 
            {
                return string.Empty;
            }
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Swaps each base standard value for its display string, keeping the order, so a
            // drop-down lists display names that ConvertFrom can map back.
            var collection = base.GetStandardValues(context);
            List<string> strings = new List<string>();
            foreach (var item in collection)
            {
                strings.Add(GetDisplayName(item));
            }
            return new StandardValuesCollection(strings);
        }
    }


    public class EnumMapper
    {
        public EnumMapper(object enumValue, string enumDescription)
        {
            Enum = enumValue;
            Description = enumDescription;
        }

        public object Enum { get; private set; }
        public string Description { get; private set; }
    }
}
