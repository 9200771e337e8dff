using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class EmailConfigurationManager
    {
        private EmailConfigurationProvider _provider;

        public EmailConfigurationManager()
        {
            _provider = new EmailConfigurationProvider();
        }


        public EmailConfiguration Get(Guid id)
        {
            try
            {
                // An empty id short-circuits to null without touching the cache or the provider.
                if (id == Guid.Empty)
                    return null;

                if (!GlobalVars.GlobalDictionaryEmailConfiguration.ContainsKey(id))
                {
                    var email = _provider.Get(id);
                    if (email == null)
                        return null;
                    GlobalVars.GlobalDictionaryEmailConfiguration.Add(id, email);
                }
                // When the provider returns null, nothing is cached and null is returned
                // before this indexer is reached.
                return GlobalVars.GlobalDictionaryEmailConfiguration[id].Clone();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }


        public List<EmailConfiguration> GetAll()
        {
            // The shared dictionary starts empty (never null), so it is refilled from the provider
            // on each call.
            GlobalVars.GlobalDictionaryEmailConfiguration =
                _provider.GetAll().ToDictionary(x => x.Id, y => y);

            return GlobalVars.GlobalDictionaryEmailConfiguration.Values.ToList();
        }


        /// <summary>
        /// Returns false for a null entity or on any exception, which is logged.
        /// </summary>
        public bool Save(EmailConfiguration entity, bool isNew)
        {
            try
            {
                if (entity == null)
                    return false;

                // The cached copy is dropped so that Get reads the stored one again.
                GlobalVars.GlobalDictionaryEmailConfiguration?.Remove(entity.Id);
                return DataOperationsManager.Save(_provider, entity, isNew);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }


        public bool Delete(EmailConfiguration entity)
        {
            try
            {
                if (entity == null)
                    return false;

                // The cached copy is dropped so that Get reads the stored one again.
                GlobalVars.GlobalDictionaryEmailConfiguration?.Remove(entity.Id);
                return DataOperationsManager.Delete(_provider, entity);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }
    }
}
