using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Enum captions called as a plain method (EnumExtensions.GetEnumDisplayName(value)); the same
    /// caption as value.GetEnumDisplayName().
    /// </summary>
    public static class EnumExtensions
    {
        public static string GetEnumDisplayName(Enum value)
        {
            return Extensions.GetEnumDisplayName(value);
        }
    }
}
