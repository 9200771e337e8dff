namespace RalnoRa.Framework.Charts
{
    public enum MyNumericFormat
    {
        /// <summary>
        /// General is zero and is the default.
        /// </summary>
        General = 0,
        Scientific = 1,
        FixedPoint = 2,
        Currency = 3,
        Percent = 4,
        Number = 5,
        /// <summary>
        /// Other names used by the report library.
        /// </summary>
        Real = FixedPoint,
        PointForValues = FixedPoint,
        Thousands = Number,
    }
}
