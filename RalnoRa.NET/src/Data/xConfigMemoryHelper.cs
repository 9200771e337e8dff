/*
 * Saves the configuration record through XConfigProvider and keeps GlobalVars.GlobalXConfigBE set
 * to the entity last saved. Each create or update writes through the provider first, then replaces
 * the global, then raises the matching DataOperationsManager event, so listeners already see the
 * new global.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Data;
using MySqlConnector;

namespace RalnoRa.Data
{
    public class XConfigMemoryHelper : InMemoryOperationProvider
    {
        DbUniversal _dbContext;
        XConfigProvider _xConfigProvider;

        /// <summary>
        /// Uses the current database; the other constructor takes an explicit one.
        /// </summary>
        public XConfigMemoryHelper()
        {
            _dbContext = Db.CurrentDatabase;
            _xConfigProvider = new XConfigProvider(_dbContext);
        }

        public XConfigMemoryHelper(DbUniversal dbContext)
        {
            _dbContext = dbContext;
            _xConfigProvider = new XConfigProvider(_dbContext);
        }

        /// <summary>
        /// True goes through Save(object) and raises OnCreate; false goes through Update and raises
        /// OnUpdate.
        /// </summary>
        public void Save(XConfigBE entity, bool isNew)
        {
            if (isNew) Save((object)entity);
            else Update(entity);
        }

        public XConfigBE Get(int configId)
        {
            return _xConfigProvider.Get(configId);
        }

        public void Save(object entity)
        {
            // The cast throws for anything but XConfigBE before any write. If the provider throws,
            // the global and the event are left unchanged.
            _xConfigProvider.Save((XConfigBE)entity, true);
            RalnoRa.Utils.GlobalVars.GlobalXConfigBE = (XConfigBE)entity;
           DataOperationsManager.OnCreate(entity);
        }

        public void Update(object entity)
        {
            _xConfigProvider.Save((XConfigBE)entity, false);
            RalnoRa.Utils.GlobalVars.GlobalXConfigBE = (XConfigBE)entity;
           DataOperationsManager.OnUpdate(entity);
        }

        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        public System.Collections.IEnumerable GetList()
        {
            throw new NotImplementedException();
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }
    }
}
