namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// The stored AirMenu account (saved as JSON through ConfigHelper under Id and SecondaryId):
    /// its login, the enterprise it orders for and that enterprise's data.
    /// </summary>
    public class AirMenuConfig
    {
        public string Id
        {
            get { return "AirMenuConfig"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        public AmJSONLogin LoginData { get; set; }
        public string EnterpriseId { get; set; }
        public AmJSONEnterprise EnterpriseData { get; set; }
    }

    /// <summary>
    /// The enterprise as the service describes it; divisionCount is its number of tables.
    /// </summary>
    public class AmJSONEnterprise
    {
        public int divisionCount { get; set; }
    }
}
