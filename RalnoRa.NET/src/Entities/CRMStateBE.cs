namespace RalnoRa.Entities
{
    /// <summary>
    /// A state of CRM tasks.
    /// </summary>
    public class CRMStateBE
    {
    }
}
