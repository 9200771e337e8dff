/*
 * Holds one payment line of a voucher: a voucher key, a document reference made of type, serie and
 * number ids, an amount, and an optional Voucher object. Every property only reads or writes its
 * backing field with no checks, so VoucherGuid and Voucher are not kept in step by this class.
 */
using System;

namespace RalnoRa.Entities
{
    public class VoucherPaymentDetail
    {
        /// <summary>
        /// Key of this payment line; stays Guid.Empty until a caller assigns it.
        /// </summary>
        private Guid _guid;

        private Guid _voucherGuid;

        private int _docTypeId;

        private int _docNumber;

        private int _docSerieId;

        private decimal _amount;

		/// <summary>
		/// Object reference that is separate from _voucherGuid; setting one leaves the other
		/// unchanged.
		/// </summary>
		private Voucher _voucher;





		public Guid Guid
		{
			get
			{
				return _guid;
			}
			set
			{
				_guid = value;
			}
		}

        public Guid VoucherGuid
        {
            get
            {
                return _voucherGuid;
            }
            set
            {
                _voucherGuid = value;
            }
        }

        public int DocTypeId
        {
            get
            {
                return _docTypeId;
            }
            set
            {
                _docTypeId = value;
            }
        }

        public int DocNumber
        {
            get
            {
                return _docNumber;
            }
            set
            {
                _docNumber = value;
            }
        }

        public int DocSerieId
        {
            get
            {
                return _docSerieId;
            }
            set
            {
                _docSerieId = value;
            }
        }

        /// <summary>
        /// Accepts any decimal, including zero and negative values, because nothing here checks
        /// sign or range.
        /// </summary>
        public decimal Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
            }
        }

        public Voucher Voucher
        {
            get
            {
                return _voucher;
            }
            set
            {
                _voucher = value;
            }
        }
    }
}
