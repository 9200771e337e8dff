/*
 * Reads and writes equipment records in the Equipments table through one DbUniversal handle,
 * joining the type, brand and model lookup tables so each Equipment comes back with those nested
 * objects filled. Get and GetAll run the same column list and build each entity through
 * GetFromDataRow. Save chooses Insert or Update, and for a new entity with Id 0 it first takes an
 * Id from GetNextFreeId. On MySQL an ExtendableObjectDataProvider handles extra fields: loaded per
 * entity in Get, in bulk after all rows in GetAll, saved before the main statement in Insert and
 * Update, and deleted after the row in Delete. The read methods log failures and return null or an
 * empty list, while Delete, Save, Insert and Update log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Manejador de Entidad DataProvider
    /// Obtiene los datos de la entidad de la base de datos correspondiente
    /// </summary>
    public class EquipmentProvider : IEntityProvider<Equipment>
    {             
        #region Variables privadas

        /// <summary>
        /// Database handle used by every query, transaction and ExtendableObjectDataProvider
        /// created here; it is set once by a constructor and never reassigned.
        /// </summary>
        DbUniversal _currentDb;
        
        #endregion

        #region Constructores

        /// <summary>
        /// Constructor con base de datos por defecto
        /// </summary>
        public EquipmentProvider()
        {
            // Db.CurrentDatabase is read once at construction, so this instance keeps that handle
            // even if the static value later changes.
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Constructor con base de datos específica
        /// </summary>
        /// <param name="context"></param>
        public EquipmentProvider(DbUniversal context)
        {
            _currentDb = context;
        }
        #endregion

        #region Métodos publicos

        /// <summary>
        /// The key is the equipment Id as text; text that is not a number is logged and gives null.
        /// </summary>
        public Equipment Get(string KeyId)
        {
            int id;
            // int.TryParse rejects null, empty and non-numeric text, so "12" reaches Get(12) while
            // "abc" is logged and gives null.
            if (!int.TryParse(KeyId, out id))
            {
                Log.Write("EquipmentProvider.Get: invalid id '" + KeyId + "'");
                return null;
            }

            return Get(id);
        }

        /// <summary>
        /// Obtiene el dato de un Equipment
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Equipment Get(int id)
        {
            var entity = new Equipment();
            try
            {
                // The LEFT JOINs keep the equipment row even when its type, brand or model key
                // matches no lookup row; those description columns then come back NULL and
                // GetFromDataRow leaves them unset. The aliases must match the column names
                // GetFromDataRow reads.
                string _query = @" SELECT Id, eq.Description as Description, SerialNumber, IMEI, EntityKeyId,
                              TypeKeyId, eqType.Description AS TypeDescription, eqType.DefaultAccessories AS TypeDefaultAccessories, eqType.DefaultTasks AS TypeDefaultTasks,
                              eq.BrandKeyId AS BrandKeyId, eqBrand.Description AS BrandDescription,
                              ModelKeyId, eqModel.Description AS ModelDescription, AddressIndex, InvoiceNumber, AcquisitionDate, WarrantyEnd,
                              PictureId, ThumbId, Obs
                       From Equipments AS eq
                       LEFT JOIN EquipmentTypes as eqType
                            ON eqType.KeyId = eq.TypeKeyId
                       LEFT JOIN EquipmentBrands as eqBrand
                            ON eqBrand.KeyId = eq.BrandKeyId
                       LEFT JOIN EquipmentModels as eqModel
                            ON eqModel.KeyId = eq.ModelKeyId
                       Where  Id = @p_id;";

                DbParameter[] _params = new DbParameter[]
                {
                  _currentDb.CreateParameter("@p_id", id)
                };

                // A null row means no equipment has this Id.
                DataRow dr = _currentDb.GetDataRow(_query, _params);

                // A missing row and a failure caught below both give null, so callers cannot tell
                // them apart.
                if (dr == null) return null;

                // true makes GetFromDataRow load the extra fields for this single entity on MySQL.
                return GetFromDataRow(dr, true);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Obtiene todos los datos del tipo indicado (el tipo definido en la función) de la base de datos
        /// </summary>        
        public List<Equipment> GetAll()
        {            
            try
            {
                // Same columns and joins as Get without the WHERE clause; the two lists need to
                // stay in step with each other and with GetFromDataRow.
                string _query = @" SELECT Id, eq.Description as Description, SerialNumber, IMEI, EntityKeyId,
                              TypeKeyId, eqType.Description AS TypeDescription, eqType.DefaultAccessories AS TypeDefaultAccessories, eqType.DefaultTasks AS TypeDefaultTasks,
                              eq.BrandKeyId AS BrandKeyId, eqBrand.Description AS BrandDescription,
                              ModelKeyId, eqModel.Description AS ModelDescription, AddressIndex, InvoiceNumber, AcquisitionDate, WarrantyEnd,
                              PictureId, ThumbId, Obs
                       From Equipments AS eq
                       LEFT JOIN EquipmentTypes as eqType
                            ON eqType.KeyId = eq.TypeKeyId
                       LEFT JOIN EquipmentBrands as eqBrand
                            ON eqBrand.KeyId = eq.BrandKeyId
                       LEFT JOIN EquipmentModels as eqModel
                            ON eqModel.KeyId = eq.ModelKeyId
                        ;";

                DataTable dt = _currentDb.GetDataTable(_query);

                Equipment newEquipment;
                var newList = new List<Equipment>();

                // Maps each Id as text to its entity for the bulk extra-field fill; a repeated Id
                // keeps only the last entity here while both remain in newList.
                Dictionary<string, Equipment> equipmentsById = new Dictionary<string, Equipment>();

                if (dt != null)
                {                    
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // false skips the per-row extra-field query, which is replaced by one
                        // FillAll call after the loop.
                        newEquipment = GetFromDataRow(dt.Rows[i], false);

                        // A row that GetFromDataRow could not convert has already been logged
                        // there and is left out of the result.
                        if (newEquipment == null) continue;

                        newList.Add(newEquipment);

                        equipmentsById[newEquipment.Id.ToString()] = newEquipment;
                    }

                    // The extra fields exist only on MySQL and are filled after all
                    // rows are loaded.
                    if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    {
                        ExtendableObjectDataProvider<Equipment> xProvider = new ExtendableObjectDataProvider<Equipment>(_currentDb);
                        // The map holds the same objects as newList, so whatever FillAll sets on
                        // those objects shows up in the returned list.
                        xProvider.FillAll(equipmentsById);
                    }
                    
                    return newList;
                }
                else
                {
                    // A null table is turned into an exception only to reach the catch, which logs
                    // it and returns an empty list; callers therefore get an empty list both for
                    // no rows and for a failure.
                    throw new Exception("Error getting equipment from database");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new List<Equipment>();
            }                        
        }

        /// <summary>
        /// Elimina de la base de datos el dato recibido 
        /// </summary>
        public bool Delete(Equipment Entity)
        {
            // Removes the row by Id only; the other fields of Entity are not used by the
            // statement.
            string _query = @"DELETE from equipments WHERE Id = @p_id;";

            try
            {
                DbParameter[] _params = new DbParameter[]
                {
                     _currentDb.CreateParameter("@p_id" , Entity.Id)                        
                };

                // The row is deleted before the extra fields, and the two commands are not wrapped
                // in a transaction here.
                _currentDb.ExecuteCommand(_query, _params);
                
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<Equipment> xProvider = new ExtendableObjectDataProvider<Equipment>(_currentDb);
                    xProvider.Delete(Entity);
                }
                        
                // Delete never returns false: it returns true on success and rethrows on any
                // failure.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The failure is logged and then passed on to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Guarda en la base de datos (añadiendo o actualizando el dato recibido según el segundo parámetro)
        /// </summary>
        public bool Save(Equipment Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {
                    // An Id of 0 means not yet assigned; a nonzero Id set by the caller is
                    // inserted as given. With a table whose largest Id is 41, the new entity gets
                    // 42.
                    if (Entity.Id == 0)
                    {
                        Entity.Id = GetNextFreeId();
                    }

                    // Insert and Update each open and close their own transaction.
                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }
                // Like Delete, Save returns true or throws; it never returns false.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        private void Insert(Equipment entity)
        {
            string _query = @"Insert into equipments
                          (
                              Id, Description, TypeKeyId, BrandKeyId, ModelKeyId, SerialNumber, IMEI, EntityKeyId, AddressIndex, InvoiceNumber, 
                              AcquisitionDate, WarrantyEnd, PictureId, ThumbId, Obs
                          )
                          values
                          (
                              @p_id, @p_description, @p_typeKeyId, @p_brandKeyId, @p_modelKeyId, @p_serialNumber, @p_imei, @p_entityKeyId,
                              @p_addressIndex, @p_invoiceNumber, @p_acquisitionDate, @p_warrantyEnd, @p_pictureId, @p_thumbId, @p_obs
                          );";

            // The transaction starts before the parameters are built, so an exception while
            // reading the entity also reaches the rollback below.
            _currentDb.StartTransaction();

            try
            {                                
                // Type, Brand and Model must not be null, as their KeyId is read directly;
                // entities built by GetFromDataRow always have all three. A null Entity or an
                // empty key is stored as "", and a null Address as index 0.
                DbParameter[] _params = new DbParameter[]
                {
                 _currentDb.CreateParameter("@p_id" , entity.Id),
                 _currentDb.CreateParameter("@p_description" , entity.Description),
                 _currentDb.CreateParameter("@p_typeKeyId" , entity.Type.KeyId),
                 _currentDb.CreateParameter("@p_brandKeyId" , entity.Brand.KeyId),
                 _currentDb.CreateParameter("@p_modelKeyId" , entity.Model.KeyId),
                 _currentDb.CreateParameter("@p_serialNumber" , entity.SerialNumber),
                 _currentDb.CreateParameter("@p_imei" , entity.Imei),
                 _currentDb.CreateParameter("@p_entityKeyId" , entity.Entity != null ? (!string.IsNullOrEmpty(entity.Entity.KeyId) ? entity.Entity.KeyId : "") : ""),
                 _currentDb.CreateParameter("@p_addressIndex" , entity.Address == null ? 0 : entity.Address.Index ),
                 _currentDb.CreateParameter("@p_invoiceNumber" , entity.InvoiceNumber),
                 _currentDb.CreateParameter("@p_acquisitionDate" , entity.AcquisitionDate),
                 _currentDb.CreateParameter("@p_warrantyEnd" , entity.WarrantyEnd),
                 _currentDb.CreateParameter("@p_pictureId" , entity.PictureId),
                 _currentDb.CreateParameter("@p_thumbId" , entity.ThumbId),
                 _currentDb.CreateParameter("@p_obs" , entity.Obs)
                };
                

                // The extra fields are saved through the same handle after StartTransaction and
                // before the equipment row is written.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<Equipment> xProvider = new ExtendableObjectDataProvider<Equipment>(_currentDb);
                    xProvider.Save(entity, false);
                }

                // The insert runs after the extra fields, and the commit covers both only once
                // every step has succeeded.
                _currentDb.ExecuteCommand(_query, _params);                
                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolls back, logs, then rethrows so Save logs the same failure again and passes
                // it on.
                _currentDb.RollbackTransaction();
                Log.Write(ex);

                throw ex;
            }
        }

        private void Update(Equipment entity)
        {
            // Id is set to the same value it is matched by, so this statement cannot change an
            // equipment's Id.
            string _query = @"Update equipments
                            Set 
                              Id = @p_id,
                              Description = @p_description, 
                              TypeKeyId = @p_typeKeyId, 
                              BrandKeyId = @p_brandKeyId, 
                              ModelKeyId = @p_modelKeyId, 
                              SerialNumber = @p_serialNumber, 
                              IMEI = @p_imei, 
                              EntityKeyId = @p_entityKeyId,
                              AddressIndex = @p_addressIndex,
                              InvoiceNumber = @p_invoiceNumber, 
                              AcquisitionDate = @p_acquisitionDate, 
                              WarrantyEnd = @p_warrantyEnd,
                              PictureId = @p_pictureId, 
                              ThumbId = @p_thumbId,
                              Obs = @p_obs  
                          Where 
                              Id = @p_id
                            ;";

            // Same transaction pattern as Insert: parameters, extra fields, update, commit, or
            // rollback on any exception.
            _currentDb.StartTransaction();

            try
            {                                
                // Same parameter rules as Insert. An Address read back with Index -1, the fallback
                // set by GetFromDataRow, is written as -1 and on the next read again resolves to
                // the entity's main address.
                DbParameter[] _params = new DbParameter[]
                {
                  _currentDb.CreateParameter("@p_id" , entity.Id),
                  _currentDb.CreateParameter("@p_description" , entity.Description),
                  _currentDb.CreateParameter("@p_typeKeyId" , entity.Type.KeyId),
                  _currentDb.CreateParameter("@p_brandKeyId" , entity.Brand.KeyId),
                  _currentDb.CreateParameter("@p_modelKeyId" , entity.Model.KeyId),
                  _currentDb.CreateParameter("@p_serialNumber" , entity.SerialNumber),
                  _currentDb.CreateParameter("@p_imei" , entity.Imei),
                  _currentDb.CreateParameter("@p_entityKeyId" , entity.Entity != null ? (!string.IsNullOrEmpty(entity.Entity.KeyId) ? entity.Entity.KeyId : "") : ""),
                  _currentDb.CreateParameter("@p_addressIndex" , entity.Address == null ? 0 : entity.Address.Index ),
                  _currentDb.CreateParameter("@p_invoiceNumber" , entity.InvoiceNumber),
                  _currentDb.CreateParameter("@p_acquisitionDate" , entity.AcquisitionDate),
                  _currentDb.CreateParameter("@p_warrantyEnd" , entity.WarrantyEnd),
                  _currentDb.CreateParameter("@p_pictureId" , entity.PictureId),
                  _currentDb.CreateParameter("@p_thumbId" , entity.ThumbId),
                  _currentDb.CreateParameter("@p_obs" , entity.Obs)
                };                


                // On MySQL the extra fields are saved before the update statement, as in Insert.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<Equipment> xProvider = new ExtendableObjectDataProvider<Equipment>(_currentDb);
                    xProvider.Save(entity, false);
                }

                // The update and the extra-field save are committed together.
                _currentDb.ExecuteCommand(_query, _params);                
                _currentDb.CommitTransaction();

            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);

                throw ex;
            }
        }        
        #endregion

        #region Métodos privados

        /// <summary>
        /// Convierte el datatable en un objeto de la entidad
        /// </summary>  
        private Equipment GetFromDataRow(DataRow dr, bool loadExtraFields)
        {
            // Any conversion failure, such as bad JSON or a malformed GUID, is logged and turns
            // the whole row into null.
            try
            {
                if (dr != null)
                {
                    // Each column is copied only when it is not NULL, so missing values keep the
                    // defaults that a new Equipment has.
                    Equipment entity = new Equipment();

                    if (!dr.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dr["Id"]);
                    }

                    if (!dr.IsNull("Description"))
                    {
                        entity.Description = dr["Description"].ToString();
                    }

                    if (!dr.IsNull("SerialNumber"))
                    {
                        entity.SerialNumber = dr["SerialNumber"].ToString();
                    }

                    if (!dr.IsNull("IMEI"))
                    {
                        entity.Imei = dr["IMEI"].ToString();
                    }

                    // Type is always created, even with no key, so Insert and Update can read
                    // Type.KeyId from any entity loaded here; Brand and Model follow the same
                    // rule.
                    entity.Type = new EquipmentType();
                    if (!dr.IsNull("TypeKeyId"))
                    {
                        entity.Type.KeyId = dr["TypeKeyId"].ToString();                        
                    }

                    if (!dr.IsNull("TypeDescription"))
                    {
                        entity.Type.Description = dr["TypeDescription"].ToString();
                    }

                    if (!dr.IsNull("TypeDefaultAccessories"))
                    {
                        // The type's default accessories and tasks are stored as JSON text and
                        // deserialized into observable collections.
                        entity.Type.DefaultAccessories = JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<RalnoRa.Entities.Accessory>>(dr["TypeDefaultAccessories"].ToString());
                    }

                    if (!dr.IsNull("TypeDefaultTasks"))
                    {
                        entity.Type.DefaultTasks = JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<RalnoRa.Entities.InterventionTask>>(dr["TypeDefaultTasks"].ToString());
                    }

                    entity.Brand = new EquipmentBrand();
                    if (!dr.IsNull("BrandKeyId"))
                    {
                        entity.Brand.KeyId = dr["BrandKeyId"].ToString();                        
                    }

                    if (!dr.IsNull("BrandDescription"))
                    {
                        entity.Brand.Description = dr["BrandDescription"].ToString();
                    }



                    entity.Model = new EquipmentModel();
                    if (!dr.IsNull("ModelKeyId"))
                    {
                        entity.Model.KeyId = dr["ModelKeyId"].ToString();
                    }

                    // DataRow column lookup ignores case when the table is not case sensitive,
                    // which is the DataTable default, so this name matches the ModelDescription
                    // alias.
                    if (!dr.IsNull("Modeldescription"))
                    {
                        entity.Model.Description = dr["Modeldescription"].ToString();
                    }

                    if (!dr.IsNull("EntityKeyId"))
                    {
                        // An empty Entity is set first and replaced by a clone from the global
                        // dictionary only when the key is found; an unknown key leaves the empty
                        // one.
                        entity.Entity = new Entity();
                        string entityKeyId = dr["EntityKeyId"].ToString();
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyId))
                            entity.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyId].Clone();


                        // The address is resolved only when the row has an entity key, because it
                        // is taken from that entity's address data.
                        if (!dr.IsNull("AddressIndex"))
                        {
                            int index = Convert.ToInt32(dr["AddressIndex"]);
                            EntityAddress address = null;
                            // A positive index is looked up by Id in the entity's address list:
                            // AddressIndex 3 with a matching entry gives that address with Index
                            // 3.
                            if (index > 0)
                            {
                                //Buscamos la dirección
                                address = entity.Entity.AddressList.FirstOrDefault(x => x.Id == index);

                                if (address != null)
                                {
                                    entity.Address = address.ToAddress();
                                    entity.Address.Index = index;
                                }
                            }

                            // An index of 0 or less, or one with no matching entry, falls back to
                            // the entity's main address fields with Index -1.
                            if (address == null)
                            {
                                //Si no está cargamos la dirección principal
                                entity.Address = new Address();
                                entity.Address.Index = -1;
                                entity.Address.Line1 = entity.Entity.Address;
                                entity.Address.PostalCode = entity.Entity.PostalCode;
                                entity.Address.City = entity.Entity.City;
                                entity.Address.StateOrProvince = entity.Entity.State;
                                entity.Address.Country = entity.Entity.Country;
                            }
                        }

                        
                    }

                    if (!dr.IsNull("InvoiceNumber"))
                    {
                        entity.InvoiceNumber = dr["InvoiceNumber"].ToString();
                    }

                    if (!dr.IsNull("AcquisitionDate"))
                    {
                        entity.AcquisitionDate = Convert.ToDateTime(dr["AcquisitionDate"]);
                    }

                    if (!dr.IsNull("WarrantyEnd"))
                    {
                        entity.WarrantyEnd = Convert.ToDateTime(dr["WarrantyEnd"]);
                    }

                    // An empty PictureId is treated as no picture; any other text must parse as a
                    // GUID or the row fails.
                    if (!dr.IsNull("PictureId") && !string.IsNullOrEmpty(dr["PictureId"].ToString()))
                    {
                        entity.PictureId = new Guid(dr["PictureId"].ToString());
                    }

                    if (!dr.IsNull("ThumbId") && !string.IsNullOrEmpty(dr["ThumbId"].ToString()))
                    {
                        entity.ThumbId = new Guid(dr["ThumbId"].ToString());
                    }

                    if (!dr.IsNull("Obs"))
                    {
                        entity.Obs = dr["Obs"].ToString();
                    }

                    // Extra fields are loaded per entity only when asked and only on MySQL; GetAll
                    // passes false and fills them in bulk.
                    if (loadExtraFields && _currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    {
                        ExtendableObjectDataProvider<Equipment> xProvider = new ExtendableObjectDataProvider<Equipment>(_currentDb);
                        xProvider.Fill(ref entity);
                    }

                    return entity;
                }
                // A null row is turned into an exception so it is logged and returns null like any
                // other failure.
                throw new Exception("Equipment not found");
            }
            catch (Exception ex)
            {
                Log.Write(ex);                
                return null;
            }
        }

        /// <summary>
        /// Obtiene el siguiente ID libre
        /// </summary>
        /// <returns></returns>
        public int GetNextFreeId()
        {
            try
            {
                // ifnull turns the NULL from Max on an empty table into 1; with a largest Id of 41
                // the result is 42.
                string _query = @" Select 
                            ifnull( Max(Id) + 1,1) as Counter 
                       From 
                            equipments
                       ;";

                DataRow dr = _currentDb.GetDataRow(_query);

                int freeId = 0;
                // Text that does not parse leaves freeId at 0, and any exception also gives 0.
                int.TryParse(dr[0].ToString(), out freeId);

                return freeId;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }
        #endregion
    }
}
