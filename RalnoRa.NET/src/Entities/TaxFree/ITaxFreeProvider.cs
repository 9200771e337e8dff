/*
 * Plug-in contract for a tax-free provider. It validates and issues tax-free for either a
 * SalesDocument or a header with detail lines, creates and shows its settings, and offers summary
 * menu options.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;

namespace RalnoRa.Entities.TaxFree
{
    public interface ITaxFreeProvider
    {
        string Name { get; }
        Uri Icon { get; }
        IConfig NewSettingsInstance();
        FunctionResponse Validate(SalesDocument document, TaxFreeSettings settings);
        FunctionResponse Validate(DocumentHeaderBE document, List<DocumentBodyBE> details, TaxFreeSettings settings);

        void IssueTaxFree(SalesDocument document, IConfig settings);
        void IssueTaxFree(DocumentHeaderBE document, List<DocumentBodyBE> details, IConfig settings);

        /// <summary>
        /// summaryData is passed by ref, so the provider may replace the caller's instance.
        /// </summary>
        void InitializeSummaryData(IConfig settings, ref TaxFreeSummaryData summaryData);
        bool ShowSettings(TaxFreeSettings settings);

        List<MenuButton> TaxFreeSummaryOptions { get; }
    }
}
