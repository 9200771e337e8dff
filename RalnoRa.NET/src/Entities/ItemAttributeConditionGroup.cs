/*
 * Models a condition on one item attribute: the attribute id, its name read from
 * GlobalVars.GlobalDicItemAttribute, and a live collection of accepted values. ConditionText turns
 * these into readable text by looking up each value's text in the same dictionary. Changes to the
 * Values collection raise a change notification for ConditionText, so anything bound to it is
 * refreshed. The name is filled in only when the id exists in the dictionary; otherwise the
 * earlier name is kept, which is null on a new instance.
 */
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.Utils;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.Entities
{
    public class ItemAttributeConditionGroup : BindableBase
    {
        private string _attributeName;
        private int _attributeId;
        private ObservableCollection<ItemAttributeValue> _values = new ObservableCollection<ItemAttributeValue>();

        public int AttributeId
        {
            get { return _attributeId; }
            set
            {
                _attributeId = value;
                if (GlobalVars.GlobalDicItemAttribute.ContainsKey(_attributeId))
                {
                    _attributeName = GlobalVars.GlobalDicItemAttribute[_attributeId].Name;
                }
            }
        }

        public string AttributeName
        {
            get { return _attributeName; }
        }

        public ObservableCollection<ItemAttributeValue> Values
        {
            get { return _values; }
        }

        public string ConditionText
        {
            get
            {
                // An id that is not in the dictionary yields an empty string. Values are matched
                // only by Id against the attribute's own value list, and unmatched ones are
                // dropped. Example: values with ids 3 and 5, known as Azul and Verde under
                // attribute Cor, give Cor = "Azul" ou "Verde". An empty collection gives "Cor = ".
                if (GlobalVars.GlobalDicItemAttribute.ContainsKey(_attributeId))
                {
                    List<string> optionsList = new List<string>();
                    for (int i = 0; i < _values.Count; i++)
                    {
                        var valueItem = GlobalVars.GlobalDicItemAttribute[_attributeId].Values.FirstOrDefault(x => x.Id == _values[i].Id);
                        if (valueItem != null)
                            optionsList.Add("\"" + valueItem.Value + "\"");
                    }
                    return _attributeName + " = " + string.Join(" ou ", optionsList);
                }
                else
                {
                    return "";
                }
            }
        }

        public ItemAttributeConditionGroup()
        {
            _values.CollectionChanged += _values_CollectionChanged;
        }

        ~ItemAttributeConditionGroup()
        {
            _values.CollectionChanged -= _values_CollectionChanged;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the collection handler is attached before the
        /// name is resolved.
        /// </summary>
        public ItemAttributeConditionGroup(int attributeId) : this()
        {
            _attributeId = attributeId;
            if (GlobalVars.GlobalDicItemAttribute.ContainsKey(_attributeId))
            {
                _attributeName = GlobalVars.GlobalDicItemAttribute[_attributeId].Name;
            }
        }

        /// <summary>
        /// Adds, removes, moves, replacements and resets all notify. Editing a property of an item
        /// already in the collection does not, because ItemAttributeValue raises no events.
        /// </summary>
        private void _values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ConditionText));
        }
    }
}
