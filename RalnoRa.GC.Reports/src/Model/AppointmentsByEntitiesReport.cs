/*
 * Builds a report of appointments linked to entities, filtered by a date range, an entity type, a
 * category and a status. The constructor loads scheduler categories and statuses. These feed the
 * category and status choice lists and the later lookups from id to name, and the constructor then
 * registers three parameter groups. GetQuery turns the current parameter values into SQL, with
 * placeholders for the dates and literal values for the other filters. Refresh runs that query
 * through ReportDataProvider and passes the table to GetValuesFromDataTable. That method maps the
 * rows, expands recurring appointments into occurrences inside the date range, drops occurrences
 * cancelled by exception rows and sorts the result by start, which is then held in _values and
 * exposed through Values.
 */
namespace RalnoRa.GC.Reports.Model
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Framework;
	using System.Data;
	using System.Collections.ObjectModel;
	using RalnoRa.Utils;
	using RalnoRa.Utils.Localization;
	using Entities;
	using System.Xml;
	using RalnoRa.Data.Providers;
	using Data;
	using System.Linq;

	[ClassTranslation(37347)]
	[ReportDataType(typeof(AppointmentsByEntitiesData))]
	public class AppointmentsByEntitiesReport : ReportBase
	{
		/// <summary>
		/// Columns derived from AppointmentsByEntitiesData in the constructor and returned
		/// unchanged by Columns.
		/// </summary>
		private readonly ObservableCollection<Column> _columns;
		private readonly ReportParameter<Date> _initialDate;
		private readonly ReportParameter<Date> _finalDate;
		private readonly ReportParameterList<Type> _type;
		private readonly ReportParameterList<int> _category;
		private readonly ReportParameterList<int> _status;
		/// <summary>
		/// Starts as an empty list so Values is non-null before the first Refresh; Refresh and
		/// SetValues replace it.
		/// </summary>
		private List<AppointmentsByEntitiesData> _values = new List<AppointmentsByEntitiesData>();
		/// <summary>
		/// Category and status lists, each with the -1 entry at index 0, kept after construction so
		/// GetValuesFromDataTable can turn stored ids into display names.
		/// </summary>
		private readonly List<SchedulerCrmCategoriesBE> _categories;
		private readonly List<SchedulerCrmStatusesBE> _statuses;
		/// <summary>
		/// Converts between DateTime and the parameter's Date type by a cast in both directions;
		/// the setter writes straight into the parameter that GetQuery and the recurrence expansion
		/// read.
		/// </summary>
		public DateTime InitialDate
		{
			get => (DateTime)_initialDate.Value;
			set => _initialDate.Value = (Date)value;
		}
		public DateTime FinalDate
		{
			get => (DateTime)_finalDate.Value;
			set => _finalDate.Value = (Date)value;
		}
		/// <summary>
		/// typeof(string) is the no-filter choice; any other value is an entity type whose full
		/// name GetQuery matches as a prefix.
		/// </summary>
		public Type Type
		{
			get => _type.Value;
			set => _type.Value = value;
		}
		/// <summary>
		/// -1 selects every category, matching the entry GetSchedulerCategories puts at index 0;
		/// any other value becomes a literal Label filter.
		/// </summary>
		public int Category
		{
			get => _category.Value;
			set => _category.Value = value;
		}
		/// <summary>
		/// -1 selects every status, matching the first entry from GetSchedulerStatuses; any other
		/// value becomes a literal Status filter.
		/// </summary>
		public int Status
		{
			get => _status.Value;
			set => _status.Value = value;
		}
		/// <summary>
		/// The category and status lists are loaded first because their entries become the
		/// ValueList of the category and status parameters. Parameter groups are added in a fixed
		/// order: date range, then category and status, then entity type.
		/// </summary>
		public AppointmentsByEntitiesReport()
		{
			_categories = GetSchedulerCategories();
			_statuses = GetSchedulerStatuses();
			_columns = typeof(AppointmentsByEntitiesData).GetColumns();

			// The defaults give a seven-day window starting now; for example, a report opened on
			// the 3rd covers the 3rd through the 10th.
			_initialDate = new ReportParameter<Date>
			{
				Name = "InicialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				Value = (Date)DateTime.Now,
				ParamHolder = "@p_initialDate",
				Dynamic = false
			};

			_finalDate = new ReportParameter<Date>
			{
				Name = "FinalDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				Value = (Date)DateTime.Now.AddDays(7),
				ParamHolder = "@p_finalDate",
				Dynamic = false
			};

			var r1 = new List<ReportParameter> { _initialDate, _finalDate };
			var g1 = new ReportParameterGroup(Language.Translate(32972)) { Parameters = r1 };
			ParameterGroups.Add(g1);

			var dcategories = _categories.Select(x => new KeyValuePair<int, string>(x.SchedulerId, x.DisplayName)).ToList(); 
			_category = new ReportParameterList<int>
			{
				Name = "Category",
				Caption = Language.Translate(39088),
				Value = -1,
				ParamHolder = "@p_category",
				Dynamic = false,
				ValueList = dcategories
			};

			var dstatus = _statuses.Select(x => new KeyValuePair<int, string>(x.SchedulerId, x.DisplayName)).ToList();
			_status = new ReportParameterList<int>
			{
				Name = "Status",
				Caption = Language.Translate(40179),
				ParamHolder = "@p_status",
				Value = -1,
				ValueList = dstatus
			};

			var r2 = new List<ReportParameter> { _category, _status };
			var g2 = new ReportParameterGroup(Language.Translate(33063)) { Parameters = r2 };
			ParameterGroups.Add(g2);

			// The string entry stands for all entity types. Entity is always offered, and each
			// XDfree type is offered only when its table is marked visible in the global
			// configuration, labelled with its configured name.
			var entityTypes = new List<KeyValuePair<Type, string>>
			{
				new KeyValuePair<Type, string>(typeof(string), Language.Translate(32354)),
				new KeyValuePair<Type, string>(typeof(Entity), Language.Translate(31910))
			};

			if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable1)
			{
				entityTypes.Add(new KeyValuePair<Type, string>(typeof(XDfree01), GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1));
			}
			if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable2)
			{
				entityTypes.Add(new KeyValuePair<Type, string>(typeof(XDfree02), GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable2));
			}
			if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable3)
			{
				entityTypes.Add(new KeyValuePair<Type, string>(typeof(XDfree03), GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable3));
			}


			_type = new ReportParameterList<Type>
			{
				Name = "Type",
				Caption = Language.Translate(30545),
				Value = typeof(string),
				ParamHolder = "@p_type",
				Dynamic = false,
				ValueList = entityTypes
			};

			var r3 = new List<ReportParameter> { _type };
			var g3 = new ReportParameterGroup(Language.Translate(33063)) { Parameters = r3 };
			ParameterGroups.Add(g3);
		}

		public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

		/// <summary>
		/// Reads categories from the provider and prepends the -1 entry that serves as the
		/// no-filter choice. When the provider returns an empty list, eleven built-in categories
		/// with ids 0 to 10 are appended after that entry, so the list then holds twelve entries.
		/// </summary>
		public static List<SchedulerCrmCategoriesBE> GetSchedulerCategories()
		{
			var categories = new SchedulerCrmProvider().GetAll<SchedulerCrmCategoriesBE>();

			SchedulerCrmCategoriesBE all = new SchedulerCrmCategoriesBE
			{
				SchedulerId = -1,
				DisplayName = Language.Translate(45161)
			};

			if (categories != null && categories.Count == 0)
			{
				categories.Insert(0, all);
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 0, DisplayName = Language.Translate(37331) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 1, DisplayName = Language.Translate(37332) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 2, DisplayName = Language.Translate(37333) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 3, DisplayName = Language.Translate(37334) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 4, DisplayName = Language.Translate(37335) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 5, DisplayName = Language.Translate(37336) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 6, DisplayName = Language.Translate(37337) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 7, DisplayName = Language.Translate(37338) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 8, DisplayName = Language.Translate(37339) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 9, DisplayName = Language.Translate(37340) });
				categories.Add(new SchedulerCrmCategoriesBE { SchedulerId = 10, DisplayName = Language.Translate(37341) });
			}
			else
			{
				categories.Insert(0, all);
			}
			return categories;
		}

		/// <summary>
		/// Follows the same pattern as GetSchedulerCategories: the -1 entry comes first. For an
		/// empty provider result, five built-in statuses with ids 0 to 4 follow it, six entries in
		/// all.
		/// </summary>
		public static List<SchedulerCrmStatusesBE> GetSchedulerStatuses()
		{
			var statuses = new SchedulerCrmProvider().GetAll<SchedulerCrmStatusesBE>();

			SchedulerCrmStatusesBE all = new SchedulerCrmStatusesBE
			{
				SchedulerId = -1,
				DisplayName = Language.Translate(32354)
			};

			if (statuses != null && statuses.Count == 0)
			{
				statuses.Insert(0, all);
				statuses.Add(new SchedulerCrmStatusesBE { SchedulerId = 0, DisplayName = Language.Translate(37342) });
				statuses.Add(new SchedulerCrmStatusesBE { SchedulerId = 1, DisplayName = Language.Translate(37343) });
				statuses.Add(new SchedulerCrmStatusesBE { SchedulerId = 2, DisplayName = Language.Translate(37344) });
				statuses.Add(new SchedulerCrmStatusesBE { SchedulerId = 3, DisplayName = Language.Translate(37345) });
				statuses.Add(new SchedulerCrmStatusesBE { SchedulerId = 4, DisplayName = Language.Translate(37346) });
			}
			else
			{
				statuses.Insert(0, all);
			}
			return statuses;
		}

		public override ObservableCollection<Column> Columns => _columns;

		public override string Name => Language.Translate(37347);

		public override IList Values => _values;

		public override Type ValuesType => typeof(AppointmentsByEntitiesData);

		/// <summary>
		/// Only the dates go through parameter placeholders. Type, category and status are written
		/// into the SQL text and left out entirely when they hold their no-filter values. Because
		/// AND binds tighter than OR, a row qualifies when it lies wholly inside the date range, or
		/// when it has EventType 1 and starts on or before the final date. The appended filters
		/// apply in both cases.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			// Keeps rows whose EntityType begins with the selected type's full name, so stored
			// values that have more text after that name still match.
			var where_type = _type.Value != typeof(string) ? $" AND ap.EntityType Like CONCAT('{_type.Value.FullName}', '%') " : string.Empty;
			var where_category = _category.Value != -1 ? $" AND ap.Label = {_category.Value} " : string.Empty;
			var where_status = _status.Value != -1 ? $" AND ap.Status = {_status.Value} " : string.Empty;

			// The CASE takes the name from whichever joined table matches the EntityType prefix
			// and yields null for other types. The phone and email columns come only from the
			// entities join, so they are null for XDfree rows unless an entities row shares the
			// same key.
			var reportQuery = new ReportQuery
			{
				Sql =
@"SELECT 
    ap.EntityKeyID as EntityKeyID,
    ap.StartTime as StartTime,
    ap.EndTime as EndTime,
    ap.EventType AS EventType,
    ap.RecurrenceInfo AS RecurrenceInfo,
    ap.Subject as Subject,
    ap.Location as Location,
    ap.Label as Label,
    ap.Status as Status,
    ap.EntityType as EntityType,
    CASE
        WHEN ap.EntityType LIKE CONCAT('RalnoRa.Entities.Entity', '%') THEN en.Name
        WHEN ap.EntityType LIKE CONCAT('RalnoRa.Entities.XDfree01', '%') THEN f1.Name
        WHEN ap.EntityType LIKE CONCAT('RalnoRa.Entities.XDfree02', '%') THEN f2.Name
        WHEN ap.EntityType LIKE CONCAT('RalnoRa.Entities.XDfree03', '%') THEN f3.Name
        ELSE null
    END AS EntityName,
    en.MobilePhone1 AS MobilePhone1,
    en.MobilePhone2 AS MobilePhone2,
    en.ContactEmail AS ContactEmail,
    en.Email1 AS Email1,
    en.Email2 AS Email2
FROM
    appointment ap
        Left JOIN
    entities en ON ap.EntityKeyId = en.KeyId
        Left JOIN
    xdfree01 f1 ON ap.EntityKeyId = f1.KeyId
        Left JOIN
    xdfree02 f2 ON ap.EntityKeyId = f2.KeyId
        Left JOIN
    xdfree03 f3 ON ap.EntityKeyId = f3.KeyId
" + ReportQuery.WHERE_CLAUSE + ";",
				WhereClause = $@"WHERE 
    (DATE(ap.StartTime) >= Date({_initialDate.ParamHolder}) AND
    DATE(ap.EndTime) <= Date({_finalDate.ParamHolder})
    OR (ap.EventType = 1 AND DATE(ap.StartTime) <= Date({_finalDate.ParamHolder})))
    {where_type}{where_category}{where_status}",
				DataTableName = nameof(AppointmentsByEntitiesReport)
			};

			return reportQuery;
		}

		/// <summary>
		/// Rows are processed in table order and collected only into recurrentAppointments. Plain
		/// appointments are added as they are, recurring ones are replaced by their expanded
		/// occurrences, and exception rows only remove an occurrence. An exception therefore
		/// cancels an occurrence only if its recurring row came earlier in the table.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable data)
		{
			var recurrentAppointments = new List<AppointmentsByEntitiesData>();
			// One XmlDocument is reused for all rows; each LoadXml replaces its previous content.
			var xml = new XmlDocument();
			try
			{
				AppointmentsByEntitiesData appointment = new AppointmentsByEntitiesData();
				for (int i = 0; i < data.Rows.Count; i++)
				{
					var row = data.Rows[i];
					appointment = new AppointmentsByEntitiesData();

					// Entity name and type are read only when the row has an entity key. A type
					// name that Type.GetType cannot resolve leaves Type null and DescriptionType
					// unset.
					if (!row.IsNull("EntityKeyId"))
					{
						appointment.EntityKeyId = row.Field<string>("EntityKeyId").ToString();

						if (!row.IsNull("EntityName"))
						{
							appointment.EntityName = row.Field<string>("EntityName").ToString();
						}


						if (!row.IsNull("EntityType"))
						{
							appointment.Type = Type.GetType(row["EntityType"].ToString());
							if (appointment.Type == typeof(Entity))
							{
								appointment.DescriptionType = Language.Translate(30007);
							}
							else if (appointment.Type == typeof(XDfree01))
							{
								appointment.DescriptionType = GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1;
							}
							else if (appointment.Type == typeof(XDfree02))
							{
								appointment.DescriptionType = GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable2;
							}
							else if (appointment.Type == typeof(XDfree03))
							{
								appointment.DescriptionType = GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable3;
							}
						}
					}

					if (!row.IsNull("StartTime"))
					{
						appointment.StartDate = row.Field<DateTime>("StartTime");
					}

					if (!row.IsNull("EndTime"))
					{
						appointment.EndDate = row.Field<DateTime>("EndTime");
					}

					if (!row.IsNull("EventType"))
					{
						appointment.EventType = row.Field<int>("EventType");
					}

					if (!row.IsNull("RecurrenceInfo"))
					{
						appointment.RecurrenceInfo = row.Field<string>("RecurrenceInfo").ToString();
					}

					// StartTime and EndTime keep only the hour and minute, placed on 1 January of
					// year 1; for example, a start of 14:35:20 becomes 01/01/0001 14:35:00.
					appointment.StartTime = new DateTime(1, 1, 1, appointment.StartDate.Hour, appointment.StartDate.Minute, 0);
					appointment.EndTime = new DateTime(1, 1, 1, appointment.EndDate.Hour, appointment.EndDate.Minute, 0);

					if (!row.IsNull("Subject"))
					{
						appointment.Subject = row.Field<string>("Subject").ToString();
					}

					if (!row.IsNull("Location"))
					{
						appointment.Location = row.Field<string>("Location").ToString();
					}

					if (!row.IsNull("Label"))
					{
						appointment.LabelId = row.Field<long>("Label");
						// Label is read as long and matched against SchedulerId. An id with no
						// matching entry makes Find return null, and the description stays
						// null.
						appointment.LabelDescr = _categories.Find(x => x.SchedulerId == appointment.LabelId)?.DisplayName;
					}

					if (!row.IsNull("Status"))
					{
						// As with labels, an unknown status id leaves StatusDescr null.
						appointment.StatusId = row.Field<int>("Status");
						appointment.StatusDescr = _statuses.Find(x => x.SchedulerId == appointment.StatusId)?.DisplayName;
					}

					if (!row.IsNull("MobilePhone1"))
					{
						appointment.MobilePhone1 = row.Field<string>("MobilePhone1").ToString();
					}

					if (!row.IsNull("MobilePhone2"))
					{
						appointment.MobilePhone2 = row.Field<string>("MobilePhone2").ToString();
					}

					if (!row.IsNull("ContactEmail"))
					{
						appointment.ContactEmail = row.Field<string>("ContactEmail").ToString();
					}

					if (!row.IsNull("Email1"))
					{
						appointment.Email1 = row.Field<string>("Email1").ToString();
					}

					if (!row.IsNull("Email2"))
					{
						appointment.Email2 = row.Field<string>("Email2").ToString();
					}

					// The recurring row itself is never added. The calculator is asked for
					// occurrences between the report's initial and final dates, and each
					// occurrence becomes a clone with its own start, end, times of day and
					// RecurrenceId.
					if (appointment.EventType == (int)EventTypeOptions.Recurring)
					{
						var values = RecurrentSchedulerCalculator.Calculator?.GetAppointments(appointment.StartDate, appointment.EndDate, appointment.RecurrenceInfo, (DateTime)_initialDate.Value, (DateTime)_finalDate.Value);
						foreach (var value in values)
						{
							AppointmentsByEntitiesData app = appointment.Clone();
							app.StartDate = value.StartDate;
							app.EndDate = value.EndDate;
							app.StartTime = new DateTime(1, 1, 1, app.StartDate.Hour, app.StartDate.Minute, 0);
							app.EndTime = new DateTime(1, 1, 1, app.EndDate.Hour, app.EndDate.Minute, 0);
							app.RecurrenceId = value.RecurrenceId;
							recurrentAppointments.Add(app);
						}
					}
					else if (appointment.EventType == (int)EventTypeOptions.Exception)
					{
						// The exception's RecurrenceInfo is XML whose first node carries the Id of
						// its recurrence. Only the first occurrence with that Id and the same
						// start and end is removed, and the exception row itself is not added.
						xml.LoadXml(appointment.RecurrenceInfo);
						var recurrenceId = Guid.Parse(xml.FirstChild.Attributes["Id"].Value);
						var appt = recurrentAppointments.Find(x => x.RecurrenceId == recurrenceId && x.StartDate == appointment.StartDate && x.EndDate == appointment.EndDate);
						if (appt != null)
						{
							recurrentAppointments.Remove(appt);
						}
					}
					else
					{
						recurrentAppointments.Add(appointment);
					}
				}
			}
			catch (Exception ex)
			{ Console.WriteLine(ex); throw; }

			// OrderBy is stable, so entries with equal starts keep their row order; an empty list
			// is returned without sorting.
			if (recurrentAppointments != null && recurrentAppointments.Count > 0)
			{
				recurrentAppointments = recurrentAppointments.OrderBy(x => x.StartDate).ToList();
			}

			return recurrentAppointments;
		}

		/// <summary>
		/// When the query returns no table, _values keeps its previous content, yet ReportRefreshed
		/// is raised either way. The cast holds because GetValuesFromDataTable returns a
		/// List&lt;AppointmentsByEntitiesData&gt;.
		/// </summary>
		public override void Refresh()
		{
			DataTable dataTable;

			if (HasParameters())
				dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
			else
				dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

			if (dataTable != null)
			{
				_values = (List<AppointmentsByEntitiesData>)GetValuesFromDataTable(dataTable);
			}

			ReportRefreshed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Replaces the held values by a cast, so a list of any other type throws
		/// InvalidCastException, while null is stored as null.
		/// </summary>
		public override void SetValues(IList values)
		{
			_values = (List<AppointmentsByEntitiesData>)values;
		}

		public override string ReportGuid => "510A14A2-032C-40CB-BFED-8B3260141089";
	}
}
