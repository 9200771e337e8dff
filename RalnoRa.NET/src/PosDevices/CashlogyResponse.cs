using System;
using RalnoRa.Framework;

namespace RalnoRa.PosDevices
{
    /// <summary>
    /// What the cash machine answered to an operation: whether it succeeded, the amounts in, owed,
    /// given as change and paid out, and a message for the user (empty unless the answer has one).
    /// </summary>
    public class ResponseArgs : EventArgs
    {
        public enum TransactionType
        {
            Sale,
            Payment
        }

        public string OperationIdentifier { get; set; }
        public bool SuccessfullOperation { get; set; }
        public TransactionType Type { get; set; }
        public decimal TotalInserted { get; set; }
        public decimal TotalOwed { get; set; }
        public decimal TotalChange { get; set; }
        public decimal TotalPaidOut { get; set; }
        public ExtraData ExtraData { get; set; } = new ExtraData();
    }

    /// <summary>
    /// A message that goes with a cash machine answer: its text, the image it is shown with,
    /// whether it is shown and whether it stops the sale.
    /// </summary>
    public class ExtraData
    {
        public string Data { get; set; }
        public MessageImage Type { get; set; }
        public bool ShowMessage { get; set; }
        public bool MessageBlocksExecution { get; set; }
    }
}
