using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The Guita payments of the documents (table PaymentGuitaDetails), kept by their Guid with the
    /// gateway's transaction id.
    /// </summary>
    public class GuitaPaymentDetailProvider
    {
        private readonly DbUniversal _currentDb;

        public GuitaPaymentDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>Writes the payment, replacing the row with the same Guid.</summary>
        public bool Save(PaymentGuitaDetail entity)
        {
            return _currentDb.ExecuteCommand(
                @"REPLACE INTO PaymentGuitaDetails
                    (Guid, DocumentNumber, DocumentSerieId, DocumentTypeId, TransactionId, DocumentGuid, Otp, PhoneNumber, Amount)
                  VALUES
                    (@p_guid, @p_documentNumber, @p_documentSerieId, @p_documentTypeId, @p_transactionId, @p_documentGuid, @p_otp, @p_phoneNumber, @p_amount);",
                _currentDb.CreateParameter("@p_guid", entity.Guid.ToString()),
                _currentDb.CreateParameter("@p_documentNumber", entity.DocumentNumber),
                _currentDb.CreateParameter("@p_documentSerieId", entity.DocumentSerieId),
                _currentDb.CreateParameter("@p_documentTypeId", entity.DocumentTypeId),
                _currentDb.CreateParameter("@p_transactionId", entity.TransactionId.ToString()),
                _currentDb.CreateParameter("@p_documentGuid", entity.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_otp", entity.Otp),
                _currentDb.CreateParameter("@p_phoneNumber", entity.PhoneNumber),
                _currentDb.CreateParameter("@p_amount", entity.Amount)) > 0;
        }
    }
}
