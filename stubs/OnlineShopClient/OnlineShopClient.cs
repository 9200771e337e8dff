// Stand-in for an online shop's client plug-in: an IOnlineShopClient, which the program finds through MEF in its
// plugins folder and RalnoRa.NET's OnlineShopViewModel syncs from (the shops' own plug-ins are not in the code).
// The shop is a folder (the application setting OnlineShopFolder, default "onlineshop"): each order is a file
// <OrderId>.json holding an OnlineShopOrder. GetOrders gives the orders not yet acknowledged (by date: those
// created in [start, end)); AcknowledgeOrder writes the document's Guid to <OrderId>.ack, so the order is not
// given again; SyncItems writes the catalogue to items.json (key, description, price line 1 and tax 1).
// Run: copy OnlineShopClient.dll into the start's plugins folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Plugins;

namespace Stubs.OnlineShopClient
{
    public class OnlineShopClient : IOnlineShopClient
    {
        private readonly string _folder;

        public OnlineShopClient() : this(ConfigurationManager.AppSettings["OnlineShopFolder"] ?? "onlineshop")
        {
        }

        public OnlineShopClient(string folder)
        {
            _folder = folder;
        }

        public string ServiceId => "FolderShop";
        public string Description => "Online shop (folder " + _folder + ")";
        public bool NeedsConfiguration => false;
        public bool CanSyncByDate => true;
        public bool CanSyncItems => true;

        public void ShowConfiguration(object parent)
        {
        }

        public List<OnlineShopOrder> GetOrders()
        {
            return Directory.GetFiles(_folder, "*.json")
                .Where(f => Path.GetFileName(f) != "items.json" && !File.Exists(Path.ChangeExtension(f, ".ack")))
                .Select(f => JsonConvert.DeserializeObject<OnlineShopOrder>(File.ReadAllText(f)))
                .OrderBy(o => o.CreationDate).ToList();
        }

        public List<OnlineShopOrder> GetOrders(DateTime startDate, DateTime endDate)
        {
            return GetOrders().Where(o => o.CreationDate >= startDate && o.CreationDate < endDate).ToList();
        }

        public void AcknowledgeOrder(OnlineShopOrder order, Guid documentGuid)
        {
            File.WriteAllText(Path.Combine(_folder, order.OrderId + ".ack"), documentGuid.ToString());
        }

        public void SyncItems(List<ItemBE> items, OnlineShopIntegrationSettings settings)
        {
            var catalogue = items.Select(i => new { i.KeyId, i.Description, i.RetailPrice1, i.Tax1 });
            File.WriteAllText(Path.Combine(_folder, "items.json"), JsonConvert.SerializeObject(catalogue, Formatting.Indented));
        }
    }
}
