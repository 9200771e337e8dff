/*
 * Holds one row of per-user extra-field settings as a column-name-to-value dictionary. TryParse
 * builds an instance from parallel column and data arrays. ConvertToObjectArray turns the
 * dictionary values back into an array, and Clone copies an instance together with its own
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Represent the config for the extra fields per user
    /// </summary>
    [ClassTranslation(31866)]
    public class ExtraFieldsRegistry
    {
        private int _id;
        private string _fieldName;
        private Dictionary<string, object> _values;
        private bool _isXDfree;
            
        /// <summary>
        /// Identifier of the ExtraFieldsRegistry
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Name of the Extra Field
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /// <summary>
        /// Fields that are visible to the extra field
        /// </summary>
        public Dictionary<string, object> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        /// <summary>
        /// True if the extra field is only on XDfree
        /// </summary>
        public bool IsXDfree { get { return _isXDfree; } set { _isXDfree = value; } }

        /// <summary>
        /// Copies only the values, not the keys, into an array in the dictionary's enumeration
        /// order. Values must be non-null, or Count() throws.
        /// </summary>
        public object[] ConvertToObjectArray()
        {
            var size = _values.Count();
            object[] rtn = new object[size];

            for (int i = 0; i < size; ++i)
            {
                var item = _values.ElementAt(i);
                rtn[i] = item.Value;
            }

            return rtn;
        }

        /// <summary>
        /// Expects data[0] to be a boxed int, used both as Id and as the "Id" entry; columns[0] is
        /// skipped, and columns[i] pairs with data[i] from index 1. Any exception is written to the
        /// console and leaves registry null. Examples are a non-int first value, a columns array
        /// shorter than data, or a later column named "Id".
        /// </summary>
        public static void TryParse(string[] columns, object[] data, out ExtraFieldsRegistry registry)
        {
            try
            {
                var fieldReg = new ExtraFieldsRegistry
                {
                    Id = (int)data[0],
                    Values = new Dictionary<string, object>
                    {
                        {"Id", (int)data[0]},
                    },
                };

                for (int i = 1, colCount = data.Count(); i < colCount; ++i)
                {
                    fieldReg.Values.Add(columns[i], data[i]);
                }

                registry = fieldReg;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                registry = null;
            }
        }

        public ExtraFieldsRegistry Clone()
        {
            var rtn = (ExtraFieldsRegistry)MemberwiseClone();
            // MemberwiseClone shares the dictionary, so a new one with the same comparer is filled
            // here. Edits to the clone's Values then do not reach the original, though the stored
            // objects themselves stay shared.
            Dictionary<string, object> values = new Dictionary<string, object>(Values.Count, Values.Comparer);
            foreach (var val in Values)
            {
                values.Add(val.Key, val.Value);
            }
            rtn.Values = values;
            return rtn;
        }
    }
}
