namespace RalnoRa.Entities
{
    /// <summary>
    /// A record with an address that can be placed on a map: the address parts are read to look
    /// the place up, and the coordinates found are written back.
    /// </summary>
    public interface IEntityGeoLocalize
    {
        int Id { get; }
        string Address { get; }
        string PostalCode { get; }
        string City { get; }
        string State { get; }
        string Country { get; }
        string Latitude { get; set; }
        string Longitude { get; set; }
    }
}
