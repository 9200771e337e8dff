namespace RalnoRa.Entities
{
    using System;

    using RalnoRa.Framework.Search;

    public partial class ItemGroupBE
    {
        /// <summary>
        /// Adds the group's custom fields to the search index, after the fixed fields.
        /// </summary>
        public void AddToIndexData(EntityIndexData indexData)
        {
            foreach (var value in this.CustomValues)
            {
                if (value.Value != null && !string.IsNullOrEmpty(value.Value.ToString()))
                    indexData.Fields.Add(new IndexField(value.Key, value.Value.ToString()));
            }
        }
    }
}
