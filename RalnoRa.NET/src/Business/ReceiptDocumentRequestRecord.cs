/*
 * Bundles the receipt header, document type, entity, cashier account and user that make up one
 * receipt document request. Only Entity and IsNewReceiptRequest stay writable after construction.
 */
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    public class ReceiptDocumentRequestRecord
    {
        public ReceiptDocumentRequestRecord(ReceiptHeaderBE receiptHeader, XConfigDocumentsTypesBE documentType, Entity entity, BusinessAccount cashierAccount, UserBE user)
        {
            ReceiptHeader = receiptHeader;
            DocumentType = documentType;
            Entity = entity;
            CashierAccount = cashierAccount;
            User = user;
        }

        public ReceiptHeaderBE ReceiptHeader { get; }
        public XConfigDocumentsTypesBE DocumentType { get; }
        public Entity Entity { get; set; }
        public BusinessAccount CashierAccount { get; }
        public UserBE User { get; }
        /// <summary>
        /// The constructor never sets this flag, so it stays false until a caller assigns it.
        /// </summary>
        public bool IsNewReceiptRequest { get; set; }
    }
}
