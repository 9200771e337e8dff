/*
 * Holds compile-time string constants: relative service paths, each starting with a slash, and
 * bare parameter keys without one. Being const, each value is copied into every assembly that
 * references it, so changing a value needs those assemblies rebuilt.
 */
namespace RalnoRa.Business.MyXDServiceInterface
{
    public static class XDSvcPath
    {
        public const string LICENSE_DATA_SVC_PATH = "/licensedata";
        /// <summary>
        /// Written as a full literal rather than built from LICENSE_DATA_SVC_PATH, so editing that
        /// base path leaves this one unchanged.
        /// </summary>
        public const string LICENSE_DATA_ALL_SVC_PATH = "/licensedata/all";
        public const string APPLICATION_DATA_SVC_PATH = "/applicationdata";
        public const string APPLICATION_DATA_LAST_MOBILE_SYNC_SVC_PATH = "/applicationdata/lastMobileSync";
        public const string APPLICATION_DATA_MYXD_PASSWORD_SVC_PATH = "/applicationdata/myXDPassword";
        public const string BOOT_DATA_SVC_PATH = "/bootdata";
        public const string USED_MODULES_SVC_PATH = "/usedmodules";
        public const string BLACKLIST_SVC_PATH = "/blacklist";
        public const string USER_SVC_PATH = "/user";
        public const string TEST_SVC_PATH = "/hello";
        public const string MOBILE_CONFIGURATION_SVC_PATH = "/mobileconfig";
        public const string MOBILE_CREDENTIAL_SVC_PATH = "/myxdcredentials";
        public const string MYXD_UPDATER_SVC_PATH = "/hostupdater";
        public const string PLUGIN_AUTHORIZATION_SVC_PATH = "/pluginauth";
        public const string POS_ID_SVC_PATH = "/posid";
        public const string CUSTOMER_LOG_SVC_PATH = "/customerlog";
        public const string BILLING_SVC_PATH = "/billing";
        public const string UTILIZATION_LOG_SVC_PATH = "/utilizationlog";
        public const string TOKEN_PATH = "/oauth/token";

        /// <summary>
        /// Parameter keys, unlike the paths above, carry no leading slash; each constant's value,
        /// not its name, is the key text.
        /// </summary>
        public const string ID_PARAMETER = "id";
        public const string PASSWORD_PARAMETER = "password";
        public const string USERNAME_PARAMETER = "username";
        public const string APP_TYPE_PARAMETER = "searchText";
        public const string HASH_PARAMETER = "hash";

        /// <summary>
        /// These repeat the /myxdcredentials prefix of MOBILE_CREDENTIAL_SVC_PATH as literals, so
        /// both must be edited together to move that service.
        /// </summary>
        public const string MOBILE_CREDENTIALS_MATCH_PATH = "/myxdcredentials/match";
        public const string MOBILE_CREDENTIALS_MATCH_ACTIVE_PATH = "/myxdcredentials/matchActive";
        public const string MOBILE_CREDENTIALS_SEARCH_PATH = "/myxdcredentials/search/findByUsernameAndAppId";

        public const string SAT_AC_SIGNATURE_SVC_PATH = "/sat/signature";

    }
}
