/*
 * Builds a task report whose row type T picks its filter parameters, its name and its sort order,
 * and three subclasses that fix T to the by-user, by-department and by-project row types. The
 * constructor reads the columns of T, creates the two providers and then builds the parameter
 * groups, with date defaults taken from a query over unfinished tasks. Refresh turns the chosen
 * parameter values into text, runs the query from GetQuery, reloads the task resources and
 * converts each returned row into a T through GetValuesFromDataTable, then raises ReportRefreshed.
 * SortValues reorders the held list afterwards, and SetValues replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Every choice that differs per report is made by comparing typeof(T) with the three known row
    /// types; any other T gets no name, no filter group and no sorting.
    /// </summary>
    [ClassTranslation(39144)]
    [ReportDataType(typeof(UserTaskBaseReportData))]
    public class UserTaskBaseReport<T> : ReportBase where T : UserTaskBaseReportData, new()
    {
        #region Private Variables

        /// <summary>
        /// Set only in SetupParams, by the branch that matches T, so it stays null for any other
        /// row type.
        /// </summary>
        private string _name;
        /// <summary>
        /// Starts as an empty list so Values is not null before the first Refresh.
        /// </summary>
        private List<T> _values = new List<T>();

        /// <summary>
        /// Both dates are always created, whatever T is, so Refresh and GetQuery use them without
        /// null checks.
        /// </summary>
        private ReportParameter<Date> _startDate;
        private ReportParameter<Date> _endDate;

        /// <summary>
        /// Users parameter.
        /// </summary>
        private ReportParameterList<int> _user;

        /// <summary>
        /// Projects Parameter
        /// </summary>
        private ReportParameterList<int> _project;

        /// <summary>
        /// Depatment Parameter
        /// </summary>
        private ReportParameterList<int> _department;

        /// <summary>
        /// UserTasksProvider
        /// </summary>
        private UserTasksProvider _userTasksProvider;

        /// <summary>
        /// Columns
        /// </summary>
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// ChkBox Checked: if checked filter will exclude completed tasks.
        /// </summary>
        private ReportParameter<bool> _ignoreCompleted;

        /// <summary>
        /// UserTaskResources
        /// </summary>
        private List<UserTaskResource> _userTaskResources;

        /// <summary>
        /// TaskResourceProvider
        /// </summary>
        private UserTaskResourceProvider _taskResourcesProvider;

        #endregion

        #region .Ctor

        /// <summary>
        /// The providers must exist before SetupParams runs, because its department and project
        /// branches call _taskResourcesProvider to fill their lists.
        /// </summary>
        public UserTaskBaseReport()
        {
            AutoGenerate = true;
            _columns = typeof(T).GetColumns();
            _userTasksProvider = new UserTasksProvider();
            _userTasksProvider.FillProviderResources();
            _taskResourcesProvider = new UserTaskResourceProvider();
            SetupParams();
        }

        #endregion

        /// <summary>
        /// Setup of the parameters of the report.
        /// </summary>
        private void SetupParams()
        {
            // Built for every T but added only to the filter group of the matching branch; when
            // true, GetQuery drops tasks at 100 percent, and false keeps them.
            _ignoreCompleted = new ReportParameter<bool>()
            {
                Name = "ShowCompleted",
                Description = Language.Translate(43333),
                Caption = Language.Translate(43333),
                ParamHolder = "@ShowCompleted",
                Value = false,
                Dynamic = false
            };

            // Only one of these three branches runs, so only one of _user, _department and
            // _project is ever set; the other two stay null, and Refresh and GetQuery test for
            // that.
            if (typeof(T) == typeof(UserTaskByUserReportData))
            {
                _name = Language.Translate(39141);

                var valueListUser = new List<KeyValuePair<int, string>>();
                // The -1 entry is the default and makes GetQuery add no user filter; 0 and every
                // employee id add an AssignTo filter with the chosen value.
                valueListUser.Add(new KeyValuePair<int, string>(-1, Language.Translate(39155)));
                valueListUser.Add(new KeyValuePair<int, string>(0, Language.Translate(39157)));
                valueListUser.AddRange(GlobalVars.GlobalListEmployee.Select(x => new KeyValuePair<int, string>(x.Id, x.Name)));

                _user = new ReportParameterList<int>()
                {
                    Name = "User",
                    Caption = Language.Translate(39156),
                    CaptionWidth = 130,
                    ValueList = valueListUser,
                    Value = valueListUser[0].Key,
                    ParamHolder = "@User",
                    Dynamic = false,
                    ViewType = ReportParameter.ParameterViewType.ComboBox
                };

                ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39158))
                {
                    Parameters = new List<ReportParameter>(2)
                    {
                        _user,
                        _ignoreCompleted
                    }
                });
            }
            else if (typeof(T) == typeof(UserTaskByDepartmentReportData))
            {
                _name = Language.Translate(39142);

                var valueListDepartments = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(39155))
                };
                // Apart from -1, which GetQuery reads as no department filter, the keys are the
                // ids of the departments returned by the resource provider.
                valueListDepartments.AddRange(_taskResourcesProvider.GetAllDepartments().Select(x => new KeyValuePair<int, string>(x.Id, x.Description)));

                _department = new ReportParameterList<int>()
                {
                    Name = "Department",
                    Caption = Language.Translate(39150) + ":",
                    CaptionWidth = 130,
                    ValueList = valueListDepartments,
                    Value = valueListDepartments[0].Key,
                    ParamHolder = "@Department",
                    Dynamic = false,
                    ViewType = ReportParameter.ParameterViewType.ComboBox
                };

                ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39150))
                {
                    Parameters = new List<ReportParameter>(2)
                    {
                        _department,
                        _ignoreCompleted
                    }
                });
            }
            else if (typeof(T) == typeof(UserTaskByProjectReportData))
            {
                _name = Language.Translate(39143);

                var valueListProject = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(39155))
                };
                // Same layout as the department list: -1 means no project filter, other keys are
                // project resource ids.
                valueListProject.AddRange(_taskResourcesProvider.GetAllProjects().Select(x => new KeyValuePair<int, string>(x.Id, x.Description)));

                _project = new ReportParameterList<int>()
                {
                    Name = "Project",
                    Caption = Language.Translate(39151) + ":",
                    CaptionWidth = 130,
                    ValueList = valueListProject,
                    Value = valueListProject[0].Key,
                    ParamHolder = "@Project",
                    Dynamic = false,
                    ViewType = ReportParameter.ParameterViewType.ComboBox
                };

                ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39151))
                {
                    Parameters = new List<ReportParameter>(2)
                    {
                        _project,
                        _ignoreCompleted
                    }
                });
            }

            DateTime minDate;
            DateTime maxDate;
            // Fills both defaults before the date parameters are built, so the initial range
            // covers the open tasks when the query succeeds.
            GetMinMaxDates(out minDate, out maxDate);

            _startDate = new ReportParameter<Date>()
            {
                Name = "StartDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@StartDate",
                Value = minDate,
                Dynamic = false
            };

            _endDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@EndDate",
                Value = maxDate,
                Dynamic = false
            };

            // Added after the filter group, so the date group always comes last.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(3)
                {
                    _startDate,
                    _endDate,
                }
            });
        }

        /// <summary>
        /// Yields the earliest start and latest end of tasks below 100 percent, falling back to a
        /// range of seven days either side of today.
        /// </summary>
        private void GetMinMaxDates(out DateTime initialDate, out DateTime finalDate)
        {
            var query = "select Min(starttime) as starttime, Max(endtime) as endtime from UserTask where PercentComplete<>100;";

            // These defaults stay whenever the query fails, finds no row, or returns NULL, as MIN
            // and MAX do when no unfinished task exists.
            initialDate = DateTime.Today.AddDays(-7);
            finalDate = DateTime.Today.AddDays(7);

            try
            {

                // An exception here or in either conversion is caught and ignored; if the start
                // date was read before the failure, it keeps the read value while the end keeps
                // its default.
                DataRow row = Db.CurrentDatabase.GetDataRow(query);

                if (row != null)
                {
                    // DataRow looks columns up without regard to case when no exact match exists,
                    // so "StartTime" finds the "starttime" alias of the query.
                    if (!row.IsNull("StartTime"))
                    {
                        initialDate = Convert.ToDateTime(row["StartTime"].ToString());
                    }
                    if (!row.IsNull("EndTime"))
                    {
                        finalDate = Convert.ToDateTime(row["EndTime"].ToString());
                    }
                }

            }
            catch
            {
            }

        }

        #region ReportBase Implementation

        public override string Name
        {
            get { return _name; }
        }

        public override Type ValuesType
        {
            get { return typeof(T); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override void Refresh()
        {
            // Only the field made by the matching SetupParams branch is non-null; the other two
            // are skipped.
            if (_user != null)
            {
                _user.ParamValue = _user.Value.ToString() ?? "";
            }
            if (_department != null)
            {
                _department.ParamValue = _department.Value.ToString();
            }
            if (_project != null)
            {
                _project.ParamValue = _project.Value.ToString();
            }

            // Dates are passed as text in year-month-day form.
            _startDate.ParamValue = _startDate.Value.ToString("yyyy-MM-dd");
            _endDate.ParamValue = _endDate.Value.ToString("yyyy-MM-dd");

            // GetQuery is called on every Refresh, so the WHERE clause always reflects the values
            // chosen at that moment.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // Resources are reloaded only when rows came back; a null or empty result just clears
            // the list.
            if (data != null && data.Rows.Count > 0)
            {
                try
                {
                    _userTasksProvider.FillProviderResources();
                    _userTaskResources = _taskResourcesProvider.GetAll();
                }
                catch (Exception)
                {
                    // With an empty list every resource lookup in GetValuesFromDataTable misses,
                    // so each row gets an empty Department and no Project.
                    _userTaskResources = new List<UserTaskResource>();
                }

                // Cast and ToList build a new List<T>, which replaces the held list rather than
                // changing it.
                _values = GetValuesFromDataTable(data).Cast<T>().ToList();
            }
            else
            {
                _values = new List<T>();
            }

            // Raised on both paths, so listeners are told even when the report is empty.
            if (ReportRefreshed != null)
                ReportRefreshed(this, System.EventArgs.Empty);



        }

        /// <summary>
        /// Every call builds a fresh query object; the SQL text is fixed and only WhereClause
        /// changes with the parameters.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The join keeps only tasks on resources with a permission row; DISTINCT keeps one row
            // per task when several such rows for the current user match the same resource.
            var query = new ReportQuery()
            {
                Sql = @"SELECT 
                            Distinct UserTask.Id,
                            UserTask.TaskResourceId AS ResourceId,
                            UserTask.Subject,
                            UserTask.Description,
                            UserTask.StartTime,
                            UserTask.EndTime,
                            UserTask.AllDay,
                            UserTask.Label,
                            UserTask.Location,
                            UserTask.PercentComplete,
                            UserTask.RecurrenceInfo,
                            UserTask.ReminderInfo,
                            UserTask.EventType,
                            UserTask.AssignTo,
                            UserTask.FollowUp,
                            UserTask.Priority,
                            UserTask.CreateUser,
                            UserTask.CreateDate,
                            UserTask.ChangeUser,
                            UserTask.SyncStamp,
                            UserTask.HasFiles
                        FROM
                            UserTask
                                INNER JOIN
                            usertaskpermission AS permissions ON UserTask.TaskResourceId = permissions.TaskResourceId " + ReportQuery.WHERE_CLAUSE + ";",
                DataTableName = "UserTask"
            };
            // Both checks compare whole days, so a task must start on or after the start date and
            // end on or before the end date; one that crosses either bound is left out.
            query.WhereClause = " WHERE DATE(UserTask.StartTime) >= DATE(" + _startDate.ParamHolder + ") AND DATE(UserTask.EndTime ) <= DATE(" + _endDate.ParamHolder + ") ";
            
            // The current user's id is written into the text itself, so only resources on which
            // that user holds one of the listed permission values appear.
            query.WhereClause += " AND permissions.Permission IN (1 , 3, 7) AND permissions.userId = " + SystemSettings.CurrentUser.Id.ToString();

            // This check runs after the date and permission filters, so each later condition is
            // joined with AND.
            if (_ignoreCompleted.Value)
            {
                query.WhereClause += " AND UserTask.PercentComplete != 100 ";
            }

            // Any user value except -1, including 0, filters on AssignTo.
            if (_user != null && _user.Value != -1)
            {
                query.WhereClause += " AND UserTask.AssignTo = " + _user.ParamHolder;
            }

            if (_department != null && _department.Value != -1)
            {
                // A nonzero department id is expanded into its child resources; for example ids 4,
                // 9 and 12 give " IN(4,9,12)", the last id closing the bracket.
                if (_department.Value != 0)
                {
                    string resources = " IN(";
                    var ids = _userTasksProvider.GetChildResourcesIds(_department.Value);
                    for (int i = 0; i < ids.Count; i++)
                    {
                        var id = ids[i];
                        if (i == ids.Count - 1)
                        {
                            resources += id + ")";
                        }
                        else
                        {
                            resources += id + ",";
                        }
                    }
                    query.WhereClause += " AND UserTask.TaskResourceId " + resources;
                }
                else
                {
                    // Value 0 compares the resource id with ParamValue, the text Refresh set from
                    // the value, here "0".
                    query.WhereClause += " AND UserTask.TaskResourceId = " + _department.ParamValue + " ";
                }
            }

            if (_project != null && _project.Value != -1)
            {
                // Same expansion as for departments: a nonzero project id becomes an IN list of
                // its child resource ids, and 0 compares against ParamValue.
                if (_project.Value != 0)
                {
                    string resources = " IN(";
                    var ids = _userTasksProvider.GetChildResourcesIds(_project.Value);
                    for (int i = 0; i < ids.Count; i++)
                    {
                        var id = ids[i];
                        if (i == ids.Count - 1)
                        {
                            resources += id + ")";
                        }
                        else
                        {
                            resources += id + ",";
                        }
                    }
                    query.WhereClause += " AND UserTask.TaskResourceId " + resources;
                }
                else
                {
                    query.WhereClause += " AND UserTask.TaskResourceId = " + _project.ParamValue + " ";
                }
            }

            return query;
        }

        /// <summary>
        /// The argument must really be a List&lt;T&gt;; any other IList makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<T>)values;
        }

        /// <summary>
        /// Row types other than the three known ones leave the list in its current order.
        /// </summary>
        public override void SortValues()
        {
            if (typeof(T) == typeof(UserTaskByUserReportData))
            {
                // OrderBy is a stable sort and each call starts over, so the last key is the
                // primary one: rows end up ordered by UserId, then Project, then StartTime.
                _values = _values.OrderBy(x => x.StartTime).OrderBy(x => x.Project).OrderBy(x => x.UserId).ToList();
            }
            else if (typeof(T) == typeof(UserTaskByProjectReportData) || typeof(T) == typeof(UserTaskByDepartmentReportData))
            {
                // By the same stable-sort rule the result is ordered by Department, then Project,
                // then UserId.
                _values = _values.OrderBy(x => x.UserId).OrderBy(x => x.Project).OrderBy(x => x.Department).ToList();
            }
        }

        /// <summary>
        /// Any exception stops the loop and is passed on to the caller, so a bad row fails the
        /// conversion instead of truncating the report.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // A null table gives this empty list.
            var returnData = new List<T>();


            try
            {
                T currentTask;
                if (data != null)
                {
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        DataRow row = data.Rows[i];

                        currentTask = new T();

                        // Each column is read only when it is not DBNull; a column missing from
                        // the table makes IsNull throw, which ends the conversion.
                        if (!row.IsNull("Id"))
                        {
                            currentTask.Id = Convert.ToInt32(row["Id"].ToString());
                        }
                        if (!row.IsNull("Subject"))
                        {
                            currentTask.Subject = row["Subject"].ToString();
                        }


                        if (!row.IsNull("StartTime"))
                        {
                            currentTask.StartTime = Convert.ToDateTime(row["StartTime"].ToString());
                        }
                        if (!row.IsNull("EndTime"))
                        {
                            currentTask.EndTime = Convert.ToDateTime(row["EndTime"].ToString());
                        }
                        if (!row.IsNull("Priority"))
                        {
                            currentTask.Priority = Convert.ToInt32(row["Priority"].ToString());
                            // The display text comes from the priority number cast to
                            // UserTasksPriorityType; a NULL priority is treated as 0 with that
                            // enum value's display text.
                            currentTask.PriorityHolder = EnumExtensions.GetEnumDisplayName((UserTasksPriorityType)currentTask.Priority);
                        }
                        else
                        {
                            currentTask.Priority = 0;
                            currentTask.PriorityHolder = EnumExtensions.GetEnumDisplayName((UserTasksPriorityType)0);
                        }
                        if (!row.IsNull("CreateUser"))
                        {
                            currentTask.CreatedUser = Convert.ToInt32(row["CreateUser"].ToString());
                            // When the creator id is not in the global employee list,
                            // CreatedUserName stays unset while CreatedUser keeps the id.
                            UserBE createTaskUser = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == currentTask.CreatedUser);

                            if (createTaskUser != null)
                            {
                                currentTask.CreatedUserName = createTaskUser.Name;
                            }
                        }
                        if (!row.IsNull("PercentComplete"))
                        {
                            currentTask.PercentComplete = Convert.ToInt32(row["PercentComplete"].ToString());
                            // IsCompleted is set only when PercentComplete is present; otherwise
                            // it keeps the default of a new T.
                            currentTask.IsCompleted = currentTask.PercentComplete == 100;
                        }

                        // LayoutUserName always gets a value: the translated prefix plus the name
                        // when the assignee is found, or a fixed translated text when AssignTo is
                        // NULL or unknown.
                        if (!row.IsNull("AssignTo"))
                        {
                            currentTask.UserId = Convert.ToInt32(row["AssignTo"].ToString());
                            UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == currentTask.UserId);

                            if (user != null)
                            {
                                currentTask.UserName = user.Name;
                                currentTask.LayoutUserName = Language.Translate(43334) + " " + currentTask.UserName;
                            }
                            else
                            {
                                currentTask.LayoutUserName = Language.Translate(43335);
                            }
                        }
                        else
                        {
                            currentTask.LayoutUserName = Language.Translate(43335);
                        }
                        if (!row.IsNull("ResourceId"))
                        {
                            currentTask.ResourceId = Convert.ToInt32(row["ResourceId"].ToString());

                            // Relies on _userTaskResources, which Refresh loads just before
                            // calling this method.
                            UserTaskResource taskResource = _userTaskResources.FirstOrDefault(x => x.Id == currentTask.ResourceId);


                            if (taskResource != null)
                            {
                                // A department resource fills Department and a fixed LayoutProject
                                // text, and leaves Project empty.
                                if (taskResource.IsDepartment)
                                {
                                    currentTask.Department = taskResource.Description;
                                    currentTask.LayoutProject = Language.Translate(43336);
                                }
                                else
                                {
                                    currentTask.Project = taskResource.Description;
                                    currentTask.LayoutProject = Language.Translate(43337) + " " + currentTask.Project;
                                    // For a project resource the owning department is looked up as
                                    // well; for example resource 12, project "Alpha" under
                                    // department 3, "Sales", gives Project "Alpha" and Department
                                    // "Sales".
                                    var departmentId = _userTasksProvider.GetResourceDepartmentId(currentTask.ResourceId);
                                    var department = _userTaskResources.FirstOrDefault(x => x.Id == departmentId);
                                    if (department != null)
                                    {
                                        currentTask.Department = department.Description;
                                    }
                                }
                            }
                            else
                            {
                                // An unknown resource id leaves Project unset and Department
                                // empty.
                                currentTask.Department = string.Empty;
                            }
                        }

                        returnData.Add(currentTask);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return returnData;
        }

        #endregion

        #region Implementation of IReport
        /// <summary>
        /// The three subclasses override this value with their own.
        /// </summary>
        public override string ReportGuid
        {
            get { return "91D0B60E-71C4-4BB5-8950-B90EF0402B08"; }
        }
        #endregion
    }


    /// <summary>
    /// The subclasses only fix T and override ReportGuid; parameters, query, conversion and sorting
    /// all come from the base class through its typeof(T) checks.
    /// </summary>
    [ClassTranslation(39141)]
    [ReportDataType(typeof(UserTaskByUserReportData))]
    public class UserTaskByUserReport : UserTaskBaseReport<UserTaskByUserReportData>
    {
        #region .Ctor

        public UserTaskByUserReport()
        {
           
        }

        #endregion

        #region Implementation of IReport
        public override string ReportGuid
        {
            get { return "D7286E6E-E874-42D1-AFFE-E479F223E363"; }
        }
        #endregion

    }

    [ClassTranslation(39142)]
    [ReportDataType(typeof(UserTaskByDepartmentReportData))]
    public class UserTaskByDepartmentReport : UserTaskBaseReport<UserTaskByDepartmentReportData>
    {
        #region .Ctor

        public UserTaskByDepartmentReport()
        {
           
        }

        #endregion

        #region Implementation of IReport
        public override string ReportGuid
        {
            get { return "A394E818-1563-429A-9446-919E1A430419"; }
        }
        #endregion
    }

    [ClassTranslation(39143)]
    [ReportDataType(typeof(UserTaskByProjectReportData))]
    public class UserTaskByProjectReport : UserTaskBaseReport<UserTaskByProjectReportData>
    {
        #region .Ctor

        public UserTaskByProjectReport()
        {
           
        }

        #endregion
        #region Implementation of IReport
        public override string ReportGuid
        {
            get { return "0773141E-4672-4DCB-BC24-6BDA4B951E1D"; }
        }
        #endregion
    }
}
