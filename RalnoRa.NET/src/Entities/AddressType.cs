namespace RalnoRa.Entities
{
    /// <summary>
    /// A kind of entity address (table AddressType); EntityAddress.AddressType holds its Id.
    /// </summary>
    public class AddressType
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
