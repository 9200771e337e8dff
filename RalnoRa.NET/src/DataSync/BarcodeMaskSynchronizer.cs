using System.Collections;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    /// <summary>
    /// Keeps the barcode masks of the configuration in memory (GlobalVars.GlobalXConfigBE.BarcodeMasks)
    /// in step with changes made on other terminals; masks are matched by MaskId. Nothing is kept
    /// while the configuration is not loaded.
    /// </summary>
    public class BarcodeMaskSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalXConfigBE?.BarcodeMasks;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            if (GlobalVars.GlobalXConfigBE == null)
                return;
            if (GlobalVars.GlobalXConfigBE.BarcodeMasks == null)
                GlobalVars.GlobalXConfigBE.BarcodeMasks = new List<BarcodeMaskBE>();
            GlobalVars.GlobalXConfigBE.BarcodeMasks.Add((BarcodeMaskBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (BarcodeMaskBE)entity;
            var index = GlobalVars.GlobalXConfigBE?.BarcodeMasks == null ? -1 : GlobalVars.GlobalXConfigBE.BarcodeMasks.FindIndex(x => x.MaskId == record.MaskId);
            if (index >= 0)
                GlobalVars.GlobalXConfigBE.BarcodeMasks[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (BarcodeMaskBE)entity;
            GlobalVars.GlobalXConfigBE?.BarcodeMasks?.RemoveAll(x => x.MaskId == record.MaskId);
        }

        /// <summary>
        /// Reads the masks again from the config store, as the configuration loads them.
        /// </summary>
        public void ReloadList()
        {
            if (GlobalVars.GlobalXConfigBE != null)
                GlobalVars.GlobalXConfigBE.BarcodeMasks = new ConfigProvider().GetAll<BarcodeMaskBE>();
        }
    }
}
