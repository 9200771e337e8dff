/*
 * Holds one selectable value of an item attribute: its id, the id of the attribute that owns it,
 * its display text, a sort order, a tag and a map of external references. The attributes on Id and
 * Value mark them for lists and quick searches, with their column widths.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ItemAttributeValue
    {
        private int _id;
        private int _itemAttributeId;
        private string _value;
        private int _order;
        private string _tag;

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(50)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int ItemAttributeId
        {
            get { return _itemAttributeId; }
            set { _itemAttributeId = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(200)]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Each instance starts with its own empty map. The setter accepts any replacement,
        /// including null.
        /// </summary>
        private Dictionary<string, string> _externalReferences = new Dictionary<string, string>();

        [System.ComponentModel.Browsable(false)]
        public Dictionary<string, string> ExternalReferences
        {
            get { return _externalReferences; }
            set { _externalReferences = value; }
        }

        /// <summary>
        /// MemberwiseClone copies shallowly, so the clone shares the same ExternalReferences
        /// dictionary, and a key added through one object appears in the other.
        /// </summary>
        public ItemAttributeValue Clone()
        {
            return (ItemAttributeValue)this.MemberwiseClone();
        }
    }
}
