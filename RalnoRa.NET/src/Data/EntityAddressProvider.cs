/*
 * Reads and writes rows of the EntityAddresses table through a DbUniversal handle and maps each
 * row to an EntityAddress. Reads go through GetFromDataRow, which copies the columns onto a new
 * entity and then has ExtendableObjectDataProvider fill that entity's extended data. Save and
 * Delete run the main table command first and then save or delete the extended data for the same
 * entity, so an inserted address needs its new Id read back before its extended data is saved.
 * GetParameters builds one parameter set that the insert and the update share. Failures are
 * written to Log and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Data;
using RalnoRa.Utils;
using RalnoRa.Data.Providers;
using RalnoRa.Framework;

namespace RalnoRa.Data
{
    /// <summary>
    /// The string-keyed interface is served by Get(string), which parses the key as an integer and
    /// hands it to Get(int).
    /// </summary>
    public class EntityAddressProvider : IEntityProvider<EntityAddress>,
                                                     IEntityProvider<EntityAddress, string>
    {
        /// <summary>
        /// Every query in this class runs on this handle, and so does each
        /// ExtendableObjectDataProvider the class creates.
        /// </summary>
        DbUniversal _currentDb;

        /// <summary>
        /// Db.CurrentDatabase is read once, here, so this instance keeps that handle even if the
        /// current database changes later.
        /// </summary>
        public EntityAddressProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityAddressProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Maps one row to an EntityAddress and returns null when the row is null. A nonzero id
        /// sets Id directly; with the default 0, Id comes from the row's own Id column. For
        /// example, GetAll passes no id, so a row whose Id column holds 7 yields Id 7.
        /// </summary>
        private EntityAddress GetFromDataRow(DataRow dr, int id = 0)
        {
            if(dr != null)
            {
                EntityAddress address = new EntityAddress();

                // Get(int) passes its id because its SELECT has no Id column.
                if(id != 0)
                    address.Id = id;
                else
                    address.Id = Convert.ToInt32(dr["Id"].ToString());


                // DataRow.IsNull(string) throws ArgumentException when the column is absent, so
                // any query feeding this method must select each column that is checked this way.
                if(!dr.IsNull("AddressType"))
                    address.AddressType = Convert.ToInt32(dr["AddressType"].ToString());
                if(!dr.IsNull("EntityKeyId"))
                    address.EntityKeyId = dr["EntityKeyId"].ToString();

                if(!dr.IsNull("AddressLine1"))
                    address.AddressLine1 = dr["AddressLine1"].ToString();
                if(!dr.IsNull("AddressLine2"))
                    address.AddressLine2 = dr["AddressLine2"].ToString();

                // PortNumber and DeliveryRegionId are checked with IsNullOrNotExists rather than
                // IsNull.
                if(!dr.IsNullOrNotExists("PortNumber"))
                    address.PortNumber = dr["PortNumber"].ToString();

                if(!dr.IsNull("Complement"))
                    address.Complement = dr["Complement"].ToString();

                if(!dr.IsNull("Neighborhood"))
                    address.Neighborhood = dr["Neighborhood"].ToString();

                if(!dr.IsNull("Reference"))
                    address.Reference = dr["Reference"].ToString();

                // The else branch sets DeliveryRegionId to 0 explicitly, so a NULL region yields 0
                // rather than whatever the entity held before.
                if (!dr.IsNullOrNotExists("DeliveryRegionId"))
                    address.DeliveryRegionId = Convert.ToInt32(dr["DeliveryRegionId"].ToString());
                else
                    address.DeliveryRegionId = 0;

                if(!dr.IsNull("State"))
                    address.State = dr["State"].ToString();

                if(!dr.IsNull("MunicipalCode"))
                    address.MunicipalCode = Convert.ToInt32(dr["MunicipalCode"].ToString());

                if(!dr.IsNull("City"))
                    address.City = dr["City"].ToString();

                if(!dr.IsNull("PostalCode"))
                    address.PostalCode = dr["PostalCode"].ToString();

                if(!dr.IsNull("Country"))
                    address.Country = dr["Country"].ToString();

                // The stored integer is passed, with true, through
                // SensitiveDataManager.VerifyLevelFromDB, and the result of that call is what is
                // cast to Utils.Bitwise and assigned.
                if(!dr.IsNull("SensitiveDataLevel"))
                    address.SensitiveDataLevel = (Utils.Bitwise)SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dr["SensitiveDataLevel"].ToString()), true);

                if(!dr.IsNull("Latitude"))
                    address.Latitude = dr["Latitude"].ToString();

                if(!dr.IsNull("Longitude"))
                    address.Longitude = dr["Longitude"].ToString();

                // The column is read as text and turned into a bool by StringUtils.StringToBool.
                if(!dr.IsNull("DefaultShipmentAddress"))
                    address.DefaultShipmentAddress = StringUtils.StringToBool(dr["DefaultShipmentAddress"].ToString());
                  
                // Extended data is filled after every column has been copied, so Fill sees the Id
                // set above.
                new ExtendableObjectDataProvider<EntityAddress>(_currentDb).Fill(ref address);

                return address;
            }
            return null;
        }
        /// <summary>
        /// Loads one address by primary key. If GetDataRow yields null, GetFromDataRow returns
        /// null, and so does this method.
        /// </summary>
        public EntityAddress Get(int id)
        {
            DataRow dr;
            DbParameter[] parameters = new DbParameter[1];
            // MunicipalCode is selected so that GetFromDataRow can read it for an address loaded
            // by id.
            string SQLQUERY = @"SELECT  AddressType,
                                        EntityKeyId,
                                        AddressLine1,
                                        AddressLine2,
                                        PortNumber,
                                        Complement,
                                        Neighborhood,
                                        Reference,
                                        City,
                                        State,
                                        MunicipalCode,
                                        DeliveryRegionId,
                                        PostalCode,
                                        Country,
                                        Latitude,
                                        Longitude,
                                        SensitiveDataLevel,
                                        DefaultShipmentAddress 
                                    FROM EntityAddresses 
                                    WHERE Id = @p_id";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", id);

                dr = _currentDb.GetDataRow(SQLQUERY, parameters);

                // The id is passed on because the SELECT above does not return the Id column.
                return GetFromDataRow(dr, id);
            }
            catch (Exception ex)
            {
                // The exception is logged here and then thrown again to the caller.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes only Latitude and Longitude to the row whose Id matches, so any
        /// IEntityGeoLocalize can be used. No other column and no extended data is touched, and
        /// nothing checks whether a row matched.
        /// </summary>
        public void UpdateGeoCoordinates(IEntityGeoLocalize entityaddress)
        {
            DbParameter[] parameters = new DbParameter[3];

            string SQLQUERY = @"Update EntityAddresses
                                    Set 
                                        Latitude = @p_latitude, 
                                        Longitude = @p_longitude
                                    Where 
                                        Id = @p_id ;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", entityaddress.Id);
                parameters[1] = _currentDb.CreateParameter("@p_latitude", entityaddress.Latitude);
                parameters[2] = _currentDb.CreateParameter("@p_longitude", entityaddress.Longitude);

                _currentDb.ExecuteCommand(SQLQUERY, parameters);

            }
            catch(Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Finds an existing row equal to the address on every column in the WHERE clause and
        /// returns its Id, or -1 when there is none. MunicipalCode, Latitude, Longitude and
        /// DefaultShipmentAddress are not compared, so two addresses that differ only in those
        /// fields count as the same address.
        /// </summary>
        public int Exists(EntityAddress address)
        {
            DataRow datarow;

            string query = @"SELECT 
                    Id 
                    FROM EntityAddresses WHERE
                       AddressType = @p_addressType AND
                       EntityKeyId = @p_entityKeyId AND
                       AddressLine1 = @p_addressLine1 AND
                       AddressLine2 = @p_addressLine2 AND
                       portNumber = @p_portNumber AND
                       Complement = @p_complement AND
                       Neighborhood = @p_neighborhood AND
                       Reference = @p_reference AND
                       State = @p_state AND
                       DeliveryRegionId = @p_deliveryRegionId AND
                       City = @p_city AND
                       PostalCode = @p_postalCode AND
                       Country = @p_country AND
                       SensitiveDataLevel = @p_sensitiveDataLevel ";

            try
            {
                // SensitiveDataLevel is cast to int here just as in GetParameters, so the
                // comparison uses the same integer form that Save stores.
                DbParameter[] parameters = new DbParameter[]{ _currentDb.CreateParameter("@p_addressType", address.AddressType),
                                                              _currentDb.CreateParameter("@p_entityKeyId", address.EntityKeyId),
                                                              _currentDb.CreateParameter("@p_addressLine1", address.AddressLine1),
                                                              _currentDb.CreateParameter("@p_addressLine2", address.AddressLine2),
                                                              _currentDb.CreateParameter("@p_portNumber", address.PortNumber),
                                                              _currentDb.CreateParameter("@p_complement", address.Complement),
                                                              _currentDb.CreateParameter("@p_neighborhood", address.Neighborhood),
                                                              _currentDb.CreateParameter("@p_reference", address.Reference),
                                                              _currentDb.CreateParameter("@p_state", address.State),
                                                              _currentDb.CreateParameter("@p_deliveryRegionId", address.DeliveryRegionId),
                                                              _currentDb.CreateParameter("@p_city", address.City),
                                                              _currentDb.CreateParameter("@p_postalCode", address.PostalCode),
                                                              _currentDb.CreateParameter("@p_country", address.Country),
                                                              _currentDb.CreateParameter("@p_sensitiveDataLevel", (int)address.SensitiveDataLevel)
                                                            };
                datarow = _currentDb.GetDataRow(query, parameters);

                // The Id comes from the first row GetDataRow returns, and -1 is the not-found
                // result.
                if(datarow != null)
                    return Convert.ToInt32(datarow["Id"]);

                return -1;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // A bare throw rethrows the original exception with its stack trace kept.
                throw;
            }
        }        
        /// <summary>
        /// Loads every address. The query is SELECT *, so GetFromDataRow finds the Id column in
        /// each row and reads Id from it.
        /// </summary>
        public List<EntityAddress> GetAll()
        {
            try
            {
                System.Data.DataTable dt = _currentDb.GetDataTable("SELECT * FROM EntityAddresses");
                List<EntityAddress> list = new List<EntityAddress>();
                EntityAddress newEntity;
                ExtendableObjectDataProvider<EntityAddress> provider = new ExtendableObjectDataProvider<EntityAddress>(_currentDb);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    newEntity = GetFromDataRow(dr);
                    provider.Fill(ref newEntity);
                    list.Add(newEntity);
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns all addresses of a customer
        /// </summary>
        public List<EntityAddress> GetAllByCustomer(string customerKeyId)
        {
            // Returns the addresses whose EntityKeyId equals customerKeyId, or an empty list when
            // no row matches.
            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_entityKeyId", customerKeyId);

                string query = "SELECT  *  FROM EntityAddresses WHERE EntityKeyId = @p_entityKeyId";

                System.Data.DataTable dt = _currentDb.GetDataTable(query, parameters);
                List<EntityAddress> list = new List<EntityAddress>();
                EntityAddress newEntity;
                ExtendableObjectDataProvider<EntityAddress> provider = new ExtendableObjectDataProvider<EntityAddress>(_currentDb);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    newEntity = GetFromDataRow(dr);
                    provider.Fill(ref newEntity);
                    list.Add(newEntity);
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the main row first and then the entity's extended data. The method returns true
        /// when both calls complete and throws otherwise, so it never returns false.
        /// </summary>
        public bool Delete(EntityAddress Entity)
        {
            DbParameter[] parameters = new DbParameter[1];
            string SQLQUERY = @"DELETE from EntityAddresses WHERE
                                            Id = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);

                _currentDb.ExecuteCommand(SQLQUERY, parameters);

                // This call runs only if the DELETE above did not throw.
                new ExtendableObjectDataProvider<EntityAddress>(_currentDb).Delete(Entity);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// On insert, the new Id is read back as the insert's own id in the same command, so it is
        /// this row's id even when another caller inserts an address at the same time. Returns
        /// false and sets Id to 0 only when no row comes back.
        /// </summary>
        public bool Save(EntityAddress Entity, bool isNew)
        {
            string SQLQUERY;
            System.Data.DataRow datarow;

            // isNew alone decides between the INSERT and the UPDATE; neither branch checks whether
            // a row with this Id already exists.
            if (isNew)
            {
                try
                {
                    // The INSERT writes EntityType as a literal 0, and the UPDATE below never sets
                    // it. A second statement selecting the last inserted id is appended, using
                    // last_insert_rowid() for SQLite and LAST_INSERT_ID() for any other DbType.
                    SQLQUERY = @"INSERT INTO EntityAddresses
                                        (AddressType,
                                        EntityKeyId,
                                        AddressLine1,
                                        AddressLine2,
                                        PortNumber,
                                        Complement,
                                        Neighborhood,
                                        Reference,
                                        State,
                                        MunicipalCode,
                                        DeliveryRegionId,
                                        City,
                                        PostalCode,
                                        Country,
                                        SensitiveDataLevel,
                                        Latitude,
                                        Longitude,
                                        EntityType,
                                        DefaultShipmentAddress)
                            values(
                                        @p_addressType,
                                        @p_entityKeyId,
                                        @p_addressLine1,
                                        @p_addressLine2,
                                        @p_portNumber,
                                        @p_complement,
                                        @p_neighborhood,
                                        @p_reference,
                                        @p_state,
                                        @p_municipalCode,
                                        @p_deliveryRegionId,
                                        @p_city,
                                        @p_postalCode,
                                        @p_country,
                                        @p_sensitiveDataLevel,
                                        @p_latitude,
                                        @p_longitude,
                                        0,
                                        @p_defaultShipmentAddress);" +
                            (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "select last_insert_rowid();" : "select LAST_INSERT_ID();");

                    // GetParameters also supplies @p_id, which the INSERT never references, so one
                    // parameter set can serve both statements.
                    datarow = _currentDb.GetDataRow(SQLQUERY, GetParameters(Entity));                    

                    if (datarow != null)
                    {
                        // The new id is the first column of the returned row, and it is stored
                        // before the extended save so that extended data is keyed to the new row.
                        Entity.Id = Convert.ToInt32(datarow[0]);
                        // Both branches pass false to the extended save, whether or not the
                        // address itself is new.
                        new ExtendableObjectDataProvider<EntityAddress>(_currentDb).Save(Entity, false);
                        return true;
                    }
                    else
                    { 
                        Entity.Id = 0;
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }

            }
            else
            {
                try
                {
                    // The UPDATE matches on Id and returns true even when no row has that Id.
                    SQLQUERY = @"UPDATE EntityAddresses 
                                  SET 
                                       AddressType = @p_addressType,
                                        EntityKeyId = @p_entityKeyId,
                                        AddressLine1 = @p_addressLine1,
                                        AddressLine2 = @p_addressLine2,
                                        PortNumber = @p_portNumber,
                                        Complement = @p_complement,
                                        Neighborhood = @p_neighborhood,
                                        Reference = @p_reference,
                                        State = @p_state,
                                        MunicipalCode = @p_municipalCode,
                                        DeliveryRegionId = @p_deliveryRegionId,
                                        City = @p_city,
                                        PostalCode = @p_postalCode,
                                        Country = @p_country,
                                        SensitiveDataLevel = @p_sensitiveDataLevel,
                                        Latitude = @p_latitude,
                                        Longitude = @p_longitude,
                                        DefaultShipmentAddress = @p_defaultShipmentAddress
                                    WHERE
                                        Id = @p_id;";

                    _currentDb.ExecuteCommand(SQLQUERY, GetParameters(Entity));
                    new ExtendableObjectDataProvider<EntityAddress>(_currentDb).Save(Entity, false);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the parameters shared by the INSERT and the UPDATE in Save. Each name must match
        /// a placeholder in those statements, so a new column needs an entry here as well as in
        /// both queries.
        /// </summary>
        private DbParameter[] GetParameters(EntityAddress Entity)
        {
            DbParameter[] parameters = new DbParameter[]
            {    _currentDb.CreateParameter("@p_id", Entity.Id),
                 _currentDb.CreateParameter("@p_addressType", Entity.AddressType),
                 _currentDb.CreateParameter("@p_entityKeyId", Entity.EntityKeyId),
                 _currentDb.CreateParameter("@p_addressLine1", Entity.AddressLine1),
                 _currentDb.CreateParameter("@p_addressLine2", Entity.AddressLine2),
                 _currentDb.CreateParameter("@p_portNumber", Entity.PortNumber),
                 _currentDb.CreateParameter("@p_complement", Entity.Complement),
                 _currentDb.CreateParameter("@p_neighborhood", Entity.Neighborhood),
                 _currentDb.CreateParameter("@p_reference", Entity.Reference),
                 _currentDb.CreateParameter("@p_state", Entity.State),
                 _currentDb.CreateParameter("@p_municipalCode", Entity.MunicipalCode),
                 _currentDb.CreateParameter("@p_deliveryRegionId", Entity.DeliveryRegionId),
                 _currentDb.CreateParameter("@p_city", Entity.City),
                 _currentDb.CreateParameter("@p_postalCode", Entity.PostalCode),
                 _currentDb.CreateParameter("@p_country", Entity.Country),
                 _currentDb.CreateParameter("@p_sensitiveDataLevel", (int)Entity.SensitiveDataLevel),
                 _currentDb.CreateParameter("@p_latitude", Entity.Latitude),
                 _currentDb.CreateParameter("@p_longitude", Entity.Longitude),
                 _currentDb.CreateParameter("@p_defaultShipmentAddress", Entity.DefaultShipmentAddress)
            };
            return parameters;
        }

        /// <summary>
        /// A key that parses as an integer is loaded by id; for example "42" loads Id 42, while
        /// "abc" returns null without querying the database.
        /// </summary>
        public EntityAddress Get(string KeyId)
        {
            int id;
            if(int.TryParse(KeyId, out id))
                return Get(id);

            return null;
        }
    }
}
