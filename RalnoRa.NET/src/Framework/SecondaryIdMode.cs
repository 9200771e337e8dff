/*
 * Scope of a secondary id: by type, user or terminal; Type is zero.
 */
using RalnoRa.Utils;

namespace RalnoRa.Framework {
    public enum SecondaryIdMode {
        Type = 0,
        User = 1,
        Terminal = 2
    }
}
