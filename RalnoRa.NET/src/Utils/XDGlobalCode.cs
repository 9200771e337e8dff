namespace RalnoRa.Enumerations
{
    /// <summary>
    /// Country of the licence's client, by its telephone country code (XDLicence.ClientCountryCode).
    /// </summary>
    public enum XDGlobalCode
    {
        Brasil = 55,
        Angola = 244,
        Portugal = 351
    }
}
