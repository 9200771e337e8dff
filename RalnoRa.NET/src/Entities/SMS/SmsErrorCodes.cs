namespace RalnoRa.Entities.SMS
{
    // The codes the SMS gateway sends in ErrorCode (the replies cast them to int). The numbers
    // are not given anywhere in the code: Success is 0, the others follow in the order of their
    // text ids, Other is 99. They keep clear of the codes SmsManager sets itself (14, 88, 90, 1000),
    // whose ErrorDesc the replies return as it is.
    public enum SendErrorCodes
    {
        Success = 0,
        InvalidUserOrCompany = 1,
        UnexistingCompanyCredits = 2,
        UnexistingSmsWithSMSID = 3,
        StatusIsFinal = 4,
        NoPermissionsOnSendByPackage = 5,
        Other = 99
    }

    public enum CreditErrorCodes
    {
        Success = 0,
        InvalidUserOrCompany = 1,
        UnexistingCompanyCredits = 2,
        UnavailableService = 6,
        Other = 99
    }

    public enum PaymentsErrorCodes
    {
        Success = 0,
        InvalidUserOrCompany = 1,
        UnexistingCompanyCreditsOrPayments = 2,
        UnavailableService = 6,
        Other = 99
    }
}
