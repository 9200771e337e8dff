/*
 * Builds a per-entity summary map that adds up each entity's documents over a period, with signed
 * amounts, and feeds the rows to a report grid. A constructor fixes the entity base type and calls
 * SetupParams. SetupParams builds the parameter groups and wires two selection handlers that keep
 * the year picker and the date range in step. Refresh turns the dates into text parameters and
 * runs the SQL from GetQuery. It then maps each result row to a SummaryMapData through
 * GetValuesFromDataTable and raises ReportRefreshed. The quarter sums reach the SQL only when the
 * licence country code is not 351, and the explicit constructor drops the quarter columns in that
 * same case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using System.ComponentModel;
using RalnoRa.Framework;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Data;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// One output row for each entity and tax region group, filled by GetValuesFromDataTable. The
    /// amounts have already been multiplied by the document currency rate and rounded to two places
    /// per document in the SQL. The attributes drive captions, widths and cell templates.
    /// </summary>
    [ClassTranslation(38498)]
    public class SummaryMapData
    {
        /// <summary>
        /// Every SensitiveDataCellTemplate in this class passes EntityKeyId as its lookup key, so
        /// renaming this property means updating each nameof(EntityKeyId) reference as well.
        /// </summary>
        [DisplayNameLocalized(38491)]
        [ColumnWidth(100)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.KeyId), nameof(EntityKeyId))]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// Shown as a link to the Entity identified by EntityKeyId, in addition to the
        /// sensitive-data template.
        /// </summary>
        [EntityLinkCellTemplate(typeof(Entities.Entity), nameof(EntityKeyId))]
        [DisplayNameLocalized(38492)]
        [ColumnWidth(300)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.Name), nameof(EntityKeyId))]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(35022)]
        [ColumnWidth(100)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.Vat), nameof(EntityKeyId))]
        public string EntityVat { get; set; }
        
        [DisplayNameLocalized(38494)]
        [ColumnWidth(300)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.ContactEmail), nameof(EntityKeyId))]
        public string EntityAddress { get; set; }

        [DisplayNameLocalized(38495)]
        [ColumnWidth(100)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.PostalCode), nameof(EntityKeyId))]
        public string EntityPostalCode { get; set; }

        [DisplayNameLocalized(38496)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.City), nameof(EntityKeyId))]
        public string EntityCity { get; set; }

        // para apresentar o pais por extenso
        [DisplayNameLocalized(38501)]
        [ColumnWidth(100)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.Country), nameof(EntityKeyId))]
        public string Country
        {

            // Worked out from CountryISO on each read and has no setter. A code missing from the
            // ISO 3166-1 alpha-2 table gives the literal "ND" instead of a name.
            get
            {
                string v;
                if (Localization.Localization.GetISO31661Alpha2().TryGetValue(this.CountryISO, out v))
                {
                    return v;
                }
                return "ND";
            }
        }

        // para apresentar o codigo do pais iso
        [DisplayNameLocalized(38502)]
        [ColumnWidth(100)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), nameof(Entity.Country), nameof(EntityKeyId))]
        public string CountryISO { get; set; }

        /// <summary>
        /// Filled from the query but marked Browsable(false), so property-based views built through
        /// System.ComponentModel leave it out.
        /// </summary>
        [Browsable(false)]
        public int CurrencyId { get; set; }

        /// <summary>
        /// The four quarter properties share caption resource 38864 and differ only in the ordinal
        /// argument. Each stays 0 when the query returns no matching column.
        /// </summary>
        [DisplayNameLocalized(38864, "1º")]
        [ColumnWidth(150)]
        [AmountCellTemplate]
        public decimal Quarter1 { get; set; }

        [DisplayNameLocalized(38864, "2º")]
        [ColumnWidth(150)]
        [AmountCellTemplate]
        public decimal Quarter2 { get; set; }

        [DisplayNameLocalized(38864, "3º")]
        [ColumnWidth(150)]
        [AmountCellTemplate]
        public decimal Quarter3 { get; set; }

        [DisplayNameLocalized(38864, "4º")]
        [ColumnWidth(150)]
        [AmountCellTemplate]
        public decimal Quarter4 { get; set; }

        /// <summary>
        /// Sum of all matching documents in the period for this entity and tax region. The SQL
        /// HAVING clause compares this value with the totalValue parameter.
        /// </summary>
        [DisplayNameLocalized(38497)]
        [ColumnWidth(150)]
        [AmountCellTemplate]
        public decimal Total { get; set; }

    }

    /// <summary>
        /// Representa o mapa recapitulativo do estados novo (credito+debito)
        /// </summary>
    [ClassTranslation(38498)]
    [ReportDataType(typeof(SummaryMapData))]
    public class SummaryMapReport : ReportBase
    {
        /// <summary>
        /// Sets the report's Name and Id, the sign of flow 1 and flow 2 amounts in the SQL, and the
        /// DocumentType filter.
        /// </summary>
        RalnoRa.Utils.EntityBaseType _entityBaseType;
        ObservableCollection<Column> _columns;
        /// <summary>
        /// Period mode: 1 picks a whole year through _anualTotals, and any other value exposes the
        /// free date range.
        /// </summary>
        ReportParameterList<int> _lineTemp;
        ReportParameterList<int> _anualTotals;
        ReportParameter<Framework.Date> _initialDate;
        ReportParameter<Framework.Date> _finalDate;
        ReportParameter<decimal> _totalValue;
        ReportParameter<int> _entityType;
        ReportParameterList<int> _taxRegionId;

        /// <summary>
        /// Starts empty so Values is never null before the first Refresh. Refresh and SetValues
        /// replace the whole list rather than changing it.
        /// </summary>
        List<SummaryMapData> _values = new List<SummaryMapData>();

        /// <summary>
        /// constructor explicito que permite indicar se é para listar compras ou vendas
        /// </summary>
        /// <param name="entityBaseType"></param>
        public SummaryMapReport(RalnoRa.Utils.EntityBaseType entityBaseType)
        {
            // Must be set before SetupParams runs, because the hidden entityType parameter copies
            // this value when it is created.
            this._entityBaseType = entityBaseType;
            this.SetupParams();

            // The columns are built from SummaryMapData. For country code 351 the four quarter
            // columns are then removed, which matches GetQuery leaving the quarter sums out of the
            // SQL for that country.
            this._columns = Extensions.GetColumns(typeof(SummaryMapData));

            if (XDLicence.ClientCountryCode == 351)
            {
                // Country SUNC_ID 351 = Portugal
                this._columns.Remove(_columns.SingleOrDefault(x => x.FieldName == nameof(SummaryMapData.Quarter1)));
                this._columns.Remove(_columns.SingleOrDefault(x => x.FieldName == nameof(SummaryMapData.Quarter2)));
                this._columns.Remove(_columns.SingleOrDefault(x => x.FieldName == nameof(SummaryMapData.Quarter3)));
                this._columns.Remove(_columns.SingleOrDefault(x => x.FieldName == nameof(SummaryMapData.Quarter4)));
            }
        }

        /// <summary>
        /// constructor usado pelo sistema que apenas lista VENDAS
        /// </summary>
        public SummaryMapReport()
        {
            // Fixed to customers. Unlike the other constructor, this one leaves all four quarter
            // columns in place whatever the licence country.
            this._entityBaseType = RalnoRa.Utils.EntityBaseType.CUSTOMER;
            this.SetupParams();

            this._columns = Extensions.GetColumns(typeof(SummaryMapData));
        }

        /// <summary>
        /// Inicializa os parametros
        /// </summary>
        void SetupParams()
        {

            #region ReportGroup: Parameters

            // Hidden, non-dynamic parameter that carries the numeric entity base type inside
            // ParameterGroups. It has no ParamHolder of its own.
            _entityType = new ReportParameter<int>
            {
                Name = "entityType",
                Dynamic = false,
                Value = (int)_entityBaseType,
                IsVisible = false,
            };

            // Period mode selector with default 1 and entries keyed 1 and 2.
            // lineTempSelectionChanged only checks whether the value equals 1.
            _lineTemp = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Localization.Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                              {
                                  new KeyValuePair<int, string>(1, Localization.Language.Translate(32981)),
                                  new KeyValuePair<int, string>(2, Localization.Language.Translate(32982))
                              }
            };

            // Subscribed before _anualTotals and the dates exist. This only works because the
            // handler first runs at the end of SetupParams, once every field it touches has been
            // assigned.
            _lineTemp.SelectionChanged += lineTempSelectionChanged;


            // Key 0 means no tax region filter: GetQuery then adds no TaxRegionId condition. This
            // entry sits first so the default value 0 has a caption.
            _taxRegionId = new ReportParameterList<int>
            {
                Name = "TaxRegion",
                Description = "",
                Caption = Localization.Language.Translate(43259),
                ParamHolder = "@taxRegionId",
                Value = 0, // para todas as taxRegions
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                    {
                        new KeyValuePair<int, string>(0, Localization.Language.Translate(12115))
                    }
            };

            // Regions from TaxRegionProvider are added after the all-regions entry, each keyed by
            // its Id and captioned with its Description.
            List<XConfigRegionBE> taxRegionList = new TaxRegionProvider().GetAll();
            this._taxRegionId.ValueList.AddRange(taxRegionList.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)));


            // The first group holds the hidden entity type, the period mode and the tax region.
            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(33056))
            {
                Parameters = new List<ReportParameter> { _entityType, _lineTemp, _taxRegionId },
            });
          
            #endregion

            #region ReportGroup: Apenas_apresenta_se_o_periodo_selecionado_e_igual_a_Anual
            // Year selector that defaults to the current year. populateLastXYears(10) offers the
            // current year and the ten before it.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Localization.Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,               
                ValueList = populateLastXYears(10)
            };

            // Any change of year moves both dates to cover that whole year.
            _anualTotals.SelectionChanged += _anualTotals_SelectionChanged;
            #endregion

            #region ReportGroup: Configuracao
            // Defaults to the current calendar year, but the handler calls at the end of
            // SetupParams set these dates again.
            _initialDate = new ReportParameter<RalnoRa.Framework.Date>
            {
                Name = "InitialDate",
                Description = Localization.Language.Translate(32989),
                Caption = Localization.Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = new Framework.Date(DateTime.Now.Year, 1, 1),
                Dynamic = false,
            };

            _finalDate = new ReportParameter<RalnoRa.Framework.Date>
            {
                Name = "EndDate",
                Description = Localization.Language.Translate(32990),
                Caption = Localization.Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = new Framework.Date(DateTime.Now.Year, 12, 31),
                Dynamic = false,
            };

            // The date pair and the year selector share one group because lineTempSelectionChanged
            // shows either the year or the two dates, never both.
            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate, _anualTotals },
            });
            #endregion

            #region  ReportGroup: TotalsValues

            // The mask follows the global currency's decimal places. With 2 places the format
            // gives "#,###,###,###,##0.00".
            string valueMask = string.Format("#,###,###,###,##0.{0}", new string('0', GlobalVars.GlobalCurrency.DecimalPlaces));

            // Lowest total an entity group needs to appear, default 25000. Groups whose summed
            // Total falls below it are cut by the HAVING clause.
            this._totalValue = new ReportParameter<decimal>
            {
                Name = "totalValue",
                Description = Localization.Language.Translate(43185),
                Caption = Localization.Language.Translate(38503),
                ParamHolder = "@totalValue",
                Dynamic = false,
                Mask = valueMask,
                Value = 25000,
            };

            // Uses the same caption as the date group but hides the group box border.
            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(32972))
            {
                ShowGroupBoxBorder = false,
                Parameters = new List<ReportParameter> { _totalValue },
            });

            #endregion

            // Both handlers run once here, after every parameter exists, because they read
            // _anualTotals, _initialDate and _finalDate. Since lineTempSelectionChanged runs last,
            // it settles both the visibility and the dates.
            _anualTotals_SelectionChanged(null, null);
            lineTempSelectionChanged(null, null);
        }

        /// <summary>
        /// Ignora as datas setadas na UI quando o tipo não é "Mensal"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lineTempSelectionChanged(object sender, EventArgs e)
        {
            // Mode 1: the dates follow the selected year, so year Y gives 1 January to 31 December
            // of Y and the pickers are hidden. Any other mode shows the pickers and resets them to
            // the current calendar year.
            if (_lineTemp.Value == 1)
            {
                //mostra o anual
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                //esconde o anual
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;

                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }

        }

        /// <summary>
        /// Retorna a lista com um intervalo de xx anos a partir do ano corrente
        /// </summary>
        /// <param name="years">intervalo de anos retoricos</param>
        List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> retrieveS = new List<KeyValuePair<int, string>>();
            // The loop bound is inclusive, so years = 10 gives 11 pairs, newest first. Each pair
            // is keyed by the year number and captioned with the same number as text.
            for (int i = 0; i <= years; i++)
                retrieveS.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));

            return retrieveS;
        
        }

        /// <summary>
        /// atualiza as datas quando o Anual é selecionado
        /// </summary>
        private void _anualTotals_SelectionChanged(object sender, EventArgs e)
        {
            // Sets the range to the whole selected year without checking the period mode.
            _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
            _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
        }

        public override string ColumnGenerator
        {
            get
            {
                // Fixed key naming the column generator style for this report.
                return "columnGeneratorStyleWithWidth";
            }
        }

        public override string Name
        {
            get
            {
                // Customers get one caption and every other entity base type gets the other.
                if (_entityBaseType == EntityBaseType.CUSTOMER)
                {
                    return Localization.Language.Translate(38499);
                }
                else
                {
                    return Localization.Language.Translate(38500);
                }
            }
        }

        public override string Id
        {
            get
            {
                // The Id is the enum name, so the customer report and the other entity-type
                // reports have different ids.
                return _entityBaseType.ToString();
            }
        }

        public override System.Collections.IList Values
        {
            get
            {
                // Returns the list currently held in _values, not a copy.
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(SummaryMapData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Atualiza os dados dos valores
        /// </summary>
        public override void Refresh()
        {
            // The dates are sent as yyyy-MM-dd text, which the SQL wraps in DATE(). This must
            // happen before ExecuteQuery so the query uses the current selection.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // GetQuery is rebuilt on every refresh, so the current tax region and licence country
            // are applied each time.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // If the table is null, the previous _values stays in place, and ReportRefreshed is
            // still raised below.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable builds and returns a
                // List<SummaryMapData>.
                _values = (List<SummaryMapData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Constroi a query que retorna o Group By dos valores por entidade
        /// </summary>
        /// <returns></returns>
        public override ReportQuery GetQuery()
        {
            //1 = DEBITO 2 = CREDITO
            string debitValue = _entityBaseType == EntityBaseType.CUSTOMER ? "(ROUND(Total * CurrencyRate, 2))" : "((- 1) * (ROUND(Total * CurrencyRate, 2)))";
            // For customers, flow 1 adds the amount and flow 2 subtracts it, and other entity
            // types swap the signs. For example, a document with Total 100 and CurrencyRate 1.5
            // adds 150.00 to a customer under flow 1 and -150.00 under flow 2.
            string creditValue = _entityBaseType == EntityBaseType.CUSTOMER ? "((- 1) * (ROUND(Total * CurrencyRate, 2)))" : "(ROUND(Total * CurrencyRate, 2))";
            // Customer reports keep DocumentType 0 and all other entity types keep DocumentType 1.
            string documentType = _entityBaseType == EntityBaseType.CUSTOMER ? "0" : "1";

            // The region condition is added only when a specific region is chosen. With 0, the
            // query has no TaxRegionId filter.
            string taxRegionQuery = _taxRegionId.Value == 0 ? string.Empty : " AND dh.TaxRegionId = " + _taxRegionId.ParamHolder + " ";
            // Rows are grouped by entity and tax region, so one entity can give several rows.
            // Documents with CashierFlow 0 or EntityKeyId '0' are left out. The WHERE conditions
            // on DocType also drop documents that have no matching type after the LEFT JOIN. Only
            // groups whose Total reaches @totalValue remain, largest first.
            ReportQuery query = new ReportQuery
            {
                Sql = @"SELECT 
                            dh.EntityKeyId,
                            dh.EntityDescription,
                            dh.EntityVat,
                            dh.EntityAddress,
                            dh.EntityPostalCode,
                            dh.EntityCity,
                            dh.CurrencyId,
                            dh.EntityCountry,
							<<QUARTERS>>
                            SUM(CASE
                                WHEN Doctype.CashierFlow = 1 THEN " + debitValue + @"
                                WHEN Doctype.CashierFlow = 2 THEN " + creditValue + @"
                                ELSE 0.000
                            END) AS Total
                        FROM
                            DocumentsHeaders AS dh
                        LEFT JOIN XConfigDocumentsTypes AS DocType ON DocType.Id = dh.DocumentTypeId
                        WHERE
                            DATE(dh.CreationDate) >= DATE(" + _initialDate.ParamHolder + @")
                                AND DATE(dh.CreationDate) <= DATE(" + _finalDate.ParamHolder + @")
                                AND dh.EntityKeyId <> '0'
                                AND Doctype.CashierFlow <> 0
                                AND DocType.DocumentType = " + documentType + taxRegionQuery + @"
                        GROUP BY dh.EntityKeyId, dh.TaxRegionId
                        Having Total >= " + _totalValue.ParamHolder + @"
                        ORDER BY Total DESC;",


                DataTableName = "SummaryMapReport",
            };

            // Stays empty for country code 351, so the marker is removed and Total follows the
            // fixed columns directly.
            string quarters = string.Empty;
            if(XDLicence.ClientCountryCode!= 351) // Country SUNC_ID 351 = Portugal
            {
                // Each quarter sum uses QUARTER(CreationDate) with the same signed amounts as
                // Total, so a March document lands in Quarter1. Each sum ends with a comma so the
                // Total column can follow.
                quarters = @"
					SUM(CASE
						WHEN QUARTER(dh.CreationDate) = 1 AND Doctype.CashierFlow = 1 THEN " + debitValue + @"
						WHEN QUARTER(dh.CreationDate) = 1 AND Doctype.CashierFlow = 2 THEN " + creditValue + @"
						ELSE 0.000
					END) AS Quarter1,
					SUM(CASE
						WHEN QUARTER(dh.CreationDate) = 2 AND Doctype.CashierFlow = 2 THEN " + creditValue+ @"
						WHEN QUARTER(dh.CreationDate) = 2 AND Doctype.CashierFlow = 1 THEN " + debitValue + @"
						ELSE 0.000
					END) AS Quarter2,
					SUM(CASE
						WHEN QUARTER(dh.CreationDate) = 3 AND Doctype.CashierFlow = 1 THEN " + debitValue + @"
						WHEN QUARTER(dh.CreationDate) = 3 AND Doctype.CashierFlow = 2 THEN " + creditValue + @"
						ELSE 0.000
					END) AS Quarter3,
					SUM(CASE
						WHEN QUARTER(dh.CreationDate) = 4 AND Doctype.CashierFlow = 1 THEN " + debitValue + @"
						WHEN QUARTER(dh.CreationDate) = 4 AND Doctype.CashierFlow = 2 THEN " + creditValue + @"
						ELSE 0.000
					END) AS Quarter4,";
                
            }

            // The replacement runs in every case, so the <<QUARTERS>> marker never reaches the
            // database.
            query.Sql = query.Sql.Replace("<<QUARTERS>>", quarters);
                
            return query;
        }

        /// <summary>
        /// Retorna os valores do Datatable para o tipo SummaryMapData.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<SummaryMapData> values = new List<SummaryMapData>();
            try
            {
                // When a row fails to convert, the exception stops the loop and is passed on to
                // the caller.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    if (data != null)
                    {
                        DataRow dr = data.Rows[i];
                        SummaryMapData summary = new SummaryMapData();

                        // Each field is copied only when its value is not DBNull, so a missing
                        // value leaves null for strings and 0 for numbers.
                        if (!dr.IsNull("EntityKeyId"))
                            summary.EntityKeyId = dr["EntityKeyId"].ToString();
                        if (!dr.IsNull("EntityDescription"))
                            summary.EntityDescription = dr["EntityDescription"].ToString();
                        if (!dr.IsNull("EntityVat"))
                            summary.EntityVat = dr["EntityVat"].ToString();
                        if (!dr.IsNull("EntityAddress"))
                            summary.EntityAddress = dr["EntityAddress"].ToString();
                        if (!dr.IsNull("EntityPostalCode"))
                            summary.EntityPostalCode = dr["EntityPostalCode"].ToString();
                        if (!dr.IsNull("EntityCity"))
                            summary.EntityCity = dr["EntityCity"].ToString();
                        // The query's EntityCountry column fills CountryISO, and Country is worked
                        // out from it.
                        if (!dr.IsNull("EntityCountry"))
                            summary.CountryISO = dr["EntityCountry"].ToString();
                        if (!dr.IsNull("CurrencyId"))
                            summary.CurrencyId = Convert.ToInt32(dr["CurrencyId"]);
                        if (!dr.IsNull("Total"))
                            summary.Total = Convert.ToDecimal(dr["Total"]);

                        // The quarter columns use IsNullOrNotExists because GetQuery leaves them
                        // out for country code 351. Their absence leaves the quarter properties at
                        // 0.
                        if (!dr.IsNullOrNotExists(nameof(SummaryMapData.Quarter1)))
                            summary.Quarter1 = Convert.ToDecimal(dr[nameof(SummaryMapData.Quarter1)]);
                        if (!dr.IsNullOrNotExists(nameof(SummaryMapData.Quarter2)))
                            summary.Quarter2 = Convert.ToDecimal(dr[nameof(SummaryMapData.Quarter2)]);
                        if (!dr.IsNullOrNotExists(nameof(SummaryMapData.Quarter3)))
                            summary.Quarter3 = Convert.ToDecimal(dr[nameof(SummaryMapData.Quarter3)]);
                        if (!dr.IsNullOrNotExists(nameof(SummaryMapData.Quarter4)))
                            summary.Quarter4 = Convert.ToDecimal(dr[nameof(SummaryMapData.Quarter4)]);

                        values.Add(summary);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            // Always non-null; a conversion error is passed on to the caller instead.
            return values;
        }

        /// <summary>
        /// Actualiza os dados da lista sem refrescar os valores a partir da base de dados.
        /// </summary>
        /// <param name="values"></param>
        public override void SetValues(IList values)
        {
            // The cast needs a List<SummaryMapData>; any other IList type throws
            // InvalidCastException here.
            _values = (List<SummaryMapData>)values;
        }

        ///<summary>
        /// ID do relatorio
        /// </summary>
        public override string ReportGuid
        {
            get
            {
                return "EA595083-10AA-418B-9050-2E65BE3D942D";
            }
        }
    }

                
    /// <summary>
    /// Views classe lógica para total de entidade por ano/mês
    /// </summary>
    public class TotalEntityByYearMonthData
    {
        /// <summary>
        /// One row per year, with twelve monthly amounts and a Total, each captioned through its
        /// own translation id.
        /// </summary>
        [DisplayNameLocalized(10346)]
        public int Year { get; set; }

        [DisplayNameLocalized(10356)]
        [AmountCellTemplate]
        public decimal Total_Jan { get; set; }

        [DisplayNameLocalized(10357)]
        [AmountCellTemplate]
        public decimal Total_Feb { get; set; }

        [DisplayNameLocalized(10358)]
        [AmountCellTemplate]
        public decimal Total_Mar { get; set; }

        [DisplayNameLocalized(10359)]
        [AmountCellTemplate]
        public decimal Total_Apr { get; set; }

        [DisplayNameLocalized(10360)]
        [AmountCellTemplate]
        public decimal Total_May { get; set; }

        [DisplayNameLocalized(10361)]
        [AmountCellTemplate]
        public decimal Total_Jun { get; set; }

        [DisplayNameLocalized(10362)]
        [AmountCellTemplate]
        public decimal Total_Jul { get; set; }

        [DisplayNameLocalized(10363)]
        [AmountCellTemplate]
        public decimal Total_Aug { get; set; }

        [DisplayNameLocalized(10364)]
        [AmountCellTemplate]
        public decimal Total_Set { get; set; }

        [DisplayNameLocalized(10365)]
        [AmountCellTemplate]
        public decimal Total_Oct { get; set; }

        [DisplayNameLocalized(10366)]
        [AmountCellTemplate]
        public decimal Total_Nov { get; set; }

        [DisplayNameLocalized(10367)]
        [AmountCellTemplate]
        public decimal Total_Dec { get; set; }

        /// <summary>
        /// Total has its own caption id, and nothing in this class works it out from the monthly
        /// values.
        /// </summary>
        [DisplayNameLocalized(35132)]
        [AmountCellTemplate]
        public decimal Total { get; set; }
    }
}
