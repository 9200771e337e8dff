namespace RalnoRa.Entities
{
    /// <summary>
    /// An item category (table ItemCategories); items reference them through
    /// ItemCategoriesReference.
    /// </summary>
    public class ItemCategories
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
