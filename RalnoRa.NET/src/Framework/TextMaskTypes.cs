namespace RalnoRa.Framework
{
    /// <summary>
    /// None, the first member, is zero and is the default.
    /// </summary>
    public enum TextMaskTypes
    {
        /// <summary>
        /// Disable masking.
        /// </summary>
        None,
        /// <summary>
        /// DateTime mask.
        /// </summary>
        DateTime,
        /// <summary>
        /// DateTime with an advancing caret mask.
        /// </summary>
        DateTimeAdvancingCaret,
        /// <summary>
        /// Numeric mask.
        /// </summary>
        Numeric,
        /// <summary>
        /// Regular expression mask.
        /// </summary>
        RegEx,
        /// <summary>
        /// Regular editor mask. Used for binding formatting.
        /// </summary>
        Regular,
        /// <summary>
        /// Simple mask for entering digits and literals.
        /// </summary>
        Simple
    }
}
