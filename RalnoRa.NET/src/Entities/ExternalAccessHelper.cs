/*
 * Validates external-server connection settings for data-binding UIs through IDataErrorInfo. The
 * properties are plain get/set storage. Error reports the first failing check for the whole
 * object, and the string indexer reports the check for one named property. Messages come from
 * Language.Translate by numeric id, and an empty string means no error.
 */
using System.ComponentModel;

using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Helper for data handle
    /// </summary>
    public class ExternalAccessHelper : IDataErrorInfo
    {
        # region Members

        /// <summary>
        /// Port must be greater than zero to pass validation, so the default 0 fails both Error and
        /// the Port column check.
        /// </summary>
        private int _port;
        private string _db;
        private string _server;
        private string _pass;
        private string _userServer;
        private string _passServer;

        # endregion

        # region Public Properties

        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        public string DB
        {
            get
            {
                return _db;
            }
            set
            {
                _db = value;
            }
        }

        public string Pass
        {
            get
            {
                return _pass;
            }
            set
            {
                _pass = value;
            }
        }

        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
            }
        }

        public string UserServer
        {
            get
            {
                return _userServer;
            }
            set
            {
                _userServer = value;
            }
        }

        public string PassServer
        {
            get
            {
                return _passServer;
            }
            set
            {
                _passServer = value;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: Server, Port, UserServer, PassServer, DB. The else-if chain
        /// stops at the first failure, so with Server empty and Port 0 only the Server message is
        /// returned. Pass is not checked here.
        /// </summary>
        public string Error
        {
            get
            {
                var errorMessage = string.Empty;

                // string.IsNullOrEmpty treats null and "" alike, but a server name of only spaces
                // passes.
                if (string.IsNullOrEmpty(_server))
                    errorMessage = Language.Translate(37900);
                else if (_port <= 0)
                    errorMessage = Language.Translate(37901);
                else if (string.IsNullOrEmpty(_userServer))
                    errorMessage = Language.Translate(37902);
                else if (string.IsNullOrEmpty(_passServer))
                    errorMessage = Language.Translate(37906);
                else if (string.IsNullOrEmpty(_db))
                    errorMessage = Language.Translate(37904);

                return errorMessage;
            }
        }

        /// <summary>
        /// Returns the message for one property name, matched case-sensitively against the property
        /// names in the switch. Any other name, Pass included, falls through the switch and yields
        /// an empty string, meaning valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var errorMessage = string.Empty;

                switch (columnName)
                { 
                    case (("Server")):
                        if (string.IsNullOrEmpty(_server))
                            errorMessage = Language.Translate(37900);
                        break;

                    case (("Port")):
                        // Zero and negative ports both fail; for example, Port = -1 gives the same
                        // message as Port = 0.
                        if (_port <= 0)
                            errorMessage = Language.Translate(37901);
                        break;

                    case (("UserServer")):
                        if (string.IsNullOrEmpty(_userServer))
                            errorMessage = Language.Translate(37902);
                        break;

                    case (("PassServer")):
                        if (string.IsNullOrEmpty(_passServer))
                            errorMessage = Language.Translate(37903);
                        break;

                    case (("DB")):
                        if (string.IsNullOrEmpty(_db))
                            errorMessage = Language.Translate(37904);
                        break;
                }

                return errorMessage;
            }
        }

        # endregion
    }
}
