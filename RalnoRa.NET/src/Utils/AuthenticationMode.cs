/*
 * Three authentication modes, 0 to 2, each with a numeric display name argument.
 */
namespace RalnoRa.Utils {
    using RalnoRa.Resources;
    public enum AuthenticationMode {
        [EnumDisplayName(38633)]
        WindowsAuthentication = 0,
        [EnumDisplayName(38634)]
        SqlServer = 1,
        [EnumDisplayName(38635)]
        MixedMode = 2
    }
}
