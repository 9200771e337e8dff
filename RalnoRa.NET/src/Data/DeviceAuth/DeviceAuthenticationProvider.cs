using System;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Entities.DeviceAuth;
using RalnoRa.Utils;

namespace RalnoRa.Data.DeviceAuth
{
    /// <summary>
    /// The mobile devices allowed to talk to this program: the DevicesConfig stored in the Config
    /// table (Id DEVICESCONFIG), each device with its token.
    /// </summary>
    public class DeviceAuthenticationProvider
    {
        private readonly DbUniversal _currentDb;

        /// <summary>
        /// A null context uses the current database.
        /// </summary>
        public DeviceAuthenticationProvider(DbUniversal context)
        {
            _currentDb = context ?? Db.CurrentDatabase;
        }

        /// <summary>
        /// True when a device with this token is registered.
        /// </summary>
        public static bool IsValid(string token)
        {
            try
            {
                return new DeviceAuthenticationProvider(null).Get(token) != null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// The registered device with this token, or null (also for an empty token).
        /// </summary>
        public DeviceAuthentication Get(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            var config = new DevicesConfig();
            if (!new ConfigProvider(_currentDb).Get(config) || config.Devices == null)
            {
                return null;
            }
            return config.Devices.FirstOrDefault(d => d != null && d.Token == token);
        }
    }
}
