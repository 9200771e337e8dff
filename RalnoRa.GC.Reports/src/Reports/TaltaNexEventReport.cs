/*
 * Builds a report of cloud sync event log rows, filtered by a date range, a category and a
 * notification kind. The constructor derives the column set from TaltaNexEventData and creates
 * four parameters in two groups. GetQuery turns those parameters into a SELECT on cloudeventlog.
 * The two dates travel as named placeholders, while a chosen category or kind is written directly
 * into the WHERE text. The rows that come back are mapped by GetValuesFromDataTable into
 * TaltaNexEventData objects, and SetValues stores that list for the Values property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.CloudSync;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// One report row, filled from the EventType, EventCategory, Message and Date columns; the
    /// localized attributes on its properties feed the captions that GetColumns reads.
    /// </summary>
    public class TaltaNexEventData
    {
        [DisplayNameLocalized(31481)]
        public string EventType { get; set; }

        [DisplayNameLocalized(41948)]
        [DateCellTemplate(true, false)]
        public DateTime DateTime { get; set; }

        [DisplayNameLocalized(30734)]
        public string Category { get; set; }

        [DisplayNameLocalized(30265)]
        [ColumnWidth(400)]
        public string Message { get; set; }
    }

    [ClassTranslation(38934)]
    [ReportDataType(typeof(TaltaNexEventData))]
    public class TaltaNexEventReport : ReportBase
    {
        /// <summary>
        /// Holds the list passed to SetValues and stays null until that call.
        /// </summary>
        private IList _values;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _category;
        private ReportParameterList<int> _kind;
        private ObservableCollection<Column> _columns;

        public TaltaNexEventReport()
        {
            // The column list comes from the row type's properties, so adding a property to
            // TaltaNexEventData adds a column.
            _columns = typeof(TaltaNexEventData).GetColumns();
            SetupParams();
        }

        private void SetupParams()
        {
            // Defaults to the first day of the current month, so with the final date below a new
            // report covers month to date.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                CaptionWidth = 65
            };

            // Defaults to today with no time part; because the query compares Date(Date), rows
            // from later in the final day still match.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                ParamHolder = "@finalDate",
                Dynamic = false,
                CaptionWidth = 65
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });

            // The -1 entry is the "all" choice that GetQueryCategoryWhereClause tests to skip
            // filtering; the other entries use each enum member's integer value.
            var categories = new List<KeyValuePair<int, string>>()
            {
                new KeyValuePair<int, string>(-1, Language.Translate(14412))
            };

            foreach (CloudSyncServiceCategory r in Enum.GetValues(typeof(CloudSyncServiceCategory)))
            {
                categories.Add(new KeyValuePair<int, string>((int)r, r.GetEnumDisplayName()));
            }

            // No ParamHolder is set here, because the selected value is inlined into the WHERE
            // text rather than bound.
            _category = new ReportParameterList<int>
            {
                Name = "Category",
                Caption = Language.Translate(30734),
                ValueList = categories,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                Value = -1
            };

            // The same -1 "all" sentinel is used for the kind list, and GetQueryTypeWhereClause
            // checks it.
            var types = new List<KeyValuePair<int, string>>()
            {
                new KeyValuePair<int, string>(-1, Language.Translate(14412))
            };

            foreach (CloudSyncServiceNotificationKind r in Enum.GetValues(typeof(CloudSyncServiceNotificationKind)))
            {
                types.Add(new KeyValuePair<int, string>((int)r, r.GetEnumDisplayName()));
            }

            _kind = new ReportParameterList<int>
            {
                Name = "Kind",
                Caption = Language.Translate(31481),
                ValueList = types,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                Value = -1
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>() { _category, _kind }
            });
        }
        public override string Name
        {
            get { return Language.Translate(46475); }
        }
        public override IList Values
        {
            get { return _values; }
        }
        public override Type ValuesType
        {
            get { return typeof(TaltaNexEventData); }
        }
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override ReportQuery GetQuery()
        {
            // With category X chosen and kind left at -1, the WHERE text becomes "WHERE
            // (Date(Date) between @initialDate AND @finalDate)  AND EventCategory = 'X' ". With
            // both at -1, only the date test remains.
            return new ReportQuery
            {
                Sql = "SELECT * FROM cloudeventlog " + ReportQuery.WHERE_CLAUSE,
                WhereClause = "WHERE (Date(Date) between @initialDate AND @finalDate) " +
                GetQueryCategoryWhereClause() + " " + GetQueryTypeWhereClause(),
                DataTableName = "cloudeventlog"
            };
        }

        private string GetQueryTypeWhereClause()
        {
            if (_kind.Value == -1)
            {
                return string.Empty;
            }

            // Casting back to the enum makes string.Format write the member's name, so EventType
            // is compared against that name as text, not against the integer.
            return string.Format(" AND EventType = '{0}'", (CloudSyncServiceNotificationKind)_kind.Value);
        }

        private string GetQueryCategoryWhereClause()
        {
            if (_category.Value == -1)
            {
                return string.Empty;
            }

            // As with the kind filter, the category is matched by the enum member's name text in
            // EventCategory.
            return string.Format(" AND EventCategory = '{0}'", (CloudSyncServiceCategory)_category.Value);
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<TaltaNexEventData> result = new List<TaltaNexEventData>(data.Rows.Count);

            // A null column leaves its property at the default, which is a null string or
            // DateTime.MinValue.
            foreach (DataRow row in data.Rows)
            {
                TaltaNexEventData item = new TaltaNexEventData();

                if (!row.IsNull("EventType"))
                {
                    item.EventType = row["EventType"].ToString();
                }

                if (!row.IsNull("EventCategory"))
                {
                    item.Category = row["EventCategory"].ToString();
                }

                if (!row.IsNull("Message"))
                {
                    item.Message = row["Message"].ToString();
                }

                if (!row.IsNull("Date"))
                {
                    // The date is rendered to a string and parsed back by Convert.ToDateTime using
                    // the current culture's rules.
                    item.DateTime = Convert.ToDateTime(row["Date"].ToString());
                }

                result.Add(item);
            }

            return result;
        }

        public override void SetValues(IList values)
        {
            // values must be a List<TaltaNexEventData>; any other IList makes the cast throw
            // InvalidCastException.
            _values = (List<TaltaNexEventData>)values;
        }

        public override string ReportGuid
        {
            get { return "3cf5233e-b6fd-4847-a908-0962381a370c"; }
        }
    }

}
