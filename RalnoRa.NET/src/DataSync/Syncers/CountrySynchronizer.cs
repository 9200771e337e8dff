/*
 * Applies create, update and delete messages for countries to the shared
 * GlobalVars.GlobalListCountries, matching entries by Id, and rebuilds the list on request through
 * GlobalVars.LoadListCountries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Keeps the in-memory list of countries (GlobalVars.GlobalListCountries) in step with changes made on
    /// other terminals; records are matched by Id.
    /// </summary>
    public class CountrySynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalListCountries;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            // The list may not be loaded yet; creating it here keeps a create that arrives before
            // the first load.
            if (GlobalVars.GlobalListCountries == null)
                GlobalVars.GlobalListCountries = new List<XConfigCountryBE>();
            // Add does not look for the Id, so a create repeated for the same record leaves two
            // entries.
            GlobalVars.GlobalListCountries.Add((XConfigCountryBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (XConfigCountryBE)entity;
            // -1 stands for both a missing list and an unknown Id; either way the update is
            // dropped rather than added.
            var index = GlobalVars.GlobalListCountries == null ? -1 : GlobalVars.GlobalListCountries.FindIndex(x => x.Id == record.Id);
            if (index >= 0)
                GlobalVars.GlobalListCountries[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (XConfigCountryBE)entity;
            GlobalVars.GlobalListCountries?.RemoveAll(x => x.Id == record.Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadListCountries();
        }
    }
}
