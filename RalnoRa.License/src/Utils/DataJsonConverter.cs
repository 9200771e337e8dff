/*
 * Formats dates to millisecond precision with a literal T and no offset.
 */
using Newtonsoft.Json.Converters;

namespace RalnoRa.License.Utils
{
    public class DataJsonConverter : IsoDateTimeConverter
    {
        public DataJsonConverter()
        {
            DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fff";
        }
    }
}
