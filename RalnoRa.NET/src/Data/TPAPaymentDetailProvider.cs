using System;
using System.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Payments made on a payment terminal (table TPAPaymentDetail), keyed by the Guid that the
    /// document's payment line holds as its child.
    /// </summary>
    public class TPAPaymentDetailProvider
    {
        private readonly DbUniversal _currentDb;

        public TPAPaymentDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TPAPaymentDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The terminal payment with this Guid, or null when there is none.
        /// </summary>
        public TPAPaymentDetail Get(Guid guid)
        {
            DataRow row = _currentDb.GetDataRow(@"SELECT Guid, DocumentTypeId, DocumentSerieId, DocumentNumber, PaymentTypeId, DeferredDate, Amount,
                                                         PaymentIdentification, MerchantReceipt, CustomerReceipt
                                                  FROM TPAPaymentDetail WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", guid.ToString()));

            return row == null ? null : DataRowMapper.Fill(new TPAPaymentDetail(), row);
        }
    }
}
