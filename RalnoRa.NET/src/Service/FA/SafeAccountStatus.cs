namespace RalnoRa.Service.FA
{
    /// <summary>
    /// Implicit values run from Undefined = 0 to Valid = 5, so reordering changes them. NoAccount
    /// is the name the configuration screen gives Uninitialized (no account set up yet).
    /// </summary>
    public enum SafeAccountStatus { Undefined, Uninitialized, AccessTokenExpired, RefreshTokenExpired, AccountExpired, Valid, NoAccount = Uninitialized };
}
