/*
 * Custom menu item kinds; DocumentIdentifier is the only member and zero is unnamed.
 */
namespace RalnoRa.Framework {
    public enum CustomMenuItemIdentifier {
        DocumentIdentifier = 1,
    }
}
