/*
 * Holds either a location string or, when getting it failed, an error message.
 */
namespace RalnoRa.Entities.Guita
{
    public class LocationResponse
    {
        public string Location { get; set; }
        public string ErrorMessage { get; set; }
    }
}
