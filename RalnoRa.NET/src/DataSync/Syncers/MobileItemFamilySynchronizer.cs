/*
 * Builds the list of item groups (families) sent to mobile devices from
 * GlobalVars.GlobalListItemGroups. A group is kept when it is flagged visible on mobile itself or
 * directly holds at least one item that is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    public class MobileItemFamilySynchronizer : InMemoryOperationProvider
    {
        public void Save(object entity)
        {
            throw new NotImplementedException();
        }

        public void Update(object entity)
        {
            throw new NotImplementedException();
        }

        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        public IEnumerable GetList()
        {
            List<MobileItemFamily> visibleIn = new List<MobileItemFamily>();
            int num = 0;

            foreach (ItemGroupBE t in GlobalVars.GlobalListItemGroups)
            {
                // Counts items whose GroupId is this group, whose VisibleOnMobile equals 1 and
                // that are not discontinued. The whole item list is scanned once per group, and
                // only direct members count, not items in child groups. A hidden group with 2 such
                // items is still sent, with Visible false.
                num = GlobalVars.GlobalListItemBE.Where(o => o.GroupId == t.Id && o.VisibleOnMobile == 1 && !o.Discontinued).Count<ItemBE>();
                if (t.VisibleOnMobile || num > 0)
                {
                    MobileItemFamily mobileItemFamily = new MobileItemFamily
                    {
                        Id = t.Id,
                        Name = t.Description,
                        ParentId = t.IdParent,
                        Visible = t.VisibleOnMobile
                    };
                    visibleIn.Add(mobileItemFamily);
                }
            }
            return visibleIn;
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }
    }
}
