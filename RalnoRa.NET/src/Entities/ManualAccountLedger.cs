/*
 * Represents one manual ledger entry whose comment text is fixed in the constructor and cannot be
 * changed afterwards. PaymentDate, BalanceType and Total are plain settable properties.
 */
using System;
using System.Linq;

namespace RalnoRa.Entities
{
    public class ManualAccountLedger
    {
        public ManualAccountLedger(string comments, int documentTypeId, int serieId, int number, int paymentTypeId)
        {
            // A nonzero documentTypeId makes the comment the document identifier's
            // StringIdentifier, ignoring the comments argument; the first payment type whose Id
            // matches adds " - " and its Description, and with no match the identifier stands
            // alone.
            if (documentTypeId != 0)
            {
                DocumentIdentifier documentIdentifier = new DocumentIdentifier(documentTypeId, serieId, number);

                _comments = documentIdentifier.StringIdentifier;

                var paymentType = Utils.GlobalVars.GlobalListPaymentType.Where(x => x.Id == paymentTypeId).FirstOrDefault();
                if (paymentType != null)
                    _comments += " - " + paymentType.Description;
            }
            else
                _comments = comments;
        }

        public DateTime PaymentDate { get; set; }

        private string _comments;
        public string Comments { get { return _comments; } }

        public string BalanceType { get; set; }

        public decimal Total { get; set; }

    }
}
