namespace RalnoRa.Utils
{
    /// <summary>
    /// Telephone country codes, which the licence also uses as the client's country code
    /// (XDLicence.ClientCountryCode).
    /// </summary>
    public static class Phone
    {
        public const int BRAZIL_CODE = 55;
    }
}
