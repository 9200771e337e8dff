namespace RalnoRa.License
{
    /// <summary>
    /// Values are explicit, with gaps, and not in declaration order; for example, XDBar = 23
    /// follows XDRest = 5. An unset value reads as NoneValid.
    /// </summary>
    public enum XDProducts
    {
        NoneValid = 0,

        XDCashRegister = 1, 
        XDPos = 2,
        XDCoffee = 3,  // Café
        XDRest = 5,  // Restaurante
        XDBar = 23,
        XDDisco = 6,
        XDStartUp = 10,
        XDUnlimitedServices = 13,
        XDUnlimitedProfessional = 15,
        XDAutoServices = 20,
        XDAutoProfessional = 21,     // Service Auto
        XDSAT = 22,
        XDHairdresser = 7,
        XDSpa = 9,
        XDDelivery = 24,

        XDInvoicePlusStock = 25,  // Faturação Mais Stock
        XDUnlimitedProfessionalPremium = 26, // Gestão Artigos Profissional
        XDPosPremium = 27,  // Comercio/POS Premium
        XDRestPremium = 28, // Restauração Premium
        XDAutoPremium = 29, // Auto Service Premium
        XDSpaPremium = 30,  // Centro Estético Premium
        XDRestStartUp = 31,
        XDPosStartUp = 32,
        XDSpaStartUp = 33,
        XDRetailUnlimited = 99,

        /// <summary>
        /// BackOffice uses 999999999, which is within int range and far from the product numbers.
        /// </summary>
        BackOffice = 999999999,
    }
}
