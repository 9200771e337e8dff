using System;
using System.Globalization;
using System.Reflection;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Text helpers the reports call on values: phrase ids, class captions, formats and numbers.
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// The phrase with this id in the current language (45412.Translate()).
        /// </summary>
        public static string Translate(this int phraseId)
        {
            return Language.Translate(phraseId);
        }

        /// <summary>
        /// The caption of a class from its ClassTranslation attribute, singular or plural; the
        /// class name when it has none.
        /// </summary>
        public static string GetClassDisplayName(this Type type, bool plural = false)
        {
            if (type == null)
            {
                return string.Empty;
            }
            var attribute = type.GetCustomAttribute<ClassTranslationAttribute>(true);
            if (attribute == null)
            {
                return type.Name;
            }
            return plural ? attribute.PluralDisplayName : attribute.DisplayName;
        }

        /// <summary>
        /// string.Format on the text ("{0}-{1}".FormatWith(a, b)), in the current culture.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// The whole number the text holds, or 0 when it holds none.
        /// </summary>
        public static int GetIntOrZeroFromString(this string value)
        {
            int result;
            return int.TryParse(value == null ? null : value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>
        /// True when the type is baseType, derives from it or implements it (a generic type
        /// definition matches any of its constructed types).
        /// </summary>
        public static bool InheritsFrom(this Type type, Type baseType)
        {
            if (type == null || baseType == null)
            {
                return false;
            }
            if (baseType.IsAssignableFrom(type))
            {
                return true;
            }
            if (!baseType.IsGenericTypeDefinition)
            {
                return false;
            }
            if (baseType.IsInterface)
            {
                foreach (Type i in type.GetInterfaces())
                {
                    if (i.IsGenericType && i.GetGenericTypeDefinition() == baseType)
                    {
                        return true;
                    }
                }
                return false;
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == baseType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for the numeric types (integers, decimal, float, double), nullable or not.
        /// </summary>
        public static bool IsNumeric(this Type type)
        {
            if (type == null)
            {
                return false;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return false;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The value of the object's property with that name; for an extendable object without such
        /// a property, its custom value of that name. Null when there is neither.
        /// </summary>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            if (obj == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            PropertyInfo property = obj.GetType().GetProperty(propertyName);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(obj, null);
            }
            var extendable = obj as RalnoRa.Entities.ExtendableObject;
            return extendable != null ? extendable[propertyName] : null;
        }
    }
}
