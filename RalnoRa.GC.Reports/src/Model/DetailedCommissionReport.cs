/*
 * Builds a detailed commission report over sold document lines, filtered by a date range, an
 * optional creating user and a view mode. The constructor creates these parameters with their SQL
 * placeholders and registers them in ParameterGroups. GetQuery composes the SQL, signing
 * quantities and amounts by the document type's cashier flow, and builds the filter from the
 * current parameter values. Refresh runs that query through ReportDataProvider, maps the rows with
 * GetValuesFromDataTable into _values, and raises ReportRefreshed. The mapping reads the same view
 * mode to decide where each line's commission percent comes from. Errors in Refresh are logged and
 * swallowed, so the previous values remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(DetailedCommissionData))]
    [ClassTranslation(31834)]
    public class DetailedCommissionReport : ReportBase
    {

        /// <summary>
        /// Starts empty and is replaced as a whole, never appended to, by Refresh or SetValues.
        /// </summary>
        private List<DetailedCommissionData> _values = new List<DetailedCommissionData>();
        private ObservableCollection<Column> _columns;
        private ReportParameter<Framework.Date> _initialDate = null;
        private ReportParameter<Framework.Date> _finalDate = null;
        private ReportParameterLookup<int, UserBE> _user;
        private ReportParameterList<int> _viewMode = null;

        public DetailedCommissionReport()
        {
            _columns = Extensions.GetColumns(typeof(DetailedCommissionData));
            // The defaults cover the whole previous month. Run in any month M, AddMonths(-1) lands
            // in M-1, so the range is day 1 to DaysInMonth, for example 1 to 28 or 29 for
            // February. In January, the range falls in December of the year before.
            DateTime date = DateTime.Now.AddMonths(-1);

            // The ParamHolder strings of both dates are spliced into the WHERE text by GetQuery,
            // so they must match the names the provider binds.
            _initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InicialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new Framework.Date(date.Year, date.Month, 1),
                ParamHolder = "@p_initialDate",
                Dynamic = false
            };
            _finalDate = new ReportParameter<Framework.Date>()
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new Framework.Date(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month)),
                ParamHolder = "@p_finalDate",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });

            // A value of 0 means no user filter; GetQuery adds the user condition only for
            // non-zero ids.
            _user = new ReportParameterLookup<int, UserBE>()
            {
                Name = "User",
                Caption = Language.Translate(33063),
                Value = 0,
                ParamHolder = "@p_user",
                Dynamic = false                
            };

            // The view mode has no ParamHolder and never reaches SQL as a parameter. Value 0
            // selects commissions configured on item, group, entity or user. Value 1 selects the
            // commission stored on the sale line. Both GetQuery and GetValuesFromDataTable branch
            // on it.
            _viewMode = new ReportParameterList<int>()
            {
                Name = "ViewMode",
                Caption = Language.Translate(33064),
                Value = 0,
                Dynamic = false
            };
            _viewMode.ValueList = new List<KeyValuePair<int, string>>()
            {
                new KeyValuePair<int, string>(0, Language.Translate(33065)),
                new KeyValuePair<int, string>(1, Language.Translate(33066))
            };


            // This group reuses translation 33063 as its caption, the same id as the user
            // parameter's caption.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33063))
            {
                Parameters = new List<ReportParameter> { _user,_viewMode }
            });

        }

        public override string Name
        {
            get
            {
                return Language.Translate(38922);
            }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(DetailedCommissionData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// If ExecuteQuery returns null, _values keeps its earlier rows, but ReportRefreshed is
        /// still raised. If anything throws, the exception is only logged, so the event is not
        /// raised and _values is unchanged.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                DataTable dataTable;

                if (HasParameters())
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }

                if (dataTable != null)
                {
                    // The cast holds because GetValuesFromDataTable always builds a
                    // List<DetailedCommissionData>.
                    _values = (List<DetailedCommissionData>)GetValuesFromDataTable(dataTable);
                }

                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }            
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery reportQuery = new ReportQuery();

            // CashierFlow 1 keeps quantity and amounts positive, 2 negates them, and any other
            // value gives 0. Total also takes off the header DiscountValue percent. For example,
            // Total 200 with DiscountValue 10 gives 200 - 0.1*200 = 180, or -180 for flow 2.
            // TotalNetAmount gets no header discount. The INNER JOINs drop any line without a
            // matching item, group, entity, document type or user. WHERE_CLAUSE sits between the
            // joins and ORDER BY, and the WhereClause text below fills it.
            reportQuery.Sql = @"
                            Select
                                db.DocumentGuid, 
	                            db.documenttypeid, 
                                db.SerieId,
                                db.Number,
                                Date(db.CloseDate) as CloseDate,
                                db.EntityKeyId,
                                db.CreationUserId,
                                db.ItemKeyId,
                                it.Description,
                                db.RetailPrice,
                                it.Commission as ItemCommission,
                                ig.Commission as ItemGroupCommision,
                                users.Commission as UserCommision,
                                ent.EntityCommission,
                                db.Commission as SaleCommission,
	                            CASE 
		                            WHEN Doctype.CashierFlow = 1 THEN db.Quantity
                                    WHEN Doctype.CashierFlow = 2 THEN -db.Quantity
		                            ELSE 0 
	                            END as Quantity,
                                CASE 
		                            WHEN Doctype.CashierFlow = 1 THEN db.TotalNetAmount
                                    WHEN Doctype.CashierFlow = 2 THEN -db.TotalNetAmount
		                            ELSE 0 
	                            END as TotalNetAmount,
                                CASE 
		                            WHEN Doctype.CashierFlow = 1 THEN db.Total - (dh.DiscountValue / 100 * db.Total)
                                    WHEN Doctype.CashierFlow = 2 THEN -db.Total + (dh.DiscountValue / 100 * db.Total)
		                            ELSE 0 
	                            END as Total
                            FROM
	                            DocumentsBodys as db
                                    INNER JOIN
                                DocumentsHeaders AS dh ON db.DocumentGuid = dh.Guid
		                            INNER JOIN
	                            Items as it ON db.ItemKeyId=it.KeyId
		                            INNER JOIN 
	                            ItemsGroups as ig ON db.ItemGroupId = ig.Id
		                            INNER JOIN
                                Entities as ent on db.EntityKeyId = ent.KeyId
                                    INNER JOIN
	                            XConfigDocumentsTypes as DocType ON db.DocumentTypeId = DocType.Id
		                            INNER JOIN
	                            Users ON Db.CreationUserId = Users.Id " + ReportQuery.WHERE_CLAUSE +
                           @" ORDER BY db.CreationUserId, db.documenttypeid, db.SerieId, db.Number;";
            // Both date bounds are inclusive, because both sides are cut to DATE. Because
            // CashierFlow<>0 is required, the ELSE 0 branches above are not hit for kept rows. The
            // text ends in " AND ", so one more condition must always follow; every branch below
            // adds one.
            reportQuery.WhereClause = @"
                            WHERE
	                            DocType.DocumentType = 0 AND
                                DocType.CashierFlow<>0 AND
                                (db.ParentGuid is null OR db.parentguid='00000000-0000-0000-0000-000000000000') AND
                                it.ItemType IN (0,1,2,5,6,10,18) AND
                                DATE(db.CloseDate)>=DATE(" + _initialDate.ParamHolder + ") AND DATE(db.CloseDate)<=DATE(" + _finalDate.ParamHolder + ") AND ";

            // The user condition ends in " AND " itself, so the view-mode condition can still
            // follow it.
            if (_user.Value != 0)
            {
                reportQuery.WhereClause += "db.CreationUserId = " + _user.ParamHolder + " AND ";
            }

            // View 0 keeps a line only if at least one configured commission is above zero. View 1
            // keeps a line only if the sale line's own commission is above zero.
            if (_viewMode.Value == 0)
            {
                reportQuery.WhereClause += "(it.Commission > 0 OR ig.Commission>0 OR users.Commission>0 OR ent.EntityCommission>0)";           
            }
            else
            {
                reportQuery.WhereClause += "db.Commission >0";
            }

            reportQuery.DataTableName = "DetailedCommissions";

            return reportQuery;
        }

        /// <summary>
        /// Maps each row to DetailedCommissionData. An exception stops the loop, is written to
        /// the console and is rethrown to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Because the catch rethrows, a failure discards the rows already mapped, and the
            // caller gets no partial list.
            List<DetailedCommissionData> toRet = new List<DetailedCommissionData>();

            try
            {
                UserBE user = null;
                // doc is rebuilt for every row, so no type, series or number leaks from one row
                // into the next.
                DocumentIdentifier doc = null;

                for (int lb = 0; lb < dataTable.Rows.Count; lb += 1)
                {
                    DataRow currentRow = dataTable.Rows[lb];
                    DetailedCommissionData data = new DetailedCommissionData();

                    if (!currentRow.IsNull("DocumentGuid"))
                    {
                        // The Guid constructor throws on text that is not a guid, which ends the
                        // whole mapping.
                        data.DocumentGuid = new Guid(currentRow["DocumentGuid"].ToString());
                    }

                    doc = new DocumentIdentifier();
                    if (!currentRow.IsNull("documenttypeid"))
                    {
                        // Field<int> needs the column to be typed int; any other numeric column
                        // type throws InvalidCastException.
                        doc.Type = currentRow.Field<int>("documenttypeid");                       
                    }
                    if (!currentRow.IsNull("SerieId"))
                    {
                        doc.Series = currentRow.Field<int>("SerieId");
                    }
                    if (!currentRow.IsNull("Number"))
                    {
                        doc.Number = currentRow.Field<int>("Number");                                                
                    }
                    data.DocumentIdentifier = doc.ToString();

                    if (!currentRow.IsNull("CloseDate"))
                    {
                        // The query's CloseDate, already cut to a date, is stored in CreateDate.
                        data.CreateDate = Convert.ToDateTime(currentRow["CloseDate"]);
                    }
                    if (!currentRow.IsNull("EntityKeyId"))
                    {
                        string entityKeyId = currentRow["EntityKeyId"].ToString();
                        // An entity key missing from the global dictionary leaves Entity unset
                        // instead of failing.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyId))
                        {
                            data.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyId];
                        }
                    }
                    if (!currentRow.IsNull("CreationUserId"))
                    {
                        data.CreationUserId = currentRow.Field<int>("CreationUserId");
                        // SingleOrDefault throws if two employees share an Id; the catch below
                        // then writes it to the console and rethrows it.
                        user = GlobalVars.GlobalListEmployee.SingleOrDefault(x => x.Id == data.CreationUserId);
                        if (user != null)
                        {
                            data.CreationUserName = user.Name;
                        }
                        else
                        {
                            // The text "Not Found" marks an id with no matching employee. A null
                            // CreationUserId leaves the name unset instead.
                            data.CreationUserName = "Not Found";
                        }
                    }

                    if (!currentRow.IsNull("ItemKeyId"))
                    {
                        data.ItemKeyId = currentRow.Field<string>("ItemKeyId");
                    }
                    if (!currentRow.IsNull("Description"))
                    {
                        data.ItemDescription = currentRow.Field<string>("Description");
                    }
                    // Quantity and Total arrive already signed by the SQL, so returns show up as
                    // negative values here.
                    if (!currentRow.IsNull("Quantity"))
                    {
                        data.Quantity = currentRow.Field<decimal>("Quantity");
                    }
                    if (!currentRow.IsNull("RetailPrice"))
                    {
                        data.RetailPrice = currentRow.Field<decimal>("RetailPrice");
                    }
                    if (!currentRow.IsNull("Total"))
                    {
                        data.TotalAmount = currentRow.Field<decimal>("Total");
                    }

                    // The first non-zero percent wins, in this order: item, group, entity, then
                    // user. This differs from the SELECT order, which lists user before entity.
                    // For example, item 0, group 5 and entity 3 give 5. A null or zero value at
                    // one level falls through to the next, and if all are zero the commission
                    // stays 0.
                    if (_viewMode.Value == 0)
                    {
                        decimal commission = 0;

                        if (!currentRow.IsNull("ItemCommission"))
                        {
                            commission = currentRow.Field<decimal>("ItemCommission");
                        }
                        if (!currentRow.IsNull("ItemGroupCommision"))
                        {
                            if (commission == 0)
                            {
                                commission = currentRow.Field<decimal>("ItemGroupCommision");
                            }
                        }
                        if (!currentRow.IsNull("EntityCommission"))
                        {
                            if (commission == 0)
                            {
                                commission = currentRow.Field<decimal>("EntityCommission");
                            }
                        }
                        if (!currentRow.IsNull("UserCommision"))
                        {
                            if (commission == 0)
                            {
                                commission = currentRow.Field<decimal>("UserCommision");
                            }
                        }

                        data.Commission = commission;
                    }                    
                    else
                    {
                        // In view 1, a null SaleCommission leaves Commission at 0, so both amounts
                        // below come out 0.
                        if (!currentRow.IsNull("SaleCommission"))
                        {
                            data.Commission = currentRow.Field<decimal>("SaleCommission");
                        }
                    }


                    // The commission percent is applied to the discounted total. For example,
                    // TotalAmount 180 at 5% gives 180*0.05 = 9. The result is rounded to 6
                    // decimals, with midpoint values rounded away from zero. A negative total
                    // gives a negative commission.
                    data.CommissionAmount = Math.Round(data.TotalAmount * (data.Commission / 100), 6, MidpointRounding.AwayFromZero);

                    // The net commission uses the signed TotalNetAmount, which has no header
                    // discount, so it can differ from CommissionAmount. For example, net 150 at 5%
                    // gives 7.5. A null value counts as 0.
                    decimal totalNetAmount = currentRow.IsNull("TotalNetAmount") ? 0 : currentRow.Field<decimal>("TotalNetAmount");
                    data.CommissionNetAmount = Math.Round(totalNetAmount * (data.Commission/100), 6, MidpointRounding.AwayFromZero);

                    toRet.Add(data);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            return toRet;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the list passed in is not a
        /// List&lt;DetailedCommissionData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<DetailedCommissionData>)values;
        }

        public override string ReportGuid => "ED9BF36A-8C8C-4721-ACC7-030891FB0FE8";
    }
}
