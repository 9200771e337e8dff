/*
 * Builds a report of documents whose series has SourceBilling equal to 5, filtered by series and
 * creation-date range, and adds the download dates the e-invoicing cloud service records for each
 * one. SetupParams creates the series and date parameters at construction. Refresh formats the
 * dates, runs the SQL from GetQuery, and turns the rows into a dictionary keyed by document Guid
 * through GetDictionaryFromDataTable. It then merges cloud download data into those entries by the
 * same Guid. Values exposes the dictionary's entries, and the ReportRefreshed event reports that
 * new data is ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using System.Drawing.Text;
using System.ComponentModel.Composition;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(ElectronicInvoiceData))]
    [ClassTranslation(40150)]
    public class ElectronicInvoiceReport : ReportBase
    {
        /// <summary>
        /// _serie holds the chosen series id, where 0 means all eligible series; GetQuery reads it
        /// to build the series filter.
        /// </summary>
        private ReportParameterList<int> _serie;
        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<Framework.Date> _finalDate;
        /// <summary>
        /// Keyed by document Guid so Refresh can match cloud results back to rows. It starts empty,
        /// so Values yields an empty list before the first Refresh, and becomes null when the query
        /// returns no table or the cloud merge fails.
        /// </summary>
        private Dictionary<Guid, ElectronicInvoiceData> _values = new Dictionary<Guid, ElectronicInvoiceData>();
        /// <summary>
        /// The Downloads detail grid shows ElectronicInvoiceDataInfo rows, which Refresh fills from
        /// the cloud service.
        /// </summary>
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor = new ObservableCollection<DetailDescriptor>() { new GridDetailDescriptor("Downloads", typeof(ElectronicInvoiceDataInfo), null, true) };
        private ObservableCollection<Column> _columns = typeof(ElectronicInvoiceData).GetColumns();
        /// <summary>
        /// Eligible series, read once from the global series list when the report is constructed;
        /// they supply both the parameter's choices and the SQL series filter.
        /// </summary>
        private List<XConfigDocumentsSeriesBE> _series = GlobalVars.GlobalListXConfigDocumentsSeries.Where(x => x.SourceBilling == 5).ToList();

        public ElectronicInvoiceReport()
        {
            this.BindingDetailDescriptor = _bindingDetailDescriptor;
            SetupParams();
        }

        private void SetupParams()
        {
            // With one or no eligible series there is nothing to choose, so the selector is
            // disabled and stays at 0, the all-series entry added next.
            _serie = new ReportParameterList<int>
            {
                Name = "SerieId",
                Description = Language.Translate(37875),
                Caption = Language.Translate(37875),
                Value = 0,
                ParamHolder = "@serieId",
                Dynamic = false,
                IsEnabled = _series.Count > 1
            };
            _serie.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
            // ToDictionary throws if two eligible series share an Id.
            _serie.ValueList.AddRange(_series.ToDictionary(x => x.Id, y => y.Description));
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(1) { _serie }
            });

            // The two date defaults span the current calendar year, 1 January to 31 December.
            _initialDate = new ReportParameter<Framework.Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };
            _finalDate = new ReportParameter<Framework.Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });
        }

        #region Properties
        public override string Name
        {
            get { return Language.Translate(40150); }
        }

        public override IList Values
        {
            get { return _values != null ? _values.Values.ToList() : new List<ElectronicInvoiceData>(); }
        }

        public override Type ValuesType
        {
            get { return typeof(ElectronicInvoiceData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }
        #endregion

        #region Refresh and Query Methods
        public override void Refresh()
        {
            // The dates are sent as yyyy-MM-dd text, the form the WHERE clause wraps in date(...),
            // and must be set before the query runs.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            
            DataTable dtData = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // A null table leaves _values null, and Values then yields an empty list; the cloud
            // lookup below is skipped in that case.
            if(dtData != null)
                _values = GetDictionaryFromDataTable(dtData);
            else
                _values = null;

            try
            {
                if(_values != null && _values.Count > 0)
                {
                    // Passes the database identifier, an empty string and the date part of the
                    // earliest loaded CreationDate; for example, rows created on 3 March 14:20 and
                    // 10 May give 3 March at midnight.
                    List<DocumentInfo> documents = new EInvoicingCloudManager().GetDocumentsBetween(GlobalVars.GlobalXConfigBE.DatabaseIdentifier.ToString(),
                        "", _values.Min(x => x.Value.CreationDate.Date));
                    if(documents != null && documents.Count > 0)
                    {
                        foreach (DocumentInfo document in documents)
                        {
                            // Cloud ids that are not valid Guids or match no loaded row are
                            // skipped. A match replaces that row's Downloads with one entry per
                            // download date.
                            if (Guid.TryParse(document.DocumentId, out Guid docGuid) && _values.ContainsKey(docGuid))
                                _values[docGuid].Downloads = document.Downloads.Select(x => new ElectronicInvoiceDataInfo() { CreationDate = x }).ToList();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure in the cloud merge discards every row, including those the query
                // returned, and shows the translated message followed by the exception text.
                _values = null;
                RalnoRa.Framework.MessageDispatcher.Show(Language.Translate(43138) + "\n" + ex.Message);
            }

            // Raised after every refresh, whether or not any data was loaded.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            string serieIdParam = "";
            // With no eligible series the series filter is omitted, leaving only sourceBilling and
            // the dates. Example: eligible ids 3 and 7 with Value 0 give "documentsheaders.SerieId
            // in (3,7) and ", while a chosen series uses the @serieId placeholder instead.
            if (_series.Count > 0)
            {
                if (_serie.Value == 0)
                {
                    if (_series.Count == 1)
                        serieIdParam = "documentsheaders.SerieId = " + _series[0].Id.ToString();
                    else
                        serieIdParam = "documentsheaders.SerieId in (" + string.Join(",", _series.Select(x => x.Id)) + ")";
                }
                else
                    serieIdParam = "documentsheaders.SerieId = " + _serie.ParamHolder;

                serieIdParam += " and ";
            }

            // The start bound compares the raw CreationDate, but the end bound compares dates
            // only, so documents created at any time on the final day are included.
            var query = new ReportQuery
            {
                //Vai buscar os elementos à documentsheaders pois os campos seguintes existem na mesma.
                Sql =
                        @"select
                            documentsheaders.Guid as DocumentGuid,
                            documentsheaders.DocumentTypeId as DocumentTypeId,
                            documentsheaders.SerieId as DocumentSerieId,
                            documentsheaders.Number as DocumentNumber,
                            documentsheaders.CreationDate as CreationDate
                        from
                            documentsheaders INNER JOIN xconfigdocumentsseries AS xcds ON documentsheaders.serieid=xcds.id " + ReportQuery.WHERE_CLAUSE,

                WhereClause =
                        "where " + serieIdParam +
                            @"xcds.sourceBilling=5 and
                            documentsheaders.CreationDate >= date(" + _initialDate.ParamHolder + ") and date(documentsheaders.CreationDate) <= date(" + _finalDate.ParamHolder + ")"
            };

            query.DataTableName = "ElectronicInvoiceData";
            return query;
        }

        public Dictionary<Guid, ElectronicInvoiceData> GetDictionaryFromDataTable(DataTable dataTable)
        {
            var dic = new Dictionary<Guid, ElectronicInvoiceData>();
            try
            {
                // A row without a Guid is skipped. A missing type, series, number or creation date
                // leaves that property at its default.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];
                    if (row.IsNull("DocumentGuid"))  //Se a primeira coluna for null continua para não provocar erros
                        continue;

                    var data = new ElectronicInvoiceData();
                    data.DocumentGuid = Guid.Parse(row["DocumentGuid"].ToString());
                    if (!row.IsNull("DocumentTypeId"))
                        data.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"]);
                    if (!row.IsNull("DocumentSerieId"))
                        data.DocumentSerieId = Convert.ToInt32(row["DocumentSerieId"]);
                    if (!row.IsNull("DocumentNumber"))
                        data.DocumentNumber = Convert.ToInt32(row["DocumentNumber"]);
                    data.DocumentIdentifier = new DocumentIdentifier(data.DocumentTypeId, data.DocumentSerieId, data.DocumentNumber).ToString();
                    if (!row.IsNull("CreationDate"))
                        data.CreationDate = Convert.ToDateTime(row["CreationDate"]);

                    // Add throws on a repeated Guid. That exception, like a malformed Guid or a
                    // failed conversion, is swallowed, so the rows read before it are returned and
                    // the remaining rows are dropped.
                    dic.Add(data.DocumentGuid, data);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return dic;
        }
        #endregion

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        public override string ReportGuid => "92C43527-D2BB-4E35-9A1F-4DBD2ACDBFE1";//o identificador universal deste relatório

        /// <summary>
        /// Rows come from GetDictionaryFromDataTable inside Refresh, not from this override, which
        /// returns null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            return null;
        }

        public override void SetValues(IList values)
        {
        }

    }
}
