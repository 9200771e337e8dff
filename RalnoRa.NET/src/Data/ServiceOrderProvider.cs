/*
 * Loads, saves and soft-deletes service orders in the database through one DbUniversal instance,
 * which is also handed to every helper provider created here. Reads build an order from a joined
 * header row via GetFromDataRow. They then attach detail lines and document references from the
 * same batch, and interventions, returns and accessories from follow-up queries. Save opens a
 * transaction, runs Insert or Update, then replaces interventions, their calendar appointments and
 * returns, and commits only at the end. Other methods answer narrower questions: the next free
 * number, a Guid by series and number, linked sales documents, and whether an invoice references
 * the order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data.Providers;
using Newtonsoft.Json;
using System.Data.Common;
using System.Linq;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads and writes service orders together with their detail lines, accessories,
    /// interventions, returns, calendar appointments and state history. Every query goes through a
    /// DbUniversal instance: the one passed to the constructor, or the current database by default.
    /// </summary>
    public class ServiceOrderProvider : IEntityProvider<ServiceOrder>, IEntityProvider<ServiceOrder, string>
    {
        /// <summary>
        /// The only state the provider holds. Every query here runs on it, and each
        /// InterventionProvider, RMAProvider, AppointmentProvider and extension-data provider built
        /// in this class receives it. Their commands therefore go through the same instance on
        /// which Save and Delete call StartTransaction and CommitTransaction.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Reads Db.CurrentDatabase once, when the provider is built. The field is never
        /// reassigned, so an existing instance does not see a later change to the current database.
        /// </summary>
        public ServiceOrderProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Lets the caller choose the instance. The methods here use this same constructor when
        /// they build helper providers with _currentDb, which keeps all of them on one database
        /// object.
        /// </summary>
        public ServiceOrderProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Counts every row, soft-deleted orders included, since the query has no Deleted filter.
        /// Convert.ToInt32 accepts the integer type the driver returns for COUNT(*) and turns a
        /// null reference into 0.
        /// </summary>
        public int GetServiceOrderCount()
        {
            string sql = "SELECT COUNT(*) FROM ServiceOrder;";
            return Convert.ToInt32(_currentDb.ExecuteScalarCommand(sql));
        }

        /// <summary>
        /// Documents linked to the order through their extra data, newest first. The type entity
        /// stays null when the type id is not in the global list.
        /// </summary>
        public List<SalesDocument> GetServiceOrderIssuedDocuments(Guid serviceOrderGuid)
        {
            // Starts empty and is returned as is when the query yields no table or no rows, so
            // callers get an empty list rather than null.
            List<SalesDocument> docs = new List<SalesDocument>();
            SalesDocument doc;

            // The inner join keeps only documents that have an extra-data row, and the filter is
            // on that row's ServiceOrderGuid. A document without extra data is therefore never
            // listed here. Status is also read from the extra-data row, not from the header.
            string query = @"SELECT 
                            dh.Guid,
                            dh.DocumentTypeId,
                            dh.SerieId,
                            dh.Number,
                            dh.CreationDate,
                            dh.Total,
                            dhed.Status
                        FROM
                            documentsHeaders AS dh
                                INNER JOIN
                            documentsheadersextradata AS dhed ON dh.Guid = dhed.Guid
                        WHERE
                            dhed.ServiceOrderGuid = @p_serviceOrderGuid
                        ORDER BY
                            dh.CreationDate DESC;";

            // The order Guid is passed as a Guid value, while Get(string) passes its key as the
            // caller's string.
            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_serviceOrderGuid", serviceOrderGuid)
            };

            DataTable dataTable = _currentDb.GetDataTable(query, parameters);
            // A null table yields the empty list instead of an exception, unlike GetAll, which
            // throws in that case.
            if (dataTable != null)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];

                    doc = new SalesDocument();
                    // None of these columns is checked for null. A null Guid becomes an empty
                    // string, which the Guid constructor rejects with a FormatException, and a
                    // null number or date makes Convert throw. Nothing in this method catches, so
                    // such errors reach the caller without being logged.
                    doc.Guid = new Guid(dataRow["Guid"].ToString());
                    doc.Type = Convert.ToInt32(dataRow["DocumentTypeId"]);
                    doc.Series = Convert.ToInt32(dataRow["SerieId"]);
                    doc.Number = Convert.ToInt32(dataRow["Number"]);
                    doc.CreateDate = Convert.ToDateTime(dataRow["CreationDate"]);
                    // Total is converted with StringToDecimal instead of Convert.
                    doc.TotalAmount = StringUtils.StringToDecimal(dataRow["Total"]);
                    doc.ExtraInfo.Status = dataRow["Status"].ToString();
                    doc.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == doc.Type);

                    docs.Add(doc);
                }
            }

            return docs;
        }

        public DocumentIdentifier GetDocIdentifier(Guid guid)
        {
            DocumentIdentifier documentIdentifier = null;

            string query = "Select Number, Serie, CreationDate  FROM ServiceOrder WHERE Guid = @p_guid;";

            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_guid", guid)
            };

            try
            {
                // A null row means no order has this Guid. The method then returns null without
                // logging, and only exceptions are written to the log.
                DataRow dataRow = _currentDb.GetDataRow(query, parameters);

                if (dataRow != null)
                {
                    int Serie = 0;
                    int Number = 0;

                    // Null number or series columns become 0 in the identifier.
                    if (!dataRow.IsNull("Number"))
                        Number = Convert.ToInt32(dataRow["Number"].ToString());

                    if (!dataRow.IsNull("Serie"))
                        Serie = Convert.ToInt32(dataRow["Serie"].ToString());

                    // The identifier takes the fixed first argument -2 followed by series and
                    // number. A row with Serie 3 and Number 15 gives (-2, 3, 15), and a row whose
                    // Number is null gives (-2, 3, 0).
                    documentIdentifier = new DocumentIdentifier(-2, Serie, Number);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // throw; rethrows the same exception with its original stack trace once the log
                // entry is written. The other methods here use the same log-then-rethrow pattern.
                throw;
            }
            return documentIdentifier;
        }

        /// <summary>
        /// Loads an order by its Guid string, together with lines, references, interventions,
        /// returns and accessories. Returns null when no row matches, and logs and rethrows on
        /// errors.
        /// </summary>
        public ServiceOrder Get(string KeyId)
        {
            // This placeholder is replaced by the GetFromDataRow result and is never returned
            // itself, because every path without a header row returns null.
            ServiceOrder serviceOrder = new ServiceOrder();

            try
            {
                // One batch returns three result tables in this order: the header row with its
                // lookup joins, the detail lines sorted by OrderIndex, and the references where
                // this order is the origin document. The LEFT JOINs keep the order when a type,
                // brand, model, state, priority, assistance type or equipment row is missing.
                // Those joined columns then come back null, and GetFromDataRow skips or defaults
                // the matching properties.
                string query = @"	SELECT so.Guid AS Guid,
							Number, Serie, Designation, Status, soStatus.KeyId as StatusKeyId, soStatus.Description AS StatusDescription, CreationDate, UserId, EquipmentId, 
							EquipmentDescription, EquipmentType, eqType.KeyId as TypeKeyId, eqType.Description AS TypeDescription, eqType.DefaultAccessories AS TypeDefaultAccessories, eqType.DefaultTasks AS TypeDefaultTasks,
							EquipmentModel, so.EquipmentModel as ModelKeyId, eqModel.Description AS ModelDescription, EquipmentBrand, so.EquipmentBrand as BrandKeyId, eqBrand.Description AS BrandDescription, 
							EquipmentSerialNumber, ResponsibleUserId, so.EntityKeyId, EntityDescription, EntityAddress, EntityPostalCode, EntityCity, EquipmentPassword,
							eq.PictureId AS EquipmentPictureId, eq.ThumbId AS EquipmentThumbId, eq.Obs AS EquipmentObservations, eq.InvoiceNumber AS EquipmentInvoiceNumber,
							eq.AcquisitionDate AS EquipmentAcquisitionDate, eq.WarrantyEnd AS EquipmentWarrantyEnd,
							EntityState, EntityCountry, EntityVat, EntityPhoneNumber, EntityEmail, Priority, soPriority.KeyId as PriorityKeyId, soPriority.Description AS PriorityDescription,
							DeliveryForecast, BreakdownDescription, TechnicalReport, AdditionalObservations, Deleted, DeletedDate, FormatEquipment,
							BackupEquipment, EquipmentIMEI, BreakdownResponsible, soAssType.KeyId as AssistanceTypeKeyId, soAssType.Description as AssistanceTypeDescription, SO.Closed, EntityContractId
						FROM ServiceOrder as so
						LEFT JOIN EquipmentTypes as eqType
                            ON eqType.KeyId = so.EquipmentType
						LEFT JOIN EquipmentBrands as eqBrand
                            ON eqBrand.KeyId = so.EquipmentBrand
						LEFT JOIN EquipmentModels as eqModel
                            ON eqModel.KeyId = so.EquipmentModel
						LEFT JOIN ServiceOrderStates as soStatus
                            ON soStatus.KeyId = so.Status
						LEFT JOIN ServiceOrderPriorities as soPriority
                            ON soPriority.KeyId = so.Priority
                        LEFT JOIN AssistanceTypes as soAssType
                            ON soAssType.KeyId = so.AssistanceTypeKeyId
						LEFT JOIN Equipments as eq
							ON eq.Id = so.EquipmentId
						WHERE 
							so.Guid = @p_guid;
					   
						SELECT
							Guid, ServiceOrderGuid, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, NetPrice, TaxId, TaxValue, SerialNumber, IMEI, OrderIndex
						FROM ServiceOrderDetails
						WHERE ServiceOrderGuid = @p_guid Order By OrderIndex;

                        SELECT * FROM DocumentsReferences WHERE OriginDocumentGuid = @p_guid;
                        ";

                // The key is sent as the caller's string and compared against the Guid column in
                // all three SELECTs, which share this one parameter.
                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_guid", KeyId)
                };

                DataSet ds = _currentDb.GetDataSet(query, parameters);
                // At least one header row is required. Tables[1] and Tables[2] below are indexed
                // without checking Tables.Count, so the batch must return all three result sets.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dataRow = ds.Tables[0].Rows[0];
                    if (dataRow == null)
                        return null;

                    // Maps the base columns and also fills extension fields, so that lookup runs
                    // before any child collection is loaded.
                    serviceOrder = GetFromDataRow(dataRow);

                    // Tables 1 and 2 hold the lines and document references returned by the second
                    // and third SELECT of the batch.
                    if (ds.Tables[1] != null)
                        serviceOrder.Details = GetDetails(ds.Tables[1]);

                    if (ds.Tables[2] != null)
                        serviceOrder.References = GetReferences(ds.Tables[2]);

                    // Interventions and returns are read with separate queries on the same
                    // database object. They are keyed by the Guid parsed from the header row, not
                    // by the caller's string.
                    InterventionProvider iprov = new InterventionProvider(_currentDb);
                    serviceOrder.Interventions = iprov.GetAllFromServiceOrder(serviceOrder.Guid);

                    RMAProvider rmaprov = new RMAProvider(_currentDb);
                    serviceOrder.RmaList = rmaprov.GetAllFromServiceOrder(serviceOrder.Guid);

                    // Accessories come from their own table by the order's Guid, and an order
                    // without rows gets an empty collection.
                    serviceOrder.Accessories = GetAcessoriesList(serviceOrder);

                    DocumentReferenceProvider docProv = new DocumentReferenceProvider(_currentDb);

                    return serviceOrder;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Same load as Get(string), keyed by series and number instead of Guid.
        /// </summary>
        public ServiceOrder Get(int serie, int number)
        {
            // As in Get(string), this object is replaced on success and is never returned
            // otherwise.
            ServiceOrder serviceOrder = new ServiceOrder();

            try
            {
                // The first SELECT stores each matched Guid into the session variable @p_guid. The
                // detail and reference SELECTs in the same batch filter by that variable, which is
                // why no @p_guid parameter is passed here.
                string query = @"	SELECT @p_guid := Guid AS Guid,
							Number, Serie, Designation, Status, soStatus.KeyId as StatusKeyId, soStatus.Description AS StatusDescription, CreationDate, UserId, EquipmentId, 
							EquipmentDescription, EquipmentType, eqType.KeyId as TypeKeyId, eqType.Description AS TypeDescription, eqType.DefaultAccessories AS TypeDefaultAccessories, eqType.DefaultTasks AS TypeDefaultTasks,
							EquipmentModel, so.EquipmentModel as ModelKeyId, eqModel.Description AS ModelDescription, EquipmentBrand, so.EquipmentBrand as BrandKeyId, eqBrand.Description AS BrandDescription, 
							EquipmentSerialNumber, ResponsibleUserId, so.EntityKeyId, EntityDescription, EntityAddress, EntityPostalCode, EntityCity, EquipmentPassword,
							eq.PictureId AS EquipmentPictureId, eq.ThumbId AS EquipmentThumbId, eq.Obs AS EquipmentObservations, eq.InvoiceNumber AS EquipmentInvoiceNumber,
							eq.AcquisitionDate AS EquipmentAcquisitionDate, eq.WarrantyEnd AS EquipmentWarrantyEnd,
							EntityState, EntityCountry, EntityVat, EntityPhoneNumber, EntityEmail, Priority, soPriority.KeyId as PriorityKeyId, soPriority.Description AS PriorityDescription,
							DeliveryForecast, BreakdownDescription, TechnicalReport, AdditionalObservations, Deleted, DeletedDate, FormatEquipment,
							BackupEquipment, EquipmentIMEI, BreakdownResponsible, soAssType.KeyId as AssistanceTypeKeyId, soAssType.Description as AssistanceTypeDescription, SO.Closed, EntityContractId
						FROM ServiceOrder as so
						LEFT JOIN EquipmentTypes as eqType
                            ON eqType.KeyId = so.EquipmentType
						LEFT JOIN EquipmentBrands as eqBrand
                            ON eqBrand.KeyId = so.EquipmentBrand
						LEFT JOIN EquipmentModels as eqModel
                            ON eqModel.KeyId = so.EquipmentModel
						LEFT JOIN ServiceOrderStates as soStatus
                            ON soStatus.KeyId = so.Status
						LEFT JOIN ServiceOrderPriorities as soPriority
                            ON soPriority.KeyId = so.Priority
                        LEFT JOIN AssistanceTypes as soAssType
                            ON soAssType.KeyId = so.AssistanceTypeKeyId
						LEFT JOIN Equipments as eq
                            ON eq.Id = so.EquipmentId
						WHERE 
							Serie = @p_serie and Number = @p_number;
					   
						SELECT
							Guid, ServiceOrderGuid, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, NetPrice, TaxId, TaxValue, SerialNumber, IMEI, OrderIndex
						FROM ServiceOrderDetails
						WHERE ServiceOrderGuid = @p_guid Order by OrderIndex;
                        
                        SELECT * FROM DocumentsReferences WHERE OriginDocumentGuid = @p_guid;";

                // Series and number are the only bound values, and the later SELECTs read the
                // session variable set by the first one. When several orders share a series and
                // number, only the first header row is mapped, while the line and reference
                // SELECTs use the value the variable holds once the first SELECT finishes.
                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_serie", serie),
                    _currentDb.CreateParameter("@p_number", number)
                };

                DataSet ds = _currentDb.GetDataSet(query, parameters);
                // Only the header table's row count is tested. No match returns null, as in
                // Get(string).
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dataRow = ds.Tables[0].Rows[0];
                    if (dataRow == null)
                        return null;

                    serviceOrder = GetFromDataRow(dataRow);

                    if (ds.Tables[1] != null)
                        serviceOrder.Details = GetDetails(ds.Tables[1]);

                    if (ds.Tables[2] != null)
                        serviceOrder.References = GetReferences(ds.Tables[2]);

                    // Children loaded through other providers use serviceOrder.Guid from the
                    // mapped row, which is independent of the session variable used for the lines
                    // and references.
                    InterventionProvider iprov = new InterventionProvider(_currentDb);
                    serviceOrder.Interventions = iprov.GetAllFromServiceOrder(serviceOrder.Guid);

                    RMAProvider rmaprov = new RMAProvider(_currentDb);
                    serviceOrder.RmaList = rmaprov.GetAllFromServiceOrder(serviceOrder.Guid);

                    serviceOrder.Accessories = GetAcessoriesList(serviceOrder);

                    return serviceOrder;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public Guid GetGuid(int serie, int number)
        {
            try
            {
                // Plain lookup without joins and without a Deleted filter, so a soft-deleted order
                // still yields its Guid.
                string query = @"	SELECT Guid AS Guid
						FROM ServiceOrder
						WHERE Serie = @p_serie and Number = @p_number;";

                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_serie", serie),
                    _currentDb.CreateParameter("@p_number", number)
                };

                DataTable dt = _currentDb.GetDataTable(query, parameters);
                // A Guid is returned only when exactly one order matches the series and number. No
                // match, or several, gives Guid.Empty.
                if (dt != null && dt.Rows.Count == 1 && dt.Rows[0] != null && !dt.Rows[0].IsNull("Guid"))
                    return new Guid(dt.Rows[0]["Guid"].ToString());
                else
                    return Guid.Empty;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Lists every order, deleted ones included, with base columns and extension fields but
        /// without lines or children. The newest orders come first.
        /// </summary>
        public List<ServiceOrder> GetAll()
        {
            try
            {
                // GetSelect ends with a space, so the ORDER BY appended next stays separated from
                // the last JOIN condition.
                string query = GetSelect();

                query += @" order by creationdate desc;";

                // Every row of ServiceOrder is fetched into one table, with no paging or limit.
                DataTable dataTable = _currentDb.GetDataTable(query);
                ServiceOrder serviceorder;
                List<ServiceOrder> serviceorderlist = new List<ServiceOrder>();

                if (dataTable != null)
                {
                    // Each row goes through GetFromDataRow, which creates an extension-data
                    // provider and calls Fill for that order, so the extension work grows with the
                    // number of rows.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        serviceorder = GetFromDataRow(dataTable.Rows[i]);
                        if (serviceorder != null)
                            serviceorderlist.Add(serviceorder);
                    }

                    return serviceorderlist;
                }
                else
                {
                    // This throw is inside the try, so the catch below logs it before rethrowing.
                    // A null table therefore leaves one log entry and an exception, never an empty
                    // list.
                    throw new Exception("Error getting service order from database");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Limited to one series. Deleted orders are included.
        /// </summary>
        public List<ServiceOrder> GetAll(int serieId)
        {
            try
            {
                string query = GetSelect();
                // The series is bound as a parameter and the newest orders come first. A series
                // with no orders returns an empty list, not an error.
                query += " Where Serie = @p_serieId order by creationdate desc; ";

                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_serieId", serieId)
                };

                DataTable dataTable = _currentDb.GetDataTable(query, parameters);
                ServiceOrder serviceorder;
                List<ServiceOrder> serviceorderlist = new List<ServiceOrder>();

                if (dataTable != null)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        serviceorder = GetFromDataRow(dataTable.Rows[i]);
                        if (serviceorder != null)
                            serviceorderlist.Add(serviceorder);
                    }

                    return serviceorderlist;
                }
                else
                {
                    throw new Exception("Error getting service order from database");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Orders created by the given user id. This query sets no ordering.
        /// </summary>
        public List<ServiceOrder> GetAllForUser(int userId)
        {
            try
            {
                // Filters on the creating user (UserId), not on ResponsibleUserId.
                string query = GetSelect() + " Where UserId = @p_userId";

                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_userId", userId)
                };

                DataTable dataTable = _currentDb.GetDataTable(query, parameters);
                ServiceOrder serviceorder;
                List<ServiceOrder> serviceorderlist = new List<ServiceOrder>();

                if (dataTable != null)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        serviceorder = GetFromDataRow(dataTable.Rows[i]);
                        if (serviceorder != null)
                            serviceorderlist.Add(serviceorder);
                    }

                    return serviceorderlist;
                }
                else
                {
                    throw new Exception("Error getting service order from database");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// The shared SELECT and JOINs with no WHERE clause, so callers append their own filter and
        /// ordering.
        /// </summary>
        private string GetSelect()
        {
            // The aliases in this list are the column names GetFromDataRow reads, such as
            // TypeKeyId, BrandDescription and EquipmentPictureId. Renaming one here without
            // changing the mapper makes its DataRow lookup throw for the missing column. The
            // trailing space lets callers append WHERE or ORDER BY directly.
            return @" SELECT so.Guid AS Guid,
							Number, Serie, Designation, Status, soStatus.KeyId as StatusKeyId, soStatus.Description AS StatusDescription, CreationDate, UserId, EquipmentId, 
							EquipmentDescription, EquipmentType, eqType.KeyId as TypeKeyId, eqType.Description AS TypeDescription, eqType.DefaultAccessories AS TypeDefaultAccessories, eqType.DefaultTasks AS TypeDefaultTasks,
							EquipmentModel, so.EquipmentModel as ModelKeyId, eqModel.Description AS ModelDescription, EquipmentBrand, so.EquipmentBrand as BrandKeyId, eqBrand.Description AS BrandDescription, 
							EquipmentSerialNumber, ResponsibleUserId, so.EntityKeyId, EntityDescription, EntityAddress, EntityPostalCode, EntityCity, EquipmentPassword,
							eq.PictureId AS EquipmentPictureId, eq.ThumbId AS EquipmentThumbId, eq.Obs AS EquipmentObservations, eq.InvoiceNumber AS EquipmentInvoiceNumber,
							eq.AcquisitionDate AS EquipmentAcquisitionDate, eq.WarrantyEnd AS EquipmentWarrantyEnd,
							EntityState, EntityCountry, EntityVat, EntityPhoneNumber, EntityEmail, Priority, soPriority.KeyId as PriorityKeyId, soPriority.Description AS PriorityDescription,
							DeliveryForecast, BreakdownDescription, TechnicalReport, AdditionalObservations, Deleted, DeletedDate, FormatEquipment,
							BackupEquipment, EquipmentIMEI, BreakdownResponsible, soAssType.KeyId as AssistanceTypeKeyId, soAssType.Description as AssistanceTypeDescription, SO.Closed, EntityContractId
						FROM ServiceOrder as so
						LEFT JOIN EquipmentTypes as eqType
                            ON eqType.KeyId = so.EquipmentType
						LEFT JOIN EquipmentBrands as eqBrand
                            ON eqBrand.KeyId = so.EquipmentBrand
						LEFT JOIN EquipmentModels as eqModel
                            ON eqModel.KeyId = so.EquipmentModel
						LEFT JOIN ServiceOrderStates as soStatus
                            ON soStatus.KeyId = so.Status
						LEFT JOIN ServiceOrderPriorities as soPriority
                            ON soPriority.KeyId = so.Priority
                        LEFT JOIN AssistanceTypes as soAssType
                            ON soAssType.KeyId = so.AssistanceTypeKeyId
						LEFT JOIN Equipments as eq
							ON eq.Id = so.EquipmentId ";
        }

        /// <summary>
        /// Saves the order and all of its children in one transaction. isNew selects between
        /// insert, which numbers the order, and update. The method returns true, or rethrows after
        /// rolling back.
        /// </summary>
        public bool Save(ServiceOrder Entity, bool isNew)
        {
            try
            {
                // The transaction opens before Insert or Update. The order row, its lines,
                // accessories, extension data, state history and everything written below then
                // commit or roll back together.
                _currentDb.StartTransaction();

                if (isNew)
                {
                    // Insert assigns the database number to Entity.Number before the interventions
                    // below copy it.
                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }

                // Both providers get _currentDb, so their reads and writes run on the instance
                // whose transaction was just opened.
                AppointmentProvider appProv = new AppointmentProvider(_currentDb);
                InterventionProvider intProv = new InterventionProvider(_currentDb);

                // Holds the appointments that exist before the save. Entries are removed as they
                // are reused, and whatever is left at the end is deleted.
                List<AppointmentBE> apps = new List<AppointmentBE>();
                // Reused for each scheduled intervention. It is reassigned before each use, so no
                // text carries over between interventions.
                string descr = string.Empty;
                // Appointments must be read before DeleteFromServiceOrder runs, because the lookup
                // goes through the interventions that the delete removes.
                foreach (Intervention intervention in intProv.GetAllFromServiceOrder(Entity.Guid))
                {
                    // A null result means that intervention had no appointment, and nothing is
                    // collected for it.
                    AppointmentBE app = appProv.GetForIntervention(intervention.Guid);
                    if (app != null)
                        apps.Add(app);
                }

                // All interventions of the order are deleted and then saved again from
                // Entity.Interventions. Their appointments were collected above first, so an
                // appointment can keep its Id when its intervention is written back.
                intProv.DeleteFromServiceOrder(Entity.Guid);
                // Entity.Interventions is the complete set after the save. Any stored intervention
                // missing from this list stays deleted by the call above.
                foreach (Intervention intervention in Entity.Interventions)
                {

                    // An existing intervention that carries no order number or series (both 0) is
                    // attached to this order and saved as an update. Every other intervention, new
                    // ones included, is saved as new after its order Guid is set.
                    if (!intervention.IsNew && intervention.ServiceOrderNumber == 0 && intervention.ServiceOrderSerie == 0)
                    {
                        // Number and series are copied from the order. On an insert the order
                        // already holds the number Insert just assigned.
                        intervention.ServiceOrderGuid = Entity.Guid;
                        intervention.ServiceOrderNumber = Entity.Number;
                        intervention.ServiceOrderSerie = Entity.SerieId;
                        intProv.Save(intervention, false);
                    }
                    else
                    {
                        // Only the Guid is set here. The intervention's own number and series
                        // fields are left as they are, and the save is always an insert.
                        intervention.ServiceOrderGuid = Entity.Guid;
                        intProv.Save(intervention, true);
                    }

                    // Interventions without ToScheduler get no appointment here. Any earlier
                    // appointment of theirs stays in apps and is deleted after the loop.
                    if (intervention.ToScheduler)
                    {
                        // A fresh object is built on each pass. For an intervention that already
                        // had an appointment only the Id is taken from the old one, so every other
                        // field is rewritten from the intervention.
                        AppointmentBE newApp = new AppointmentBE();
                        newApp.InterventionGuid = intervention.Guid;
                        // For intervention Id 42 of type Repair the subject reads "Intervenção: 42
                        // (Repair) ", with a trailing space.
                        newApp.Subject = string.Format("Intervenção: {0} ({1}) ", intervention.Id.ToString(), intervention.Type);
                        // Description and problem are separated by a blank line, so an empty
                        // problem leaves the description followed by two newlines.
                        descr = string.Format("{0}\n\n{1}", intervention.Description, intervention.Problem);
                        // The description is cut so it stays under 255 characters: 251 characters
                        // plus "..." makes 254. A 300-character text is stored as 254.
                        if (descr.Length >= 255)
                            descr = descr.Substring(0, 251) + "...";

                        newApp.Description = descr;

                        DateTime date = intervention.OpeningTime;
                        // Seconds and sub-seconds are dropped, so 10:15:42 becomes 10:15:00. The
                        // end time below gets the same treatment.
                        newApp.StartTime = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                        date = intervention.EstimatedConclusion;
                        newApp.EndTime = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);

                        // The appointment carries the intervention's entity key. Location and
                        // ReminderInfo are set to empty strings rather than left unset.
                        newApp.EntityKeyId = intervention.EntityKeyId;
                        newApp.Location = string.Empty;
                        // An entity key of "0" leaves the appointment without an entity type. Any
                        // other key links it to the Entity type by its assembly-qualified name.
                        newApp.EntityType = intervention.EntityKeyId != "0" ? typeof(Entities.Entity).FullName + ", RalnoRa.NET" : string.Empty;
                        newApp.ReminderInfo = string.Empty;

                        // Resource ids are set only when the user's scheduler resource key exists
                        // in the global list. Every resource sharing that key is added.
                        if (intervention.User?.SchedulerResource != null && GlobalVars.GlobalListSchedulerResources.Any(x => x.KeyId == intervention.User.SchedulerResource))
                        {
                            // Several scheduler resources can share one KeyId, and the Id of each
                            // is added. A user key matching two resources with Ids 4 and 9 gives
                            // ResourceIds [4, 9].
                            List<SchedulerResourceBE> resources = GlobalVars.GlobalListSchedulerResources.Where(x => x.KeyId == intervention.User.SchedulerResource).ToList();
                            // A new list is created only on this branch. Otherwise ResourceIds
                            // keeps whatever value a new AppointmentBE starts with.
                            newApp.ResourceIds = new List<int>();
                            foreach (SchedulerResourceBE resourceBE in resources)
                                newApp.ResourceIds.Add(resourceBE.Id);
                        }

                        // When an appointment already exists for this intervention, its Id is
                        // reused and it is saved as an update. It is then removed from the list so
                        // the cleanup loop below leaves it in place.
                        if (apps.Any(x => x.InterventionGuid == intervention.Guid))
                        {
                            // If Entity.Interventions holds the same Guid twice, the second pass
                            // finds no old appointment, because the first pass removed it, and
                            // inserts a new one.
                            AppointmentBE oldApp = apps.FirstOrDefault(x => x.InterventionGuid == intervention.Guid);
                            if (oldApp != null && oldApp != null)
                                newApp.Id = oldApp.Id;

                            // Saved as an update under the old Id, so the calendar entry keeps its
                            // identity while all of its fields are replaced.
                            appProv.Save(newApp, false);
                            // Removal is by reference, and the reference is the object
                            // FirstOrDefault found above.
                            apps.Remove(oldApp);
                        }
                        else
                        {
                            // No earlier appointment exists for this intervention, so a new
                            // calendar entry is inserted.
                            appProv.Save(newApp, true);
                        }

                    }
                }

                // Only appointments whose intervention is no longer scheduled, or no longer
                // present, remain in this list, and they are deleted.
                foreach (AppointmentBE appInt in apps)
                {
                    // These deletes run inside the open transaction, so a failure later in Save
                    // restores them as well.
                    appProv.Delete(appInt);
                }

                // Created with _currentDb like the other providers, so the rewrites of the returns
                // stay inside the same transaction.
                RMAProvider rmaProv = new RMAProvider(_currentDb);
                // Returns are replaced wholesale. All returns of the order are removed, and each
                // one in the list is deleted again and then inserted as new with the order's Guid
                // and designation.
                rmaProv.DeleteFromServiceOrder(Entity.Guid);
                // RmaList must not be null. Each entry receives the order's current Guid and
                // designation before it is written.
                foreach (RMA rma in Entity.RmaList)
                {
                    rmaProv.Delete(rma);
                    rma.ServiceOrderGuid = Entity.Guid;
                    rma.ServiceOrderDesignation = Entity.Designation;
                    // Every return is inserted as new, whatever state it had when it was loaded.
                    rmaProv.Save(rma, true);
                }

                // When the new status asks for it, the order's quotes are marked closed inside the
                // same transaction as the save.
                if (Entity.Status.ClosePendingQuotes)
                    ClosePendingQuotes(Entity.Guid);

                // The commit happens only after the order, interventions, appointments, returns
                // and quotes have all been written. Any exception rolls all of them back together.
                _currentDb.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                // The rollback comes before logging and rethrowing, so the database is restored
                // even if writing the log fails.
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw;
            }
        }

        private void ClosePendingQuotes(Guid serviceOrderGuid)
        {
            // Only documents of type 'ORC' linked to this order through the extra-data table are
            // closed. Other document types are left unchanged.
            string query = @"UPDATE documentsHeaders AS dh
                                INNER JOIN
                            documentsheadersextradata AS dhed ON dh.Guid = dhed.Guid 
                        SET 
                            dh.Closed = @p_closed
                        WHERE
                            dhed.ServiceOrderGuid = @p_serviceOrderGuid and dh.InvoiceType='ORC';";

            // Closed is bound as the boolean true. The order Guid is bound as a Guid, the same way
            // GetServiceOrderIssuedDocuments filters that extra-data column.
            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_serviceOrderGuid", serviceOrderGuid),
                _currentDb.CreateParameter("@p_closed", true)
            };

            // The affected-row count is ignored, so an order without quotes is not an error.
            _currentDb.ExecuteCommand(query, parameters);
        }

        private void Insert(ServiceOrder entity)
        {
            // The number is taken inside the same batch as the insert, as MAX(Number)+1 within the
            // series. An empty series starts at 1, so series 3 holding numbers 1..7 gets 8. The
            // @p_number parameter is supplied but this statement never reads it.
            string query = @"SET @counter = (Select ifnull( Max(Number) + 1,1) as Counter From serviceorder Where Serie = @p_serie);
                Insert into serviceorder
                (
                    Guid, Number, Serie, Designation, Status, CreationDate, UserId, EquipmentId, EquipmentDescription, EquipmentType,
                    EquipmentModel, EquipmentBrand, EquipmentSerialNumber, ResponsibleUserId, EntityKeyId, EntityDescription, EntityAddress,
                    EntityPostalCode, EntityCity, EntityState, EntityCountry, EntityVat, EntityPhoneNumber, EntityEmail, Priority, DeliveryForecast,
                    BreakdownDescription, TechnicalReport, AdditionalObservations, Deleted, DeletedDate, FormatEquipment, BackupEquipment, EquipmentIMEI, 
					AssistanceTypeKeyId, BreakdownResponsible, Closed, EquipmentPassword, EntityContractId
                )
                values
                (
                    @p_guid, @counter, @p_serie, @p_designation, @p_status, @p_creationDate, @p_userId, @p_equipmentId, @p_equipmentDescription, 
                    @p_equipmentType, @p_equipmentModel, @p_equipmentBrand, @p_equipmentSerialNumber, @p_responsibleUserId, @p_entityKeyId, 
                    @p_entityDescription, @p_entityAddress, @p_entityPostalCode, @p_entityCity, @p_entityState, @p_entityCountry, @p_entityVat, 
                    @p_entityPhoneNumber, @p_entityEmail, @p_priority, @p_deliveryForecast, @p_breakdownDescription, @p_technicalReport, 
                    @p_additionalObservations, @p_deleted, @p_deletedDate, @p_formatEquipment, @p_backupEquipment, @p_equipmentIMEI,
					@p_assistanceTypeKeyId, @p_breakdownResponsible, @p_closed, @p_equipmentPassword, @p_entityContractId
                );
                Select number from serviceorder where Guid = @p_guid;";

            try
            {
                // Status, User, Equipment, Entity and Priority are dereferenced without checks and
                // must be set. A null one throws, and the catch logs it and rethrows to Save for
                // rollback. A null type, model or brand is written as null, a missing responsible
                // user as 0 and a missing assistance type as an empty string.
                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_guid", entity.Guid),
                    _currentDb.CreateParameter("@p_number", entity.Number),
                    _currentDb.CreateParameter("@p_serie", entity.SerieId),
                    _currentDb.CreateParameter("@p_designation", entity.Designation),
                    _currentDb.CreateParameter("@p_status", entity.Status.KeyId),
                    _currentDb.CreateParameter("@p_creationDate", entity.CreationDate),
                    _currentDb.CreateParameter("@p_userId", entity.User.Id),
                    _currentDb.CreateParameter("@p_equipmentId", entity.Equipment.Id),
                    _currentDb.CreateParameter("@p_equipmentDescription", entity.Equipment.Description),
                    _currentDb.CreateParameter("@p_equipmentType", (entity.Equipment.Type == null ? null : entity.Equipment.Type.KeyId)),
                    _currentDb.CreateParameter("@p_equipmentModel", (entity.Equipment.Model == null ? null : entity.Equipment.Model.KeyId)),
                    _currentDb.CreateParameter("@p_equipmentBrand", (entity.Equipment.Brand == null ? null : entity.Equipment.Brand.KeyId)),
                    _currentDb.CreateParameter("@p_equipmentSerialNumber", entity.Equipment.SerialNumber),
                    _currentDb.CreateParameter("@p_responsibleUserId", (entity.UserResponsible == null ? 0 : entity.UserResponsible.Id)),
                    _currentDb.CreateParameter("@p_entityKeyId", entity.Entity.KeyId),
                    _currentDb.CreateParameter("@p_entityDescription", entity.Entity.Name),
                    _currentDb.CreateParameter("@p_entityAddress", entity.Entity.Address),
                    _currentDb.CreateParameter("@p_entityPostalCode", entity.Entity.PostalCode),
                    _currentDb.CreateParameter("@p_entityCity", entity.Entity.City),
                    _currentDb.CreateParameter("@p_entityState", entity.Entity.State),
                    _currentDb.CreateParameter("@p_entityCountry", entity.Entity.Country),
                    _currentDb.CreateParameter("@p_entityVat", entity.Entity.Vat),
                    _currentDb.CreateParameter("@p_entityPhoneNumber", entity.Entity.MobilePhone1),
                    _currentDb.CreateParameter("@p_entityEmail", entity.Entity.ContactEmail),
                    _currentDb.CreateParameter("@p_priority", entity.Priority.KeyId),
                    _currentDb.CreateParameter("@p_deliveryForecast", entity.DeliveryForecast),
                    _currentDb.CreateParameter("@p_breakdownDescription", entity.BreakdownDescription),
                    _currentDb.CreateParameter("@p_technicalReport", entity.TechnicalReport),
                    _currentDb.CreateParameter("@p_additionalObservations", entity.AdditionalObs),
                    _currentDb.CreateParameter("@p_deleted", entity.Deleted),
                    _currentDb.CreateParameter("@p_deletedDate", entity.DeletedDate),
                    _currentDb.CreateParameter("@p_formatEquipment", entity.FormatEquipment),
                    _currentDb.CreateParameter("@p_backupEquipment", entity.BackupEquipment),
                    _currentDb.CreateParameter("@p_equipmentIMEI", entity.Equipment.Imei),
                    _currentDb.CreateParameter("@p_assistanceTypeKeyId", entity.AssistanceType == null ? "" : entity.AssistanceType.KeyId),
                    _currentDb.CreateParameter("@p_breakdownResponsible", (int)entity.BreakdownResponsible),
                    _currentDb.CreateParameter("@p_closed", entity.Closed),
					_currentDb.CreateParameter("@p_equipmentPassword", entity.Equipment.Password),
                    _currentDb.CreateParameter("@p_entityContractId", entity.EntityContractId)
                };

                // On MySQL the extension data is saved before the main row. An exception at
                // either step aborts the caller's transaction.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<ServiceOrder> extendableDataProvider = new ExtendableObjectDataProvider<ServiceOrder>(_currentDb);
                    extendableDataProvider.Save(entity, false);
                }

                // The batch ends by selecting the stored number back, and it is written onto the
                // entity so callers see the number the database assigned.
                entity.Number = Convert.ToInt32(_currentDb.ExecuteScalarCommand(query, parameters));

                // Each line is written with its own DocumentGuid, not with entity.Guid, so lines
                // must already carry the order's Guid when Save is called.
                SaveDetails(entity);
                // Accessory rows are replaced here too, which on a new order means only inserts.
                SaveAccessories(entity);

                // A state history entry is written only when the caller attached one. Saving an
                // order does not create one on its own.
                if (entity.StateHistory != null)
                    SaveStateChangeHistory(entity.StateHistory);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Rewrites every column of the row with this Guid, number and series included. Detail
        /// lines are then deleted and rewritten, and accessories are replaced.
        /// </summary>
        private void Update(ServiceOrder entity)
        {
            // The WHERE clause matches on Guid only. When no row has that Guid the update changes
            // nothing, and the method still writes history, lines and accessories because the
            // affected-row count is not checked.
            string query = @"Update serviceorder
                            Set 
                              Guid = @p_guid, 
                              Number = @p_number, 
                              Serie = @p_serie, 
                              Designation = @p_designation, 
                              Status = @p_status, 
                              CreationDate = @p_creationDate, 
                              UserId = @p_userId, 
                              EquipmentId = @p_equipmentId, 
                              EquipmentDescription = @p_equipmentDescription, 
                              EquipmentType =  @p_equipmentType,
                              EquipmentModel = @p_equipmentModel, 
                              EquipmentBrand = @p_equipmentBrand, 
                              EquipmentSerialNumber = @p_equipmentSerialNumber, 
                              ResponsibleUserId = @p_responsibleUserId, 
                              EntityKeyId = @p_entityKeyId, 
                              EntityDescription = @p_entityDescription, 
                              EntityAddress = @p_entityAddress,
                              EntityPostalCode = @p_entityPostalCode, 
                              EntityCity = @p_entityCity, 
                              EntityState = @p_entityState, 
                              EntityCountry = @p_entityCountry, 
                              EntityVat = @p_entityVat, 
                              EntityPhoneNumber = @p_entityPhoneNumber, 
                              EntityEmail = @p_entityEmail, 
                              Priority = @p_priority, 
                              DeliveryForecast = @p_deliveryForecast,
                              BreakdownDescription = @p_breakdownDescription, 
                              TechnicalReport = @p_technicalReport, 
                              AdditionalObservations = @p_additionalObservations,
                              Deleted = @p_deleted, 
                              DeletedDate = @p_deletedDate, 
                              FormatEquipment = @p_formatEquipment, 
                              BackupEquipment = @p_backupEquipment, 
                              EquipmentIMEI = @p_equipmentIMEI,
                              AssistanceTypeKeyId = @p_assistanceTypeKeyId,
                              BreakdownResponsible = @p_breakdownResponsible,
                              Closed = @p_closed,
							  EquipmentPassword = @p_equipmentPassword,
                              EntityContractId = @p_entityContractId
                          Where 
                            Guid = @p_guid
                            ;";
            try
            {
                // Same values and null rules as Insert, except that a null entity name is sent as
                // an empty string. Number and series are written from the entity, so changing them
                // in memory moves the order to that number and series.
                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_guid", entity.Guid),
                    _currentDb.CreateParameter("@p_number", entity.Number),
                    _currentDb.CreateParameter("@p_serie", entity.SerieId),
                    _currentDb.CreateParameter("@p_designation", entity.Designation),
                    _currentDb.CreateParameter("@p_status", entity.Status.KeyId),
                    _currentDb.CreateParameter("@p_creationDate", entity.CreationDate),
                    _currentDb.CreateParameter("@p_userId", entity.User.Id),
                    _currentDb.CreateParameter("@p_equipmentId", entity.Equipment.Id),
                    _currentDb.CreateParameter("@p_equipmentDescription", entity.Equipment.Description),
                    _currentDb.CreateParameter("@p_equipmentType", (entity.Equipment.Type == null ? null : entity.Equipment.Type.KeyId)),
                    _currentDb.CreateParameter("@p_equipmentModel", (entity.Equipment.Model == null ? null : entity.Equipment.Model.KeyId)),
                    _currentDb.CreateParameter("@p_equipmentBrand", (entity.Equipment.Brand == null ? null : entity.Equipment.Brand.KeyId)),
                    _currentDb.CreateParameter("@p_equipmentSerialNumber", entity.Equipment.SerialNumber),
                    _currentDb.CreateParameter("@p_responsibleUserId", (entity.UserResponsible == null ? 0 : entity.UserResponsible.Id)),
                    _currentDb.CreateParameter("@p_entityKeyId", entity.Entity.KeyId),
                    _currentDb.CreateParameter("@p_entityDescription", entity.Entity.Name ?? string.Empty),
                    _currentDb.CreateParameter("@p_entityAddress", entity.Entity.Address),
                    _currentDb.CreateParameter("@p_entityPostalCode", entity.Entity.PostalCode),
                    _currentDb.CreateParameter("@p_entityCity", entity.Entity.City),
                    _currentDb.CreateParameter("@p_entityState", entity.Entity.State),
                    _currentDb.CreateParameter("@p_entityCountry", entity.Entity.Country),
                    _currentDb.CreateParameter("@p_entityVat", entity.Entity.Vat),
                    _currentDb.CreateParameter("@p_entityPhoneNumber", entity.Entity.MobilePhone1),
                    _currentDb.CreateParameter("@p_entityEmail", entity.Entity.ContactEmail),
                    _currentDb.CreateParameter("@p_priority", entity.Priority.KeyId),
                    _currentDb.CreateParameter("@p_deliveryForecast", entity.DeliveryForecast),
                    _currentDb.CreateParameter("@p_breakdownDescription", entity.BreakdownDescription),
                    _currentDb.CreateParameter("@p_technicalReport", entity.TechnicalReport),
                    _currentDb.CreateParameter("@p_additionalObservations", entity.AdditionalObs),
                    _currentDb.CreateParameter("@p_deleted", entity.Deleted),
                    _currentDb.CreateParameter("@p_deletedDate", entity.DeletedDate),
                    _currentDb.CreateParameter("@p_formatEquipment", entity.FormatEquipment),
                    _currentDb.CreateParameter("@p_backupEquipment", entity.BackupEquipment),
                    _currentDb.CreateParameter("@p_equipmentIMEI", entity.Equipment.Imei),
                    _currentDb.CreateParameter("@p_assistanceTypeKeyId", entity.AssistanceType == null ? "" : entity.AssistanceType.KeyId),
                    _currentDb.CreateParameter("@p_breakdownResponsible", entity.BreakdownResponsible),
                    _currentDb.CreateParameter("@p_closed", entity.Closed),
					_currentDb.CreateParameter("@p_equipmentPassword", entity.Equipment.Password),
                    _currentDb.CreateParameter("@p_entityContractId", entity.EntityContractId)
                };

                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<ServiceOrder> extendableDataProvider = new ExtendableObjectDataProvider<ServiceOrder>(_currentDb);
                    extendableDataProvider.Save(entity, false);
                }

                // Unlike Insert, the main row is written with a plain command and the entity keeps
                // its own number.
                _currentDb.ExecuteCommand(query, parameters);

                // The state history row is written before the lines are touched. It needs a
                // non-null ChangedBy, which SaveStateChangeHistory reads.
                if (entity.StateHistory != null)
                    SaveStateChangeHistory(entity.StateHistory);

                // Details are deleted first so that lines removed in memory, or marked Deleted, do
                // not remain in the table. SaveDetails then inserts the lines that are left.
                DeleteAllDetails(entity.Guid);

                SaveDetails(entity);
                SaveAccessories(entity);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// A soft delete. The row stays, with Deleted set to 1 and the current time recorded. The
        /// same timestamp is passed on when the order's interventions are voided.
        /// </summary>
        public bool Delete(ServiceOrder entity)
        {
            // Only Deleted and DeletedDate change. The row and its lines stay, and GetAll still
            // returns the order, with Deleted true.
            string query = @"Update serviceorder
                            Set 
                              Deleted = @p_deleted, 
                              DeletedDate = @p_deletedDate 
                          Where 
                            Guid = @p_guid
                            ;";

            // The transaction opens before the try, so a failure in StartTransaction itself is
            // neither rolled back nor logged here.
            _currentDb.StartTransaction();

            try
            {
                // One timestamp is taken so that the order and its voided interventions record the
                // same instant.
                DateTime dateTime = DateTime.Now;

                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_guid", entity.Guid),
                    _currentDb.CreateParameter("@p_deleted", 1),
                    _currentDb.CreateParameter("@p_deletedDate", dateTime)
                };

                // On MySQL the extension data is deleted outright, while the order row itself is
                // only flagged.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<ServiceOrder> extendableDataProvider = new ExtendableObjectDataProvider<ServiceOrder>(_currentDb);
                    extendableDataProvider.Delete(entity);
                }

                _currentDb.ExecuteCommand(query, parameters);

                // The intervention provider gets the same database object, so voiding the
                // interventions is part of this transaction.
                InterventionProvider intProv = new InterventionProvider(_currentDb);
                intProv.VoidFromServiceOrder(entity.Guid, dateTime);

                if (entity.StateHistory != null)
                    SaveStateChangeHistory(entity.StateHistory);

                // Only appointments of interventions flagged ToScheduler are removed, matching the
                // ones Save creates.
                if (entity.Interventions != null && entity.Interventions.Count > 0)
                {
                    // Uses the interventions already held on the entity, not a fresh read. An
                    // order passed in without its interventions removes no appointments.
                    if (entity.Interventions.Any(x => x.ToScheduler))
                    {
                        AppointmentProvider appProv = new AppointmentProvider(_currentDb);
                        // Each scheduled intervention has its calendar entry removed by
                        // intervention Guid, so the deletes do not depend on any appointment Ids
                        // held in memory.
                        foreach (Intervention intervention in entity.Interventions)
                        {
                            if (intervention.ToScheduler)
                                appProv.DeleteFromIntervention(intervention.Guid);
                        }
                    }

                }

                // The commit runs only after the flag, the extension delete, the voiding, the
                // history row and the appointment removal have all succeeded.
                _currentDb.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {

                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw;
            }
        }

        private void DeleteAllDetails(Guid serviceOrderGuid)
        {
            string query = @"DELETE FROM serviceorderdetails 
                        WHERE
                            ServiceOrderGuid = @p_guid";

            // Opens its own transaction. When called from Update, Save's transaction is already
            // open around it.
            _currentDb.StartTransaction();

            try
            {
                DbParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_guid", serviceOrderGuid)
                };

                _currentDb.ExecuteCommand(query, parameters);

                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw;
            }
        }

        private void SaveDetails(ServiceOrder document)
        {
            // The insert falls back to an update when the line Guid already exists, so saving the
            // same line twice leaves one row.
            string query = @"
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
					Imei	 	 	 = @p_imei;";
            ServiceOrderDetail serviceOrderDetail = null;

            // Details must not be null. An empty collection writes nothing.
            for (int i = 0; i < document.Details.Count; i++)
            {
                serviceOrderDetail = document.Details[i];
                // Lines in the Deleted state are skipped. Because Update clears all lines first,
                // skipping a line is what removes it.
                if (serviceOrderDetail.State != DetailStateType.Deleted)
                {
                    // A line without a Guid gets a new one here. The entity's line object keeps
                    // it, so the next save updates that line instead of inserting a duplicate.
                    if (serviceOrderDetail.Guid == Guid.Empty)
                        serviceOrderDetail.Guid = Guid.NewGuid();

                    // ItemGroup, Item, Price and TaxValue are dereferenced without checks, so
                    // every saved line needs them set. The tax id written is DefaultTaxId, while
                    // the stored rate comes from TaxValue.Tax.
                    DbParameter[] parameters =
                    {
                        _currentDb.CreateParameter("@p_guid", serviceOrderDetail.Guid),
                        _currentDb.CreateParameter("@p_serviceOrderGuid", serviceOrderDetail.DocumentGuid),
                        _currentDb.CreateParameter("@p_itemKeyId", serviceOrderDetail.ItemKeyId),
                        _currentDb.CreateParameter("@p_itemGroupId", serviceOrderDetail.ItemGroup.Id),
                        _currentDb.CreateParameter("@p_itemDescription", serviceOrderDetail.Item.Description),
                        _currentDb.CreateParameter("@p_itemType", serviceOrderDetail.Item.ItemType),
                        _currentDb.CreateParameter("@p_quantity", serviceOrderDetail.Quantity),
                        _currentDb.CreateParameter("@p_retailPrice", serviceOrderDetail.Price.TaxIncludedPrice),
                        _currentDb.CreateParameter("@p_netPrice", serviceOrderDetail.Price.NetPrice),
                        _currentDb.CreateParameter("@p_taxId", serviceOrderDetail.DefaultTaxId),
                        _currentDb.CreateParameter("@p_taxValue", serviceOrderDetail.TaxValue.Tax),
                        _currentDb.CreateParameter("@p_serialNumber", serviceOrderDetail.SerialNumber),
                        _currentDb.CreateParameter("@p_imei", serviceOrderDetail.Imei)
                    };

                    // One command runs per line, so a failure partway leaves the earlier lines
                    // written until the caller rolls back.
                    _currentDb.ExecuteCommand(query, parameters);
                }
            }

        }

        /// <summary>
        /// Replaces the whole Details collection with a fresh read, which discards any unsaved line
        /// changes on the entity.
        /// </summary>
        public void FillDocumentDetails(ServiceOrder document)
        {
            document.Details = GetDocumentDetails(document);
        }
        public ObservableCollection<ServiceOrderDetail> GetDocumentDetails(ServiceOrder document)
        {
            return GetDocumentDetails(document.Guid);
        }

        /// <summary>
        /// Same columns and ordering as the second SELECT in Get, so lines come back sorted by
        /// OrderIndex and go through the same mapper.
        /// </summary>
        public ObservableCollection<ServiceOrderDetail> GetDocumentDetails(Guid documentGuid)
        {
            string query = @"
				SELECT
					Guid, ServiceOrderGuid, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, NetPrice, TaxId, TaxValue, SerialNumber, IMEI, OrderIndex
                FROM ServiceOrderDetails
                WHERE ServiceOrderGuid = @p_guid Order By OrderIndex;";

            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_guid", documentGuid)
            };

            DataTable dataTable = _currentDb.GetDataTable(query, parameters);

            // A null table throws here, whereas the accessory read returns an empty collection in
            // that case.
            if (dataTable != null)
            {
                return GetDetails(dataTable);
            }
            else
            {
                throw new Exception("Error getting service order details from database");
            }
        }

        private ObservableCollection<ServiceOrderDetail> GetDetails(DataTable dataTable)
        {
            // Lines are kept in table order, which the callers' queries set by OrderIndex.
            ObservableCollection<ServiceOrderDetail> details = new ObservableCollection<ServiceOrderDetail>();

            try
            {

                DataRow dtRow;
                ServiceOrderDetail detail;

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    dtRow = dataTable.Rows[i];

                    detail = new ServiceOrderDetail();
                    // Lines loaded from the database are marked Changed, so saving again writes
                    // them back instead of treating them as new or deleted.
                    detail.State = DetailStateType.Changed;

                    if (!dtRow.IsNull("Guid"))
                        detail.Guid = new Guid(dtRow["Guid"].ToString());

                    if (!dtRow.IsNull("ServiceOrderGuid"))
                        detail.DocumentGuid = new Guid(dtRow["ServiceOrderGuid"].ToString());

                    if (!dtRow.IsNull("SerialNumber"))
                        detail.SerialNumber = dtRow["SerialNumber"].ToString();

                    if (!dtRow.IsNull("IMEI"))
                        detail.Imei = dtRow["IMEI"].ToString();

                    if (!dtRow.IsNull("ItemKeyId"))
                    {
                        // Items known to the global dictionary are cloned, so editing a line does
                        // not change the shared cached item. Unknown keys keep only the key id.
                        if (GlobalVars.GlobalDictionaryItems.ContainsKey(dtRow["ItemKeyId"].ToString()))
                        {
                            detail.Item = GlobalVars.GlobalDictionaryItems[dtRow["ItemKeyId"].ToString()].Clone();
                        }
                        else
                        {
                            // An unknown key sets only ItemKeyId. The Item is whatever a new
                            // ServiceOrderDetail starts with, and the ItemType step below writes
                            // into it.
                            detail.ItemKeyId = dtRow["ItemKeyId"].ToString();
                        }

                        // The stored ItemType overrides the type on the cloned item, so the line
                        // keeps the type it was saved with.
                        if (!dtRow.IsNull("ItemType"))
                            detail.Item.ItemType = Convert.ToInt32(dtRow["ItemType"].ToString());
                    }

                    if (!dtRow.IsNull("ItemGroupId"))
                    {
                        int itemGroupId = Convert.ToInt32(dtRow["ItemGroupId"].ToString());
                        // Groups not found in the global list still keep their id through a bare
                        // ItemGroupBE, so saving the line writes the same group id back.
                        if (GlobalVars.GlobalListItemGroups.Any(x => x.Id == itemGroupId))
                        {
                            // The cached group is cloned, so changes made on the line do not reach
                            // GlobalListItemGroups.
                            detail.ItemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == itemGroupId).Clone();
                        }
                        else
                        {
                            detail.ItemGroup = new ItemGroupBE();
                            detail.ItemGroup.Id = itemGroupId;
                        }
                    }

                    // Price is set only when both the retail and the net value are present. If
                    // either is null, the line keeps whatever Price a new ServiceOrderDetail has.
                    if (!dtRow.IsNull("RetailPrice") && !dtRow.IsNull("NetPrice"))
                    {
                        detail.Price = new Entities.CommonStructures.Price()
                        {
                            NetPrice = StringUtils.StringToDecimal(dtRow["NetPrice"].ToString()),
                            TaxIncludedPrice = StringUtils.StringToDecimal(dtRow["RetailPrice"].ToString())
                        };
                    }

                    if (!dtRow.IsNull("TaxValue"))
                    {
                        int itemGroupId = Convert.ToInt32(dtRow["ItemGroupId"].ToString());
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

                    if (!dtRow.IsNull("TaxId"))
                    {
                        int taxId = Convert.ToInt32(dtRow["TaxId"]);
                        // A known tax copies its configuration, and its amounts start at 0. An
                        // unknown tax id is kept only as DefaultTaxId.
                        if (GlobalVars.GlobalListTaxes.Any(x => x.Id == taxId))
                        {
                            XConfigTaxesBE confTax = GlobalVars.GlobalListTaxes.FirstOrDefault(x => x.Id == taxId);

                            if (confTax != null)
                            {
                                // Only configuration fields are copied into a new TaxValue, so
                                // later edits to the line's tax do not change the cached tax
                                // entry.
                                detail.TaxValue = new TaxValue();
                                detail.TaxValue.Id = confTax.Id;
                                detail.TaxValue.Tax = confTax.Tax;
                                detail.TaxValue.TaxCode = confTax.TaxCode;
                                detail.TaxValue.TaxType = confTax.TaxType;
                                detail.TaxValue.Description = confTax.Description;
                                detail.TaxValue.DocumentDescription = confTax.DocumentDescription;
                                detail.TaxValue.ExemptionKeyId = confTax.ExemptionKeyId;
                                detail.TaxValue.TaxAmount = 0;
                                detail.TaxValue.TaxIncidenceAmount = 0;
                                detail.TaxValue.TaxTotalAmount = 0;
                            }
                        }
                        else
                        {
                            detail.DefaultTaxId = Convert.ToInt32(dtRow["TaxId"].ToString());
                        }
                    }

                    // The stored TaxValue overrides the configured rate, so a line keeps the rate
                    // it was saved with even if the tax configuration has changed since.
                    if (!dtRow.IsNull("TaxValue"))
                    {
                        detail.TaxValue.Tax = StringUtils.StringToDecimal(dtRow["TaxValue"].ToString());
                    }

                    if (!dtRow.IsNull("ItemDescription"))
                        detail.Description = dtRow["ItemDescription"].ToString();

                    // Quantity is parsed from the column's text with StringToDecimal, as are the
                    // prices and the stored rate above.
                    if (!dtRow.IsNull("Quantity"))
                        detail.Quantity = StringUtils.StringToDecimal(dtRow["Quantity"].ToString());


                    details.Add(detail);
                }
                return details;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps the third result table of Get. A null Guid column leaves the matching property as
        /// DocumentReferenceBE sets it.
        /// </summary>
        private List<DocumentReferenceBE> GetReferences(DataTable dataTable)
        {
            List<DocumentReferenceBE> refs = new List<DocumentReferenceBE>();

            DataRow dtRow;
            DocumentReferenceBE reference;

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                dtRow = dataTable.Rows[i];

                reference = new DocumentReferenceBE();

                // Body Guids identify the referenced lines and document Guids the documents, on
                // both the origin and the destination side.
                if (!dtRow.IsNull("OriginBodyGuid"))
                    reference.OriginBodyGuid = new Guid(dtRow["OriginBodyGuid"].ToString());

                if (!dtRow.IsNull("OriginDocumentGuid"))
                    reference.OriginDocumentGuid = new Guid(dtRow["OriginDocumentGuid"].ToString());

                if (!dtRow.IsNull("DestinationBodyGuid"))
                    reference.DestinationBodyGuid = new Guid(dtRow["DestinationBodyGuid"].ToString());

                if (!dtRow.IsNull("DestinationDocumentGuid"))
                    reference.DestinationDocumentGuid = new Guid(dtRow["DestinationDocumentGuid"].ToString());

                // Quantity is read as an integer, with no null check.
                reference.Quantity = Convert.ToInt32(dtRow["Quantity"]);

                refs.Add(reference);
            }

            return refs;
        }

        /// <summary>
        /// Starts no transaction of its own. Called from Insert or Update it runs inside Save's
        /// transaction, while a direct call deletes and reinserts as separate commands.
        /// </summary>
        public void SaveAccessories(ServiceOrder entity)
        {
            // Accessories are replaced wholesale: every row for the order is deleted, then each
            // accessory in the list is inserted.
            string query = @"delete from serviceorderaccessories where serviceorderguid = @p_guid;";

            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_guid", entity.Guid)
            };

            _currentDb.ExecuteCommand(query, parameters);

            SimpleObjectProvider<Accessory> prov = new SimpleObjectProvider<Accessory>();

            // Each list entry becomes one row, so a duplicate in the list is stored twice. An
            // empty list leaves the order with no accessory rows.
            foreach (Accessory accessory in entity.Accessories)
            {
                InsertAccessory(entity.Guid, accessory);
            }
        }

        /// <summary>
        /// Inserts one accessory row. Its Description is stored in the Name column.
        /// </summary>
        private void InsertAccessory(Guid serviceOrderGuid, Accessory accessory)
        {
            // Only the order Guid, description and serial number are stored. No other Accessory
            // field is written, and the read below restores just these two.
            string query = @"
                    insert into serviceorderaccessories 
                    (
                        ServiceOrderGuid, Name, SerialNumber
                    )
                    values
                    (  
                        @p_guid, @p_name, @p_serialnumber
                    );
            ";

            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_guid", serviceOrderGuid),
                _currentDb.CreateParameter("@p_name", accessory.Description),
                _currentDb.CreateParameter("@p_serialNumber", accessory.SerialNumber)
            };
            _currentDb.ExecuteCommand(query, parameters);
        }

        /// <summary>
        /// Missing rows give an empty collection, never null.
        /// </summary>
        public ObservableCollection<Accessory> GetAcessoriesList(ServiceOrder entity)
        {
            ObservableCollection<Accessory> results = new ObservableCollection<Accessory>();
            Accessory accessory = null;
            // No ORDER BY is given, so accessories come back in whatever order the database
            // returns them.
            string sql = "select name, serialnumber from serviceorderaccessories where ServiceOrderGuid = @p_guid;";

            DbParameter[] dbParameters =
            {
                _currentDb.CreateParameter("@p_guid", entity.Guid)
            };

            // A null table gives the empty collection, so a failed read looks the same as an order
            // without accessories.
            DataTable dataTable = _currentDb.GetDataTable(sql, dbParameters);
            if (dataTable != null)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    accessory = new Accessory();

                    // Null columns become empty strings, because DBNull.ToString returns an empty
                    // string.
                    accessory.Description = dataTable.Rows[i]["Name"].ToString();
                    accessory.SerialNumber = dataTable.Rows[i]["SerialNumber"].ToString();

                    results.Add(accessory);
                }
            }

            return results;
        }

        /// <summary>
        /// Maps one joined ServiceOrder row to an entity. Nullable columns leave their property at
        /// the default. A null row throws.
        /// </summary>
        private ServiceOrder GetFromDataRow(DataRow dr)
        {
            if (dr != null)
            {
                ServiceOrder serviceorder = new ServiceOrder();

                // Each column is tested with IsNull before it is converted. A column missing from
                // the row makes IsNull throw, so the select list must supply every name used here.
                if (!dr.IsNull("Guid"))
                    serviceorder.Guid = new Guid(dr["Guid"].ToString());

                if (!dr.IsNull("Number"))
                    serviceorder.Number = Convert.ToInt32(dr["Number"]);

                if (!dr.IsNull("Serie"))
                    serviceorder.SerieId = Convert.ToInt32(dr["Serie"]);

                if (!dr.IsNull("Designation"))
                    serviceorder.Designation = dr["Designation"].ToString();

                if (!dr.IsNull("Status"))
                {
                    // Only KeyId and Description are set from the row. Other ServiceOrderState
                    // fields, such as the ClosePendingQuotes flag that Save reads, are not filled
                    // from the row.
                    serviceorder.Status = new ServiceOrderState();
                    serviceorder.Status.KeyId = dr["Status"].ToString();

                    if (!dr.IsNull("StatusDescription"))
                        serviceorder.Status.Description = dr["StatusDescription"].ToString();

                    // OriginalStatus records the status as loaded, so a later change can be told
                    // apart from the stored value.
                    serviceorder.OriginalStatus = serviceorder.Status.KeyId;
                }

                if (!dr.IsNull("CreationDate"))
                    serviceorder.CreationDate = Convert.ToDateTime(dr["CreationDate"]);

                if (!dr.IsNull("UserId"))
                {

                    int userId = Convert.ToInt32(dr["UserId"]);
                    // The employee comes from the global cache by Id and is shared, not cloned.
                    serviceorder.User = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == userId);

                    // An id missing from the employee list still yields a non-null, empty UserBE.
                    // The responsible user below can stay null instead.
                    if (serviceorder.User == null)
                    {
                        serviceorder.User = new UserBE();
                    }

                }


                // Read from the AssistanceTypes join alias, not from the ServiceOrder column. A
                // key with no lookup row leaves AssistanceType unset, because the joined KeyId is
                // then null.
                if (!dr.IsNull("AssistanceTypeKeyId"))
                {
                    serviceorder.AssistanceType = new AssistanceType();
                    serviceorder.AssistanceType.KeyId = dr["AssistanceTypeKeyId"].ToString();

                    if (!dr.IsNull("AssistanceTypeDescription"))
                        serviceorder.AssistanceType.Description = dr["AssistanceTypeDescription"].ToString();
                }

                // The stored integer is cast to the enum without a range check, so an unknown
                // value is kept as an unnamed enum value.
                if (!dr.IsNull("BreakdownResponsible"))
                    serviceorder.BreakdownResponsible = (BreakdownResponsible)Convert.ToInt32(dr["BreakdownResponsible"].ToString());

                if (!dr.IsNull("EquipmentId"))
                {
                    // Equipment is built only when EquipmentId is set. Otherwise the order keeps
                    // whatever Equipment a new ServiceOrder has, and Insert and Update dereference
                    // it.
                    Equipment equipment = new Entities.Equipment();

                    equipment.Id = Convert.ToInt32(dr["EquipmentId"]);
                    if (!dr.IsNull("EquipmentSerialNumber"))
                        equipment.SerialNumber = dr["EquipmentSerialNumber"].ToString();

                    if (!dr.IsNull("EquipmentImei"))
                        equipment.Imei = dr["EquipmentImei"].ToString();

                    if (!dr.IsNull("EquipmentDescription"))
                        equipment.Description = dr["EquipmentDescription"].ToString();

                    if (!dr.IsNull("EquipmentPictureId"))
                    {
                        // An empty string is treated as no picture. Any other text must be a valid
                        // Guid or the constructor throws.
                        string guid = dr["EquipmentPictureId"].ToString();
                        if (String.IsNullOrEmpty(guid))
                        {
                            equipment.PictureId = System.Guid.Empty;
                        }
                        else
                        {
                            equipment.PictureId = new System.Guid(guid);
                        }
                    }

                    if (!dr.IsNull("EquipmentThumbId"))
                    {
                        // Same rule as the picture id: empty text gives Guid.Empty, and any other
                        // text must parse as a Guid.
                        string guid = dr["EquipmentThumbId"].ToString();
                        if (String.IsNullOrEmpty(guid))
                        {
                            equipment.ThumbId = System.Guid.Empty;
                        }
                        else
                        {
                            equipment.ThumbId = new System.Guid(guid);
                        }
                    }

                    if (!dr.IsNull("EquipmentObservations"))
                    {
                        equipment.Obs = dr["EquipmentObservations"].ToString();
                    }

                    if (!dr.IsNull("EquipmentInvoiceNumber"))
                    {
                        equipment.InvoiceNumber = dr["EquipmentInvoiceNumber"].ToString();
                    }

                    if (!dr.IsNull("EquipmentAcquisitionDate"))
                    {
                        // Dates are converted through their text, so parsing follows the current
                        // culture's date format.
                        equipment.AcquisitionDate = Convert.ToDateTime(dr["EquipmentAcquisitionDate"].ToString());
                    }

                    if (!dr.IsNull("EquipmentWarrantyEnd"))
                    {
                        equipment.WarrantyEnd = Convert.ToDateTime(dr["EquipmentWarrantyEnd"].ToString());
                    }

                    if (!dr.IsNull("EquipmentPassword"))
                    {
                        equipment.Password = dr["EquipmentPassword"].ToString();
                    }

                    // Type, brand and model objects are always created when an equipment id
                    // exists, even if the joined lookup rows are missing.
                    equipment.Type = new EquipmentType();
                    // TypeKeyId comes from the EquipmentTypes join, so a type key with no lookup
                    // row leaves KeyId unset on the new EquipmentType.
                    if (!dr.IsNull("TypeKeyId"))
                        equipment.Type.KeyId = dr["TypeKeyId"].ToString();

                    if (!dr.IsNull("TypeDescription"))
                        equipment.Type.Description = dr["TypeDescription"].ToString();

                    // The type's default accessories and tasks are stored as JSON text and
                    // deserialized here.
                    if (!dr.IsNull("TypeDefaultAccessories"))
                        equipment.Type.DefaultAccessories = JsonConvert.DeserializeObject<ObservableCollection<Accessory>>(dr["TypeDefaultAccessories"].ToString());

                    if (!dr.IsNull("TypeDefaultTasks"))
                        equipment.Type.DefaultTasks = JsonConvert.DeserializeObject<ObservableCollection<InterventionTask>>(dr["TypeDefaultTasks"].ToString());

                    equipment.Brand = new EquipmentBrand();
                    if (!dr.IsNull("BrandKeyId"))
                        equipment.Brand.KeyId = dr["BrandKeyId"].ToString();

                    // Without a lookup description the brand key is used as its description. When
                    // the key is also null, DBNull.ToString gives an empty string.
                    if (!dr.IsNull("BrandDescription"))
                        equipment.Brand.Description = dr["BrandDescription"].ToString();
                    else
                        equipment.Brand.Description = dr["BrandKeyId"].ToString();

                    equipment.Model = new EquipmentModel();
                    if (!dr.IsNull("ModelKeyId"))
                        equipment.Model.KeyId = dr["ModelKeyId"].ToString();

                    // Same fallback as the brand: the model key is used as its description, or an
                    // empty string when the key is also null.
                    if (!dr.IsNull("Modeldescription"))
                        equipment.Model.Description = dr["Modeldescription"].ToString();
                    else
                        equipment.Model.Description = dr["ModelKeyId"].ToString();

                    serviceorder.Equipment = equipment;
                }

                if (!dr.IsNull("ResponsibleUserId"))
                {
                    int responsibleUserId = Convert.ToInt32(dr["ResponsibleUserId"]);
                    // Not replaced by an empty object. An id missing from the employee cache
                    // leaves UserResponsible null, which Insert and Update write as 0.
                    serviceorder.UserResponsible = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == responsibleUserId);
                }

                if (!dr.IsNull("EntityKeyId"))
                {
                    serviceorder.EntityKeyId = dr["EntityKeyId"].ToString();
                    serviceorder.Entity = new Entity { KeyId = serviceorder.EntityKeyId };
                    // The order's snapshot columns override the cached entity when the key is in
                    // the global dictionary, and fill an entity of that key alone otherwise, so
                    // saving the order again writes back the same key and customer data.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(serviceorder.EntityKeyId))
                        serviceorder.Entity = GlobalVars.GlobalDictionaryEntities[serviceorder.EntityKeyId].Clone();

                    if (!dr.IsNull("EntityDescription"))
                        serviceorder.Entity.Name = dr["EntityDescription"].ToString();

                    if (!dr.IsNull("EntityAddress"))
                        serviceorder.Entity.Address = dr["EntityAddress"].ToString();

                    if (!dr.IsNull("EntityPostalCode"))
                        serviceorder.Entity.PostalCode = dr["EntityPostalCode"].ToString();

                    if (!dr.IsNull("EntityCity"))
                        serviceorder.Entity.City = dr["EntityCity"].ToString();

                    if (!dr.IsNull("EntityState"))
                        serviceorder.Entity.State = dr["EntityState"].ToString();

                    if (!dr.IsNull("EntityCountry"))
                        serviceorder.Entity.Country = dr["EntityCountry"].ToString();

                    if (!dr.IsNull("EntityVat"))
                        serviceorder.Entity.Vat = dr["EntityVat"].ToString();

                    if (!dr.IsNull("EntityPhoneNumber"))
                        serviceorder.Entity.MobilePhone1 = dr["EntityPhoneNumber"].ToString();

                    if (!dr.IsNull("EntityEmail"))
                        serviceorder.Entity.ContactEmail = dr["EntityEmail"].ToString();
                }

                if (!dr.IsNull("Priority"))
                {
                    serviceorder.Priority = new ServiceOrderPriority();
                    serviceorder.Priority.KeyId = dr["Priority"].ToString();
                    if (!dr.IsNull("PriorityDescription"))
                        serviceorder.Priority.Description = dr["PriorityDescription"].ToString();
                }

                if (!dr.IsNull("DeliveryForecast"))
                    serviceorder.DeliveryForecast = Convert.ToDateTime(dr["DeliveryForecast"]);

                if (!dr.IsNull("BreakdownDescription"))
                    serviceorder.BreakdownDescription = dr["BreakdownDescription"].ToString();

                if (!dr.IsNull("TechnicalReport"))
                    serviceorder.TechnicalReport = dr["TechnicalReport"].ToString();

                if (!dr.IsNull("AdditionalObservations"))
                    serviceorder.AdditionalObs = dr["AdditionalObservations"].ToString();

                // The flag is converted through its text. Convert.ToBoolean accepts only True or
                // False in any letter case, so a value whose text is 1 or 0 throws
                // FormatException.
                if (!dr.IsNull("Deleted"))
                    serviceorder.Deleted = Convert.ToBoolean(dr["Deleted"].ToString());

                if (!dr.IsNull("DeletedDate"))
                    serviceorder.DeletedDate = Convert.ToDateTime(dr["DeletedDate"]);

                if (!dr.IsNull("FormatEquipment"))
                    serviceorder.FormatEquipment = Convert.ToBoolean(dr["FormatEquipment"].ToString());

                if (!dr.IsNull("BackupEquipment"))
                    serviceorder.BackupEquipment = Convert.ToBoolean(dr["BackupEquipment"].ToString());

                // Closed alone goes through DbUtil.GetBoolean instead of the text conversion used
                // for the other flags.
                if (!dr.IsNull("Closed"))
                    serviceorder.Closed = DbUtil.GetBoolean(dr["Closed"]);

                if (!dr.IsNull("EntityContractId"))
                    serviceorder.EntityContractId = Convert.ToInt32(dr["EntityContractId"].ToString());

                // Extension fields are filled onto the order after the base columns are mapped.
                ExtendableObjectDataProvider<ServiceOrder> extendableDataProvider = new ExtendableObjectDataProvider<ServiceOrder>(_currentDb);
                // Fill takes the order by ref and may replace the reference. The method returns
                // whatever the variable holds afterwards.
                extendableDataProvider.Fill(ref serviceorder);

                return serviceorder;
            }
            else
            {
                // A null row throws instead of returning null. Every caller here checks for rows,
                // or iterates over them, before calling.
                throw new Exception("serviceOrder not found");
            }
        }

        /// <summary>
        /// Returns the number the next insert in this series would get. An empty series gives 1,
        /// and any error gives 0. Nothing is reserved, so Insert can assign a different number if
        /// another order is saved first.
        /// </summary>
        public int GetNextFreeNumber(int serie)
        {
            try
            {
                // Same expression as the one Insert uses, so for series 3 holding numbers 1 to 7
                // this returns 8, which Insert assigns if nothing else is saved in between.
                // Soft-deleted orders still count toward the maximum.
                string query = @" Select 
                            ifnull( Max(Number) + 1,1) as Counter 
                       From 
                            serviceorder
                       Where 
                            Serie = @p_serie;";

                DbParameter[] dbParameters =
                {
                    _currentDb.CreateParameter("@p_serie", serie)
                };

                // A null row makes the indexer throw a NullReferenceException, which the catch
                // turns into 0 like any other error.
                int Result;
                // If the value does not parse, TryParse leaves Result at 0.
                int.TryParse(_currentDb.GetDataRow(query, dbParameters)[0].ToString(), out Result);
                return Result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }

        /// <summary>
        /// Appends one state change row. OperationType is stored as its integer value.
        /// </summary>
        private void SaveStateChangeHistory(ServiceOrderStateHistory value)
        {
            // Inserts one row per call and does not check whether the state actually changed. The
            // caller decides when history is written by setting StateHistory.
            string query = @"INSERT INTO ServiceOrderStateHistory(
                            ServiceOrderGuid, ChangeDate, OriginalState, NewState, StateChangeReason, ChangedBy, OperationType
                           ) VALUES (
                           @p_serviceOrderGuid, @p_changeDate, @p_originalState, @p_newState, @p_stateChangeReason, @p_changedBy, @p_operationType
                           );";

            // ChangedBy must be set, since its Id is read without a check. A null one throws out
            // of the calling save or delete and is rolled back by that caller's catch.
            DbParameter[] dbParameters =
            {
                _currentDb.CreateParameter("@p_serviceOrderGuid", value.ServiceOrderGuid),
                _currentDb.CreateParameter("@p_changeDate", value.ChangeDate),
                _currentDb.CreateParameter("@p_originalState", value.OriginalState),
                _currentDb.CreateParameter("@p_newState", value.NewState),
                _currentDb.CreateParameter("@p_stateChangeReason", value.StateChangeReason),
                _currentDb.CreateParameter("@p_changedBy", value.ChangedBy.Id),
                _currentDb.CreateParameter("@p_operationType", (int)value.OperationType)
            };

            _currentDb.ExecuteCommand(query, dbParameters);
        }

        public void FillLastServiceOrderNumberAndDate(CustomerActivityLog activityLog)
        {
            // The maximum number and the maximum date are taken across all series independently,
            // so they can come from different orders.
            string query = @"Select Max(Number) as LastNumber, Max(CreationDate) as LastDate from ServiceOrder;";

            try
            {
                DataRow row = _currentDb.GetDataRow(query);

                if (row != null)
                {
                    int lastServiceOrderNumber;
                    // TryParse on the text skips the field when the maximum is null, as on an
                    // empty table, whose MAX gives null and whose text is empty.
                    if (int.TryParse(row[0].ToString(), out lastServiceOrderNumber))
                    {
                        activityLog.LastServiceOrderNumber = lastServiceOrderNumber;
                    }

                    DateTime lastServiceOrderDate;
                    if (DateTime.TryParse(row[1].ToString(), out lastServiceOrderDate))
                    {
                        // The date is stored as Unix time. Values that fail to parse leave the
                        // field unchanged, and any exception is ignored.
                        activityLog.LastServiceOrderDate = lastServiceOrderDate.ToUnix();
                    }

                }
            }
            catch
            {
            }
        }

        public bool CheckServiceOrderHasInvoiceDocument(Guid ServiceOrderGuid)
        {
            DbParameter[] dbParameters =
            {
                _currentDb.CreateParameter("@p_serviceOrderGuid", ServiceOrderGuid)
            };

            bool Result = false;

            // Counts only references from this order to documents of type 'FT', 'FR' or 'FS' that
            // are not deleted.
            string query = @"Select 
                            DestinationDocumentGuid 
                           from documentsreferences 
                            left join(
                                select * from documentsHeaders
                            ) as headers 
                                on headers.Guid = documentsreferences.DestinationDocumentGuid
                           where 
                                OriginDocumentGuid = @p_serviceOrderGuid and 
                                headers.InvoiceType in ('FT','FR','FS') and !headers.Deleted";

            try
            {
                // A null table from GetDataTable makes the Rows access throw, and the catch
                // reports that as false, the same as a database error.
                if (_currentDb.GetDataTable(query, dbParameters).Rows.Count > 0)
                    Result = true;

               
                return Result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Errors are logged and reported as "no invoice".
                return false;
            }
        }
    }
}
