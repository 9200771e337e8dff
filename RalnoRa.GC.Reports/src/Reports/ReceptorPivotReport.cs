/*
 * Builds a pivot report of receipt payments, with each row grouped by customer, bank account name
 * and creating user, and each amount split into twelve monthly columns plus a total. The
 * constructor creates the year, user-range and customer-range parameters and the pivot field
 * layout. Refresh copies the chosen bounds into the parameter values, runs the SQL from GetQuery
 * through ReportDataProvider, maps the returned table into ReceptorPivotData rows and then raises
 * change notifications. The year choice is written straight into the WHERE text as an offset from
 * the current year, while the customer and user bounds travel as named placeholders carried by
 * ParameterGroups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public class ReceptorPivotReport : PivotReportBase
    {
        /// <summary>
        /// Pivot layout built once in SetFields and returned by Fields; each FieldName matches a
        /// ReceptorPivotData property that GetValuesFromDataTable fills.
        /// </summary>
        private List<PivotGridField> _fields;
        /// <summary>
        /// Starts as an empty list, so Values is not null before the first Refresh; it is replaced
        /// only when a query returns a table or SetValues is called.
        /// </summary>
        private List<ReceptorPivotData> _values = new List<ReceptorPivotData>();
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;
        private ReportParameterList<int> _year;

        /// <summary>
        /// SetFields runs here, so the parameter fields exist before Refresh or GetQuery
        /// dereference them.
        /// </summary>
        public ReceptorPivotReport()
        {
            SetFields();

            AutoGenerate = true;
        }

        private void SetFields()
        {
            // The list keys are offsets, not years: key 0 is labelled with the current year, 1
            // with the previous year and 2 with the year before that. GetQuery subtracts the key
            // from year(now()), so choosing the entry for last year filters on year(now()) - 1.
            _year = new ReportParameterList<int>
            {
                Name = "Year",
                Description = Language.Translate(33035),
                Caption = Language.Translate(33036),
                CaptionWidth = 30,
                ParamHolder = "@year",
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(0, DateTime.Today.Year.ToString()),
                    new KeyValuePair<int, string>(1, (DateTime.Today.Year - 1).ToString()),
                    new KeyValuePair<int, string>(2, (DateTime.Today.Year - 2).ToString())
                },
                Value = 0,
                ValueWidth = 100,
                Dynamic = false
            };

            // The defaults 0 and 999999999 span every user id in that range, because GetQuery
            // compares CreationUserId with both bounds inclusively (>= and <=).
            _initialUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            _finalUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            // The year and both user bounds share one parameter group; both customer bounds go
            // into a second group added below.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>
                {
                    _year,
                    _initialUser,
                    _finalUser
                }
            });


            // The default lower bound follows the key sort setting: "0" for numeric customer keys
            // and "A" for text keys.
            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value =
                    GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber
                        ? "0"
                        : "A",
                ValueList = GetListEntity(),
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            // The default upper bound is "999999999" or "ZZZZZZZZZ", depending on the same
            // setting; this lookup gets its own list from a second GetListEntity call.
            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value =
                    GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber
                        ? "999999999"
                        : "ZZZZZZZZZ",
                ValueList = GetListEntity(),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>
                {
                    _initialCustomer,
                    _finalCustomer
                }
            });

            // Three Row fields group the grid by customer, description and user name; the thirteen
            // Data fields (twelve months plus Total) are the values summed in the cells.
            _fields = new List<PivotGridField>
            {
                new PivotGridField
                {
                    Name = "_EntityDescription",
                    Caption = Language.Translate(30007),
                    FieldName = "EntityDescription",
                    Area = PivotFieldArea.Row
                },

                new PivotGridField
                {
                    Name = "_Description",
                    Caption = Language.Translate(33341),
                    FieldName = "Description",
                    Area = PivotFieldArea.Row
                },


                new PivotGridField
                {
                    Name = "_UserName",
                    Caption = Language.Translate(32044),
                    FieldName = "UserName",
                    Area = PivotFieldArea.Row
                },

                new PivotGridField {
                    Name = "_January",
                    Caption = Language.Translate(10356),
                    FieldName= "January",
                    Area= PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_February",
                    Caption = Language.Translate(10357),
                    FieldName= "February",
                    Area= PivotFieldArea.Data
                },
                new PivotGridField{
                    Name = "_March",
                    Caption = Language.Translate(10358),
                    FieldName= "March",
                    Area= PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_April",
                    Caption = Language.Translate(10359),
                    FieldName = "April",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_May",
                    Caption = Language.Translate(10360),
                    FieldName = "May",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_June",
                    Caption = Language.Translate(10361),
                    FieldName = "June",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_July",
                    Caption = Language.Translate(10362),
                    FieldName = "July",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_August",
                    Caption = Language.Translate(10363),
                    FieldName = "August",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_September",
                    Caption = Language.Translate(10364),
                    FieldName = "September",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_October",
                    Caption = Language.Translate(10365),
                    FieldName = "October",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_November",
                    Caption = Language.Translate(10366),
                    FieldName = "November",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_December",
                    Caption = Language.Translate(10367),
                    FieldName = "December",
                    Area = PivotFieldArea.Data
                },
                new PivotGridField
                {
                    Name = "_Total",
                    Caption = Language.Translate(33466),
                    FieldName = "Total",
                    Area = PivotFieldArea.Data
                }
            };
        }

        public override List<PivotGridField> Fields => _fields;
        /// <summary>
        /// The customer lookup list follows the sort setting: numeric keys up to "999999999", or
        /// every key up to "ZZZZZZZZZ" compared as text. It is built twice, once for each bound.
        /// </summary>
        public List<Entity> GetListEntity()
        {
            var rp = new EntityProvider();
            return GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber
                ? rp.GetCustomersBetween("0", "999999999", true)
                : rp.GetCustomersBetween("0", "ZZZZZZZZZ", false);
        }

        public override string Name => Language.Translate(45842);

        /// <summary>
        /// Returns the list currently held; Refresh swaps in a new list, which is why it raises
        /// PropertyChanged for Values afterwards.
        /// </summary>
        public override IList Values => _values;
        public override Type ValuesType => typeof(ReceptorPivotData);
        /// <summary>
        /// No column list is given; the layout of this report comes from Fields.
        /// </summary>
        public override System.Collections.ObjectModel.ObservableCollection<Column> Columns => null;
        public override void Refresh()
        {
            // Each selected bound is copied into ParamValue before the query runs, so the
            // placeholders passed with ParameterGroups carry the current choice and not the one
            // from an earlier refresh.
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            // User ids are ints and are turned into their decimal text, so 999999999 becomes
            // "999999999". _year is not copied because GetQuery writes its value into the SQL
            // text.
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";

            // GetQuery is rebuilt on every refresh, so the current _year key is embedded in the
            // WHERE text.
            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // If no table comes back, _values keeps the previous rows, but the notification and
            // ReportRefreshed still fire.
            if (data != null)
            {
                // The cast holds because GetValuesFromDataTable builds a List<ReceptorPivotData>.
                _values = (List<ReceptorPivotData>)GetValuesFromDataTable(data);
            }

            // This is raised after _values is replaced, so any reader reacting to it sees the new
            // rows.
            RaisePropertyChanged(nameof(Values));
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sql puts the ReportQuery.WHERE_CLAUSE marker between the joins and GROUP BY, and
        /// WhereClause holds the filter text for that spot.
        /// </summary>
        public override ReportQuery GetQuery()
        {

            // Each month column sums NetAmount * CurrencyRate only for receipts created in that
            // month and adds 0 otherwise. For example, a payment of 50 at rate 1.2 created in
            // March adds 60 to March and Total and nothing to the other months. The customer
            // bounds are compared after left-padding both sides to 25 characters with '#', which
            // sorts before digits and letters in ASCII. So "42" becomes 23 '#' followed by 42, and
            // "100" becomes 22 '#' followed by 100; at the first differing position '#' meets '1',
            // so 42 sorts below 100, as in numeric order.
            var query = new ReportQuery
            {

                Sql = @"SELECT 
                        CONCAT(receiptsheaders.EntityKeyId, '-', 
						entities.Name) as EntityDescription,   
						Bank.Name,
                        users.Name AS UserName, 
                        sum(if(month(receiptsheaders.CreationDate) = 1,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS January,
                        sum(if(month(receiptsheaders.CreationDate) = 2,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS February,
                        sum(if(month(receiptsheaders.CreationDate) = 3,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS March,
                        sum(if(month(receiptsheaders.CreationDate) = 4,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS April,
                        sum(if(month(receiptsheaders.CreationDate) = 5,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS May,
                        sum(if(month(receiptsheaders.CreationDate) = 6,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS June,
                        sum(if(month(receiptsheaders.CreationDate) = 7,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS July,
                        sum(if(month(receiptsheaders.CreationDate) = 8,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) August,
                        sum(if(month(receiptsheaders.CreationDate) = 9,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS September,
                        sum(if(month(receiptsheaders.CreationDate) = 10,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS October,
                        sum(if(month(receiptsheaders.CreationDate) = 11,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS November,
                        sum(if(month(receiptsheaders.CreationDate) = 12,
                        RecPay.NetAmount * RecPay.CurrencyRate, 0)) AS December,
                        receiptsheaders.EntityKeyId as EntityId,
                        receiptsheaders.CreationUserId as Ids,
                       
						SUM(RecPay.NetAmount * RecPay.CurrencyRate) AS Total
						FROM receiptsheaders 
                        INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id 
						= receiptsheaders.DocumentTypeId
                        INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                        INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                       LEFT OUTER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid AND (PayBank.PaymentTypeId = 0 OR RecPay.PaymentTypeId = PayBank.PaymentTypeId)
                        INNER JOIN businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId
                        INNER JOIN entities ON entities.KeyId = receiptsheaders.EntityKeyId" + ReportQuery.WHERE_CLAUSE + " GROUP BY PayBank.id,Bank.Id;",
                WhereClause = @" WHERE PayBank.BusinessAccountId != 0 And xconfigdocumentstypes.CashierFlow = 1 
                              And receiptsheaders.Deleted = 0  
                              AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value + @" AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#')) 
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                              and receiptsheaders.CreationUserId >= " + _initialUser.ParamHolder + "  and receiptsheaders.CreationUserId <= " + _finalUser.ParamHolder,
                DataTableName = "ReceptorPivotData"
            };



            return query;
        }
        /// <summary>
        /// Columns are read by position, not by name, so the SELECT order must stay as it is: 0 to
        /// 2 are text, 3 to 14 are the months, 15 is EntityId, 16 is Ids and 17 is Total. The
        /// second selected column, Bank.Name, therefore lands in Description.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<ReceptorPivotData> valuesList = new List<ReceptorPivotData>(data.Rows.Count);

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];
                    ReceptorPivotData res = new ReceptorPivotData();

                    // A null cell leaves the property at its default, for example 0 for a month
                    // with no value.
                    if (!row.IsNull(0)) res.EntityDescription = (string)row[0];
                    if (!row.IsNull(1)) res.Description = (string)row[1];
                    if (!row.IsNull(2)) res.UserName = (string)row[2];
                    // Convert.ToDecimal accepts whatever numeric type the SUM columns come back
                    // as.
                    if (!row.IsNull(3)) res.January = Convert.ToDecimal(row[3]);
                    if (!row.IsNull(4)) res.February = Convert.ToDecimal(row[4]);
                    if (!row.IsNull(5)) res.March = Convert.ToDecimal(row[5]);
                    if (!row.IsNull(6)) res.April = Convert.ToDecimal(row[6]);
                    if (!row.IsNull(7)) res.May = Convert.ToDecimal(row[7]);
                    if (!row.IsNull(8)) res.June = Convert.ToDecimal(row[8]);
                    if (!row.IsNull(9)) res.July = Convert.ToDecimal(row[9]);
                    if (!row.IsNull(10)) res.August = Convert.ToDecimal(row[10]);
                    if (!row.IsNull(11)) res.September = Convert.ToDecimal(row[11]);
                    if (!row.IsNull(12)) res.October = Convert.ToDecimal(row[12]);
                    if (!row.IsNull(13)) res.November = Convert.ToDecimal(row[13]);
                    if (!row.IsNull(14)) res.December = Convert.ToDecimal(row[14]);
                    // Column 15 is cast with (string), so a non-string value raises
                    // InvalidCastException, which the catch logs and rethrows; the rows built so
                    // far are discarded.
                    if (!row.IsNull(15)) res.EntityId = (string)row[15];
                    if (!row.IsNull(16)) res.UsersId = Convert.ToInt32(row[16]);
                    if (!row.IsNull(17)) res.Total = Convert.ToDecimal(row[17]);

                    valuesList.Add(res);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            return valuesList;
        }

        /// <summary>
        /// Replaces the rows without running a query; the cast throws if the list is not a
        /// List&lt;ReceptorPivotData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ReceptorPivotData>)values;
        }

        public override string ReportGuid => "03AE94AE-3365-4A77-B6EE-0D11215D09F1";


    }
}
