using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// What a user may do with a task resource; the bits combine.
    /// </summary>
    [Flags]
    public enum UserTaskPermission
    {
        None = 0,
        CanView = 1,
        CanEdit = 2,
        CanDelete = 4,
    }
}
