/*
 * Branding contract marked InheritedExport, so MEF exports every implementing class as IBranding.
 * It supplies the app id, company and product names, setup defaults, a demo package and a base
 * URL.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using RalnoRa.Utils;
using RalnoRa.Utils.Demo;

namespace RalnoRa.Extendable_Interfaces
{
    [InheritedExport(typeof(IBranding))]
    public interface IBranding
    {
        Int32 AppId { get; }
        String FullLegalCompanyName { get; }
        String ShortCompanyName { get; }
        String ProductPrefix { get; }
        String OrdersProductName { get; }
        String DefaultPassword { get; }
        String DefaultDbName { get; }
        String DefaultSetupLanguage { get; }
        String DefaultDemoLicenseFileName { get; }
        String DefaultDemoFolder { get; }
        BusinessModel DefaultBusinessModel { get; }
        String DefaultBusinessModelDescription { get; }
        DemoPackage CustomDemoPackage { get; }
        /// <summary>
        /// Feature support is checked by numeric feature id rather than by a fixed list of
        /// properties.
        /// </summary>
        Boolean IncludesFeature(Int32 featureId);

        String TaltaNexBaseUrl { get; }
    }
}
