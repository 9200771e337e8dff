namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The two values of a yes/no list parameter (e.g. "with taxes"), as the int the list holds.
    /// </summary>
    public enum ReportParameterBooleanOptions
    {
        No = 0,
        Yes = 1
    }
}
