using System.Collections;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Keeps the loyalty point rules in memory (GlobalVars.GlobalPointSystemSettings.ConfigList) in
    /// step with changes made on other terminals, through the same helper the local edits use, so
    /// the list stays in rule order.
    /// </summary>
    public class PointsConfigSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalPointSystemSettings.ConfigList;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            PointsConfigHelper.SaveToList((PointsConfig)entity, true);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            PointsConfigHelper.SaveToList((PointsConfig)entity, false);
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            PointsConfigHelper.DeleteFromList((PointsConfig)entity);
        }

        /// <summary>
        /// The rules live only in memory; setting the list again tells its listeners (the points
        /// manager) to rebuild what they derived from it.
        /// </summary>
        public void ReloadList()
        {
            GlobalVars.GlobalPointSystemSettings.ConfigList = GlobalVars.GlobalPointSystemSettings.ConfigList;
        }
    }
}
