/*
 * Builds a report that asks a series-communication web service for the document series registered
 * in a chosen date range, then compares each returned series with the application's own series
 * list and document counters. SetupParams creates four parameter groups. Refresh turns their
 * values into optional request filters, where a selection of 0 or "0" leaves that filter unset.
 * GetValuesFromSeriesInfo maps the response into SeriesInfoData rows, each tagged with a
 * validation message and a SerieCommunicationState. The "Verificar Séries" menu action writes the
 * service's state and validation code into the counters behind NeedUpdate rows and then refreshes,
 * relying on the _counters cache that GetValuesFromSeriesInfo loads.
 */
namespace RalnoRa.GC.Reports.Model
{
    using System;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Framework;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using RalnoRa.Utils;
    using System.Collections.ObjectModel;
    using RalnoRa.Utils.Localization;
    using RalnoRa.GC.Reports.Utils;

    /// <summary>
    /// ReportDataType names SeriesInfoData, the same type that ValuesType returns and that the
    /// constructor reads to build Columns.
    /// </summary>
    [ClassTranslation("Comunicação de Séries")]
    [ReportDataType(typeof(SeriesInfoData))]
    public class ConsultCommunicationSeriesReport : ReportBase
    {
        /// <summary>
        /// Used only to fill the _counters cache; RectifyCounters saves through its own provider
        /// instance.
        /// </summary>
        private DocumentCounterProvider _counterProvider;
        /// <summary>
        /// All counters, loaded with GetAll(false) on the first non-empty response and never
        /// reloaded while non-null. Later refreshes and RectifyCounters reuse this same list.
        /// </summary>
        private List<XConfigDocumentsCountersBE> _counters;
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Natures carrying an ATCUD key, loaded lazily on first use and reused for every later
        /// mapping.
        /// </summary>
        private List<DocumentNature> _natures;

        /// <summary>
        /// Sent as the registration-date range of the request. The defaults cover the month before
        /// today up to today.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Holds a series Id, where 0 is the "all series" entry that Refresh leaves out of the
        /// request.
        /// </summary>
        private ReportParameterList<int> _series;
        private ReportParameterList<string> _codDocTypes;
        private ReportParameterList<string> _serieState;
        private ReportParameterList<string> _communicationMethod;


        /// <summary>
        /// Rows shown by the report. Each successful Refresh or a SetValues call replaces the whole
        /// list; rows are never appended.
        /// </summary>
        private List<SeriesInfoData> _values = new List<SeriesInfoData>();

        public ConsultCommunicationSeriesReport()
        {
            this._counterProvider = new DocumentCounterProvider();
            this._columns = RalnoRa.Utils.Extensions.GetColumns(typeof(SeriesInfoData));
            // SetupParams reads the global series and document-type lists, so those must already
            // be populated when the report is constructed.
            this.SetupParams();
        }

        /// <summary>
        /// Setup the parameters used for the report state window.
        /// </summary>
        private void SetupParams()
        {
            // The initial date defaults to one month before today.
            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };
            this._finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };
            this.ParameterGroups.Add((new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate } }));

            this._series = new ReportParameterList<int>();
            this._series.Name = "SerieId";
            this._series.Caption = Language.Translate(37875);
            // Entry 0 stands for every series; the real entries are the Ids and descriptions from
            // GlobalListXConfigDocumentsSeries.
            this._series.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
            this._series.ParamHolder = "@serieId";
            foreach (var sd in GlobalVars.GlobalListXConfigDocumentsSeries)
            {
                this._series.ValueList.Add(new KeyValuePair<int, string>(sd.Id, sd.Description));
            }

            this._codDocTypes = new ReportParameterList<string>();
            this._codDocTypes.Name = "CodDocTypes";
            this._codDocTypes.Caption = "T. de Documento:";
            this._codDocTypes.ValueList.Add(new KeyValuePair<string, string>("0", "(Todos)"));
            this._codDocTypes.ParamHolder = "@codDocTypes";
            this._codDocTypes.Value = "0";

            // Only sales-invoice natures that carry an ATKeyId become choices, because that key is
            // what Refresh sends as TipoDocField. A missing SalesInvoice entry would make
            // FirstOrDefault return null and throw here.
            foreach (var a in GlobalVars.GlobalListDocumentTypes2.FirstOrDefault(x => x.Id == EDocumentType.SalesInvoice).DocumentNatures)
            {
                if (!string.IsNullOrEmpty(a.ATKeyId))
                {
                    this._codDocTypes.ValueList.Add(new KeyValuePair<string, string>(a.ATKeyId, a.Description));
                }
            }
            this._codDocTypes.ValueList.Add(new KeyValuePair<string, string>("RG", Language.Translate(30040)));

            this.ParameterGroups.Add((new ReportParameterGroup("Informação") { Parameters = new List<ReportParameter>(2) { _series, _codDocTypes } }));

            this._serieState = new ReportParameterList<string>();
            this._serieState.Name = "SerieState";
            this._serieState.Caption = "Estado:";
            this._serieState.ValueList.Add(new KeyValuePair<string, string>("0", "(Todos)"));
            this._serieState.ParamHolder = "@serieState";
            this._serieState.Value = "0";

            // These are the same single letters that GetValuesFromSeriesInfo compares with
            // ATSeriesState and that RectifyCounters writes back.
            this._serieState.ValueList.Add(new KeyValuePair<string, string>("A", "Ativa"));
            this._serieState.ValueList.Add(new KeyValuePair<string, string>("N", "Anulada"));
            this._serieState.ValueList.Add(new KeyValuePair<string, string>("F", "Finalizada"));

            this._communicationMethod = new ReportParameterList<string>();
            this._communicationMethod.Name = "CommunicationMethod";
            this._communicationMethod.Caption = "M. Comunicação:";
            this._communicationMethod.ValueList.Add(new KeyValuePair<string, string>("0", "(Todos)"));
            this._communicationMethod.ParamHolder = "@communicationMethod";
            this._communicationMethod.Value = "0";

            // The selected code is sent unchanged as MeioProcessamentoField.
            this._communicationMethod.ValueList.Add(new KeyValuePair<string, string>("PI", "Programa Informático"));
            this._communicationMethod.ValueList.Add(new KeyValuePair<string, string>("PF", "Portal das Finanças"));
            this._communicationMethod.ValueList.Add(new KeyValuePair<string, string>("OM", "Outros Meios Eletrónicos"));

            this.ParameterGroups.Add((new ReportParameterGroup("Comunicação") { Parameters = new List<ReportParameter>(2) { _serieState, _communicationMethod } }));

        }

        /// <summary>
        /// Produces exactly one row per service record, in the same order. A null or empty array
        /// returns an empty list and leaves the caches unloaded.
        /// </summary>
        private List<SeriesInfoData> GetValuesFromSeriesInfo(SeriesInfo[] infoSerie)
        {
            List<SeriesInfoData> sids = new List<SeriesInfoData>();
            if (infoSerie != null && infoSerie.Length > 0)
            {
                // The counters are loaded only once a non-empty response needs them.
                if (_counters == null)
                {
                    _counters = this._counterProvider.GetAll(false);
                }

                SeriesInfoData sid = new SeriesInfoData();
                if (this._natures == null)
                {
                    this._natures = DocumentNature.GetATCUDDocumentNatureList();
                }
                for (int i = 0; i < infoSerie.Length; i++)
                {
                    sid = new SeriesInfoData();
                    sid.Serie = infoSerie[i].Serie;
                    sid.TipoSerie = infoSerie[i].TipoSerie;
                    sid.ClasseDoc = infoSerie[i].ClasseDoc;
                    sid.TipoDoc = infoSerie[i].TipoDoc;
                    sid.NumInicialSeq = infoSerie[i].NumInicialSeq;
                    sid.NumFinalSeq = infoSerie[i].NumFinalSeq;
                    sid.DataInicioPrevUtiliz = infoSerie[i].DataInicioPrevUtiliz;
                    sid.SeqUltimoDocEmitido = infoSerie[i].SeqUltimoDocEmitido;
                    sid.MeioProcessamento = infoSerie[i].MeioProcessamento;
                    sid.NumCertSWFatur = infoSerie[i].NumCertSWFatur;
                    sid.CodValidacaoSerie = infoSerie[i].CodValidacaoSerie;
                    sid.DataRegisto = infoSerie[i].DataRegisto;
                    sid.Estado = infoSerie[i].Estado;
                    sid.MotivoEstado = infoSerie[i].MotivoEstado;
                    sid.Justificacao = infoSerie[i].Justificacao;
                    sid.DataEstado = infoSerie[i].DataEstado;
                    sid.NIFComunicou = infoSerie[i].NIFComunicou;

                    // A series matches when its Id's string form equals the service's Serie text.
                    // For example, "12" matches Id 12, but "012" matches nothing and ends in the
                    // "não existe" branch.
                    XConfigDocumentsSeriesBE serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(y => y.Id.ToString().Equals(sid.Serie));
                    if (serie != null)
                    {
                        // Natures are matched by ATKeyId against the service's TipoDoc, so one
                        // TipoDoc can map to several natures.
                        List<DocumentNature> naturesList = this._natures.Where(y => y.ATKeyId == sid.TipoDoc).ToList();

                        if (naturesList != null && naturesList.Count > 0)
                        {
                            // Each nature overwrites the row's document type, message and state,
                            // so when there are several natures the last one processed decides the
                            // result.
                            foreach (var nature in naturesList)
                            {

                                // A counter qualifies only if it belongs to this series, has this
                                // nature's KeyId as its InvoiceType and already holds a
                                // DocumentSeriesId.
                                XConfigDocumentsCountersBE counter = this._counters.FirstOrDefault(t => t.SerieId.ToString().Equals(sid.Serie) && (t.InvoiceType == nature.KeyId) && !string.IsNullOrEmpty(t.DocumentSeriesId));
                                if (counter != null)
                                {
                                    sid.DocumentTypeId = counter.DocumentId;
                                    sid.DocumentTypeKeyId = counter.DocumentTypeKeyId;
                                    // ATSeriesState is cast to char and compared as a one-letter
                                    // string. A counter in state 'A' against an Estado of "N"
                                    // gives NeedUpdate. The state is checked before the validation
                                    // code, so a row with both mismatches reports only the state
                                    // error.
                                    if ((((char)counter.ATSeriesState)).ToString() != sid.Estado)
                                    {
                                        sid.ValidationSerie = "Erro - Estado da série na aplicação diferente da AT.";
                                        sid.State = SerieCommunicationState.NeedUpdate;
                                    }
                                    else if (counter.DocumentSeriesId != sid.CodValidacaoSerie)
                                    {
                                        sid.ValidationSerie = "Erro - Código da série na aplicação diferente da AT.";
                                        sid.State = SerieCommunicationState.NeedUpdate;
                                    }
                                    else
                                    {
                                        sid.ValidationSerie = "Série bem comunicada.";
                                        sid.State = SerieCommunicationState.Sucess;
                                    }
                                }
                                else // na aplicação não consta aquela série, verificar se o numero de natureza é apenas 1 e se encontra na aplicação como o outro tipo de documento
                                {
                                    // No matching counter holds a DocumentSeriesId, so the search
                                    // is repeated without that condition. Only when exactly one
                                    // counter and exactly one nature are found does the row become
                                    // NeedUpdate; any other count, zero counters included, gives
                                    // the NotUpdatable message.
                                    List<XConfigDocumentsCountersBE> countersM = this._counters.Where(t => t.SerieId.ToString().Equals(sid.Serie) && (t.InvoiceType == nature.KeyId)).ToList();
                                    if (countersM != null && countersM.Count == 1 && naturesList.Count == 1)
                                    {
                                        // RectifyCounters later uses DocumentTypeId, together with
                                        // the series, to find this counter again.
                                        sid.DocumentTypeId = countersM[0].DocumentId;
                                        sid.DocumentTypeKeyId = countersM[0].DocumentTypeKeyId;
                                        sid.ValidationSerie = "Erro - Série mal sincronizada.";
                                        sid.State = SerieCommunicationState.NeedUpdate;
                                    }
                                    else
                                    {
                                        sid.ValidationSerie = "Erro - Série mal sincronizada. (Existem 2 naturezas)";
                                        sid.State = SerieCommunicationState.NotUpdatable;
                                    }

                                }
                            }
                        }
                        else
                        {
                            // No cached nature has an ATKeyId equal to TipoDoc, so no counter can
                            // be linked to this row.
                            sid.ValidationSerie = "Erro - ATKeyId não encontrado na aplicação.";
                            sid.State = SerieCommunicationState.NotUpdatable;
                        }


                    }
                    else
                    {
                        // The series is missing from the application, so the row cannot be
                        // rectified.
                        sid.ValidationSerie = "Erro - Série '" + sid.Serie + "' não existe na aplicação.";
                        sid.State = SerieCommunicationState.NotUpdatable;
                    }
                    sids.Add(sid);
                }
            }

            return sids;
        }

        /// <summary>
        /// Metodo que retorna o Nome do Relatorio
        /// </summary>
        public override string Name
        {
            get
            {
                return "Comunicação de Séries";
            }
        }

        #region Métodos/Propriedades abstractos

        /// <summary>
        /// Metodo que retorna a lista de Valores selecionados do relatorio
        /// </summary>
        public override IList Values
        {
            get
            {
                // Returns the live list rather than a copy.
                return this._values;
            }
        }

        /// <summary>
        /// Metodo que retorna o Gerador de colunas.
        /// </summary>
        public override string ColumnGenerator
        {
            get
            {
                return ("columnGeneratorStyleWithWidth");
            }
        }

        /// <summary>
        /// Metodo que retorna o tipo de valores selecionados
        /// </summary>
        public override Type ValuesType
        {
            get
            {
                return typeof(SeriesInfoData);
            }
        }

        /// <summary>
        /// Metodo que retorna as colunas do relatorio.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return this._columns;
            }
        }

        /// <summary>
        /// Metodo que processa os dados do relatorio
        /// </summary>
        public override void Refresh()
        {
            try
            {
                SeriesCommunicationWebService serviceObj = new SeriesCommunicationWebService();
                ConsultSeriesRequest requestObj = new ConsultSeriesRequest();
                // The date range is always sent. Each of the other filters is set only when its
                // selection differs from the "all" value.
                requestObj.DataRegistoDeField = this._initialDate.Value;
                requestObj.DataRegistoAteField = this._finalDate.Value;

                if (this._series.Value != 0)
                {
                    requestObj.SerieField = this._series.Value.ToString();
                }
                if (this._codDocTypes.Value != "0")
                {
                    requestObj.TipoDocField = this._codDocTypes.Value;
                }
                if (this._serieState.Value != "0")
                {
                    requestObj.EstadoField = this._serieState.Value;
                }
                if (this._communicationMethod.Value != "0")
                {
                    requestObj.MeioProcessamentoField = this._communicationMethod.Value;
                }

                // "2002" is the only result code handled as success. Any other code shows the
                // service's message and returns before _values is replaced or ReportRefreshed is
                // raised, so the previous rows stay in place.
                ConsultSeriesCommunicationResp response = serviceObj.ConsultOperation(requestObj);
                if (response.InfoResultOper.CodResultOper == "2002")
                {
                    this._values = this.GetValuesFromSeriesInfo(response.InfoSerie);
                }
                else
                {
                    MessageDispatcher.ViewMessage(ViewMessageImage.Error, "Atenção", response.InfoResultOper.MsgResultOper);
                    return;
                }

                // The event is raised only after a successful mapping.
                if (this.ReportRefreshed != null)
                {
                    this.ReportRefreshed(this, EventArgs.Empty);
                }

            }
            catch (Exception e)
            {
                // Exceptions from the service call or the mapping are shown as a message and not
                // rethrown, and ReportRefreshed is not raised.
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, "Atenção", e.Message);
            }
        }

        /// <summary>
        /// Metodo que trata da query
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Data comes from the web service in Refresh, so the query is empty.
            return new ReportQuery();
        }

        /// <summary>
        /// Returns an empty list for the same reason, whatever the table holds.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            return new List<SeriesInfoData>();
        }

        /// <summary>
        /// Metodo que seta o valor a ser mostrado.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The cast requires a List<SeriesInfoData>; any other IList implementation throws
            // InvalidCastException.
            this._values = (List<SeriesInfoData>)values;
        }
        #endregion

        #region MenuOptions
        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup menuOptions = new MenuGroup("ComunicationSeriesReportOptions", Language.Translate(4185));

            // The button calls RectifyCounters with an empty CommandParameter.
            menuOptions.AppendMenuButton(viewId, "RectifyCounters", "Verificar Séries", new CommandParameter(""), "16x16/ok.png", "32x32/ok.png", this.RectifyCounters);

            return menuOptions;
        }

        private void RectifyCounters(CommandParameter obj)
        {
            // Proceeds only when at least one row is NeedUpdate; otherwise it just reports that
            // there is nothing to check.
            if (this._values != null && this._values.Count > 0 && this._values.FirstOrDefault(x => x.State == SerieCommunicationState.NeedUpdate) != null)
            {
                // The confirmation defaults to Yes; any other answer stops before any counter
                // changes.
                if (MessageDispatcher.Show("Pretende atualizar as séries existentes de acordo com a informação existente na AT?", "Verificar séries",
                    MessageButton.YesNo, MessageImage.Question, MessageResult.Yes) != MessageResult.Yes)
                {
                    return;
                }
                var cancel = MessageDispatcher.ShowWaitingDialog("A verificar séries...", true);
                try
                {
                    // Only NeedUpdate rows are processed; Sucess and NotUpdatable rows are left
                    // untouched.
                    List<SeriesInfoData> seriesToUpdate = this._values.Where(x => x.State == SerieCommunicationState.NeedUpdate).ToList();
                    DocumentCounterProvider counterP = new DocumentCounterProvider();
                    XConfigDocumentsCountersBE counter;
                    foreach (var sid in seriesToUpdate)
                    {

                        // The counter is found by series and by the DocumentTypeId recorded during
                        // classification.
                        counter = this._counters.FirstOrDefault(t => t.SerieId.ToString().Equals(sid.Serie) && t.DocumentId == sid.DocumentTypeId);
                        if (counter != null)
                        {
                            var serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id.ToString() == sid.Serie);
                            if (serie != null)
                            {
                                // A counter is updated only when the certificate number from the
                                // service equals the series' CertificationNumber as text.
                                // Otherwise the row is skipped without any message.
                                if (sid.NumCertSWFatur == serie.CertificationNumber.ToString())
                                {
                                    // An Estado other than A, N or F leaves ATSeriesState
                                    // unchanged, yet DocumentSeriesId is still overwritten below.
                                    switch (sid.Estado)
                                    {
                                        case "A":
                                            counter.ATSeriesState = (SeriesCommunicationState)Convert.ToChar("A");
                                            break;
                                        case "N":
                                            counter.ATSeriesState = (SeriesCommunicationState)Convert.ToChar("N");
                                            break;
                                        case "F":
                                            counter.ATSeriesState = (SeriesCommunicationState)Convert.ToChar("F");
                                            break;
                                    }
                                    counter.DocumentSeriesId = sid.CodValidacaoSerie;
                                    // The second argument is true only for a counter whose Id is
                                    // 0. The saved counter is then passed to
                                    // DataOperationsManager.OnUpdate.
                                    counterP.Save(counter, counter.Id == 0);
                                    DataOperationsManager.OnUpdate(counter);
                                }
                            }
                        }
                    }
                    // After every row is processed, the dialog closes and Refresh queries the
                    // service again, so the rows are reclassified against the updated counters
                    // before the success message appears.
                    cancel.Cancel();
                    Refresh();
                    MessageDispatcher.ViewMessage("Verificar Séries", "Séries verificadas com successo.");
                }
                catch (Exception e)
                {
                    // On failure the error is logged and the dialog is closed, with no message and
                    // no refresh. Counters saved earlier in the loop are not reverted here.
                    Log.Write(e);
                    cancel.Cancel();
                }

            }
            else
            {
                // Also reached when _values is null or empty.
                MessageDispatcher.ViewMessage("Verificar Séries", "Não existem séries a serem verificadas.");
            }
        }
        #endregion
    }
}
