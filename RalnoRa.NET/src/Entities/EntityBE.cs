namespace RalnoRa.Entities
{
    /// <summary>
    /// The numbers an entity (Entity.EntityType, column Entities.EntityType) keeps for its kind.
    /// </summary>
    public static class EntityBE
    {
        /// <summary>
        /// EntityType: 0 a customer, 1 a supplier (EntityBaseType).
        /// </summary>
        public enum TypeEntity
        {
            Customer = 0,
            Provider = 1
        }
    }
}
