/*
 * Carries the inputs for choosing a default business account: cashier user, terminal, and a
 * payment/document-type pair, plus an offline flag fixed at construction that cannot change
 * afterwards.
 */
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow
{
    public class DefaultBusinessAccountEntityConfiguration
    {
        private readonly bool _isOffline;

        public DefaultBusinessAccountEntityConfiguration(bool isOffline)
        {
            _isOffline = isOffline;
        }

        public UserBE CashierUser { get; set; }
        public TerminalBE CashierTerminal { get; set; }
        public bool IsOffline => _isOffline;
        public (PaymentTypeBE Payment, XConfigDocumentsTypesBE DocumentType) CashierPayment { get; set; }
    }
}
