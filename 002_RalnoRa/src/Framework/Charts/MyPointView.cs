namespace RalnoRa.Framework.Charts
{
    public enum MyPointView
    {
        /// <summary>
        /// Argument is zero and is the default.
        /// </summary>
        Argument = 0,
        Values = 1,
        ArgumentAndValues = 2,
        SeriesName = 3,
        Undefined = 4,
    }
}
