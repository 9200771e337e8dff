/*
 * Reads and writes DigitalArchive file records in the DigitalArchive table, and keeps the file
 * bytes separately through a DatabaseResourceManager under the same Guid. Each full write runs in
 * one transaction on the shared DbUniversal, so the metadata row, the MySQL-only extendable-object
 * data and the content are committed or rolled back together. Content failures are signalled
 * through the static DatabaseResourceManager.Result. Reads map rows through GetFromDataRow or
 * GetFilesAndFoldersFromDataTable and mostly leave Content unloaded, so a caller that wants the
 * bytes calls FillContent afterwards. The listing queries join DigitalArchiveDirectory on Path and
 * apply a common folder permission rule; they log errors and return empty or null results instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Exceptions;
using RalnoRa.Utils;
using Newtonsoft.Json;
using RalnoRa.Utils.Localization;
using Dapper;
using System.Linq;
using System.IO;
using RalnoRa.Data.Providers;
namespace RalnoRa.Data
{
    /// <summary>
    /// Serves both the Guid-keyed and the string-keyed IEntityProvider contracts. The string
    /// overload of Get parses the key and delegates to the Guid one, so both contracts reach the
    /// same query.
    /// </summary>
    public class DigitalArchiveProvider : IEntityProvider<DigitalArchive>, IEntityProvider<DigitalArchive, string>
    {
        /// <summary>
        /// Every query, command and transaction call in this class goes through this connection
        /// wrapper. Both constructors set it and nothing reassigns it afterwards.
        /// </summary>
        DbUniversal _currentDb;
        /// <summary>
        /// Loads, saves and deletes file content by archive Guid. The second constructor builds it
        /// over the same context as _currentDb; the first uses its default constructor.
        /// </summary>
        DatabaseResourceManager _drm;

        /// <summary>
        /// Takes Db.CurrentDatabase once, at construction. A later change of the current database
        /// does not reach an instance that already exists.
        /// </summary>
        public DigitalArchiveProvider()
        {
            _currentDb = Db.CurrentDatabase;
            _drm = new DatabaseResourceManager();
        }

        /// <summary>
        /// Binds the provider and its resource manager to a given database context, for example one
        /// that other providers also use.
        /// </summary>
        public DigitalArchiveProvider(DbUniversal context)
        {
            _currentDb = context;
            _drm = new DatabaseResourceManager(context);
        }

        /// <summary>
        /// Looks up one record by Guid without loading its content; call FillContent on the result
        /// when the bytes are needed. A missing row gives null, and so does a row that
        /// GetFromDataRow fails to convert, because that method logs the error and returns null.
        /// </summary>
        public DigitalArchive Get(Guid guid)
        {
            var sql = " SELECT " +
                      "    Guid, " +
                      "    Name, " +
                      "    Extension, " +
                      "    Description, " +
                      "    Path, " +
                      "    CreationDate, " +
                      "    LastChange, " +
                      "    LastUserChange, " +
                      "    HashTag, " +
                      "    CreationUserId,"  +
                      "    SystemArchive,"  +
                      "    ExternalReferences"  +
                      " FROM DigitalArchive" +
                      " WHERE Guid = @p_guid";

            // The Guid is passed as a parameter rather than spliced into the SQL text. A null row
            // means no record has this Guid.
            var dr = _currentDb.GetDataRow(sql, _currentDb.CreateParameter("@p_guid", guid));

            if (dr == null)
                return null;

            return GetFromDataRow(dr, false);
        }

        /// <summary>
        /// A KeyId that is not a valid Guid returns null, the same as a missing row.
        /// </summary>
        public DigitalArchive Get(string KeyId)
        {
            Guid id;
            if (Guid.TryParse(KeyId, out id))
            {
                return Get(id);
            }

            return null;
        }

        /// <summary>
        /// Listing every record without a user context is not offered. Use the overload that takes
        /// userId and groupId, which applies the folder permission rule.
        /// </summary>
        public List<DigitalArchive> GetAll()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the record, its extendable-object data on MySQL, and its stored content. Returns
        /// true after the commit. Returns false after a rollback when the content delete reports
        /// failure. Throws on any other error.
        /// </summary>
        public bool Delete(DigitalArchive Entity)
        {
            DbParameter[] pars = new DbParameter[1];

            string sql = "Delete from DigitalArchive " +
                            "   Where " +
                            "       Guid = @p_guid;";
            // The row delete and the content delete share one transaction, and a false result from
            // the content delete rolls back the row delete too.
            _currentDb.StartTransaction();
            try
            {
                // On MySQL the extendable-object data goes first, inside the same transaction, so
                // it is rolled back together with the rest.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    new ExtendableObjectDataProvider<DigitalArchive>(_currentDb).Delete(Entity);

                // The key parameter is built inside the try, so any failure from here on still
                // reaches the rollback in the catch.
                pars[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                _currentDb.ExecuteCommand(sql, pars);

                // This returns false without throwing when the content delete reports failure;
                // exceptions are logged, rolled back and rethrown.
                if (_drm.Delete<byte[]>(Entity.Guid))
                {
                    _currentDb.CommitTransaction();
                    return true;
                }
                _currentDb.RollbackTransaction();
                return false;
            }
            catch (Exception ex)
            {
                // The rollback runs before logging, so the open transaction is closed even if
                // writing the log fails.
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Dispatches on the caller's isNew flag and does not check whether the Guid already
        /// exists, so a wrong flag sends the record to the wrong statement. Always returns true;
        /// failures reach the caller as exceptions from Insert or Update.
        /// </summary>
        public bool Save(DigitalArchive Entity, bool isNew)
        {
            if (isNew)
            {
                Insert(Entity);
            }
            else
            {
                Update(Entity);
            }

            return true;
        }

        /// <summary>
        /// Filling an existing instance is not offered here. Use Get for the metadata and
        /// FillContent for the bytes.
        /// </summary>
        public void Fill(DigitalArchive Entity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a new record, its MySQL extendable-object data and, when Content is set, its
        /// bytes. All three steps share one transaction. Any exception is logged, rolled back and
        /// rethrown to Save.
        /// </summary>
        private void Insert(DigitalArchive Entity)
        {
            var sql = "Insert into DigitalArchive(" +
                          "    Guid, Name, Extension, Description, Path, CreationDate, LastChange, LastUserChange, HashTag, CreationUserId, SystemArchive, ExternalReferences" +
                          " )values(" +
                          "    @p_guid, @p_name, @p_extension, @p_description, @p_path, @p_creationDate, @p_lastChange, @p_lastUserChange, @p_hashTag, @p_creationUserId, @p_systemArchive, @p_externalReferences" +
                          " );";

            // The metadata insert and the content save share one transaction, so a content failure
            // in SaveContent also rolls back the inserted row.
            _currentDb.StartTransaction();
            try
            {
                // Holds one parameter per placeholder in the INSERT. Adding a column means growing
                // this array and both the column list and the values list of the SQL together.
                DbParameter[] pars = new DbParameter[12];

                pars[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                pars[1] = _currentDb.CreateParameter("@p_name", Entity.Name);
                pars[2] = _currentDb.CreateParameter("@p_extension", Entity.Extension);
                pars[3] = _currentDb.CreateParameter("@p_description", Entity.Description);
                pars[4] = _currentDb.CreateParameter("@p_path", Entity.Path);
                pars[5] = _currentDb.CreateParameter("@p_creationDate", Entity.CreationDate);
                pars[6] = _currentDb.CreateParameter("@p_lastChange", Entity.LastChange);
                pars[7] = _currentDb.CreateParameter("@p_lastUserChange", Entity.LastUserChange);
                pars[8] = _currentDb.CreateParameter("@p_hashTag", Entity.HashTag);
                pars[9] = _currentDb.CreateParameter("@p_creationUserId", Entity.CreationUserId);
                pars[10] = _currentDb.CreateParameter("@p_systemArchive", Entity.SystemArchive);
                // ExternalReferences is stored as JSON text and read back as a
                // Dictionary<string,string> in GetFromDataRow.
                pars[11] = _currentDb.CreateParameter("@p_externalReferences", JsonConvert.SerializeObject(Entity.ExternalReferences));

                // On MySQL the extendable-object data is saved before the row itself, inside the
                // same transaction. Other database types skip this step.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    new ExtendableObjectDataProvider<DigitalArchive>(_currentDb).Save(Entity, false);

                _currentDb.ExecuteCommand(sql, pars);

                // With null Content only the metadata is written and any stored content is left as
                // it is.
                if (Entity.Content != null)
                {
                    // isNew true tells the resource manager to add a new content entry for this
                    // Guid.
                    SaveContent(Entity, true);
                }
                _currentDb.CommitTransaction();
            }
            catch(MySqlMaxFileSizeException ex) 
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites every metadata column of the row that has the entity's Guid, CreationDate and
        /// CreationUserId included, so the entity must carry the current values of those fields
        /// too. The Guid is only the key and is not changed. Content is replaced only when
        /// Entity.Content is non-null.
        /// </summary>
        private void Update(DigitalArchive Entity)
        {
            var sql = "Update DigitalArchive " +
                        "   Set " +
                        "        Name = @p_name, " +
                        "        Extension = @p_extension, " +
                        "        Description = @p_description, " +
                        "        Path = @p_path, " +
                        "        CreationDate = @p_creationDate, " +
                        "        LastChange = @p_lastChange, " +
                        "        LastUserChange = @p_lastUserChange, " +
                        "        HashTag = @p_hashTag, " +
                        "        CreationUserId = @p_creationUserId, " +
                        "        SystemArchive = @p_systemArchive, " +
                        "        ExternalReferences = @p_externalReferences " +
                        "    Where " +
                        "        Guid = @p_guid;";
            // Starts the transaction before the parameters are built, so everything from here to
            // the commit is undone together on failure.
            _currentDb.StartTransaction();
            try
            {
                DbParameter[] pars = new DbParameter[12];

                pars[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                pars[1] = _currentDb.CreateParameter("@p_name", Entity.Name);
                pars[2] = _currentDb.CreateParameter("@p_extension", Entity.Extension);
                pars[3] = _currentDb.CreateParameter("@p_description", Entity.Description);
                pars[4] = _currentDb.CreateParameter("@p_path", Entity.Path);
                pars[5] = _currentDb.CreateParameter("@p_creationDate", Entity.CreationDate);
                pars[6] = _currentDb.CreateParameter("@p_lastChange", Entity.LastChange);
                pars[7] = _currentDb.CreateParameter("@p_lastUserChange", Entity.LastUserChange);
                pars[8] = _currentDb.CreateParameter("@p_hashTag", Entity.HashTag);
                pars[9] = _currentDb.CreateParameter("@p_creationUserId", Entity.CreationUserId);
                pars[10] = _currentDb.CreateParameter("@p_systemArchive", Entity.SystemArchive);
                pars[11] = _currentDb.CreateParameter("@p_externalReferences", JsonConvert.SerializeObject(Entity.ExternalReferences));

                // Update also calls Save with false on the extendable-object provider, the same
                // call Insert makes.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    new ExtendableObjectDataProvider<DigitalArchive>(_currentDb).Save(Entity, false);

                // ExecuteCommand's return value is not read. The content step and the commit that
                // follow run the same way whatever count it reports.
                _currentDb.ExecuteCommand(sql, pars);

                if (Entity.Content != null)
                {
                    // isNew false asks the resource manager to overwrite the content already
                    // stored under this Guid.
                    SaveContent(Entity, false);
                }
                _currentDb.CommitTransaction();
            }
            catch(MySqlMaxFileSizeException ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// The content is stored as a resource keyed by the archive Guid, which is the same key
        /// Delete and FillContent use.
        /// </summary>
        private void SaveContent(DigitalArchive Entity, bool isNew)
        {
            var content = new RalnoRa.Entities.Resource<byte[]>();
            content.Id = Entity.Guid;
            content.Content = Entity.Content;
            // The version comes from the global resource manager configuration at the moment of
            // saving, so each save records the version that is in force when it runs.
            content.ManagerVersion = GlobalVars.GlobalResourceManagerConfiguration.ResourceManagerVersion;
            _drm.Save<byte[]>(content, isNew);
            // The outcome is read from the static DatabaseResourceManager.Result rather than from
            // a return value; any non-OK code throws so the caller's transaction rolls back.
            if (DatabaseResourceManager.Result != DatabaseResourceManager.ResultCode.OK)
            {
                // MySqlFileSize maps to its own exception type, which Insert and Update catch
                // separately. Every other non-OK code becomes a plain Exception with no message.
                if (DatabaseResourceManager.Result == Business.DatabaseResourceManager.ResultCode.MySqlFileSize)
                {
                    throw new MySqlMaxFileSizeException();
                }
                else
                {
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// Copies the stored bytes for value.Guid into value.Content. When the resource manager
        /// returns null, Content keeps whatever it held before and is not cleared.
        /// </summary>
        public void FillContent(ref DigitalArchive value)
        {
            var content = _drm.Get<byte[]>(value.Guid);
            if (content != null)
            {
                value.Content = content;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the row is null or a column fails to convert, and
        /// the error is logged. Callers in this class skip null results.
        /// </summary>
        private DigitalArchive GetFromDataRow(DataRow dr, bool LoadContent)
        {
            try
            {
                if (dr != null)
                {
                    // Each row gets a fresh instance. Fields whose column is NULL keep the
                    // defaults of DigitalArchive.
                    DigitalArchive digitalArchive = new DigitalArchive();

                    // A malformed Guid value makes new Guid throw FormatException. The catch below
                    // then turns the whole row into null.
                    if (!dr.IsNull("Guid")) { digitalArchive.Guid = new Guid(dr["Guid"].ToString()); }
                    if (!dr.IsNull("Name")) { digitalArchive.Name = dr["Name"].ToString(); }
                    if (!dr.IsNull("Extension")) { digitalArchive.Extension = dr["Extension"].ToString(); }
                    if (!dr.IsNull("Description")) { digitalArchive.Description = dr["Description"].ToString(); }

                    // Path links the file to its folder; the listing queries join it to
                    // DigitalArchiveDirectory.Path.
                    if (!dr.IsNull("Path")) digitalArchive.Path = dr["Path"].ToString();

                    // Content is a separate lookup per row, so the list readers here pass false
                    // and leave it unloaded.
                    if (LoadContent)
                    {
                        var content = _drm.Get<byte[]>(digitalArchive.Guid);
                        if (content != null)
                        {
                            digitalArchive.Content = content;
                        }
                    }

                    // Convert.ToDateTime, and the integer and boolean conversions below, throw on
                    // values they cannot convert. That also ends in a logged null for the whole
                    // row.
                    if (!dr.IsNull("CreationDate")) digitalArchive.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
                    if (!dr.IsNull("LastChange")) { digitalArchive.LastChange = Convert.ToDateTime(dr["LastChange"]); }
                    if (!dr.IsNull("LastUserChange")) { digitalArchive.LastUserChange = Convert.ToDateTime(dr["LastUserChange"]); }
                    if (!dr.IsNull("HashTag")) { digitalArchive.HashTag = dr["HashTag"].ToString(); }
                    if (!dr.IsNull("CreationUserId")) { digitalArchive.CreationUserId = Convert.ToInt32(dr["CreationUserId"]); }
                    // Convert.ToBoolean accepts a bool, a numeric value where non-zero means true,
                    // or the strings True and False in any letter case.
                    if (!dr.IsNull("SystemArchive")) { digitalArchive.SystemArchive = Convert.ToBoolean(dr["SystemArchive"]); }

                    if (!dr.IsNull("ExternalReferences"))
                    {
                        var externalReferences = dr["ExternalReferences"].ToString();
                        // An empty string is treated like NULL, which leaves ExternalReferences at
                        // its default.
                        if (!string.IsNullOrEmpty(externalReferences))
                        {
                            // Invalid JSON makes DeserializeObject throw. The catch below then
                            // drops the whole record, not just this field.
                            digitalArchive.ExternalReferences = JsonConvert.DeserializeObject<Dictionary<string, string>>(externalReferences);
                        }
                    }
                    
                    return digitalArchive;
                }
                else
                    throw new Exception(Language.Translate(41283));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Lists metadata for the files in folders the user may see. Content is not loaded. A file
        /// whose Path has no DigitalArchiveDirectory row is excluded by the inner join.
        /// </summary>
        public List<DigitalArchive> GetAll(int userId, int groupId)
        {
            try
            {
                // Visibility rule shared by the listing queries: PermissionType 0 lets everyone
                // see a folder, 1 only its creator, and 2 only members of the given group through
                // assetsgrouppermissions.
                var sql = 
                                        @"  select * 
                                        from 
                                            digitalarchive
                                        inner join
                                            digitalarchivedirectory
                                        on
                                            digitalarchivedirectory.Path = digitalarchive.Path
                                        left join
                                            assetsgrouppermissions
                                        on
                                            assetsgrouppermissions.GroupId = @p_groupId and assetsgrouppermissions.Guid = digitalarchivedirectory.FolderIdentifier
                                        where 
                                        (
                                            digitalarchivedirectory.PermissionType = 0 
                                            or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                            or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                        )
	                                    order by digitalarchive.Name;";

                // Example: with userId 7 and groupId 3, a file in a PermissionType 1 folder
                // created by user 7 is returned. A file in a PermissionType 2 folder is returned
                // only when assetsgrouppermissions has a row with GroupId 3 for that folder's
                // FolderIdentifier. Otherwise the left join leaves GroupId null and the condition
                // fails.
                var dr = _currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_userId", userId), _currentDb.CreateParameter("@p_groupId", groupId));
                var result = new List<DigitalArchive>();
                if (dr != null)
                {
                    for (int i = 0; i < dr.Rows.Count; i++)
                    {
                        // Rows that fail to convert come back null and are dropped. The list can
                        // therefore be shorter than the table without any error reaching the
                        // caller.
                        var da = GetFromDataRow(dr.Rows[i], false);
                        if (da != null)
                            result.Add(da);
                    }
                    return result;
                }
                else
                    throw new Exception(Language.Translate(41282));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Any failure, including a null table, gives an empty list, so callers cannot tell
                // an error from no matching files.
                return new List<DigitalArchive>();
            }
        }

        /// <summary>
        /// Files in folders whose Type is the full name of the given type and whose Name equals
        /// keyId. A null or empty keyId returns an empty list without querying.
        /// </summary>
        public List<DigitalArchive> GetListDigitalArchive(Type type, int userId, int groupId, string keyId)
        {
            // The list is created before the key check, so a null or empty keyId returns it empty
            // without running any query.
            var result = new List<DigitalArchive>();
            if (!string.IsNullOrEmpty(keyId))
            {
                try
                {
                    // Type and key are matched in the inner join, so only one record's folder
                    // contributes files, filtered by the usual permission rule.
                    var sql = 
                                            @" select * 
                                from 
                                    digitalarchive
                                inner join
                                    digitalarchivedirectory
                                on
                                    digitalarchivedirectory.Type = @p_type and digitalarchivedirectory.Name = @p_keyId and digitalarchivedirectory.Path = digitalarchive.Path
                                left join
                                    assetsgrouppermissions
                                on
                                    assetsgrouppermissions.GroupId = @p_groupId and assetsgrouppermissions.Guid = digitalarchivedirectory.FolderIdentifier
                                where 
                                (
                                    digitalarchivedirectory.PermissionType = 0 
                                    or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                    or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                )
                                order by digitalarchive.Name;";

                    // type.FullName is evaluated inside the try, so a null type is logged and
                    // yields an empty list. For a match, the stored Type column must hold the full
                    // name, namespace included.
                    var dr = _currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_type", type.FullName), _currentDb.CreateParameter("@p_userId", userId), _currentDb.CreateParameter("@p_groupId", groupId), _currentDb.CreateParameter("@p_keyId", keyId));
                    if (dr != null)
                    {
                        for (int i = 0; i < dr.Rows.Count; i++)
                        {
                            var da = GetFromDataRow(dr.Rows[i], false);
                            if (da != null)
                                result.Add(da);
                        }
                    }
                    else
                        throw new Exception(Language.Translate(41282));
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return new List<DigitalArchive>();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists files in one exact Path with no permission check or subfolders. A null or empty
        /// path, a null table or an error all give an empty list.
        /// </summary>
        public List<DigitalArchive> GetFolderListDigitalArchive(string path) 
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    // Path must match exactly. With path a/b, files in a/b/c are not listed.
                    var sql = "SELECT * FROM DigitalArchive Where Path = @p_path Order By Name;";
                    var dt = _currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_path", path));
                    if (dt != null)
                    {
                        var result = new List<DigitalArchive>();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var digitalArchive = GetFromDataRow(dt.Rows[i], false);
                            if (digitalArchive != null)
                            {
                                result.Add(digitalArchive);
                            }
                        }
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return new List<DigitalArchive>();
        }

        /// <summary>
        /// Returns the files below a folder, grouped by subfolder FolderIdentifier, with each
        /// file's SystemArchive flag. A folderId of zero or less, or any error, gives an empty map.
        /// </summary>
        public Dictionary<Guid, Dictionary<Guid, bool>> GetDocGuidsTree(int folderId)
        {
            // The outer key is a subfolder's FolderIdentifier and the inner key a file Guid; the
            // value is that file's SystemArchive flag.
            var result = new Dictionary<Guid, Dictionary<Guid, bool>>();
            try 
            {
                // An Id of zero or below skips the query entirely and returns the empty map.
                if (folderId > 0)
                {
                    // A folder counts as a subfolder when its Path starts with the main folder's
                    // Path followed by '/'. Files directly in the main folder do not match and are
                    // left out.
                    var sql = @"     select
											digitalarchive.Guid, digitalarchive.SystemArchive, subFolder.FolderIdentifier
                                        from 
                                            digitalarchivedirectory as mainFolder
										inner join 
											digitalarchivedirectory as subFolder
										on
											subFolder.Path like concat(mainFolder.Path, '/%')
										inner join
											digitalarchive
										on
											digitalarchive.Path = subFolder.Path
                                        where
                                            mainFolder.Id = @p_folderId;";

                    // Example: if the folder with this Id has Path Docs, the subfolders Docs/A and
                    // Docs/A/B both match at any depth. Each file in them is listed under its own
                    // subfolder's FolderIdentifier, not under the main folder.
                    var dt = _currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_folderId", folderId));



                    if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            // A row with any of the three columns null is skipped rather than
                            // stored with a default.
                            if (!r.IsNull("Guid") && !r.IsNull("SystemArchive") && !r.IsNull("FolderIdentifier"))
                            {
                                Guid docGuid = new Guid(r["Guid"].ToString());
                                Guid folderGuid = new Guid(r["FolderIdentifier"].ToString());
                                if (result.ContainsKey(folderGuid))
                                {
                                    // The same file can match more than once, so only its first
                                    // row is kept, and a duplicate key never reaches Add.
                                    if (!result[folderGuid].ContainsKey(docGuid))
                                    {
                                        result[folderGuid].Add(docGuid, Convert.ToBoolean(r["SystemArchive"]));
                                    }
                                }
                                else
                                {
                                    // The first file seen for a folder creates that folder's inner
                                    // dictionary with the file already in it.
                                    result.Add(folderGuid, new Dictionary<Guid, bool>() { { docGuid, Convert.ToBoolean(r["SystemArchive"]) } });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               // An exception partway through the loop leaves the entries added so far in result,
               // and that partly filled map is returned as it is.
               Log.Write(ex);
            }
            return result;
        }

        /// <summary>
        /// Only Name and LastChange are written; the caller must set LastChange itself.
        /// </summary>
        public int UpdateDigitalArchiveName(DigitalArchive digitalArchive)
        {
            string updateQuery = " UPDATE DigitalArchive SET " +
                                 "	Name = @p_name, " +
                                 "	LastChange = @p_lastChange WHERE Guid = @p_guid ";

            // Returns whatever ExecuteCommand reports. Runs outside any transaction, and the
            // content and all other columns are left as they are.
            return _currentDb.ExecuteCommand(updateQuery,
                           _currentDb.CreateParameter("@p_guid", digitalArchive.Guid),
                           _currentDb.CreateParameter("@p_name", digitalArchive.Name),
                           _currentDb.CreateParameter("@p_lastChange", digitalArchive.LastChange));
        }

        /// <summary>
        /// Follows the same pattern as the name update. Only Description and LastChange are
        /// written, and LastChange is taken from the entity as it stands.
        /// </summary>
        public int UpdateDigitalArchiveDescription(DigitalArchive digitalArchive)
        {
            string updateQuery = " UPDATE DigitalArchive SET " +
                                 "	Description = @p_description, " +
                                 "	LastChange = @p_lastChange WHERE Guid = @p_guid ";

            return _currentDb.ExecuteCommand(updateQuery,
                           _currentDb.CreateParameter("@p_guid", digitalArchive.Guid),
                           _currentDb.CreateParameter("@p_description", digitalArchive.Description),
                           _currentDb.CreateParameter("@p_lastChange", digitalArchive.LastChange));
        }
        /// <summary>
        /// The stored HashTag is what GetAllFilesFromFolderAndSubfolders filters with a substring
        /// LIKE, so this value decides which hashtag searches find the file. LastChange comes from
        /// the entity.
        /// </summary>
        public int UpdateSelectedDigitalArchiveHashTag(DigitalArchive digitalArchive)
        {
            string updateQuery = " UPDATE DigitalArchive SET " +
                                 "	HashTag = @p_hashTag, " +
                                 "	LastChange = @p_lastChange WHERE Guid = @p_guid ";

            return _currentDb.ExecuteCommand(updateQuery,
                           _currentDb.CreateParameter("@p_guid", digitalArchive.Guid),
                           _currentDb.CreateParameter("@p_hashTag", digitalArchive.HashTag),
                           _currentDb.CreateParameter("@p_lastChange", digitalArchive.LastChange));
        }

        /// <summary>
        /// Returns -1 without touching the database when ExternalReferences is null. Otherwise it
        /// returns ExecuteCommand's result.
        /// </summary>
        public int UpdateDigitalArchiveExternalReferences(DigitalArchive digitalArchive)
        {
            if (digitalArchive.ExternalReferences == null)
            {
                return -1;
            }

            string updateQuery = " UPDATE DigitalArchive SET " +
                                 "	ExternalReferences = @p_externalReferences, " +
                                 "	LastChange = @p_lastChange WHERE Guid = @p_guid ";

            // An empty dictionary is not null, so it is serialized as {} and written, which
            // replaces any references stored before.
            return _currentDb.ExecuteCommand(updateQuery,
                           _currentDb.CreateParameter("@p_guid", digitalArchive.Guid),
                           _currentDb.CreateParameter("@p_externalReferences", JsonConvert.SerializeObject(digitalArchive.ExternalReferences)),
                           _currentDb.CreateParameter("@p_lastChange", digitalArchive.LastChange));
        }

        /// <summary>
        /// Returns every visible folder and the files in it. On a null table or an error both lists
        /// come back empty.
        /// </summary>
        public Tuple<List<DigitalArchiveDirectory>, List<DigitalArchive>> GetAllFilesAndFolders(int userId, int groupId)
        {
            try
            {
                // The SQL built with false has no @p_entityType placeholder, so only the user and
                // group parameters are passed.
                var dt = _currentDb.GetDataTable(GetAllFilesAndFoldersSql(false), _currentDb.CreateParameter("@p_userId", userId), _currentDb.CreateParameter("@p_groupId", groupId));
                if (dt != null)
                {
                    return GetFilesAndFoldersFromDataTable(dt);
                }
                else
                    throw new Exception(Language.Translate(41282));

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new Tuple<List<DigitalArchiveDirectory>, List<DigitalArchive>>(new List<DigitalArchiveDirectory>(), new List<DigitalArchive>());
            }
        }
        /// <summary>
        /// Works like the other overload but keeps only folders whose Type column equals
        /// entityType.FullName. A null entityType throws inside the try and gives two empty lists.
        /// </summary>
        public Tuple<List<DigitalArchiveDirectory>, List<DigitalArchive>> GetAllFilesAndFolders(Type entityType, int userId, int groupId)
        {
            try
            {
                var dt = _currentDb.GetDataTable(GetAllFilesAndFoldersSql(true), _currentDb.CreateParameter("@p_userId", userId), _currentDb.CreateParameter("@p_groupId", groupId), _currentDb.CreateParameter("@p_entityType", entityType.FullName));
                if (dt != null)
                {
                    return GetFilesAndFoldersFromDataTable(dt);
                }
                else
                    throw new Exception(Language.Translate(41282));

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new Tuple<List<DigitalArchiveDirectory>, List<DigitalArchive>>(new List<DigitalArchiveDirectory>(), new List<DigitalArchive>());
            }
        }

        /// <summary>
        /// Both variants share one permission clause; with withEntityType the Type filter is ANDed
        /// ahead of the parenthesised group so OR cannot bypass it.
        /// </summary>
        string GetAllFilesAndFoldersSql(bool withEntityType)
        {
            // Starts from digitalarchivedirectory with a left join to digitalarchive, so a folder
            // with no files still yields one row whose archive_ columns are null. Every column
            // gets an archive_ or directory_ prefix because both tables have Name, Path and
            // CreationUserId columns.
            var sql = 
                            @"  select
                                 digitalarchive.Guid as archive_Guid, 
                                 digitalarchive.Name as archive_Name, 
                                 digitalarchive.Extension as archive_Extension, 
                                 digitalarchive.Description as archive_Description, 
                                 digitalarchive.Path as archive_Path, 
                                 digitalarchive.CreationDate as archive_CreationDate, 
                                 digitalarchive.LastChange as archive_LastChange, 
                                 digitalarchive.LastUserChange as archive_LastUserChange, 
                                 digitalarchive.HashTag as archive_HashTag, 
                                 digitalarchive.CreationUserId as archive_CreationUserId, 
                                 digitalarchive.SystemArchive as archive_SystemArchive, 
                                 digitalarchive.ExternalReferences as archive_ExternalReferences,
                                 digitalarchivedirectory.Id as directory_Id, 
                                 digitalarchivedirectory.FolderIdentifier as directory_FolderIdentifier, 
                                 digitalarchivedirectory.Name as directory_Name, 
                                 digitalarchivedirectory.IdParent as directory_IdParent,
                                 digitalarchivedirectory.Path as directory_Path,
                                 digitalarchivedirectory.Type as directory_Type, 
                                 digitalarchivedirectory.CreationUserId as directory_CreationUserId, 
                                 digitalarchivedirectory.PermissionType as directory_PermissionType, 
                                 digitalarchivedirectory.Caption as directory_Caption
                             from 
                                 digitalarchivedirectory
                             left join
                                 digitalarchive
                             on
                                 digitalarchive.Path = digitalarchivedirectory.Path
                             left join
                                 assetsgrouppermissions
                             on
                                 assetsgrouppermissions.GroupId = @p_groupId and assetsgrouppermissions.Guid = digitalarchivedirectory.FolderIdentifier
                             where ";
            if (withEntityType)
            {
                // Example: with the flag set, the clause reads Type = @p_entityType and ( ... ),
                // so a PermissionType 0 folder of another type is still excluded.
                sql += @"         digitalarchivedirectory.Type = @p_entityType and ";
            }
            sql += @"            (
                                     digitalarchivedirectory.PermissionType = 0 
                                     or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                     or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                 )
                             order by archive_Name;";

            return sql;
        }

        /// <summary>
        /// Splits the joined rows into a file list and a folder list. Each folder is created once,
        /// keyed by Path, from whichever row first carries it.
        /// </summary>
        Tuple<List<DigitalArchiveDirectory>, List<DigitalArchive>> GetFilesAndFoldersFromDataTable(DataTable dt)
        {
            var digitalArchives = new List<DigitalArchive>();
            var digitalDirectories = new List<DigitalArchiveDirectory>();
            DigitalArchive archiveTemp;
            DigitalArchiveDirectory archiveDirTemp;
            // Holds the paths of folders already created. Both branches below read and write it,
            // so a path is turned into a folder only once, whether it first appears in a file row
            // or in a file-less row.
            HashSet<string> digitalDirectoriesSet = new HashSet<string>();

            foreach (DataRow dr in dt.Rows)
            {
                // A row with a null archive_Guid comes from the left join matching no file, so it
                // carries only a folder; such rows go to the second branch.
                if (!dr.IsNull("archive_Guid")) //from DigitalArchive
                { 
                    // archive_Guid is known to be non-null here, but a malformed value makes new
                    // Guid throw. This method has no catch, so the exception reaches the public
                    // caller's catch and both lists come back empty.
                    archiveTemp = new DigitalArchive() { Guid = new Guid(dr["archive_Guid"].ToString()) };
                    if (!dr.IsNull("archive_Name"))
                        archiveTemp.Name = dr["archive_Name"].ToString();
                    if (!dr.IsNull("archive_Extension"))
                        archiveTemp.Extension = dr["archive_Extension"].ToString();
                    if (!dr.IsNull("archive_Description"))
                        archiveTemp.Description = dr["archive_Description"].ToString();
                    if (!dr.IsNull("archive_Path"))
                        archiveTemp.Path = dr["archive_Path"].ToString();
                    if (!dr.IsNull("archive_CreationDate"))
                        archiveTemp.CreationDate = Convert.ToDateTime(dr["archive_CreationDate"]);

                    if (!dr.IsNull("archive_LastChange"))
                        archiveTemp.LastChange = Convert.ToDateTime(dr["archive_LastChange"]);
                    if (!dr.IsNull("archive_LastUserChange"))
                        archiveTemp.LastUserChange = Convert.ToDateTime(dr["archive_LastUserChange"]);
                    if (!dr.IsNull("archive_HashTag"))
                        archiveTemp.HashTag = dr["archive_HashTag"].ToString();
                    if (!dr.IsNull("archive_CreationUserId"))
                        archiveTemp.CreationUserId = Convert.ToInt32(dr["archive_CreationUserId"]);
                    if (!dr.IsNull("archive_SystemArchive"))
                        archiveTemp.SystemArchive = Convert.ToBoolean(dr["archive_SystemArchive"]);

                    if (!dr.IsNull("archive_ExternalReferences"))
                    {
                        var externalReferences = dr["archive_ExternalReferences"].ToString();
                        if (!string.IsNullOrEmpty(externalReferences))
                        {
                            archiveTemp.ExternalReferences = JsonConvert.DeserializeObject<Dictionary<string, string>>(externalReferences);
                        }
                    }

                    // Every file row yields a file entry, but each folder path is added once: a
                    // folder holding three files appears in three rows and one folder entry.
                    digitalArchives.Add(archiveTemp);
                    //archive from this row have folder assigned
                    if (!digitalDirectoriesSet.Contains(archiveTemp.Path))
                    {
                        //save folder from this row
                        archiveDirTemp = new DigitalArchiveDirectory() { Path = archiveTemp.Path };
                        if (!dr.IsNull("directory_Id"))
                            archiveDirTemp.Id = Convert.ToInt32(dr["directory_Id"].ToString());
                        if (!dr.IsNull("directory_FolderIdentifier"))
                            archiveDirTemp.FolderIdentifier = new Guid(dr["directory_FolderIdentifier"].ToString());
                        if (!dr.IsNull("directory_Name"))
                            archiveDirTemp.Name = dr["directory_Name"].ToString();
                        if (!dr.IsNull("directory_IdParent"))
                            archiveDirTemp.IdParent = Convert.ToInt32(dr["directory_IdParent"].ToString());
                        // Type.GetType returns null for a type name it cannot resolve, and Type is
                        // then left null.
                        if (!dr.IsNull("directory_Type"))
                            archiveDirTemp.Type = Type.GetType(dr["directory_Type"].ToString());
                        if (!dr.IsNull("directory_CreationUserId"))
                            archiveDirTemp.CreationUserId = Convert.ToInt32(dr["directory_CreationUserId"].ToString());
                        if (!dr.IsNull("directory_PermissionType"))
                            archiveDirTemp.PermissionType = Convert.ToInt32(dr["directory_PermissionType"].ToString());
                        if (!dr.IsNull("directory_Caption"))
                            archiveDirTemp.Caption = dr["directory_Caption"].ToString();
                        // The set is keyed on the file's Path, which equals the directory Path
                        // through the join, so the later folder-only branch sees the same key.
                        digitalDirectoriesSet.Add(archiveTemp.Path);

                        digitalDirectories.Add(archiveDirTemp);
                    }
                }
                else if (!dr.IsNull("directory_Path")) //directory w/o file
                {
                    var dirPath = dr["directory_Path"].ToString();
                    if (!digitalDirectoriesSet.Contains(dirPath))
                    {
                        //save folder from this directory
                        archiveDirTemp = new DigitalArchiveDirectory() { Path = dirPath };
                        // Fills the folder the same way as the file branch above, but from a row
                        // whose archive columns are null.
                        if (!dr.IsNull("directory_Id"))
                            archiveDirTemp.Id = Convert.ToInt32(dr["directory_Id"].ToString());
                        if (!dr.IsNull("directory_FolderIdentifier"))
                            archiveDirTemp.FolderIdentifier = new Guid(dr["directory_FolderIdentifier"].ToString());
                        if (!dr.IsNull("directory_Name"))
                            archiveDirTemp.Name = dr["directory_Name"].ToString();
                        if (!dr.IsNull("directory_IdParent"))
                            archiveDirTemp.IdParent = Convert.ToInt32(dr["directory_IdParent"].ToString());
                        if (!dr.IsNull("directory_Type"))
                            archiveDirTemp.Type = Type.GetType(dr["directory_Type"].ToString());
                        if (!dr.IsNull("directory_CreationUserId"))
                            archiveDirTemp.CreationUserId = Convert.ToInt32(dr["directory_CreationUserId"].ToString());
                        if (!dr.IsNull("directory_PermissionType"))
                            archiveDirTemp.PermissionType = Convert.ToInt32(dr["directory_PermissionType"].ToString());
                        if (!dr.IsNull("directory_Caption"))
                            archiveDirTemp.Caption = dr["directory_Caption"].ToString();
                        // Recorded here so that a later row for the same path, with or without a
                        // file, does not add a second folder.
                        digitalDirectoriesSet.Add(dirPath);

                        digitalDirectories.Add(archiveDirTemp);
                    }
                }
            }

            // Folders are returned sorted by Caption, while files keep the SQL order by
            // archive_Name.
            return new Tuple<List<DigitalArchiveDirectory>, List<DigitalArchive>>(new List<DigitalArchiveDirectory>(digitalDirectories.OrderBy(x => x.Caption)), digitalArchives);
        }

        /// <summary>
        /// Returns files with their content from one record's folder, filtered by hashtag and
        /// permission. Rows without content are skipped, and any error returns null, not an empty
        /// list.
        /// </summary>
        public List<DigitalArchive> GetAllFilesFromFolderAndSubfolders(Type entityType, int userId, int groupId, string keyId, string hashTag = null)
        {
            // Filled row by row; an error partway through discards it, and the catch returns null
            // instead.
            var digitalArchives = new List<DigitalArchive>();

            try
            {
                // Content is read directly from the DatabaseResources table by an inner join on
                // the archive Guid, so a file with no resource row is left out, and the resource
                // manager is not used. Example: hashTag inv matches stored tags such as #invoice
                // through LIKE %inv%, and a null hashTag turns the filter off.
                var dt = _currentDb.GetDataTable(@" select DigitalArchive.Name as Name, DigitalArchive.Guid as Guid, Resources.Content as Content, DigitalArchive.HashTag as HashTag, DigitalArchive.ExternalReferences as ExternalReferences, DigitalArchive.Extension as Extension from DigitalArchive
                                inner join DigitalArchiveDirectory
                                on DigitalArchiveDirectory.Path = DigitalArchive.Path
                                inner join DatabaseResources as Resources
                                on Resources.Id = DigitalArchive.Guid
                                left join assetsgrouppermissions
                                on assetsgrouppermissions.GroupId = @p_groupId and assetsgrouppermissions.Guid = digitalarchivedirectory.FolderIdentifier
                                where
                                	DigitalArchiveDirectory.Type = @p_entityType
                                    and
                                    DigitalArchiveDirectory.Name = @p_keyId
                                    and
                                    (@p_hashTag is null or DigitalArchive.HashTag like concat('%', @p_hashTag, '%'))
                                    and
                                    (
                                        digitalarchivedirectory.PermissionType = 0 
                                        or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                        or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                    )
                            ", _currentDb.CreateParameter("@p_userId", userId), _currentDb.CreateParameter("@p_groupId", groupId),
                            _currentDb.CreateParameter("@p_entityType", entityType.FullName), _currentDb.CreateParameter("@p_keyId", keyId), _currentDb.CreateParameter("@p_hashTag", hashTag));
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A row must have both Guid and Content to be kept; the other columns are
                        // optional.
                        if (!dr.IsNull("Guid") && !dr.IsNull("Content") && dr["Content"] != null)
                        {
                            var archive = new DigitalArchive() { Guid = new Guid(dr["Guid"].ToString()) };
                            // The cast throws if the column holds anything other than a byte
                            // array, and the catch then returns null for the whole call.
                            archive.Content = (byte[])dr["Content"];
                            // HashTag, Name and Extension are read without a null check, so a
                            // database NULL becomes an empty string.
                            archive.HashTag = dr["HashTag"].ToString();
                            archive.Name = dr["Name"].ToString();
                            if (!dr.IsNull("ExternalReferences"))
                            {
                                var externalReferences = dr["ExternalReferences"].ToString();
                                if (!string.IsNullOrEmpty(externalReferences))
                                {
                                    archive.ExternalReferences = JsonConvert.DeserializeObject<Dictionary<string, string>>(externalReferences);
                                }
                            }
                            // Only the selected columns are set. Path, Description, the dates and
                            // the user fields keep their defaults on these results.
                            archive.Extension = dr["Extension"].ToString();
                            digitalArchives.Add(archive);
                        }
                    }
                }
                else
                    throw new Exception(Language.Translate(41282));

                return digitalArchives;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The other listing methods here return an empty collection on error; this one
                // returns null instead.
                return null;
            }

        }
    }
}
