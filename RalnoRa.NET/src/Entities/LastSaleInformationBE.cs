/*
 * Summarizes the last sale: document type, series and number, total, exchange, total discounts,
 * payment mode, customer key, name and VAT number, and the document Guid. It is filled either in
 * one step by the full constructor or by setting properties after using the empty one. Delivered
 * is its only derived value and is recomputed from Total and Exchange on each read.
 */
using System;

namespace RalnoRa.Entities
{
    public class LastSaleInformationBE
    {
        private string _documentType;
        private string _serie;
        private int _number;
        private decimal _total;
        private decimal _exchange;
        private string _customerKeyId;
        private string _customerName;
        private string _customerVat;
        private string _paymentMode;
        private decimal _totalDiscounts;
        private Guid _documentGuid;

        public LastSaleInformationBE()
        {
        }

        /// <summary>
        /// Copies each argument into the field of the same name without any checks; nulls and
        /// negative amounts are stored as given.
        /// </summary>
        public LastSaleInformationBE(string documentType, string serie, int number, decimal total, decimal exchange, string customerKeyId, string customerName, string customerVat, string paymentMode, decimal totalDiscounts, Guid documentGuid)
        {
            this._documentType = documentType;
            this._serie = serie;
            this._number = number;
            this._total = total;
            this._exchange = exchange;
            this._customerKeyId = customerKeyId;
            this._customerName = customerName;
            this._customerVat = customerVat;
            this._paymentMode = paymentMode;
            this._totalDiscounts = totalDiscounts;
            this._documentGuid = documentGuid;
        }

        public string DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; }
        }

        public string Serie
        {
            get { return _serie; }
            set { _serie = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }

        public decimal Exchange
        {
            get { return _exchange; }
            set { _exchange = value; }
        }

        public string CustomerKeyId
        {
            get { return _customerKeyId; }
            set { _customerKeyId = value; }
        }

        public string CustomerName
        {
            get { return _customerName; }
            set { _customerName = value; }
        }

        public string CustomerVat
        {
            get { return _customerVat; }
            set { _customerVat = value; }
        }

        public string PaymentMode
        {
            get { return _paymentMode; }
            set { _paymentMode = value; }
        }

        public string Delivered
        {
            // Adds total and exchange and formats them with "N2": two decimals and the current
            // culture's group separator. For example, total 12.50 and exchange 7.50 give "20.00",
            // and 1234.5 plus 0 gives "1,234.50" under en-US.
            get { return (_total + _exchange).ToString("N2");}
        }

        /// <summary>
        /// TotalDiscounts has no effect on Delivered.
        /// </summary>
        public decimal TotalDiscounts
        {
            get { return _totalDiscounts; }
            set { _totalDiscounts = value; }
        }

        public Guid DocumentGuid
        {
            get { return _documentGuid; }
            set { _documentGuid = value; }
        }
    }
}
