namespace RalnoRa.Utils
{
    using System;

    /// <summary>
    /// Sensitive-data access levels, one bit each, so that several levels can be stored together
    /// in one field.
    /// </summary>
    [Flags]
    public enum Bitwise
    {
        None = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 4,
        Level4 = 8,
        Level5 = 16,
        Level6 = 32,
        Level7 = 64,
        Level8 = 128
    }
}
