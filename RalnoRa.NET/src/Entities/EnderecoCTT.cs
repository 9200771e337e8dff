/*
 * Holds an address record of three name strings and two string arrays, and can uppercase the three
 * strings in place.
 */
namespace RalnoRa.Entities
{
    public class EnderecoCTT
    {
        public string Distrito { get; set; }
        public string Concelho { get; set; }
        public string Localidade { get; set; }
        public string[] Arruamentos { get; set; }
        public string[] Freguesias { get; set; }

        /// <summary>
        /// Uppercases only Distrito, Concelho and Localidade, using the current culture; null or
        /// empty values are skipped so no call is made on null, and the two arrays stay unchanged.
        /// </summary>
        public void ToUpper()
        {
            if (!string.IsNullOrEmpty(Distrito))
            {
                Distrito = Distrito.ToUpper();
            }
            if (!string.IsNullOrEmpty(Concelho))
            {
                Concelho = Concelho.ToUpper();
            }
            if (!string.IsNullOrEmpty(Localidade))
            {
                Localidade = Localidade.ToUpper();
            }
        }
    }
}
