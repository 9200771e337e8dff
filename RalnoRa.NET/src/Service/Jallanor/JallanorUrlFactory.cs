/*
 * Chooses the base address of the document service: the testing address when a debugger is
 * attached or forceTesting is set, otherwise the production one. Both addresses are read once,
 * when the class is first used.
 */
using System.Diagnostics;

namespace RalnoRa.Service.Jallanor {
    public static class JallanorUrlFactory {

        // The addresses are the application settings "JallanorTestingServiceUri" and
        // "JallanorServiceUri" when they are set.
        private static readonly string TestingBaseUrl = System.Configuration.ConfigurationManager.AppSettings["JallanorTestingServiceUri"] ?? "https://ppr-svc.feap.gov.pt/Doc.WebApi.Services/api";
        private static readonly string BaseUrl = System.Configuration.ConfigurationManager.AppSettings["JallanorServiceUri"] ?? "https://svc.feap.gov.pt/Doc.WebApi.Services/api";

        public static string MakeBaseUrl(bool forceTesting = false) {
            // The non-short-circuit | gives the same result as || here, since both sides are plain
            // booleans.
            if (Debugger.IsAttached | forceTesting) {
                return TestingBaseUrl;
            }
            return BaseUrl;
        }
    }


}
