/*
 * Keeps the global config list arranged so that each config's Order equals its index plus one. New
 * configs are inserted, edited configs are moved, and deleted configs are removed, and the Order
 * of the items lying between old and new places is shifted by one. All changes are made in place
 * on the shared list.
 */
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public static class PointsConfigHelper
    {
        public static void SaveToList(PointsConfig config, bool isNew)
        {
            if (isNew)
            {
                // A new config goes at index Order-1 and every later item's Order rises: with
                // Orders 1,2,3 and a new Order 2, it is inserted at index 1 and the loop raises
                // the old 2 and 3 to 3 and 4.
                if (config.Order != GlobalVars.GlobalPointSystemSettings.ConfigList.Count + 1)
                {
                    GlobalVars.GlobalPointSystemSettings.ConfigList.Insert(config.Order - 1, config);
                    for (int i = config.Order; i < GlobalVars.GlobalPointSystemSettings.ConfigList.Count; i++)
                    {
                        GlobalVars.GlobalPointSystemSettings.ConfigList[i].Order++;
                    }
                }
                else
                {
                    GlobalVars.GlobalPointSystemSettings.ConfigList.Add(config);
                }
            }
            else
            {
                // Moving earlier: an item at index 3 (Order 4) moved to Order 2 is reinserted at
                // index 1, and the loop over indexes 2..3 raises the items it pushed back.
                if (GlobalVars.GlobalPointSystemSettings.ConfigList.FirstOrDefault(x => x.Id == config.Id).Order > config.Order)
                {
                    int oldPosition = GlobalVars.GlobalPointSystemSettings.ConfigList.FindIndex(x => x.Id == config.Id);
                    GlobalVars.GlobalPointSystemSettings.ConfigList.RemoveAt(oldPosition);
                    GlobalVars.GlobalPointSystemSettings.ConfigList.Insert(config.Order - 1, config);
                    for (int i = config.Order; i <= oldPosition; i++)
                    {
                        GlobalVars.GlobalPointSystemSettings.ConfigList[i].Order++;
                    }
                }
                else if (GlobalVars.GlobalPointSystemSettings.ConfigList.FirstOrDefault(x => x.Id == config.Id).Order < config.Order)
                {
                    int oldPosition = GlobalVars.GlobalPointSystemSettings.ConfigList.FindIndex(x => x.Id == config.Id);
                    GlobalVars.GlobalPointSystemSettings.ConfigList.RemoveAt(oldPosition);
                    GlobalVars.GlobalPointSystemSettings.ConfigList.Insert(config.Order - 1, config);
                    for (int i = config.Order - 2; i >= oldPosition; i--)
                    {
                        GlobalVars.GlobalPointSystemSettings.ConfigList[i].Order--;
                    }
                }
                else
                {
                    // When the order is unchanged, the edited object replaces the stored one.
                    int position = GlobalVars.GlobalPointSystemSettings.ConfigList.FindIndex(x => x.Id == config.Id);
                    GlobalVars.GlobalPointSystemSettings.ConfigList[position] = config;
                }
            }
        }

        public static void DeleteFromList(PointsConfig value)
        {
            // After removal, every later item shifts one index forward, so its Order drops by one.
            var position = GlobalVars.GlobalPointSystemSettings.ConfigList.FindIndex(x => x.Id == value.Id);
            GlobalVars.GlobalPointSystemSettings.ConfigList.RemoveAt(position);

            for (int i = position; i < GlobalVars.GlobalPointSystemSettings.ConfigList.Count; i++)
            {
                GlobalVars.GlobalPointSystemSettings.ConfigList[i].Order--;
            }
        }
    }
}
