namespace RalnoRa.Utils
{
    /// <summary>
    /// The unit a recurring period counts in (a delivery or agreement every N days, weeks, months
    /// or years). The numbers are those of PeriodicityType, which CovenantsAgreement.PeriodicityType
    /// stores.
    /// </summary>
    public enum DeliveryModeValues
    {
        DAYS_NUMBER = 1,
        WEEK_NUMBER = 2,
        MONTH_NUMBER = 3,
        YEAR_NUMBER = 4
    }
}
