namespace RalnoRa.Service.FA
{
    /// <summary>
    /// Implicit values run from Undefined = 0 to Valid = 5, so reordering changes them.
    /// </summary>
    public enum SafeAccountStatus { Undefined, Uninitialized, AccessTokenExpired, RefreshTokenExpired, AccountExpired, Valid };
}
