using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Session state shared by the whole program: the user logged in (set by
    /// GlobalVars.GlobalEmployeeNumber).
    /// </summary>
    public static class SystemSettings
    {
        public static UserBE CurrentUser { get; set; }
    }
}
