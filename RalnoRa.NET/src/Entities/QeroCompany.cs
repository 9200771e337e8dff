namespace RalnoRa.Entities
{
    /// <summary>
    /// A company's store at the loyalty service: the name of the store and the API key of the
    /// company, which store calls authenticate with.
    /// </summary>
    public class QeroCompany
    {
        public string StoreName { get; set; }
        public string QeroApiKey { get; set; }
    }
}
