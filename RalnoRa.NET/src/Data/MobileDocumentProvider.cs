/*
 * Reads and writes mobile inventory documents stored across four tables: MobileInventory headers,
 * MobileInventoryItem details, and the serial numbers and batches of each detail. GetAll is the
 * entry point for reading. It loads the headers of one type, then calls
 * GetAllMobileDocumentDetails for each header, and that method loads serial numbers and batches
 * for each detail, so the object tree is built with one query per node. Save writes a header and
 * then calls SaveDetails, which replaces the document's detail rows and passes each newly
 * generated detail Guid to SaveItemSerialNumbers and SaveItemBatches. The Delete methods remove a
 * whole document or a single detail together with their child rows, DeleteEmptyDocuments drops
 * headers that have no details, and every method goes through the one DbUniversal held in
 * _currentDb.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Data.Common;

using RalnoRa.Entities;

using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Maps MobileDocument objects to and from SQL tables with parameterised commands. The read
    /// methods catch, log and swallow exceptions, while Save and the delete methods let exceptions
    /// reach the caller.
    /// </summary>
    public class MobileDocumentProvider
    {
        /// <summary>
        /// The connection wrapper used by every query and command in this class; it is set only in
        /// the constructors and never reassigned.
        /// </summary>
        DbUniversal _currentDb;

        /// <summary>
        /// Takes whatever Db.CurrentDatabase returns at the moment of construction, so a later
        /// change to that value does not reach an instance that already exists.
        /// </summary>
        public MobileDocumentProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Lets the caller choose the database this instance works against, instead of
        /// Db.CurrentDatabase.
        /// </summary>
        public MobileDocumentProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #region - Document -

        /// <summary>
        /// Returns every MobileInventory header whose Type equals the argument, ordered by Id, with
        /// details, serial numbers and batches already loaded. The number of queries grows with the
        /// tree: 3 documents with 2 details each cost 1 + 3 + 3×2×2 = 16 queries. On any exception
        /// the error is logged and the documents built so far are returned, so a failure on the
        /// third row yields a list of two. An empty list can therefore mean either that nothing
        /// matched or that the first row failed.
        /// </summary>
        public List<MobileDocument> GetAll(int type)
        {
            List<MobileDocument> mobileDocumentList = new List<MobileDocument>();
            DbParameter[] oParams = new DbParameter[1];

            try
            {
                string sql = @"SELECT 
                                 Guid, 
                                 Id, 
                                 Name, 
                                 WarehouseId, 
                                 CreateDate, 
                                 CloseDate,
                                 Type,
                                 AdditionalInfo,
                                 EntityKeyId
                               FROM MobileInventory 
                               WHERE Type = @p_type 
                               ORDER by Id;";

                // The type is bound as a parameter rather than concatenated into the SQL text.
                oParams[0] = _currentDb.CreateParameter("@p_type", type);

                DataTable dataTable = _currentDb.GetDataTable(sql, oParams);

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    MobileDocument mobileDocument = new MobileDocument();

                    // Each column is turned into a string and parsed again. A NULL leaves the
                    // property at its default, while a value that Guid or Convert cannot parse
                    // throws and ends the whole loop in the catch below.
                    if (!dataRow.IsNull("Guid"))
                    { mobileDocument.Guid = new Guid(dataRow["Guid"].ToString()); }

                    if (!dataRow.IsNull("Id"))
                    { mobileDocument.Id = Convert.ToInt32(dataRow["Id"].ToString()); }

                    if (!dataRow.IsNull("Name"))
                    { mobileDocument.Name = dataRow["Name"].ToString(); }

                    if (!dataRow.IsNull("WarehouseId"))
                    { mobileDocument.WarehouseId = Convert.ToInt32(dataRow["WarehouseId"].ToString()); }

                    if (!dataRow.IsNull("CreateDate"))
                    { mobileDocument.CreateDate = Convert.ToInt64(dataRow["CreateDate"].ToString()); }

                    if (!dataRow.IsNull("CloseDate"))
                    { mobileDocument.CloseDate = Convert.ToInt64(dataRow["CloseDate"].ToString()); }

                    if (!dataRow.IsNull("Type"))
                    { mobileDocument.Type = Convert.ToInt32(dataRow["Type"].ToString()); }

                    if (!dataRow.IsNull("AdditionalInfo"))
                    { mobileDocument.AdditionalInfo = dataRow["AdditionalInfo"].ToString(); }

                    if (!dataRow.IsNull("EntityKeyId"))
                    { mobileDocument.EntityKeyId = dataRow["EntityKeyId"].ToString(); }

                    // Overwrites the Type just read from the row with the requested value; the
                    // WHERE clause already filters on that value, so the two normally agree.
                    mobileDocument.Type = type;
                    // Loads the child rows keyed by this header's Guid, so the detail query runs
                    // once per header inside this loop rather than once for the whole list.
                    mobileDocument.Items = GetAllMobileDocumentDetails(mobileDocument.Guid);

                    mobileDocumentList.Add(mobileDocument);
                }

                return mobileDocumentList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return mobileDocumentList;
            }
        }

        /// <summary>
        /// Loads the MobileInventoryItem rows of one document ordered by LastChange, then each
        /// row's serial numbers and batches. Like GetAll, it logs any exception and returns the
        /// details built up to that point, and GetAll then keeps that partial list as the
        /// document's Items.
        /// </summary>
        private List<MobileDocumentDetail> GetAllMobileDocumentDetails(Guid documentGuid)
        {
            List<MobileDocumentDetail> detailList = new List<MobileDocumentDetail>();
            DbParameter[] oParams = new DbParameter[1];

            try
            {
                string sql = @"SELECT 
                                Guid, 
                                InventoryId, 
                                ItemKeyId, 
                                Quantity, 
                                Price, 
                                LastChange,
                                AttributeCode
                              FROM MobileInventoryItem 
                              WHERE InventoryGuid = @p_inventoryGuid 
                              ORDER BY LastChange;";

                oParams[0] = _currentDb.CreateParameter("@p_inventoryGuid", documentGuid);

                DataTable dataTable = _currentDb.GetDataTable(sql, oParams);

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    MobileDocumentDetail detail = new MobileDocumentDetail();
                    // DocumentGuid comes from the argument, not from a column. Id is read from
                    // InventoryId, which SaveDetails fills with the owning document's Id.
                    detail.DocumentGuid = documentGuid;

                    if (!dataRow.IsNull("Guid")) { detail.Guid = new Guid(dataRow["Guid"].ToString()); }
                    if (!dataRow.IsNull("InventoryId")) { detail.Id = Convert.ToInt32(dataRow["InventoryId"].ToString()); }
                    if (!dataRow.IsNull("ItemKeyId")) { detail.ItemId = dataRow["ItemKeyId"].ToString(); }
                    if (!dataRow.IsNull("Quantity")) { detail.Quantity = Convert.ToDouble(dataRow["Quantity"].ToString()); }
                    if (!dataRow.IsNull("Price")) { detail.Price = Convert.ToDouble(dataRow["Price"].ToString()); }
                    if (!dataRow.IsNull("LastChange")) { detail.LastChange = Convert.ToInt64(dataRow["LastChange"].ToString()); }
                    if (!dataRow.IsNull("AttributeCode")) { detail.AttributeCode = dataRow["AttributeCode"].ToString(); }

                    // detail.Guid is the Guid stored in the row, which SaveDetails generates on
                    // each save. The child rows were written under that same value, which is why
                    // this lookup finds them.
                    detail.ItemSerialNumbers = GetAllItemSerialNumbersFromMobileDocumentDetail(detail.Guid);
                    detail.Batches = GetAllItemBatchesFromMobileDocumentDetail(detail.Guid);

                    detailList.Add(detail);
                }

                return detailList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return detailList;
            }
        }

        /// <summary>
        /// Loads the serial numbers of one detail by MobileInventoryItemGuid. The query has no
        /// ORDER BY, so their order is whatever the database returns. Errors are logged and the
        /// list built so far is returned.
        /// </summary>
        private List<ItemSerialNumber> GetAllItemSerialNumbersFromMobileDocumentDetail(Guid mobileDocumentDetail)
        {
            List<ItemSerialNumber> itemSerialNumberList = new List<ItemSerialNumber>();
            DbParameter[] oParams = new DbParameter[1];

            try
            {
                string sql = @"SELECT 
                                Guid,
                                ItemKeyId, 
                                Identifier1, 
                                Identifier2, 
                                Identifier3, 
                                SerialNumberType, 
                                AttributeCode,
                                BatchGuid
                              FROM MobileInventoryItemSerialNumbers 
                              WHERE MobileInventoryItemGuid = @p_inventoryItemGuid;";

                oParams[0] = _currentDb.CreateParameter("@p_inventoryItemGuid", mobileDocumentDetail);

                DataTable dataTable = _currentDb.GetDataTable(sql, oParams);

                ItemSerialNumber itemSerialNumber;
                int serialNumberTypeId = 0;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];

                    itemSerialNumber = new ItemSerialNumber();
                    serialNumberTypeId = 0;

                    if (!dataRow.IsNull("Guid"))
                    {
                        itemSerialNumber.Guid = new Guid(dataRow["Guid"].ToString());
                    }

                    if (!dataRow.IsNull("ItemKeyId"))
                    {
                        itemSerialNumber.ItemKeyId = dataRow["ItemKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Identifier1"))
                    {
                        itemSerialNumber.Identifier1 = dataRow["Identifier1"].ToString();
                    }

                    if (!dataRow.IsNull("Identifier2"))
                    {
                        itemSerialNumber.Identifier2 = dataRow["Identifier2"].ToString();
                    }

                    if (!dataRow.IsNull("Identifier3"))
                    {
                        itemSerialNumber.Identifier3 = dataRow["Identifier3"].ToString();
                    }

                    // Only the numeric id is stored. It is turned back into an object through
                    // GlobalVars.GlobalSerialNumberTypes, and an id with no entry there leaves
                    // SerialNumberType at its default.
                    if (!dataRow.IsNull("SerialNumberType"))
                    {
                        serialNumberTypeId = Convert.ToInt32(dataRow["SerialNumberType"].ToString());

                        // The ContainsKey check avoids a KeyNotFoundException when a stored id has
                        // no entry in the global dictionary; such a row is still added to the
                        // list.
                        if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(serialNumberTypeId))
                        {
                            itemSerialNumber.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[serialNumberTypeId];
                        }
                    }

                    if (!dataRow.IsNull("AttributeCode"))
                    {
                        itemSerialNumber.AttributeCode = dataRow["AttributeCode"].ToString();
                    }

                    // BatchGuid is parsed only when the column is non-NULL; otherwise the property
                    // keeps the default of a new ItemSerialNumber.
                    if (!dataRow.IsNull("BatchGuid"))
                    {
                        itemSerialNumber.BatchGuid = new Guid(dataRow["BatchGuid"].ToString());
                    }

                    itemSerialNumberList.Add(itemSerialNumber);
                }

                return itemSerialNumberList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return itemSerialNumberList;
            }
        }

        /// <summary>
        /// Loads the batches of one detail by MobileInventoryItemGuid, with no ORDER BY. Quantity
        /// is parsed as decimal and the three dates with Convert.ToDateTime. Errors are logged and
        /// the partial list is returned.
        /// </summary>
        private List<ItemBatch> GetAllItemBatchesFromMobileDocumentDetail(Guid mobileDocumentDetail)
        {
            List<ItemBatch> itemBatchList = new List<ItemBatch>();
            DbParameter[] oParams = new DbParameter[1];

            try
            {
                string sql = @"SELECT 
                                Guid,
                                KeyId,
                                ItemKeyId,
                                AttributeCode,
                                Quantity,
                                ExpirationDate,
                                ProductionDate,
                                BatchTypeId,
                                SystemEntryDate
                              FROM MobileInventoryItemBatches 
                              WHERE MobileInventoryItemGuid = @p_inventoryItemGuid;";

                oParams[0] = _currentDb.CreateParameter("@p_inventoryItemGuid", mobileDocumentDetail);

                DataTable dataTable = _currentDb.GetDataTable(sql, oParams);

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    ItemBatch itemBatch = new ItemBatch();

                    if (!dataRow.IsNull("Guid"))
                    {
                        itemBatch.Guid = new Guid(dataRow["Guid"].ToString());
                    }

                    if (!dataRow.IsNull("KeyId"))
                    {
                        itemBatch.KeyId = dataRow["KeyId"].ToString();
                    }

                    if (!dataRow.IsNull("ItemKeyId"))
                    {
                        itemBatch.ItemKeyId = dataRow["ItemKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("AttributeCode"))
                    {
                        itemBatch.AttributeCode = dataRow["AttributeCode"].ToString();
                    }

                    if (!dataRow.IsNull("Quantity"))
                    {
                        // Quantity is parsed as decimal here, unlike the detail Quantity, which
                        // GetAllMobileDocumentDetails parses as double.
                        itemBatch.Quantity = Convert.ToDecimal(dataRow["Quantity"].ToString());
                    }

                    if (!dataRow.IsNull("BatchTypeId"))
                    {
                        itemBatch.BatchTypeId = Convert.ToInt32(dataRow["BatchTypeId"].ToString());
                    }

                    if (!dataRow.IsNull("ExpirationDate"))
                    {
                        // Both DateTime.ToString and Convert.ToDateTime use the current culture
                        // when the column arrives as a DateTime, so formatting and parsing happen
                        // under the same culture.
                        itemBatch.ExpirationDate = Convert.ToDateTime(dataRow["ExpirationDate"].ToString());
                    }

                    if (!dataRow.IsNull("ProductionDate"))
                    {
                        itemBatch.ProductionDate = Convert.ToDateTime(dataRow["ProductionDate"].ToString());
                    }

                    if (!dataRow.IsNull("SystemEntryDate"))
                    {
                        itemBatch.SystemEntryDate = Convert.ToDateTime(dataRow["SystemEntryDate"].ToString());
                    }

                    // This lookup runs even when BatchTypeId was NULL, in which case it looks up
                    // the default value held by the new ItemBatch. An id missing from
                    // GlobalVars.GlobalBatchTypes leaves BatchType unset.
                    if (GlobalVars.GlobalBatchTypes.ContainsKey(itemBatch.BatchTypeId))
                    {
                        itemBatch.BatchType = GlobalVars.GlobalBatchTypes[itemBatch.BatchTypeId];
                    }

                    itemBatchList.Add(itemBatch);
                }

                return itemBatchList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return itemBatchList;
            }
        }

        /// <summary>
        /// Inserts the header row and then replaces its details. It does not remove an existing
        /// header with the same Guid first. There is no try/catch and no transaction in this
        /// method, so commands that ran before a failure stay applied. Example: a document with two
        /// details, where the first has 3 serial numbers and 1 batch and the second has neither,
        /// runs 1 header insert, 1 detail delete, 2 detail inserts, 1 delete plus 3 inserts for
        /// serial numbers, and 1 delete plus 1 insert for batches, giving 10 commands.
        /// </summary>
        public void Save(MobileDocument mobileDoc)
        {
            DbParameter[] oParams = new DbParameter[9];

            string sql = @"Insert into MobileInventory
                    (
                        Guid, Id, Name, WarehouseId, CreateDate, CloseDate, Type, AdditionalInfo, EntityKeyId
                    )
                    values
                    (
                        @p_guid, @p_id, @p_name, @p_warehouseId, @p_createDate, @p_closeDate, @p_type, @p_additionalInfo, @p_entityKeyId
                    );";

            oParams[0] = _currentDb.CreateParameter("@p_guid", mobileDoc.Guid);
            oParams[1] = _currentDb.CreateParameter("@p_id", mobileDoc.Id);
            oParams[2] = _currentDb.CreateParameter("@p_name", mobileDoc.Name);
            oParams[3] = _currentDb.CreateParameter("@p_warehouseId", mobileDoc.WarehouseId);
            oParams[4] = _currentDb.CreateParameter("@p_createDate", mobileDoc.CreateDate);
            oParams[5] = _currentDb.CreateParameter("@p_closeDate", mobileDoc.CloseDate);
            oParams[6] = _currentDb.CreateParameter("@p_type", mobileDoc.Type);
            // AdditionalInfo is the only value replaced by an empty string when it is null; every
            // other value is passed to CreateParameter as it stands.
            oParams[7] = _currentDb.CreateParameter("@p_additionalInfo", mobileDoc.AdditionalInfo == null ? string.Empty : mobileDoc.AdditionalInfo);
            oParams[8] = _currentDb.CreateParameter("@p_entityKeyId", mobileDoc.EntityKeyId);

            _currentDb.ExecuteCommand(sql, oParams);

            // Details reference the document in two ways: its Guid goes into InventoryGuid, used
            // for lookups and deletes, and its Id goes into InventoryId.
            SaveDetails(mobileDoc.Guid, mobileDoc.Id, mobileDoc.Items);
        }

        /// <summary>
        /// Clears all MobileInventoryItem rows with this InventoryGuid, then inserts one row per
        /// entry in the list. An empty list leaves the document without details, which makes it a
        /// target for DeleteEmptyDocuments. A null list throws in the foreach after the delete has
        /// already run.
        /// </summary>
        private void SaveDetails(Guid inventoryGuid, int id, List<MobileDocumentDetail> mobileDocumentDetailsList)
        {
            //first delete all and then insert
            DbParameter[] oParams1 = new DbParameter[1];
            // This statement removes only MobileInventoryItem rows; it leaves the serial-number
            // and batch tables unchanged.
            string sql1 = @"DELETE from MobileInventoryItem WHERE InventoryGuid = @p_inventoryGuid;";
            oParams1[0] = _currentDb.CreateParameter("@p_inventoryGuid", inventoryGuid);
            _currentDb.ExecuteCommand(sql1, oParams1);

            foreach (MobileDocumentDetail detail in mobileDocumentDetailsList)
            {
                DbParameter[] oParams2 = new DbParameter[8];

                string sql2 = @"INSERT INTO MobileInventoryItem (Guid, InventoryGuid, InventoryId, ItemKeyId, Quantity, Price, LastChange, AttributeCode) values(@p_guid, @p_inventoryGuid, @p_inventoryId, @p_itemKeyId, @p_quantity, @p_price, @p_lastChange, @p_attributeCode);";

                // Every save gives each detail a new Guid instead of using detail.Guid. The
                // detail's serial numbers and batches are written under this value, and GetAll
                // later reads it back as detail.Guid.
                Guid itemGuid = Guid.NewGuid();

                oParams2[0] = _currentDb.CreateParameter("@p_guid", itemGuid);
                oParams2[1] = _currentDb.CreateParameter("@p_inventoryGuid", inventoryGuid);
                oParams2[2] = _currentDb.CreateParameter("@p_inventoryId", id);
                oParams2[3] = _currentDb.CreateParameter("@p_itemKeyId", detail.ItemId);
                oParams2[4] = _currentDb.CreateParameter("@p_quantity", detail.Quantity);
                oParams2[5] = _currentDb.CreateParameter("@p_price", detail.Price);
                oParams2[6] = _currentDb.CreateParameter("@p_lastChange", detail.LastChange);
                oParams2[7] = _currentDb.CreateParameter("@p_attributeCode", detail.AttributeCode);

                _currentDb.ExecuteCommand(sql2, oParams2);

                //check if mobile document detail has serial numbers
                if (detail.ItemSerialNumbers != null && detail.ItemSerialNumbers.Count > 0)
                {
                    // Both Guids are passed on. The item Guid links the rows for loading and for
                    // DeleteDetail, and the document Guid lets Delete remove them by
                    // MobileInventoryGuid.
                    SaveItemSerialNumbers(inventoryGuid, itemGuid, detail.ItemSerialNumbers);
                }

                //check if mobile document detail has batches
                if (detail.Batches != null && detail.Batches.Count > 0)
                {
                    SaveItemBatches(inventoryGuid, itemGuid, detail.Batches);
                }
            }
        }

        /// <summary>
        /// Deletes the rows for this item Guid, then inserts one row per serial number, each with a
        /// fresh row Guid, so ItemSerialNumber.Guid itself is not stored. Every entry needs
        /// SerialNumberType set, because its Id is what gets written.
        /// </summary>
        private void SaveItemSerialNumbers(Guid inventoryGuid, Guid inventoryItemGuid, List<ItemSerialNumber> itemSerialNumbers)
        {
            DbParameter[] oParams = new DbParameter[1];
            string sql = @"DELETE from MobileInventoryItemSerialNumbers WHERE MobileInventoryItemGuid = @p_inventoryItemGuid;";
            oParams[0] = _currentDb.CreateParameter("@p_inventoryItemGuid", inventoryItemGuid);
            _currentDb.ExecuteCommand(sql, oParams);

            foreach (ItemSerialNumber itemSerialNumber in itemSerialNumbers)
            {
                DbParameter[] oParams2 = new DbParameter[10];

                string sql2 = @"INSERT INTO MobileInventoryItemSerialNumbers 
                                    (Guid,
                                     MobileInventoryGuid,
                                     MobileInventoryItemGuid, 
                                     ItemKeyId, 
                                     Identifier1, 
                                     Identifier2, 
                                     Identifier3, 
                                     SerialNumberType, 
                                     AttributeCode,
                                     BatchGuid)
                              VALUES
                                    (@p_guid,
                                     @p_mobileInventoryGuid,
                                     @p_mobileInventoryItemGuid, 
                                     @p_itemKeyId, 
                                     @p_identifier1, 
                                     @p_identifier2, 
                                     @p_identifier3, 
                                     @p_serialNumberType, 
                                     @p_attributeCode,
                                     @p_batchGuid);";

                oParams2[0] = _currentDb.CreateParameter("@p_guid", Guid.NewGuid());
                oParams2[1] = _currentDb.CreateParameter("@p_mobileInventoryGuid", inventoryGuid);
                oParams2[2] = _currentDb.CreateParameter("@p_mobileInventoryItemGuid", inventoryItemGuid);
                oParams2[3] = _currentDb.CreateParameter("@p_itemKeyId", itemSerialNumber.ItemKeyId);
                oParams2[4] = _currentDb.CreateParameter("@p_identifier1", itemSerialNumber.Identifier1);
                oParams2[5] = _currentDb.CreateParameter("@p_identifier2", itemSerialNumber.Identifier2);
                oParams2[6] = _currentDb.CreateParameter("@p_identifier3", itemSerialNumber.Identifier3);
                // Only the Id of the type object is written;
                // GetAllItemSerialNumbersFromMobileDocumentDetail maps it back through
                // GlobalVars.GlobalSerialNumberTypes.
                oParams2[7] = _currentDb.CreateParameter("@p_serialNumberType", itemSerialNumber.SerialNumberType.Id);
                oParams2[8] = _currentDb.CreateParameter("@p_attributeCode", itemSerialNumber.AttributeCode);
                oParams2[9] = _currentDb.CreateParameter("@p_batchGuid", itemSerialNumber.BatchGuid);

                _currentDb.ExecuteCommand(sql2, oParams2);
            }
        }

        /// <summary>
        /// Works the same way as SaveItemSerialNumbers, but for batches: delete by item Guid, then
        /// one insert per batch. Only BatchTypeId is stored, not the BatchType object, and the
        /// reader resolves it through GlobalVars.GlobalBatchTypes.
        /// </summary>
        private void SaveItemBatches(Guid inventoryGuid, Guid inventoryItemGuid, List<ItemBatch> itemBatches)
        {
            DbParameter[] oParams = new DbParameter[1];
            string sql = @"DELETE from MobileInventoryItemBatches WHERE MobileInventoryItemGuid = @p_inventoryItemGuid;";
            oParams[0] = _currentDb.CreateParameter("@p_inventoryItemGuid", inventoryItemGuid);
            _currentDb.ExecuteCommand(sql, oParams);

            foreach (ItemBatch itemBatch in itemBatches)
            {
                DbParameter[] oParams2 = new DbParameter[11];

                string sql2 = @"INSERT INTO MobileInventoryItemBatches 
                                    (Guid,
                                     MobileInventoryGuid,
                                     MobileInventoryItemGuid,
                                     KeyId,
                                     ItemKeyId,
                                     AttributeCode,
                                     Quantity,
                                     ExpirationDate,
                                     ProductionDate,
                                     BatchTypeId,
                                     SystemEntryDate)
                              VALUES
                                    (@p_guid,
                                     @p_mobileInventoryGuid,
                                     @p_mobileInventoryItemGuid,
                                     @p_keyId,
                                     @p_itemKeyId,
                                     @p_attributeCode,
                                     @p_quantity,
                                     @p_expirationDate,
                                     @p_productionDate,
                                     @p_batchTypeId,
                                     @p_systemEntryDate);";

                // Each batch row gets a new Guid here rather than itemBatch.Guid.
                oParams2[0] = _currentDb.CreateParameter("@p_guid", Guid.NewGuid());
                oParams2[1] = _currentDb.CreateParameter("@p_mobileInventoryGuid", inventoryGuid);
                oParams2[2] = _currentDb.CreateParameter("@p_mobileInventoryItemGuid", inventoryItemGuid);
                oParams2[3] = _currentDb.CreateParameter("@p_keyId", itemBatch.KeyId);
                oParams2[4] = _currentDb.CreateParameter("@p_itemKeyId", itemBatch.ItemKeyId);
                oParams2[5] = _currentDb.CreateParameter("@p_attributeCode", itemBatch.AttributeCode);
                oParams2[6] = _currentDb.CreateParameter("@p_quantity", itemBatch.Quantity);
                oParams2[7] = _currentDb.CreateParameter("@p_expirationDate", itemBatch.ExpirationDate);
                oParams2[8] = _currentDb.CreateParameter("@p_productionDate", itemBatch.ProductionDate);
                oParams2[9] = _currentDb.CreateParameter("@p_batchTypeId", itemBatch.BatchTypeId);
                oParams2[10] = _currentDb.CreateParameter("@p_systemEntryDate", itemBatch.SystemEntryDate);

                _currentDb.ExecuteCommand(sql2, oParams2);
            }
        }
        #endregion

        #region - Delete document -

        /// <summary>
        /// Removes a document and all its child rows in one command of four statements that share a
        /// single parameter. Serial numbers and batches are matched by MobileInventoryGuid, which
        /// the save methods fill with the document Guid, so the item rows are not needed to find
        /// them. Only mobileDoc.Guid is used.
        /// </summary>
        public void Delete(MobileDocument mobileDoc)
        {
            DbParameter[] oParams = new DbParameter[1];
            string sql = "DELETE FROM MobileInventory  WHERE  Guid = @p_inventoryGuid " +
                         ";DELETE FROM MobileInventoryItem  WHERE  InventoryGuid = @p_inventoryGuid " +
                         ";DELETE FROM MobileInventoryItemSerialNumbers  WHERE  MobileInventoryGuid = @p_inventoryGuid " +
                         ";DELETE FROM MobileInventoryItemBatches  WHERE  MobileInventoryGuid = @p_inventoryGuid " +
                         ";";

            oParams[0] = _currentDb.CreateParameter("@p_inventoryGuid", mobileDoc.Guid);
            _currentDb.ExecuteCommand(sql, oParams);
        }

        /// <summary>
        /// Runs the same four deletes as the overload above, keyed by a bare Guid, for callers that
        /// do not hold a loaded MobileDocument.
        /// </summary>
        public void Delete(Guid guid)
        {
            DbParameter[] oParams = new DbParameter[1];
            string sql = "DELETE FROM MobileInventory  WHERE  Guid = @p_guid " +
                         ";DELETE FROM MobileInventoryItem  WHERE  InventoryGuid = @p_guid " +
                         ";DELETE FROM MobileInventoryItemSerialNumbers  WHERE  MobileInventoryGuid = @p_guid " +
                         ";DELETE FROM MobileInventoryItemBatches  WHERE  MobileInventoryGuid = @p_guid " +
                         ";";

            oParams[0] = _currentDb.CreateParameter("@p_guid", guid);
            _currentDb.ExecuteCommand(sql, oParams);

        }
        #endregion

        #region - Delete details -

        /// <summary>
        /// Uses only item.Guid. That value matches a row when it is the stored Guid, as it is for
        /// details returned by GetAll, because SaveDetails stores a generated Guid rather than
        /// detail.Guid.
        /// </summary>
        public void DeleteDetail(MobileDocumentDetail item)
        {
            DeleteDetail(item.Guid);
        }

        /// <summary>
        /// Deletes one detail row plus its serial numbers and batches, matched by
        /// MobileInventoryItemGuid, in a single three-statement command. The header stays even when
        /// this was its last detail; DeleteEmptyDocuments removes such headers.
        /// </summary>
        public void DeleteDetail(Guid itemGuid)
        {
            DbParameter[] oParams = new DbParameter[1];
            string sql = "DELETE FROM MobileInventoryItem WHERE Guid = @p_guid " +
                         ";DELETE FROM MobileInventoryItemSerialNumbers  WHERE  MobileInventoryItemGuid = @p_guid " +
                         ";DELETE FROM MobileInventoryItemBatches  WHERE  MobileInventoryItemGuid = @p_guid " +
                         ";";

            oParams[0] = _currentDb.CreateParameter("@p_guid", itemGuid);
            _currentDb.ExecuteCommand(sql, oParams);
        }
        #endregion

        /// <summary>
        /// Removes every MobileInventory header that has no MobileInventoryItem row, across all
        /// document types. The LEFT JOIN against the distinct InventoryGuid list yields NULL for
        /// headers without items, and the WHERE keeps only those rows. The MobileInventory.* target
        /// limits the delete to that one table. Example: headers A and B with item rows only for A
        /// means only B is deleted.
        /// </summary>
        public void DeleteEmptyDocuments()
        {
            string sql = @"DELETE MobileInventory . * FROM MobileInventory
                                LEFT join
                            (select distinct
                                InventoryGuid
                            from
                                MobileInventoryItem) AS Items ON MobileInventory.Guid = Items.InventoryGuid 
                        WHERE
                            Items.InventoryGuid is null;";

            _currentDb.ExecuteCommand(sql);
        }
    }
}
