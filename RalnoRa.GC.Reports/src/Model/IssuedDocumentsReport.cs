/*
 * Defines the issued-documents report family: four thin subclasses that only pick a document type
 * and a report GUID for the shared generic base, plus a public-entities sales report that can push
 * selected documents to an online platform. For that report, BulkSubmitDocuments collects the
 * unsubmitted selected rows and asks for confirmation. It then registers a background process
 * whose worker calls SubmitInvoice once per document and logs each outcome, and Refresh runs when
 * the process completes. SubmitInvoice optionally exports a PDF through a layout chosen by
 * terminal print configuration or by GetDefaultLayout's fallback chain, then hands the document
 * and PDF path to the submission manager.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalnoRa.Utils;
using RalnoRa.Utils.BackgroundProcess;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Data;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(30044)]
    [ReportDataType(typeof(IssuedDocumentsData))]
    public class IssuedDocumentsReport : IssuedDocumentsReport<IssuedDocumentsData>
    {
        /// <summary>
        /// Passes -1 cast to EDocumentType rather than a named member; the three sibling reports
        /// below pass Sales, Purchases and Internal.
        /// </summary>
        public IssuedDocumentsReport() : base((EDocumentType)(-1))
        {
        }

        /// <summary>
        /// Fixed identifier of this report; each class in the file returns a distinct literal.
        /// </summary>
        public override string ReportGuid
        {
            get { return "66A516BC-85DF-44B4-A983-2095A51784AF"; }
        }
    }

    [ClassTranslation(31527)]
    [ReportDataType(typeof(IssuedSalesData))]
    public class IssuedSalesReport : IssuedDocumentsReport<IssuedSalesData>
    {
        public IssuedSalesReport() : base(EDocumentType.Sales)
        {
        }

        public override string ReportGuid
        {
            get { return "FC82430B-C7A4-40F0-A2EA-C9E06247BA75"; }
        }
    }

    [ClassTranslation(39131)]
    [ReportDataType(typeof(IssuedPurchasesData))]
    public class IssuedPurchasesReport : IssuedDocumentsReport<IssuedPurchasesData>
    {
        public IssuedPurchasesReport() : base(EDocumentType.Purchases)
        {
        }

        public override string ReportGuid
        {
            get { return "4E9F77C7-D272-48A8-BD4B-01ED36C6E72B"; }
        }
    }

    [ClassTranslation(39132)]
    [ReportDataType(typeof(IssuedStocksData))]
    public class IssuedStocksReport : IssuedDocumentsReport<IssuedStocksData>
    {
        public IssuedStocksReport() : base(EDocumentType.Internal)
        {
        }

        public override string ReportGuid
        {
            get { return "710E79D7-8B1D-462D-859A-CBA4773B8302"; }
        }
    }

    [ClassTranslation("Faturação ao Estado e Entidades Públicas")]
    [ReportDataType(typeof(PublicEntitiesIssuedSalesData))]
    public class PublicEntitiesIssuedSalesReport : IssuedDocumentsReport<PublicEntitiesIssuedSalesData>
    {
        /// <summary>
        /// Uses the base constructor overload that takes a bool instead of a document type.
        /// </summary>
        public PublicEntitiesIssuedSalesReport() : base(true)
        {
        }

        public override string ReportGuid
        {
            get { return "DF022BC7-8865-4C99-B579-42061C49FADE"; }
        }

        /// <summary>
        /// Extends the base row mapping with the submission flag; Field&lt;bool&gt; on a DBNull
        /// value throws, so the query must return a non-null WasSubmitted for every row.
        /// </summary>
        public override PublicEntitiesIssuedSalesData FillData(DataRow dr)
        {
            var data = base.FillData(dr);
            data.Submited = dr.Field<bool>("WasSubmitted");

            return data;
        }

        protected override void BulkSubmitDocuments(CommandParameter obj)
        {
            // The same literal names the registered process below and is matched here, so the two
            // must stay identical for the already-running check to see an earlier run.
            var processName = "Integração com plataforma online";
            var serverProcess = BackgroundProcessManager.Processes.FirstOrDefault(x => x.Process.Name == processName);
            if (serverProcess != null && serverProcess.Process.Status == ProcessStatus.Running)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, "Integrar com plataforma online", "Está a decorrer um processo de integração. Para poder executar novamente terá que esperar que o processo atual acabe.");
                return;
            }

            // Returns silently, with no message, when the report has no rows at all.
            if (Values == null || Values.Count == 0)
                return;

            var values = new List<DocumentIdentifier>();
            // Rows already flagged as submitted are left out, so re-selecting them never
            // resubmits; each remaining row becomes a type, series and number identifier.
            foreach (PublicEntitiesIssuedSalesData model in SelectedItems)
            {
                if (!model.Submited)
                    values.Add(new DocumentIdentifier(model.DocumentTypeId, model.Series, model.Number));
            }

            if (values.Count == 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, "Integrar com plataforma online", "Não existem documentos para submeter");
                return;
            }

            if (MessageDispatcher.Show(@"Pretende submeter os documentos selecionados na plataforma plataforma online?", "Integrar com plataforma online", MessageButton.YesNo) == MessageResult.Yes)
            {
                UpdateValuesWithVisibleData();

                if (values?.Count == 0)
                {
                    return;
                }

                // A second guard, after confirmation, that refuses to start while a differently
                // named process (looked up by translation) is running.
                if (BackgroundProcessManager.Processes.Any(x => x.Process.Name == Language.Translate(30115) &&
                                                            x.Process.Status == ProcessStatus.Running))
                {
                    MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(30506), Language.Translate(40304));
                    return;
                }

                // MaxProgress equals the document count so progress updates from the worker fill
                // the bar; cancellation and logging are enabled for the worker's per-document log
                // lines.
                var process = new BackgroundProcess()
                {
                    Name = processName,
                    Description = "Este processo executa a integração dos documentos emitidos ao estado ou entidades públicas na respectiva plataforma.",
                    MaxProgress = values.Count,
                    AllowCancelation = true,
                    AllowLog = true,
                    DoWork = this.SubmitInvoiceInBackground,
                    RunWorkerCompleted = this.SubmissionCompleted
                };

                BackgroundProcessManager.Register(process);
                // The identifier list becomes e.Argument in SubmitInvoiceInBackground.
                process.Start(values, true);
            }
        }

        /// <summary>
        /// Runs on the background process; layouts are loaded once and reused for every document
        /// rather than fetched per submission.
        /// </summary>
        private void SubmitInvoiceInBackground(object sender, ProcessEventArgs e)
        {
            var process = sender as BackgroundProcess;
            List<DocumentIdentifier> documentsToSubmit = (List<DocumentIdentifier>)e.Argument;
            var layouts = new LayoutProvider().GetAll(typeof(SalesDocument), true, true, true);

            for (int index = 0; index < documentsToSubmit.Count; index++)
            {
                var doc = documentsToSubmit[index];
                // After cancellation is requested the loop keeps running but skips every remaining
                // document, so nothing more is submitted, logged or reported as progress.
                if (e.CancellationPending)
                    continue;

                // SubmitInvoice catches its own exceptions, so one failing document is logged as
                // an error and the loop moves on to the next.
                var res = SubmitInvoice(doc, layouts);
                if (res.Success)
                {
                    process.AddLog(doc.StringIdentifier + " - Integrado com sucesso");
                }
                else
                {
                    process.AddLog(doc.StringIdentifier + $" - ERRO: {res.GetErrorMessage()}");
                }
                // Progress is reported with the zero-based index, so after the last of 5 documents
                // the value set is 4.
                process.UpdateCurrentProcessValue(index);
            }
        }

        /// <summary>
        /// Reloads the report so rows submitted in the background show their new flag.
        /// </summary>
        private void SubmissionCompleted(object sender, ProcessCompletedEventArgs e)
        {
            this.Refresh();
        }

        private FunctionResponse SubmitInvoice(DocumentIdentifier document, List<Layout> layouts)
        {
            // Starts as a success; every later step only appends errors, and the final submission
            // runs only while no error has been added.
            FunctionResponse res = new FunctionResponse(true);
            var salesProvider = new SalesDocumentProvider();
            SalesDocument doc = salesProvider.Get<SalesDocument>(document);
            string tempPdfUrl = null;

            try
            {
                if (!RalnoRa.Business.PublicEntitiesDocumentSubmissionManager.Config.DoNotAttachPdfFile)
                {
                    Layout layout = null;

                    // Terminal print configurations for this document type take priority; only the
                    // first match is used. With none, the layout comes from GetDefaultLayout's
                    // fallback chain.
                    var docPrintConfigs = IniFile.TerminalConfiguration.ListDocPrintConfig.ListPrintConfig.FindAll(x => x.DocId == doc.Type);
                    if (docPrintConfigs.Count == 0)
                    {
                        layout = GetDefaultLayout(layouts, doc.TypeEntity);
                    }
                    else
                    {
                        layout = new LayoutProvider().Get(docPrintConfigs[0].LayoutId);
                        // For a POS layout whose printer is "0", the shared terminal configuration
                        // entry is changed in place to the configured printer number when that
                        // number is positive.
                        if (layout != null && layout.ContentType == LayoutProjectType.POS && docPrintConfigs[0].Printer == "0" && IniFile.TerminalConfiguration.TerminalMisc.DokTotalPrinter > 0)
                        {
                            docPrintConfigs[0].Printer = IniFile.TerminalConfiguration.TerminalMisc.DokTotalPrinter.ToString();
                        }
                    }

                    if (layout != null)
                    {
                        // Ensures the layout is bound to SalesDocument and has its content loaded
                        // before export.
                        if (layout.EntityType == null)
                            layout.EntityType = typeof(SalesDocument);

                        if (layout.Content == null)
                            new LayoutProvider().FillContent(ref layout);

                        // Relative path built from type key, series id and number, for example
                        // type FT, series 5, number 12 gives tmpInvoices/FT_5_12.pdf.
                        tempPdfUrl = Path.Combine("tmpInvoices", $"{doc.TypeEntity.KeyId}_{doc.SeriesEntity.Id}_{doc.Number}.pdf");
                        var e = new SaleLayoutExportEventArgs(layout, doc, tempPdfUrl);
                        // Export happens through a global event; handlers signal failure by
                        // setting Cancel, which becomes an error and blocks the submission step.
                        GlobalVars.OnLayoutExportRequest(this, e);
                        if (e.Cancel)
                            res.AppendError(doc.DocumentIdentifier + " - não foi possível gerar o pdf");
                    }
                    else
                    {
                        res.AppendError(doc.DocumentIdentifier + " - layout inválido");
                    }
                }

                // When PDF attachment is disabled in configuration, tempPdfUrl is still null here
                // and the manager receives null as the PDF path.
                if (res.Success)
                {
                    Business.PublicEntitiesDocumentSubmissionManager manager = new Business.PublicEntitiesDocumentSubmissionManager();
                    res.Merge(manager.SubmitDocument(doc, tempPdfUrl));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into an error message, so this method returns
                // a failed response instead of throwing.
                Log.Write(ex);
                res.AppendError(ex.Message);
            }



            return res;
        }

        /// <summary>
        /// Picks a layout in three steps, each ignoring inactive layouts: the GUID stored on the
        /// document type, then the one marked default, then the first active one. Returns null for
        /// a null or empty list, or when every layout is inactive.
        /// </summary>
        private Layout GetDefaultLayout(List<Layout> layouts, XConfigDocumentsTypesBE doc)
        {
            Guid layoutId;
            Layout layout = null;

            if (layouts == null || layouts.Count == 0)
                return null;
            
            // An unparsable, empty or all-zero ReportLayout skips straight to the default-layout
            // search.
            if (Guid.TryParse(doc.ReportLayout, out layoutId) && layoutId != Guid.Empty)
                layout = layouts.FirstOrDefault(x => x.Guid == layoutId && !x.Inactive);

            if (layout == null)
                layout = layouts.FirstOrDefault(x => x.IsDefault && !x.Inactive);

            if (layout == null)
                layout = layouts.FirstOrDefault(x => !x.Inactive);

            return layout;
        }
    }
}
