/*
 * Lists advance-payment invoices and receipts with what is left of each after later documents have
 * drawn on it. The constructor builds the date, customer and option parameters. Refresh copies
 * their values into ParamValue and runs the SQL from GetQuery through ReportDataProvider.
 * GetValuesFromDataTable then turns each returned row into an AdvancementDocumentData. Only after
 * _values is replaced is ReportRefreshed raised. GetQuery embeds the parameters' ParamHolder names
 * in its WHERE text, so SetupParams must have run before any query is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// One row per advance-payment document. Its totals already have amounts used by later
    /// documents subtracted.
    /// </summary>
    [ClassTranslation(40869)]
    public class AdvancementDocumentData
    {
        /// <summary>
        /// Read from the header's Guid column and named, together with TypeKeyId, by the link
        /// template on DocShotName.
        /// </summary>
        [Browsable(false)]
        public string Guid { get; set; }

        /// <summary>
        /// Must be non-zero, along with a positive Series and Number, before DocShotName is built.
        /// </summary>
        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("TypeKeyId", DocTypeField.Id, "Guid")]
        [ColumnWidth(120)]
        public string DocShotName { get; set; }

        [Browsable(false)]
        public int Series { get; set; }

        /// <summary>
        /// Taken from the document type's KeyId, which the query aliases as DocTypeKeyId, not from
        /// a header column.
        /// </summary>
        [Browsable(false)]
        public string TypeKeyId { get; set; }

        [Browsable(false)]
        public int Number { get; set; }

        /// <summary>
        /// The query filters on this key as a string range, while the grid sorts it numerically. It
        /// is also the lookup key into the global entity cache that fills EntityData.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.ByKeyAsNumeric)]
        [DisplayNameLocalized(35016)]
        [ColumnWidth(100)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(35017)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityDescription { get; set; }

        /// <summary>
        /// Null when the customer is not in the entity cache, and left out of exports.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInExport)]
        [DisplayNameLocalized(32019)]
        public Entity EntityData { get; set; }

        /// <summary>
        /// Header Total times CurrencyRate, rounded to two decimals, less the rounded
        /// deductedGross. For example, 200 × 1 less 50.004 rounded to 50.00 gives 150.00.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35027)]
        [ColumnWidth(100)]
        public decimal Total { get; set; }

        /// <summary>
        /// Holds the net remainder: TotalNetAmount times CurrencyRate, rounded, less the rounded
        /// deductedNet.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35244)]
        [ColumnWidth(100)]
        public decimal TotalGrossAmount { get; set; }

        /// <summary>
        /// Filled from CreationDate, the same column the date range filters on.
        /// </summary>
        [DisplayNameLocalized(40752)]
        [ColumnWidth(100)]
        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// Keeps DateTime.MinValue when the row's CloseDate is NULL. DueDate behaves the same way.
        /// </summary>
        [DisplayNameLocalized(35012)]
        [ColumnWidth(100)]
        public System.DateTime CloseDate { get; set; }

        [DisplayNameLocalized(35015)]
        [ColumnWidth(100)]
        public System.DateTime DueDate { get; set; }

        [DisplayNameLocalized(35004)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }

        [DisplayNameLocalized(35251)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }

        [DisplayNameLocalized(35010)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [EntityType(typeof(UserBE), "CloseUserId", true)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CloseUserId")]
        public int CloseUserId { get; set; }

        /// <summary>
        /// Read by the amount templates on Total and TotalGrossAmount to show the currency.
        /// </summary>
        [Browsable(false)]
        public int CurrencyId { get; set; }
    }

    /// <summary>
    /// Lists advance invoices and receipts for a date range and customer range, optionally limited
    /// to fully used or still open advances.
    /// </summary>
    [ClassTranslation(40868)]
    [ReportDataType(typeof(AdvancementDocumentData))]
    public class AdvancementDocumentsReport : ReportBase
    {
        /// <summary>
        /// Replaced by each Refresh that gets a table and by SetValues, and exposed through Values.
        /// </summary>
        List<AdvancementDocumentData> _values = new List<AdvancementDocumentData>();

        ObservableCollection<Framework.Column> _columns;

        /// <summary>
        /// The parameter objects are kept as fields so Refresh can set their ParamValue and
        /// GetQuery can read their ParamHolder and Value.
        /// </summary>
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        ReportParameterLookup<string, Entity> _initialCustomer;
        ReportParameterLookup<string, Entity> _finalCustomer;
        /// <summary>
        /// Its Value picks the extra WHERE condition in GetQuery. A value of 1 or 2 adds a
        /// condition; any other value adds none.
        /// </summary>
        ReportParameterList<int> _option;

        /// <summary>
        /// SetupParams runs first, so the parameter fields are never null when GetQuery or Refresh
        /// reads them.
        /// </summary>
        public AdvancementDocumentsReport()
        {
            SetupParams();
            _columns = Extensions.GetColumns(typeof(AdvancementDocumentData));
        }

        /// <summary>
        /// Adds three parameter groups in display order: dates, customers, then the option. Each
        /// ParamHolder must match the token used in GetQuery's WhereClause.
        /// </summary>
        void SetupParams()
        {
            // The range starts two months back by default. The date and customer values are copied
            // into ParamValue again on each Refresh.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-2),
                Dynamic = false
            };
            // Defaults to today. Because the query compares with <= on date(), the whole final day
            // is included.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });

            // An empty lower bound compares as less than or equal to any key, so by default no
            // customer is cut off at the bottom.
            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };
            // The default upper bound of 25 'Z' characters, together with an empty lower bound,
            // covers every customer key under string comparison.
            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter> { _initialCustomer, _finalCustomer }
            });

            // The choices are added as key/caption pairs. Only the keys 0, 1 and 2 matter to
            // GetQuery.
            _option = new ReportParameterList<int>
            {
                Name = "option",
                Caption = Language.Translate(40868)
            };
            _option.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(40870)));
            _option.ValueList.Add(new KeyValuePair<int, string>(1, Language.Translate(40871)));
            _option.ValueList.Add(new KeyValuePair<int, string>(2, Language.Translate(40872)));
            // Defaults to 0, which takes the else branch in GetQuery and lists every advance in
            // range.
            _option.Value = 0;
            _option.ParamHolder = "@p_option";
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(40873))
            {
                Parameters = new List<ReportParameter> { _option }
            });
        }

        public override string Name => Language.Translate(40868);

        public override string ReportGuid => "642CA325-237A-4E7A-A910-9167F8DB6C22";

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Returns the live list, so callers see whatever the latest Refresh or SetValues stored.
        /// </summary>
        public override IList Values => _values;

        public override Type ValuesType => typeof(AdvancementDocumentData);

        /// <summary>
        /// The parameter values must be copied into ParamValue before ExecuteQuery, or the query
        /// would run with the previous values.
        /// </summary>
        public override void Refresh()
        {
            // Dates are passed as yyyy-MM-dd text so that MySQL's date() can parse them.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            // Both ends are plain days. date() on CreationDate drops the time, so documents
            // created at any hour of the final day match.
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;

            // The query and every parameter group, now holding fresh ParamValues, go to the
            // provider together.
            var Data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            // When the query returns no table, the previous values are kept.
            if (Data != null)
                _values = this.GetValuesFromDataTable(Data).OfType<AdvancementDocumentData>().ToList();

            // Listeners are told after _values has been replaced, so they read the new rows.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds the query anew on each call, because the option's current value decides what
        /// replaces the &lt;&lt;WHERE&gt;&gt; token.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The derived table sums, for each origin document, the destination lines' price ×
            // currency rate × referenced quantity over references of relation type 13 or 1. A line
            // priced 50 at rate 1 with quantity 2 adds 100. The LEFT JOIN keeps advances that have
            // no such references, and IFNULL turns their missing sums into 0. Only advancement
            // document types are kept: type 0 with invoice type FR or FT, and type 2 with invoice
            // type CC.
            var q = new ReportQuery
            {
                Sql = @"SELECT 
                            dh.*, doctypes.KeyId as DocTypeKeyId, IFNULL(dr.deductedNet,0) as deductedNet, IFNULL(dr.deductedGross,0) as deductedGross
                        FROM
                            documentsHeaders AS dh
                                INNER JOIN
                            xconfigdocumentstypes AS doctypes ON dh.documentTypeId = doctypes.id
                                LEFT JOIN
                            (SELECT 
                                dr.OriginDocumentGuid, SUM(db.NetPrice * db.CurrencyRate * dr.Quantity) AS deductedNet, SUM(db.RetailPrice * db.CurrencyRate * dr.Quantity) AS deductedGross
                             FROM
                                documentsbodys AS db
                             INNER JOIN DocumentsReferences AS dr ON db.guid = dr.DestinationBodyGuid
                             WHERE
                                (dr.RelationType = 13 or dr.RelationType = 1)
                            GROUP BY dr.OriginDocumentGuid) AS dr ON dh.Guid = dr.OriginDocumentguid" + ReportQuery.WHERE_CLAUSE,
                WhereClause = @"WHERE
                                    date(dh.CreationDate) >= date(" + _initialDate.ParamHolder + @") and date(dh.CreationDate) <= date(" + _finalDate.ParamHolder + @")
                                    AND dh.EntityKeyId >= " + _initialCustomer.ParamHolder + " and dh.EntityKeyId <= " + _finalCustomer.ParamHolder + @"
                                    AND ((doctypes.documenttype = 0 AND (docTypes.InvoiceType = 'FR' OR docTypes.InvoiceType = 'FT')) OR (doctypes.documenttype = 2 AND docTypes.InvoiceType = 'CC'))
                                    AND doctypes.IsAdvancement = 1 <<WHERE>>",
                DataTableName = "AdvancementDocumentsReport"
            };

            // Option 1 keeps only advances whose deducted net, rounded to two decimals, equals the
            // document's net total. Rounding both sides stops sub-cent float residue from hiding a
            // fully used advance.
            if (_option.Value == 1)
                q.WhereClause = q.WhereClause.Replace("<<WHERE>>", "AND ROUND(IFNULL(dr.deductedNet, 0), 2) = ROUND(IFNULL(dh.TotalNetAmount, 0), 2)");
            else if (_option.Value == 2)
                q.WhereClause = q.WhereClause.Replace("<<WHERE>>", "AND (dr.OriginDocumentguid IS NULL OR ROUND(IFNULL(dr.deductedNet, 0), 2) < ROUND(IFNULL(dh.TotalNetAmount, 0), 2))");
            else
                q.WhereClause = q.WhereClause.Replace("<<WHERE>>", "");

            // The returned query still holds the parameter tokens; binding happens in the provider
            // along with the ParameterGroups.
            return q;
        }

        /// <summary>
        /// Builds one object per row. A NULL column leaves that property at its default: null, 0 or
        /// DateTime.MinValue. Refresh passes a table only when it is not null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var resultValues = new List<AdvancementDocumentData>();

            // Any exception from a row ends the whole conversion, and no partial list is returned.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    if (dataTable != null)
                    {
                        DataRow currentRow = dataTable.Rows[i];

                        var currentData = new AdvancementDocumentData();

                        // Field<string> requires the column to hold strings. The numeric columns
                        // further down go through Convert, which accepts any convertible numeric
                        // type.
                        if(!currentRow.IsNull("Guid"))
                            currentData.Guid = currentRow.Field<string>("Guid");

                        if (!currentRow.IsNull("DocTypeKeyId"))
                            currentData.TypeKeyId = currentRow["DocTypeKeyId"].ToString();

                        // Field<int> throws InvalidCastException unless the column's values are
                        // Int32.
                        if (!currentRow.IsNull("DocumentTypeId"))
                            currentData.DocumentTypeId = currentRow.Field<int>("DocumentTypeId");

                        // The header column is SerieId. Zero or a negative value here blocks
                        // DocShotName.
                        if (!currentRow.IsNull("SerieId"))
                            currentData.Series = Convert.ToInt32(currentRow["SerieId"]);

                        if (!currentRow.IsNull("Number"))
                            currentData.Number = Convert.ToInt32(currentRow["Number"]);

                        // A short document name is built only when type, series and number are all
                        // set. Otherwise the link column stays empty.
                        if (currentData.DocumentTypeId != 0 && currentData.Series > 0 && currentData.Number > 0)
                            currentData.DocShotName = new RalnoRa.Entities.DocumentIdentifier(currentData.DocumentTypeId, currentData.Series, currentData.Number).ToString();

                        // Uses ToString, so a numeric key column still gives a string key for the
                        // cache lookup and the range sort.
                        if (!currentRow.IsNull("EntityKeyId"))                        
                            currentData.EntityKeyId = currentRow["EntityKeyId"].ToString();                                                  

                        if (!currentRow.IsNull("EntityDescription"))
                            currentData.EntityDescription = currentRow["EntityDescription"].ToString();

                        if (!currentRow.IsNull("CreationDate"))
                            currentData.CreateDate = System.Convert.ToDateTime(currentRow["CreationDate"]);

                        if (!currentRow.IsNull("Terminal"))
                            currentData.Terminal = System.Convert.ToInt32(currentRow["Terminal"]);

                        if (!currentRow.IsNull("CreationUserId"))
                            currentData.CreationUserId = System.Convert.ToInt32(currentRow["CreationUserId"]);

                        if (!currentRow.IsNull("CloseDate"))
                            currentData.CloseDate = System.Convert.ToDateTime(currentRow["CloseDate"]);

                        if (!currentRow.IsNull("CloseUserId"))
                            currentData.CloseUserId = System.Convert.ToInt32(currentRow["CloseUserId"]);

                        if (!currentRow.IsNull("DueDate"))
                            currentData.DueDate = System.Convert.ToDateTime(currentRow["DueDate"]);

                        if (!currentRow.IsNull("CurrencyId"))
                            currentData.CurrencyId = System.Convert.ToInt32(currentRow["CurrencyId"]);

                        // Entity details come from the in-memory entity cache. A customer missing
                        // from the cache leaves EntityData null without failing the row.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(currentData.EntityKeyId))
                            currentData.EntityData = GlobalVars.GlobalDictionaryEntities[currentData.EntityKeyId];

                        // Header totals are multiplied by the row's currency rate before the
                        // deductions are subtracted. Deductions are already rate-converted in SQL,
                        // so both sides are in the same currency. For example, 100 × 1.2 = 120,
                        // less a deduction of 30, gives 90.
                        if (!currentRow.IsNull("Total"))
                            currentData.Total = Math.Round(StringUtils.StringToDecimal(currentRow["Total"].ToString()) * StringUtils.StringToDecimal(currentRow["CurrencyRate"].ToString()), 2);

                        // Uses the same CurrencyRate column as Total, so both amounts end up in
                        // the same converted currency as the SQL deductions.
                        if (!currentRow.IsNull("TotalNetAmount"))
                            currentData.TotalGrossAmount = Math.Round(StringUtils.StringToDecimal(currentRow["TotalNetAmount"].ToString()) * StringUtils.StringToDecimal(currentRow["CurrencyRate"].ToString()), 2);

                        // A NULL deduction can't reach here because the query wraps it in
                        // IFNULL(...,0). An advance with no deducting documents keeps its full
                        // amount.
                        if (!currentRow.IsNull("deductedNet"))
                            currentData.TotalGrossAmount -= Math.Round(StringUtils.StringToDecimal(currentRow["deductedNet"]), 2);

                        // Rounding each side to two decimals before subtracting keeps the
                        // remainder in whole cents.
                        if (!currentRow.IsNull("deductedGross"))
                            currentData.Total -= Math.Round(StringUtils.StringToDecimal(currentRow["deductedGross"]), 2);

                        // Rows are added in the order the query returns them. No sorting happens
                        // here.
                        resultValues.Add(currentData);
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }

            return resultValues;
        }

        public override void SetValues(IList values)
        {
            // Callers must pass a List<AdvancementDocumentData>. Any other IList type throws an
            // InvalidCastException on the cast.
            _values = (List<AdvancementDocumentData>)values;
        }
    }
}
