using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
	/// <summary>
	/// Describes a business entity capable of storing custom values. Instances of
	/// ExtendableObject can be inspected with ExtendableObjectTypeDescriptionProvider.
	/// </summary>
    [TypeDescriptionProvider(typeof(ExtendableObjectTypeDescriptionProvider))]
    public abstract class ExtendableObject
    {
		/// <summary>
		/// Indicates whether to load extra records per document. Disabled/false by
		/// default as it is considered as a specific feature.
		/// </summary>
        public const bool LoadMultiplerRecordTables = false;

		/// <summary>
		/// Prefix for extra fields and tables: AttributeId_
		/// </summary>
		public const string ATTRIBUTE_PREFIX = "AttributeId_";

		/// <summary>
		/// Prefix for extra fields and tables: AttributeValueId_
		/// </summary>
		public const string ATTRIBUTE_VALUE_PREFIX = "AttributeValueId_";

        /// <summary>
        /// Created lazily by both CustomValues and the indexer, using a case-insensitive comparer,
        /// so "Name" and "name" refer to the same entry.
        /// </summary>
        private Dictionary<string, object> _values;

		/// <summary>
		/// Gets or sets the collection of custom values. Note that ExtendableObject
		/// has 2 custom values properties, this one and one object indexer:
		/// Item[string]. They both have their advantages.
		/// </summary>
		/// <value>Dictionary of Custom values.</value>
		[Browsable(false)]
        [JsonProperty]
        public Dictionary<string, object> CustomValues
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                }
                return _values;
            }
            // A dictionary assigned here keeps its own comparer, so its lookups may be
            // case-sensitive, unlike the lazily created one.
            set { _values = value; }
        }

		/// <summary>
		/// Provides a method of adding and removing a custom value from the current
		/// instance of the ExtendableObject.
		/// </summary>
		/// <value> Indicated value type value.</value>
		/// <remarks>
		/// Use storyFM["BizUnit.Code"] to access the bizunit code and {Item} = null
		/// to clear the value.
		/// </remarks>
		/// <param name='fieldName'>
		/// Valid field name.
		/// </param>
		[Browsable(false)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public object this[string fieldName]
        {
            get
            {
                object o = null;
                
                if (_values == null)
                {
                    _values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                }
                // A missing key yields null rather than throwing, so a stored null and an absent
                // key both read as null.
                _values.TryGetValue(fieldName, out o);
                return o;

            }
            set
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                }

                // Setting null stores a null entry and leaves the key present; it does not remove
                // the key.
                if (!_values.ContainsKey(fieldName))
                {
                    _values.Add(fieldName, value);
                }
                else
                {
                    _values[fieldName] = value;
                }
            }
        }

		/// <summary>
		/// Sets every value of the CustomValues collection ending in ".Id" to zero.
		/// Except if their field name starts with ExtraTableReferences
		/// </summary>
        public void ClearCustomValuesIds()
        {
            if(_values != null && _values.Count > 0)
            {
                // Only values change in this loop, never keys, so the key collection stays valid
                // while it is walked by index. ElementAt makes each step linear, so the whole loop
                // is quadratic in the entry count.
                for(int i = 0; i < _values.Keys.Count; i++)
                {
                    string valueKey = _values.Keys.ElementAt(i);
                    // EndsWith and StartsWith compare case-sensitively, even though dictionary
                    // lookups ignore case.
                    if(!string.IsNullOrEmpty(valueKey) && valueKey.EndsWith(".Id") && !valueKey.StartsWith("ExtraTableReferences."))
                    {
                        // The value becomes a boxed int 0, whatever type it had before.
                        _values[valueKey] = 0;
                    }
                }
            }
        }
	}
}
