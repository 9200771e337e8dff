using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Data.Providers;
using RalnoRa.Utils;
using System;
using System.Data;
using System.Data.Common;

namespace RalnoRa.Data {
    /// <summary>
    /// Reads and writes LoadUnloadPlace rows through the DbUniversal it was created with. It also
    /// keeps linked notes in step when that database is MySQL.
    /// </summary>
    public class LoadUnloadAddressProvider : IEntityProvider<LoadUnloadPlaceBE>, IEntityProvider<LoadUnloadPlaceBE, string>
    {
		//Custom class member variables area - start

		//Custom class member variables area - end
		#region Properties

        private DbUniversal _currentDb;

        #endregion

        public LoadUnloadAddressProvider()
        {
            // With no context given, the provider is bound to whichever database is current at
            // construction. Later changes to Db.CurrentDatabase do not affect this instance.
            _currentDb = Db.CurrentDatabase;
        }

        public LoadUnloadAddressProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #region ILoadUnloadAddressProvider Members

        /// <summary>
        /// Returns the place whose Id equals KeyId, or null when no row matches. A column that is
        /// DBNull leaves the matching property at its default.
        /// </summary>
        public LoadUnloadPlaceBE Get(string KeyId)
        {
			//Custom Get procedure code area - start
			//Custom Get procedure code area - end

            LoadUnloadPlaceBE loadUnloadPlace;
            DataRow dRow;
            DbParameter[] colParams = new DbParameter[1];
			
            string query = @"Select
		        Id,
		        Description,
		        SyncStamp,
		        City,
		        PostalCode,
		        Country,
		        WarehouseId,
		        Latitude,
		        Longitude
            From LoadUnloadPlace
		    Where
		        Id = @p_id;";

            try
            {
				//Custom Get procedure code before row load - start
				//Custom Get procedure code before row load - end

                colParams[0] = _currentDb.CreateParameter("@p_id", KeyId);

                dRow = _currentDb.GetDataRow(query, colParams);

			    if( dRow != null)
			    {
                    // création de l'objet
                    loadUnloadPlace = new LoadUnloadPlaceBE();

					//Custom Get procedure code before columns load - start
					//Custom Get procedure code before columns load - end

                    if (!dRow.IsNull("Id")){
                        // Id and WarehouseId go through a string conversion to Int32, so a value
                        // that is not an integer throws. The error is logged and rethrown.
                        loadUnloadPlace.Id = Convert.ToInt32(dRow["Id"].ToString());
                    }
                    if (!dRow.IsNull("Description")){
                        loadUnloadPlace.Description = dRow["Description"].ToString();
                    }
                    if (!dRow.IsNull("SyncStamp")){
                        // SyncStamp is parsed from the culture-dependent text form of the column
                        // value.
                        loadUnloadPlace.SyncStamp = Convert.ToDateTime(dRow["SyncStamp"].ToString());
                    }
                    if (!dRow.IsNull("City")){
                        loadUnloadPlace.City = dRow["City"].ToString();
                    }
                    if (!dRow.IsNull("PostalCode")){
                        loadUnloadPlace.PostalCode = dRow["PostalCode"].ToString();
                    }
                    if (!dRow.IsNull("Country")){
                        loadUnloadPlace.Country = dRow["Country"].ToString();
                    }
                    if (!dRow.IsNull("WarehouseId")){
                        loadUnloadPlace.WarehouseId = Convert.ToInt32(dRow["WarehouseId"].ToString());
                    }
                    if (!dRow.IsNull("Latitude")){
                        // Latitude and Longitude are kept as text exactly as stored, with no
                        // numeric parsing.
                        loadUnloadPlace.Latitude = dRow["Latitude"].ToString();
                    }
                    if (!dRow.IsNull("Longitude")){
                        loadUnloadPlace.Longitude = dRow["Longitude"].ToString();
                    }

					//Custom Get procedure code after columns load - start
					//Custom Get procedure code after columns load - end

					return loadUnloadPlace;
				}
				else
				{
                    //il mio non trovo nulla, se non si verifica un'eccezione 
					//Custom Get procedure code when no row is found - start
					//Custom Get procedure code when no row is found - end

					return null;
				}
            }
            catch(Exception e)
            {
                // Every failure is written to the log before being rethrown to the caller.
                Log.Write(e);
                throw e;
            }
        }
		 
        /// <summary>
        /// Returns every place, in the order the database yields them. The result is an empty list,
        /// never null, when the table has no rows or no table is returned. SyncStamp is not
        /// selected here, so entities from this method never carry it.
        /// </summary>
        public List<LoadUnloadPlaceBE>GetAll()
        {
			//Custom GetAll procedure code area - start
			//Custom GetAll procedure code area - end

			LoadUnloadPlaceBE loadUnloadPlace;
            List<LoadUnloadPlaceBE> LoadUnloadPlace = new List<LoadUnloadPlaceBE>();
            DataRow dRow;
            string query = @"Select
                    Id,
                    Description,
                    City,
                    PostalCode,
                    Country,
                    WarehouseId,
                    Latitude,
                    Longitude
                From LoadUnloadPlace;";

            try
            {
				//Custom GetAll procedure code before table load - start
				//Custom GetAll procedure code before table load - end

                DataTable dt = _currentDb.GetDataTable(query);

				// A null table gives the same empty list as a table with no rows.
				if( dt != null)
				{
					for (int rowCounter = 0; rowCounter < dt.Rows.Count; rowCounter++) {
                        //Custom GetAll procedure code at top of row loop - start
						//Custom GetAll procedure code at top of row loop - end

                        dRow = dt.Rows[rowCounter];

                        // creation de l'object
                        loadUnloadPlace = new LoadUnloadPlaceBE();

                            if(!dRow.IsNull("Id")){
                               loadUnloadPlace.Id =  Convert.ToInt32(dRow["Id"].ToString());
                            }
                            if(!dRow.IsNull("Description")){
                                loadUnloadPlace.Description = dRow["Description"].ToString();
                            }
                            if(!dRow.IsNull("City")){
                                loadUnloadPlace.City = dRow["City"].ToString();
                            }
                            if(!dRow.IsNull("PostalCode")){
                                loadUnloadPlace.PostalCode = dRow["PostalCode"].ToString();
                            }
                            if(!dRow.IsNull("Country")){
                                loadUnloadPlace.Country = dRow["Country"].ToString();
                            }
                            if(!dRow.IsNull("WarehouseId")){
                                loadUnloadPlace.WarehouseId = Convert.ToInt32(dRow["WarehouseId"].ToString());
                            }
                            if(!dRow.IsNull("Latitude")){
                                loadUnloadPlace.Latitude = dRow["Latitude"].ToString();
                            }
                            if(!dRow.IsNull("Longitude")){
                                loadUnloadPlace.Longitude = dRow["Longitude"].ToString();
                            }
                        //ajout à la liste
                        LoadUnloadPlace.Add(loadUnloadPlace);
                        //Custom GetAll procedure code at bottom of row loop - start
                        //Custom GetAll procedure code at bottom of row loop - end
                    }
					//Custom GetAll procedure code after table load - start
					//Custom GetAll procedure code after table load - end

					return LoadUnloadPlace;
				}
				else
				{
                    //Il mio nom renvoi aucune ligne, sinon soulevé une exception
					//Custom GetAll procedure code when no table is retrieved - start
					//Custom GetAll procedure code when no table is retrieved - end

					return LoadUnloadPlace;
				}
            }
            catch(Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }
		 
		

        public bool Delete(LoadUnloadPlaceBE loadUnloadPlace)
        {
			//Custom Delete procedure code area - start
			//Custom Delete procedure code area -  end

			DbParameter[] colParams = new DbParameter[1];
            string query = @"Delete from LoadUnloadPlace
		    Where
		        Id = @p_id;";
            
			try
            {
				//Custom Delete procedure code before parameters area - start
				//Custom Delete procedure code before parameters area -  end

                colParams[0] = _currentDb.CreateParameter("@p_id",loadUnloadPlace.Id);

				//Custom Delete procedure code before deletion command  - start
				//Custom Delete procedure code before deletion command  - end

                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // Effacer les notes liée
                    ExtendableObjectDataProvider<LoadUnloadPlaceBE> LoadUnloadPlaceBENotesProvider = new ExtendableObjectDataProvider<LoadUnloadPlaceBE>(_currentDb);
                    // On MySQL the linked notes are deleted before the row. If the row delete
                    // then fails, the notes are already gone. Other database types delete only the
                    // row.
                    LoadUnloadPlaceBENotesProvider.Delete(loadUnloadPlace);
                }
                // Deletion matches on Id alone, and true is returned even when no row had that Id.
                // Every failure is rethrown rather than reported as false.
                _currentDb.ExecuteCommand(query, colParams);

				//Custom Delete procedure code before return deletion success - start
				//Custom Delete procedure code before return deletion success - end
				return true;
            }
            catch(Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }
		 
		

        /// <summary>
        /// isNew alone decides between insert and update. The method does not check whether the Id
        /// already exists. It returns true on success, and any failure is thrown rather than
        /// returned as false.
        /// </summary>
        public bool Save(LoadUnloadPlaceBE Entity, bool isNew)
        {
			//Custom Save procedure code area - start
			//Custom Save procedure code area - end

            try
            {
				//Custom Save procedure code before update/insert section - start
				//Custom Save procedure code before update/insert section - end

                if ( isNew )
                {
					//Custom Save procedure code before insert - start
					//Custom Save procedure code before insert - end
                     Insert(Entity);
					//Custom Save procedure code after insert - begin
					//Custom Save procedure code after insert - end
                }
                else
                {
					//Custom Save procedure code before update - start
					//Custom Save procedure code before update - end
                    
                    Update(Entity);
                    
					//Custom Save procedure code after update - start
					//Custom Save procedure code after update - end
                }

				//Custom Save procedure code before return success - start
				//Custom Save procedure code before return success - end
				return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }
		 
		
		
        #endregion
		
        #region private method

        /// <summary>
        /// Inserts the place, then writes the Id from the returned row back onto the same object
        /// before any notes are saved.
        /// </summary>
        private void Insert(LoadUnloadPlaceBE loadUnloadPlace)
        {
			//Custom Insert procedure code area - start
			//Custom Insert procedure code area - end

            DbParameter[] colParams = new DbParameter[9];

            // requete
            string query = @"Insert into LoadUnloadPlace(
	        Description,
	        SyncStamp,
	        City,
	        PostalCode,
	        Country,
	        WarehouseId,
	        Latitude,
	        Longitude
            )values(
		    @p_description,
		    @p_syncStamp,
		    @p_city,
		    @p_postalCode,
		    @p_country,
		    @p_warehouseId,
		    @p_latitude,
		    @p_longitude
            );" + (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "select last_insert_rowid();" : "select LAST_INSERT_ID();");

            try
            {
				//Custom Insert procedure code before parameters area - start
				//Custom Insert procedure code before parameters area - end

                colParams[0] = _currentDb.CreateParameter("@p_id",loadUnloadPlace.Id);		//This value is not relevant for AutoIncrement Columns

                // The parameter names must match the placeholders in the query text. Only the
                // eight named columns are inserted, and Id is left to the database.
                colParams[1] = _currentDb.CreateParameter("@p_description",loadUnloadPlace.Description);
                // SyncStamp is always set to the current local time at insert and never taken from
                // the entity, so any SyncStamp the caller set is ignored.
                colParams[2] = _currentDb.CreateParameter("@p_syncStamp",DateTime.Now);
                colParams[3] = _currentDb.CreateParameter("@p_city",loadUnloadPlace.City);
                colParams[4] = _currentDb.CreateParameter("@p_postalCode",loadUnloadPlace.PostalCode);
                colParams[5] = _currentDb.CreateParameter("@p_country",loadUnloadPlace.Country);
                colParams[6] = _currentDb.CreateParameter("@p_warehouseId",loadUnloadPlace.WarehouseId);
                colParams[7] = _currentDb.CreateParameter("@p_latitude",loadUnloadPlace.Latitude);
                colParams[8] = _currentDb.CreateParameter("@p_longitude",loadUnloadPlace.Longitude);
				
				//Custom Insert procedure code before insertion command - start
				//Custom Insert procedure code before insertion command - end
 
                DataRow row = _currentDb.GetDataRow(query, colParams);

                if(row != null)
                {
                        // The insert batch ends with a select of the Id generated on this
                        // connection by the insert, so the first
                        // column of the returned row is written back onto the entity. If no row
                        // comes back, the entity keeps the Id it had before the insert.
                        loadUnloadPlace.Id = Convert.ToInt32(row[0]);
                }

                // Notes are saved only when the database is MySQL, and only after the Id has
                // been written back, so the notes are keyed to the new row rather than to the Id
                // the entity arrived with.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // Enregistrer les notes
                    ExtendableObjectDataProvider<LoadUnloadPlaceBE> LoadUnloadPlaceBENotesProvider = new ExtendableObjectDataProvider<LoadUnloadPlaceBE>(_currentDb);
                    LoadUnloadPlaceBENotesProvider.Save(loadUnloadPlace, false);
                }


				//Custom Insert procedure code after insert - start
				//Custom Insert procedure code after insert - end
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

        /// <summary>
        /// Overwrites every stored column of the row with this Id. A null property on the entity is
        /// passed through as the new value.
        /// </summary>
        private void Update(LoadUnloadPlaceBE loadUnloadPlace)
        {
			//Custom Update procedure code area - start
			//Custom Update procedure code area - end
			
            DbParameter[] colParams = new DbParameter[9];
			
			// requete
            string query = @"Update LoadUnloadPlace
            Set
		        Description=@p_description,
		        SyncStamp=@p_syncStamp,
		        City=@p_city,
		        PostalCode=@p_postalCode,
		        Country=@p_country,
		        WarehouseId=@p_warehouseId,
		        Latitude=@p_latitude,
		        Longitude=@p_longitude
		    Where
		        Id = @p_id;";					
		
			try
            {
				//Custom Update procedure code before parameters area - start
				//Custom Update procedure code before parameters area - end

				colParams[0] = _currentDb.CreateParameter("@p_id",loadUnloadPlace.Id);

                colParams[1] = _currentDb.CreateParameter("@p_description",loadUnloadPlace.Description);
                // As on insert, SyncStamp is reset to the current local time on every update,
                // whatever the entity holds.
                colParams[2] = _currentDb.CreateParameter("@p_syncStamp",DateTime.Now);
                colParams[3] = _currentDb.CreateParameter("@p_city",loadUnloadPlace.City);
                colParams[4] = _currentDb.CreateParameter("@p_postalCode",loadUnloadPlace.PostalCode);
                colParams[5] = _currentDb.CreateParameter("@p_country",loadUnloadPlace.Country);
                colParams[6] = _currentDb.CreateParameter("@p_warehouseId",loadUnloadPlace.WarehouseId);
                colParams[7] = _currentDb.CreateParameter("@p_latitude",loadUnloadPlace.Latitude);
                colParams[8] = _currentDb.CreateParameter("@p_longitude",loadUnloadPlace.Longitude);
                
                 // On MySQL the notes are saved before the row itself is updated. If the update
                 // command then throws, the notes stay saved while the row keeps its old values.
                 if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // Enregistrer les notes
                    ExtendableObjectDataProvider<LoadUnloadPlaceBE> LoadUnloadPlaceBENotesProvider = new ExtendableObjectDataProvider<LoadUnloadPlaceBE>(_currentDb);
                    LoadUnloadPlaceBENotesProvider.Save(loadUnloadPlace, false);
                }
				
				//Custom Update procedure code before update command - start
				//Custom Update procedure code before update command - end

                _currentDb.ExecuteCommand(query, colParams);
				
				//Custom Update procedure code after update - start
				//Custom Update procedure code after update - end
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

		
		

        #endregion

        /// <summary>
        /// Changes only Latitude and Longitude for the given Id and leaves SyncStamp untouched,
        /// unlike Update. If no row has that Id, nothing changes and no error is raised.
        /// </summary>
        public void UpdateGeoCoordinates(IEntityGeoLocalize loadUnloadPlace)
        {
			//Custom UpdateGeoCoordinates procedure code area - start
			//Custom UpdateGeoCoordinates procedure code area - end
			
            DbParameter[] colParams = new DbParameter[3];
			
            // requete
            string query = @"Update LoadUnloadPlace 
                             Set  
                                  Latitude = @p_latitude,
		                          Longitude = @p_longitude
                              Where  
                                  Id = @p_id ;";		
		
			try
            {
				//Custom UpdateGeoCoordinates procedure code before parameters area - start
				//Custom UpdateGeoCoordinates procedure code before parameters area - end
            
                colParams[0] = _currentDb.CreateParameter("@p_id",loadUnloadPlace.Id);
                colParams[1] = _currentDb.CreateParameter("@p_latitude",loadUnloadPlace.Latitude);
                colParams[2] = _currentDb.CreateParameter("@p_longitude",loadUnloadPlace.Longitude);
                
                // No notes are saved here on any database type.
                _currentDb.ExecuteCommand(query, colParams);
                
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }
    }
}
