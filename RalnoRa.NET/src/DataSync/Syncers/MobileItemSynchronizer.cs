/*
 * Produces the MobileItem list for devices from GlobalVars.GlobalListItemBE, copying ids,
 * description, prices, type, group and grouping flags. No visibility or discontinued filter is
 * applied, unlike the family list, so every item in the global list is sent. Attributes, batch
 * type and serial number type are copied only when present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    public class MobileItemSynchronizer : InMemoryOperationProvider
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
            var mobileItems = new List<MobileItem>();
            foreach (var item in GlobalVars.GlobalListItemBE)
            {
                var mobileItem = new MobileItem();
                mobileItem.Id = item.KeyId;
                mobileItem.Name = item.Description;
                mobileItem.PurchaseNetPrice = (double)item.PurchaseNetPrice;
                mobileItem.RetailPrice1 = (double)item.RetailPrice1;
                mobileItem.RetailPrice2 = (double)item.RetailPrice2;
                mobileItem.RetailPrice3 = (double)item.RetailPrice3;
                mobileItem.RetailPrice4 = (double)item.RetailPrice4;
                mobileItem.RetailPrice5 = (double)item.RetailPrice5;
                mobileItem.Type = item.ItemType;
                // FamilyId takes the group id, the same value the family list sends as its Id.
                mobileItem.FamilyId = item.GroupId;
                mobileItem.GroupOnAccount = item.GroupOnAccount;
                mobileItem.GroupOnOrders = item.GroupOnOrders;
                mobileItem.UnitOfSaleShortName = item.UnitOfSaleShortName;

                // Attributes are assigned only when the item has attribute info with at least one
                // entry. Otherwise MobileItem keeps its default value for Attributes.
                if (item.AttributeInfo != null &&
                    item.AttributeInfo.Attributes.Count > 0)
                {
                    mobileItem.Attributes = item.AttributeInfo.Attributes;
                }

                // A null BatchType or SerialNumberType leaves the matching id at the MobileItem
                // default instead of dereferencing null.
                if (item.BatchType != null)
                {
                    mobileItem.BatchTypeId = item.BatchType.Id;
                }

                if (item.SerialNumberType != null)
                {
                    mobileItem.SerialNumberTypeId = item.SerialNumberType.Id;
                }
                mobileItems.Add(mobileItem);
            }
            return mobileItems;
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }
    }
}
