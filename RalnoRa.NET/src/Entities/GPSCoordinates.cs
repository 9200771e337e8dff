namespace RalnoRa.Entities
{
    /// <summary>
    /// A point on the map in decimal degrees.
    /// </summary>
    public class GPSCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
