/*
 * Builds the global accountancy report. GetQuery composes one SQL text that unions body rows
 * grouped per tax with header rounding rows, and Refresh runs it through the shared data provider,
 * with parameter groups when there are any. GetValuesFromDataTable maps each result row into a
 * GlobalAccountancyData, then fills an AccountancySummary from the date, document type, series and
 * terminal filters. GetGenericReport pairs that summary and the mapped rows as header and details.
 * Both the list and the summary are instance state, replaced on each refresh or SetValues call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Reports.Accountancy;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model {
    [ClassTranslation(31827)]
    [ReportDataType(typeof(GlobalAccountancyData))]
    public class GlobalAccountancyReport : GlobalAccountancyBase {
        /// <summary>
        /// Starts empty, so Values and GetGenericReport have a list before any refresh.
        /// </summary>
        private List<GlobalAccountancyData> _values = new List<GlobalAccountancyData>();


        /// <summary>
        /// The parameters are set up before the column list is read from the row type.
        /// </summary>
        public GlobalAccountancyReport() : base() {
            SetupParams(true);
            _columns = typeof(GlobalAccountancyData).GetColumns();
        }

        public override string Name => Language.Translate(31827);

        public override string ReportGuid => "CBE27DF7-97E3-4C13-943A-C5916B797B8F";
        public override IList Values => _values;

        public override Type ValuesType => typeof(GlobalAccountancyData);

        /// <summary>
        /// When the query returns null, the previous values stay, but ReportRefreshed is still
        /// raised either way.
        /// </summary>
        public override void Refresh() {
            DataTable data;
            if (HasParameters()) {
                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else {
                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }
            if (data != null) {
                // The cast holds because this class's GetValuesFromDataTable always builds a
                // List<GlobalAccountancyData>.
                _values = (List<GlobalAccountancyData>)GetValuesFromDataTable(data);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override RalnoRa.GC.Reports.Model.ReportQuery GetQuery() {
            // Computed once, so both union branches filter on the same document types.
            var documentTypeWhereClause = GetDocumentTypeWhereClause();
            ReportQuery query = new ReportQuery();
            // The first branch groups body rows by document and TaxId, giving one row per tax per
            // document. Its filter is the ReportQuery.WHERE_CLAUSE marker, with the text supplied
            // through WhereClause below. The second branch groups header rows per document with
            // its filter inline, and HAVING drops rows whose TotalNetAmount is null. The final
            // order by sorts the whole union.
            query.Sql = $@"
                        select
                        date(documentsbodys.CloseDate) as Date,
                        xconfigdocumentstypes.KeyId as DocTypeKeyId,
                        documentsbodys.SerieId as SerieId,
                        documentsbodys.Number as Number,
                        documentsbodys.EntityKeyId as EntityKeyId,
                        documentsHeaders.EntityVat as EntityVat,
                        documentsHeaders.EntityDescription as EntityName,
                        documentsbodys.DocumentGuid as DocumentGuid,
                        documentsbodys.DocumentTypeId as DocumentTypeId,
                        {MainQuerySelect}
                        {MainQueryJoins}
                        {ReportQuery.WHERE_CLAUSE}
                        group by DocTypeKeyId, SerieId, Number, TaxId

                        UNION ALL

                        SELECT
                        date(documentsheaders.CloseDate) as Date,
                        xconfigdocumentstypes.KeyId as DocTypeKeyId,
                        documentsheaders.SerieId as SerieId,
                        documentsheaders.Number as Number,
                        documentsheaders.EntityKeyId as EntityKeyId,
                        documentsheaders.EntityVat as EntityVat,
                        documentsheaders.EntityDescription as EntityName,
                        documentsheaders.Guid as DocumentGuid,
                        documentsheaders.DocumentTypeId as DocumentTypeId,
                        {RoundValueQuerySelect}
                        {RoundValueQueryJoins}
                        {GetRoundValueQueryWhere(_initialDate, _finalDate)}
                        {documentTypeWhereClause} {GetSerieWhere("documentsheaders")} {GetFilterTerminal("documentsheaders")}
                        GROUP BY DocTypeKeyId, SerieId, Number
                        HAVING TotalNetAmount is not null
                        order by Date, DocTypeKeyId, SerieId, Number, TaxId ;
                        ";
            // Holds the same date, series and terminal filters as the header branch, but applied
            // to documentsbodys.
            query.WhereClause = $@"{GetMainQueryWhere(_initialDate, _finalDate)}
                                    {documentTypeWhereClause} {GetSerieWhere("documentsbodys")} {GetFilterTerminal("documentsbodys")}";
            query.DataTableName = "AllDocumentsDetailsReportView";
            return query;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable) {
            List<GlobalAccountancyData> model = new List<GlobalAccountancyData>();
            try {

                for (int rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++) {
                    DataRow row = dataTable.Rows[rowIndex];
                    GlobalAccountancyData accounting = new GlobalAccountancyData();
                    // -1 marks a missing DocumentTypeId, so the short name below is skipped.
                    int documentTypeId = -1;
                    // Each column is read only when it is not null; a null leaves the model's
                    // default value.
                    if (!row.IsNull("Date")) {
                        accounting.Date = row.Field<DateTime>("Date");
                    }

                    if (!row.IsNull("DocTypeKeyId")) {
                        accounting.DocumentkeyId = row.Field<string>("DocTypeKeyId");
                    }

                    if (!row.IsNull("SerieId")) {
                        accounting.SerieId = row.Field<int>("SerieId");
                    }

                    if (!row.IsNull("Number")) {
                        accounting.Number = row.Field<int>("Number");
                    }

                    if (!row.IsNull("EntityKeyId")) {
                        accounting.EntityKeyId = row.Field<string>("EntityKeyId");
                    }

                    if (!row.IsNull("EntityVat")) {
                        accounting.EntityVat = row.Field<string>("EntityVat");
                    }

                    if (!row.IsNull("EntityName")) {
                        accounting.EntityName = row.Field<string>("EntityName");
                    }

                    // Fills the amount columns from the shared select.
                    GetValuesFromDataRow(row, accounting);


                    if (!row.IsNull("DocumentGuid")) {
                        // Throws on a string that is not a guid, and the catch below passes the
                        // error on to the caller.
                        accounting.DocumentGuid = new Guid(row.Field<string>("DocumentGuid"));
                    }

                    if (!row.IsNull("DocumentTypeId")) {
                        documentTypeId = row.Field<int>("DocumentTypeId");
                    }

                    // Example: DocumentTypeId 5, SerieId 2, Number 17 gets a short name. The same
                    // row with SerieId 0 or a null DocumentTypeId leaves DocShotName unset.
                    if (documentTypeId != -1 && accounting.SerieId > 0 && accounting.Number > 0) {
                        accounting.DocShotName = new DocumentIdentifier(documentTypeId, accounting.SerieId, accounting.Number).ToString();
                    }

                    model.Add(accounting);

                }

            }
            catch (Exception ex) {
                // Writes the error to the console and rethrows it unchanged, so no partial list is
                // returned and the summary below is not rebuilt.
                Console.WriteLine(ex);
                throw;
            }

            // The summary comes from the report's filter values, not from the rows just read.
            _accountancySummary = new AccountancySummary();
            _accountancySummary.Fill(_initialDate.Value, _finalDate.Value, _documentType.Value, _series.Value, _terminal.Value);

            return model;

        }

        public override GenericReport GetGenericReport() {


            GenericReport<AccountancySummary, GlobalAccountancyData> x = new GenericReport<AccountancySummary, GlobalAccountancyData>();

            // A null list or summary is replaced by an empty one, so the generic report always has
            // both a header and details.
            if (_values == null) {
                x.Details = new List<GlobalAccountancyData>();

            }
            else {
                x.Details = _values;
            }

            if (_accountancySummary == null) {
                x.Header = new AccountancySummary();
            }
            else {
                x.Header = _accountancySummary;
            }

            return x;
        }

        public override void SetValues(IList values) {
            // The cast throws InvalidCastException for any IList that is not a
            // List<GlobalAccountancyData>.
            _values = (List<GlobalAccountancyData>)values;
        }
    }
}
