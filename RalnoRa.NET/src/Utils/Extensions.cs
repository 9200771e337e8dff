using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Turns the attributes of a row class into grid columns, and other small helpers the
    /// entities and reports share.
    /// </summary>
    public static partial class Extensions
    {
        private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// One column per public property that is browsable and not hidden from lists
        /// (IgnoreInList), in declaration order. See GetColumns(Type, BrowsableFlagTypes).
        /// </summary>
        public static ObservableCollection<Column> GetColumns(this Type type)
        {
            return GetColumns(type, BrowsableFlagTypes.IgnoreNotBrowsable);
        }

        /// <summary>
        /// Builds the columns of a row class from its properties' attributes: the caption from
        /// DisplayNameLocalized (else DisplayName, else the property name), the width from
        /// ColumnWidth, the template from the cell-template attributes, the position from
        /// ColumnVisibleIndex, the sort from ColumnCustomSort. A property marked
        /// [Browsable(false)] is left out; so is one whose BrowsableFlags has IgnoreInList, and,
        /// when flags are asked for, one whose BrowsableFlags has none of them. DefaultNotVisible
        /// makes the column hidden, ReadOnly (or a property without a public setter) read-only.
        /// A property holding a record with a KeyId (an entity, an item) is bound to that key.
        /// </summary>
        public static ObservableCollection<Column> GetColumns(this Type type, BrowsableFlagTypes flags)
        {
            var columns = new ObservableCollection<Column>();
            if (type == null)
            {
                return columns;
            }

            int index = 0;
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var browsable = prop.GetCustomAttribute<BrowsableAttribute>(true);
                if (browsable != null && !browsable.Browsable)
                {
                    continue;
                }

                var flagsAttribute = prop.GetCustomAttribute<BrowsableFlagsAttribute>(true);
                BrowsableFlagTypes propertyFlags = flagsAttribute == null ? BrowsableFlagTypes.IgnoreNotBrowsable : flagsAttribute.Flags;
                if (flags != BrowsableFlagTypes.IgnoreNotBrowsable)
                {
                    if (flagsAttribute == null || (propertyFlags & flags) == 0)
                    {
                        continue;
                    }
                }
                else if ((propertyFlags & BrowsableFlagTypes.IgnoreInList) == BrowsableFlagTypes.IgnoreInList)
                {
                    continue;
                }

                Column column = CreateColumn(prop, propertyFlags, index);
                // A record (a class with a KeyId) shows its key: "Customer" becomes "Customer.KeyId".
                if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string) && prop.PropertyType.GetProperty("KeyId") != null)
                {
                    column.FieldName += ".KeyId";
                }
                columns.Add(column);
                index++;
            }
            return columns;
        }

        private static Column CreateColumn(PropertyInfo prop, BrowsableFlagTypes propertyFlags, int index)
        {
            string caption;
            var localized = prop.GetCustomAttribute<DisplayNameLocalizedAttribute>(true);
            var displayName = prop.GetCustomAttribute<DisplayNameAttribute>(true);
            if (localized != null)
            {
                caption = localized.DisplayName;
            }
            else if (displayName != null && !string.IsNullOrEmpty(displayName.DisplayName))
            {
                caption = displayName.DisplayName;
            }
            else
            {
                caption = prop.Name;
            }

            var width = prop.GetCustomAttribute<ColumnWidthAttribute>(true);
            var readOnlyAttribute = prop.GetCustomAttribute<ReadOnlyAttribute>(true);
            bool readOnly = prop.GetSetMethod() == null
                || (readOnlyAttribute != null && readOnlyAttribute.IsReadOnly)
                || (propertyFlags & BrowsableFlagTypes.ReadOnly) == BrowsableFlagTypes.ReadOnly;
            bool visible = (propertyFlags & BrowsableFlagTypes.DefaultNotVisible) != BrowsableFlagTypes.DefaultNotVisible;

            var column = new Column(prop.Name, caption, readOnly, null, width == null ? 0 : width.Width, visible, !readOnly);
            column.PropertyType = prop.PropertyType;
            column.VisibleIndex = index;

            column.IsPhoneNumber = prop.IsDefined(typeof(PhoneNumber), true);
            column.IsEmail = prop.IsDefined(typeof(EmailAddress), true);
            column.IsLatitude = prop.IsDefined(typeof(Latitude), true);
            column.IsLongitude = prop.IsDefined(typeof(Longitude), true);

            var sort = prop.GetCustomAttribute<ColumnCustomSort>(true);
            if (sort != null)
            {
                column.CustomSortMode = sort.Mode;
            }

            // Templates copied into CellTemplate go first; of the ones kept as the column's
            // attribute the last one set wins, so markers without a template name (sensitive
            // data) go before the named templates.
            var templates = prop.GetCustomAttributes<CellTemplateAttribute>(true)
                .OrderBy(t => t.IsCellTemplate ? 0 : string.IsNullOrEmpty(t.DataTemplate) ? 1 : 2)
                .ToList();
            foreach (CellTemplateAttribute template in templates)
            {
                var visibleIndex = template.Parameters as ColumnVisibleIndexCellTemplateParameters;
                if (visibleIndex != null)
                {
                    if (visibleIndex.VisibleIndex >= 0)
                    {
                        column.VisibleIndex = visibleIndex.VisibleIndex;
                    }
                    continue;
                }
                column.CellTemplateAttribute = template;
            }

            return column;
        }

        /// <summary>
        /// The label of an enum value from its EnumDisplayName; the member name when it has none
        /// (or the number, for a value that names no member).
        /// </summary>
        public static string GetEnumDisplayName(this Enum value)
        {
            if (value == null)
            {
                return null;
            }
            FieldInfo field = EnumFields.Find(value.GetType(), value);
            if (field == null)
            {
                return value.ToString();
            }
            var attribute = field.GetCustomAttribute<EnumDisplayNameAttribute>(false);
            return attribute != null ? attribute.DisplayName : value.ToString();
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC of the date given (the receiver when none is given); a
        /// local date is converted to UTC first.
        /// </summary>
        public static long ToUnix(this DateTime date, DateTime? value = null)
        {
            DateTime moment = value ?? date;
            if (moment.Kind != DateTimeKind.Utc)
            {
                moment = moment.ToUniversalTime();
            }
            return (long)(moment - _unixEpoch).TotalSeconds;
        }

        /// <summary>
        /// As ToUnix, with null for a missing date.
        /// </summary>
        public static long? ToUnix(this DateTime? date, DateTime? value = null)
        {
            DateTime? moment = value ?? date;
            return moment.HasValue ? moment.Value.ToUnix() : (long?)null;
        }
    }
}
