/*
 * Binding direction options; TwoWay is zero, so it is the default value.
 */
namespace RalnoRa.Framework
{
    public enum ModeOfBinding
    {
        TwoWay = 0,
        OneWay = 1,
        OneTime = 2,
        OneWayToSource = 3,
        Default = 4
    }
}
