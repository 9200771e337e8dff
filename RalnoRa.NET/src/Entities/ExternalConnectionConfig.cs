using Newtonsoft.Json;
using System;
using RalnoRa.Framework;
using System.Data.Common;
using System.Data.SqlClient;
using MySqlConnector;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Configuration of a external connection for a report.
    /// The external connection is used to execute de report.
    /// </summary>
    public class ExternalConnectionConfig : IConfig, IConfigExtended
    {
        #region Private Members

        string _guid;
        string _name;
        string _description;
        ExtConnType _connType;
        int _port;
        string _user;
        string _dbName;
        string _server;
        string _password;
        int _userId;
        PermissionTypes _permissionType;
        /// <summary>
        /// Defaults to SqlServer, so a freshly created or deserialized config without this field
        /// uses user/password login.
        /// </summary>
        private AuthenticationMode _authenticationMode = AuthenticationMode.SqlServer;

        #endregion

        #region Public Properties

        /// <summary>
        /// Identification number of the external connection.
        /// </summary>
        public string Guid { get { return _guid; } set { _guid = value; } }

        /// <summary>
        /// Name of the external connection.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Description of the external connection.
        /// </summary>
        public string Description { get { return _description; } set { _description = value; } }

        /// <summary>
        /// Type of the external connection. (SqlServer, MySql...)
        /// </summary>
        public ExtConnType ConnType { get { return _connType; } set { _connType = value; } }

        /// <summary>
        /// Port for the connection.
        /// </summary>
        public int Port { get { return _port; } set { _port = value; } }

        /// <summary>
        /// User for the connection.
        /// </summary>
        public string User { get { return _user; } set { _user = value; } }

        /// <summary>
        /// Database for the connection.
        /// </summary>
        public string DbName { get { return _dbName; } set { _dbName = value; } }

        /// <summary>
        /// Server for the connection.
        /// </summary>
        public string Server { get { return _server; } set { _server = value; } }

        /// <summary>
        /// Password for the connection.
        /// </summary>
        public string Password { get { return _password; } set { _password = value; } }

        /// <summary>
        /// Identification number of the configuration for the framework.
        /// </summary>
        public string Id { get { return "ExternalConnectionConfig"; } }

        /// <summary>
        /// Identification number of the current system user.
        /// </summary>
        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// String used in addition to the Id as key to the queue
        /// </summary>
        public string SecondaryId { get { return _guid; } }

        /// <summary>
        /// Type of the permission (CurrentUser, AllUsers).
        /// </summary>
        public PermissionTypes PermissionType
        {
            get { return _permissionType; }
            set { _permissionType = value; }
        }

        /// <summary>
        /// Authentication mode for the connection.
        /// </summary>
        public AuthenticationMode AuthenticationMode
        {
            get { return _authenticationMode; }
            set { _authenticationMode = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Serialize the configuration.
        /// </summary>
        /// <returns>The string representing the configuration.</returns>
        public string Serialize()
        {
            if (this != null)
                return JsonConvert.SerializeObject(this);
            else
                return "";
        }

        /// <summary>
        /// Deserialize the configuration.
        /// </summary>
        /// <param name="objectString">The string representing the configuration.</param>
        /// <returns>True, if the deserialization was correct.</returns>
        public bool Deserialize(string objectString)
        {

            bool result = false;
            ExternalConnectionConfig _externalConnectionConfig = null;

            // Any deserialization exception is swallowed and the method then returns false, since
            // the temporary object stays null.
            try
            {
                _externalConnectionConfig = JsonConvert.DeserializeObject<ExternalConnectionConfig>(objectString);
            }
            catch (Exception) { }

            // Only a successful parse overwrites fields; otherwise the instance is left as it was.
            if (_externalConnectionConfig != null)
            {
                this.Guid = _externalConnectionConfig.Guid;
                this.Name = _externalConnectionConfig.Name;
                this.Description = _externalConnectionConfig.Description;
                this.ConnType = _externalConnectionConfig.ConnType;
                this.DbName = _externalConnectionConfig.DbName;
                this.Server = _externalConnectionConfig.Server;
                this.User = _externalConnectionConfig.User;
                this.Port = _externalConnectionConfig.Port;
                this.Password = _externalConnectionConfig.Password;
                this.UserId = _externalConnectionConfig.UserId;
                this.PermissionType = _externalConnectionConfig.PermissionType;
                this.AuthenticationMode = _externalConnectionConfig.AuthenticationMode;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Creates the connection string for the connection.
        /// </summary>
        /// <returns>The string representing the connection string.</returns>
        public string GetConnectionString()
        {
            string connString = string.Empty;
            // Any connection type not handled below produces an empty string.
            if (this.ConnType == ExtConnType.MySQL)
            {
                // Values are inserted without escaping, so a ';' in a password or name would split
                // the string into extra keys. Example:
                // server=db1;port=3306;uid=u;pwd=p;database=sales;
                connString = string.Format("server={0};port={1};uid={2};pwd={3};database={4};", this.Server, this.Port, this.User, this.Password, this.DbName);
            }
            else if (this.ConnType == ExtConnType.SQLServer)
            {
                // AuthenticationMode is ignored here; this string always carries user id and
                // password. CreateConnection takes AuthenticationMode into account.
                connString = string.Format("user id={0};password={1};server={2};database={3};", this.User, this.Password, this.Server, this.DbName);
            }
            else if (this.ConnType == ExtConnType.Access)
            {
                // The provider is chosen by whether the operating system is 64-bit, not by whether
                // the process is.
                if (Environment.Is64BitOperatingSystem)
                    connString = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0}", this.DbName);
                else
                    connString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", this.DbName);
            }

            return connString;
        }

        /// <summary>
        /// Creates a connection to perform queries
        /// </summary>
        public DbConnection CreateConnection()
        {
            DbConnection rtn = null;
            // Returns null for Access and any other type, so callers must handle null. The
            // returned connection is not opened.
            if (this.ConnType == ExtConnType.MySQL)
            {
                rtn = new MySqlConnection(new MySqlConnectionStringBuilder { ["server"] = this.Server, ["port"] = this.Port, ["uid"] = this.User, ["pwd"] = this.Password, ["database"] = this.DbName }.ConnectionString);
            }
            else if (this.ConnType == ExtConnType.SQLServer)
            {
                var connString = string.Empty;
                // With Windows authentication, User and Password are left out of the string
                // entirely.
                if (this._authenticationMode == AuthenticationMode.WindowsAuthentication)
                    connString = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=SSPI", this.Server, this.DbName);
                else
                    connString = new SqlConnectionStringBuilder { ["Data Source"] = this.Server, ["Initial Catalog"] = this.DbName, ["User id"] = this.User, ["Password"] = this.Password }.ConnectionString;

                rtn = new SqlConnection(connString);
            }
            return rtn;
        }

        /// <summary>
        /// Clone object
        /// </summary>
        public ExternalConnectionConfig Clone()
        {
            // The copy is shallow, but every field is a string or value type, so the clone and
            // original are independent apart from shared immutable strings.
            return (ExternalConnectionConfig)MemberwiseClone();
        }

        #endregion
    }
}
