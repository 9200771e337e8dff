/*
 * Reads and writes rows of the CustomersContacts table as EntityContactsBE objects, together with
 * the extendable attributes handled by ExtendableObjectDataProvider, all through one DbUniversal
 * handle. Each reader runs a parameterized select, copies the non-null columns onto a fresh
 * EntityContactsBE, and then hands that object to the extendable provider's Fill before returning
 * it or adding it to a list. Writes go through Save, which picks Insert or Update from the
 * caller's isNew flag; Delete and UpdateGeoCoordinates each act on one row chosen by Id. The
 * lookups by type and by key id log errors and return null, while the other public methods log and
 * rethrow.
 */
using RalnoRa.Utils;
using RalnoRa.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;


namespace RalnoRa.Data
{
    /// <summary>
    /// This class handle all persistence operations for the EntityContactsBE object.
    /// </summary>
    public class EntityContactsProvider 
    {
        /// <summary>
        /// The one database handle for this provider. It is set only by a constructor and is passed
        /// to every query and to each ExtendableObjectDataProvider created here, so contact rows
        /// and their extendable attributes always go to the same database object.
        /// </summary>
        private DbUniversal _currentDb;
        /// <summary>
        /// Takes whatever Db.CurrentDatabase holds at construction time and keeps that reference.
        /// If that property later returns a different database, this instance still uses the one it
        /// captured.
        /// </summary>
        public EntityContactsProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given handle instead of the current database, so a caller can point the
        /// provider at another connection. A null context is stored as is, and the first method
        /// that uses it fails with a NullReferenceException.
        /// </summary>
        public EntityContactsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #region MySQL Access Methods
        /// <summary>
		/// Get the last inserted id from the EntityContactsBE table
		/// </summary>
		/// <returns>The last id</returns>
		public int EntityContactsSelectId() 
        {
            DataRow dr = null;
			// Max(Id) gives the highest Id in the table when the query runs, not an Id tied to any
			// particular insert. On an empty table it still yields a single row, holding NULL.
			const string sql = 
				"Select         Max(Id) as Id     From CustomersContacts;";
						
			try 
            {
				dr = _currentDb.GetDataRow(sql);

				// A missing row is handled the same way as an empty table, so both cases return 0.
				if (dr!=null) 
                {
					int result = 0;
                    
                    // The value is read through its string form and parsed. For example, a stored
                    // 42 becomes "42" and then 42, while the NULL from an empty table skips this
                    // line and leaves result at 0.
                    if (!dr.IsNull("Id")) result =  Convert.ToInt32(dr["Id"].ToString());
					
					return result;
				}
				else return 0;
			}
            catch (Exception exc) 
            {
				// Logs the exception, then passes it on so the caller still sees the failure.
				Log.Write(exc);
				throw exc;
			}
		}

		/// <summary>
		/// Populates an EntityContactsBE for the specific id
		/// </summary>
		/// <param name="id"></param>
		/// <returns>An Entity for the id or null if not exists</returns>
		public EntityContactsBE Get(int id) {
			EntityContactsBE entityContact;
			
			// Selects the same columns as the list readers. Every name checked with IsNull below
			// must appear in this select, because DataRow throws for a column name that is missing
			// from the result.
			const string sql = 
				"Select         Id, CustomerKeyId, Name, Sex, BirthDate, Address, Phone1, Phone2, MobilePhone1, MobilePhone2, MobilePhone3    , Email1, Email2, Email3, Obs, Title, PostalCode, State, Position, FaceBook, LinkedIn, Skype, Latitude, Longitude, PicturePath, EntityType, PictureId, ThumbId, SensitiveDataLevel, EntityConsentmentStatus, IdNumber    From CustomersContacts    Where        Id = @p_id;";

			try 
            {
                // The id is sent as a parameter rather than being spliced into the SQL text.
                DbParameter[] parameters = { this._currentDb.CreateParameter("@p_id", id) };
                DataRow dr = _currentDb.GetDataRow(sql, parameters);

				// A null row is taken to mean that no contact has this id, and the method returns
				// null in that case.
				if (dr!=null) 
                {

					// Each property keeps its EntityContactsBE default unless its column is
					// non-NULL, so a NULL column leaves that default in place.
					entityContact = new EntityContactsBE();
                    // Parsing goes through text. For example, "7" becomes 7, and non-numeric text
                    // throws FormatException, which is logged and rethrown below.
                    if (!dr.IsNull("Id")) entityContact.Id = Convert.ToInt32(dr["Id"].ToString());
                    if (!dr.IsNull("CustomerKeyId")) entityContact.EntityKeyId = dr["CustomerKeyId"].ToString();
                    if (!dr.IsNull("Name")) entityContact.Name = dr["Name"].ToString();
                    // Sex is decoded by DbUtil.GetBoolean, which receives the database type
                    // together with the raw column value.
                    if (!dr.IsNull("Sex")) entityContact.Sex = DbUtil.GetBoolean(_currentDb.DbType, dr["Sex"]);
                    // BirthDate passes through its string form, which Convert.ToDateTime parses
                    // using the current culture's date rules.
                    if (!dr.IsNull("BirthDate")) entityContact.BirthDate = Convert.ToDateTime(dr["BirthDate"].ToString());
                    if (!dr.IsNull("Address")) entityContact.Address = dr["Address"].ToString();
                    if (!dr.IsNull("Phone1")) entityContact.Phone1 = dr["Phone1"].ToString();
                    if (!dr.IsNull("Phone2")) entityContact.Phone2 = dr["Phone2"].ToString();
                    if (!dr.IsNull("MobilePhone1")) entityContact.MobilePhone1 = dr["MobilePhone1"].ToString();
                    if (!dr.IsNull("MobilePhone2")) entityContact.MobilePhone2 = dr["MobilePhone2"].ToString();
                    if (!dr.IsNull("MobilePhone3")) entityContact.MobilePhone3 = dr["MobilePhone3"].ToString();
                    if (!dr.IsNull("Email1")) entityContact.Email1 = dr["Email1"].ToString();
                    if (!dr.IsNull("Email2")) entityContact.Email2 = dr["Email2"].ToString();
                    if (!dr.IsNull("Email3")) entityContact.Email3 = dr["Email3"].ToString();
                    if (!dr.IsNull("Obs")) entityContact.Obs = dr["Obs"].ToString();
                    if (!dr.IsNull("Title")) entityContact.Title = dr["Title"].ToString();
                    if (!dr.IsNull("PostalCode")) entityContact.PostalCode = dr["PostalCode"].ToString();
                    if (!dr.IsNull("State")) entityContact.State = dr["State"].ToString();
                    if (!dr.IsNull("Position")) entityContact.Position = dr["Position"].ToString();
                    if (!dr.IsNull("FaceBook")) entityContact.FaceBook = dr["FaceBook"].ToString();
                    if (!dr.IsNull("LinkedIn")) entityContact.LinkedIn = dr["LinkedIn"].ToString();
                    if (!dr.IsNull("Skype")) entityContact.Skype = dr["Skype"].ToString();
                    // Get and the list readers all read PicturePath, so an update writes back the
                    // stored value.
                    if (!dr.IsNull("PicturePath")) entityContact.PicturePath = dr["PicturePath"].ToString();
                    // The stored integer is cast straight to EntityContactType. A number that has
                    // no named member still casts without error.
                    if (!dr.IsNull("EntityType")) entityContact.EntityType = (EntityContactType)Convert.ToInt32(dr["EntityType"]);
                    // Both checks are needed. A non-NULL column can still hold empty text, which
                    // leaves PictureId at its default, while any other text must parse as a Guid
                    // or the Guid constructor throws.
                    if (!dr.IsNull("PictureId"))
                        if (!String.IsNullOrEmpty(dr["PictureId"].ToString()))
                            entityContact.PictureId = new Guid(dr["PictureId"].ToString());
                    // ThumbId follows the same two-step rule as PictureId: empty text is skipped,
                    // and any other text must be a valid Guid.
                    if (!dr.IsNull("ThumbId"))
                        if (!String.IsNullOrEmpty(dr["ThumbId"].ToString()))
                            entityContact.ThumbId = new Guid(dr["ThumbId"].ToString());

                    // The stored integer is passed through
                    // Framework.SensitiveDataManager.VerifyLevelFromDB with true before the cast
                    // to Bitwise. The property therefore holds what that method returns, which may
                    // differ from the raw column value.
                    if (!dr.IsNull("SensitiveDataLevel")) entityContact.SensitiveDataLevel = (Bitwise)Framework.SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dr["SensitiveDataLevel"].ToString()), true);
                    if (!dr.IsNull("Latitude")) entityContact.Latitude = dr["Latitude"].ToString();
                    if (!dr.IsNull("Longitude")) entityContact.Longitude = dr["Longitude"].ToString();

                    // The value is read as text, parsed to int and cast to EntityConsentmentState,
                    // the same way every reader in this class does it.
                    if (!dr.IsNull("EntityConsentmentStatus")) entityContact.EntityConsentmentStatus = (EntityConsentmentState)Convert.ToInt32(dr["EntityConsentmentStatus"].ToString());
                    if (!dr.IsNull("IdNumber")) entityContact.IdNumber = dr["IdNumber"].ToString();

                    //POPULATE EXTENDABLE ATTRIBUTES
                    Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
                    // Fill runs only after every column has been copied, and it takes the variable
                    // by ref. Whatever reference it leaves in entityContact is the one returned.
                    exObjDataProvider.Fill(ref entityContact);

					return entityContact;
				}

				return null;
			}
            catch (Exception exc) 
            {
				// Logs and rethrows. Unlike the two lookups in the Custom region, this method
				// never turns an error into a null result.
				Log.Write(exc);
				throw exc;
			}
		}
        /// <summary>
        /// Get all entries from the EntityContactsBE table
        /// </summary>
        /// <returns>A list containing all the EntityContactsBEs stored</returns>
        public List<EntityContactsBE> GetAll() 
        {

            try 
            {
                List<EntityContactsBE> entityContacts = new List<EntityContactsBE>();

                // There is no Where clause, so every contact row is loaded, and each row gets its
                // own extendable-attribute Fill call.
                const string sql =
					"Select " +
					"		Id, CustomerKeyId, Name, Sex, BirthDate, Address, Phone1, Phone2, MobilePhone1, MobilePhone2, MobilePhone3" +
					"	, Email1, Email2, Email3, Obs, Title, PostalCode, State, Position, FaceBook, LinkedIn, Skype, EntityType, PicturePath, PictureId, ThumbId, SensitiveDataLevel, " +
                    "     Latitude, Longitude, EntityConsentmentStatus, IdNumber " +
					"	From CustomersContacts;";

				// An empty table yields zero rows, which skips the loop and returns an empty list,
				// so a successful call never returns null.
				DataTable dt = _currentDb.GetDataTable(sql);
				// One extendable provider is built before the loop and reused for every row.
				Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
				for (int i = 0; i < dt.Rows.Count; i++) 
                {
					// A new object is created for each row, so values from one row cannot carry
					// over into the next.
					EntityContactsBE entityContact = new EntityContactsBE();
					DataRow dr = dt.Rows[i];
                    // As in Get, the Id is parsed from text, and a value that cannot be parsed
                    // aborts the whole list.
                    if (!dr.IsNull("Id")) entityContact.Id = Convert.ToInt32(dr["Id"].ToString());
                    if (!dr.IsNull("CustomerKeyId")) entityContact.EntityKeyId = dr["CustomerKeyId"].ToString();
                    if (!dr.IsNull("Name")) entityContact.Name = dr["Name"].ToString();
                    if (!dr.IsNull("Sex")) entityContact.Sex = DbUtil.GetBoolean(dr["Sex"]);
                    if (!dr.IsNull("BirthDate")) entityContact.BirthDate = Convert.ToDateTime(dr["BirthDate"].ToString());
                    if (!dr.IsNull("Address")) entityContact.Address = dr["Address"].ToString();
                    if (!dr.IsNull("Phone1")) entityContact.Phone1 = dr["Phone1"].ToString();
                    if (!dr.IsNull("Phone2")) entityContact.Phone2 = dr["Phone2"].ToString();
                    if (!dr.IsNull("MobilePhone1")) entityContact.MobilePhone1 = dr["MobilePhone1"].ToString();
                    if (!dr.IsNull("MobilePhone2")) entityContact.MobilePhone2 = dr["MobilePhone2"].ToString();
                    if (!dr.IsNull("MobilePhone3")) entityContact.MobilePhone3 = dr["MobilePhone3"].ToString();
                    if (!dr.IsNull("Email1")) entityContact.Email1 = dr["Email1"].ToString();
                    if (!dr.IsNull("Email2")) entityContact.Email2 = dr["Email2"].ToString();
                    if (!dr.IsNull("Email3")) entityContact.Email3 = dr["Email3"].ToString();
                    if (!dr.IsNull("Obs")) entityContact.Obs = dr["Obs"].ToString();
                    if (!dr.IsNull("Title")) entityContact.Title = dr["Title"].ToString();
                    if (!dr.IsNull("PostalCode")) entityContact.PostalCode = dr["PostalCode"].ToString();
                    if (!dr.IsNull("State")) entityContact.State = dr["State"].ToString();
                    if (!dr.IsNull("Position")) entityContact.Position = dr["Position"].ToString();
                    if (!dr.IsNull("FaceBook")) entityContact.FaceBook = dr["FaceBook"].ToString();
                    if (!dr.IsNull("LinkedIn")) entityContact.LinkedIn = dr["LinkedIn"].ToString();
                    if (!dr.IsNull("Skype")) entityContact.Skype = dr["Skype"].ToString();
                    // GetAll, Get and GetEntityContactsByEntityKeyId select EntityType; the type
                    // filter reader sets it from its argument.
                    if (!dr.IsNull("EntityType")) entityContact.EntityType = (EntityContactType)Convert.ToInt32(dr["EntityType"]);
                    // PicturePath is copied when present, so a later Update writes the same stored
                    // path back.
                    if (!dr.IsNull("PicturePath")) entityContact.PicturePath = dr["PicturePath"].ToString();
                    // Empty text leaves PictureId at its default; any other text must be a valid
                    // Guid.
                    if (!dr.IsNull("PictureId"))
                        if (!string.IsNullOrEmpty(dr["PictureId"].ToString()))
                            entityContact.PictureId = new Guid(dr["PictureId"].ToString());
                    if (!dr.IsNull("ThumbId"))
                        if (!string.IsNullOrEmpty(dr["ThumbId"].ToString()))
                            entityContact.ThumbId = new Guid(dr["ThumbId"].ToString());
                    // The level is passed through VerifyLevelFromDB exactly as in Get, so all the
                    // readers return the same level for the same stored value.
                    if (!dr.IsNull("SensitiveDataLevel")) entityContact.SensitiveDataLevel = (Bitwise)Framework.SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dr["SensitiveDataLevel"].ToString()), true);
                    if (!dr.IsNull("Latitude")) entityContact.Latitude = dr["Latitude"].ToString();
                    if (!dr.IsNull("Longitude")) entityContact.Longitude = dr["Longitude"].ToString();

                    if (!dr.IsNull("EntityConsentmentStatus")) entityContact.EntityConsentmentStatus = (EntityConsentmentState)Convert.ToInt32(dr["EntityConsentmentStatus"].ToString());
                    if (!dr.IsNull("IdNumber")) entityContact.IdNumber = dr["IdNumber"].ToString();

					// Fill must run before Add, because it takes the variable by ref and Add
					// stores whatever that variable holds afterwards.
					exObjDataProvider.Fill(ref entityContact);

                    entityContacts.Add(entityContact);
                }

                return entityContacts;
            }
            catch (Exception exc) 
            {
                // Logs the exception text and rethrows. A failure in any single row fails the
                // whole call, so no partial list is ever returned.
                Log.Write(exc.ToString());
                throw exc;
            }
        }
        
        /// <summary>
        /// Delete from the specific entityContact
        /// </summary>
        /// <param name="entityContact">An EntityContactsBE objetc</param>
        public bool Delete(RalnoRa.Entities.EntityContactsBE entityContact) {

            // Only entityContact.Id is used by the row delete; all other fields are ignored here.
            // The extendable delete below receives the whole object.
            const string sql =
                "Delete from CustomersContacts" +
                "    Where" +
                "        Id = @p_id;";

			try 
            {
                // The id is sent as a parameter, so a contact whose Id is still 0 deletes whatever
                // row, if any, has Id 0.
                DbParameter[] parameters ={  
                    this._currentDb.CreateParameter("@p_id", entityContact.Id) 
				};
                // The command's result is not checked, so an Id that matches no row still goes on
                // to the extendable delete and returns true.
                _currentDb.ExecuteCommand(sql, parameters);

				// Handle Extendable Attributes
				Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
				// The contact row is deleted first and its extendable attributes second, as two
				// separate calls with no transaction opened here. If this second call throws, the
				// row delete has already been issued.
				exObjDataProvider.Delete(entityContact);

				// Returns true on every path that does not throw; failures arrive as exceptions,
				// not as false.
				return true;


            }
            catch (Exception exc) 
            {
                Log.Write(exc);
                throw exc;
            }
        }
        
        /// <summary>
        /// Routes the save operation to an Insert or Update depending on the isNew flag
        /// </summary>
        /// <param name="Entity">An EntityContactsBE object</param>
        /// <param name="isNew">Save as a new or persist changes</param>
        public int Save(EntityContactsBE Entity, bool isNew)
        {
            try
            {
                // isNew alone chooses the path. True inserts and returns the new Id; false updates
                // the row matching entityContact.Id and returns ExecuteCommand's result. Passing
                // true for a contact that is already stored inserts another row with a new Id.
                return (isNew) ? Insert(Entity) : Update(Entity);
            }
            catch (Exception exc) 
            {
                // Insert and Update do not log, so this is where their failures are written to the
                // log before being rethrown.
                Log.Write(exc);
                throw exc;
            }
        }
        
		/// <summary>
        /// Inserts the contents of an EntityContactsBE into a new entry in the EntityContactsBE table
        /// </summary>
        /// <param name="entityContact">An EntityContactsBE object</param>
        private int Insert(EntityContactsBE entityContact) 
        {


            // Id is not in the column list, because the database assigns it and the statement read
            // back below returns it. SyncStamp comes from the clock at save time, not from the
            // entity.
            const string sql =
                "Insert into CustomersContacts(" +
                "    CustomerKeyId, Name, Sex, BirthDate, Address, Phone1, Phone2, MobilePhone1, MobilePhone2, MobilePhone3" +
                "    , Email1, Email2, Email3, Obs, Title, PostalCode, State, Position, SyncStamp, FaceBook, LinkedIn, Skype, PicturePath, EntityType, PictureId, ThumbId, SensitiveDataLevel, " +
                "    Latitude, Longitude, EntityConsentmentStatus, IdNumber " +
                ")" +
                "values(" +
                "    @p_customerKeyId, @p_name, @p_sex, @p_birthDate, @p_address, @p_phone1, @p_phone2, @p_mobilePhone1, @p_mobilePhone2" +
                "    , @p_mobilePhone3, @p_email1, @p_email2, @p_email3, @p_obs, @p_title, @p_postalCode, @p_state, @p_position, @p_syncStamp, @p_faceBook, @p_linkedIn, @p_skype, @p_picturePath, @p_entityType, @p_pictureId, @p_thumbId, @p_sensitiveDataLevel, @p_latitude, @p_longitude, @p_entityConsentmentStatus, @p_idNumber " +
                "    );";

			try 
            {
				// Each name must match an @p_ placeholder in the SQL. SensitiveDataLevel is sent
				// as its int value, and SyncStamp as the local DateTime.Now.
				DbParameter[] parameters ={  
                    this._currentDb.CreateParameter("@p_id", entityContact.Id), 
                    this._currentDb.CreateParameter("@p_customerKeyId", entityContact.EntityKeyId), 
                    this._currentDb.CreateParameter("@p_name", entityContact.Name), 
                    this._currentDb.CreateParameter("@p_sex", entityContact.Sex), 
                    this._currentDb.CreateParameter("@p_birthDate", entityContact.BirthDate), 
                    this._currentDb.CreateParameter("@p_address", entityContact.Address), 
                    this._currentDb.CreateParameter("@p_phone1", entityContact.Phone1), 
                    this._currentDb.CreateParameter("@p_phone2", entityContact.Phone2), 
                    this._currentDb.CreateParameter("@p_mobilePhone1", entityContact.MobilePhone1), 
                    this._currentDb.CreateParameter("@p_mobilePhone2", entityContact.MobilePhone2), 
                    this._currentDb.CreateParameter("@p_mobilePhone3", entityContact.MobilePhone3), 
                    this._currentDb.CreateParameter("@p_email1", entityContact.Email1), 
                    this._currentDb.CreateParameter("@p_email2", entityContact.Email2), 
                    this._currentDb.CreateParameter("@p_email3", entityContact.Email3), 
                    this._currentDb.CreateParameter("@p_obs", entityContact.Obs), 
                    this._currentDb.CreateParameter("@p_title", entityContact.Title), 
                    this._currentDb.CreateParameter("@p_postalCode", entityContact.PostalCode), 
                    this._currentDb.CreateParameter("@p_state", entityContact.State), 
                    this._currentDb.CreateParameter("@p_position", entityContact.Position), 
                    this._currentDb.CreateParameter("@p_syncStamp", DateTime.Now), 
                    this._currentDb.CreateParameter("@p_faceBook", entityContact.FaceBook), 
                    this._currentDb.CreateParameter("@p_linkedIn", entityContact.LinkedIn), 
                    this._currentDb.CreateParameter("@p_skype", entityContact.Skype), 
                    this._currentDb.CreateParameter("@p_picturePath", entityContact.PicturePath), 
                    this._currentDb.CreateParameter("@p_entityType", entityContact.EntityType), 
                    this._currentDb.CreateParameter("@p_pictureId", entityContact.PictureId), 
                    this._currentDb.CreateParameter("@p_thumbId", entityContact.ThumbId), 
                    this._currentDb.CreateParameter("@p_sensitiveDataLevel", (int)entityContact.SensitiveDataLevel), 
                    this._currentDb.CreateParameter("@p_latitude", entityContact.Latitude), 
                    this._currentDb.CreateParameter("@p_longitude", entityContact.Longitude), 
                    this._currentDb.CreateParameter("@p_entityConsentmentStatus", entityContact.EntityConsentmentStatus),
                    this._currentDb.CreateParameter("@p_idNumber", entityContact.IdNumber)
				};
                // The new id is read in the same command as the insert, so it is this row's id
                // even when another caller inserts a contact at the same time.
                entityContact.Id = Convert.ToInt32(_currentDb.ExecuteScalarCommand(sql + (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "SELECT last_insert_rowid();" : "SELECT LAST_INSERT_ID();"), parameters));

				//Attach Extendable Atributes
				Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
				// Runs only after Id has been set from the database, so the extendable provider's
				// Save receives the contact with its new id.
				exObjDataProvider.Save(entityContact, false);

                // Returns the same Id that was just stored on the entity, so the caller's object
                // and the return value agree.
                return entityContact.Id;
            }
            catch (Exception exc) 
            {
                // Rethrown without logging; Save, the only caller, does the logging.
                throw exc;
            }
        }

        /// <summary>
        /// Updates an EntityContactsBE
        /// </summary>
        /// <param name="entityContact">An EntityContactsBE object with updated properties</param>
        private int Update(EntityContactsBE entityContact) 
        {

            // Writes the entity's current value into every listed column, whether it changed or
            // not, on the row chosen by Id alone. SyncStamp is reset to the current local time on
            // each update.
            const string sql =
                "Update CustomersContacts" +
                "    Set" +
                "        CustomerKeyId = @p_customerKeyId, Name = @p_name, Sex = @p_sex, BirthDate = @p_birthDate, Address = @p_address" +
                "        , Phone1 = @p_phone1, Phone2 = @p_phone2, MobilePhone1 = @p_mobilePhone1, MobilePhone2 = @p_mobilePhone2" +
                "        , MobilePhone3 = @p_mobilePhone3, Email1 = @p_email1, Email2 = @p_email2, Email3 = @p_email3" +
                "        , Obs = @p_obs, Title = @p_title, PostalCode = @p_postalCode, State = @p_state, Position = @p_position, FaceBook = @p_faceBook, LinkedIn = @p_linkedIn, Skype = @p_skype" +
                "        , SyncStamp = @p_syncStamp, PicturePath = @p_picturePath, EntityType = @p_entityType, PictureId = @p_pictureId, ThumbId = @p_thumbId, SensitiveDataLevel = @p_sensitiveDataLevel, " +
                "          Latitude = @p_latitude, Longitude = @p_longitude, EntityConsentmentStatus = @p_entityConsentmentStatus, IdNumber = @p_idNumber " +
                "    Where" +
                "        Id = @p_id;";

			try 
            {
                // Same parameter set as Insert, here including @p_id, which picks the row to
                // change.
                DbParameter[] parameters ={  
                    this._currentDb.CreateParameter("@p_id", entityContact.Id), 
                    this._currentDb.CreateParameter("@p_customerKeyId", entityContact.EntityKeyId), 
                    this._currentDb.CreateParameter("@p_name", entityContact.Name), 
                    this._currentDb.CreateParameter("@p_sex", entityContact.Sex), 
                    this._currentDb.CreateParameter("@p_birthDate", entityContact.BirthDate), 
                    this._currentDb.CreateParameter("@p_address", entityContact.Address), 
                    this._currentDb.CreateParameter("@p_phone1", entityContact.Phone1), 
                    this._currentDb.CreateParameter("@p_phone2", entityContact.Phone2), 
                    this._currentDb.CreateParameter("@p_mobilePhone1", entityContact.MobilePhone1), 
                    this._currentDb.CreateParameter("@p_mobilePhone2", entityContact.MobilePhone2), 
                    this._currentDb.CreateParameter("@p_mobilePhone3", entityContact.MobilePhone3), 
                    this._currentDb.CreateParameter("@p_email1", entityContact.Email1), 
                    this._currentDb.CreateParameter("@p_email2", entityContact.Email2), 
                    this._currentDb.CreateParameter("@p_email3", entityContact.Email3), 
                    this._currentDb.CreateParameter("@p_obs", entityContact.Obs), 
                    this._currentDb.CreateParameter("@p_title", entityContact.Title), 
                    this._currentDb.CreateParameter("@p_postalCode", entityContact.PostalCode), 
                    this._currentDb.CreateParameter("@p_state", entityContact.State), 
                    this._currentDb.CreateParameter("@p_position", entityContact.Position), 
                    this._currentDb.CreateParameter("@p_syncStamp", DateTime.Now), 
                    this._currentDb.CreateParameter("@p_faceBook", entityContact.FaceBook), 
                    this._currentDb.CreateParameter("@p_linkedIn", entityContact.LinkedIn), 
                    this._currentDb.CreateParameter("@p_skype", entityContact.Skype), 
                    this._currentDb.CreateParameter("@p_picturePath", entityContact.PicturePath), 
                    this._currentDb.CreateParameter("@p_entityType", entityContact.EntityType), 
                    this._currentDb.CreateParameter("@p_pictureId", entityContact.PictureId), 
                    this._currentDb.CreateParameter("@p_thumbId", entityContact.ThumbId), 
                    this._currentDb.CreateParameter("@p_sensitiveDataLevel", (int)entityContact.SensitiveDataLevel), 
                    this._currentDb.CreateParameter("@p_latitude", entityContact.Latitude), 
                    this._currentDb.CreateParameter("@p_longitude", entityContact.Longitude), 
                    this._currentDb.CreateParameter("@p_entityConsentmentStatus", entityContact.EntityConsentmentStatus),
                    this._currentDb.CreateParameter("@p_idNumber", entityContact.IdNumber)
				};

				//Attach Extendable Atributes
				Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
				// Extendable attributes are saved before the row update, which is the reverse of
				// the order in Insert. If the row update then throws, the attribute save has
				// already run.
				exObjDataProvider.Save(entityContact, false);

                // This result becomes Save's return value for existing contacts.
                return _currentDb.ExecuteCommand(sql, parameters);
            }
            catch (Exception exc) 
            {
                // No logging here; Save logs the failure and rethrows it.
                throw exc;
            }

        }
        #endregion

        #region Custom
        /// <summary>
        /// Lists the contacts whose EntityType column equals the given type. Any failure makes it
        /// return null instead of throwing, so callers must tell null apart from an empty list.
        /// </summary>
        public List<EntityContactsBE> GetAllEntityContactsByEntityType(EntityContactType entityContactType) {
            try 
            {
                List<EntityContactsBE> entityContacts = new List<EntityContactsBE>();

                // EntityType is left out of the select because every matching row has the
                // requested type. Reading dr["EntityType"] here would throw, since that column is
                // absent from the result.
                const string sql =
					"Select " +
					"		Id, CustomerKeyId, Name, Sex, BirthDate, Address, Phone1, Phone2, MobilePhone1, MobilePhone2, MobilePhone3" +
					"	, Email1, Email2, Email3, Obs, Title, PostalCode, State, Position, FaceBook, LinkedIn, Skype, PicturePath, PictureId, ThumbId, SensitiveDataLevel, " +
                    "     Latitude, Longitude, EntityConsentmentStatus, IdNumber " +
					"	From CustomersContacts" +
					"	Where" +
					"		EntityType = @p_entityType;";

                // The enum is sent as its int value so it compares with the stored integer. For
                // example, a member with value 2 matches rows that hold 2.
                DbParameter[] parameters =
                {
                    this._currentDb.CreateParameter("@p_entityType", (int)entityContactType)
                };

				// No matching rows gives an empty table and therefore an empty list.
				DataTable dt = _currentDb.GetDataTable(sql, parameters);
				Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
				for (int i = 0; i < dt.Rows.Count; i++) {
					EntityContactsBE entityContact = new EntityContactsBE();
					DataRow dr = dt.Rows[i];
                    // Taken from the argument; the Where clause guarantees that every returned row
                    // has this type.
                    entityContact.EntityType = entityContactType;
                    if (!dr.IsNull("PicturePath")) entityContact.PicturePath = dr["PicturePath"].ToString();
                    if (!dr.IsNull("Id")) entityContact.Id = Convert.ToInt32(dr["Id"].ToString());
                    if (!dr.IsNull("CustomerKeyId")) entityContact.EntityKeyId = dr["CustomerKeyId"].ToString();
                    if (!dr.IsNull("Name")) entityContact.Name = dr["Name"].ToString();
                    // Sex is decoded with the database type, as in Get.
                    if (!dr.IsNull("Sex")) entityContact.Sex = DbUtil.GetBoolean(_currentDb.DbType, dr["Sex"]);
                    if (!dr.IsNull("BirthDate")) entityContact.BirthDate = Convert.ToDateTime(dr["BirthDate"].ToString());
                    if (!dr.IsNull("Address")) entityContact.Address = dr["Address"].ToString();
                    if (!dr.IsNull("Phone1")) entityContact.Phone1 = dr["Phone1"].ToString();
                    if (!dr.IsNull("Phone2")) entityContact.Phone2 = dr["Phone2"].ToString();
                    if (!dr.IsNull("MobilePhone1")) entityContact.MobilePhone1 = dr["MobilePhone1"].ToString();
                    if (!dr.IsNull("MobilePhone2")) entityContact.MobilePhone2 = dr["MobilePhone2"].ToString();
                    if (!dr.IsNull("MobilePhone3")) entityContact.MobilePhone3 = dr["MobilePhone3"].ToString();
                    if (!dr.IsNull("Email1")) entityContact.Email1 = dr["Email1"].ToString();
                    if (!dr.IsNull("Email2")) entityContact.Email2 = dr["Email2"].ToString();
                    if (!dr.IsNull("Email3")) entityContact.Email3 = dr["Email3"].ToString();
                    if (!dr.IsNull("Obs")) entityContact.Obs = dr["Obs"].ToString();
                    if (!dr.IsNull("Title")) entityContact.Title = dr["Title"].ToString();
                    if (!dr.IsNull("PostalCode")) entityContact.PostalCode = dr["PostalCode"].ToString();
                    if (!dr.IsNull("State")) entityContact.State = dr["State"].ToString();
                    if (!dr.IsNull("Position")) entityContact.Position = dr["Position"].ToString();
                    if (!dr.IsNull("FaceBook")) entityContact.FaceBook = dr["FaceBook"].ToString();
                    if (!dr.IsNull("LinkedIn")) entityContact.LinkedIn = dr["LinkedIn"].ToString();
                    if (!dr.IsNull("Skype")) entityContact.Skype = dr["Skype"].ToString();
                    // Empty text leaves PictureId at its default; any other text must be a valid
                    // Guid.
                    if (!dr.IsNull("PictureId"))
                        if (!string.IsNullOrEmpty(dr["PictureId"].ToString()))
                            entityContact.PictureId = new Guid(dr["PictureId"].ToString());
                    if (!dr.IsNull("ThumbId"))
                        if (!string.IsNullOrEmpty(dr["ThumbId"].ToString()))
                            entityContact.ThumbId = new Guid(dr["ThumbId"].ToString());
                    // The level passes through VerifyLevelFromDB before the cast, as in the other
                    // readers.
                    if (!dr.IsNull("SensitiveDataLevel")) entityContact.SensitiveDataLevel = (Bitwise)Framework.SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dr["SensitiveDataLevel"].ToString()), true);
                    if (!dr.IsNull("Latitude")) entityContact.Latitude = dr["Latitude"].ToString();
                    if (!dr.IsNull("Longitude")) entityContact.Longitude = dr["Longitude"].ToString();

                    if (!dr.IsNull("EntityConsentmentStatus")) entityContact.EntityConsentmentStatus = (EntityConsentmentState)Convert.ToInt32(dr["EntityConsentmentStatus"].ToString());
                    if (!dr.IsNull("IdNumber")) entityContact.IdNumber = dr["IdNumber"].ToString();

					// Fill runs per row with the shared provider, before the object is added to
					// the list.
					exObjDataProvider.Fill(ref entityContact);

                    entityContacts.Add(entityContact);
                }

                return entityContacts;
            }
            catch (Exception exc) 
            {
                // Logs and returns null. A single row that fails to convert, such as one with a
                // bad Guid, discards the whole list.
                Log.Write(exc.ToString());
                return null;
            }
        }
		
		/// <summary>
		/// Get all sub entries from the EntityContactsBE table for specifique entity key id
		/// </summary>
		/// <returns>A list containing all the Contacts for specifique entity</returns>
		public List<EntityContactsBE> GetEntityContactsByEntityKeyId(string entityKeyId) 
		{
            try 
            {
                List<EntityContactsBE> entityContacts =  new List<EntityContactsBE>();

                // CustomerKeyId is still selected, although its value is taken from the argument
                // below. Rows are matched by the database's = comparison on that column.
                const string sql =
					"Select " +
					"		Id, CustomerKeyId, Name, Sex, BirthDate, Address, Phone1, Phone2, MobilePhone1, MobilePhone2, MobilePhone3" +
					"	, Email1, Email2, Email3, Obs, Title, PostalCode, State, Position, FaceBook, LinkedIn, Skype, EntityType, PicturePath, PictureId, ThumbId, SensitiveDataLevel, " +
                    "     Latitude, Longitude, EntityConsentmentStatus, IdNumber " +
					"	From CustomersContacts" +
					"	Where" +
					"		CustomerKeyId = @p_entityKeyId;";

                DbParameter[] parameters =
                {

                    this._currentDb.CreateParameter("@p_entityKeyId", entityKeyId)
                };

                // No matching rows gives an empty table and therefore an empty list.
                DataTable dt = _currentDb.GetDataTable(sql, parameters);
				Providers.ExtendableObjectDataProvider<EntityContactsBE> exObjDataProvider = new Providers.ExtendableObjectDataProvider<EntityContactsBE>(this._currentDb);
				for (int i = 0; i < dt.Rows.Count; i++) 
				{
					EntityContactsBE entityContact = new EntityContactsBE();
					DataRow dr = dt.Rows[i];
                    if (!dr.IsNull("Id")) entityContact.Id = Convert.ToInt32(dr["Id"].ToString());
                    // Set from the argument instead of the CustomerKeyId column, so every entry
                    // carries the caller's exact string.
                    entityContact.EntityKeyId = entityKeyId;
                    // Here EntityType is read from each row, because this query does not filter on
                    // it.
                    if (!dr.IsNull("EntityType")) entityContact.EntityType = (EntityContactType)Convert.ToInt32(dr["EntityType"]);
                    if (!dr.IsNull("PicturePath")) entityContact.PicturePath = dr["PicturePath"].ToString();
                    if (!dr.IsNull("Name")) entityContact.Name = dr["Name"].ToString();
                    // Sex is decoded with the database type, as in Get.
                    if (!dr.IsNull("Sex")) entityContact.Sex = DbUtil.GetBoolean(_currentDb.DbType, dr["Sex"]);
                    if (!dr.IsNull("BirthDate")) entityContact.BirthDate = Convert.ToDateTime(dr["BirthDate"].ToString());
                    if (!dr.IsNull("Address")) entityContact.Address = dr["Address"].ToString();
                    if (!dr.IsNull("Phone1")) entityContact.Phone1 = dr["Phone1"].ToString();
                    if (!dr.IsNull("Phone2")) entityContact.Phone2 = dr["Phone2"].ToString();
                    if (!dr.IsNull("MobilePhone1")) entityContact.MobilePhone1 = dr["MobilePhone1"].ToString();
                    if (!dr.IsNull("MobilePhone2")) entityContact.MobilePhone2 = dr["MobilePhone2"].ToString();
                    if (!dr.IsNull("MobilePhone3")) entityContact.MobilePhone3 = dr["MobilePhone3"].ToString();
                    if (!dr.IsNull("Email1")) entityContact.Email1 = dr["Email1"].ToString();
                    if (!dr.IsNull("Email2")) entityContact.Email2 = dr["Email2"].ToString();
                    if (!dr.IsNull("Email3")) entityContact.Email3 = dr["Email3"].ToString();
                    if (!dr.IsNull("Obs")) entityContact.Obs = dr["Obs"].ToString();
                    if (!dr.IsNull("Title")) entityContact.Title = dr["Title"].ToString();
                    if (!dr.IsNull("PostalCode")) entityContact.PostalCode = dr["PostalCode"].ToString();
                    if (!dr.IsNull("State")) entityContact.State = dr["State"].ToString();
                    if (!dr.IsNull("Position")) entityContact.Position = dr["Position"].ToString();
                    if (!dr.IsNull("FaceBook")) entityContact.FaceBook = dr["FaceBook"].ToString();
                    if (!dr.IsNull("LinkedIn")) entityContact.LinkedIn = dr["LinkedIn"].ToString();
                    if (!dr.IsNull("Skype")) entityContact.Skype = dr["Skype"].ToString();
                    // Empty text leaves PictureId at its default; any other text must be a valid
                    // Guid.
                    if (!dr.IsNull("PictureId"))
                        if (!string.IsNullOrEmpty(dr["PictureId"].ToString()))
                            entityContact.PictureId = new Guid(dr["PictureId"].ToString());
					// The same empty-or-Guid rule applies to ThumbId.
					if (!dr.IsNull("ThumbId"))
						if (!string.IsNullOrEmpty(dr["ThumbId"].ToString()))
							entityContact.ThumbId = new Guid(dr["ThumbId"].ToString());
                    // The level passes through VerifyLevelFromDB before the cast, as in the other
                    // readers.
                    if (!dr.IsNull("SensitiveDataLevel")) entityContact.SensitiveDataLevel = (Bitwise)Framework.SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dr["SensitiveDataLevel"].ToString()), true);
                    if (!dr.IsNull("Latitude")) entityContact.Latitude = dr["Latitude"].ToString();
                    if (!dr.IsNull("Longitude")) entityContact.Longitude = dr["Longitude"].ToString();

                    if (!dr.IsNull("EntityConsentmentStatus")) entityContact.EntityConsentmentStatus = (EntityConsentmentState)Convert.ToInt32(dr["EntityConsentmentStatus"].ToString());
                    if (!dr.IsNull("IdNumber")) entityContact.IdNumber = dr["IdNumber"].ToString();

					// Fill runs per row before Add, since it may replace the reference it is
					// given.
					exObjDataProvider.Fill(ref entityContact);

                    entityContacts.Add(entityContact);
                }

                return entityContacts;
            }
            catch (Exception exc) 
            {
                // Logs and returns null, so callers must check for null before iterating.
                Log.Write(exc.ToString());
                return null;
            }
		}

        /// <summary>
		/// Updates the latitude and logintude properties of an EnityContactsBE
		/// </summary>
		/// <param name="customersContact">An CustomersContact object with updated properties</param>
		public void UpdateGeoCoordinates(IEntityGeoLocalize customersContact) 
		{
			// Only Latitude and Longitude change. SyncStamp and every other column keep their
			// stored values, unlike a full Update through Save, and extendable attributes are not
			// touched.
			const string sql =
				"Update CustomersContacts" +
				"    Set" +
				"        Latitude = @p_latitude, Longitude = @p_longitude" +
				"    Where" +
				"        Id = @p_id ;";

			try 
			{
				// Any IEntityGeoLocalize works here, because only its Id, Latitude and Longitude
				// are read.
				DbParameter[] parameters ={  
					this._currentDb.CreateParameter("@p_id", customersContact.Id), 
					this._currentDb.CreateParameter("@p_latitude", customersContact.Latitude), 
					this._currentDb.CreateParameter("@p_longitude", customersContact.Longitude)
				};

				// The command's result is ignored, so an Id that matches no row completes without
				// any error or signal.
				_currentDb.ExecuteCommand(sql, parameters);
			}
			catch (Exception exc) 
			{
				// Logs and rethrows, as Delete and Save do.
				Log.Write(exc);
				throw exc;
			}
		}

		#endregion
	}
}
