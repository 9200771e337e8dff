/*
 * Keeps credential records in an in-memory config that ConfigProvider loads once in the
 * constructor, and writes the whole config back after each change. Lookups scan the list in order
 * and return the first match or null. Save treats device-backed connection types apart from the
 * rest: a new device record replaces any stored one for the same device, while other types are
 * inserted or updated by CredentialId.
 */
#region

using System;
using System.Collections.Generic;
using RalnoRa.Entities;

#endregion

namespace RalnoRa.Data
{
    public class MyXDCredentialsProvider : IEntityProvider<MyXDCredentials>, IEntityProvider<MyXDCredentials, string>
    {
        /// <summary>
        /// The single in-memory copy that every lookup reads and every change edits; it is
        /// persisted only when configProvider.Save is called.
        /// </summary>
        private MyXDCredentialsConfig config;

        private ConfigProvider configProvider;

        public MyXDCredentialsProvider()
        {
            config = new MyXDCredentialsConfig();
            configProvider = new ConfigProvider();

            // If no stored config can be loaded, the freshly built default is written out so later
            // loads find one.
            if (!configProvider.Get(config))
            {
                configProvider.Save(config);
            }
        }

        #region IEntityProvider<MyXDCredentials,string> Members

        public bool Delete(MyXDCredentials Entity)
        {
            return Delete(Entity.CredentialId);
        }

        /// <summary>
        /// Removes only the first record with a matching id and saves at once; returning straight
        /// after Remove stops the enumeration over the changed list. With no match it returns false
        /// and saves nothing.
        /// </summary>
        public bool Delete(string credentialId)
        {
            foreach (var credentials in config.Credentials)
            {
                if (credentials.CredentialId == credentialId)
                {
                    config.Credentials.Remove(credentials);
                    configProvider.Save(config);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region IEntityProvider<MyXDCredentials> Members

        public void Fill(MyXDCredentials Entity)
        {
            throw new NotImplementedException();
        }

        public MyXDCredentials Get(string credentialId)
        {
            foreach (var credentials in config.Credentials)
            {
                if (credentials.CredentialId == credentialId)
                {
                    return credentials;
                }
            }
            return null;
        }

        /// <summary>
        /// With several records of one type, the earliest in the list wins.
        /// </summary>
        public MyXDCredentials GetOfType(SmartConnectionType type)
        {
            foreach (var credentials in config.Credentials)
            {
                if (credentials.Type == type)
                {
                    return credentials;
                }
            }
            return null;
        }

        /// <summary>
        /// A record counts as free when it is bound to this terminal and not Active; the result is
        /// empty when none match.
        /// </summary>
        public List<MyXDCredentials> GetFreeCredentialsForTerminal(int terminalId)
        {
            var list = new List<MyXDCredentials>();
            foreach (var credentials in config.Credentials)
            {
                if (credentials.Terminal == terminalId && !credentials.Active)
                {
                    list.Add(credentials);
                }
            }
            return list;
        }

        public MyXDCredentials GetWithAuthorization(string authorization)
        {
            foreach (var credentials in config.Credentials)
            {
                if (credentials.Authorization == authorization)
                {
                    return credentials;
                }
            }
            return null;
        }

        /// <summary>
        /// Hands back the live list, not a copy, so edits made through it change config but are not
        /// persisted until a later save.
        /// </summary>
        public List<MyXDCredentials> GetAll()
        {
            return config.Credentials;
        }

        public bool Save(MyXDCredentials Entity, bool isNew)
        {
            // Device-backed types are keyed by device. For example, saving a new TCP record for
            // DeviceId 7 copies the Alias of the stored TCP record for DeviceId 7, deletes that
            // record, and then appends the new one.
            switch (Entity.Type)
            {
                case SmartConnectionType.SerialPort:
                case SmartConnectionType.TCP:
                case SmartConnectionType.UDP:
                case SmartConnectionType.ZKTeco:
                case SmartConnectionType.ZKTecoNet:
                    if (isNew)
                    {
                        for (var i = 0; i < config.Credentials.Count; i++)
                        {
                            if (config.Credentials[i].Type == Entity.Type &&
                                config.Credentials[i].Device != null &&
                                Entity.Device != null &&
                                config.Credentials[i].Device.DeviceId == Entity.Device.DeviceId)
                            {
                                Entity.Device.Alias = config.Credentials[i].Device.Alias;

                                this.Delete(config.Credentials[i]);
                            }
                        }
                        Entity.IsNew = false;
                        config.Credentials.Add(Entity);
                    }
                    else
                    {
                        // An update replaces the record by CredentialId; if none matches, nothing
                        // is added, yet the config is still saved.
                        for (var i = 0; i < config.Credentials.Count; i++)
                        {
                            if (config.Credentials[i].CredentialId == Entity.CredentialId)
                            {
                                config.Credentials[i] = Entity;
                                break;
                            }
                        }
                    }
                    break;
                default:
                    // A record whose CredentialId matches is replaced, and isNew is forced false
                    // so it is not also appended; with no match it is appended only when the
                    // caller passed isNew.
                    for (var i = 0; i < config.Credentials.Count; i++)
                    {
                        if (config.Credentials[i].CredentialId == Entity.CredentialId)
                        {
                            Entity.IsNew = isNew = false;
                            config.Credentials[i] = Entity;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        config.Credentials.Add(Entity);
                    }
                    break;
            }
            // The return value reports whether writing the whole config succeeded.
            return configProvider.Save(config);
        }

        #endregion
    }
}
