/*
 * Pairs an enterprise id with a session id as public fields.
 */
namespace RalnoRa.Entities.AirMenu
{
    public class AmJSONResquestEntity
    {
        public string enterpriseId;
        public string sessionId;
    }
}
