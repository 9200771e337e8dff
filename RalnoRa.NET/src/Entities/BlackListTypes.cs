/*
 * Unknown is 0, the default; AirMenuOrAmbrosio is the only other kind.
 */
namespace RalnoRa.Entities
{
    public enum BlackListTypes
    {
        Unknown = 0,
        AirMenuOrAmbrosio = 1,
    }
}
