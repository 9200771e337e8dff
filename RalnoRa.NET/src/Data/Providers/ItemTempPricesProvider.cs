/*
 * Reads and writes rows of the ItemTempPrices table, which holds pending net and retail prices per
 * item and attribute code, each tied to an app task and optionally to a document detail. Writes
 * are upserts built with MySQL ON DUPLICATE KEY UPDATE: Save sends one row per call, and SaveList
 * packs many rows into a single statement. Reads turn each DataRow into an ItemTempPrices through
 * FillItemTempPrice, so every reader shares the same null handling. Deletes work by item, by task
 * or by item list, and the multi-row deletes run inside a transaction on the shared _currentDb.
 * The public transaction methods let callers group several of these calls on that same connection
 * object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class ItemTempPricesProvider
    {
        /// <summary>
        /// Every query and transaction call goes through this one instance, so StartTransaction and
        /// CommitTransaction only cover commands sent through the same provider or the same
        /// DbUniversal.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Takes Db.CurrentDatabase once, when the provider is built; later changes to
        /// Db.CurrentDatabase do not reach an existing provider.
        /// </summary>
        public ItemTempPricesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Lets a caller pass in a DbUniversal, so the caller can share its connection and
        /// transaction state with other providers.
        /// </summary>
        public ItemTempPricesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Inserts one row, or updates it when a row with the same unique key already exists. The
        /// 23 parameter names must match the placeholders in the SQL exactly, because values are
        /// bound by name.
        /// </summary>
        public void Save(ItemTempPrices itemPrices)
        {
            DbParameter[] parameters = new DbParameter[23];
            parameters[0] = _currentDb.CreateParameter("@p_itemKeyId", itemPrices.ItemKeyId);
            parameters[1] = _currentDb.CreateParameter("@p_itemAttributeCode", itemPrices.ItemAttributeCode);
            parameters[2] = _currentDb.CreateParameter("@p_netPrice1", itemPrices.NetPrice1);
            parameters[3] = _currentDb.CreateParameter("@p_netPrice2", itemPrices.NetPrice2);
            parameters[4] = _currentDb.CreateParameter("@p_netPrice3", itemPrices.NetPrice3);
            parameters[5] = _currentDb.CreateParameter("@p_netPrice4", itemPrices.NetPrice4);
            parameters[6] = _currentDb.CreateParameter("@p_netPrice5", itemPrices.NetPrice5);
            parameters[7] = _currentDb.CreateParameter("@p_retailPrice1", itemPrices.RetailPrice1);
            parameters[8] = _currentDb.CreateParameter("@p_retailPrice2", itemPrices.RetailPrice2);
            parameters[9] = _currentDb.CreateParameter("@p_retailPrice3", itemPrices.RetailPrice3);
            parameters[10] = _currentDb.CreateParameter("@p_retailPrice4", itemPrices.RetailPrice4);
            parameters[11] = _currentDb.CreateParameter("@p_retailPrice5", itemPrices.RetailPrice5);
            parameters[12] = _currentDb.CreateParameter("@p_applypricesdate", itemPrices.ApplyPricesDate);
            parameters[13] = _currentDb.CreateParameter("@p_applyondate", itemPrices.ApplyOnDate);
            parameters[14] = _currentDb.CreateParameter("@p_appTaskGuid", itemPrices.AppTaskGuid);
            parameters[15] = _currentDb.CreateParameter("@p_ignoreprice1", itemPrices.IgnorePrice1);
            parameters[16] = _currentDb.CreateParameter("@p_ignoreprice2", itemPrices.IgnorePrice2);
            parameters[17] = _currentDb.CreateParameter("@p_ignoreprice3", itemPrices.IgnorePrice3);
            parameters[18] = _currentDb.CreateParameter("@p_ignoreprice4", itemPrices.IgnorePrice4);
            parameters[19] = _currentDb.CreateParameter("@p_ignoreprice5", itemPrices.IgnorePrice5);
            parameters[20] = _currentDb.CreateParameter("@p_documentGuid", itemPrices.DocumentGuid);
            parameters[21] = _currentDb.CreateParameter("@p_detailGuid", itemPrices.DetailGuid);
            parameters[22] = _currentDb.CreateParameter("@p_newTax", itemPrices.NewTax);

            // Both key columns, ItemKeyId and ItemAttributeCode, are left out of the UPDATE list.
            // Every other column is overwritten with the new values, including AppTaskGuid, so an
            // upsert can move an existing row to a different task.
            string sqlCommand = @"INSERT INTO ItemTempPrices (ItemKeyId, ItemAttributeCode, NetPrice1, NetPrice2, NetPrice3, NetPrice4, NetPrice5, RetailPrice1, RetailPrice2, RetailPrice3, RetailPrice4, RetailPrice5, ApplyPricesDate, ApplyOnDate, AppTaskGuid, IgnorePrice1, IgnorePrice2, IgnorePrice3, IgnorePrice4, IgnorePrice5, DocumentGuid, DetailGuid, NewTax) VALUES ( @p_itemKeyId, @p_itemAttributeCode, @p_netPrice1, @p_netPrice2, @p_netPrice3, @p_netPrice4, @p_netPrice5, @p_retailPrice1, @p_retailPrice2, @p_retailPrice3, @p_retailPrice4, @p_retailPrice5, @p_applypricesdate, @p_applyondate, @p_appTaskGuid, @p_ignoreprice1, @p_ignoreprice2, @p_ignoreprice3, @p_ignoreprice4, @p_ignoreprice5, @p_documentGuid, @p_detailGuid, @p_newTax) ON DUPLICATE KEY UPDATE 
 NetPrice1 = @p_netPrice1, NetPrice2 = @p_netPrice2, NetPrice3 = @p_netPrice3, NetPrice4 = @p_netPrice4, NetPrice5 = @p_netPrice5, RetailPrice1 = @p_retailPrice1, RetailPrice2 = @p_retailPrice2, RetailPrice3 = @p_retailPrice3, RetailPrice4 = @p_retailPrice4, RetailPrice5 = @p_retailPrice5, ApplyPricesDate = @p_applypricesdate, ApplyOnDate = @p_applyondate, AppTaskGuid = @p_appTaskGuid, IgnorePrice1 = @p_ignoreprice1, IgnorePrice2 = @p_ignoreprice2, IgnorePrice3 = @p_ignoreprice3, IgnorePrice4 = @p_ignoreprice4, IgnorePrice5 = @p_ignoreprice5, DocumentGuid = @p_documentGuid, DetailGuid = @p_detailGuid, NewTax = @p_newTax";
            _currentDb.ExecuteCommand(sqlCommand, parameters);
        }

        /// <summary>
        /// Removes the single row matching item, attribute code and task. The task Guid is sent as
        /// its string form and compared with the stored column as text.
        /// </summary>
        public void Delete(ItemTempPrices tempPrices)
        {
            DbParameter[] parameters = new DbParameter[3];
            string sqlCommand = "DELETE FROM ItemTempPrices WHERE ItemKeyId = @p_itemKeyId AND ItemAttributeCode = @p_itemAttributeCode AND AppTaskGuid = @p_taskGuid";
            parameters[0] = _currentDb.CreateParameter("@p_itemKeyId", tempPrices.ItemKeyId);
            parameters[1] = _currentDb.CreateParameter("@p_itemAttributeCode", tempPrices.ItemAttributeCode);
            parameters[2] = _currentDb.CreateParameter("@p_taskGuid", tempPrices.AppTaskGuid.ToString());
            _currentDb.ExecuteCommand(sqlCommand, parameters);
        }

        /// <summary>
        /// MySQL multi-table delete that removes the task's price rows and its AppTasks row in one
        /// statement. Because of the INNER JOIN, the AppTasks row is deleted only when at least one
        /// price row joins to it; a task with no price rows stays in place.
        /// </summary>
        public void DeleteAllFromTaskJoinTask(string taskGuid)
        {
            DbParameter[] parameters = new DbParameter[1];
            string sqlCommand = "DELETE ItemTempPrices , task FROM ItemTempPrices INNER JOIN AppTasks task ON task.Guid = ItemTempPrices.AppTaskGuid WHERE ItemTempPrices.AppTaskGuid = @p_taskGuid";
            parameters[0] = _currentDb.CreateParameter("@p_taskGuid", taskGuid);
            _currentDb.ExecuteCommand(sqlCommand, parameters);
        }

        /// <summary>
        /// Loads every row in the table, with no filter and no ORDER BY. A null DataTable gives an
        /// empty list, never null.
        /// </summary>
        public List<ItemTempPrices> GetAll()
        {
            List<ItemTempPrices> tempPricesList = new List<ItemTempPrices>();
            string sqlCommand = "SELECT * FROM ItemTempPrices";

            DataTable data = _currentDb.GetDataTable(sqlCommand);
            if (data != null)
            {
                foreach (DataRow dr in data.Rows)
                {
                    ItemTempPrices tempPrices = new ItemTempPrices();
                    FillItemTempPrice(dr, tempPrices);
                    tempPricesList.Add(tempPrices);
                }
            }
            return tempPricesList;
        }

        /// <summary>
        /// Same mapping as GetAll, but only for rows whose AppTaskGuid equals taskGuid. The
        /// comparison is done in SQL on the string that is passed in, so the caller must pass it in
        /// the same text form that is stored.
        /// </summary>
        public List<ItemTempPrices> GetAllFromTask(string taskGuid)
        {
            List<ItemTempPrices> tempPricesList = new List<ItemTempPrices>();
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_taskGuid", taskGuid);
            string sqlCommand = "SELECT * FROM ItemTempPrices WHERE AppTaskGuid = @p_taskGuid";

            DataTable data = _currentDb.GetDataTable(sqlCommand, parameters);
            if (data != null)
            {
                foreach (DataRow dr in data.Rows)
                {
                    ItemTempPrices tempPrices = new ItemTempPrices();
                    FillItemTempPrice(dr, tempPrices);
                    tempPricesList.Add(tempPrices);
                }
            }
            return tempPricesList;
        }

        /// <summary>
        /// Adds every row to the given dictionary, keyed by ItemKeyId alone, so the caller sees the
        /// entries through its own reference.
        /// </summary>
        public void Fill(Dictionary<string, ItemTempPrices> dictionary)
        {
            string sqlCommand = "SELECT * FROM ItemTempPrices";

            DataTable data = _currentDb.GetDataTable(sqlCommand);
            // This only swaps the local variable. When null is passed, the rows go into a
            // dictionary the caller never receives.
            if (dictionary == null)
            {
                dictionary = new Dictionary<string, ItemTempPrices>();
            }
            if (data != null)
            {
                foreach (DataRow dr in data.Rows)
                {
                    ItemTempPrices tempPrices = new ItemTempPrices();
                    FillItemTempPrice(dr, tempPrices);
                    // Because the key ignores the attribute code, two rows for one item with
                    // different attribute codes collide. The first row returned wins, and each
                    // later one is only logged; for example, rows ("A1","X") and ("A1","Y") keep
                    // only the X row.
                    if (!dictionary.ContainsKey(tempPrices.ItemKeyId))
                    {
                        dictionary.Add(tempPrices.ItemKeyId, tempPrices);
                    }
                    else
                    {
                        Log.Write("Duplicate Key Fill ItemTempPricesDictionary: " + tempPrices.ItemKeyId);
                    }
                }
            }
        }

        /// <summary>
        /// Copies columns into the entity one by one. A NULL column is skipped, so the property
        /// keeps whatever value the new ItemTempPrices object was built with.
        /// </summary>
        private static void FillItemTempPrice(DataRow dr, ItemTempPrices tempPrices)
        {
            if (!dr.IsNull("ItemKeyId"))
            {
                tempPrices.ItemKeyId = dr["ItemKeyId"].ToString();
            }
            if (!dr.IsNull("ItemAttributeCode"))
            {
                // The attribute code column is not copied into a string property. Instead,
                // ItemAttributeElement.FromKey parses it, and the result is wrapped in a new
                // ItemDocAttributeInfo.
                tempPrices.AttributesInfo = new ItemDocAttributeInfo()
                {
                    Attributes = ItemAttributeElement.FromKey(dr["ItemAttributeCode"].ToString())
                };
            }
            // Each price is converted through its string form with StringUtils.StringToDecimal,
            // not cast straight from the column value.
            if (!dr.IsNull("NetPrice1"))
            {
                tempPrices.NetPrice1 = StringUtils.StringToDecimal(dr["NetPrice1"].ToString());
            }
            if (!dr.IsNull("NetPrice2"))
            {
                tempPrices.NetPrice2 = StringUtils.StringToDecimal(dr["NetPrice2"].ToString());
            }
            if (!dr.IsNull("NetPrice3"))
            {
                tempPrices.NetPrice3 = StringUtils.StringToDecimal(dr["NetPrice3"].ToString());
            }
            if (!dr.IsNull("NetPrice4"))
            {
                tempPrices.NetPrice4 = StringUtils.StringToDecimal(dr["NetPrice4"].ToString());
            }
            if (!dr.IsNull("NetPrice5"))
            {
                tempPrices.NetPrice5 = StringUtils.StringToDecimal(dr["NetPrice5"].ToString());
            }
            if (!dr.IsNull("RetailPrice1"))
            {
                tempPrices.RetailPrice1 = StringUtils.StringToDecimal(dr["RetailPrice1"].ToString());
            }
            if (!dr.IsNull("RetailPrice2"))
            {
                tempPrices.RetailPrice2 = StringUtils.StringToDecimal(dr["RetailPrice2"].ToString());
            }
            if (!dr.IsNull("RetailPrice3"))
            {
                tempPrices.RetailPrice3 = StringUtils.StringToDecimal(dr["RetailPrice3"].ToString());
            }
            if (!dr.IsNull("RetailPrice4"))
            {
                tempPrices.RetailPrice4 = StringUtils.StringToDecimal(dr["RetailPrice4"].ToString());
            }
            if (!dr.IsNull("RetailPrice5"))
            {
                tempPrices.RetailPrice5 = StringUtils.StringToDecimal(dr["RetailPrice5"].ToString());
            }
            // Convert.ToBoolean takes either a bool or a numeric column value; a numeric 0 gives
            // false and any other number gives true.
            if (!dr.IsNull("ApplyOnDate"))
            {
                tempPrices.ApplyOnDate = Convert.ToBoolean(dr["ApplyOnDate"]);
            }
            if (!dr.IsNull("ApplyPricesDate"))
            {
                tempPrices.ApplyPricesDate = Convert.ToDateTime(dr["ApplyPricesDate"]);
            }
            if (!dr.IsNull("IgnorePrice1"))
            {
                tempPrices.IgnorePrice1 = Convert.ToBoolean(dr["IgnorePrice1"]);
            }
            if (!dr.IsNull("IgnorePrice2"))
            {
                tempPrices.IgnorePrice2 = Convert.ToBoolean(dr["IgnorePrice2"]);
            }
            if (!dr.IsNull("IgnorePrice3"))
            {
                tempPrices.IgnorePrice3 = Convert.ToBoolean(dr["IgnorePrice3"]);
            }
            if (!dr.IsNull("IgnorePrice4"))
            {
                tempPrices.IgnorePrice4 = Convert.ToBoolean(dr["IgnorePrice4"]);
            }
            if (!dr.IsNull("IgnorePrice5"))
            {
                tempPrices.IgnorePrice5 = Convert.ToBoolean(dr["IgnorePrice5"]);
            }
            if (!dr.IsNull("DocumentGuid"))
            {
                tempPrices.DocumentGuid = dr["DocumentGuid"].ToString();
            }
            if (!dr.IsNull("DetailGuid"))
            {
                tempPrices.DetailGuid = dr["DetailGuid"].ToString();
            }
            if (!dr.IsNull("NewTax"))
            {
                // The value goes through ToString before Convert.ToInt32, so text that is not an
                // integer, such as "5.0", throws FormatException.
                tempPrices.NewTax = Convert.ToInt32(dr["NewTax"].ToString());
            }
            // AppTaskGuid is always assigned. It gets the default Guid when the column is NULL,
            // and Guid.TryParse leaves the default there when the text does not parse.
            Guid taskGuid = new Guid();
            if (!dr.IsNull("AppTaskGuid"))
            {
                Guid.TryParse(dr["AppTaskGuid"].ToString(), out taskGuid);
            }
            tempPrices.AppTaskGuid = taskGuid;
        }

        /// <summary>
        /// Lists each task that still has pending price rows, as a map from task Guid string to
        /// "Description - ExecutionDate". For example, a task described as "Update" would map to
        /// "Update - " followed by its date, formatted by the current culture.
        /// </summary>
        public Dictionary<string, string> GetScheduleTasks()
        {
            Dictionary<string, string> scheduleTasks = new Dictionary<string, string>();
            // DISTINCT removes the duplicates that the join creates when one task has many price
            // rows.
            string sqlCommand = "SELECT DISTINCT AppTaskGuid, APP.Description, APP.ExecutionDate FROM itemtempprices INNER JOIN apptasks as APP ON AppTaskGuid = APP.Guid";

            DataTable data = _currentDb.GetDataTable(sqlCommand);
            if (data != null)
            {
                foreach (DataRow dr in data.Rows)
                {
                    string taskId = dr["AppTaskGuid"].ToString();
                    string taskDescription = dr["Description"].ToString();
                    string taskDate = dr["ExecutionDate"].ToString();
                    // Guards against a second row for the same task Guid with a different
                    // description or date; the first row returned is kept.
                    if (!scheduleTasks.ContainsKey(taskId))
                    {
                        scheduleTasks.Add(taskId, $"{taskDescription} - {taskDate}");
                    }
                }
            }
            return scheduleTasks;
        }

        /// <summary>
        /// Builds a set of "ItemKeyId_AttributeCode" strings, for example "A1_X", so a caller can
        /// test quickly whether a pending price exists for an item and attribute pair.
        /// </summary>
        public HashSet<string> GetAllItemIdentification()
        {
            HashSet<string> identificationData = new HashSet<string>();
            string sqlCommand = "SELECT ItemKeyId, ItemAttributeCode FROM ItemTempPrices";

            DataTable data = _currentDb.GetDataTable(sqlCommand);
            if (data != null)
            {
                // These variables are declared outside the loop, so a row with a NULL column
                // reuses the value from the row before it.
                string itemKeyId = "";
                string attributeCode = "";
                foreach (DataRow dr in data.Rows)
                {
                    if (!dr.IsNull("ItemKeyId"))
                    {
                        itemKeyId = dr["ItemKeyId"].ToString();
                    }
                    if (!dr.IsNull("ItemAttributeCode"))
                    {
                        attributeCode = dr["ItemAttributeCode"].ToString();
                    }
                    identificationData.Add(itemKeyId + "_" + attributeCode);
                }
            }
            return identificationData;
        }

        public void SaveList(List<ItemTempPrices> data)
        {
            // The array size must equal 23 times the count, because the loop fills it through the
            // running index i, with no gaps.
            DbParameter[] parameters = new DbParameter[data.Count * 23];
            int i = 0;
            string sqlValues = string.Empty;
            for (int t = 0; t < data.Count; t++)
            {
                ItemTempPrices itemPrices = data[t];

                parameters[i++] = _currentDb.CreateParameter("@p_itemKeyId_" + t, itemPrices.ItemKeyId);
                parameters[i++] = _currentDb.CreateParameter("@p_itemAttributeCode_" + t, itemPrices.ItemAttributeCode);
                parameters[i++] = _currentDb.CreateParameter("@p_netPrice1_" + t, itemPrices.NetPrice1);
                parameters[i++] = _currentDb.CreateParameter("@p_netPrice2_" + t, itemPrices.NetPrice2);
                parameters[i++] = _currentDb.CreateParameter("@p_netPrice3_" + t, itemPrices.NetPrice3);
                parameters[i++] = _currentDb.CreateParameter("@p_netPrice4_" + t, itemPrices.NetPrice4);
                parameters[i++] = _currentDb.CreateParameter("@p_netPrice5_" + t, itemPrices.NetPrice5);
                parameters[i++] = _currentDb.CreateParameter("@p_retailPrice1_" + t, itemPrices.RetailPrice1);
                parameters[i++] = _currentDb.CreateParameter("@p_retailPrice2_" + t, itemPrices.RetailPrice2);
                parameters[i++] = _currentDb.CreateParameter("@p_retailPrice3_" + t, itemPrices.RetailPrice3);
                parameters[i++] = _currentDb.CreateParameter("@p_retailPrice4_" + t, itemPrices.RetailPrice4);
                parameters[i++] = _currentDb.CreateParameter("@p_retailPrice5_" + t, itemPrices.RetailPrice5);
                parameters[i++] = _currentDb.CreateParameter("@p_applypricesdate_" + t, itemPrices.ApplyPricesDate);
                parameters[i++] = _currentDb.CreateParameter("@p_applyondate_" + t, itemPrices.ApplyOnDate);
                parameters[i++] = _currentDb.CreateParameter("@p_appTaskGuid_" + t, itemPrices.AppTaskGuid);
                parameters[i++] = _currentDb.CreateParameter("@p_ignoreprice1_" + t, itemPrices.IgnorePrice1);
                parameters[i++] = _currentDb.CreateParameter("@p_ignoreprice2_" + t, itemPrices.IgnorePrice2);
                parameters[i++] = _currentDb.CreateParameter("@p_ignoreprice3_" + t, itemPrices.IgnorePrice3);
                parameters[i++] = _currentDb.CreateParameter("@p_ignoreprice4_" + t, itemPrices.IgnorePrice4);
                parameters[i++] = _currentDb.CreateParameter("@p_ignoreprice5_" + t, itemPrices.IgnorePrice5);
                parameters[i++] = _currentDb.CreateParameter("@p_documentGuid_" + t, itemPrices.DocumentGuid);
                parameters[i++] = _currentDb.CreateParameter("@p_detailGuid_" + t, itemPrices.DetailGuid);
                parameters[i++] = _currentDb.CreateParameter("@p_newTax_" + t, itemPrices.NewTax);
                // The last tuple is written without the trailing ", " so the VALUES list ends
                // cleanly. The test uses Equals against data.Last(), not the index t.
                if (itemPrices.Equals(data.Last()))
                {
                    sqlValues += "( @p_itemKeyId_" + t + ", @p_itemAttributeCode_" + t + ", @p_netPrice1_" + t + ", @p_netPrice2_" + t + ", @p_netPrice3_" + t + ", @p_netPrice4_" + t + ", @p_netPrice5_" + t + ", @p_retailPrice1_" + t + ", @p_retailPrice2_" + t + ", @p_retailPrice3_" + t + ", @p_retailPrice4_" + t + ", @p_retailPrice5_" + t + ", @p_applypricesdate_" + t + ", @p_applyondate_" + t + ", @p_appTaskGuid_" + t + ", @p_ignoreprice1_" + t + ", @p_ignoreprice2_" + t + ", @p_ignoreprice3_" + t + ", @p_ignoreprice4_" + t + ", @p_ignoreprice5_" + t + ", @p_documentGuid_" + t + ", @p_detailGuid_" + t + ", @p_newTax_" + t + ")";
                }
                else
                {
                    sqlValues += "( @p_itemKeyId_" + t + ", @p_itemAttributeCode_" + t + ", @p_netPrice1_" + t + ", @p_netPrice2_" + t + ", @p_netPrice3_" + t + ", @p_netPrice4_" + t + ", @p_netPrice5_" + t + ", @p_retailPrice1_" + t + ", @p_retailPrice2_" + t + ", @p_retailPrice3_" + t + ", @p_retailPrice4_" + t + ", @p_retailPrice5_" + t + ", @p_applypricesdate_" + t + ", @p_applyondate_" + t + ", @p_appTaskGuid_" + t + ", @p_ignoreprice1_" + t + ", @p_ignoreprice2_" + t + ", @p_ignoreprice3_" + t + ", @p_ignoreprice4_" + t + ", @p_ignoreprice5_" + t + ", @p_documentGuid_" + t + ", @p_detailGuid_" + t + ", @p_newTax_" + t + "), ";
                }
            }

            // sqlValues is placed after VALUES through string.Format. Unlike Save, the update
            // clause uses VALUES(column), so each colliding row takes the values from its own
            // tuple in this statement.
            string sqlCommand = string.Format("INSERT INTO ItemTempPrices (ItemKeyId, ItemAttributeCode, NetPrice1, NetPrice2, NetPrice3, NetPrice4, NetPrice5, RetailPrice1, RetailPrice2, RetailPrice3, RetailPrice4, RetailPrice5, ApplyPricesDate, ApplyOnDate, AppTaskGuid, IgnorePrice1, IgnorePrice2, IgnorePrice3, IgnorePrice4, IgnorePrice5, DocumentGuid, DetailGuid, NewTax) VALUES {0} ON DUPLICATE KEY UPDATE  NetPrice1 = VALUES(NetPrice1), NetPrice2 = VALUES(NetPrice2), NetPrice3 = VALUES(NetPrice3), NetPrice4 = VALUES(NetPrice4), NetPrice5 = VALUES(NetPrice5), RetailPrice1 = VALUES(RetailPrice1), RetailPrice2 = VALUES(RetailPrice2), RetailPrice3 =VALUES(RetailPrice3), RetailPrice4 = VALUES(RetailPrice4), RetailPrice5 = VALUES(RetailPrice5), ApplyPricesDate = VALUES(ApplyPricesDate), ApplyOnDate = VALUES(ApplyOnDate), AppTaskGuid = VALUES(AppTaskGuid), IgnorePrice1 = VALUES(IgnorePrice1), IgnorePrice2 = VALUES(IgnorePrice2), IgnorePrice3 = VALUES(IgnorePrice3), IgnorePrice4 = VALUES(IgnorePrice4), IgnorePrice5 = VALUES(IgnorePrice5), DocumentGuid = VALUES(DocumentGuid), DetailGuid = VALUES(DetailGuid), NewTax = VALUES(NewTax)", sqlValues);
            _currentDb.ExecuteCommand(sqlCommand, parameters);
        }

        /// <summary>
        /// Deletes pending prices for each (ItemKeyId, ItemAttributeCode) pair, along with any
        /// itemcostchanges rows whose DetailGuid matches them. Because the join is a LEFT JOIN,
        /// price rows that have no cost change are deleted as well.
        /// </summary>
        public void DeleteByItems(List<KeyValuePair<string, string>> items)
        {
            // All commands and parameters are built first, so the transaction only wraps the
            // database calls themselves.
            List<KeyValuePair<string, DbParameter[]>> deleteCommands = new List<KeyValuePair<string, DbParameter[]>>();
            string itemKeyId = "";
            string itemAttributeCode = "";
            for (int i = 0; i < items.Count; i++)
            {
                string sqlCommand = "DELETE ItemTempPrices, costchanges FROM ItemTempPrices LEFT JOIN itemcostchanges costchanges ON costchanges.DetailGuid = ItemTempPrices.DetailGuid WHERE ItemTempPrices.ItemKeyId = @p_itemKeyId AND ItemTempPrices.ItemAttributeCode = @p_itemAttributeCode";
                itemKeyId = items[i].Key;
                itemAttributeCode = items[i].Value;
                DbParameter[] parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                parameters[1] = _currentDb.CreateParameter("@p_itemAttributeCode", itemAttributeCode);
                deleteCommands.Add(new KeyValuePair<string, DbParameter[]>(sqlCommand, parameters));
            }

            // A failing delete rolls back everything deleted so far in this call and then
            // rethrows. The commit is reached only when every command succeeds.
            _currentDb.StartTransaction();
            foreach (KeyValuePair<string, DbParameter[]> item in deleteCommands)
            {
                try
                {
                    _currentDb.ExecuteCommand(item.Key, item.Value);
                }
                catch (Exception ex)
                {
                    _currentDb.RollbackTransaction();
                    throw ex;
                }
            }
            _currentDb.CommitTransaction();
        }

        /// <summary>
        /// Runs Delete for each entry inside one transaction, so either all matching rows are
        /// removed or none are. An empty list just starts and commits an empty transaction.
        /// </summary>
        public void DeleteItemPricesList(List<ItemTempPrices> tempPricesList)
        {
            _currentDb.StartTransaction();
            try
            {
                foreach(ItemTempPrices tempPrices in tempPricesList)
                {
                    Delete(tempPrices);
                }
                _currentDb.CommitTransaction();
            } catch(Exception ex)
            {
                _currentDb.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Starts a transaction on the shared _currentDb, so later calls on this provider run
        /// inside it until CommitTransaction or RollbackTransaction is called.
        /// </summary>
        public void StartTransaction()
        {
            _currentDb.StartTransaction();
        }

        /// <summary>
        /// Commits the transaction that is open on _currentDb.
        /// </summary>
        public void CommitTransaction()
        {
            _currentDb.CommitTransaction();
        }

        /// <summary>
        /// Rolls back the transaction that is open on _currentDb.
        /// </summary>
        public void RollbackTransaction()
        {
            _currentDb.RollbackTransaction();
        }
    }
}
