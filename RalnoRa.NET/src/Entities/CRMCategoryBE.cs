namespace RalnoRa.Entities
{
    /// <summary>
    /// A category of CRM tasks.
    /// </summary>
    public class CRMCategoryBE
    {
    }
}
