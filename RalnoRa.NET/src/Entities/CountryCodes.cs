/*
 * Holds one country's phone prefix, numeric ISO 3166 code, ISO 3166-1 two- and three-letter codes,
 * and name.
 */
namespace RalnoRa.Entities
{
    public class CountryCodes
    {
        public string PhonePrefix { get; set; }
        public int ISO_3166 { get; set; }
        public string ISO_3166_1_ALPHA_2 { get; set; }
        public string ISO_3166_1_ALPHA_3 { get; set; }
        public string Name { get; set; }
    }
}
