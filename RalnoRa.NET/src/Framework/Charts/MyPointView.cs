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
        /// <summary>
        /// Other names used by the report library; PercentOfTotal takes a number of its own.
        /// </summary>
        ArgumentsAndValues = ArgumentAndValues,
        FullStackedBarArgument = Argument,
        DateTimeValue = Argument,
        Bar = Values,
        Default = Undefined,
        PercentOfTotal = 5,
    }
}
