/*
 * Fills a scheduler view with rows from the Intervention table whose opening or closure time falls
 * between two dates. Optional filters narrow the rows by user, customer, concluded state and
 * invoice GUID. Each optional filter stays off while its parameter holds its default: user 0, a
 * customer of 25 'Z' characters, or null for the two yes/no parameters. Refresh runs GetQuery
 * through ReportDataProvider and maps each row in GetValuesFromDataTable into an
 * InterventionSchedulerData. That mapping sets the inherited StartTime, EndTime, Subject and
 * Location fields besides the intervention fields declared here. It then raises ReportRefreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Row type for the scheduler; the start, end, subject and location values it shows come from
    /// SchedulerReportBaseData and are set in GetValuesFromDataTable.
    /// </summary>
    public class InterventionSchedulerData : SchedulerReportBaseData
    {
        [DisplayNameLocalized(14544, null)]
        public string StatusIntervention { get; set; }

        /// <summary>
        /// Filled from the Intervention column DiscountTime, not from a column of this name.
        /// </summary>
        [DisplayNameLocalized(37507, null)]
        public decimal SpentHours { get; set; }

        /// <summary>
        /// Filled from the Intervention column CommuteTime.
        /// </summary>
        [DisplayNameLocalized(37508, null)]
        public decimal Kms { get; set; }

        [DisplayNameLocalized(37651, null)]
        public bool Concluded { get; set; }

        [DisplayNameLocalized(38932, null)]
        public string SpentHoursItemId { get; set; }

        [DisplayNameLocalized(38933, null)]
        public string KmsItemId { get; set; }

        [DisplayNameLocalized(37705, null)]
        public string Description { get; set; }

        [DisplayNameLocalized(37786, null)]
        private string UserId { get; set; }
    }


    [ClassTranslation(38934)]
    [ReportDataType(typeof(InterventionSchedulerData))]
    public class InterventionSchedulerReport : ReportBase
    {
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        private IList _values;

        private ReportParameterLookup<int, UserBE> _user;
        private ReportParameterLookup<string, Entity> _customer;
        private ReportParameter<bool?> _concluded;
        private ReportParameter<bool?> _invoice;
       

        public InterventionSchedulerReport()
        {
            SetupParams();
            AutoGenerate = true;
        }

        private void SetupParams()
        {
            // Defaults give a year-to-date window: 1 January of the current year through today.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new Date(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                CaptionWidth = 65,
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new Date(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                ParamHolder = "@finalDate",
                CaptionWidth = 65,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { (ReportParameter)_initialDate, (ReportParameter)_finalDate }
            });

            _user = new ReportParameterLookup<int, UserBE>()
            {
                Name = "User",
                Caption = Language.Translate(37501),
                Value = 0,
                ParamHolder = "@user",
                Dynamic = false
            };

            // This 25-character value doubles as the "no customer" marker; GetQuery builds the
            // same string and adds the customer condition only when the value differs from it.
            _customer = new ReportParameterLookup<string, Entity>()
            {
                Name = "Customer",
                Caption = Language.Translate(37503),
                Value = new string('Z', 25),
                ParamHolder = "@customer",
                Dynamic = false
            };

            // Null means no filter on Concluded; true or false adds "AND Concluded " or "AND
            // !Concluded ".
            _concluded = new ReportParameter<bool?>()
            {
                Name = "Concluded",
                Caption = Language.Translate(37525),
                Value = null,
                ParamHolder = "@concluded",
                Dynamic = false
            };

            // Null means no filter on the invoice; true keeps rows whose InvoiceGuid differs from
            // the fixed GUID literal in GetQuery, and false keeps rows equal to it.
            _invoice = new ReportParameter<bool?>()
            {
                Name = "Invoice",
                Caption = Language.Translate(43147),
                Value = null,
                ParamHolder = "@invoice",
                Dynamic = false
            };


            ParameterGroups.Add(new ReportParameterGroup("ParameterGroup1")
            {
                Parameters = new List<ReportParameter> { (ReportParameter)_user, (ReportParameter)_customer }
            });

            ParameterGroups.Add(new ReportParameterGroup("ParameterGroup2")
            {
                Parameters = new List<ReportParameter> { (ReportParameter)_concluded, (ReportParameter)_invoice }
            });
        }

        public override string Name => Language.Translate(38934);

        public override IList Values => _values;

        public override Type ValuesType => typeof(InterventionSchedulerData);

        /// <summary>
        /// Each read returns a new, empty collection.
        /// </summary>
        public override ObservableCollection<Column> Columns => new ObservableCollection<Column>();
        
        public override void Refresh()
        {
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, new List<ReportParameter>());

            // A null result leaves the previous _values in place, yet ReportRefreshed is still
            // invoked.
            if (data != null)
                _values = (List<InterventionSchedulerData>)GetValuesFromDataTable(data);

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();
           
            // Each optional fragment starts with AND and ends with a space, so they chain after
            // the date condition. User 5 with concluded set to false appends "AND UserId = @user
            // AND !Concluded ".
            string userWhereClause = (_user.Value != 0) ? "AND UserId = @user " : string.Empty;
            string customerWhereClause = (_customer.Value != new string('Z', 25)) ? "AND EntityKeyId = @customer " : string.Empty;
            string concludedWhereClause = (_concluded.Value != null) ? ((_concluded.Value == true) ? "AND Concluded " : "AND !Concluded " ) : string.Empty;
            string invoiceWhereClause = (_invoice.Value != null) ? ((_invoice.Value == true) ? "AND InvoiceGuid != '00000000-0000-0000-0000-000000000000' " : "AND InvoiceGuid = '00000000-0000-0000-0000-000000000000' ") : string.Empty;

            query.Sql = "select \r\n" +
                            "*\r\n" +
                        "from Intervention " + ReportQuery.WHERE_CLAUSE;
            // A row qualifies when either its opening or its closure time lies between
            // @initialDate and @finalDate inclusive, so an intervention that only starts or only
            // ends inside the window is included.
            query.WhereClause = " WHERE\r\n" +
                                   "((OpeningTime between @initialDate AND @finalDate )\r\n" +
                                   "OR (ClosureTime between @initialDate AND @finalDate )) " + userWhereClause + customerWhereClause + concludedWhereClause + invoiceWhereClause;
            query.DataTableName = "Intervention";

            _initialDate.Value = _initialDate.Value.AddDays(-1);
            _finalDate.Value = _finalDate.Value.AddDays(1);

            _initialDate.Value = _initialDate.Value.AddDays(1);
            _finalDate.Value = _finalDate.Value.AddDays(-1);

            return query;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<InterventionSchedulerData> interventionList = new List<InterventionSchedulerData>(data.Rows.Count);

            foreach (DataRow row in data.Rows)
            {
                InterventionSchedulerData interventionData = new InterventionSchedulerData();

                if (!row.IsNull("Concluded"))
                    interventionData.Concluded = DbUtil.GetBoolean(row["Concluded"]);
                if (!row.IsNull("Description"))
                    interventionData.Description = row["Description"].ToString();
                // Because the query uses select *, every column named in this loop must exist in
                // Intervention; IsNull with an unknown column name throws.
                if (!row.IsNull("ClosureTime"))
                    interventionData.EndTime = Convert.ToDateTime(row["ClosureTime"].ToString());
                if (!row.IsNull("CommuteTime"))
                    interventionData.Kms = StringUtils.StringToDecimal(row["CommuteTime"].ToString());
                if (!row.IsNull("CommuteTimeItemId"))
                    interventionData.KmsItemId = row["CommuteTimeItemId"].ToString();
                if (!row.IsNull("DiscountTime"))
                    interventionData.SpentHours = StringUtils.StringToDecimal(row["DiscountTime"].ToString());
                if (!row.IsNull("DiscountTimeItemId"))
                    interventionData.SpentHoursItemId = row["DiscountTimeItemId"].ToString();
                if (!row.IsNull("OpeningTime"))
                    interventionData.StartTime = Convert.ToDateTime(row["OpeningTime"].ToString());
                // A null status becomes an empty string, so StatusIntervention is never null after
                // mapping.
                if (!row.IsNull("Status"))
                    interventionData.StatusIntervention = row["Status"].ToString();
                else
                    interventionData.StatusIntervention = string.Empty;
                // The subject is a translated template formatted with the numeric Id and the Type
                // text; if either is null, the subject is empty.
                if (!row.IsNull("Id") && !row.IsNull("Type"))
                    interventionData.Subject = string.Format(Language.Translate(43148),Convert.ToInt32(row["Id"].ToString()), row["Type"].ToString());
                else
                    interventionData.Subject = string.Empty;

                // Every row gets the same translated location text.
                interventionData.Location = Language.Translate(14053);
                interventionList.Add(interventionData);
            }
            return interventionList;
        }

        public override void SetValues(IList values)
        {
            _values = (List<InterventionSchedulerData>)values;
        }

        public override string ReportGuid => "CB19B0F2-1F53-4E37-9DB8-1C11D88B863A";
    }
}
