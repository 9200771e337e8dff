/*
 * Reads and writes intervention records and their linked rows through one DbUniversal handle,
 * mapping Intervention table rows to Intervention objects. Queries append WHERE clauses to the
 * shared column list from GetSelect, and each Intervention row goes through the private Fill. Fill
 * resolves the customer, user and equipment from global caches or other providers, and can also
 * load detail lines, the hours log and extension fields. Save opens a transaction and runs Insert
 * or Update, each of which rewrites the ServiceOrderDetails and InterventionHoursLog rows by
 * deleting and reinserting them, then may create or update a scheduler appointment before
 * committing. Removal is either a soft flag (Delete, VoidFromServiceOrder) or a hard delete by
 * service order, and further queries report invoices, contract hours and issued documents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves both provider interfaces: the string-keyed one is met by Get(string guid), the other
    /// by the int and Guid lookups. Every query and command goes through _currentDb, so work done
    /// here joins whatever transaction that handle has open.
    /// </summary>
    public class InterventionProvider : IEntityProvider<RalnoRa.Entities.Intervention>, IEntityProvider<RalnoRa.Entities.Intervention, string>
    {
        /// <summary>
        /// The database handle for every query here. Save starts, commits and rolls back
        /// transactions on it, and the AppointmentProvider, ServiceOrderProvider and
        /// ExtendableObjectDataProvider instances created in this class receive this same instance,
        /// so their statements run inside that transaction.
        /// </summary>
        private DbUniversal _currentDb;

        public InterventionProvider()
        {
            // With no context given, the provider binds to Db.CurrentDatabase.
            _currentDb = Db.CurrentDatabase;
        }

        public InterventionProvider(DbUniversal context)
        {
            // Lets a caller share a handle, for example one that already has a transaction open,
            // so this provider's statements become part of it.
            _currentDb = context;
        }

        /// <summary>
        /// Get Intervention by ID
        /// </summary>
        public Intervention Get(int id)
        {
            // Looks up a single row by numeric Id and loads it fully: the three-flag
            // GetIntervention with both flags true brings in detail lines, the hours log and
            // extension fields. Any exception is logged and then rethrown to the caller.
            try
            {
                Intervention intervention = null;

                // Prepare parameters
                DbParameter[] parameters = new DbParameter[1];
                // The id is bound as a parameter rather than concatenated into the SQL text.
                parameters[0] = _currentDb.CreateParameter("@p_id", id);

                // Build sql query
                string sqlQuery = GetSelect() + " WHERE Id = @p_id";

                // Get data
                DataRow dr = _currentDb.GetDataRow(sqlQuery, parameters);
                // A null row leaves the result null, so callers must handle a missing
                // intervention.
                if (dr != null)
                {
                    // Get object
                    intervention = GetIntervention(dr, true, true);
                }

                return intervention;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        public Intervention Get(Guid guid)
        {
            // Delegates to the string overload with the Guid's standard hyphenated text, so both
            // lookups share one query path.
            return Get(guid.ToString());
        }

        public bool Exists(Guid interventionGuid)
        {
            // Counts rows by Guid without looking at the Deleted column, so a soft-deleted
            // intervention still counts as existing.
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_guid", interventionGuid);
            var sqlQuery = "Select count(*) from intervention where guid=@p_guid;";
            // The scalar count is converted with Convert.ToInt32; any count above zero gives true.
            return Convert.ToInt32(_currentDb.ExecuteScalarCommand(sqlQuery, parameters)) > 0;
        }

        /// <summary>
        /// Get Intervention by Guid
        /// </summary>
        public Intervention Get(string guid)
        {
            // Sends two statements in one batch: the intervention select and GetDetailSelect, both
            // bound to the same @p_guid. The result set therefore holds the intervention row in
            // table 0 and its ServiceOrderDetails rows, in OrderIndex order, in table 1.
            try
            {
                Intervention intervention = null;

                // Prepare parameters
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);

                // Build sql query
                string sqlQuery = GetSelect() + " WHERE Guid = @p_guid; " + GetDetailSelect();

                // Get data
                DataSet ds = _currentDb.GetDataSet(sqlQuery, parameters);
                // No data set, no first table or no rows all fall through, and the method returns
                // null.
                if (ds != null
                    && ds.Tables.Count > 0
                    && ds.Tables[0] != null
                    && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];

                    if (dr == null) return null;

                    // Get object
                    intervention = GetIntervention(dr, false, true);
                    if (ds.Tables[1] != null)
                    {
                        // Details from the batch overwrite whatever the Details property held
                        // after Fill.
                        intervention.Details = GetDetails(ds.Tables[1]);
                    }
                }

                return intervention;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get All Interventions
        /// </summary>
        public List<Intervention> GetAll()
        {
            // Loads every row, soft-deleted ones included because GetSelect has no filter. Each
            // row is mapped without details, hours log or per-row extension loading. Extension
            // fields are then filled for all rows in one FillAll call, which keeps the row count
            // from multiplying the queries.
            try
            {
                List<Intervention> interventions = new List<Intervention>();
                // Keyed by the Guid's text so that FillAll can match extension data back to the
                // objects. If two rows shared a Guid, the dictionary would keep only the later
                // object while the list keeps both.
                Dictionary<string, Intervention> interventionDictionary = new Dictionary<string, Intervention>();

                // Build sql query
                string sqlQuery = GetSelect();

                // Get data
                DataTable dt = _currentDb.GetDataTable(sqlQuery);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        Intervention intervention = GetIntervention(dr, false, false);

                        interventions.Add(intervention);
                        interventionDictionary[intervention.Guid.ToString()] = intervention;
                    }
                }

                ExtendableObjectDataProvider<Intervention> provider = new ExtendableObjectDataProvider<Intervention>(_currentDb);
                // FillAll is reached even when the table is null, in which case it receives an
                // empty dictionary.
                provider.FillAll(interventionDictionary);

                return interventions;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get All Interventions Of User id
        /// </summary>
        public List<Intervention> GetAllForUser(int userId)
        {
            // Selects by exact UserId match and loads each row fully (details, hours log,
            // extension fields). Each row therefore triggers its own follow-up queries.
            try
            {
                List<Intervention> interventions = new List<Intervention>();

                // Prepare parameters
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_userId", userId);

                // Build sql query
                string sqlQuery = GetSelect() + " WHERE UserId = @p_userId";

                // Get data
                DataTable dt = _currentDb.GetDataTable(sqlQuery, parameters);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        Intervention intervention = GetIntervention(dr, true, true);

                        interventions.Add(intervention);
                    }
                }

                return interventions;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get All Interventions by criteria
        /// </summary>
        public List<Intervention> GetFiltered(InterventionSelectionCriteria criteria)
        {
            // Builds the WHERE clause from whichever criteria are non-null and joins the pieces
            // with AND. Each filter text is added together with its parameter, so the SQL and the
            // parameter list always agree. Errors are logged and rethrown.
            List<DbParameter> parameters = new List<DbParameter>();
            List<Intervention> interventions = new List<Intervention>();
            var filters = new List<string>();
            try
            {
                // With both bounds set, BETWEEN is inclusive. For example, InitialUserId 3 and
                // FinalUserId 7 match users 3, 4, 5, 6 and 7.
                if (criteria.InitialUserId != null && criteria.FinalUserId != null)
                {
                    filters.Add("UserId between @p_initialUserId and @p_finalUserId");
                    parameters.Add(_currentDb.CreateParameter("@p_initialUserId", criteria.InitialUserId));
                    parameters.Add(_currentDb.CreateParameter("@p_finalUserId", criteria.FinalUserId));
                }
                else
                {
                    // With only one bound set, the range is open on the other side: a lone
                    // InitialUserId of 3 gives UserId >= 3.
                    if (criteria.InitialUserId != null)
                    {
                        filters.Add("UserId >= @p_initialUserId");
                        parameters.Add(_currentDb.CreateParameter("@p_initialUserId", criteria.InitialUserId));
                    }
                    else if(criteria.FinalUserId != null)
                    {
                        filters.Add("UserId <= @p_finalUserId");
                        parameters.Add(_currentDb.CreateParameter("@p_finalUserId", criteria.FinalUserId));
                    }
                }
                // Concluded and External are added independently of the user range and of each
                // other.
                if (criteria.Concluded != null) {
                    filters.Add("Concluded = @p_concluded");
                    parameters.Add(_currentDb.CreateParameter("@p_concluded", criteria.Concluded));
                }
                if (criteria.External != null){
                    filters.Add("External = @p_external");
                    parameters.Add(_currentDb.CreateParameter("@p_external", criteria.External));
                }              

                // Build sql query
                var sqlQuery = GetSelect() + (filters.Count > 0 ? $" WHERE {String.Join(" AND ", filters.ToArray())}" : "");

                // Get data
                DataTable dt = _currentDb.GetDataTable(sqlQuery, parameters.ToArray());
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        // Every match is loaded fully, with details, hours log and extension
                        // fields.
                        Intervention intervention = GetIntervention(dr, true, true);

                        interventions.Add(intervention);
                    }
                }

                return interventions;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Delete Intervention
        /// </summary>
        public bool Delete(Intervention intervention)
        {
            // Soft-deletes by Guid: sets Deleted and DeletedDate and keeps the row. The linked
            // appointments are deleted through AppointmentProvider only when the update touched at
            // least one row. Errors are logged and rethrown.
            try
            {
                // Prepare parameters
                DbParameter[] parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_guid", intervention.Guid);
                // DeletedDate is taken from the local clock at the moment of the call.
                parameters[1] = _currentDb.CreateParameter("@p_deleteDate", DateTime.Now);

                // Build DELETE Sql Command
                string sqlQuery = "UPDATE Intervention SET Deleted = 1, DeletedDate = @p_deleteDate WHERE Guid = @p_guid";

                // Update 
                if (_currentDb.ExecuteCommand(sqlQuery, parameters) > 0)
                {
                    var appointmentProvider = new AppointmentProvider(_currentDb);
                    // Removes the appointments tied to this intervention's Guid, which are the
                    // ones Save creates for scheduler interventions.
                    appointmentProvider.DeleteFromIntervention(intervention.Guid);
                    return true;
                }

                // False means no row had this Guid; in that case no appointment cleanup runs.
                return false;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Delete Intervention
        /// </summary>
        public bool DeleteFromServiceOrder(Guid ServiceOrderGuid)
        {
            // Unlike Delete, this physically removes every intervention row of the service order
            // and calls no appointment cleanup. It returns true when at least one row was removed.
            try
            {
                // Prepare parameters
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", ServiceOrderGuid);

                // Build DELETE Sql Command
                string sqlQuery = "DELETE FROM Intervention WHERE ServiceOrderGuid = @p_guid";

                // Update 
                if (_currentDb.ExecuteCommand(sqlQuery, parameters) > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Delete Intervention
        /// </summary>
        public bool VoidFromServiceOrder(Guid ServiceOrderGuid, DateTime DeleteDate)
        {
            // Soft-deletes every intervention of a service order in one statement. It stamps them
            // with the caller's DeleteDate rather than the local clock, and returns true if any
            // row was flagged.
            try
            {
                // Prepare parameters
                DbParameter[] parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_guid", ServiceOrderGuid);
                parameters[1] = _currentDb.CreateParameter("@p_deleteDate", DeleteDate);

                // Build DELETE Sql Command
                string sqlQuery = "UPDATE Intervention SET Deleted = 1, DeletedDate = @p_deleteDate WHERE ServiceOrderGuid = @p_guid";

                // Update 
                if (_currentDb.ExecuteCommand(sqlQuery, parameters) > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                throw ex;
            }
        }

        public void SaveDetailsForInterventionGuid(Guid interventionGuid, ObservableCollection<ServiceOrderDetail> details)
        {
            // Wraps the Guid and lines in a temporary Intervention so that SaveDetails can be
            // reused; SaveDetails reads only these two properties.
            SaveDetails(new Intervention()
            {
                Guid = interventionGuid,
                Details = details
            });
        }

        /// <summary>
        /// Replaces an intervention's detail lines. It first deletes every ServiceOrderDetails row
        /// whose ServiceOrderGuid equals the intervention Guid, then writes each line with a
        /// positive quantity. In this table, ServiceOrderGuid holds the intervention's Guid.
        /// Intervention.Details must be non-null, because its Count is read.
        /// </summary>
        private void SaveDetails(Intervention intervention)
        {
            string deleteQuery = "Delete from ServiceOrderDetails where ServiceOrderGuid = @p_serviceOrderGuid;";
            // The ON DUPLICATE KEY UPDATE clause is MySQL syntax. If a line's Guid already exists
            // under another owner, that row is overwritten and reassigned to this intervention.
            // OrderIndex is not written by this statement.
            string insertQuery =
                @"
				INSERT INTO ServiceOrderDetails
				(
					Guid, ServiceOrderGuid, ItemKeyId, ItemGroupId, ItemDescription, ItemType,
					Quantity, RetailPrice, NetPrice, TaxId, TaxValue, SerialNumber, IMEI
				)
				VALUES
				(
					@p_guid, @p_serviceOrderGuid, @p_itemKeyId, @p_itemGroupId, @p_itemDescription, @p_itemType,
					@p_quantity, @p_retailPrice, @p_netPrice, @p_taxId, @p_taxValue, @p_serialNumber, @p_imei
				)
				ON DUPLICATE KEY
				UPDATE 
					ServiceOrderGuid = @p_serviceOrderGuid,
					ItemKeyId		 = @p_itemKeyId,
					ItemGroupId		 = @p_itemGroupId,
					ItemDescription	 = @p_itemDescription,
					ItemType		 = @p_itemType,
					Quantity		 = @p_quantity,
					RetailPrice		 = @p_retailPrice,
					NetPrice		 = @p_netPrice,
					TaxId			 = @p_taxId,
					TaxValue		 = @p_taxValue,
					SerialNumber	 = @p_serialNumber,
					Imei		 	 = @p_imei;";

            ServiceOrderDetail detail = null;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_serviceOrderGuid", intervention.Guid);
            // The delete runs first, so lines dropped from the collection disappear from the
            // table. For example, lines with quantities 2, 0 and 1 leave two rows after saving.
            _currentDb.ExecuteCommand(deleteQuery, parameters);

            for (int i = 0; i < intervention.Details.Count; i++)
            {
                detail = intervention.Details[i];
                // Lines with zero or negative quantity are skipped entirely, not stored as zero.
                if (detail.Quantity <= decimal.Zero) continue;

                if (detail.Guid == Guid.Empty)
                {
                    // The new Guid is written back onto the caller's detail object, so the next
                    // save reuses it.
                    detail.Guid = Guid.NewGuid();
                }

                parameters = new DbParameter[13];
                parameters[0] = _currentDb.CreateParameter("@p_guid", detail.Guid);
                parameters[1] = _currentDb.CreateParameter("@p_serviceOrderGuid", intervention.Guid);
                parameters[2] = _currentDb.CreateParameter("@p_itemKeyId", detail.ItemKeyId);
                // Each saved line must have non-null ItemGroup, Item, Price and TaxValue, because
                // their members are read directly. The stored description comes from
                // Item.Description, not from detail.Description.
                parameters[3] = _currentDb.CreateParameter("@p_itemGroupId", detail.ItemGroup.Id);
                parameters[4] = _currentDb.CreateParameter("@p_itemDescription", detail.Item.Description);
                parameters[5] = _currentDb.CreateParameter("@p_itemType", detail.Item.ItemType);
                parameters[6] = _currentDb.CreateParameter("@p_quantity", detail.Quantity);
                parameters[7] = _currentDb.CreateParameter("@p_retailPrice", detail.Price.TaxIncludedPrice);
                parameters[8] = _currentDb.CreateParameter("@p_netPrice", detail.Price.NetPrice);
                // The tax id is stored from DefaultTaxId, while the stored rate comes from
                // TaxValue.Tax.
                parameters[9] = _currentDb.CreateParameter("@p_taxId", detail.DefaultTaxId);
                parameters[10] = _currentDb.CreateParameter("@p_taxValue", detail.TaxValue.Tax);
                parameters[11] = _currentDb.CreateParameter("@p_serialNumber", detail.SerialNumber);
                parameters[12] = _currentDb.CreateParameter("@p_imei", detail.Imei);
                _currentDb.ExecuteCommand(insertQuery, parameters);
            }
        }

        public void FillDocumentDetails(Intervention document)
        {
            // Replaces the Details collection with a fresh load from the database.
            document.Details = GetDocumentDetails(document);
        }

        /// <summary>
        /// Runs the same select as GetDetailSelect, in OrderIndex order. A table with no rows gives
        /// an empty collection, while a null table throws.
        /// </summary>
        public ObservableCollection<ServiceOrderDetail> GetDocumentDetails(Intervention document)
        {
            string sqlQuery =
                @"
				SELECT
					Guid, ServiceOrderGuid, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, NetPrice, TaxId, TaxValue, SerialNumber, IMEI, OrderIndex
                FROM ServiceOrderDetails
                WHERE ServiceOrderGuid = @p_guid Order By OrderIndex;";
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_guid", document.Guid);

            DataTable dataTable = _currentDb.GetDataTable(sqlQuery, parameters);

            if (dataTable != null)
            {
                return GetDetails(dataTable);
            }
            else
            {
                throw new Exception("Error getting service order details from database");
            }
        }

        /// <summary>
        /// Turns ServiceOrderDetails rows into ServiceOrderDetail objects. Null columns leave the
        /// object's defaults in place. Items, item groups and taxes are looked up in the GlobalVars
        /// caches; items and groups are taken through Clone(). Exceptions go back to the caller.
        /// </summary>
        private ObservableCollection<ServiceOrderDetail> GetDetails(DataTable dataTable)
        {
            ObservableCollection<ServiceOrderDetail> detailsList = new ObservableCollection<ServiceOrderDetail>();

            try
            {
                DataRow dr;
                ServiceOrderDetail detail;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    dr = dataTable.Rows[i];
                    detail = new ServiceOrderDetail();
                    // Each line built from the database is marked with the Changed state.
                    detail.State = DetailStateType.Changed;

                    if (!dr.IsNull("Guid"))
                    {
                        detail.Guid = new Guid(dr["Guid"].ToString());
                    }

                    if (!dr.IsNull("ServiceOrderGuid"))
                    {
                        detail.DocumentGuid = new Guid(dr["ServiceOrderGuid"].ToString());
                    }

                    if (!dr.IsNull("SerialNumber"))
                    {
                        detail.SerialNumber = dr["SerialNumber"].ToString();
                    }

                    if (!dr.IsNull("IMEI"))
                    {
                        detail.Imei = dr["IMEI"].ToString();
                    }

                    if (!dr.IsNull("ItemKeyId"))
                    {
                        // A key found in the item cache gives a cloned item. A key not found sets
                        // only ItemKeyId.
                        if (GlobalVars.GlobalDictionaryItems.ContainsKey(dr["ItemKeyId"].ToString()))
                        {
                            detail.Item = GlobalVars.GlobalDictionaryItems[dr["ItemKeyId"].ToString()].Clone();
                        }
                        else
                        {
                            detail.ItemKeyId = dr["ItemKeyId"].ToString();
                        }

                        if (!dr.IsNull("ItemType"))
                        {
                            // ItemType from the row overrides the item's type in either branch
                            // above.
                            detail.Item.ItemType = Convert.ToInt32(dr["ItemType"].ToString());
                        }
                    }

                    if (!dr.IsNull("ItemGroupId"))
                    {
                        int itemGroupId = Convert.ToInt32(dr["ItemGroupId"].ToString());
                        // A group missing from the cache becomes a placeholder ItemGroupBE that
                        // carries only the Id.
                        if (GlobalVars.GlobalListItemGroups.Any(x => x.Id == itemGroupId))
                        {
                            detail.ItemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == itemGroupId).Clone();
                        } 
                        else
                        {
                            detail.ItemGroup = new ItemGroupBE();
                            detail.ItemGroup.Id = itemGroupId;
                        }
                    }

                    // Price is built only when both the net and the retail price are present; if
                    // either is null, Price stays at its default.
                    if (!dr.IsNull("RetailPrice") && !dr.IsNull("NetPrice"))
                    {
                        detail.Price = new RalnoRa.Entities.CommonStructures.Price()
                        {
                            NetPrice = RalnoRa.Utils.StringUtils.StringToDecimal(dr["NetPrice"].ToString()),
                            TaxIncludedPrice = RalnoRa.Utils.StringUtils.StringToDecimal(dr["RetailPrice"].ToString())
                        };
                    }

                    if (!dr.IsNull("TaxValue"))
                    {
                        int itemGroupId = Convert.ToInt32(dr["ItemGroupId"].ToString());
                        if (GlobalVars.GlobalListItemGroups.Any(x => x.Id == itemGroupId))
                        {
                            detail.ItemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == itemGroupId).Clone();
                        }
                        else
                        {
                            detail.ItemGroup = new ItemGroupBE();
                            detail.ItemGroup.Id = itemGroupId;
                        }
                    }

                    if (!dr.IsNull("TaxId") )
                    {
                        // A cached tax gives a new TaxValue holding the cached id, rate, codes and
                        // descriptions, with all amounts zeroed. An unknown tax id sets only
                        // DefaultTaxId and leaves TaxValue untouched.
                        int taxId = Convert.ToInt32(dr["TaxId"]);
                        if (GlobalVars.GlobalListTaxes.Any(x => x.Id == taxId))
                        {
                            var taxValue = GlobalVars.GlobalListTaxes.FirstOrDefault(x => x.Id == taxId);
                            if (taxValue != null)
                            {
                                detail.TaxValue = new TaxValue();
                                detail.TaxValue.Id = taxValue.Id;
                                detail.TaxValue.Tax = taxValue.Tax;
                                detail.TaxValue.TaxCode = taxValue.TaxCode;
                                detail.TaxValue.TaxType = taxValue.TaxType;
                                detail.TaxValue.Description = taxValue.Description;
                                detail.TaxValue.DocumentDescription = taxValue.DocumentDescription;
                                detail.TaxValue.ExemptionKeyId = taxValue.ExemptionKeyId;
                                detail.TaxValue.TaxAmount = decimal.Zero;
                                detail.TaxValue.TaxIncidenceAmount = decimal.Zero;
                                detail.TaxValue.TaxTotalAmount = decimal.Zero;                                
                            }
                        } else
                        {
                            detail.DefaultTaxId = Convert.ToInt32(dr["TaxId"].ToString());
                        }
                    }

                    if (!dr.IsNull("TaxValue"))
                    {
                        // The stored rate overrides the cached one, so a line keeps the rate it
                        // was saved with. For example, a cached rate of 23 and a stored TaxValue
                        // of 13 give Tax 13.
                        detail.TaxValue.Tax = RalnoRa.Utils.StringUtils.StringToDecimal(dr["TaxValue"].ToString());
                    }

                    if (!dr.IsNull("ItemDescription"))
                    {
                        detail.Description = dr["ItemDescription"].ToString();
                    }

                    if (!dr.IsNull("Quantity"))
                    {
                        // Quantity, like the prices and the rate, goes through
                        // StringUtils.StringToDecimal on the column's text.
                        detail.Quantity = RalnoRa.Utils.StringUtils.StringToDecimal(dr["Quantity"].ToString());
                    }

                    detailsList.Add(detail);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return detailsList;
        }

        /// <summary>
        /// Save a Intervention
        /// </summary>
        public bool Save(Intervention Entity, bool isNew)
        {
            // One transaction covers the insert or update, the rewrite of details and hours log,
            // the extension fields and the optional appointment. Any exception rolls all of it
            // back, is logged and is rethrown. A true result always means the commit happened.
            try
            {
                _currentDb.StartTransaction();

                // isNew alone chooses Insert or Update; Entity.IsNew only decides whether a fresh
                // Id is taken. With isNew true and IsNew false, the row is inserted with the Id it
                // already carries.
                if (isNew)
                {
                    if (Entity.IsNew)
                    {
                        // GetNextFreeId reads MAX(Id)+1 inside the open transaction; on a failed
                        // query it returns 0.
                        Entity.Id = GetNextFreeId();
                    }

                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }

                // An appointment is made only for interventions flagged ToScheduler that are not
                // tied to a service order, meaning ServiceOrderGuid is Guid.Empty.
                if (Entity.ToScheduler && Entity.ServiceOrderGuid == Guid.Empty)
                {
                    #region UPDATE SCHEDULER
                    // Create and save appointment

                    var appointmentProvider = new AppointmentProvider(_currentDb);
                    AppointmentBE appointment = new AppointmentBE();
                    
                    appointment.InterventionGuid = Entity.Guid;
                    // The subject combines the Id and the Type; for example, Id 42 with Type
                    // "Repair" gives "Intervenção: 42 (Repair) ".
                    appointment.Subject = $"Intervenção: {Entity.Id.ToString()} ({Entity.Type}) ";
                    var description = $"{Entity.Description}\n\n{Entity.Problem}";
                    // Caps the text at 255 characters. A 300-character text keeps its first 252
                    // characters plus "...", which makes exactly 255.
                    if(description.Length > 255) description = description.Substring(0, 252) + "...";
                    appointment.Description = description;
                    DateTime time = Entity.OpeningTime;
                    // Seconds and anything smaller are dropped, so the appointment starts and ends
                    // on whole minutes.
                    appointment.StartTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
                    time = Entity.EstimatedConclusion;
                    appointment.EndTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
                    appointment.EntityKeyId = Entity.EntityKeyId;
                    appointment.Location = string.Empty;
                    // typeof(Entity) names the type called Entity, not the Entity parameter, and
                    // appends the assembly name. Only an EntityKeyId of exactly "0" gives an empty
                    // EntityType; a null key still gets the type name.
                    appointment.EntityType = Entity.EntityKeyId != "0" ? typeof(Entity).FullName + ", RalnoRa.NET" : string.Empty;
                    appointment.ReminderInfo = string.Empty;

                    // Entity.User comes from the employee list in Fill; a UserId of 0 or one not in
                    // that list leaves it null, and the appointment is then saved without resources.
                    if(Entity.User?.SchedulerResource != null)
                    {
                        // Save Attendant
                        if (GlobalVars.GlobalListSchedulerResources.Any(x => x.KeyId == Entity.User.SchedulerResource))
                        {
                            // Every cached scheduler resource whose KeyId matches the user's
                            // SchedulerResource adds its Id. If none match, ResourceIds is never
                            // assigned.
                            var resources = GlobalVars.GlobalListSchedulerResources.Where(x => x.KeyId == Entity.User.SchedulerResource).ToList();
                            appointment.ResourceIds = new List<int>();
                            foreach (var res in resources)
                            {
                                appointment.ResourceIds.Add(res.Id);
                            }
                        }
                    }                    

                    // The existing appointment is looked up in the cached
                    // GlobalVars.GlobalListAppointments, not in the database. When one is found,
                    // its Id is reused and the appointment is saved as an update; otherwise a new
                    // one is inserted.
                    var aptmt = GlobalVars.GlobalListAppointments.FirstOrDefault(x => x.InterventionGuid == Entity.Guid);
                    if (aptmt != null && aptmt != null)
                    {
                        appointment.Id = aptmt.Id;
                        appointmentProvider.Save(appointment, false);
                    }
                    else
                    {
                        appointmentProvider.Save(appointment, true);
                    }
                    #endregion
                }

                // Committing only after the appointment is saved means that a scheduler failure
                // also undoes the intervention save.
                _currentDb.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                // Rollback runs before logging, so the transaction is closed even if logging
                // fails.
                _currentDb.RollbackTransaction();

                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Save a Intervention
        /// </summary>
        private void Insert(Intervention intervention)
        {
            // Prepare parameters
            DbParameter[] parameters = new DbParameter[27];

            // Build INSERT Sql Command
            string sqlInsert = @"INSERT INTO Intervention
		        (
		        Id, Guid, ServiceOrderGuid, ServiceOrderNumber, ServiceOrderSerie, Type, Status, Description, UserId, EquipmentId, EntityKeyId, EstimatedConclusion, OpeningTime, ClosureTime, DiscountTime, CommuteTime, Problem, Solution, PrivateObs, Concluded, Urgent, External, InvoiceGuid, CommuteTimeItemId, DiscountTimeItemId, EntityContractId, ToScheduler
		        )
		        VALUES
		        (
		        @p_id, @p_guid, @p_soGuid, @p_soNumber, @p_soSerie, @p_type, @p_status, @p_description, @p_userId, @p_equipmentId, @p_entityKeyId, @p_estimatedConclusion, @p_openingTime, @p_closureTime, @p_discountTime, @p_commuteTime, @p_problem, @p_solution, @p_privateObs, @p_concluded, @p_urgent, @p_external, @p_invoiceGuid, @p_commuteTimeItemId, @p_discountTimeItemId, @p_entityContractId, @p_toScheduler
		        ); Select Id from Intervention Where Guid = @p_guid;";

            // Insert writes all 27 columns, with Id supplied explicitly from the entity rather
            // than generated. It then saves extension fields (on MySQL only), the detail lines and
            // the hours log. It runs inside the transaction opened by Save.
            parameters[0] = _currentDb.CreateParameter("@p_guid", intervention.Guid);
            parameters[1] = _currentDb.CreateParameter("@p_soGuid", intervention.ServiceOrderGuid);
            parameters[2] = _currentDb.CreateParameter("@p_soNumber", intervention.ServiceOrderNumber);
            parameters[3] = _currentDb.CreateParameter("@p_soSerie", intervention.ServiceOrderSerie);
            // A null Type is stored as an empty string on insert, whereas Update passes Type
            // unchanged.
            parameters[4] = _currentDb.CreateParameter("@p_type", intervention.Type ?? "");
            parameters[5] = _currentDb.CreateParameter("@p_status", intervention.Status);
            parameters[6] = _currentDb.CreateParameter("@p_description", intervention.Description);
            parameters[7] = _currentDb.CreateParameter("@p_userId", intervention.UserId);
            parameters[8] = _currentDb.CreateParameter("@p_equipmentId", intervention.EquipmentId);
            parameters[9] = _currentDb.CreateParameter("@p_entityKeyId", intervention.EntityKeyId);
            parameters[10] = _currentDb.CreateParameter("@p_estimatedConclusion", intervention.EstimatedConclusion);
            parameters[11] = _currentDb.CreateParameter("@p_openingTime", intervention.OpeningTime);
            parameters[12] = _currentDb.CreateParameter("@p_closureTime", intervention.ClosureTime);
            // Several properties map to differently named columns: SpentHours to DiscountTime, Kms
            // to CommuteTime, SpentHoursItemId to DiscountTimeItemId and KmsItemId to
            // CommuteTimeItemId. Fill reads them back the same way.
            parameters[13] = _currentDb.CreateParameter("@p_discountTime", intervention.SpentHours);
            parameters[14] = _currentDb.CreateParameter("@p_commuteTime", intervention.Kms);
            parameters[15] = _currentDb.CreateParameter("@p_problem", intervention.Problem);
            parameters[16] = _currentDb.CreateParameter("@p_solution", intervention.Solution);
            parameters[17] = _currentDb.CreateParameter("@p_privateObs", intervention.PrivateObs);
            parameters[18] = _currentDb.CreateParameter("@p_concluded", intervention.Concluded);
            parameters[19] = _currentDb.CreateParameter("@p_urgent", intervention.Urgent);
            parameters[20] = _currentDb.CreateParameter("@p_external", intervention.External);
            parameters[21] = _currentDb.CreateParameter("@p_id", intervention.Id);
            parameters[22] = _currentDb.CreateParameter("@p_invoiceGuid", intervention.InvoiceGuid);
            parameters[23] = _currentDb.CreateParameter("@p_commuteTimeItemId", intervention.KmsItemId);
            parameters[24] = _currentDb.CreateParameter("@p_discountTimeItemId", intervention.SpentHoursItemId);
            parameters[25] = _currentDb.CreateParameter("@p_entityContractId", intervention.EntityContractId);
            parameters[26] = _currentDb.CreateParameter("@p_toScheduler", intervention.ToScheduler);

            // Extension fields are saved before the main row, and only when the database type is
            // MySQL; other database types skip them on insert.
            if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                ExtendableObjectDataProvider<Intervention> extendableObjectDataProvider = new ExtendableObjectDataProvider<Entities.Intervention>(_currentDb);
                extendableObjectDataProvider.Save(intervention, false);
            }
            // Execute INSERT Sql Command
            _currentDb.ExecuteCommand(sqlInsert, parameters);

            // Both helpers delete by Guid and then reinsert, so Details and HoursLog must be
            // non-null collections before saving.
            SaveDetails(intervention);
            SaveHoursLog(intervention);
        }

        /// <summary>
        /// Save a Intervention
        /// </summary>
        private void Update(Intervention intervention)
        {
            // Prepare parameters
            DbParameter[] parameters = new DbParameter[27];

            // Build UPDATE Sql Command
            string queryUpdate = @"UPDATE Intervention
                    SET 
                        ServiceOrderGuid = @p_soGuid,
                        ServiceOrderNumber = @p_soNumber,
                        ServiceOrderSerie = @p_soSerie,
                        Type = @p_type,
                        Status = @p_status,
                        Description = @p_description,
                        UserId = @p_userId,
                        EquipmentId = @p_equipmentId, 
                        EntityKeyId = @p_entityKeyId,
                        EstimatedConclusion = @p_estimatedConclusion,
                        OpeningTime = @p_openingTime,
                        ClosureTime = @p_closureTime,
                        DiscountTime = @p_discountTime,
                        CommuteTime  = @p_commuteTime,
                        Problem  = @p_problem,
                        Solution  = @p_solution,
                        PrivateObs  = @p_privateObs,
                        Concluded  = @p_concluded,
                        Urgent  = @p_urgent,
                        External  = @p_external,
                        InvoiceGuid= @p_invoiceGuid,
                        CommuteTimeItemId = @p_commuteTimeItemId,
                        DiscountTimeItemId = @p_discountTimeItemId,
                        EntityContractId = @p_entityContractId,
                        ToScheduler = @p_toScheduler
                    WHERE Guid = @p_guid;
                    ";

            // Update matches rows by Guid and never changes Id, so an intervention keeps the Id
            // assigned at insert.
            parameters[0] = _currentDb.CreateParameter("@p_guid", intervention.Guid);
            parameters[1] = _currentDb.CreateParameter("@p_id", intervention.Id);
            parameters[2] = _currentDb.CreateParameter("@p_soGuid", intervention.ServiceOrderGuid);
            parameters[3] = _currentDb.CreateParameter("@p_soNumber", intervention.ServiceOrderNumber);
            parameters[4] = _currentDb.CreateParameter("@p_soSerie", intervention.ServiceOrderSerie);
            parameters[5] = _currentDb.CreateParameter("@p_type", intervention.Type);
            parameters[6] = _currentDb.CreateParameter("@p_status", intervention.Status);
            parameters[7] = _currentDb.CreateParameter("@p_description", intervention.Description);
            parameters[8] = _currentDb.CreateParameter("@p_userId", intervention.UserId);
            parameters[9] = _currentDb.CreateParameter("@p_equipmentId", intervention.EquipmentId);
            parameters[10] = _currentDb.CreateParameter("@p_entityKeyId", intervention.EntityKeyId);
            parameters[11] = _currentDb.CreateParameter("@p_estimatedConclusion", intervention.EstimatedConclusion);
            parameters[12] = _currentDb.CreateParameter("@p_openingTime", intervention.OpeningTime);
            parameters[13] = _currentDb.CreateParameter("@p_closureTime", intervention.ClosureTime);
            parameters[14] = _currentDb.CreateParameter("@p_discountTime", intervention.SpentHours);
            parameters[15] = _currentDb.CreateParameter("@p_commuteTime", intervention.Kms);
            parameters[16] = _currentDb.CreateParameter("@p_problem", intervention.Problem);
            parameters[17] = _currentDb.CreateParameter("@p_solution", intervention.Solution);
            parameters[18] = _currentDb.CreateParameter("@p_privateObs", intervention.PrivateObs);
            parameters[19] = _currentDb.CreateParameter("@p_concluded", intervention.Concluded);
            parameters[20] = _currentDb.CreateParameter("@p_urgent", intervention.Urgent);
            parameters[21] = _currentDb.CreateParameter("@p_external", intervention.External);
            parameters[22] = _currentDb.CreateParameter("@p_invoiceGuid", intervention.InvoiceGuid);
            parameters[23] = _currentDb.CreateParameter("@p_commuteTimeItemId", intervention.KmsItemId);
            parameters[24] = _currentDb.CreateParameter("@p_discountTimeItemId", intervention.SpentHoursItemId);
            parameters[25] = _currentDb.CreateParameter("@p_entityContractId", intervention.EntityContractId);
            parameters[26] = _currentDb.CreateParameter("@p_toScheduler", intervention.ToScheduler);

            // As in Insert, extension fields are written only on MySQL and before the main
            // statement.
            if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                ExtendableObjectDataProvider<Intervention> extendableObjectDataProvider = new ExtendableObjectDataProvider<Entities.Intervention>(_currentDb);
                extendableObjectDataProvider.Save(intervention, false);
            }
            // Execute UPDATE Sql Command
            _currentDb.ExecuteCommand(queryUpdate, parameters);

            // Detail lines and the hours log are rewritten in full on every update, not merged.
            SaveDetails(intervention);
            SaveHoursLog(intervention);
        }

        /// <summary>
        /// Fill an instance object with it´s data selecting by guid
        /// </summary>
        public void Fill(Intervention intervention)
        {
            // Refreshes an existing object in place, matching on its Guid and using the same
            // two-statement batch as Get(string). Fill runs with every flag set, so details loaded
            // through ServiceOrderProvider are then replaced by the batch's second table. If no
            // row matches, the object is left unchanged.
            try
            {
                // Prepare parameters
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", intervention.Guid);

                // Build sql query
                string sqlQuery = GetSelect() + " WHERE Guid = @p_guid; " + GetDetailSelect();

                // Get data
                DataSet ds = _currentDb.GetDataSet(sqlQuery, parameters);
                if (ds != null
                    && ds.Tables.Count > 0
                    && ds.Tables[0] != null
                    && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr == null) return;
                    // Get object
                    Fill(intervention, dr, true, true, true);

                    if (ds.Tables[1] != null)
                    {
                        intervention.Details = GetDetails(ds.Tables[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        private string GetSelect()
        {
            // Holds the shared column list used by every intervention query. The trailing space
            // lets callers append " WHERE ..." directly. Because Deleted is selected but not
            // filtered on, soft-deleted rows appear unless a caller adds its own condition.
            return @"SELECT
                        Id,
                        Guid,
                        ServiceOrderGuid,
                        ServiceOrderNumber,
                        ServiceOrderSerie,
                        Type,
                        Status,
                        Description,
                        UserId,
                        EquipmentId,
                        EntityKeyId,
                        EstimatedConclusion,
                        OpeningTime,
                        ClosureTime,
                        DiscountTime,
                        CommuteTime,
                        Problem,
                        Solution,
                        PrivateObs,
                        Concluded,
                        Urgent,
                        External,
                        InvoiceGuid,
                        CommuteTimeItemId,
                        DiscountTimeItemId,
                        EntityContractId,
                        ToScheduler,
                        Deleted
                    FROM Intervention ";
        }

        private string GetDetailSelect()
        {
            // This select uses the same @p_guid name as the intervention select, which lets the
            // batched queries share one parameter.
            return @"SELECT Guid, ServiceOrderGuid, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, NetPrice, TaxId, TaxValue, SerialNumber, IMEI, OrderIndex
                        FROM ServiceOrderDetails
                        WHERE ServiceOrderGuid = @p_guid Order by OrderIndex; ";
        }

        /// <summary>
        /// Create a Intervention instance with data of a DataRow
        /// </summary>
        public Intervention GetIntervention(DataRow dr, bool loadDetailData, bool loadExtraData)
        {
            // In this overload, loadExtraData controls both the hours log and the extension
            // fields.
            Intervention intervention = new Intervention();
            Fill(intervention, dr, loadDetailData, loadExtraData, loadExtraData);
            return intervention;
        }

        public Intervention GetIntervention(DataRow dr, bool loadDetailData, bool loadInterventionHoursLog, bool loadExtraTablesData)
        {
            // This overload controls details, hours log and extension fields independently.
            Intervention intervention = new Intervention();
            Fill(intervention, dr, loadDetailData, loadInterventionHoursLog, loadExtraTablesData);
            return intervention;
        }

        private void Fill(Intervention intervention, DataRow dr, bool loadDetailData, bool loadInterventionHoursLog, bool loadExtraTablesData)
        {
            // Maps columns to properties. A null column leaves the property as it was, except
            // Problem, Solution, PrivateObs and Status, which become empty strings. Related
            // objects are resolved after the scalar columns because they depend on EntityKeyId,
            // UserId and EquipmentId.
            if (!dr.IsNull("Id"))
            {
                intervention.Id = Convert.ToInt32(dr["Id"].ToString());
            }

            Guid tempGuid;
            tempGuid = new Guid();
            // A null or unparseable Guid column leaves Guid.Empty, because TryParse sets its out
            // value to Guid.Empty on failure.
            if (!dr.IsNull("Guid")) { Guid.TryParse(dr["Guid"].ToString(), out tempGuid); }
            intervention.Guid = tempGuid;

            tempGuid = new Guid();
            if (!dr.IsNull("ServiceOrderGuid")) { Guid.TryParse(dr["ServiceOrderGuid"].ToString(), out tempGuid);}
            // ServiceOrderGuid ends as Guid.Empty when absent, and Save reads that value as "not
            // tied to a service order".
            intervention.ServiceOrderGuid = tempGuid;

            if (!dr.IsNull("ServiceOrderNumber"))
            {
                intervention.ServiceOrderNumber = Convert.ToInt32(dr["ServiceOrderNumber"].ToString());
            }

            if (!dr.IsNull("ServiceOrderSerie"))
            {
                intervention.ServiceOrderSerie = Convert.ToInt32(dr["ServiceOrderSerie"].ToString());
            }

            if (!dr.IsNull("Type"))
            {
                intervention.Type = dr["Type"].ToString();
            }

            if (!dr.IsNull("Description"))
            {
                intervention.Description = dr["Description"].ToString();
            }

            if (!dr.IsNull("UserId"))
            {
                intervention.UserId = Convert.ToInt32(dr["UserId"].ToString());
            }

            if (!dr.IsNull("EquipmentId"))
            {
                intervention.EquipmentId = Convert.ToInt32(dr["EquipmentId"].ToString());
            }

            if (!dr.IsNull("EntityKeyId"))
            {
                intervention.EntityKeyId = dr["EntityKeyId"].ToString();
            }

            if (!dr.IsNull("EstimatedConclusion"))
            {
                intervention.EstimatedConclusion = Convert.ToDateTime(dr["EstimatedConclusion"].ToString());
            }

            if (!dr.IsNull("OpeningTime"))
            {
                intervention.OpeningTime = Convert.ToDateTime(dr["OpeningTime"].ToString());
            }

            if (!dr.IsNull("ClosureTime"))
            {
                intervention.ClosureTime = Convert.ToDateTime(dr["ClosureTime"].ToString());
            }

            if (!dr.IsNull("DiscountTime"))
            {
                intervention.SpentHours = RalnoRa.Utils.StringUtils.StringToDecimal(dr["DiscountTime"].ToString());
            }

            if (!dr.IsNull("CommuteTime"))
            {
                intervention.Kms = RalnoRa.Utils.StringUtils.StringToDecimal(dr["CommuteTime"].ToString());
            }

            if (!dr.IsNull("Problem"))
            {
                intervention.Problem = dr["Problem"].ToString();
            }
            else
            {
                intervention.Problem = string.Empty;
            }

            if (!dr.IsNull("Solution"))
            {
                intervention.Solution = dr["Solution"].ToString();
            }
            else
            {
                intervention.Solution = string.Empty;
            }

            if (!dr.IsNull("PrivateObs"))
            {
                intervention.PrivateObs = dr["PrivateObs"].ToString();
            }
            else
            {
                intervention.PrivateObs = string.Empty;
            }

            if (!dr.IsNull("Concluded"))
            {
                // Boolean columns go through DbUtil.GetBoolean with the database type, since the
                // raw value depends on the database engine.
                intervention.Concluded = DbUtil.GetBoolean(_currentDb.DbType, dr["Concluded"]);
            }

            if (!dr.IsNull("Urgent"))
            {
                intervention.Urgent = DbUtil.GetBoolean(_currentDb.DbType, dr["Urgent"]);
            }

            if (!dr.IsNull("External"))
            {
                intervention.External = DbUtil.GetBoolean(_currentDb.DbType, dr["External"]);
            }

            if (!dr.IsNull("InvoiceGuid"))
            {
                // Unlike the Guid columns above, InvoiceGuid uses the Guid constructor, which
                // throws on malformed text instead of falling back to Guid.Empty.
                intervention.InvoiceGuid = new Guid(dr["InvoiceGuid"].ToString());
            }
           
            if (!dr.IsNull("Status"))
            {
                intervention.Status = dr["Status"].ToString();
            }
            else
            {
                intervention.Status = string.Empty;
            }

            if (!dr.IsNull("DiscountTimeItemId"))
            {
                intervention.SpentHoursItemId = dr["DiscountTimeItemId"].ToString();
            }

            if (!dr.IsNull("CommuteTimeItemId"))
            {
                intervention.KmsItemId = dr["CommuteTimeItemId"].ToString();
            }

            if (!dr.IsNull("EntityContractId"))
            {
                intervention.EntityContractId = Convert.ToInt32(dr["EntityContractId"].ToString());
            }

            if (!dr.IsNull("ToScheduler"))
            {
                intervention.ToScheduler = DbUtil.GetBoolean(_currentDb.DbType, dr["ToScheduler"]);
            }

            if (!dr.IsNull("Deleted"))
            {
                intervention.Deleted = DbUtil.GetBoolean(_currentDb.DbType, dr["Deleted"]);
            }

            if (!String.IsNullOrEmpty(intervention.EntityKeyId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(intervention.EntityKeyId))
            {
                // The customer comes from the global entity dictionary; an unknown key leaves
                // Customer unset.
                intervention.Customer = GlobalVars.GlobalDictionaryEntities[intervention.EntityKeyId];
            }

            if (intervention.UserId != 0)
            {
                // FirstOrDefault gives null when the user id is not in the employee cache.
                intervention.User = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == intervention.UserId);
            }

            if (intervention.EquipmentId != 0)
            {
                // EquipmentProvider is created with its default constructor, not with _currentDb,
                // and runs one query per intervention that has equipment.
                intervention.Equipment = new EquipmentProvider().Get(intervention.EquipmentId);
            }

            

            // The object is marked as not new, so Save will not assign a new Id to it unless its
            // IsNew flag is set again.
            intervention.IsNew = false;

            if (loadDetailData)
            {
                ServiceOrderProvider provSO = new ServiceOrderProvider(_currentDb);
                // Details are loaded through ServiceOrderProvider by the intervention's Guid.
                intervention.Details = provSO.GetDocumentDetails(intervention.Guid);
            }

            if (loadInterventionHoursLog)
            {
                // GetHoursLog returns null on a failed query, so HoursLog can be null after
                // loading.
                intervention.HoursLog = GetHoursLog(intervention.Guid);
            }

            if (loadExtraTablesData)
            {
                ExtendableObjectDataProvider<Intervention> extendableObjectDataProvider = new ExtendableObjectDataProvider<Entities.Intervention>(_currentDb);
                // Passed by ref because ExtendableObjectDataProvider.Fill takes the object by
                // reference.
                extendableObjectDataProvider.Fill(ref intervention);
            }
        }

        /// <summary>
        /// Gets an ObservableCollection with all Interventions from a Service Order
        /// </summary>	
        public ObservableCollection<Intervention> GetAllFromServiceOrder(Guid serviceOrderGuid)
        {
            // Defaults to the full load: details, hours log and extension fields.
            return GetAllFromServiceOrder(serviceOrderGuid, true);
        }

        /// <summary>
        /// Gets an ObservableCollection with all Interventions from a Service Order
        /// </summary>	
        public ObservableCollection<Intervention> GetAllFromServiceOrder(Guid serviceOrderGuid, bool loadDetailData)
        {
            // A single flag controls details, hours log and extension fields together. Rows are
            // matched by ServiceOrderGuid, soft-deleted ones included. Errors are logged and
            // rethrown.
            try
            {
                ObservableCollection<Intervention> interventions = new ObservableCollection<Intervention>();

                string sqlQuery = GetSelect();
                sqlQuery += " WHERE ServiceOrderGuid = @p_soGuid";

                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_soGuid", serviceOrderGuid);
                DataTable dt = _currentDb.GetDataTable(sqlQuery, parameters);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        Intervention intervention = GetIntervention(dr, loadDetailData, loadDetailData);
                        interventions.Add(intervention);
                    }
                }

                return interventions;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }



        /// <summary>
        /// Gets an ObservableCollection with all Interventions from an Entity Contract
        /// </summary>	
        public ObservableCollection<Intervention> GetAllFromEntityContract(int EntityContractId)
        {
            // Loads light objects with no details, hours log or extension fields, matched by
            // EntityContractId. Errors are logged and rethrown.
            try
            {
                ObservableCollection<Intervention> interventions = new ObservableCollection<Intervention>();

                string sqlQuery = GetSelect();
                sqlQuery += " WHERE EntityContractId = @p_entityContractId";

                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_entityContractId", EntityContractId);
                DataTable dt = _currentDb.GetDataTable(sqlQuery, parameters);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        Intervention intervention = GetIntervention(dr, false, false);

                        interventions.Add(intervention);
                    }
                }

                return interventions;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public int GetNextFreeId()
        {
            try
            {
                // IFNULL turns an empty table's null MAX into 1. For example, ids 1, 2 and 5 give
                // 6. The value is read, not reserved.
                string sqlQuery = " SELECT \r\n                            IFNULL( MAX(Id) + 1,1) AS Counter \r\n                       FROM \r\n                            Intervention\r\n                       ;";

                int value = 0;
                // A value that cannot be parsed leaves 0; a failed query is logged and also gives
                // 0.
                int.TryParse(_currentDb.GetDataRow(sqlQuery)[0].ToString(), out value);
                return value;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }

        }

        #region Hours Log Handling

        /// <summary>
        /// Get InterventionHoursLog by InterventionGuid
        /// </summary>
        public ObservableCollection<InterventionHoursLog> GetHoursLog(Guid InterventionGuid)
        {
            // Returns the intervention's time entries ordered by OpeningTime. A failed query is
            // logged and returns null rather than an empty collection.
            ObservableCollection<InterventionHoursLog> hours = new ObservableCollection<InterventionHoursLog>();
            DbParameter[] parameters = new DbParameter[1];

            try
            {

                string sqlQuery = "Select \r\n                                Id, InterventionGuid,\r\n                                OpeningTime, ClosureTime\r\n                               from InterventionHoursLog\r\n                               where InterventionGuid = @p_interventionGuid \r\n                               Order by OpeningTime;";

                parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", InterventionGuid);

                DataTable dt = _currentDb.GetDataTable(sqlQuery, parameters);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        InterventionHoursLog hourslog = GetInterventionHoursLog(dr);
                        hours.Add(hourslog);
                    }
                }

                return hours;
            }
            catch (Exception ex)
            {
                //Log Exception
                Log.Write(ex);
                return null;
            }
        }


        /// <summary>
        /// Create a InterventionHoursLog instance with data of a DataRow
        /// </summary>
        private InterventionHoursLog GetInterventionHoursLog(DataRow dr)
        {
            InterventionHoursLog interventionhourslog = new InterventionHoursLog();

            // Uses the same null-tolerant mapping as Fill: null columns keep defaults, and a bad
            // Guid becomes Guid.Empty.
            if (!dr.IsNull("Id"))
            {
                interventionhourslog.Id = Convert.ToInt32(dr["Id"].ToString());
            }

            Guid tempGuid;
            tempGuid = new Guid();
            if (!dr.IsNull("InterventionGuid")) { Guid.TryParse(dr["InterventionGuid"].ToString(), out tempGuid); }
            interventionhourslog.InterventionGuid = tempGuid;

            if (!dr.IsNull("OpeningTime"))
            {
                interventionhourslog.OpeningTime = Convert.ToDateTime(dr["OpeningTime"].ToString());
            }

            if (!dr.IsNull("ClosureTime"))
            {
                interventionhourslog.ClosureTime = Convert.ToDateTime(dr["ClosureTime"].ToString());
            }

            return interventionhourslog;
        }


        private void SaveHoursLog(Intervention intervention)
        {
            // Rewrites the hours log: all rows for the intervention Guid are deleted, then every
            // entry in HoursLog is inserted. Unlike detail lines, no entries are skipped. Ids are
            // not supplied on insert.
            string deleteQuery = "Delete from InterventionHoursLog where InterventionGuid = @p_interventionGuid;";
            string insertQuery = @"
				INSERT INTO InterventionHoursLog
				(
					InterventionGuid, OpeningTime, ClosureTime
                )
				VALUES
				(
					@p_interventionGuid,
                    @p_openingTime, @p_closureTime
                )
				ON DUPLICATE KEY
				UPDATE 
					InterventionGuid     = @p_interventionGuid,
                    OpeningTime         = @p_openingTime, 
                    ClosureTime         = @p_closureTime;";

            InterventionHoursLog hourslog = null;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", intervention.Guid);
            _currentDb.ExecuteCommand(deleteQuery, parameters);

            for (int i = 0; i < intervention.HoursLog.Count; i++)
            {
                hourslog = intervention.HoursLog[i];

                parameters = new DbParameter[3];
                // Each row takes the entry's own InterventionGuid, not the owning intervention's
                // Guid, so entries must already carry the right Guid.
                parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", hourslog.InterventionGuid);
                parameters[1] = _currentDb.CreateParameter("@p_closureTime", hourslog.ClosureTime);
                parameters[2] = _currentDb.CreateParameter("@p_openingTime", hourslog.OpeningTime);

                _currentDb.ExecuteCommand(insertQuery, parameters);
            }
        }

        public TimeSpan InterventionHoursTotal(Guid InterventionGuid)
        {
            // Starts at TimeSpan.Zero and is returned unchanged when the query fails or finds
            // nothing. For example, closed entries of 1h30 and 45min sum to 8100 seconds, which
            // SEC_TO_TIME gives as "02:15:00" and TimeSpan.Parse reads as 2h15m.
            TimeSpan result = new TimeSpan();
            DbParameter[] parameters = new DbParameter[1];
            try
            {
                // The entries' durations are summed in seconds, which SEC_TO_TIME turns into a time.
                // Entries without a ClosureTime are ignored, and no entries give a null, which
                // yields TimeSpan.Zero.
                string queryInterventions = @"
                    Select SEC_TO_TIME(secondsdiffs.seconds) as TimeDiff
                    from(
                      SELECT  SUM( TIME_TO_SEC(TIMEDIFF(ClosureTime,OpeningTime)) ) as seconds 
                      from interventionhourslog
                      where ClosureTime IS NOT NULL and interventionGuid = @p_interventionGuid
                    ) as secondsdiffs ;";
                parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", InterventionGuid);
                DataRow dr = _currentDb.GetDataRow(queryInterventions, parameters);
                if (dr != null && !dr.IsNull("TimeDiff"))
                {
                    result = TimeSpan.Parse(dr["TimeDiff"].ToString());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers see a zero total instead of an
                // exception.
                Log.Write(ex);

            }
            return result;
        }

        #endregion








        /// <summary>
        /// Gets if the intervention if invoiced
        /// </summary>	
        public bool InterventionHasInvoice(Guid InterventionGuid)
        {
            // Returns true when any document reference that starts at this intervention points to
            // a non-deleted header with InvoiceType 'FT'. The conditions on the header make the
            // left join behave like an inner join. Errors are logged and give false.
            DbParameter[] parameters = new DbParameter[1];

            bool result = false;

            string sqlQuery = @"Select 
                            DestinationDocumentGuid 
                           from documentsreferences 
                            left join(
                                select * from documentsHeaders
                            ) as headers 
                                on headers.Guid = documentsreferences.DestinationDocumentGuid
                           where 
                                OriginDocumentGuid = @p_interventionGuid and 
                                headers.InvoiceType = 'FT' and !headers.Deleted";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", InterventionGuid);
                if (_currentDb.GetDataTable(sqlQuery, parameters).Rows.Count > 0)
                {
                    result = true;
                }


                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        public Decimal GetInterventionContractHours(int InterventionId, bool getInvoiceHours = false)
        {
            // Looks up the intervention by numeric Id. With getInvoiceHours set it returns the
            // invoiced quantity, otherwise contract hours: DiscountTime minus the invoiced
            // quantity. Contract hours come from DiscountTime only when the intervention is
            // concluded. For example, DiscountTime 5, concluded, with a reference quantity of 2
            // gives 3; the same intervention not concluded gives 0 minus 2, which is -2.
            DbParameter[] parameters = new DbParameter[1];
            DataRow dr;

            string sqlQuery = @"Select
	                           i.Id as InterventionId,
                               i.DiscountTime as TotalHours,
                               ifnull(noinvoice.DiscountHours,0) - ifnull(refs.InvoiceHours,0) as EntityContractHours,
                               ifnull(refs.InvoiceHours,0) as InvoiceHours,
                               i.OpeningTime,
                               i.ClosureTime
                           from intervention as i
                           left join (
	                           Select
		                           DestinationBodyGuid,
		                           Quantity as InvoiceHours,
                                   OriginBodyGuid
	                           from documentsreferences
                           ) as refs on OriginBodyGuid = i.Guid
                           left join(
	                           Select
		                           Id as InterventionId,
                                   DiscountTime as DiscountHours
	                           from Intervention
                           ) as noinvoice on 
	                           InterventionId = i.Id 
                               AND i.Concluded
                           where i.Id = @p_interventionId";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_interventionId", InterventionId);
                dr = _currentDb.GetDataRow(sqlQuery, parameters);

                if (getInvoiceHours)
                { 
                    // A missing row or null column falls through to zero, as does a failed query
                    // after logging.
                    if (dr != null && !dr.IsNull("InvoiceHours"))
                    {
                        return Utils.StringUtils.StringToDecimal(dr["InvoiceHours"].ToString());
                    }
                }
                else
                {
                    if (dr != null && !dr.IsNull("EntityContractHours"))
                    {
                        return Utils.StringUtils.StringToDecimal(dr["EntityContractHours"].ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return decimal.Zero;
        }

        public IEnumerable<int> InterventionMainIndexList()
        {
            // Lists the Ids of rows whose ServiceOrderGuid equals the literal in the WHERE clause,
            // in ascending order and with soft-deleted rows included. A failed query is logged and
            // returns null.
            ObservableCollection<int> result = new ObservableCollection<int>();
            try
            {
                string query =
                            @"SELECT
	                                Id
                               FROM 
	                                Intervention
                               WHERE
	                                ServiceOrderGuid = '00000000-0000-0000-0000-000000000000'
                               ORDER BY Id ;";

                DataTable dt = _currentDb.GetDataTable(query);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        // Rows with a null Id are skipped instead of adding a default value.
                        if (dr != null && !dr.IsNull("Id"))
                        {
                            result.Add(Convert.ToInt32(dr["Id"].ToString()));
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public List<SalesDocument> GetInterventionIssuedDocuments(Guid guid)
        {
            // Lists the sales documents referenced from this intervention, newest first. GROUP BY
            // on the header Guid collapses several references to the same document into one entry.
            // There is no catch, so query or conversion errors reach the caller.
            SalesDocument doc;
            List<SalesDocument> list = new List<SalesDocument>();

            string query = @"SELECT 
                            dh.Guid,
                            dh.DocumentTypeId,
                            dh.SerieId,
                            dh.Number,
                            dh.CreationDate,
                            dh.Total
                        FROM
                            documentsHeaders AS dh
                                INNER JOIN
                            documentsreferences AS dr ON dh.Guid = dr.DestinationDocumentGuid
                        WHERE
                            dr.OriginDocumentGuid = @p_interventionGuid
                        GROUP BY 
		                        dh.Guid
                        ORDER BY
                            dh.CreationDate DESC;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", guid);

            DataTable dataTable = _currentDb.GetDataTable(query, parameters);
            if (dataTable != null)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];
                    doc = new SalesDocument();
                    // Every selected column is converted directly, so a null in any of them
                    // throws.
                    doc.Guid = new Guid(dr["Guid"].ToString());
                    doc.Type = Convert.ToInt32(dr["DocumentTypeId"]);
                    doc.Series = Convert.ToInt32(dr["SerieId"]);
                    doc.Number = Convert.ToInt32(dr["Number"]);
                    doc.CreateDate = Convert.ToDateTime(dr["CreationDate"]);
                    doc.TotalAmount = Utils.StringUtils.StringToDecimal(dr["Total"]);
                    // TypeEntity comes from the cached document types and is null when the type id
                    // is not cached.
                    doc.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == doc.Type);
                    list.Add(doc);
                }
            }

            return list;
        }
    }
}
