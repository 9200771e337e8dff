/*
 * Reads user tasks and their resource tree from the database and turns them into counts for a
 * navigation view, plus bulk changes keyed by assignee. FillProviderResources loads each
 * resource's parent link into shared in-memory collections. GetNavTasks, GetChildResourcesIds,
 * GetResourceDepartmentId and GetResourceProjectId read the tree only from those collections, so
 * FillProviderResources must run first or they see an empty tree. GetNavTasks and GetTasks count
 * only tasks whose resource grants the current user Read, ReadWrite or Manager in
 * usertaskpermission. Database errors are logged and rethrown.
 */
using RalnoRa.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class UserTasksProvider
    {
        /// <summary>
        /// Set once by a constructor and used for every query; the parameterless constructor takes
        /// Db.CurrentDatabase.
        /// </summary>
        private DbUniversal _currentDb;
        /// <summary>
        /// Only rows with both Id and ParentId are kept, and a ParentId of 0 marks a top-level
        /// resource. Only FillProviderResources fills this.
        /// </summary>
        private Dictionary<int, int> _resourcesIds = new Dictionary<int, int>(); //[ResouceId, ParentId]
        /// <summary>
        /// Ids whose ParentId is 0, the tree roots; GetNavTasks reports one subtree total per
        /// entry.
        /// </summary>
        private List<int> _masterResources = new List<int>();
        /// <summary>
        /// Ids whose parent is a root, the second tree level; resources deeper than that are in
        /// neither list.
        /// </summary>
        private List<int> _subResources = new List<int>();

        public UserTasksProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public UserTasksProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Rebuilds the three resource collections from usertaskresources. Clearing them first
        /// means an empty table leaves them empty rather than stale. A row with a null Id or
        /// ParentId is skipped. A repeated Id makes Dictionary.Add throw, which is logged and
        /// rethrown with the map partly filled and both lists empty.
        /// </summary>
        public void FillProviderResources()
        {
            _resourcesIds.Clear();
            _masterResources.Clear();
            _subResources.Clear();

            try
            {
                string sqlSentence = "SELECT Id, ParentId FROM usertaskresources;";

                DataTable resourcesTable = _currentDb.GetDataTable(sqlSentence);

                if (resourcesTable.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in resourcesTable.Rows)
                    {
                        if (!dataRow.IsNull("Id") && !dataRow.IsNull("ParentId"))
                        {
                            _resourcesIds.Add(
                                Convert.ToInt32(dataRow["Id"].ToString()),
                                Convert.ToInt32(dataRow["ParentId"].ToString())
                            );
                        }
                    }

                    if (_resourcesIds.Count > 0)
                    {
                        // Roots must be known before the second query, which keeps entries whose
                        // parent is a root. Example: links 1→0, 2→1, 3→2 give masters [1] and subs
                        // [2]; 3 is in neither.
                        _masterResources = _resourcesIds.Where(x => x.Value == 0).Select(x => x.Key).ToList();
                        _subResources = _resourcesIds.Where(x => _masterResources.Contains(x.Value)).Select(x => x.Key).ToList();
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns five count maps. Keys 0 to 5 of [0] cover tasks assigned to the current user:
        /// total, urgent, overdue, incomplete, recurring, then tasks the user created whoever holds
        /// them. Keys 0 to 5 of [1] cover all visible tasks: total, urgent, overdue, incomplete,
        /// recurring, unassigned. [2] and [3] map root and second-level resources to subtree
        /// totals, and [4] maps assignee Id to task count.
        /// </summary>
        public Dictionary<int, int>[] GetNavTasks()
        {
            // These defaults are what comes back when the query has an unexpected shape: zeros for
            // the twelve counters and empty maps for the rest.
            Dictionary<int, int>[] navTasks = new Dictionary<int, int>[] {
                new Dictionary<int, int>() {
                    { 0, 0 },
                    { 1, 0 },
                    { 2, 0 },
                    { 3, 0 },
                    { 4, 0 },
                    { 5, 0 },
                }, 
                new Dictionary<int, int>() {
                    { 0, 0 },
                    { 1, 0 },
                    { 2, 0 },
                    { 3, 0 },
                    { 4, 0 },
                    { 5, 0 },
                }, 
                new Dictionary<int, int>(), 
                new Dictionary<int, int>(), 
                new Dictionary<int, int>(), 
            };

            try
            {
                // This shared FROM/WHERE tail is appended to all three statements, so each one
                // counts the same visible tasks. The permission values are written into the text
                // as numbers, and only the user Id is a parameter.
                string sqlTable = @"
                            from usertask
                            INNER JOIN usertaskpermission AS permissions ON UserTask.TaskResourceId = permissions.TaskResourceId
                            WHERE permissions.Permission IN (" + (long)Framework.Authorization.Permission.Read + ", " + (long)Framework.Authorization.Permission.ReadWrite + ", " + (long)Framework.Authorization.Permission.Manager + @") AND permissions.UserId = @p_userId";

                // First result set: one row of conditional sums. Urgent means Priority equals
                // @p_urgent (5), and incomplete means PercentComplete below 100. Overdue means
                // incomplete with an end date before today, comparing dates only, so a task ending
                // today is not overdue. Recurring means non-empty RecurrenceInfo.
                string sqlSentence = @"
                                    select sum(case when AssignTo = @p_userId then 1 else 0 end) as UserTotal,
                                          sum(case when Priority = @p_urgent and AssignTo = @p_userId then 1 else 0 end) as UserUrgent,
                                          sum(case when PercentComplete < @p_complete and DATE(EndTime) < DATE(@p_now) and AssignTo = @p_userId then 1 else 0 end) as UserOverDue,
                                          sum(case when PercentComplete < @p_complete and AssignTo = @p_userId then 1 else 0 end) as UserIncompleted,
                                          sum(case when RecurrenceInfo IS NOT NULL and RecurrenceInfo <> '' and AssignTo = @p_userId then 1 else 0 end) as UserRecurrence,
                                          
                                          sum(case when CreateUser = @p_userId then 1 else 0 end) as OwnedByMe,
                                          count(Id) as Total,
                                          sum(case when Priority = @p_urgent then 1 else 0 end) as Urgent,
                                          sum(case when PercentComplete < @p_complete and DATE(EndTime) < DATE(@p_now) then 1 else 0 end) as OverDue,
                                          sum(case when PercentComplete < @p_complete then 1 else 0 end) as Incompleted,
                                          sum(case when RecurrenceInfo IS NOT NULL and RecurrenceInfo <> '' then 1 else 0 end) as Recurrence,
                                          sum(case when AssignTo = 0 then 1 else 0 end) as NotAssigned " + sqlTable + @";";

                // Second result set: direct task count per resource Id, rolled up later into
                // subtree totals.
                sqlSentence += @"
                                    select usertask.TaskResourceId as ResourceId, count(Id) as Count " + sqlTable + @" group by usertask.TaskResourceId;";

                // Third result set: task count per assignee, where AssignTo 0 stands for
                // unassigned tasks.
                sqlSentence += @"
                                    select AssignTo, count(Id) as Count " + sqlTable + @" group by AssignTo;";

                // @p_now takes this process's local clock, and DATE() keeps only its date part for
                // the overdue test.
                DbParameter[] dbParameters = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_userId", Framework.SystemSettings.CurrentUser.Id),
                    _currentDb.CreateParameter("@p_urgent", 5),
                    _currentDb.CreateParameter("@p_complete", 100),
                    _currentDb.CreateParameter("@p_now", DateTime.Now)
                };

                DataSet dataSet = _currentDb.GetDataSet(sqlSentence, dbParameters);
                // Results are read only when all three sets came back and the summary set has
                // exactly one row; otherwise the zero defaults are returned without error.
                if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count == 3)
                {
                    if (dataSet.Tables[0].Rows != null && dataSet.Tables[0].Rows.Count == 1)
                    {
                        if (dataSet.Tables[1].Rows != null)
                        {
                            if (dataSet.Tables[2].Rows != null)
                            {
                                DataRow nRow = dataSet.Tables[0].Rows[0];

                                // A SUM over no matching tasks comes back as NULL, so each counter
                                // is checked and stays 0 when nothing is visible.
                                if (!nRow.IsNull("UserTotal"))
                                {
                                    navTasks[0][0] = Convert.ToInt32(nRow["UserTotal"].ToString());
                                }
                                if (!nRow.IsNull("UserUrgent"))
                                {
                                    navTasks[0][1] = Convert.ToInt32(nRow["UserUrgent"].ToString());
                                }
                                if (!nRow.IsNull("UserOverDue"))
                                {
                                    navTasks[0][2] = Convert.ToInt32(nRow["UserOverDue"].ToString());
                                }
                                if (!nRow.IsNull("UserIncompleted"))
                                {
                                    navTasks[0][3] = Convert.ToInt32(nRow["UserIncompleted"].ToString());
                                }
                                if (!nRow.IsNull("UserRecurrence"))
                                {
                                    navTasks[0][4] = Convert.ToInt32(nRow["UserRecurrence"].ToString());
                                }
                                if (!nRow.IsNull("OwnedByMe"))
                                {
                                    navTasks[0][5] = Convert.ToInt32(nRow["OwnedByMe"].ToString());
                                }

                                if (!nRow.IsNull("Total"))
                                {
                                    navTasks[1][0] = Convert.ToInt32(nRow["Total"].ToString());
                                }
                                if (!nRow.IsNull("Urgent"))
                                {
                                    navTasks[1][1] = Convert.ToInt32(nRow["Urgent"].ToString());
                                }
                                if (!nRow.IsNull("OverDue"))
                                {
                                    navTasks[1][2] = Convert.ToInt32(nRow["OverDue"].ToString());
                                }
                                if (!nRow.IsNull("Incompleted"))
                                {
                                    navTasks[1][3] = Convert.ToInt32(nRow["Incompleted"].ToString());
                                }
                                if (!nRow.IsNull("Recurrence"))
                                {
                                    navTasks[1][4] = Convert.ToInt32(nRow["Recurrence"].ToString());
                                }
                                if (!nRow.IsNull("NotAssigned"))
                                {
                                    navTasks[1][5] = Convert.ToInt32(nRow["NotAssigned"].ToString());
                                }

                                if (dataSet.Tables[1].Rows.Count > 0)
                                {
                                    Dictionary<int, int> resourceResume = new Dictionary<int, int>();

                                    for (int i = 0; i < dataSet.Tables[1].Rows.Count; i++)
                                    {
                                        nRow = dataSet.Tables[1].Rows[i];

                                        if (!nRow.IsNull("ResourceId") && !nRow.IsNull("Count"))
                                        {
                                            resourceResume.Add(
                                                Convert.ToInt32(nRow["ResourceId"].ToString()),
                                                Convert.ToInt32(nRow["Count"].ToString())
                                            );
                                        }
                                    }

                                    // Each root gets the sum over itself and all its descendants.
                                    // Example: tree 1→2→3 with direct counts {2:4, 3:1} gives
                                    // GetChildResourcesIds(1) = [1,2,3] and a total of 0+4+1 = 5.
                                    // Totals of 0 are left out of the map.
                                    foreach (int masterId in _masterResources)
                                    {
                                        int totalResource = 0;

                                        foreach (int childId in GetChildResourcesIds(masterId))
                                        {
                                            if (resourceResume.ContainsKey(childId))
                                            {
                                                totalResource += resourceResume[childId];
                                            }
                                        }

                                        if (totalResource > 0)
                                        {
                                            navTasks[2].Add(masterId, totalResource);
                                        }
                                    }

                                    // This repeats the roll-up for second-level resources. With
                                    // the tree above, resource 2 also totals 5, because its
                                    // subtree [2,3] holds all five tasks.
                                    foreach (int subId in _subResources)
                                    {
                                        int totalResource = 0;

                                        foreach (int childId in GetChildResourcesIds(subId))
                                        {
                                            if (resourceResume.ContainsKey(childId))
                                            {
                                                totalResource += resourceResume[childId];
                                            }
                                        }

                                        if (totalResource > 0)
                                        {
                                            navTasks[3].Add(subId, totalResource);
                                        }
                                    }
                                }

                                // With no visible tasks this set is empty and [4] stays empty,
                                // with no employee entries.
                                if (dataSet.Tables[2].Rows.Count > 0)
                                {
                                    Dictionary<int, int> userResume = new Dictionary<int, int>();

                                    for (int i = 0; i < dataSet.Tables[2].Rows.Count; i++)
                                    {
                                        nRow = dataSet.Tables[2].Rows[i];

                                        if (!nRow.IsNull("AssignTo") && !nRow.IsNull("Count"))
                                        {
                                            userResume.Add(
                                                Convert.ToInt32(nRow["AssignTo"].ToString()),
                                                Convert.ToInt32(nRow["Count"].ToString())
                                            );
                                        }
                                    }

                                    // Key 0 for unassigned tasks is always added here, with a
                                    // count of 0 when every task has an assignee.
                                    if (userResume.ContainsKey(0))
                                    {
                                        navTasks[4].Add(0, userResume[0]);
                                    }
                                    else
                                    {
                                        navTasks[4].Add(0, 0);
                                    }

                                    // One entry is added per employee in
                                    // GlobalVars.GlobalListEmployee, with 0 when they have no
                                    // visible tasks. Assignees missing from that list are dropped.
                                    // An employee Id of 0 or a repeated Id makes Add throw,
                                    // because that key is already set.
                                    foreach (Entities.UserBE item in GlobalVars.GlobalListEmployee)
                                    {
                                        if (userResume.ContainsKey(item.Id))
                                        {
                                            navTasks[4].Add(item.Id, userResume[item.Id]);
                                        }
                                        else
                                        {
                                            navTasks[4].Add(item.Id, 0);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
                throw ex;
            }
            return navTasks;
        }

        /// <summary>
        /// Lists each task visible to the current user under the same permission rule as
        /// GetNavTasks. A null column leaves that property at its default.
        /// </summary>
        public List<UserTask> GetTasks()
        {
            List<UserTask> result = new List<UserTask>();

            try
            {
                string sqlSentence = @"SELECT Id, usertask.TaskResourceId, StartTime, EndTime, PercentComplete, AssignTo
                                FROM usertask
                                INNER JOIN usertaskpermission AS permissions ON UserTask.TaskResourceId = permissions.TaskResourceId 
                                WHERE permissions.Permission IN (" + (long)Framework.Authorization.Permission.Read + ", " + (long)Framework.Authorization.Permission.ReadWrite + ", " + (long)Framework.Authorization.Permission.Manager + ") AND permissions.UserId = " + Framework.SystemSettings.CurrentUser.Id.ToString();

                DataTable dataTable = _currentDb.GetDataTable(sqlSentence);

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    UserTask item = new UserTask();

                    if (!dataRow.IsNull("Id"))
                    {
                        item.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("TaskResourceId"))
                    {
                        item.ResourceId = Convert.ToInt32(dataRow["TaskResourceId"].ToString());
                    }

                    if (!dataRow.IsNull("StartTime"))
                    {
                        item.StartTime = Convert.ToDateTime(dataRow["StartTime"].ToString());
                    }

                    if (!dataRow.IsNull("EndTime"))
                    {
                        item.EndTime = Convert.ToDateTime(dataRow["EndTime"].ToString());
                    }

                    if (!dataRow.IsNull("PercentComplete"))
                    {
                        item.PercentComplete = Convert.ToInt32(dataRow["PercentComplete"].ToString());
                    }

                    if (!dataRow.IsNull("AssignTo"))
                    {
                        item.AssignTo = Convert.ToInt32(dataRow["AssignTo"].ToString());
                    }

                    result.Add(item);
                }
            }
            catch (Exception e)
            {
                Log.Write(e.Message);
                throw e;
            }
            return result;
        }

        /// <summary>
        /// Returns id followed by all its descendants, depth first, scanning the whole parent map
        /// for direct children at each level. Example: with 1→0, 2→1, 3→2, 4→1 the call for 1 gives
        /// [1,2,3,4]. An id with no children, or one not in the map, gives just [id]. Parent links
        /// must not form a cycle, or the recursion never ends.
        /// </summary>
        public List<int> GetChildResourcesIds(int id)
        {
            List<int> result = new List<int>() { id };

            foreach (KeyValuePair<int, int> item in _resourcesIds.Where(x => x.Value == id))
            {
                result.AddRange(GetChildResourcesIds(item.Key));
            }

            return result;
        }

        /// <summary>
        /// Climbs parent links until it reaches a resource whose ParentId is 0 or one absent from
        /// the map, and returns that id. Example: for 3→2→1→0 it returns 1; an unknown id returns
        /// itself.
        /// </summary>
        public int GetResourceDepartmentId(int id)
        {
            if (_resourcesIds.ContainsKey(id) && _resourcesIds[id] != 0)
            {
                return GetResourceDepartmentId(_resourcesIds[id]);
            }

            return id;
        }

        /// <summary>
        /// Climbs like GetResourceDepartmentId but stops one level below the root, returning the
        /// ancestor whose parent is a root. Example: for 3→2→1→0, id 3 has parent 2 whose parent 1
        /// is nonzero, so it recurses on 2. There 1's parent is 0, so 2 is returned. Ids 1, 2 and
        /// unknown ids return themselves.
        /// </summary>
        public int GetResourceProjectId(int id)
        {
            if (_resourcesIds.ContainsKey(id) && _resourcesIds[id] != 0)
            {
                if (_resourcesIds.ContainsKey(_resourcesIds[id]) && _resourcesIds[_resourcesIds[id]] != 0)
                {
                    return GetResourceProjectId(_resourcesIds[id]);
                }
            }

            return id;
        }

        /// <summary>
        /// Copies CreateUser, CreateDate, ChangeUser and SyncStamp from the stored task with this
        /// row's Id into the given row, which must have those columns. A null row does nothing. If
        /// no task matches or a stored value is null, the row keeps what it had.
        /// </summary>
        public void SetUserTaskProperties(DataRow dataRow)
        {
            if (dataRow != null)
            {
                DbParameter[] dbParameters = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_id", dataRow["Id"])
                };

                string sqlSentence = @"SELECT
                                CreateUser, 
                                CreateDate,
                                ChangeUser,
                                SyncStamp 
                           FROM UserTask
                           WHERE Id = @p_id;";

                try
                {
                    DataRow properties = _currentDb.GetDataRow(sqlSentence, dbParameters);

                    if (properties != null)
                    {
                        if (!properties.IsNull("CreateUser"))
                        {
                            dataRow["CreateUser"] = Convert.ToInt32(properties["CreateUser"].ToString());
                        }

                        if (!properties.IsNull("CreateDate"))
                        {
                            dataRow["CreateDate"] = Convert.ToDateTime(properties["CreateDate"].ToString());
                        }

                        if (!properties.IsNull("ChangeUser"))
                        {
                            dataRow["ChangeUser"] = Convert.ToInt32(properties["ChangeUser"].ToString());
                        }

                        if (!properties.IsNull("SyncStamp"))
                        {
                            dataRow["SyncStamp"] = Convert.ToDateTime(properties["SyncStamp"].ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Write(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Removes every task assigned to userId, together with each dependency row where such a
        /// task is parent or dependent. The dependencies go first because their join needs the
        /// tasks still present; in the reverse order those dependency rows would be left behind.
        /// Both statements run in one ExecuteCommand call.
        /// </summary>
        public void DeleteFromUser(int userId)
        {
            DbParameter[] dbParameters = new DbParameter[]
               {
                    _currentDb.CreateParameter("@p_userId", userId)
               };

            string sqlSentence = @"DELETE utd FROM UserTaskDependencies AS utd
                                   LEFT JOIN
                               UserTask AS ut ON utd.Parent = ut.Id
                                   OR utd.Dependent = ut.Id 
                           WHERE
                               ut.AssignTo = @p_userId;
            
                           DELETE 
                           FROM UserTask
                           WHERE AssignTo = @p_userId;";

            try
            {
                _currentDb.ExecuteCommand(sqlSentence, dbParameters);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

        /// <summary>
        /// Unassigns rather than deletes: the user's tasks get AssignTo 0, which GetNavTasks counts
        /// as not assigned and reports under key 0 of [4].
        /// </summary>
        public void UpdateFromUser(int userId)
        {
            DbParameter[] dbParameters = new DbParameter[]
               {
                    _currentDb.CreateParameter("@p_userId", userId)
               };

            string sqlSentence = @"UPDATE UserTask 
                           SET 
                               AssignTo = 0
                           WHERE
                               AssignTo = @p_userId;";

            try
            {
                _currentDb.ExecuteCommand(sqlSentence, dbParameters);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }
    }
}
