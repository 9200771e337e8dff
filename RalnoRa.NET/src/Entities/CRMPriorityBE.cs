namespace RalnoRa.Entities
{
    /// <summary>
    /// A priority of CRM tasks.
    /// </summary>
    public class CRMPriorityBE
    {
    }
}
