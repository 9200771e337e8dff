/*
 * Reads and writes rows of the ItemTempTaxCodes table, each identified by a task Guid and an item
 * key id and carrying a tax-included flag and an integer tax code. Every query runs through the
 * one DbUniversal held from construction, and the three transaction methods forward to it so a
 * caller can group several calls. All reads pass their rows through LoadFromDataRow to build
 * entities. Save gives replace semantics by checking Exists, deleting any match and then
 * inserting.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using RalnoRa.Data;
using RalnoRa.Entities;
using System.Data.Odbc;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class ItemTempTaxCodesProvider
    {
        /// <summary>
        /// Used by every method, so calls meant to share a transaction must go through this same
        /// provider or the same context object.
        /// </summary>
        DbUniversal _currentDb;

        public ItemTempTaxCodesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Accepts an existing database object so several providers can work against one connection
        /// and its transaction.
        /// </summary>
        public ItemTempTaxCodesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public void StartTransaction()
        {
            _currentDb.StartTransaction();
        }

        public void CommitTransaction()
        {
            _currentDb.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            _currentDb.RollbackTransaction();
        }

        /// <summary>
        /// Returns null when no row matches the task and item pair; otherwise only the row handed
        /// back by GetDataRow is mapped.
        /// </summary>
        public ItemTempTaxCode Get(Guid taskGuid, string itemKeyId)
        {
            DbParameter[] pars = {
                _currentDb.CreateParameter("@p_appTaskGuid", taskGuid),
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId)
            };

            DataRow row = _currentDb.GetDataRow(@"
                select 
                    AppTaskGuid,
                    ItemKeyId,
                    IsTaxIncluded,
                    NewTaxCode
                from ItemTempTaxCodes
                where
                    AppTaskGuid = @p_appTaskGuid and
                    ItemKeyId = @p_itemKeyId;
            ", pars);

            if (row != null)
            {
                return LoadFromDataRow(row);
            }

            return null;
        }

        /// <summary>
        /// Always returns a list, empty when the task has no rows or the table comes back null.
        /// </summary>
        public List<ItemTempTaxCode> GetAllFromTask(Guid taskGuid)
        {
            List<ItemTempTaxCode> data = new List<ItemTempTaxCode>();

            DbParameter[] pars = {
                _currentDb.CreateParameter("@p_appTaskGuid", taskGuid)
            };

            DataTable dt = _currentDb.GetDataTable(@"
                select 
                    AppTaskGuid,
                    ItemKeyId,
                    IsTaxIncluded,
                    NewTaxCode
                from ItemTempTaxCodes
                where
                    AppTaskGuid = @p_appTaskGuid;
            ", pars);

            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    data.Add(LoadFromDataRow(dt.Rows[i]));
                }
            }

            return data;
        }

        /// <summary>
        /// Has no filter, so it loads every row of the table regardless of task.
        /// </summary>
        public List<ItemTempTaxCode> GetAll()
        {
            List<ItemTempTaxCode> data = new List<ItemTempTaxCode>();

            DataTable dt = _currentDb.GetDataTable(@"
                select 
                    AppTaskGuid,
                    ItemKeyId,
                    IsTaxIncluded,
                    NewTaxCode
                from ItemTempTaxCodes
            ");

            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    data.Add(LoadFromDataRow(dt.Rows[i]));
                }
            }

            return data;
        }

        /// <summary>
        /// Keeps only rows whose task has TaskType 'UpdateItemsTaxesTask', status 1 and an
        /// ExecutionDate at or before now. Rows with no matching task drop out too, because their
        /// apptasks columns are null and fail the where clause.
        /// </summary>
        public List<ItemTempTaxCode> GetScheduleTasksForExecute()
        {
            List<ItemTempTaxCode> data = new List<ItemTempTaxCode>();

            // Read once per call, so every row is compared against the same instant.
            DbParameter[] pars = {
                _currentDb.CreateParameter("@p_currentDate", DateTime.Now),
            };

            try
            {
                DataTable dt = _currentDb.GetDataTable(@"
                    select 
                        t.AppTaskGuid,
                        t.ItemKeyId,
                        t.IsTaxIncluded,
                        t.NewTaxCode
                        from itemtemptaxcodes t
                        left join apptasks a on
                            t.AppTaskGuid = a.Guid
                        where
                            a.TaskType = 'UpdateItemsTaxesTask' and
                            a.status = 1 and
                            a.ExecutionDate <= @p_currentDate
                ", pars);

                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ItemTempTaxCode payment = LoadFromDataRow(dt.Rows[i]);
                        data.Add(payment);
                    }
                }


                return data;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Stores one row per task and item pair. For example, saving task T with item A and tax
        /// code 5, then again with code 7, leaves a single row with code 7.
        /// </summary>
        public void Save(ItemTempTaxCode tempTaxCode)
        {

            try
            {
                // Removing the existing row first is what keeps the pair unique, since the insert
                // below always adds a new row.
                if (Exists(tempTaxCode))
                {
                    Delete(tempTaxCode);
                }

                DbParameter[] pars = {
                    _currentDb.CreateParameter("@p_appTaskGuid", tempTaxCode.AppTaskGuid),
                    _currentDb.CreateParameter("@p_itemKeyId", tempTaxCode.ItemKeyId),
                    _currentDb.CreateParameter("@p_isTaxIncluded", tempTaxCode.IsTaxIncluded),
                    _currentDb.CreateParameter("@p_newTaxCode", tempTaxCode.NewTaxCode)
                };

                _currentDb.ExecuteCommand(@"
                    insert into ItemTempTaxCodes (
                        AppTaskGuid,
                        ItemKeyId,
                        IsTaxIncluded,
                        NewTaxCode
                    ) values (
                        @p_appTaskGuid,
                        @p_itemKeyId,
                        @p_isTaxIncluded,
                        @p_newTaxCode
                    );
                ", pars);
            }
            catch (Exception ex)
            {
                // Logs before rethrowing, so the caller still receives the exception.
                Log.Write(ex);
                throw ex;
            }

        }

        public bool Exists(ItemTempTaxCode tempTaxCode)
        {
            DbParameter[] pars = {
                _currentDb.CreateParameter("@p_appTaskGuid", tempTaxCode.AppTaskGuid),
                _currentDb.CreateParameter("@p_itemKeyId", tempTaxCode.ItemKeyId)
            };

            // Counts the rows matching the pair and treats any count above zero as existing, so
            // duplicate rows still return true.
            return Convert.ToInt32(_currentDb.ExecuteScalarCommand("select ifnull(count(*),0) from itemtemptaxcodes where AppTaskGuid = @p_appTaskGuid and ItemKeyId = @p_itemKeyId;", pars)) > 0;
        }

        public void Delete(ItemTempTaxCode tempTaxCode)
        {
            DbParameter[] pars = {
                _currentDb.CreateParameter("@p_appTaskGuid", tempTaxCode.AppTaskGuid),
                _currentDb.CreateParameter("@p_itemKeyId", tempTaxCode.ItemKeyId)
            };

            // Removes every row matching the pair, not just one.
            _currentDb.ExecuteCommand("delete from itemtemptaxcodes where AppTaskGuid = @p_appTaskGuid and ItemKeyId = @p_itemKeyId;", pars);
        }

        public void DeleteAllFromTask(Guid taskGuid)
        {
            DbParameter[] pars = {
                _currentDb.CreateParameter("@p_appTaskGuid", taskGuid)
            };

            // Clears all of a task's rows in one statement and does nothing when the task has
            // none.
            _currentDb.ExecuteCommand("delete from itemtemptaxcodes where apptaskguid = @p_appTaskGuid;", pars);
        }

        /// <summary>
        /// Maps the four selected columns. Parsing throws when the stored text is not a valid Guid
        /// or integer, and that exception reaches whichever read method called this.
        /// </summary>
        private ItemTempTaxCode LoadFromDataRow(DataRow row)
        {
            ItemTempTaxCode taxCode = new ItemTempTaxCode();
            taxCode.AppTaskGuid = Guid.Parse(row["AppTaskGuid"].ToString());
            taxCode.ItemKeyId = row["ItemKeyId"].ToString();
            taxCode.IsTaxIncluded = DbUtil.GetBoolean(row["IsTaxIncluded"]);
            taxCode.NewTaxCode = Convert.ToInt32(row["NewTaxCode"].ToString());
            return taxCode;
        }

    }
}
