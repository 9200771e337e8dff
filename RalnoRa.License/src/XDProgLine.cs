/*
 * Lists the product lines a license can name, each tied to a fixed integer value.
 */
using Newtonsoft.Json;

namespace RalnoRa.License
{
    public enum XDProgLine
    {
        /// <summary>
        /// Zero is the default for an unset XDProgLine, so an unassigned field reads as NoneValid.
        /// </summary>
        NoneValid = 0,
        Easy = 1,
        Medium = 2,
        Professional = 3,
        Startup = 4,
        EasyInvoice = 5,
        UnlimitedServices = 6,
        UnlimitedServicesPlus = 7,
        /// <summary>
        /// Listed order differs from numeric order here (13 before 8), so comparisons must use
        /// values, not positions.
        /// </summary>
        UnlimitedServicesPremium = 13,
        UnlimitedProfessional = 8,
        UnlimitedProfessionalPOS = 9,
        SpecialVersionActive = 10,
        SpecialVersionNotActive = 11,
        SpecialVersionNonProfitOrg = 12,
        AutoEasy = 14,
        AutoProfessional = 15,
        SAT = 16,
        Premium = 17,
        InvoicePlusStock = 18,
        AutoPremium = 19,
        XDRetailUnlimited = 99,
        XDWebAPI = 9088,
        BackOffice = 999999999,
    };
}
