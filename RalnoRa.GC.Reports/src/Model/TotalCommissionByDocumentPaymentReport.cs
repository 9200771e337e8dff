/*
 * Builds a commission report with one row per user and document, where a document line counts once
 * a payment or closing for it falls inside a chosen date range. The constructor builds four
 * parameter groups: a date range, a creating-user id range, an optional late-payment penalty and a
 * view mode. GetQuery reads their current values to assemble the SQL and its where clause, and
 * Refresh runs that query through ReportDataProvider with the groups bound. GetValuesFromDataTable
 * maps each result row into a TotalCommissionByDocumentPaymentData and adds the user's name, and
 * the resulting list is what Values and SetValues expose. The view mode picks where the commission
 * rate comes from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Entities;
using System.Linq;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(TotalCommissionByDocumentPaymentData))]
    [ClassTranslation(42010)]
    public class TotalCommissionByDocumentPaymentReport : ReportBase
    {
        /// <summary>
        /// Built once in the constructor from the data type, and returned as is by Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// The date range applies to whichever payment date a line is matched on: receipt date,
        /// bank movement date or close date. Its default is the current calendar year.
        /// </summary>
        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<Framework.Date> _finalDate;
        /// <summary>
        /// The two user bounds are compared inclusively against db.CreationUserId. Their defaults
        /// of 0 and 999999999 admit any id in that span.
        /// </summary>
        private ReportParameterLookup<int, RalnoRa.Entities.UserBE> _initialUser;
        private ReportParameterLookup<int, RalnoRa.Entities.UserBE> _finalUser;
        /// <summary>
        /// Starts empty, so Values returns an empty list until Refresh or SetValues replaces it.
        /// </summary>
        private List<TotalCommissionByDocumentPaymentData> _values = new List<TotalCommissionByDocumentPaymentData>();

        /// <summary>
        /// 0 takes the rate from item, item group, entity or user; 1 takes the rate stored on the
        /// document line, db.Commission.
        /// </summary>
        private ReportParameterList<int> _viewMode;
        /// <summary>
        /// Its key is spliced into the SQL as a dh column name. The first ValueList key means no
        /// penalty.
        /// </summary>
        private ReportParameterList<string> _penaltyField;
        /// <summary>
        /// Used only when the penalty field is set; it is bound through its ParamHolder rather than
        /// written into the SQL text.
        /// </summary>
        private ReportParameter<int> _penaltyDays;

        public TotalCommissionByDocumentPaymentReport()
        {
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(TotalCommissionByDocumentPaymentData));
            // The ParamHolder strings are the placeholders GetQuery writes into the where clause;
            // the provider binds the values to them when Refresh passes ParameterGroups.
            _initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new System.DateTime(System.DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };
            _finalDate = new ReportParameter<Framework.Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new System.DateTime(System.DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // Group order here sets the order of the parameter groups in ParameterGroups.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>() { _initialDate, _finalDate }
            });

            _initialUser = new ReportParameterLookup<int, RalnoRa.Entities.UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            _finalUser = new ReportParameterLookup<int, RalnoRa.Entities.UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            this.ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>() { _initialUser, _finalUser }
            });

            // The default is the first ValueList key, so the report starts with no penalty and
            // _penaltyDays starts disabled to match.
            _penaltyField = new ReportParameterList<string>()
            {
                Name = "penaltyField",
                Caption = Language.Translate(43280) + ":",
                Description = Language.Translate(43280),
                ParamHolder = "@penaltyField",
                ValueList = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("(sem penalização)", Language.Translate(43282)),
                    new KeyValuePair<string, string>("CreationDate", Language.Translate(43283)),
                    new KeyValuePair<string, string>("DueDate", Language.Translate(43284))
                },
                Value = "(sem penalização)",
                CaptionWidth = 150
            };
            // The handler reads _penaltyDays, which is only assigned further down, so it relies on
            // SelectionChanged being raised after the constructor finishes. Picking the first key
            // disables the days box; either date field enables it.
            _penaltyField.SelectionChanged += (sender, e) => {
                _penaltyDays.IsEnabled = _penaltyField.Value != _penaltyField.ValueList[0].Key;
            };
            // A default of 60 means that, once a penalty field is chosen, a payment counts only if
            // it is dated no more than 60 days after that document date.
            _penaltyDays = new ReportParameter<int>()
            {
                Name = "penaltyDays",
                Caption = Language.Translate(43276),
                Description = Language.Translate(43277),
                ParamHolder = "@penaltyDays",
                Value = 60,
                CaptionWidth = 150,
                ValueMaxWidth = 55,
                IsEnabled = false
            };
            this.ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>() {
                    _penaltyField,
                    _penaltyDays
                }
            });

            // Read twice in GetQuery, once to choose the SQL text and once to choose the extra
            // filter, so the two choices always match.
            _viewMode = new ReportParameterList<int>()
            {
                Name = "ViewMode",
                Caption = Language.Translate(33064),
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>(2)
                {
                    new KeyValuePair<int,string>(0, Language.Translate(33065)),
                    new KeyValuePair<int,string>(1, Language.Translate(33066)),
                }
            };
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33092))
            {
                Parameters = new List<ReportParameter>() {
                    _viewMode,
                }
            });
        }

        public override string Name
        {
            get { return Language.Translate(42010); }
        }

        /// <summary>
        /// Returns the live list, not a copy; Refresh and SetValues replace the reference rather
        /// than change it in place.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }
        public override Type ValuesType
        {
            get { return typeof(TotalCommissionByDocumentPaymentData); }
        }
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Rebuilds the query from the current parameter values on each call, so parameter edits
        /// take effect on the next refresh.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                DataTable dt;
                // With parameters, the ParameterGroups are passed so the @ placeholders in the
                // where clause get values.
                if (this.HasParameters())
                {
                    dt = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
                }
                else
                {
                    dt = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());
                }

                // A null table leaves the previous _values in place, yet ReportRefreshed is still
                // raised below.
                if (dt != null)
                {
                    _values = (List<TotalCommissionByDocumentPaymentData>)GetValuesFromDataTable(dt);
                }
                // Not reached when the query or the row mapping throws: the catch only logs, so
                // listeners get no event and _values keeps its earlier contents.
                ReportRefreshed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Builds a two-level query. The inner level yields one row per document line (db.Guid)
        /// with its payment-based commission, and the outer level sums those lines per creating
        /// user and document. The commission rate source and the filters depend on _viewMode and
        /// the penalty parameters read here.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();

            // Holds a {0} slot that string.Format later fills with the payment date column for
            // each branch of the where clause. When empty, formatting it yields an empty string,
            // so no penalty condition is added.
            string extraPenalty = "";
            // Requiring the value to be one of the ValueList keys means only CreationDate or
            // DueDate can reach the SQL text as a dh column name.
            if (_penaltyField.Value != "(sem penalização)" && _penaltyField.ValueList.Any(kv => kv.Key == _penaltyField.Value))
            {
                if (_penaltyDays.Value > 0)
                {
                    // Example with DueDate and 60 days: after formatting with Rec.CreationDate,
                    // the condition becomes date(date_add(dh.DueDate, interval @penaltyDays day))
                    // >= date(Rec.CreationDate). A document due March 1 then counts a receipt
                    // dated April 15 (deadline April 30) but not one dated May 10.
                    extraPenalty = " and date(date_add(dh." + _penaltyField.Value + ", interval " + _penaltyDays.ParamHolder + " day)) >= date({0})";
                }
                else
                {
                    // With zero or negative days, the payment must fall on or before the chosen
                    // document date itself.
                    extraPenalty = " and date(dh." + _penaltyField.Value + ") >= date({0})";
                }
            }
            if (_viewMode.Value == 0)
            {
                query.Sql = @"
                select
                    db.CreationUserId as CreationUserId,
                    db.DocumentGuid as DocumentGuid,
                    db.DocumentDescription as DocumentDescription,
                    db.EntityKeyId as EntityKeyId,
                    db.EntityDescription as EntityDescription,
                    SUM(CASE
                        WHEN db.Doctype_CashierFlow = 1 THEN db.Quantity
                        WHEN db.Doctype_CashierFlow = 2 THEN - db.Quantity
                    	END) AS Quantity,
                    SUM(CASE
                        WHEN db.Doctype_CashierFlow = 1 THEN db.Total
                        WHEN db.Doctype_CashierFlow = 2 THEN - db.Total
                    	END) AS Total,
                    SUM(CASE
						WHEN IFNULL(db.it_Commission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.TotalNetAmount * (db.it_Commission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.TotalNetAmount * (db.it_Commission / 100), 6)
								END)
						WHEN IFNULL(db.ig_Commission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.TotalNetAmount * (db.ig_Commission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.TotalNetAmount * (db.ig_Commission / 100), 6)
								END)
						WHEN IFNULL(db.Ent_EntityCommission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.TotalNetAmount * (db.Ent_EntityCommission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.TotalNetAmount * (db.Ent_EntityCommission / 100), 6)
								END)
                        WHEN IFNULL(db.users_Commission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.TotalNetAmount * (db.users_Commission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.TotalNetAmount * (db.users_Commission / 100), 6)
								END)
						END) AS CommissionNetAmount,
                    SUM(CASE
						WHEN IFNULL(db.it_Commission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.Total * (db.it_Commission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.Total * (db.it_Commission / 100), 6)
								END)
						WHEN IFNULL(db.ig_Commission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.Total * (db.ig_Commission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.Total * (db.ig_Commission / 100), 6)
								END)
                        WHEN IFNULL(db.Ent_EntityCommission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.Total * (db.Ent_EntityCommission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.Total * (db.Ent_EntityCommission / 100), 6)
								END)
						WHEN IFNULL(db.users_Commission, 0) > 0
                    	THEN ( CASE WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.Total * (db.users_Commission / 100), 6)
									WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.Total * (db.users_Commission / 100), 6)
								END)
						END) AS CommissionAmount,
                    sum(db.CommissionAmountToPay) as CommissionAmountToPay
                from
                (
                    SELECT 
                        db.CreationUserId as CreationUserId,
                        db.CreationDate as CreationDate,
                        dh.Guid as DocumentGuid,
                        concat(DocType.KeyId, ' ', dh.SerieId, '/', dh.Number) as DocumentDescription,
                        dh.EntityKeyId as EntityKeyId,
                        dh.EntityDescription as EntityDescription,
                        db.Quantity AS Quantity,
                        db.TotalAmount AS Total,
                        db.TotalNetAmount AS TotalNetAmount,
                        Doctype.CashierFlow as Doctype_CashierFlow,
                        it.Commission as it_Commission,
                        ig.Commission as ig_Commission,
                        Ent.EntityCommission as Ent_EntityCommission,
                        users.Commission as users_Commission,
                        SUM(CASE
                            WHEN Rec.CreationDate is not null
                    		THEN (	CASE 
									WHEN IFNULL(it.Commission, 0) > 0
									THEN ROUND((Rec.Total * db.TotalAmount / dh.Total) * (it.Commission / 100), 6)
									WHEN IFNULL(ig.Commission, 0) > 0
									THEN ROUND((Rec.Total * db.TotalAmount / dh.Total) * (ig.Commission / 100), 6)
                                    WHEN IFNULL(Ent.EntityCommission, 0) > 0
									THEN ROUND((Rec.Total * db.TotalAmount / dh.Total) * (Ent.EntityCommission / 100), 6)
									WHEN IFNULL(users.Commission, 0) > 0
									THEN ROUND((Rec.Total * db.TotalAmount / dh.Total) * (users.Commission / 100), 6)
									END)
							ELSE (	CASE 
									WHEN IFNULL(it.Commission, 0) > 0
									THEN (	CASE WHEN Doctype.CashierFlow = 1 THEN ROUND(db.TotalAmount * (it.Commission / 100), 6)
												 WHEN Doctype.CashierFlow = 2 THEN -ROUND(db.TotalAmount * (it.Commission / 100), 6)
											END)
									WHEN IFNULL(ig.Commission, 0) > 0
									THEN (	CASE WHEN Doctype.CashierFlow = 1 THEN ROUND(db.TotalAmount * (ig.Commission / 100), 6)
												 WHEN Doctype.CashierFlow = 2 THEN -ROUND(db.TotalAmount * (ig.Commission / 100), 6)
											END)
                                    WHEN IFNULL(Ent.EntityCommission, 0) > 0
                    		        THEN (	CASE WHEN Doctype.CashierFlow = 1 THEN ROUND(db.TotalAmount * (Ent.EntityCommission / 100), 6)
												 WHEN Doctype.CashierFlow = 2 THEN -ROUND(db.TotalAmount * (Ent.EntityCommission / 100), 6)
											END)
									WHEN IFNULL(users.Commission, 0) > 0
									THEN (	CASE WHEN Doctype.CashierFlow = 1 THEN ROUND(db.TotalAmount * (users.Commission / 100), 6)
												 WHEN Doctype.CashierFlow = 2 THEN -ROUND(db.TotalAmount * (users.Commission / 100), 6)
											END)
									END)
							END) AS CommissionAmountToPay
                    from
                        DocumentsBodys AS db
                            INNER JOIN
                        DocumentsHeaders AS dh ON dh.Guid = db.DocumentGuid
                            INNER JOIN
                        XConfigDocumentsTypes AS DocType ON DocType.Id = db.DocumentTypeId
							LEFT JOIN
						(
							select 
								rb.DocumentTypeId as DocumentTypeId,
								rb.SerieId as SerieId,
								rb.Number as Number,
								rh.CreationDate as CreationDate,
							    rb.NetAmount as Total
							from
							    ReceiptsBodys as rb
							inner join
								ReceiptsHeaders as rh on rh.Guid = rb.DocumentGuid
							where rh.Deleted = 0
						) as Rec ON Rec.DocumentTypeId = db.DocumentTypeId AND Rec.SerieId = db.SerieId AND Rec.Number = db.Number
							LEFT JOIN
						(
							select 
							    br.Document as Guid,
								max(brh.MovimentationDate) as MovDate
							from
							    BankReceipt as br
							left join
							bankreceipthistory as brh on brh.Guid = br.Document and brh.NewStatus = 2
							where br.Status = 2
							group by br.Document
						) as Bank ON Bank.Guid = db.DocumentGuid
                            INNER JOIN
                        Items AS it ON it.KeyId = db.ItemKeyId
                            INNER JOIN
                        ItemsGroups AS ig ON ig.Id = db.ItemGroupId
                            INNER JOIN
                        Entities as ent ON ent.KeyId=db.EntityKeyId
                            INNER JOIN
                        Users ON Users.Id = db.CreationUserId
                    " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES + @"
                    group by db.Guid
                ) as db
                GROUP BY db.CreationUserId, db.DocumentGuid
                ORDER BY db.CreationUserId, db.CreationDate;";
            }
            else
            {
                // Same two-level layout and joins as mode 0, but every amount uses the single rate
                // db.Commission stored on the document line. Item, group, entity and user tables
                // are therefore not joined, and OtherClauses must not refer to them. The
                // receipt-based amount to pay uses the same proration: receipt × line total /
                // document total × rate.
                query.Sql = @"
                select
                    db.CreationUserId as CreationUserId,
                    db.DocumentGuid as DocumentGuid,
                    db.DocumentDescription as DocumentDescription,
                    db.EntityKeyId as EntityKeyId,
                    db.EntityDescription as EntityDescription,
                    db.DocumentGuid as DocumentGuid,
                    db.DocumentGuid as DocumentGuid,
                    db.DocumentGuid as DocumentGuid,
                    db.DocumentGuid as DocumentGuid,
                    db.DocumentGuid as DocumentGuid,
                    SUM(CASE
                        WHEN db.Doctype_CashierFlow = 1 THEN db.Quantity
                        WHEN db.Doctype_CashierFlow = 2 THEN - db.Quantity
                    	END) AS Quantity,
                    SUM(CASE
                        WHEN db.Doctype_CashierFlow = 1 THEN db.Total
                        WHEN db.Doctype_CashierFlow = 2 THEN - db.Total
                    	END) AS Total,
                    SUM(CASE
                        WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.TotalNetAmount * (db.Commission / 100), 6)
                        WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.TotalNetAmount * (db.Commission / 100), 6)
                    	END) AS CommissionNetAmount,
                    SUM(CASE
                        WHEN db.Doctype_CashierFlow = 1 THEN ROUND(db.Total * (db.Commission / 100), 6)
                        WHEN db.Doctype_CashierFlow = 2 THEN -ROUND(db.Total * (db.Commission / 100), 6)
                    	END) AS CommissionAmount,
                    sum(db.CommissionAmountToPay) as CommissionAmountToPay
                from
                (
                    SELECT 
                        db.CreationUserId as CreationUserId,
                        db.CreationDate as CreationDate,
                        dh.Guid as DocumentGuid,
                        concat(DocType.KeyId, ' ', dh.SerieId, '/', dh.Number) as DocumentDescription,
                        dh.EntityKeyId as EntityKeyId,
                        dh.EntityDescription as EntityDescription,
                        db.Quantity AS Quantity,
                        db.Total AS Total,
                        db.TotalNetAmount as TotalNetAmount,
                        db.Commission as Commission,
                        Doctype.CashierFlow as Doctype_CashierFlow,
                        SUM(CASE
                            WHEN Rec.CreationDate is not null
                    		THEN ROUND((Rec.Total * db.TotalAmount / dh.Total) * (db.Commission / 100), 6)
							ELSE (  CASE 
                                    WHEN Doctype.CashierFlow = 1 THEN ROUND( db.TotalAmount * (db.Commission / 100), 6)
									WHEN Doctype.CashierFlow = 2 THEN -ROUND( db.TotalAmount * (db.Commission / 100), 6)
									END)
							END) AS CommissionAmountToPay
                    from
                        DocumentsBodys AS db
                            INNER JOIN
                        DocumentsHeaders AS dh ON dh.Guid = db.DocumentGuid
                            INNER JOIN
                        XConfigDocumentsTypes AS DocType ON DocType.Id = db.DocumentTypeId
							LEFT JOIN
						(
							select 
								rb.DocumentTypeId as DocumentTypeId,
								rb.SerieId as SerieId,
								rb.Number as Number,
								rh.CreationDate as CreationDate,
							    rb.NetAmount as Total
							from
							    ReceiptsBodys as rb
							inner join
								ReceiptsHeaders as rh on rh.Guid = rb.DocumentGuid
							where rh.Deleted = 0
						) as Rec ON Rec.DocumentTypeId = db.DocumentTypeId AND Rec.SerieId = db.SerieId AND Rec.Number = db.Number
							LEFT JOIN
						(
							select 
							    br.Document as Guid,
								max(brh.MovimentationDate) as MovDate
							from
							    BankReceipt as br
							left join
							bankreceipthistory as brh on brh.Guid = br.Document and brh.NewStatus = 2
							where br.Status = 2
							group by br.Document
						) as Bank ON Bank.Guid = db.DocumentGuid
                    " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES + @"
                    group by db.Guid
                ) as db
                GROUP BY db.CreationUserId, db.DocumentGuid
                ORDER BY db.CreationUserId, db.CreationDate;";
            }

            // A line qualifies in one of three ways: a receipt dated in range; a bank movement of
            // status 2 in range; or, with neither of these and nothing left due on the header, a
            // close date on or after the start. Each branch gets its own penalty check against
            // that same date. The close date must also be on or before the end date in every case.
            // Filtering happens on the joined rows before the inner grouping, so it decides which
            // receipt rows go into each line's sums.
            query.WhereClause =
                    $@"
                    where
                        DocType.DocumentType = 0
                        AND DocType.CashierFlow <> 0
                        AND db.ItemType IN (0 , 1, 2, 5, 6, 10, 18)
                        AND (db.ParentGuid is null OR db.parentguid='00000000-0000-0000-0000-000000000000')
                        AND (
                                (Rec.CreationDate is not null and DATE(Rec.CreationDate) >= DATE({_initialDate.ParamHolder}) and DATE(Rec.CreationDate) <= DATE({_finalDate.ParamHolder}){string.Format(extraPenalty, "Rec.CreationDate")})
                            OR  (Bank.MovDate is not null and DATE(Bank.MovDate) >= DATE({_initialDate.ParamHolder}) and DATE(Bank.MovDate) <= DATE({_finalDate.ParamHolder}){string.Format(extraPenalty, "Bank.MovDate")})
                            OR  (Rec.CreationDate is null and Bank.MovDate is null and dh.DueValue = 0 and DATE(db.CloseDate) >= DATE({_initialDate.ParamHolder}){string.Format(extraPenalty, "db.CloseDate")})
                            )
                        AND DATE(db.CloseDate)<=DATE({_finalDate.ParamHolder})
                        AND db.CreationUserId >= {_initialUser.ParamHolder}
                        AND db.CreationUserId <= {_finalUser.ParamHolder}";

            // Keeps only lines that have some positive rate in the chosen mode. The text starts
            // with AND, so it is appended after the where conditions.
            if(_viewMode.Value == 0)
            {
                query.OtherClauses = " AND (it.Commission > 0 OR ig.Commission > 0 OR users.Commission > 0 OR Ent.EntityCommission > 0)";
            }
            else
            {
                query.OtherClauses = " AND db.Commission > 0";
            }
            // Names the table the provider returns; GetValuesFromDataTable reads columns by name,
            // not by this table name.
            query.DataTableName = "TotalCommissionByDocumentPayment";
            return query;
        }
        /// <summary>
        /// Maps rows in order into new data objects. Fields whose column is DBNull are left unset
        /// rather than zeroed. Field&lt;T&gt; casts the boxed value, so a column whose database
        /// type maps to another CLR type throws; the catch logs and rethrows, and Refresh then logs
        /// it again.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var data = new List<TotalCommissionByDocumentPaymentData>();
            try
            {
                UserBE user = null;
                // The user variable is reused across rows but is reassigned for every row that has
                // a CreationUserId, so one row's name never carries into the next.
                for (int i = 0; i < dataTable.Rows.Count; ++i)
                {
                    var item = dataTable.Rows[i];
                    var dataItem = new TotalCommissionByDocumentPaymentData();
                    // A missing id leaves both the id and the name unset. An id with no matching
                    // employee gets a translated placeholder name instead.
                    if (!item.IsNull("CreationUserId"))
                    {
                        dataItem.CreationUserId = item.Field<int>("CreationUserId");
                        // SingleOrDefault throws if two employees share an id. The catch below
                        // then passes the error on to the caller.
                        user = GlobalVars.GlobalListEmployee.SingleOrDefault(x => x.Id == dataItem.CreationUserId);
                        if (user != null)
                        {
                            dataItem.CreationUserName = user.Name;
                        }
                        else
                        {
                            dataItem.CreationUserName = Language.Translate(43286);
                        }
                    }
                    // The GUID is parsed from the column's string form, so a value that does not
                    // parse leaves DocumentGuid unset instead of throwing.
                    if (!item.IsNull("DocumentGuid") && Guid.TryParse(item["DocumentGuid"].ToString(), out var guid))
                    {
                        dataItem.DocumentGuid = guid;
                    }
                    if (!item.IsNull("DocumentDescription"))
                    {
                        dataItem.DocumentDescription = item.Field<string>("DocumentDescription");
                    }
                    if (!item.IsNull("EntityKeyId"))
                    {
                        dataItem.EntityKeyId = item.Field<string>("EntityKeyId");
                    }
                    if (!item.IsNull("EntityDescription"))
                    {
                        dataItem.EntityDescription = item.Field<string>("EntityDescription");
                    }
                    // Quantity, Total and the three commission columns are SQL sums and can be
                    // NULL when no row in the group had CashierFlow 1 or 2 or a positive rate.
                    // Those stay unset here.
                    if (!item.IsNull("Quantity"))
                    {
                        dataItem.Quantity = item.Field<decimal>("Quantity");
                    }
                    if (!item.IsNull("Total"))
                    {
                        // The SQL column Total maps to the TotalAmount property.
                        dataItem.TotalAmount = item.Field<decimal>("Total");
                    }
                    if (!item.IsNull("CommissionNetAmount"))
                    {
                        dataItem.CommissionNetAmount = item.Field<decimal>("CommissionNetAmount");
                    }
                    if (!item.IsNull("CommissionAmount"))
                    {
                        dataItem.CommissionAmount = item.Field<decimal>("CommissionAmount");
                    }
                    if (!item.IsNull("CommissionAmountToPay"))
                    {
                        dataItem.CommissionAmountToPay = item.Field<decimal>("CommissionAmountToPay");
                    }
                    // Each source row is added even if all its columns were NULL, so row counts
                    // always match the DataTable.
                    data.Add(dataItem);
                }
            }
            catch (Exception ex)
            {
                // On any error, the error is written out and passed on to the caller.
                Console.WriteLine(ex);
                throw;
            }
            return data;
        }
        /// <summary>
        /// The cast needs an actual List&lt;TotalCommissionByDocumentPaymentData&gt;; any other
        /// IList throws InvalidCastException. The list is kept by reference.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalCommissionByDocumentPaymentData>)values;
        }
        /// <summary>
        /// A fixed identifier for this report; changing it makes it a different report to anything
        /// that looks reports up by this GUID.
        /// </summary>
        public override string ReportGuid => "F7FDA573-C7BF-4FF2-B5E7-7F03A39503F2";
    }
}
