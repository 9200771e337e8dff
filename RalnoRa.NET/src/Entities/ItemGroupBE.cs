/*
 * An item family, linked to its parent by IdParent and ParentGroup, with Clone giving a copy to
 * edit.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public partial class ItemGroupBE : ExtendableObject
    {

        public ItemGroupBE Clone()
        {
            // Shallow copy: ParentGroup stays the same object, while custom values get a new
            // case-insensitive dictionary, so changes to the copy's values leave the original's
            // alone.
            var clone = (ItemGroupBE)this.MemberwiseClone();
            clone.CustomValues = new Dictionary<string, object>(this.CustomValues, StringComparer.InvariantCultureIgnoreCase);
            return clone;
        }
        public string Description { get; set; }
        public string ExtraDescription { get; set; }
        public int Id { get; set; }
        public int IdParent { get; set; }
        public ItemGroupBE ParentGroup { get; set; }
        public bool VisibleOnMobile { get; set; }
    }
}
