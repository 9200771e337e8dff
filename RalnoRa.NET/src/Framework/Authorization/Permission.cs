namespace RalnoRa.Framework.Authorization
{
    /// <summary>
    /// What a user may do with a task resource, as usertaskpermission.Permission stores it: the
    /// bits of UserTaskPermission (view 1, edit 2, delete 4) combined.
    /// </summary>
    public enum Permission : long
    {
        None = 0,
        Read = 1,
        ReadWrite = 3,
        Manager = 7
    }
}
