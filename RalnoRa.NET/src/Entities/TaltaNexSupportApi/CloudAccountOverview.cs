namespace RalnoRa.Entities.TaltaNexSupportApi
{
    /// <summary>
    /// One account of the cloud support service's account overview report.
    /// </summary>
    public class CloudAccountOverview
    {
    }
}
