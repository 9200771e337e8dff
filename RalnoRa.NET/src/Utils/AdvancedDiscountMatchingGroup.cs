using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Flags with no zero member. Both groups combine to Line | Document = 3.
    /// </summary>
    [FlagsAttribute]
    public enum AdvancedDiscountMatchingGroup
    {
        Line = 1,
        Document = 2
    }
}
