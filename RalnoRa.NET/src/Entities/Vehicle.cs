namespace RalnoRa.Entities
{
    /// <summary>
    /// A vehicle whose details a locator fills from its registration.
    /// </summary>
    public class Vehicle
    {
        public string Registration { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
    }
}
