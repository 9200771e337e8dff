/*
 * Reads and writes voucherpaymentdetail rows, each a payment amount tied to a voucher and to a
 * document identified by type, series and number. Guids are passed to queries as text.
 * GetVoucherPaymentDetail turns each row into a VoucherPaymentDetail, and Save picks Insert or
 * Update from the caller's isNew flag. Only the single-item Get also attaches the parent Voucher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class VoucherPaymentDetailProvider : IEntityProvider<VoucherPaymentDetail>, IEntityProvider<VoucherPaymentDetail, string>
    {
        /// <summary>
        /// Used for this class's own queries; the parameterless constructor takes
        /// Db.CurrentDatabase.
        /// </summary>
        private DbUniversal _currentDb;

        public VoucherPaymentDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public VoucherPaymentDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The key is the Guid as text; text that is not a Guid gives null.
        /// </summary>
        public VoucherPaymentDetail Get(string KeyId)
        {
            Guid guid;
            if (!Guid.TryParse(KeyId, out guid))
                return null;

            return Get(guid);
        }

        /// <summary>
        /// Returns null when no row has this Guid; otherwise returns the detail with its Voucher
        /// loaded by GetVoucher.
        /// </summary>
        public VoucherPaymentDetail Get(Guid guid)
        {
            string sqlSentence = @"SELECT Guid, VoucherGuid, DocTypeId, DocSerieId, DocNumber, Amount FROM voucherpaymentdetail WHERE Guid = @p_guid;";

            DbParameter[] dbParameters = {
                _currentDb.CreateParameter("@p_guid",guid.ToString())
            };

            DataRow dr = _currentDb.GetDataRow(sqlSentence, dbParameters);
            VoucherPaymentDetail item = null;
            if (dr != null)
            {
                item = GetVoucherPaymentDetail(dr);
                if (item != null)
                {
                    item.Voucher = GetVoucher(item.VoucherGuid);
                }
            }
            return item;
        }

        /// <summary>
        /// A new VoucherProvider built with its parameterless constructor is used, so the voucher
        /// is read from that provider's default database rather than through _currentDb.
        /// </summary>
        private Voucher GetVoucher(Guid guid)
        {
            return new VoucherProvider().Get(guid);
        }

        /// <summary>
        /// Returns every row with Voucher left unset; a null table gives an empty list.
        /// </summary>
        public List<VoucherPaymentDetail> GetAll()
        {

            string sqlSentence = @"SELECT Guid, VoucherGuid, DocTypeId, DocSerieId, DocNumber, Amount FROM voucherpaymentdetail ";

            List<VoucherPaymentDetail> list = new List<VoucherPaymentDetail>();
            VoucherPaymentDetail item;
            DataTable dt = _currentDb.GetDataTable(sqlSentence);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    item = GetVoucherPaymentDetail(dt.Rows[i]);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Deletes by the entity's Guid alone and returns true whenever ExecuteCommand returns,
        /// whether or not a row matched; errors propagate to the caller.
        /// </summary>
        public bool Delete(VoucherPaymentDetail voucherDetail)
        {
            DbParameter[] dbParameters = new DbParameter[1];

            string sqlSentence = @"
                    DELETE FROM voucherpaymentdetail
                    WHERE  
                        Guid = @p_guid;";
            dbParameters[0] = _currentDb.CreateParameter("@p_guid", voucherDetail.Guid);
            _currentDb.ExecuteCommand(sqlSentence, dbParameters);
            return true;
        }

        /// <summary>
        /// Deletes every detail row for one document, matched by type, series and number together,
        /// and returns true the same way.
        /// </summary>
        public bool Delete(int documentTypeId, int serieId, int number)
        {
            DbParameter[] dbParameters = new DbParameter[3];

            string sqlSentence = @"
                    DELETE FROM voucherpaymentdetail
                    WHERE 
                        DocTypeId = @p_docTypeId AND DocSerieId = @p_docSerieId AND DocNumber = @p_docNumber";
            dbParameters[0] = _currentDb.CreateParameter("@p_docTypeId", documentTypeId);
            dbParameters[1] = _currentDb.CreateParameter("@p_docSerieId", serieId);
            dbParameters[2] = _currentDb.CreateParameter("@p_docNumber", number);
            _currentDb.ExecuteCommand(sqlSentence, dbParameters);
            return true;
        }

        /// <summary>
        /// isNew picks the statement: true inserts, and false updates the row with the same Guid.
        /// Errors are logged and rethrown, so this returns true or throws.
        /// </summary>
        public bool Save(VoucherPaymentDetail Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {
                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds an entity from a row, leaving null columns at their defaults, and never returns
        /// null. Guid columns are parsed with the Guid constructor, so non-Guid text throws
        /// FormatException.
        /// </summary>
        private VoucherPaymentDetail GetVoucherPaymentDetail(DataRow dr)
        {
            VoucherPaymentDetail voucherDetail = new VoucherPaymentDetail();

            if (!dr.IsNull("Guid"))
                voucherDetail.Guid = new Guid(dr["Guid"].ToString());
            if (!dr.IsNull("VoucherGuid"))
                voucherDetail.VoucherGuid = new Guid(dr["VoucherGuid"].ToString());
            if (!dr.IsNull("DocTypeId"))
                voucherDetail.DocTypeId = Convert.ToInt32(dr["DocTypeId"].ToString());
            if (!dr.IsNull("DocSerieId"))
                voucherDetail.DocSerieId = Convert.ToInt32(dr["DocSerieId"].ToString());
            if (!dr.IsNull("DocNumber"))
                voucherDetail.DocNumber = Convert.ToInt32(dr["DocNumber"].ToString());
            if (!dr.IsNull("Amount"))
                voucherDetail.Amount = StringUtils.StringToDecimal(dr["Amount"].ToString());

            return voucherDetail;
        }

        /// <summary>
        /// The caller must supply the Guid. It is written as text, as is VoucherGuid, matching the
        /// text form Get searches with.
        /// </summary>
        private void Insert(VoucherPaymentDetail voucherDetail)
        {
            DbParameter[] dbParameters = new DbParameter[6];


            string sqlSentence = @"INSERT into voucherpaymentdetail
                  (
                    Guid, VoucherGuid, DocTypeId, DocSerieId, DocNumber, Amount
                  )
                  VALUES
                  (
                    @p_guid, @p_voucherGuid, @p_docTypeId, @p_docSerieId, @p_docNumber, @p_amount
                  )";
            dbParameters[0] = _currentDb.CreateParameter("@p_guid", voucherDetail.Guid.ToString());
            dbParameters[1] = _currentDb.CreateParameter("@p_voucherGuid", voucherDetail.VoucherGuid.ToString());
            dbParameters[2] = _currentDb.CreateParameter("@p_docTypeId", voucherDetail.DocTypeId);
            dbParameters[3] = _currentDb.CreateParameter("@p_docSerieId", voucherDetail.DocSerieId);
            dbParameters[4] = _currentDb.CreateParameter("@p_docNumber", voucherDetail.DocNumber);
            dbParameters[5] = _currentDb.CreateParameter("@p_amount", voucherDetail.Amount);
            _currentDb.ExecuteCommand(sqlSentence, dbParameters);
        }

        /// <summary>
        /// Rewrites every column except Guid, which selects the row to change.
        /// </summary>
        private void Update(VoucherPaymentDetail voucherDetail)
        {
            DbParameter[] dbParameters = new DbParameter[6];

            string sqlSentence = @"
                    UPDATE voucherpaymentdetail
                    SET
                        VoucherGuid = @p_voucherGuid, DocTypeId = @p_docTypeId, DocSerieId = @p_docSerieId, DocNumber = @p_docNumber, Amount = @p_amount 
                    WHERE  
                        Guid = @p_guid;";

            dbParameters[0] = _currentDb.CreateParameter("@p_guid", voucherDetail.Guid.ToString());
            dbParameters[1] = _currentDb.CreateParameter("@p_voucherGuid", voucherDetail.VoucherGuid.ToString());
            dbParameters[2] = _currentDb.CreateParameter("@p_docTypeId", voucherDetail.DocTypeId);
            dbParameters[3] = _currentDb.CreateParameter("@p_docSerieId", voucherDetail.DocSerieId);
            dbParameters[4] = _currentDb.CreateParameter("@p_docNumber", voucherDetail.DocNumber);
            dbParameters[5] = _currentDb.CreateParameter("@p_amount", voucherDetail.Amount);
            _currentDb.ExecuteCommand(sqlSentence, dbParameters);
        }
    }
}
