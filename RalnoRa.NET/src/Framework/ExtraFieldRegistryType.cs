/*
 * Extra-field registry kinds: Any (the zero default), Single or Multiple.
 */
namespace RalnoRa.Framework {
    public enum ExtraFieldRegistryType {
        Any = 0,
        Single = 1,
        Multiple = 2,
    }
}
