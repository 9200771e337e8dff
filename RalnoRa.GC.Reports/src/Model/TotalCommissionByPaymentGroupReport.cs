/*
 * Builds a commission report that totals, per creating user, the document lines paid within a date
 * range. The constructor creates the date, user-range, penalty and view-mode parameters with their
 * defaults and adds them to ParameterGroups. GetQuery builds the SQL from their current values,
 * and the text changes with the penalty choice and the view mode. Refresh runs that query through
 * ReportDataProvider and turns the returned rows into TotalCommissionByPaymentData objects via
 * GetValuesFromDataTable. It then replaces _values and raises ReportRefreshed. SetValues can also
 * replace _values directly with an already built list.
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
    /// <summary>
    /// Each instance holds one creation user's summed row. The report constructor passes this type
    /// to Extensions.GetColumns to build its columns.
    /// </summary>
    [ClassTranslation(39163)]
    public class TotalCommissionByPaymentData
    {
        /// <summary>
        /// Both sensitive-data templates here and on CreationUserName name "CreationUserId" as
        /// their key column.
        /// </summary>
        [DisplayNameLocalized(35250), SensitiveDataCellTemplate(typeof(UserBE), nameof(UserBE.Id), "CreationUserId")]
        public int CreationUserId { get; set; }
        /// <summary>
        /// Filled from GlobalVars.GlobalListEmployee while mapping rows. It stays null when the
        /// row's user id is null.
        /// </summary>
        [DisplayNameLocalized(35168), SensitiveDataCellTemplate(typeof(UserBE), nameof(UserBE.Name), "CreationUserId")]
        public string CreationUserName { get; set; }
        /// <summary>
        /// Signed by the document's cash flow: flow 1 adds and flow 2 subtracts. For example, 5
        /// units on a flow-1 line and 2 on a flow-2 line give 3. Lines with any other flow add
        /// nothing.
        /// </summary>
        [QuantityCellTemplate(DecimalPlaces = 2), DisplayNameLocalized(35093)]
        public decimal Quantity { get; set; }
        [AmountCellTemplate, DisplayNameLocalized(30262)]
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// The commission rate applied to each line's net amount, signed by cash flow like
        /// Quantity.
        /// </summary>
        [AmountCellTemplate, DisplayNameLocalized(31831)]
        public decimal CommissionNetAmount { get; set; }
        /// <summary>
        /// The same rate applied to the line total instead of the net amount.
        /// </summary>
        [AmountCellTemplate, DisplayNameLocalized(31832)]
        public decimal CommissionAmount { get; set; }
        /// <summary>
        /// Based on what was actually received. With a receipt of 50 against a header total of 200,
        /// a line of 100 and a 10% rate, the value is 50 * 100 / 200 * 0.10 = 2.5.
        /// </summary>
        [AmountCellTemplate, DisplayNameLocalized(39171)]
        public decimal CommissionAmountToPay { get; set; }
    }
    /// <summary>
    /// ValuesType returns the same type, so the attribute and the property must stay in step.
    /// </summary>
    [ReportDataType(typeof(TotalCommissionByPaymentData))]
    [ClassTranslation(39163)]
    public class TotalCommissionByPaymentReport : ReportBase
    {
        /// <summary>
        /// Built once in the constructor from the data class and returned unchanged by Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts empty so Values is never null before the first successful Refresh.
        /// </summary>
        private List<TotalCommissionByPaymentData> _values = new List<TotalCommissionByPaymentData>();
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Lower bound of the creation-user range, compared inclusively with db.CreationUserId in
        /// the WHERE text.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _initialUser;
        /// <summary>
        /// Upper bound of the same inclusive range.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _finalUser;
        /// <summary>
        /// 0 selects the rate chain over item, item group, entity and user; 1 uses the rate stored
        /// on each document line.
        /// </summary>
        private ReportParameterList<int> _viewMode;
        /// <summary>
        /// Holds either the no-penalty sentinel or a DocumentsHeaders column name that GetQuery
        /// splices into the SQL.
        /// </summary>
        private ReportParameterList<string> _penaltyField;
        /// <summary>
        /// Number of days added to the chosen header date before the payment date is compared with
        /// it.
        /// </summary>
        private ReportParameter<int> _penaltyDays;
        public TotalCommissionByPaymentReport()
        {
            // Columns come from the data class's properties, so adding a property there adds a
            // report column.
            _columns = Extensions.GetColumns(typeof(TotalCommissionByPaymentData));
            // The dates default to the whole current calendar year.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = (Date)new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };
            // DATE() is applied on both sides in the query, so payments on the last day, at any
            // time of day, are still included.
            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = (Date)new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };
            // Each group holds the parameters that ExecuteQuery receives when HasParameters is
            // true in Refresh.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            { Parameters = new List<ReportParameter>() { _initialDate, _finalDate } });
            // Starts at 0 so no positive user id is cut off at the low end.
            _initialUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };
            // The wide default range on both ends includes every user until narrowed.
            _finalUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };
            // This group has no caption, unlike the date and view-mode groups.
            ParameterGroups.Add(new ReportParameterGroup()
            { Parameters = new List<ReportParameter>() { _initialUser, _finalUser } });
            // The first ValueList key is the no-penalty sentinel. Both GetQuery and the
            // SelectionChanged handler depend on it staying first and unchanged.
            _penaltyField = new ReportParameterList<string>
            {
                Name = "penaltyField",
                Caption = Language.Translate(43280) + ":",
                Description = Language.Translate(43280),
                ParamHolder = "@penaltyField",
                ValueList = new List<KeyValuePair<string, string>>()
                {
                        new KeyValuePair<string, string>("(sem penalização)", Language.Translate(43282)),
                        new KeyValuePair<string, string>("CreationDate", Language.Translate(43283)),
                        new KeyValuePair<string, string>("DueDate", Language.Translate(43284)) ,
                },
                Value = "(sem penalização)",
                CaptionWidth = 150
            };
            // Penalty days only matter when a penalty date field is chosen, so the input is
            // enabled just then. _penaltyDays is assigned right below, but the handler runs only
            // on a later selection change, so it never sees null.
            _penaltyField.SelectionChanged += (s, e) => { _penaltyDays.IsEnabled = _penaltyField.Value != _penaltyField.ValueList[0].Key; };
            // Defaults to 60 days and starts disabled. GetQuery reads Value whether or not the
            // input is enabled, but only when a penalty field is chosen.
            _penaltyDays = new ReportParameter<int>
            {
                Name = "penaltyDays",
                Caption = Language.Translate(43276),
                Description = Language.Translate(43277),
                ParamHolder = "@penaltyDays",
                Value = 60,
                CaptionWidth = 150,
                ValueMaxWidth = 55,
                IsEnabled = false,
            };
            // The penalty field and its day count are kept together in one group.
            ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>() { _penaltyField, _penaltyDays }
            });
            // Value 0 is the default, so a new report uses the item, group, entity and user rate
            // chain.
            _viewMode = new ReportParameterList<int>()
            {
                Name = "ViewMode",
                Caption = Language.Translate(33064),
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>(2)
                {
                            new KeyValuePair<int, string>(0, Language.Translate(33065)),
                            new KeyValuePair<int, string>(1, Language.Translate(33066)),
                }
            };
            // View mode gets its own captioned group, added last.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33092))
            { Parameters = new List<ReportParameter>() { _viewMode } });
        }
        /// <summary>
        /// The report name uses the same translation key as the data class's ClassTranslation.
        /// </summary>
        public override string Name => Language.Translate(39163);
        /// <summary>
        /// Returns the current list itself, which Refresh and SetValues swap out for a new one.
        /// </summary>
        public override IList Values => _values;
        public override Type ValuesType => typeof(TotalCommissionByPaymentData);
        public override ObservableCollection<Column> Columns => _columns;
        public override void Refresh()
        {
            // Exceptions from the query and from GetValuesFromDataTable, which rethrows, all end
            // up in this catch.
            try
            {
                // Filled by whichever ExecuteQuery overload runs below.
                DataTable table;
                // Parameter values are passed only when groups exist; the query text uses the
                // ParamHolder names either way.
                if (HasParameters())
                    table = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                else
                    table = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

                // A null table leaves the previous values in place, but listeners are still
                // notified.
                if (table != null)
                    _values = (List<TotalCommissionByPaymentData>)GetValuesFromDataTable(table);

                // The event is raised only when no exception occurred. A failed refresh notifies
                // no one.
                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the report keeps its earlier values.
                Log.Write(ex);
            }
        }
        /// <summary>
        /// The penalty clause is built first because the WHERE text formats it once for each of its
        /// three date branches.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();
            // When left empty, string.Format returns an empty string for each branch, so no
            // penalty condition is added.
            var penaltyClause = "";
            // This must match the first ValueList key exactly; the sentinel string is compared
            // literally here and in the SelectionChanged handler.
            if (_penaltyField.Value != "(sem penalização)")
            {
                // A positive day count is needed for the interval form.
                if (_penaltyDays.Value > 0)
                {
                    // The penalty field name is spliced into the SQL as an identifier, so only the
                    // keys offered in the list may reach here. The {0} placeholder is later filled
                    // by string.Format with the payment date column, giving e.g.
                    // "date(date_add(dh.DueDate, interval @penaltyDays day)) >=
                    // date(Rec.CreationDate)": a payment counts only if made no later than 60 days
                    // after the chosen header date.
                    penaltyClause = " and date(date_add(dh." + _penaltyField.Value + ", interval "+_penaltyDays.ParamHolder+" day)) >= date({0})";
                }
                else
                {
                    // With zero or negative days the penalty reduces to the payment date being on
                    // or before the header date itself, with no interval added.
                    penaltyClause = " and date(dh." + _penaltyField.Value + ") >= date({0})";
                }
            }
            // Mode 0 joins Items, ItemsGroups, Entities and Users so that it can pick a rate from
            // the chain.
            if (_viewMode.Value == 0)
            {
                // The inner query groups by db.Guid, so each document line gives one row. Its
                // quantity and totals are therefore counted once, even when several matching
                // receipts join to it. CommissionAmountToPay alone sums over those joined receipt
                // rows. Where there is no receipt, it takes the full line commission signed by
                // cash flow. The rate is the first positive one in the order item, item group,
                // entity, user. For example, item null, group 0, entity 3 and user 5 use 3%. The
                // inner joins drop lines that lack any of those four rows.
                query.Sql = @"
                select
					db.CreationUserId as CreationUserId,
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
                        db.Quantity as Quantity,
                        db.TotalAmount as Total,
                        db.TotalNetAmount as TotalNetAmount,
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
                GROUP BY db.CreationUserId
                ORDER BY db.CreationUserId;";
            }
            else
            {
                // Mode 1 takes the rate from the line's own Commission column and joins no item,
                // group, entity or user tables, so lines are not dropped for lacking those rows.
                // Here Total comes from the line's Total column, while mode 0 uses TotalAmount.
                // The receipt share still uses TotalAmount.
                query.Sql = @"
                select
                    db.CreationUserId as CreationUserId,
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
                        db.Quantity as Quantity,
                        db.Total as Total,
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
                GROUP BY db.CreationUserId
                ORDER BY db.CreationUserId;";
            }
            // A line qualifies when it was paid in the range: by a receipt dated in it, by a bank
            // receipt whose latest status-2 movement falls in it, or, with neither, by a header
            // with no amount due closed on or after the initial date. The closing date must never
            // pass the final date in any of the three cases. The same penalty clause is applied to
            // each branch against its own date column.
            query.WhereClause = @"
                    where
                        DocType.DocumentType = 0
                        AND DocType.CashierFlow <> 0
                        AND db.ItemType IN (0 , 1, 2, 5, 6, 10, 18)
                        AND (db.ParentGuid is null OR db.parentguid='00000000-0000-0000-0000-000000000000')
                        AND (
                                (Rec.CreationDate is not null and DATE(Rec.CreationDate) >= DATE(" + _initialDate.ParamHolder + ") and DATE(Rec.CreationDate) <= DATE(" + _finalDate.ParamHolder + ")" + string.Format(penaltyClause, "Rec.CreationDate") + @")
                            OR  (Bank.MovDate is not null and DATE(Bank.MovDate) >= DATE(" + _initialDate.ParamHolder + ") and DATE(Bank.MovDate) <= DATE(" + _finalDate.ParamHolder + ")" + string.Format(penaltyClause, "Bank.MovDate") + @")
                            OR  (Rec.CreationDate is null and Bank.MovDate is null and dh.DueValue = 0 and DATE(db.CloseDate) >= DATE(" + _initialDate.ParamHolder + ")" + string.Format(penaltyClause, "db.CloseDate") + @")
                            )
                        AND DATE(db.CloseDate)<=DATE(" + _finalDate.ParamHolder + @")
                        AND db.CreationUserId >= " + _initialUser.ParamHolder + @"
                        AND db.CreationUserId <= " + _finalUser.ParamHolder;

            // The OTHER_CLAUSES placeholder sits right after WHERE_CLAUSE in both SQL texts,
            // before the inner group by.
            if (_viewMode.Value == 0)
            {
                // This is appended after the WHERE text, so it must start with AND. It keeps only
                // lines that have some positive rate, matching the CASE chain above.
                query.OtherClauses = " AND (it.Commission > 0 OR ig.Commission > 0 OR users.Commission > 0 OR Ent.EntityCommission > 0)";
            }
            else
            {
                // Lines with no stored rate are dropped, so they add to neither quantities nor
                // totals.
                query.OtherClauses = " AND db.Commission > 0";
            }
            // Name given to the DataTable that the query fills.
            query.DataTableName = "TotalCommissionByPayment";
            // Nothing is executed here; Refresh passes the query to ReportDataProvider.
            return query;
        }
        /// <summary>
        /// Produces one object per row, in the row order the query returns, which is ascending
        /// CreationUserId.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var values = new List<TotalCommissionByPaymentData>();

            try
            {
                // Declared outside the loop but reassigned on every row that has a user id, so no
                // earlier user's name carries over.
                UserBE user = null;

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    TotalCommissionByPaymentData data = new TotalCommissionByPaymentData();

                    // A null user id leaves CreationUserId at 0 and CreationUserName null.
                    if (!row.IsNull("CreationUserId"))
                    {
                        data.CreationUserId = row.Field<int>("CreationUserId");
                        // SingleOrDefault throws if two employees share an Id. That exception is
                        // passed on to the caller.
                        user = GlobalVars.GlobalListEmployee.SingleOrDefault(x => x.Id == data.CreationUserId);
                        // Users missing from the global employee list still get a row, labelled
                        // with a fixed placeholder name.
                        if (user != null)
                            data.CreationUserName = user.Name;
                        else
                            data.CreationUserName = "Not Found";
                    }
                    // Null aggregates leave the property at zero, for instance a user whose lines
                    // all have an unsigned cash flow.
                    if (!row.IsNull("Quantity"))
                        data.Quantity = row.Field<decimal>("Quantity");
                    // Total in the result is read into TotalAmount.
                    if (!row.IsNull("Total"))
                        data.TotalAmount = row.Field<decimal>("Total");
                    // The same null check keeps zero as the default for each amount column.
                    if (!row.IsNull("CommissionNetAmount"))
                        data.CommissionNetAmount = row.Field<decimal>("CommissionNetAmount");
                    if (!row.IsNull("CommissionAmount"))
                        data.CommissionAmount = row.Field<decimal>("CommissionAmount");
                    if (!row.IsNull("CommissionAmountToPay"))
                        data.CommissionAmountToPay = row.Field<decimal>("CommissionAmountToPay");

                    // Every row is added, including ones whose aggregates were all null and stay
                    // at zero.
                    values.Add(data);
                }
            }
            catch (Exception e)
            {
                // A conversion error ends the loop; it is written out and passed on to the caller.
                Console.WriteLine(e);
                // A bare throw keeps the original stack trace for the caller's handler.
                throw;
            }

            // An empty table gives an empty list rather than null.
            return values;
        }
        /// <summary>
        /// The list passed in becomes _values itself, not a copy.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The cast throws if the list passed in is not a List of this report's data type.
            _values = (List<TotalCommissionByPaymentData>)values;
        }
        /// <summary>
        /// A fixed identifier returned by every instance of this report.
        /// </summary>
        public override string ReportGuid => "F7FDA573-C7BF-4FF2-B5E7-7F03A39503F2";
    }

}
