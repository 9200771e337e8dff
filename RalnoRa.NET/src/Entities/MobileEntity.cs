namespace RalnoRa.Entities
{
    /// <summary>
    /// A customer or supplier as the handhelds get it (MobileEntitySynchronizer, PostEntityMessage).
    /// Latitude and Longitude are the entity's raw texts; Address.Coordinates holds them parsed.
    /// </summary>
    public class MobileEntity
    {
        public string KeyId { get; set; }
        public string Name { get; set; }
        public string Vat { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public Address Address { get; set; }
        public bool IsSupplier { get; set; }
        public bool IsCustomer { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
