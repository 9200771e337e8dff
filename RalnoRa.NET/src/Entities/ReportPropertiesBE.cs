namespace RalnoRa.Entities
{
    /// <summary>
    /// Properties of a report shown on the terminal.
    /// </summary>
    public class ReportPropertiesBE
    {
    }
}
