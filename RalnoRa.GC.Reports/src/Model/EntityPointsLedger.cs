/*
 * Builds a loyalty-points ledger for one customer over a date range. The constructor sets up the
 * customer, initial-date and final-date parameters. Refresh copies their values into query
 * parameters, runs GetQuery through the report data provider and maps the rows with
 * GetValuesFromDataTable. CalculatePoints then orders the rows, gives each one a running balance
 * and keeps those inside the range. The result lives in _values, which the Values property exposes
 * and SetValues can replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.ObjectModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.ComponentModel;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(EntityPointsLedgerData))]
    [ClassTranslation(36873)]
    public class EntityPointsLedger : ReportBase
    {
        /// <summary>
        /// Holds the current report rows; it starts empty so Values and the count check in Refresh
        /// never meet null.
        /// </summary>
        private List<EntityPointsLedgerData> _values = new List<EntityPointsLedgerData>();

        private ReportParameterLookup<string, Entity> _entity;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        private ObservableCollection<Column> _columns;

        public EntityPointsLedger()
        {
            _columns = this.GetColumns(typeof(EntityPointsLedgerData));

            // The default customer key is "0" when customer keys sort as numbers, otherwise an
            // empty string.
            this._entity = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33025),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "0" : "",
                ParamHolder = "@p_customer",
                Dynamic = false
            };

            // The range defaults to January 1 of the current year through today.
            this._initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new Date(DateTime.Now.Year, 1, 1),
                ParamHolder = "@p_initialDate",
                Dynamic = false
            };

            this._finalDate = new ReportParameter<Date>
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = Date.Today,
                ParamHolder = "@p_finalDate",
                Dynamic = false
            };

            // Each group bundles the parameters it lists under one translated heading; Refresh
            // passes ParameterGroups to the data provider along with the query.
            ParameterGroups.Add(
                new ReportParameterGroup(Language.Translate(33026))
                {
                    Parameters = new List<ReportParameter> { _entity }
                });

            ParameterGroups.Add(
                new ReportParameterGroup(Language.Translate(32972))
                {
                    Parameters = new List<ReportParameter> { _initialDate, _finalDate }
                });
        }

        public override string Name => Language.Translate(36873);

        public override Type ValuesType => typeof(EntityPointsLedgerData);

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override IList Values => this._values;

        public override ObservableCollection<Column> Columns => _columns;

        public override void Refresh()
        {
            // The dates are written as yyyy-MM-dd strings so they bind to their parameter holders
            // in that form.
            this._entity.ParamValue = this._entity.Value;
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), ParameterGroups);
            // When the provider returns null, _values keeps the rows from the previous refresh.
            if (dataTable != null) 
                _values = (List<EntityPointsLedgerData>)this.GetValuesFromDataTable(dataTable);

            // Dates are handed to CalculatePoints as DateTime values, so the range filter runs in
            // memory rather than in SQL.
            if (_values.Count > 0)
                _values = CalculatePoints(_values, (DateTime)_initialDate.Value, (DateTime)_finalDate.Value);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // The SQL filters only by customer key, bound through @p_customer, and has no date
            // condition. Rows before the initial date must still be loaded because they count
            // toward the running balance.
            return new ReportQuery
            {
                Sql = @"
                SELECT 
                    entitypointsledger.DocGuid,
                    entitypointsledger.Points,
                    entitypointsledger.CheckingAccountFlow,
                    DH.DocumentTypeId,
                    DH.SerieId,
                    DH.Number,
                    DH.EntityKeyId,
                    DH.EntityDescription,
                    DH.CreationDate
                FROM
                    entitypointsledger
                        inner join
                    documentsheaders AS DH ON DH.Guid = entitypointsledger.DocGuid" + ReportQuery.WHERE_CLAUSE,
                WhereClause = "WHERE DH.EntityKeyId = " + this._entity.ParamHolder,
                DataTableName = "EntityPointsLedger"
            };
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Sized to the row count because each data row yields exactly one ledger row unless an
            // exception stops the loop.
            var data = new List<EntityPointsLedgerData>(dataTable.Rows.Count);

            // The try wraps the whole loop. If a row throws, the error is logged and only the rows
            // mapped before it are returned.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];

                    var entityPointsLedgerData = new EntityPointsLedgerData();

                    // A null DocGuid leaves the empty Guid. A value TryParse cannot read also ends
                    // as the empty Guid, because TryParse writes the default to its out argument
                    // when it fails.
                    var docGuid = new Guid("{00000000-0000-0000-0000-000000000000}");
                    if (!row.IsNull("DocGuid"))
                        Guid.TryParse(row["DocGuid"].ToString(), out docGuid);
                    entityPointsLedgerData.DocGuid = docGuid;

                    if (!row.IsNull("SerieId"))
                        entityPointsLedgerData.SerieId = Convert.ToInt32(row["SerieId"]);

                    if (!row.IsNull("Number"))
                        entityPointsLedgerData.Number = Convert.ToInt32(row["Number"]);

                    if (!row.IsNull("Points"))
                        entityPointsLedgerData.Points = StringUtils.StringToDecimal(row["Points"].ToString());

                    if (!row.IsNull("CheckingAccountFlow"))
                        entityPointsLedgerData.CheckingAccountFlow = (CheckingAccountType)row["CheckingAccountFlow"];

                    if (!row.IsNull("DocumentTypeId"))
                        entityPointsLedgerData.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"]);

                    if (!row.IsNull("EntityKeyId"))
                        entityPointsLedgerData.EntityKeyId = row["EntityKeyId"].ToString();

                    if (!row.IsNull("EntityDescription"))
                        entityPointsLedgerData.EntityDescription = row["EntityDescription"].ToString();

                    if (!row.IsNull("CreationDate"))
                        entityPointsLedgerData.CreationDate = Convert.ToDateTime(row["CreationDate"]);


                    // The document type and series are looked up by id in the global configuration
                    // lists. If no match is found, the holder text stays unset.
                    XConfigDocumentsTypesBE docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == entityPointsLedgerData.DocumentTypeId);
                    if(docType != null)
                        entityPointsLedgerData.DocTypeHolder = docType.KeyId;

                    XConfigDocumentsSeriesBE docSerie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == entityPointsLedgerData.SerieId);
                    if(docSerie != null)
                        entityPointsLedgerData.SerieHolder = docSerie.Description;

                    // The short document name is built only when type, series and number look
                    // valid. A type of -1, or a series or number of 0, leaves it unset.
                    if (entityPointsLedgerData.DocumentTypeId != -1 && entityPointsLedgerData.SerieId > 0 && entityPointsLedgerData.Number > 0)
                        entityPointsLedgerData.DocShotName = new DocumentIdentifier(entityPointsLedgerData.DocumentTypeId, entityPointsLedgerData.SerieId, entityPointsLedgerData.Number).ToString();
                        
                    // The entity type is filled only for keys present in the global entity
                    // dictionary. Indexing the dictionary without this check would throw for
                    // unknown keys.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityPointsLedgerData.EntityKeyId))
                    {
                        var entity = GlobalVars.GlobalDictionaryEntities[entityPointsLedgerData.EntityKeyId];
                        entityPointsLedgerData.EntityTypeHolder = entity.TypeHolder;
                    }

                    // Every row gets the same object: the entity currently selected in the
                    // customer lookup.
                    entityPointsLedgerData.Entity = this._entity.SelectedEntity;

                    data.Add(entityPointsLedgerData);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return data;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the argument really is a
        /// List&lt;EntityPointsLedgerData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<EntityPointsLedgerData>)values;
        }

        public override string ReportGuid => "9A930C68-FFF6-4F3B-B805-91CF6CE60D3D";

        /// <summary>
        /// Browsable(false) keeps these parameter properties out of property-grid style views.
        /// </summary>
        [Browsable(false)]
        public ReportParameter<Date> InitialDate
        {
            get => this._initialDate;
            set => this._initialDate = value;
        }

        [Browsable(false)]
        public ReportParameter<Date> FinalDate
        {
            get => this._finalDate;
            set => this._finalDate = value;
        }

        [Browsable(false)]
        public ReportParameterLookup<string, Entity> Customer
        {
            get => this._entity;
            set => this._entity = value;
        }

        /// <summary>
        /// Only rows dated up to endDate add to the balance, but rows before startDate are dropped
        /// from the output only after they have added their points. For example, with rows of 10
        /// points (before the range), 5 and -3 points, the returned rows show balances of 15 and
        /// 12.
        /// </summary>
        private List<EntityPointsLedgerData> CalculatePoints(List<EntityPointsLedgerData> data, DateTime? startDate, DateTime? endDate)
        {
            decimal lastBalance = 0.0M;

            List<EntityPointsLedgerData> list = new List<EntityPointsLedgerData>();
           
            // LINQ OrderBy is stable and each call re-sorts the whole list, so the last key wins.
            // Rows end up ordered by CreationDate, with ties broken by Number and then by
            // DocumentTypeId.
            data = data.OrderBy(o => o.DocumentTypeId).OrderBy(o => o.Number).OrderBy(o => o.CreationDate).ToList();

            // A missing bound becomes the widest possible date, so that side of the range filters
            // nothing.
            if (!startDate.HasValue)
                startDate = DateTime.MinValue;

            if (!endDate.HasValue)
                endDate = DateTime.MaxValue;


            foreach (EntityPointsLedgerData entityPointsLedgerData in data)
            {
                // Only the date part of CreationDate is compared, so a document created at any
                // time on the final day is included.
                if (entityPointsLedgerData.CreationDate.Date <= endDate)
                {
                    lastBalance += entityPointsLedgerData.Points; // balance calculado de todos os documentos anteriores a data final
                    entityPointsLedgerData.Balance = lastBalance;

                    if (entityPointsLedgerData.CreationDate.Date >= startDate)
                    {
                        list.Add(entityPointsLedgerData);
                    }
                }
            }

            return list;
        }
    }
}
