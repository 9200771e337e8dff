namespace RalnoRa.Entities
{
    /// <summary>
    /// A saved CRM query.
    /// </summary>
    public class CRMQueryBE
    {
    }
}
