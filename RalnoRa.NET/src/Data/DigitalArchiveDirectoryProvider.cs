/*
 * Maps rows of the DigitalArchiveDirectory table to folder entities and back, through one
 * DbUniversal connection fixed when the provider is built. Reads build a parameterized query,
 * fetch a DataRow or DataTable, and hand each row to GetFromDataRow. The permission-aware lists
 * left-join assetsgrouppermissions for the caller's group and filter on PermissionType. Save sends
 * new folders to Insert and existing ones to Update; on MySQL both write extension data through
 * ExtendableObjectDataProvider first, and Delete also removes group permission rows through
 * AssetsGroupsPermissionsProvider. CreateFolderWithParent writes system folders directly, with an
 * Id taken from GetNextSugestedId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class DigitalArchiveDirectoryProvider : IEntityProvider<DigitalArchiveDirectory>, IEntityProvider<DigitalArchiveDirectory, string>
    {
        /// <summary>
        /// All queries run against this connection; the default constructor binds to the current
        /// global database.
        /// </summary>
        private readonly DbUniversal _currentDb;

        /// <summary>
        /// The connection is read from Db.CurrentDatabase once, here. If the global database is
        /// later reassigned, an existing provider keeps querying the connection it captured.
        /// </summary>
        public DigitalArchiveDirectoryProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// The context is stored without a null check. A null context shows up only when a method
        /// first uses it. The helper providers built in Delete, Insert and Update receive this same
        /// connection.
        /// </summary>
        public DigitalArchiveDirectoryProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every folder, whatever its permissions, ordered by caption.
        /// </summary>
        public List<DigitalArchiveDirectory> GetAll()
        {
            try
            {
                // No permission filter is applied here, unlike the GetAll(userId, groupId)
                // overload. The columns come from this one table, so they carry the names
                // GetFromDataRow reads.
                DataTable dt = _currentDb.GetDataTable("select * from digitalarchivedirectory order by Caption;");

                List<DigitalArchiveDirectory> l = new List<DigitalArchiveDirectory>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DigitalArchiveDirectory obj = GetFromDataRow(dt.Rows[i]);
                    if (obj != null)
                    {
                        l.Add(obj);
                    }
                }
                return l;
            }
            catch (Exception e)
            {
                // A failure while querying or building the list gives an empty list. A failure
                // mapping one row does not reach this catch, because GetFromDataRow returns null
                // instead of throwing.
                Log.Write(e);
                return new List<DigitalArchiveDirectory>();
            }
        }

        /// <summary>
        /// Lists every folder the user may see. PermissionType 0 is visible to all, 1 only to its
        /// creator, and 2 only when a permission row exists for the given group.
        /// </summary>
        public List<DigitalArchiveDirectory> GetAll(int userId, int groupId)
        {
            try
            {
                // The group filter sits in the join condition and not in the where clause. This
                // keeps folders with no permission row in the result, so public and owner-only
                // folders still appear through the left join.
                const string queryString =
                                @" select * 
                                from 
                                    digitalarchivedirectory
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
	                            order by digitalarchivedirectory.Caption;";

                // @p_groupId appears twice in the query text, once in the join and once in the
                // where clause, but only one parameter object is created for it.
                DbParameter[] parameters =
                    {
                        _currentDb.CreateParameter("@p_userId", userId),
                        _currentDb.CreateParameter("@p_groupId", groupId)
                    };

                // Example: a folder with PermissionType 2 has a permission row for group 5 only.
                // Called with groupId 5, the join fills assetsgrouppermissions.GroupId and the
                // folder is kept. Called with groupId 7, the join yields null there and the folder
                // is dropped. A PermissionType 1 folder created by user 3 appears only when userId
                // is 3.
                DataTable dt = _currentDb.GetDataTable(queryString, parameters);

                List<DigitalArchiveDirectory> l = new List<DigitalArchiveDirectory>();
                // Rows that GetFromDataRow cannot map come back as null and are skipped, so one
                // bad row does not drop the whole list.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DigitalArchiveDirectory obj = GetFromDataRow(dt.Rows[i]);
                    if (obj != null)
                    {
                        l.Add(obj);
                    }
                }
                return l;
            }
            catch (Exception e)
            {
                // Listing methods log the error and return an empty list, while the single-item
                // Get methods rethrow. Callers cannot tell a failed query from having no folders.
                Log.Write(e);
                return new List<DigitalArchiveDirectory>();
            }
        }

        /// <summary>
        /// Returns null when no row has this Id. A row that GetFromDataRow cannot map also comes
        /// back as null, so null can mean either case. Database errors are logged and rethrown.
        /// </summary>
        public DigitalArchiveDirectory Get(int id)
        {
            DbParameter[] parameters = new DbParameter[1];
            const string sSql =
                        "Select " +
                        "        Id, Name, FolderIdentifier, IdParent, Path, Type, CreationUserId, PermissionType, Caption " +
                        "    From DigitalArchiveDirectory " +
                        "    Where " +
                        "        Id = @p_id;";
            try
            {
                // Creating the parameter inside the try means a failure here is also logged before
                // it propagates.
                parameters[0] = _currentDb.CreateParameter("@p_id", id);
                DataRow dr = _currentDb.GetDataRow(sSql, parameters);
                if (dr == null)
                {
                    return null;
                }
                return GetFromDataRow(dr);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// entityType is compared through its FullName, the same form that Insert, Update and
        /// CreateFolderWithParent write to the Type column. A null entityType throws
        /// NullReferenceException inside the try, and that exception is logged and rethrown.
        /// </summary>
        public DigitalArchiveDirectory Get(string name, int idParent, Type entityType)
        {
            DbParameter[] parameters = new DbParameter[3];
            // Name, parent and type are not shown to be unique. ORDER BY ID makes the row returned
            // the lowest Id when GetDataRow takes the first row.
            const string sSql = @"Select 
                            Id, Name, FolderIdentifier, IdParent, Path, Type, CreationUserId, PermissionType, Caption 
                        From DigitalArchiveDirectory
                        Where
                            Name = @p_name AND
                            IdParent = @p_idParent AND
                            Type = @p_type
                        ORDER BY ID;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_name", name);
                parameters[1] = _currentDb.CreateParameter("@p_idParent", idParent);
                parameters[2] = _currentDb.CreateParameter("@p_type", entityType.FullName);
                DataRow dr = _currentDb.GetDataRow(sSql, parameters);
                if (dr == null)
                {
                    return null;
                }
                return GetFromDataRow(dr);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Matches the name, type FullName and caption that CreateFolderWithParent writes for each
        /// folder it creates. It can therefore find a system folder before another is created with
        /// the same values.
        /// </summary>
        public DigitalArchiveDirectory Get(string name, Type entityType, string caption)
        {
            DbParameter[] parameters = new DbParameter[3];
            // Only system folders (CreationUserId -1) are matched, as created by
            // CreateFolderWithParent.
            const string sSql =
                        @"Select 
                            Id, Name, FolderIdentifier, IdParent, Path, Type, CreationUserId, PermissionType, Caption 
                        From DigitalArchiveDirectory
                        Where
                            CreationUserId = -1
                            and
                            Name = @p_name
                            and
                            Type = @p_type
                            and
                            Caption = @p_caption
                        ORDER BY ID;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_name", name);
                parameters[1] = _currentDb.CreateParameter("@p_type", entityType.FullName);
                parameters[2] = _currentDb.CreateParameter("@p_caption", caption);
                DataRow dr = _currentDb.GetDataRow(sSql, parameters);
                if (dr == null)
                {
                    return null;
                }
                return GetFromDataRow(dr);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Example: under parent 3, folder Id 8 has type A and folder Id 5 has type B, and both are
        /// captioned "Docs". This call returns Id 5, because of ORDER BY ID, whatever type the
        /// caller wants.
        /// </summary>
        public DigitalArchiveDirectory Get(int idParent, string caption)
        {
            DbParameter[] parameters = new DbParameter[2];
            // Matches on caption alone within the parent, across all types.
            const string sSql =
                        @"Select 
                            Id, Name, FolderIdentifier, IdParent, Path, Type, CreationUserId, PermissionType, Caption 
                        From DigitalArchiveDirectory
                        Where
                            IdParent = @p_idParent
                            and
                            Caption = @p_caption
                        ORDER BY ID;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_idParent", idParent);
                parameters[1] = _currentDb.CreateParameter("@p_caption", caption);
                DataRow dr = _currentDb.GetDataRow(sSql, parameters);
                if (dr == null)
                {
                    return null;
                }
                return GetFromDataRow(dr);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// A non-numeric key throws FormatException, and a null key converts to 0.
        /// </summary>
        public DigitalArchiveDirectory Get(string KeyId)
        {
            // Delegates to Get(int). A missing row therefore gives null, and a database error is
            // logged and rethrown there. The FormatException from Convert is thrown before any
            // logging.
            return Get(Convert.ToInt32(KeyId));
        }

        /// <summary>
        /// FolderIdentifier is the key that Delete and the group permission rows use for a folder.
        /// This overload looks a folder up by that key instead of by Id.
        /// </summary>
        public DigitalArchiveDirectory Get(Guid folderIdentifier)
        {
            DbParameter[] parameters = new DbParameter[1];
            const string sSql =
                        "Select " +
                        "        Id, Name, FolderIdentifier, IdParent, Path, Type, CreationUserId, PermissionType, Caption " +
                        "    From DigitalArchiveDirectory " +
                        "    Where " +
                        "        FolderIdentifier = @p_folderIdentifier;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_folderIdentifier", folderIdentifier);
                DataRow dr = _currentDb.GetDataRow(sSql, parameters);
                if (dr == null)
                {
                    return null;
                }
                return GetFromDataRow(dr);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Order matters here: the MySQL extension data goes first, then the folder row, then
        /// the group permission rows keyed by the GUID's string form. A failure part way leaves the
        /// earlier steps done.
        /// </summary>
        public bool Delete(DigitalArchiveDirectory Entity)
        {
            DbParameter[] parameters = new DbParameter[1];
            const string sSql =
                    "Delete from DigitalArchiveDirectory " +
                    "    Where " +
                    "        FolderIdentifier = @p_folderIdentifier;";
            try
            {
                // On MySQL the extension data is removed first, before the folder row.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // A fresh extension-data provider is built for each call and bound to this
                    // provider's connection. On other database types no extension data is touched.
                    ExtendableObjectDataProvider<DigitalArchiveDirectory> dataProvider =
                        new ExtendableObjectDataProvider<DigitalArchiveDirectory>(_currentDb);
                    dataProvider.Delete(Entity);
                }

                // Rows are matched by FolderIdentifier, not by Id, so every row carrying this GUID
                // is removed. A null Entity throws a NullReferenceException, which is logged and
                // rethrown.
                parameters[0] = _currentDb.CreateParameter("@p_folderIdentifier", Entity.FolderIdentifier);
                _currentDb.ExecuteCommand(sSql, parameters);

                // Permission rows are found by Guid.ToString(), which uses the default hyphenated
                // "D" format.
                AssetsGroupsPermissionsProvider.Delete(_currentDb, Entity.FolderIdentifier.ToString());

                // Returns true whenever no exception was thrown, even if no folder row matched the
                // GUID.
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// isNew alone picks the path; the entity is not checked. A failure inside Insert or Update
        /// is logged there, logged again here, and then rethrown. The method returns true only when
        /// the chosen write finished without an exception.
        /// </summary>
        public bool Save(DigitalArchiveDirectory Entity, bool isNew)
        {
            try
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
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Id is not supplied, so the database assigns it and the entity's Id is not updated here.
        /// </summary>
        private void Insert(DigitalArchiveDirectory Entity)
        {
            DbParameter[] parameters = new DbParameter[8];
            const string sSql =
            "Insert into DigitalArchiveDirectory(" +
            "   FolderIdentifier, Name, IdParent, Path, Type, CreationUserId, PermissionType, Caption " +
            ")" +
            "values(" +
            "   @p_folderIdentifier, @p_name, @p_idParent, @p_path, @p_type, @p_creationUserId, @p_permissionType, @p_caption " +
            ");";
            try
            {
                // The GUID is stored as its string form here, while Update and Get(Guid) pass the
                // Guid value directly.
                parameters[0] = _currentDb.CreateParameter("@p_folderIdentifier", Entity.FolderIdentifier.ToString());
                parameters[1] = _currentDb.CreateParameter("@p_name", Entity.Name);
                parameters[2] = _currentDb.CreateParameter("@p_idParent", Entity.IdParent);
                parameters[3] = _currentDb.CreateParameter("@p_path", Entity.Path);
                // A null Entity.Type throws here, before anything is written. The catch below
                // still runs its permission cleanup for the folder's GUID.
                parameters[4] = _currentDb.CreateParameter("@p_type", Entity.Type.FullName);
                parameters[5] = _currentDb.CreateParameter("@p_creationUserId", Entity.CreationUserId);
                parameters[6] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                parameters[7] = _currentDb.CreateParameter("@p_caption", Entity.Caption);

                // On MySQL the extension data is saved before the folder row is written.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<DigitalArchiveDirectory> dataProvider = new ExtendableObjectDataProvider<DigitalArchiveDirectory>(_currentDb);
                    dataProvider.Save(Entity, false);
                }

                // If this insert fails after the MySQL extension data was saved above, that data
                // stays. The catch removes only the permission rows.
                _currentDb.ExecuteCommand(sSql, parameters);
            }
            catch (Exception e)
            {
                // On any failure, group permission rows for this folder's GUID are removed before
                // the error is rethrown, so a failed insert leaves no orphan permissions.
                AssetsGroupsPermissionsProvider.Delete(_currentDb, Entity.FolderIdentifier.ToString());
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Matches by Id and overwrites every column, FolderIdentifier included.
        /// </summary>
        private void Update(DigitalArchiveDirectory Entity)
        {
            DbParameter[] parameters = new DbParameter[9];
            const string sSql =
                 "Update DigitalArchiveDirectory " +
                 "    Set " +
                 "        Name = @p_name, FolderIdentifier = @p_folderIdentifier, IdParent = @p_idParent, " +
                 "        Path = @p_path, Type = @p_type, CreationUserId = @p_creationUserId, PermissionType = @p_permissionType, " +
                 "        Caption = @p_caption " +
                 "    Where " +
                 "        Id = @p_id;";
            try
            {
                // Id selects the row, so Entity.Id must already hold the database Id, for example
                // from a Get overload. Insert does not set Entity.Id.
                parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                parameters[1] = _currentDb.CreateParameter("@p_folderIdentifier", Entity.FolderIdentifier);
                parameters[2] = _currentDb.CreateParameter("@p_name", Entity.Name);
                parameters[3] = _currentDb.CreateParameter("@p_idParent", Entity.IdParent);
                parameters[4] = _currentDb.CreateParameter("@p_path", Entity.Path);
                parameters[5] = _currentDb.CreateParameter("@p_type", Entity.Type.FullName);
                parameters[6] = _currentDb.CreateParameter("@p_creationUserId", Entity.CreationUserId);
                parameters[7] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                parameters[8] = _currentDb.CreateParameter("@p_caption", Entity.Caption);

                // Uses the same order as Insert: on MySQL the extension data is saved before the
                // row update, again with false as the second argument.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<DigitalArchiveDirectory> dataProvider = new ExtendableObjectDataProvider<DigitalArchiveDirectory>(_currentDb);
                    dataProvider.Save(Entity, false);
                }

                // Nothing checks that a row matched. An unknown Id updates nothing, returns
                // normally, and Save then reports true.
                _currentDb.ExecuteCommand(sSql, parameters);
            }
            catch (Exception e)
            {
                // Unlike Insert, this catch leaves the group permission rows untouched.
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Besides renaming, this also overwrites CreationUserId. Setting it to -1 or away from -1
        /// changes whether Get(name, type, caption) treats the row as a system folder.
        /// </summary>
        public bool UpdateNameAndCaption(DigitalArchiveDirectory directory)
        {
            DbParameter[] parameters = new DbParameter[4];
            const string sSql =
                 "Update DigitalArchiveDirectory " +
                 "    Set " +
                 "        Name = @p_name, Caption = @p_caption, CreationUserId = @p_creationUserId " +
                 "    Where " +
                 "        Id = @p_id;";
            try
            {
                // Only Name, Caption and CreationUserId are written. Path, Type, IdParent,
                // PermissionType and FolderIdentifier keep their stored values.
                parameters[0] = _currentDb.CreateParameter("@p_id", directory.Id);
                parameters[1] = _currentDb.CreateParameter("@p_name", directory.Name);
                parameters[2] = _currentDb.CreateParameter("@p_caption", directory.Caption);
                parameters[3] = _currentDb.CreateParameter("@p_creationUserId", directory.CreationUserId);

                _currentDb.ExecuteCommand(sSql, parameters);

                // Returns true even when no row has the given Id. Errors are logged and rethrown,
                // not turned into false.
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        public List<DigitalArchiveDirectory> GetEntityListByType(Type type, int userId, int groupId)
        {
            DataTable dt = null;
            DbParameter[] parameters = new DbParameter[3];
            try
            {
                // Applies the same visibility rules as GetAll(userId, groupId), narrowed to
                // folders whose Type column equals type.FullName. Results are ordered by caption.
                const string queryString =
                                @" select * 
                                from 
                                    digitalarchivedirectory
                                left join
                                    assetsgrouppermissions
                                on
                                    assetsgrouppermissions.GroupId = @p_groupId and assetsgrouppermissions.Guid = digitalarchivedirectory.FolderIdentifier
                                where 
                                (
                                    digitalarchivedirectory.Type = @p_type
                                    and
                                    (
                                        digitalarchivedirectory.PermissionType = 0 
                                        or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                        or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                    )
                                )
	                            order by digitalarchivedirectory.Caption;";

                // A null type throws here. The catch logs it and returns an empty list, which
                // looks the same as having no matching folders.
                parameters[0] = _currentDb.CreateParameter("@p_type", type.FullName);
                parameters[1] = _currentDb.CreateParameter("@p_userId", userId);
                parameters[2] = _currentDb.CreateParameter("@p_groupId", groupId);

                dt = _currentDb.GetDataTable(queryString, parameters);

                List<DigitalArchiveDirectory> l = new List<DigitalArchiveDirectory>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DigitalArchiveDirectory obj = GetFromDataRow(dt.Rows[i]);
                    if (obj != null)
                    {
                        l.Add(obj);
                    }
                }
                return l;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return new List<DigitalArchiveDirectory>();
            }
        }

        public List<DigitalArchiveDirectory> GetEntityList(Type type, string keyId, int userId, int groupId)
        {
            DataTable dt = null;
            DbParameter[] parameters = new DbParameter[4];
            // Only one of two fixed fragments is spliced into the query text, and keyId itself
            // travels as a parameter. Example: with keyId null or "", the second branch repeats
            // the first, so only root folders of the type come back. With keyId "abc", the result
            // is the root folders of the type plus any visible folder of that type named "abc" at
            // any depth.
            try
            {
                // The first branch returns root folders of the type (IdParent 0). Both branches
                // apply the public, owner and group rules.
                string queryString =
                                @" select * 
                                from 
                                    digitalarchivedirectory
                                left join
                                    assetsgrouppermissions
                                on
                                    assetsgrouppermissions.GroupId = @p_groupId and assetsgrouppermissions.Guid = digitalarchivedirectory.FolderIdentifier
                                where 
                                (
                                    ( digitalarchivedirectory.IdParent = 0 and digitalarchivedirectory.Type = @p_type
                                        and
                                        (
                                            digitalarchivedirectory.PermissionType = 0 
                                            or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                            or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                        )
                                    )
                                    or
                                    (
                                        digitalarchivedirectory.Type = @p_type
                                        and " + (string.IsNullOrEmpty(keyId) ? " digitalarchivedirectory.IdParent = 0 " : " digitalarchivedirectory.Name = @p_keyId ") +
                                       @"and
                                        (
                                            digitalarchivedirectory.PermissionType = 0 
                                            or ( digitalarchivedirectory.PermissionType = 1 and digitalarchivedirectory.CreationUserId = @p_userId ) 
                                            or ( digitalarchivedirectory.PermissionType = 2 and assetsgrouppermissions.GroupId = @p_groupId )
                                        )
                                    )
                                )
	                            order by digitalarchivedirectory.Caption;";

                parameters[0] = _currentDb.CreateParameter("@p_type", type.FullName);
                // The parameter is always created, even when the query text does not reference it.
                parameters[1] = _currentDb.CreateParameter("@p_keyId", keyId);
                parameters[2] = _currentDb.CreateParameter("@p_userId", userId);
                parameters[3] = _currentDb.CreateParameter("@p_groupId", groupId);

                // The root folders and the folders matched by name come back in one list ordered
                // by caption, not grouped by branch.
                dt = _currentDb.GetDataTable(queryString, parameters);

                List<DigitalArchiveDirectory> l = new List<DigitalArchiveDirectory>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DigitalArchiveDirectory obj = GetFromDataRow(dt.Rows[i]);
                    if (obj != null)
                    {
                        l.Add(obj);
                    }
                }
                return l;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return new List<DigitalArchiveDirectory>();
            }
        }

        /// <summary>
        /// Any column that is DB null keeps the entity's default value. Any conversion failure,
        /// such as a FolderIdentifier that is not a GUID, is logged and yields null instead of an
        /// exception.
        /// </summary>
        public DigitalArchiveDirectory GetFromDataRow(DataRow dr)
        {
            try
            {
                // Columns are read by name, so any row that has these nine columns maps, including
                // joined rows from select *. A missing column makes IsNull throw
                // ArgumentException, which the catch turns into a null result.
                DigitalArchiveDirectory oDigitalArchiveDirectory = new DigitalArchiveDirectory();
                if (!dr.IsNull("Id"))
                {
                    // Numbers go through ToString and Convert.ToInt32, so whatever numeric type
                    // the driver returns is accepted. Example: an Int64 value of 41 becomes "41"
                    // and then 41. A value above int.MaxValue throws OverflowException, and the
                    // row maps to null.
                    oDigitalArchiveDirectory.Id = Convert.ToInt32(dr["Id"].ToString());
                }
                if (!dr.IsNull("FolderIdentifier"))
                {
                    // The Guid constructor parses the text form. Insert stores the value from
                    // Guid.ToString(), and a column returned as a Guid gives the same text through
                    // ToString.
                    oDigitalArchiveDirectory.FolderIdentifier = new Guid(dr["FolderIdentifier"].ToString());
                }
                if (!dr.IsNull("Name"))
                {
                    oDigitalArchiveDirectory.Name = dr["Name"].ToString();
                }
                if (!dr.IsNull("IdParent"))
                {
                    oDigitalArchiveDirectory.IdParent = Convert.ToInt32(dr["IdParent"].ToString());
                }
                if (!dr.IsNull("Path"))
                {
                    oDigitalArchiveDirectory.Path = dr["Path"].ToString();
                }
                if (!dr.IsNull("Type"))
                {
                    // The column holds the type's FullName. Type.GetType returns null when that
                    // name cannot be resolved from the loaded assemblies, for example when the
                    // type lives outside the calling assembly and mscorlib.
                    oDigitalArchiveDirectory.Type = Type.GetType(dr["Type"].ToString());
                }
                if (!dr.IsNull("CreationUserId"))
                {
                    oDigitalArchiveDirectory.CreationUserId = Convert.ToInt32(dr["CreationUserId"].ToString());
                }
                if (!dr.IsNull("PermissionType"))
                {
                    oDigitalArchiveDirectory.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
                }
                if (!dr.IsNull("Caption"))
                {
                    oDigitalArchiveDirectory.Caption = dr["Caption"].ToString();
                }

                // Each property whose column was null keeps the value set by new
                // DigitalArchiveDirectory().
                return oDigitalArchiveDirectory;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return null;
            }
        }

        /// <summary>
        /// Suggests the next Id as the current maximum plus one. An empty table gives 1; a maximum
        /// of 41 gives 42. A result of 0 means the lookup failed.
        /// </summary>
        public int GetNextSugestedId()
        {
            DataRow dr;
            // The ifnull wrapper keeps the expression numeric when max(Id) is NULL on an empty
            // table.
            const string sSql = " Select ifnull(max(Id),0) + 1 from DigitalArchiveDirectory;";
            try
            {
                dr = _currentDb.GetDataRow(sSql);
                if (dr != null)
                {
                    // The value is read by position because the computed column has no alias.
                    return Convert.ToInt32(dr[0].ToString());
                }
                return 0;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return 0;
            }
        }

        /// <summary>
        /// A null or empty name, a negative idParent or a null type returns false without querying.
        /// </summary>
        public bool VerifyIfExists(string name, int idParent, Type type)
        {
            // An idParent of 0, used for root folders, passes this check; only negative values are
            // rejected.
            if (!string.IsNullOrEmpty(name) && idParent >= 0 && type != null)
            {
                // Only presence matters, so limit 1 stops at the first matching row, whichever Id
                // it has. The type is compared by FullName, as in the other lookups.
                const string sSql =
                        "Select " +
                        "        Id " +
                        "    From DigitalArchiveDirectory " +
                        "    Where " +
                        "        Name = @p_name AND " +
                        "        IdParent = @p_idParent " +
                        "AND " +
                        "        Type = @p_type limit 1;";
                try
                {
                    DbParameter[] parameters =
                    {
                        _currentDb.CreateParameter("@p_name", name),
                        _currentDb.CreateParameter("@p_idParent", idParent),
                        _currentDb.CreateParameter("@p_type", type.FullName)
                    };
                    DataRow dr = _currentDb.GetDataRow(sSql, parameters);
                    // Any row means a match, and no row falls through to false. Unlike the list
                    // methods, a database error here is logged and rethrown instead of reported as
                    // false.
                    if (dr != null)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Log.Write(e);
                    throw;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a system folder: CreationUserId -1 and PermissionType 0, meaning public.
        /// Get(name, type, caption) finds such folders through CreationUserId = -1.
        /// </summary>
        public DigitalArchiveDirectory CreateFolderWithParent<T>(string caption, DigitalArchiveDirectory parentFolder, string name)
        {
            try
            {
                // The GUID is generated first so that FolderIdentifier and the last segment of
                // Path share the same value.
                Guid directoryId = Guid.NewGuid();
                // The Id is set explicitly from max+1, unlike Insert, which leaves Id to the
                // database. Two concurrent calls can compute the same value.
                int id = GetNextSugestedId();
                // The entity is filled locally and returned as written, so the caller gets the Id
                // and GUID without reading the row back.
                DigitalArchiveDirectory directory = new DigitalArchiveDirectory();
                const string sSql =
                "Insert into DigitalArchiveDirectory(" +
                "   Id, FolderIdentifier, Name, IdParent, Path, Type, CreationUserId, PermissionType, Caption " +
                ")" +
                "values(" +
                "   @p_id, @p_folderIdentifier, @p_name, @p_idParent, @p_path, @p_type, @p_creationUserId, @p_permissionType, @p_caption " +
                ");";

                // A null parent makes a root folder with IdParent 0 under a fixed system path.
                // Otherwise the path extends the parent's path with "/" and the new GUID, e.g.
                // "A/B" becomes "A/B/<guid>".
                if (parentFolder == null)
                {
                    directory.IdParent = 0;
                    directory.Path = $"XD - Gestão Comercial/Pasta de Sistema/{directoryId}";
                }
                else
                {
                    // The parent's Id becomes IdParent, and its Path is used as is. A parent with
                    // a null Path gives a path of "/" followed by the GUID, because string
                    // interpolation renders null as empty.
                    directory.IdParent = parentFolder.Id;
                    directory.Path = $"{parentFolder.Path}/{directoryId}";

                }

                directory.Id = id;
                directory.FolderIdentifier = directoryId;
                directory.Name = name;
                // The type argument T, not a runtime value, decides the Type column through
                // typeof(T).FullName. The Get overloads and type-filtered lists match on that
                // FullName.
                directory.Type = typeof(T);
                directory.CreationUserId = -1;
                directory.PermissionType = 0;
                directory.Caption = caption;

                List<IDbDataParameter> parameters = new List<IDbDataParameter>
                {
                    _currentDb.CreateParameter("@p_id", directory.Id),
                    _currentDb.CreateParameter("@p_folderIdentifier", directory.FolderIdentifier),
                    _currentDb.CreateParameter("@p_name", directory.Name),
                    _currentDb.CreateParameter("@p_idParent", directory.IdParent),
                    _currentDb.CreateParameter("@p_path", directory.Path),
                    _currentDb.CreateParameter("@p_type", directory.Type.FullName),
                    _currentDb.CreateParameter("@p_creationUserId", directory.CreationUserId),
                    _currentDb.CreateParameter("@p_permissionType", directory.PermissionType),
                    _currentDb.CreateParameter("@p_caption", directory.Caption)
                };

                // Unlike Insert, no MySQL extension data is saved and no permission rows are
                // touched, and FolderIdentifier goes in as a Guid value. If GetNextSugestedId
                // returned 0 after a failure, this insert still runs with Id 0.
                _currentDb.ExecuteCommand(sSql, parameters.ToArray());

                // The returned folder already carries the Id that was written, unlike an entity
                // passed through Insert.
                return directory;
            }
            catch (Exception e)
            {
                Log.Write(e);
                // Failures are logged and give null, so callers must check the result before using
                // it.
                return null;
            }
        }
    }
}
