/*
 * Picks the business account to use as a cashier default from a
 * DefaultBusinessAccountEntityConfiguration. Offline, it reads only the terminal's offline default
 * account and throws if there is none. Online, it tries three sources in order: the payment type's
 * account (chosen by the document type's cashier flow direction), then the user's default, then
 * the terminal's default. A zero id means "not set" at each step. The id that wins is passed as a
 * string to the entity provider, and null is returned if all three are unset.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow
{
    public class BusinessAccountGetterByDefaultEntityConfiguration
    {
        private readonly IEntityProvider<BusinessAccount> _businessAccountProvider;

        public BusinessAccountGetterByDefaultEntityConfiguration(IEntityProvider<BusinessAccount> businessAccountProvider)
        {
            _businessAccountProvider = businessAccountProvider;
        }

        public BusinessAccount GetDefaultBusinessAccount(DefaultBusinessAccountEntityConfiguration accountEntityConfiguration)
        {
            if (accountEntityConfiguration.IsOffline)
            {
                // A null terminal or a null OfflineDefaultAccountId both reach the throw, so the
                // offline path never returns null.
                return _businessAccountProvider.Get(accountEntityConfiguration.CashierTerminal
                    ?.OfflineDefaultAccountId?.ToString() ??
                    throw new InvalidOperationException(Language.Translate(46361)));
            }

            var accountId = GetDefaultAccountIdByCashierPayment(accountEntityConfiguration.CashierPayment);

            if (!accountId.HasValue)
            {
                // CashierUser and CashierTerminal are dereferenced without null checks on the
                // online path, so both must be set.
                accountId = GetValueOrNull(accountEntityConfiguration.CashierUser.DefaultAccountId);
            }

            if (!accountId.HasValue)
            {
                accountId = GetValueOrNull(accountEntityConfiguration.CashierTerminal.DefaultAccountId);
            }

            if (!accountId.HasValue)
            {
                return null;
            }

            return _businessAccountProvider.Get(accountId.Value.ToString());
        }

        /// <summary>
        /// Maps the zero "no account" marker to null, e.g. 0 gives null and 15 gives 15.
        /// </summary>
        private int? GetValueOrNull(int value)
        {
            return value != 0 ? value : (int?)null;
        }

        private int? GetDefaultAccountIdByCashierPayment((PaymentTypeBE Payment, XConfigDocumentsTypesBE DocumentType) cashierPayment)
        {
            if (cashierPayment.Payment == null)
            {
                return null;
            }

            var defaultAccountId = 0;
            // An In flow takes CashierAccountId and an Out flow takes BusinessAccountId; any other
            // flow, or a zero id, leaves 0, which becomes null. DocumentType must be non-null
            // whenever Payment is set.
            if (cashierPayment.DocumentType.CashierFlow == (int)TypeEntityBE.CashierFlowEnum.In &&
                cashierPayment.Payment.CashierAccountId != 0)
            {
                defaultAccountId = cashierPayment.Payment.CashierAccountId;
            }
            else if (cashierPayment.DocumentType.CashierFlow == (int)TypeEntityBE.CashierFlowEnum.Out &&
                cashierPayment.Payment.BusinessAccountId != 0)
            {
                defaultAccountId = cashierPayment.Payment.BusinessAccountId;
            }

            return GetValueOrNull(defaultAccountId);
        }
    }
}
