/*
 * Reads and writes rows of the MBReferences table through a DbUniversal connection and maps each
 * row to an MBReference. Every read starts from the column list in BaseSql, adds its own where
 * clause, and passes rows through FillObject, which yields null for a row missing a required
 * column; the list methods then drop those nulls. Save sends new objects to the private Insert and
 * existing ones to the private Update, and Insert can add MBReferencesGroup rows in the same
 * command batch. Each method that runs SQL itself writes any exception to Log and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Get(string) only parses its text as a Guid and hands it to Get(Guid), so both keyed lookups
    /// end in the same query.
    /// </summary>
    public class MBReferenceProvider : IEntityProvider<MBReference>, IEntityProvider<MBReference, string>
    {
        #region members

        /// <summary>
        /// Every query and command in this class runs on this connection; it is chosen once, when
        /// the object is built.
        /// </summary>
        private DbUniversal _currentDb;

        #endregion

        #region constructors

        public MBReferenceProvider()
        {
            // The field holds whatever Db.CurrentDatabase returns at construction time, so a later
            // change to that value does not reach this instance.
            _currentDb = Db.CurrentDatabase;
        }

        public MBReferenceProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #endregion

        #region interface implementation

        public MBReference Get(Guid guid)
        {
            #region logic

            MBReference result = null;

            // BaseSql has no where clause or terminator, so each lookup appends its own filter and
            // the closing semicolon.
            string sql = BaseSql() + " Where Guid = @p_guid;";

            try
            {
                DbParameter[] param = new DbParameter[] { _currentDb.CreateParameter("@p_guid", guid) };

                // FillObject turns a null row, or one missing a required column, into a null
                // result.
                result = FillObject(_currentDb.GetDataRow(sql, param));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Logging first and then rethrowing means the caller still sees the failure while
                // it is also recorded.
                throw ex;
            }

            #endregion

            return result;
        }

        public MBReference Find(string hashCode)
        {
            #region logic

            MBReference result = null;

            // HashCode is the value Insert stores, generating it on the entity first when it is
            // empty.
            string sql = BaseSql() + " Where hashCode = @p_hashCode;";
            try
            {
                DbParameter[] param = new DbParameter[] { _currentDb.CreateParameter("@p_hashCode", hashCode) };

                result = FillObject(_currentDb.GetDataRow(sql, param));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return result;
        }

        public MBReference GetForDocument(Guid relatedGuid)
        {
            #region logic

            MBReference result = null;

            // RelatedGuid is set by Insert and later by UpdateValidationDocument, which links a
            // reference to its document.
            string sql = BaseSql() + " Where RelatedGuid = @p_relatedGuid;";
            try
            {
                DbParameter[] param = new DbParameter[] { _currentDb.CreateParameter("@p_relatedGuid", relatedGuid) };

                result = FillObject(_currentDb.GetDataRow(sql, param));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return result;
        }

        public List<MBReference> GetAll()
        {
            #region logic

            List<MBReference> response = new List<MBReference>();

            // With no where clause, this returns every row in the table.
            string sql = BaseSql() + ";";

            try
            {
                DataTable dt = _currentDb.GetDataTable(sql);

                // A null or empty table leaves the list empty, so callers get an empty list rather
                // than null.
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        MBReference item = FillObject(dr);

                        // Rows that fail FillObject's required-column check are skipped, so the
                        // list can be shorter than the table.
                        if (item != null)
                        {
                            response.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return response;
        }

        public List<MBReference> GetAll(DateTime start, DateTime end)
        {
            #region logic

            List<MBReference> response = new List<MBReference>();

            // Both sides go through date(), so time of day is ignored and both ends are inclusive:
            // passing the same day as start and end returns every row created that day, newest
            // first.
            string sql = BaseSql() + " where date(CreateDate) Between date(@p_start) and date(@p_end) order by CreateDate Desc;";

            try
            {
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_start", start),
                                                            _currentDb.CreateParameter("@p_end", end)
                                                        };

                DataTable dt = _currentDb.GetDataTable(sql, param);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        MBReference item = FillObject(dr);

                        if (item != null)
                        {
                            response.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return response;
        }

        public List<MBReference> GetAllPaid(DateTime start, DateTime end)
        {
            #region logic

            List<MBReference> response = new List<MBReference>();

            // Unlike the CreateDate query, PaidDate is compared as a full date and time: an end of
            // midnight on a day leaves out payments made later that day. Only rows with Paid = 1
            // are returned.
            string sql = BaseSql() + " where Paid = 1 and PaidDate Between @p_start and @p_end order by PaidDate Desc;";

            try
            {
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_start", start),
                                                            _currentDb.CreateParameter("@p_end", end)
                                                        };

                DataTable dt = _currentDb.GetDataTable(sql, param);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        MBReference item = FillObject(dr);

                        if (item != null)
                        {
                            response.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return response;
        }

        /// <summary>
        /// Returns the row with the highest Reference in the highest Serie of the given entity,
        /// optionally limited to references whose padded text begins with prefix; null when nothing
        /// matches.
        /// </summary>
        public MBReference GetLastEntry(int entity, string prefix)
        {
            #region logic

            MBReference result = null;
            // The filter is added only when prefix has text. The reference is cast to text and
            // left-padded to nine digits, so Reference 1234 becomes 000001234 and matches a prefix
            // of 0000.
            string sqlPrefix = String.IsNullOrEmpty(prefix) ? "" : "and lpad(cast(Reference as char(10)), 9, '0') like @p_prefix";
            // entity is an int written straight into the text. The subquery picks the highest
            // Serie for the entity over all its rows, ignoring the prefix, so if that series has
            // no reference with the prefix the result is null.
            string sql = BaseSql() + string.Format(" where Entity = {0} {1} and Serie = (select max(Serie) from MBReferences where Entity = {2}) order by reference DESC limit 1;", entity, sqlPrefix, entity);
            try
            {
                // The prefix parameter is created even when the SQL does not use it; a null prefix
                // gives just the wildcard.
                DbParameter[] param = new DbParameter[] { _currentDb.CreateParameter("@p_prefix", (prefix ?? "") + "%") };

                DataRow dr = _currentDb.GetDataRow(sql, param);

                // This check is stricter than FillObject's: Serie must also be present, otherwise
                // the result stays null.
                if (dr != null && !dr.IsNull("Guid") && !dr.IsNull("Serie") && !dr.IsNull("Entity") && !dr.IsNull("Reference") && !dr.IsNull("Amount") && !dr.IsNull("CreateDate"))
                {
                    // Only Guid, Reference, Amount, CreateDate and Serie are read from the row,
                    // and the entity argument is used in place of the Entity column; the other
                    // columns are not read here.
                    result = new MBReference(new Guid(dr["Guid"].ToString()),
                                entity,
                                Convert.ToInt32(dr["Reference"]),
                                Convert.ToDecimal(dr["Amount"]),
                                Convert.ToDateTime(dr["CreateDate"]));

                    result.Serie = Convert.ToInt32(dr["Serie"]);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return result;
        }

        /// <summary>
        /// isNew defaults to true, so a caller changing an existing row must pass false. The method
        /// returns true or throws; it never returns false.
        /// </summary>
        public bool Save(MBReference Entity, bool isNew = true)
        {
            #region logic

            try
            {
                if (isNew)
                {
                    Insert(Entity);
                }
                else
                {
                    this.Update(Entity);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        public void Fill(MBReference Entity)
        {
            #region logic
            #endregion
        }

        #endregion

        #region methods

        /// <summary>
        /// Writes the message only to the object's ValidationError, not to the table, and checks in
        /// order: an empty Guid wins over an empty RelatedGuid. When both are set, any existing
        /// ValidationError is left as it was, and the result is whatever IsValid on MBReference
        /// reports.
        /// </summary>
        public bool ValidateReference(MBReference reference)
        {
            #region validate

            if (reference.Guid.Equals(Guid.Empty))
            {
                reference.ValidationError = "Esta referência não foi gerada nesta aplicação";
            }
            else if (reference.RelatedGuid.Equals(Guid.Empty))
            {
                reference.ValidationError = "Não exitem documentos relacionados com o pagamento desta referência";
            }

            #endregion

            return reference.IsValid;
        }

        /// <summary>
        /// Changes only the ValidationError column of the row with this Guid; other columns stay as
        /// they are.
        /// </summary>
        public void UpdateValidationError(Guid guid, string validationError)
        {
            #region logic

            string sql

            = "Update MBReferences "
            + "Set "
            + " ValidationError = @p_validationError "
            + " where Guid = @p_guid;";

            try
            {
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_guid", guid),
                                                            _currentDb.CreateParameter("@p_validationError", validationError)
                                                        };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
               Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// Marks the row NotToProcess, records the motive, the database server's NOW() and the
        /// current user's id. The SQL text, including SystemSettings.CurrentUser.Id, is built
        /// before the try block, so a failure there is not logged by this method.
        /// </summary>
        public void UpdateValidationMotive(Guid guid, string validationMotive)
        {
            #region logic

            string sql

            = "Update MBReferences "
            + "Set "
            + " NotToProcess = 1, ValidationMotive = @p_validationMotive, ValidationDate = NOW(), ValidationUserId = " + SystemSettings.CurrentUser.Id.ToString() + " "
            + " where Guid = @p_guid;";

            try
            {
                DbParameter[] param = new DbParameter[]{
                                                            _currentDb.CreateParameter("@p_guid", guid),
                                                            _currentDb.CreateParameter("@p_validationMotive", validationMotive)
                                                        };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// Links the reference to a document: writes RelatedGuid, the literal RelationType 1,
        /// NotToProcess, the motive, the server time and the current user's id taken from
        /// SystemSettings.
        /// </summary>
        public void UpdateValidationDocument(MBReference entity)
        {
            #region logic

            string receiptGuidSQL = "";

            // ReceiptGuid is written only when the entity has one, so an empty value on the object
            // never clears a receipt already stored.
            if (!entity.ReceiptGuid.Equals(Guid.Empty))
            {
                receiptGuidSQL = ", ReceiptGuid = @p_receiptGuid"; 
            }

            string sql

            = "Update MBReferences "
            + "Set "
            + " RelatedGuid = @p_relatedGuid, RelationType = 1, NotToProcess = 1, ValidationMotive = @p_validationMotive, ValidationDate = NOW(), ValidationUserId = " + SystemSettings.CurrentUser.Id.ToString() + " "
            + receiptGuidSQL
            + " where Guid = @p_guid;";

            try
            {
                // The receipt parameter is always passed, even when the SQL text leaves
                // ReceiptGuid out.
                DbParameter[] param = new DbParameter[]{
                                                            _currentDb.CreateParameter("@p_guid", entity.Guid),
                                                            _currentDb.CreateParameter("@p_relatedGuid", entity.RelatedGuid),
                                                            _currentDb.CreateParameter("@p_validationMotive", entity.ValidationMotive),
                                                            _currentDb.CreateParameter("@p_receiptGuid", entity.ReceiptGuid)
                                                        };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// Sets the receipt and NotToProcess on one row; a null or empty validationError leaves the
        /// stored ValidationError unchanged.
        /// </summary>
        public void UpdateReceipt(Guid guid, Guid receiptGuid, string validationError = null)
        {
            #region logic

            string sql

            = "Update MBReferences "
            + "Set "
            + " NotToProcess = 1, ReceiptGuid = @p_receiptGuid ";

            // The column is added only for a non-empty message, although the parameter below is
            // always created.
            if (!string.IsNullOrEmpty(validationError))
            {
                sql += ", ValidationError = @p_validationError ";
            }

            sql += " where Guid = @p_guid;";

            try
            {
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_guid", guid),
                                                            _currentDb.CreateParameter("@p_receiptGuid", receiptGuid),
                                                            _currentDb.CreateParameter("@p_validationError", validationError)
                                                        };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// Text that is not a valid Guid returns null without running a query or logging anything.
        /// </summary>
        public MBReference Get(string guid)
        {
            #region logic

            Guid tmpGuid;

            MBReference result = null;

            if (Guid.TryParse(guid, out tmpGuid))
            {
                result = Get(tmpGuid);
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Removes only the MBReferences row with this Guid; the MBReferencesGroup rows that Insert
        /// may have added are not touched here. Returns true or throws.
        /// </summary>
        public bool Delete(MBReference Entity)
        {
            #region logic

            string sql = "Delete from MBReferences where Guid = @p_guid;";

            try
            {
                DbParameter[] param = new DbParameter[] { _currentDb.CreateParameter("@p_guid", Entity.Guid) };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return true;
        }

        /// <summary>
        /// Does not delete any reference: every row pointing at this receipt gets Guid.Empty as its
        /// ReceiptGuid instead, so the references stay and are only unlinked.
        /// </summary>
        public bool DeleteReceipt(Guid receiptGuid)
        {
            #region logic

            string sql = "Update MBReferences Set " + " ReceiptGuid = @p_newReceiptGuid " + " where ReceiptGuid = @p_oldReceiptGuid;";

            try
            {
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_oldReceiptGuid", receiptGuid),
                                                            _currentDb.CreateParameter("@p_newReceiptGuid", Guid.Empty)
                                                        };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion

            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Adds one MBReferences row and, for grouped documents, one MBReferencesGroup row per
        /// document, all sent in a single command.
        /// </summary>
        private void Insert(MBReference entity)
        {
            #region logic

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(@"
                    Insert into MBReferences
                       (
                        Guid, RelatedGuid, RelationType, Serie, Entity, Reference, Amount, CreateDate, Paid, PaidDate, ValidationError, NotToProcess, ReceiptGuid, hashcode 
                       )
                    values
                       (
                        @p_guid, @p_relatedGuid, @p_relationType, @p_serie, @p_entity, @p_reference, @p_amount, @p_createDate, @p_paid, @p_paidDate, @p_validationError, @p_notToProcess, @p_receiptGuid, @p_hashcode
                       );");


            try
            {
                // The hash is generated on the caller's object before the parameters are built, so
                // the object keeps the stored value and Find can locate the row later.
                if (string.IsNullOrEmpty(entity.HashCode))
                {
                    entity.GenerateHashCode();
                }

                // A null ValidationError is sent as an empty string, so the column gets empty text
                // and not NULL.
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_guid", entity.Guid),
                                                            _currentDb.CreateParameter("@p_relatedGuid", entity.RelatedGuid),
                                                            _currentDb.CreateParameter("@p_relationType", entity.RelationType),
                                                            _currentDb.CreateParameter("@p_serie", entity.Serie),
                                                            _currentDb.CreateParameter("@p_entity", entity.Entity),
                                                            _currentDb.CreateParameter("@p_reference", entity.Reference),
                                                            _currentDb.CreateParameter("@p_amount", entity.Amount),
                                                            _currentDb.CreateParameter("@p_createDate", entity.CreateDate),
                                                            _currentDb.CreateParameter("@p_paid", entity.Paid),
                                                            _currentDb.CreateParameter("@p_paidDate", entity.PaidDate),
                                                            _currentDb.CreateParameter("@p_validationError", entity.ValidationError == null ? string.Empty : entity.ValidationError),
                                                            _currentDb.CreateParameter("@p_notToProcess", entity.NotToProcess),
                                                            _currentDb.CreateParameter("@p_receiptGuid", entity.ReceiptGuid),
                                                            _currentDb.CreateParameter("@p_hashCode", entity.HashCode)
                                                        };

                // Group rows are added only for GroupedDocument with at least one document Guid.
                // Each goes in as its own insert with GroupGuid set to the reference's
                // RelatedGuid: three document Guids give one reference insert and three group
                // inserts in one batch.
                if (entity.RelationType == MBDocReferenceRelationType.GroupedDocument &&
                    entity.DocumentGuids != null && entity.DocumentGuids.Count > 0)
                {
                    for (int i = 0; i < entity.DocumentGuids.Count; i++)
                    {
                        sb.AppendLine(string.Format("Insert into MBReferencesGroup(GroupGuid,DocumentGuid) values ('{0}','{1}');", entity.RelatedGuid, entity.DocumentGuids[i]));
                    }
                }
                // The batch runs as one command, with the reference insert first and the group
                // inserts after it.
                _currentDb.ExecuteCommand(sb.ToString(), param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// Changes only Paid, PaidDate, ValidationError, NotToProcess and, when set, ReceiptGuid;
        /// Amount, Reference, Serie and the other columns keep their stored values.
        /// </summary>
        private void Update(MBReference entity)
        {
            #region logic

            string receiptGuidSQL = "";

            // As in UpdateValidationDocument, an empty ReceiptGuid on the entity leaves the stored
            // receipt as it is.
            if (!entity.ReceiptGuid.Equals(Guid.Empty))
            {
                receiptGuidSQL = ", ReceiptGuid = @p_receiptGuid";
            }

            string sql

            = "Update MBReferences "
            + "Set "
            + "  Paid = @p_paid, PaidDate = @p_paidDate, ValidationError = @p_validationError, NotToProcess = @p_notToProcess "
            + receiptGuidSQL
            + " where Guid = @p_guid;";

            try
            {
                DbParameter[] param = new DbParameter[] {
                                                            _currentDb.CreateParameter("@p_guid", entity.Guid),
                                                            _currentDb.CreateParameter("@p_paid", entity.Paid),
                                                            _currentDb.CreateParameter("@p_paidDate", entity.PaidDate),
                                                            _currentDb.CreateParameter("@p_validationError", entity.ValidationError == null ? string.Empty : entity.ValidationError),
                                                            _currentDb.CreateParameter("@p_notToProcess", entity.NotToProcess),
                                                            _currentDb.CreateParameter("@p_receiptGuid", entity.ReceiptGuid)
                                                        };

                _currentDb.ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// FillObject and GetLastEntry read columns by these names, so a column added or renamed
        /// here must also be handled there.
        /// </summary>
        private string BaseSql()
        {
            return @"select
                     Guid, 
                     RelatedGuid, 
                     RelationType,
                     Serie, 
                     Entity, 
                     Reference,  
                     Amount, 
                     CreateDate, 
                     Paid, 
                     PaidDate, 
                     ValidationError,
                     NotToProcess, 
                     ReceiptGuid,
                     HashCode
                   from 
                     MBReferences";
        }

        /// <summary>
        /// Maps one row to an MBReference, or returns null when the row is null or lacks a required
        /// column; optional columns are copied only when not NULL.
        /// </summary>
        private MBReference FillObject(DataRow dr)
        {
            MBReference result = null;

            // Guid, Entity, Reference, Amount and CreateDate are required; Serie is optional here,
            // unlike in GetLastEntry.
            if (dr != null && !dr.IsNull("Guid") && !dr.IsNull("Entity") && !dr.IsNull("Reference") && !dr.IsNull("Amount") && !dr.IsNull("CreateDate"))
            {
                result = new MBReference(new Guid(dr["Guid"].ToString()),
                            Convert.ToInt32(dr["Entity"]),
                            Convert.ToInt32(dr["Reference"]),
                            Convert.ToDecimal(dr["Amount"]),
                            Convert.ToDateTime(dr["CreateDate"]));

                if (!dr.IsNull("Serie"))
                {
                    result.Serie = Convert.ToInt32(dr["Serie"]);
                }

                if (!dr.IsNull("RelatedGuid"))
                {
                    result.RelatedGuid = new Guid(dr["RelatedGuid"].ToString());
                }

                if (!dr.IsNull("RelationType"))
                {
                    var type = Convert.ToInt32(dr["RelationType"]);
                    // A stored number that is not a defined MBDocReferenceRelationType is ignored,
                    // and the object keeps the RelationType it was built with.
                    if (Enum.IsDefined(typeof(MBDocReferenceRelationType), type))
                    {
                        result.RelationType = (MBDocReferenceRelationType)type;
                    }
                }

                // Payment goes through SetPaid, and only when Paid is true and PaidDate is
                // present; a row marked paid but with no date does not call SetPaid.
                if (!dr.IsNull("Paid") && Convert.ToBoolean(dr["Paid"]) && !dr.IsNull("PaidDate"))
                {
                    result.SetPaid(Convert.ToDateTime(dr["PaidDate"]));
                }

                if (!dr.IsNull("ValidationError"))
                {
                    result.ValidationError = dr["ValidationError"].ToString();
                }

                if (!dr.IsNull("NotToProcess"))
                {
                    result.NotToProcess = Convert.ToBoolean(dr["NotToProcess"]);
                }

                // ReceiptGuid is parsed from its text form, the same way as Guid and RelatedGuid
                // above.
                if (!dr.IsNull("ReceiptGuid"))
                {
                    result.ReceiptGuid = new Guid(dr["ReceiptGuid"].ToString());
                }

                if (!dr.IsNull("HashCode"))
                {
                    result.HashCode = dr["HashCode"].ToString();
                }
            }

            return result;
        }

        #endregion
    }
}
