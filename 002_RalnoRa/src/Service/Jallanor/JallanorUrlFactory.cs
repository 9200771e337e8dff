using System.Diagnostics;

namespace RalnoRa.Service.Jallanor {
    public static class JallanorUrlFactory {

        private const string TestingBaseUrl = "https://ppr-svc.feap.gov.pt/Doc.WebApi.Services/api";
        private const string BaseUrl = "https://svc.feap.gov.pt/Doc.WebApi.Services/api";

        public static string MakeBaseUrl(bool forceTesting = false) {
            if (Debugger.IsAttached | forceTesting) {
                return TestingBaseUrl;
            }
            return BaseUrl;
        }
    }


}
