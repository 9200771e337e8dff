/*
 * Lists sale or purchase document lines whose quantity has not yet been fully converted into other
 * documents, one row per line, within a chosen creation-date range. The constructor builds the
 * column set from the attributes on DetailsPendingConversionReportData and creates the date,
 * document-type, series and closed parameters in SetupParams. Refresh formats the dates and asks
 * GetQuery for the SQL. GetQuery builds the WHERE clause from those parameters and then fills the
 * supplier markers for the document type. The query runs with ParameterGroups, and
 * GetValuesFromDataTable turns each returned row into a report row, which replaces _values before
 * ReportRefreshed is raised. The two small subclasses fix the document type and the invoice
 * natures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// One row per pending document line. The attributes on each property decide the grid column,
    /// its caption and its cell template, and GetValuesFromDataTable is where every value is filled
    /// from the query.
    /// </summary>
    [ClassTranslation(38341)]
    public class DetailsPendingConversionReportData : ItemAttributesHolder
    {
        /// <summary>
        /// Holds the text of a DocumentIdentifier built from DocumentTypeId, SerieId and DocNumber.
        /// The link template names these properties as strings, so renaming any of them means
        /// changing these strings too.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [ColumnWidth(120)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Ref | DocTypeField.Type, "SerieId", "DocNumber")]
        public string DocTypeHolder { get; set; }

        /// <summary>
        /// The "db.ItemKeyId" text names the body table by the alias db that GetQuery uses, so it
        /// has to follow any change to that alias.
        /// </summary>
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [EntityType(typeof(ItemBE), "db.ItemKeyId", true)]
        [DisplayNameLocalized(32098)]
        public string ItemKeyId { get; set; }
        [DisplayNameLocalized(31314)]
        public string ItemDescription { get; set; }
        [DisplayNameLocalized(32190)]
        [QuantityCellTemplate]
        public decimal Quantity { get; set; }
        /// <summary>
        /// Sum of dr.Quantity over references with RelationType 2 for this line; it is 0 when the
        /// line has none.
        /// </summary>
        [DisplayNameLocalized(40319)]
        [QuantityCellTemplate]
        public decimal Converted { get; set; }
        /// <summary>
        /// Always Quantity minus Converted. The query only returns lines where this is positive.
        /// </summary>
        [DisplayNameLocalized(32859)]
        [QuantityCellTemplate]
        public decimal Pending => Quantity - Converted;
        /// <summary>
        /// Stays 0 when dh.SerieId is null.
        /// </summary>
        [DisplayNameLocalized(35003)]
        [ColumnWidth(80)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE))]
        public int SerieId { get; set; }
        /// <summary>
        /// Filled from the Number column of the query, not from a column called DocNumber.
        /// </summary>
        [DisplayNameLocalized(35002)]
        [ColumnWidth(80)]
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int DocNumber { get; set; }


        /// <summary>
        /// Filled from the DocumentKeyId column of the query.
        /// </summary>
        [DisplayNameLocalized(35000)]
        [ColumnWidth(80)]

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]

        public string TypeKeyId { get; set; }

        [DisplayNameLocalized(35009)]
        [ColumnWidth(120)]

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]

        public DateTime CreationDate { get; set; }


        /// <summary>
        /// The "dh.EntityKeyId" text names the header table by the alias dh used in GetQuery.
        /// </summary>
        [DisplayNameLocalized(31913)]
        [EntityType(typeof(Entity), "dh.EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnWidth(120)]
        [ColumnCustomSort]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "Entity")]
        public string EntityKeyId { get; set; }
        [DisplayNameLocalized(31914)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "Entity")]
        public string EntityDescription { get; set; }

        /// <summary>
        /// Gets a value only for Purchase reports, from the supplier join added by
        /// SetQueryToItemSupplierInfo.
        /// </summary>
        [DisplayNameLocalized(38357)]
        public string SupplierItemId { get; set; }
        /// <summary>
        /// The SQL returns DATE(dh.DueDate), so the value carries no time of day.
        /// </summary>
        [DisplayNameLocalized(41773)]
        public Date DueDate { get; set; }

        /// <summary>
        /// Used both to look up TypeEntity in the configured document types and to build
        /// DocTypeHolder.
        /// </summary>
        [DisplayNameLocalized(35222)]
        [AmountWithCurrencyFieldCellTemplateAttribute("CurrencyId")]
        [ColumnWidth(120)]
        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.ParamBrowsable)]
        public int DocumentTypeId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.ParamBrowsable)]
        public Entity Entity { get; set; }
        /// <summary>
        /// Reads 0 whenever Entity is null, for example when the entity key is not in the global
        /// entity cache.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ParamBrowsable)]
        public int EntityType =>
            Entity?.EntityType ?? 0;
        [BrowsableFlags(BrowsableFlagTypes.ParamBrowsable)]
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
        [DisplayNameLocalized(30156)]
        public bool Closed { get; set; }
        [DisplayNameLocalized(32071)]

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]

        public string ExtraDocReference { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.ParamBrowsable)]
        [DisplayNameLocalized(30129)]
        public ItemBE Item { get; set; }

        /// <summary>
        /// Comes from the body row (db.TaxPointDate), unlike CreationDate, which comes from the
        /// header.
        /// </summary>
        [DisplayNameLocalized(45496)]
        [ColumnWidth(120)]
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DateCellTemplate(true, false)]
        public DateTime TaxPointDate { get; set; }
    }

    /// <summary>
    /// Shared base for the sale and purchase versions. A subclass supplies ReportGuid and calls the
    /// constructor with its document type and invoice types. The invoice types decide both which
    /// document types can be chosen and the dh.InvoiceType filter.
    /// </summary>
    [ReportDataType(typeof(DetailsPendingConversionReportData))]
    [ClassTranslation(40318)]
    public abstract class DetailsPendingConversionsReport : ReportBase
    {
        /// <summary>
        /// Decides whether the SupplierItemId column is dropped and whether GetQuery adds the item
        /// supplier join.
        /// </summary>
        private readonly EDocumentType _documentType;
        /// <summary>
        /// Read by SetupParams to filter the document-type list and by GetQuery for the
        /// dh.InvoiceType IN list. It must be set before SetupParams runs.
        /// </summary>
        private HashSet<string> _invoiceTypes;
        /// <summary>
        /// Replaced as a whole by Refresh and SetValues, never added to. It starts empty, so Values
        /// returns no rows before the first refresh.
        /// </summary>
        List<DetailsPendingConversionReportData> _values = new List<DetailsPendingConversionReportData>();

        /// <summary>
        /// The document-type choice. Its value is written straight into the SQL text rather than
        /// bound through a placeholder.
        /// </summary>
        private ReportParameterList<int> _docs;
        private ReportParameterList<int> _series;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<bool> _showClosedTransactions;

        public abstract override string ReportGuid { get; }

        /// <summary>
        /// Built once per report instance, so removing a column affects only this instance.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Order matters here: _invoiceTypes is assigned before SetupParams is called because
        /// SetupParams reads it to fill the document-type list.
        /// </summary>
        public DetailsPendingConversionsReport(EDocumentType documentType, HashSet<string> invoiceTypes)
        {
            _documentType = documentType;
            // The columns come from the attributes on the row type, so adding a property with
            // display attributes adds a column.
            _columns = typeof(DetailsPendingConversionReportData).GetColumns();

            // Only a document type of 0 drops the SupplierItemId column; any other value keeps it,
            // though the SQL fills it for Purchase alone.
            if (_documentType == 0)
            {
                // If no SupplierItemId column exists, FirstOrDefault gives null and Remove removes
                // nothing.
                _columns.Remove(_columns.FirstOrDefault(c => c.FieldName == "SupplierItemId"));
            }
            this._invoiceTypes = invoiceTypes;
            SetupParams();
            AllowMultipleSelection = true;
        }

        public override ObservableCollection<Column> Columns => _columns;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// The setter changes only the field. The parameter group built in SetupParams keeps the
        /// object it was given at construction.
        /// </summary>
        [Browsable(false)]
        public ReportParameter<Date> InitialDate
        {
            get => _initialDate;
            set => _initialDate = value;
        }

        /// <summary>
        /// Adds three groups in a fixed order: dates at index 0, document type and series at index
        /// 1, and the closed option at index 2.
        /// </summary>
        private void SetupParams()
        {
            // The default range starts two months before today. For example, on the 15th it starts
            // on the 15th two months earlier.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = RalnoRa.Utils.Localization.Language.Translate(32989),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-2),
                Dynamic = false
            };

            // The end date defaults to today. Both ends are inclusive in the WHERE clause.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = RalnoRa.Utils.Localization.Language.Translate(32990),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate
                }
            });

            // This group must come second: ParameterGroups[1] is given the document-type and
            // series parameters further down.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));
            List<ReportParameter> paramList = new List<ReportParameter>(1);

            _docs = new ReportParameterList<int>();
            _docs.Caption = Language.Translate(33071);
            // Key 0 means "all document types" and is checked in GetQuery. Only document types
            // whose InvoiceType is in _invoiceTypes are offered after it.
            _docs.ValueList.Add(new System.Collections.Generic.KeyValuePair<int, string>(0, Language.Translate(33072)));
            // Each configured document type is offered only when its InvoiceType is one of this
            // report's natures.
            foreach (var ba in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                if (_invoiceTypes.Contains(ba.InvoiceType)) _docs.ValueList.Add(new KeyValuePair<int, string>(ba.Id, ba.Description));
            }
            _docs.Value = 0;

            // Unlike the document types, every configured series is offered, whatever its document
            // type.
            _series = new ReportParameterList<int>();
            _series.Caption = Language.Translate(37875);
            // Key 0 means "all series"; GetQuery adds no series filter for it.
            _series.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
            // The series value is bound through @p_series, while the document type has no
            // ParamHolder because GetQuery writes its value into the text.
            _series.ParamHolder = "@p_series";
            foreach (var item in GlobalVars.GlobalListXConfigDocumentsSeries)
            {
                _series.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
            }

            paramList.Add(_docs);
            paramList.Add(_series);

            ParameterGroups[1].Parameters = paramList;

            // The @_closed placeholder is not used in the SQL text. GetQuery reads this value and
            // either adds "dh.Closed = 0" or leaves it out.
            _showClosedTransactions = new ReportParameter<bool>()
            {
                Caption = Language.Translate(38349),
                CaptionWidth = 220,
                Value = false,
                ParamHolder = "@_closed"
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(38349))
            {
                Parameters = new List<ReportParameter>()
                {
                    _showClosedTransactions,
                }
            });
        }

        public override string Name => Language.Translate(40318);

        public override Type ValuesType => typeof(DetailsPendingConversionReportData);

        public override IList Values => _values;
        /// <summary>
        /// Any exception, from building the query through mapping the rows, is logged and
        /// swallowed, and in that case ReportRefreshed is not raised.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Dates are passed as yyyy-MM-dd text, and the WHERE clause wraps them in DATE().
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

                // When the provider returns null, _values keeps its previous rows and the event is
                // still raised.
                DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

                if (dataTable != null)
                {
                    // The cast holds because GetValuesFromDataTable always returns a List of
                    // DetailsPendingConversionReportData.
                    _values = (List<DetailsPendingConversionReportData>)GetValuesFromDataTable(dataTable);
                }

                // Raised after _values is updated, so handlers read the new rows through Values.
                if (ReportRefreshed != null)
                {
                    ReportRefreshed.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Joins headers to bodies, adds the stock-controlled attribute code of each line, and
        /// left-joins references of RelationType 2 to sum what has been converted. Grouping by
        /// header and body gives one row per line, and HAVING keeps only lines with something left.
        /// For example, with a quantity of 10 and references of 4 and 3, Converted is 7 and Pending
        /// is 3, so the line is kept; if the references reach 10, it is dropped. The attribute
        /// subquery gives one string per detail such as "{1,5};{3,2}", ordered by attribute id.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The <<ITEMSUPPLIERFIELD>> and <<JOINITEMSUPPLIER>> markers must both be replaced
            // before the SQL runs; SetQueryToItemSupplierInfo does this as the last step of
            // GetQuery, so any new marker has to be handled there too.
            string sql = @"
                SELECT 
                    dh.DocumentKeyId,
                    dh.SerieId,
                    dh.Number,
                    dh.EntityKeyId,
                    dh.EntityDescription,
                    <<ITEMSUPPLIERFIELD>>
                    dh.CreationDate,
                    db.TaxPointDate,
                    dh.DocumentTypeId,
                    dh.CurrencyId,
                    dh.Guid,
                    dh.Closed,
                    dh.ExtraDocReference,
                    Date(dh.DueDate) AS DueDate,
                    db.ItemKeyId,
                    db.ItemDescription,
                    Attribs.attributecode, 
                    db.Quantity,
                    SUM(IFNULL(dr.Quantity, 0)) AS Converted
                FROM
                    documentsheaders AS dh
                        INNER JOIN
                    documentsbodys AS db ON dh.Guid = db.documentGuid
                    <<JOINITEMSUPPLIER>>
                        LEFT JOIN    
                    (SELECT 
                                diam.documentGuid, diam.DetailGuid, diam.ItemKeyId, group_concat('{', diam.Attributeid, ',', diam.attributevalueid,'}' order by diam.Attributeid separator ';') as attributecode
                            FROM
                                detailitemattributesmapping as diam 
                                    INNER JOIN 
                                itemattributemapping AS iam ON diam.ItemKeyId = iam.ItemKeyId AND diam.AttributeId=iam.AttributeId AND diam.AttributeValueId=iam.AttributeValueId
                            WHERE 
                                iam.StockControl = 1
                            GROUP BY
                                diam.documentGuid,
                                diam.DetailGuid
                            ) AS Attribs ON db.documentGuid = attribs.DocumentGuid AND db.Guid = attribs.detailGuid
                        LEFT JOIN
                    documentsreferences AS dr ON dr.OriginDocumentGuid = dh.Guid
                        AND dr.OriginBodyGuid = db.Guid
                        AND dr.RelationType = 2
                " + ReportQuery.WHERE_CLAUSE + @"
                GROUP BY dh.Guid , db.Guid
                HAVING SUM(IFNULL(dr.Quantity, 0))<db.quantity
                ORDER BY dh.CreationDate , dh.Id;";

            // DATE() on both sides ignores the time of day, so a document created late on the
            // final date is still included. The invoice natures become a quoted list: {"A","B"}
            // gives IN ('A','B'), and an empty set gives IN ('').
            var reportQuery = new ReportQuery
            {
                Sql = sql,

                WhereClause = @" WHERE DATE(dh.CreationDate) >= DATE(" + _initialDate.ParamHolder + @")
                                           AND DATE(dh.CreationDate) <= DATE(" + _finalDate.ParamHolder + @")
                                           AND dh.FullyConverted = 0 
                                           AND db.ItemType != 12
                                           AND dh.InvoiceType IN ('" + string.Join("','", _invoiceTypes) + "')"
            };

            // Value 0 is the "all" entry added first in SetupParams, so no document type filter is
            // added.
            if (_docs.Value != 0)
            {
                // The value is an int, so it is written into the text as digits.
                reportQuery.WhereClause += " AND dh.DocumentTypeId = " + _docs.Value.ToString();
            }

            // Closed documents are kept only when the user asks to show them.
            if (!_showClosedTransactions.Value)
            {
                reportQuery.WhereClause += " AND dh.Closed = 0 ";
            }

            // The series filter uses the @p_series placeholder, so the chosen value is bound
            // through the parameter groups rather than written into the SQL.
            if (_series.Value != 0)
            {
                reportQuery.WhereClause += " AND dh.SerieId = " + _series.ParamHolder;
            }

            // The name given to the DataTable that the provider returns.
            reportQuery.DataTableName = "DetailsPendingReport";
            // Must stay the last change to the SQL, because the markers are replaced only here.
            SetQueryToItemSupplierInfo(reportQuery);
            return reportQuery;
        }

        /// <summary>
        /// Replaces both supplier markers in reportQuery.Sql in place. Purchase gets a field and a
        /// join; every other document type gets empty text.
        /// </summary>
        private void SetQueryToItemSupplierInfo(ReportQuery reportQuery)
        {
            if (_documentType == EDocumentType.Purchase)
            {
                // The trailing comma is needed because this text is inserted in the middle of the
                // select list.
                reportQuery.Sql = reportQuery.Sql.Replace("<<ITEMSUPPLIERFIELD>>", "itSupplier.SupplierItemId,");

                // Picks one supplier code per item: the item's default supplier when one is set
                // and not empty, otherwise the supplier with the lowest id listed for that item.
                // GROUP BY ItemId keeps at most one row per item, so the outer join cannot
                // multiply document lines.
                var join = @" Left join 
 (SELECT 
      iSup.ItemId, iSup.SupplierItemId
 FROM
      itemsupplier AS iSup
          LEFT JOIN
      items ON iSup.ItemId = items.KeyId
 WHERE
      iSup.SupplierId = (CASE
                             WHEN
                                 items.DefaultSupplierKeyId IS NOT NULL
                                     AND items.DefaultSupplierKeyId <> ''
                             THEN
                                 items.DefaultSupplierKeyId
                             ELSE (SELECT 
                                     iSupAlt.SupplierId
                                   FROM
                                       itemsupplier AS iSupAlt
                                   WHERE
                                       iSupAlt.ItemId = iSup.ItemId
                                   ORDER BY iSupAlt.SupplierId
                                   LIMIT 1)
                         END)
  GROUP BY iSup.ItemId) AS itSupplier ON db.ItemKeyId = itSupplier.ItemId";

                // The join sits between the body join and the attribute join, which is where the
                // marker appears in the SQL.
                reportQuery.Sql=reportQuery.Sql.Replace("<<JOINITEMSUPPLIER>>", join);
            }
            else
            {
                // For anything other than Purchase both markers become empty, so no SupplierItemId
                // column is returned. GetValuesFromDataTable reads it with IsNullOrNotExists for
                // this reason.
                reportQuery.Sql = reportQuery.Sql.Replace("<<ITEMSUPPLIERFIELD>>", "");
                reportQuery.Sql = reportQuery.Sql.Replace("<<JOINITEMSUPPLIER>>", "");
            }
        }

        /// <summary>
        /// Builds one report row per data row. Columns that are null keep the property defaults,
        /// such as 0 or a null string.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // The list is sized to the row count, because each row gives exactly one report row.
            List<DetailsPendingConversionReportData> data = new List<DetailsPendingConversionReportData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    DetailsPendingConversionReportData item = new DetailsPendingConversionReportData();

                    // Numbers are read through their text form, so a value that is not an integer
                    // throws a FormatException. That exception goes up to Refresh, which logs it.
                    if (!row.IsNull("SerieId"))
                    {
                        item.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }

                    if (!row.IsNull("Number"))
                    {
                        item.DocNumber = Convert.ToInt32(row["Number"].ToString());
                    }

                    if (!row.IsNull("ItemKeyId"))
                    {
                        item.ItemKeyId = row["ItemKeyId"].ToString();
                    }

                    if (!row.IsNull("ItemDescription"))
                    {
                        item.ItemDescription = row["ItemDescription"].ToString();
                    }

                    if (!row.IsNull("EntityKeyId"))
                    {
                        item.EntityKeyId = row["EntityKeyId"].ToString();
                    }

                    if (!row.IsNull("EntityDescription"))
                    {
                        item.EntityDescription = row["EntityDescription"].ToString();
                    }

                    if (!row.IsNullOrNotExists("SupplierItemId"))
                    {
                        item.SupplierItemId = row["SupplierItemId"].ToString();
                    }

                    if (!row.IsNull("DueDate"))
                    {
                        // The date text is parsed with the current culture and then cast to Date.
                        item.DueDate = (Date)Convert.ToDateTime(row["DueDate"].ToString());
                    }

                    if (!row.IsNull("CreationDate"))
                    {
                        // CreationDate keeps its time of day, unlike DueDate.
                        item.CreationDate = Convert.ToDateTime(row["CreationDate"]);
                    }

                    if (!row.IsNull("TaxPointDate"))
                    {
                        item.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"]);
                    }

                    if (!row.IsNull("DocumentTypeId"))
                    {
                        item.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }

                    if (!row.IsNull("DocumentKeyId"))
                    {
                        item.TypeKeyId = row["DocumentKeyId"].ToString();
                    }

                    if (!row.IsNull("Closed"))
                    {
                        // DbUtil.GetBoolean turns the database value of Closed into a bool.
                        item.Closed = DbUtil.GetBoolean(row["Closed"]);
                    }

                    // TypeEntity stays null when the id is not among the configured document
                    // types.
                    var documentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == item.DocumentTypeId);
                    if (documentType != null)
                    {
                        item.TypeEntity = documentType;
                    }

                    // Built after SerieId, DocNumber and DocumentTypeId are set, since the
                    // identifier is made from all three.
                    item.DocTypeHolder = new DocumentIdentifier(item.DocumentTypeId, item.SerieId,
                        item.DocNumber).ToString();

                    if (!row.IsNull("ExtraDocReference"))
                    {
                        item.ExtraDocReference = row["ExtraDocReference"].ToString();
                    }

                    // Entity and Item are filled only when their keys are in the global caches.
                    // Otherwise they stay null, and EntityType then reports 0.
                    if (!string.IsNullOrEmpty(item.EntityKeyId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(item.EntityKeyId))
                    {
                        // The key is checked before indexing, so a missing entity leaves Entity
                        // null instead of throwing.
                        item.Entity = GlobalVars.GlobalDictionaryEntities[item.EntityKeyId];
                    }

                    if (!row.IsNull("Quantity"))
                    {
                        // Quantity and Converted are parsed from text with StringToDecimal;
                        // Pending is then computed from them on read.
                        item.Quantity = (row["Quantity"].ToString()).StringToDecimal();
                    }

                    if (!row.IsNull("Converted"))
                    {
                        item.Converted = (row["Converted"].ToString()).StringToDecimal();
                    }

                    // The SQL alias is lower-case attributecode; the lookup here uses
                    // AttributeCode.
                    if (!row.IsNull("AttributeCode"))
                    {
                        // AttributeCode is inherited from ItemAttributesHolder, since
                        // DetailsPendingConversionReportData declares no such property.
                        item.AttributeCode = row["AttributeCode"].ToString();
                    }

                    if (!string.IsNullOrEmpty(item.ItemKeyId) && GlobalVars.GlobalDictionaryItems.ContainsKey(item.ItemKeyId))
                    {
                        // As with Entity, an item missing from the global cache leaves Item null.
                        item.Item = GlobalVars.GlobalDictionaryItems[item.ItemKeyId];
                    }

                    // Rows are added in query order, which is creation date and then header id.
                    data.Add(item);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return data;
        }

        /// <summary>
        /// Lets the framework replace the rows directly, without running the query. Later reads of
        /// Values return this list.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The cast requires the list to be a List<DetailsPendingConversionReportData>; any
            // other IList type throws here.
            this._values = (List<DetailsPendingConversionReportData>)values;
        }
    }



    /// <summary>
    /// Uses the natures allowed for converting sales documents. Sales takes the non-Purchase branch
    /// in SetQueryToItemSupplierInfo, so no supplier code is read.
    /// </summary>
    public class SaleDetailsPendingConversionReport : DetailsPendingConversionsReport
    {
        public SaleDetailsPendingConversionReport()
            : base(EDocumentType.Sales, new HashSet<string>(DocumentNature.GetAllowedConversionNatures(EDocumentType.Sales)))
        {
        }

        /// <summary>
        /// A fixed identifier for the sale version of the report, returned through the abstract
        /// ReportGuid.
        /// </summary>
        public override string ReportGuid => "594F1AC3-505C-4B5B-8C37-86A814F4349E";
    }

    public class PurchaseDetailsPendingConversionReport : DetailsPendingConversionsReport
    {
        /// <summary>
        /// Purchase is the only document type that adds the item supplier join, so this report
        /// alone fills SupplierItemId.
        /// </summary>
        public PurchaseDetailsPendingConversionReport()
            : base(EDocumentType.Purchase, new HashSet<string>(DocumentNature.GetAllowedConversionNatures(EDocumentType.Purchase)))
        {
        }

        /// <summary>
        /// A fixed identifier for the purchase version, separate from the sale one.
        /// </summary>
        public override string ReportGuid => "2E79022C-5274-444B-BEF1-2C53349763DE";
    }
}
