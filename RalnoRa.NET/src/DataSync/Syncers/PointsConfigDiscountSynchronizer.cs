using System;
using System.Collections;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Keeps the discounts that points buy (GlobalVars.GlobalPointSystemSettings.ConfigDiscountList)
    /// in step with changes made on other terminals; a tier is matched by its Points, as the local
    /// edits match it.
    /// </summary>
    public class PointsConfigDiscountSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalPointSystemSettings.ConfigDiscountList;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            PointsConfigDiscountHelper.SaveToList((PointsConfigDiscount)entity, true);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            PointsConfigDiscountHelper.SaveToList((PointsConfigDiscount)entity, false);
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            PointsConfigDiscountHelper.DeleteFromList((PointsConfigDiscount)entity);
        }

        /// <summary>
        /// The tiers live only in memory, so there is no store to reload them from.
        /// </summary>
        public void ReloadList()
        {
            throw new NotSupportedException("The points discounts are kept only in memory.");
        }
    }
}
