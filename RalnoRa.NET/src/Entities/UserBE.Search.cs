namespace RalnoRa.Entities
{
    using System;

    using RalnoRa.Framework.Search;

    public partial class UserBE
    {
        /// <summary>
        /// Adds the fields the search provider does not write itself: the user's group and country.
        /// </summary>
        public void AddToIndexData(EntityIndexData indexData)
        {
            indexData.Fields.Add(new IndexField("GroupId", this.GroupId.ToString()));
            if (!string.IsNullOrEmpty(this.Country))
                indexData.Fields.Add(new IndexField("Country", this.Country));
        }
    }
}
