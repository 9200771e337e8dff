/*
 * Serves as the base for entities that carry item attributes, set either as an encoded code string
 * or as a list of ItemAttributeElement. Each setter derives the other form and the description,
 * then copies every element into the object's custom values under prefixed keys.
 * GetAttributeFields lists a field for each attribute in GlobalVars.GlobalDicItemAttribute, so
 * those copied values can be shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public abstract class ItemAttributesHolder : ExtendableObject
    {
        private string _attributeCode;
        private List<ItemAttributeElement> _attributes;
        private string _attributesDescription = string.Empty;

        [Browsable(false)]
        public string AttributeCode
        {
            get
            {
                return _attributeCode;
            }
            set
            {
                // The code and the list stay consistent only because each setter rebuilds the
                // other form. updateCustomValues runs last because it reads the freshly set
                // _attributes.
                _attributeCode = value;
                _attributes = ItemAttributeElement.FromKey(value);
                _attributesDescription = _attributes.GetDescription();
                updateCustomValues();
            }
        }

        public List<ItemAttributeElement> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = value;
                _attributeCode = ItemAttributeElement.GetKey(value);
                _attributesDescription = _attributes.GetDescription();
                updateCustomValues();
            }
        }

        [DisplayNameLocalized(39484)]
        public string AttributesDescription
        {
            get
            {
                return _attributesDescription;
            }
        }
        protected ItemAttributesHolder()
        {

        }

        

        /// <summary>
        /// Checks the code string, not the list, so whitespace-only code counts as having no
        /// attributes.
        /// </summary>
        public bool HasAttributes()
        {
            return !string.IsNullOrWhiteSpace(_attributeCode);
        }

        /// <summary>
        /// One text field per item attribute known to the program, under the key that
        /// updateCustomValues writes the attribute's value to, named after the attribute.
        /// </summary>
        public IEnumerable<CustomField> GetAttributeFields()
        {
            var fields = new List<CustomField>();
            // If the global dictionary is not loaded, an empty list comes back instead of an
            // error.
            if (GlobalVars.GlobalDicItemAttribute == null)
                return fields;

            foreach (ItemAttribute itemAttribute in GlobalVars.GlobalDicItemAttribute.Values)
            {
                fields.Add(new CustomField(ATTRIBUTE_PREFIX + itemAttribute.Id, typeof(string), null, itemAttribute.Name));
            }
            return fields;
        }

        private void updateCustomValues()
        {
            // The matching keys are copied into a list first, so the key collection is not
            // enumerated while entries are being removed. This clears attributes dropped since the
            // last assignment. Keys under ATTRIBUTE_VALUE_PREFIX are cleared only if that prefix
            // begins with ATTRIBUTE_PREFIX.
            var keysToRemove = new List<string>(CustomValues.Keys.Where(x => x.StartsWith(ATTRIBUTE_PREFIX)));
            foreach(var key in keysToRemove)
            {
                CustomValues.Remove(key);
            }
            if (_attributes != null)
            {
                for (int i = 0; i < _attributes.Count; i++)
                {
                    // Writes two entries per element. Example: ItemAttributeId 7 stores
                    // AttributeValue under ATTRIBUTE_PREFIX + "7" and ItemAttributeValueId under
                    // ATTRIBUTE_VALUE_PREFIX + "7". If two elements share an id, the later one
                    // wins.
                    this[ATTRIBUTE_PREFIX + _attributes[i].ItemAttributeId] = _attributes[i].AttributeValue;
                    this[ATTRIBUTE_VALUE_PREFIX + _attributes[i].ItemAttributeId] = _attributes[i].ItemAttributeValueId;
                }
            }
        }
    }
}
