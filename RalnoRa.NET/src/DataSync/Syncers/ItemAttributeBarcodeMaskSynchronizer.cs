using System;
using System.Collections;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Keeps the barcode masks of items with attributes (GlobalVars.ItemAttributeMaskManager) in
    /// step with changes made on other terminals; masks are matched by Id.
    /// </summary>
    public class ItemAttributeBarcodeMaskSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.ItemAttributeMaskManager.Masks;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            GlobalVars.ItemAttributeMaskManager.Masks.Add((ItemAttributeBarcodeMask)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (ItemAttributeBarcodeMask)entity;
            var index = GlobalVars.ItemAttributeMaskManager.Masks.FindIndex(x => x.Id == record.Id);
            if (index >= 0)
                GlobalVars.ItemAttributeMaskManager.Masks[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (ItemAttributeBarcodeMask)entity;
            GlobalVars.ItemAttributeMaskManager.Masks.RemoveAll(x => x.Id == record.Id);
        }

        /// <summary>
        /// The masks live only in memory: each one reads its attribute list again.
        /// </summary>
        public void ReloadList()
        {
            foreach (var mask in GlobalVars.ItemAttributeMaskManager.Masks)
                mask.FillListAttributes();
        }
    }
}
