/*
 * Scope of a settings load: everything, restore defaults, or layout only.
 */
namespace RalnoRa.Framework
{
    public enum LoadSettingsMode
    {
        All = 1,
        RestoreDefault = 2,
        LayoutOnly = 3
    }
}
