/*
 * Ribbon icon size choices; Default is zero.
 */
namespace RalnoRa.Framework
{
    public enum RibbonIconSize
    {
        Default = 0,
        Small = 1,
        Large = 2
    }
}
