/*
 * Synchronizes local point-of-sale data with a Sage database through SageDatabase. The insertSage*
 * methods push local customers, items and sales documents out to Sage. The insertXD* methods read
 * Sage rows into DataSets and map each row onto a local entity, which they save through the
 * matching provider. Each method builds its own SageDatabase from Config, sets EntitiesCount
 * before looping, and raises SageConnectorSyncEvent per saved row with a 1-based counter and a
 * display text. The parameterless constructor runs a full sync in a fixed order and only then
 * advances Config.LastSync, while the other constructor only loads price settings, so its caller
 * invokes the steps itself.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Keeps no SageDatabase between calls; each method creates one from the current Config, so
    /// replacing Config between calls takes effect on the next step.
    /// </summary>
    public class SageConnector
    {
        /// <summary>
        /// count is the 1-based position of the row just saved, out of EntitiesCount, and status is
        /// its name, description or first address line.
        /// </summary>
        public delegate void SageConnectorSyncEventHandler(int count, string status);

        /// <summary>
        /// Raised after each saved row in the insertXD* methods; it is checked for null first, so
        /// running with no subscriber is allowed.
        /// </summary>
        public event SageConnectorSyncEventHandler SageConnectorSyncEvent;

        /// <summary>
        /// Row total of the current pull, set before its loop starts so a progress handler can
        /// relate count to it; the push and document methods leave it unchanged.
        /// </summary>
        public int EntitiesCount { get; set; }

        public SageConfigBE Config { get; set; }

        /// <summary>
        /// Indexes into the price arrays returned by GetPricesForItemID, loaded by both
        /// constructors from SageConfig.json or from built-in defaults.
        /// </summary>
        private PriceConfiguration priceConfig;

        /// <summary>
        /// End of the document window; set only by the parameterless constructor, otherwise
        /// insertSageDocuments uses the current time at the moment it runs.
        /// </summary>
        private DateTime? syncUntil;

        /// <summary>
        /// Pushes local customers whose SyncStamp is later than LastSync and whose KeyId is not yet
        /// remote. Existing remote customers are never updated here. Errors are logged and
        /// rethrown to the caller.
        /// </summary>
        public void insertSageCustomers()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);
                var entities = new EntityProvider().GetAll();
                foreach (var entity in entities)
                {
                    // CompareTo greater than zero is a strict test, so an entity stamped exactly
                    // at LastSync is not pushed.
                    if (entity.SyncStamp.CompareTo(Config.LastSync) > 0 && !_sageDatabase.CustomerExists(entity.KeyId))
                        _sageDatabase.AddCustomer(entity);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads every Sage customer and upserts it locally by KeyId. A failing conversion on any
        /// row, for example a PriceLineID that is not numeric text, leaves the loop, writes to the
        /// console and rethrows, so the rows after it are not processed.
        /// </summary>
        public void insertXDCustomers()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet entities = _sageDatabase.GetAllCustomers();
                // Fetched once and searched per row; Item1 is compared with the row's PaymentID
                // and Item2 with a local payment mode's IncrementDays.
                List<Tuple<int, int>> payments = _sageDatabase.GetPayments();

                int i = 1;

                RalnoRa.Entities.Entity entity;
                EntityProvider provider = new EntityProvider();

                EntitiesCount = entities.Tables[0].Rows.Count;

                foreach (DataRow row in entities.Tables[0].Rows)
                {
                    entity = new RalnoRa.Entities.Entity();

                    entity.KeyId = row["CustomerID"].ToString();
                    entity.Name = row["OrganizationName"].ToString();
                    // An empty tax ID or the text "0" is replaced by a fixed nine-digit constant;
                    // any other text is kept as is.
                    entity.Vat = string.IsNullOrEmpty(row["KeyFederalTaxID"].ToString()) || row["KeyFederalTaxID"].ToString() == "0" ? "999999990" : row["KeyFederalTaxID"].ToString();
                    entity.ContactPhone = row["Telephone1"].ToString();
                    // Telephone1 feeds both the contact phone and the first phone slot.
                    entity.Phone1 = row["Telephone1"].ToString();
                    entity.Phone2 = row["Telephone2"].ToString();
                    entity.Phone3 = row["Telephone3"].ToString();
                    entity.Phone4 = row["Telephone4"].ToString();
                    entity.MobilePhone1 = row["MobileTelephone1"].ToString();
                    entity.MobilePhone2 = row["MobileTelephone2"].ToString();
                    entity.Fax1 = row["Fax"].ToString();
                    entity.PriceLine = Convert.ToInt32(row["PriceLineID"].ToString());
                    entity.Country = Localization.Localization.ConvertToISOAplha2(row["countryId"].ToString());
                    entity.EntityType = 0;

                    // Only when the new entity has no types is the single type with key 0 added,
                    // matching the EntityType 0 set above.
                    if (entity.Types == null || entity.Types.Count == 0)
                    {
                        entity.Types = new Dictionary<int, EntityTypes>();

                        entity.Types.Add(0, new EntityTypes { Id = 0, Description = Localization.Language.Translate(4235) });
                    }

                    entity.Address = row["AddressLine1"].ToString();
                    entity.State = row["AddressLine2"].ToString();

                    // Splits a combined value such as "1000001 Lisboa": characters are copied into
                    // PostalCode until the first letter, and everything from that letter on
                    // becomes City.
                    if (!string.IsNullOrEmpty(row["PostalCode"].ToString()))
                    {
                        for (int j = 0; j < row["PostalCode"].ToString().Length; j++)
                        {
                            if (!char.IsLetter(row["PostalCode"].ToString()[j]))
                            {
                                // Spaces before the city name are copied too; they are stripped
                                // below.
                                entity.PostalCode += row["PostalCode"].ToString()[j].ToString();
                            }
                            else
                            {
                                entity.City = row["PostalCode"].ToString().Substring(j, row["PostalCode"].ToString().Length - j);

                                break;
                            }
                        }

                        // Normalizes the copied part: "1000001 " is trimmed to "1000001", gets a
                        // dash after the fourth character and becomes "1000-001"; "1000" is left
                        // alone because it is not longer than 4.
                        if (!string.IsNullOrEmpty(entity.PostalCode))
                        {
                            entity.PostalCode = entity.PostalCode.Trim();
                            entity.PostalCode = entity.PostalCode.Replace(" ", "");
                            if (entity.PostalCode.Length > 4 && !entity.PostalCode.Contains("-"))
                            {
                                entity.PostalCode = entity.PostalCode.Insert(4, "-");
                            }

                            // A code ending in a dash, such as "1000-", is padded to "1000-000".
                            if (entity.PostalCode.Length > 0 && entity.PostalCode[entity.PostalCode.Length - 1] == '-')
                            {
                                entity.PostalCode += "000";
                            }
                        }
                    }

                    // A PaymentID with no matching Sage payment, or a day count with no local
                    // payment mode, leaves DefaultPaymentMode at its default.
                    var payment = payments.FirstOrDefault(x => x.Item1 == Convert.ToInt32(row["PaymentID"]));
                    if (payment != null)
                    {
                        var p = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.IncrementDays == payment.Item2);
                        if (p != null)
                            entity.DefaultPaymentMode = p.Id;
                    }

                    entity.SalesMan = Convert.ToInt32(row["SalesmanID"]);

                    // Looked up by KeyId so repeated runs update rather than add; the local Id is
                    // copied so the update is saved under the existing record's Id.
                    Entity getEntity = provider.Get(entity.KeyId);
                    if (getEntity != null)
                    {
                        entity.Id = getEntity.Id;
                        provider.Save(entity, false);
                    }
                    else
                    {
                        provider.Save(entity, true);
                    }

                    // i advances only when a handler is attached, and it is read nowhere else.
                    if (SageConnectorSyncEvent != null)
                        SageConnectorSyncEvent(i++, entity.Name);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same push pattern as insertSageCustomers, for items: only those stamped strictly after
        /// LastSync and missing in Sage are added.
        /// </summary>
        public void insertSageItems()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);
                var entities = new ItemProvider().GetAll();
                foreach (var entity in entities)
                {
                    // EcoTax items are never pushed, whatever their stamp.
                    if (entity.SyncStamp > Config.LastSync && entity.ItemType != (int)ItemType.EcoTax && !_sageDatabase.ItemExists(entity.KeyId))
                        _sageDatabase.AddItem(entity);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads every Sage item and upserts it locally by KeyId, taking type, taxes, names, group
        /// and stock control from the row and prices from a separate lookup per item.
        /// </summary>
        public void insertXDItems()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet entities = _sageDatabase.GetAllItems();

                RalnoRa.Entities.ItemBE entity;
                ItemProvider provider = new ItemProvider();

                EntitiesCount = entities.Tables[0].Rows.Count;

                int i = 1;

                foreach (DataRow row in entities.Tables[0].Rows)
                {
                    entity = new ItemBE();

                    entity.KeyId = row["ItemID"].ToString();
                    // Only the text "1" marks a weighed item; any other text gives a normal item.
                    entity.ItemType = row["ReadQuantityFromScale"].ToString() == "1" ? (int)ItemTypeOption.Weight : (int)ItemTypeOption.Item;
                    entity.Barcode = row["BarCode"].ToString();
                    entity.UnitOfSale = (int)UnitSale.Unit;
                    // Reverse lookup in Config.XDToSageTaxes: the first entry whose value equals
                    // the Sage TaxableGroupID gives the local tax key, no match yields the key
                    // type's default, and all five tax slots then get that same tax.
                    entity.Tax1 = Config.XDToSageTaxes.FirstOrDefault(x => x.Value == Convert.ToInt32(row["TaxableGroupID"].ToString())).Key;
                    entity.Tax2 = entity.Tax1;
                    entity.Tax3 = entity.Tax1;
                    entity.Tax4 = entity.Tax1;
                    entity.Tax5 = entity.Tax1;
                    entity.ShortName1 = row["ShortDescription"].ToString();

                    // Cut to its first 20 characters; the description below is cut to 200 the same
                    // way.
                    if (entity.ShortName1.Length > 20)
                    {
                        entity.ShortName1 = entity.ShortName1.Substring(0, 20);
                    }

                    entity.Description = row["Description"].ToString();

                    if (entity.Description.Length > 200)
                    {
                        entity.Description = entity.Description.Substring(0, 200);
                    }

                    decimal[] totals;
                    decimal[] nets;
                    // Price fields are touched only when prices are found; otherwise they keep
                    // ItemBE's defaults.
                    if (_sageDatabase.GetPricesForItemID(entity.KeyId, out totals, out nets))
                    {
                        // priceConfig chooses which Sage price column feeds each local price: with
                        // Price0 = 0 and Price1 = 1, totals[0] becomes the purchase price and
                        // totals[1] retail price 1. An index outside the arrays throws and that
                        // pair is set to 0, so each of the six blocks succeeds or falls back on
                        // its own.
                        try
                        {
                            entity.PurchasePrice = totals[priceConfig.Price0];
                            entity.PurchaseNetPrice = nets[priceConfig.Price0];
                        }
                        catch (Exception)
                        {
                            entity.PurchasePrice = 0;
                            entity.PurchaseNetPrice = 0;
                        }

                        try
                        {
                            entity.RetailPrice1 = totals[priceConfig.Price1];
                            entity.NetPrice1 = nets[priceConfig.Price1];
                        }
                        catch (Exception)
                        {
                            entity.RetailPrice1 = 0;
                            entity.NetPrice1 = 0;
                        }

                        try
                        {
                            entity.RetailPrice2 = totals[priceConfig.Price2];
                            entity.NetPrice2 = nets[priceConfig.Price2];
                        }
                        catch (Exception)
                        {
                            entity.RetailPrice2 = 0;
                            entity.NetPrice2 = 0;
                        }

                        try
                        {
                            entity.RetailPrice3 = totals[priceConfig.Price3];
                            entity.NetPrice3 = nets[priceConfig.Price3];
                        }
                        catch (Exception)
                        {
                            entity.RetailPrice3 = 0;
                            entity.NetPrice3 = 0;
                        }

                        try
                        {
                            entity.RetailPrice4 = totals[priceConfig.Price4];
                            entity.NetPrice4 = nets[priceConfig.Price4];
                        }
                        catch (Exception)
                        {
                            entity.RetailPrice4 = 0;
                            entity.NetPrice4 = 0;
                        }

                        try
                        {
                            entity.RetailPrice5 = totals[priceConfig.Price5];
                            entity.NetPrice5 = nets[priceConfig.Price5];
                        }
                        catch (Exception)
                        {
                            entity.RetailPrice5 = 0;
                            entity.NetPrice5 = 0;
                        }
                    }

                    // FamilyID is used directly as the local group Id, the same Id
                    // insertXDFamilies gives each group.
                    entity.GroupId = Convert.ToInt32(row["FamilyID"].ToString());
                    // A null StockManagement cannot be converted and throws, which ends the pull
                    // through the outer catch.
                    entity.StockControl = Convert.ToBoolean(row["StockManagement"]);

                    // Same upsert as for customers: a known KeyId keeps its local Id and is saved
                    // as an update.
                    ItemBE getEntity = provider.Get(entity.KeyId);

                    if (getEntity != null)
                    {
                        entity.Id = getEntity.Id;
                        provider.Save(entity, false);
                    }
                    else
                    {
                        provider.Save(entity, true);
                    }

                    if (SageConnectorSyncEvent != null)
                        SageConnectorSyncEvent(i++, entity.Description);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads every Sage barcode row and saves it locally with insert set to true, with no
        /// lookup for an existing barcode. This pull has no try/catch, so an exception reaches the
        /// caller without being logged here.
        /// </summary>
        public void insertXDItemBarcodes()
        {
            var _sageDatabase = new SageDatabase(Config);

            DataSet entities = _sageDatabase.GetAllBarcodes();

            RalnoRa.Entities.ItemBarcodeBE entity = new ItemBarcodeBE();
            ItemBarcodeProvider provider = new ItemBarcodeProvider();

            EntitiesCount = entities.Tables[0].Rows.Count;

            int i = 1;

            foreach (DataRow row in entities.Tables[0].Rows)
            {
                entity = new ItemBarcodeBE();

                entity.ItemKeyId = row["ItemId"].ToString();
                // The local Barcode comes from the Positemid column.
                entity.Barcode = row["Positemid"].ToString();
                entity.Description = row["description"].ToString();
                entity.Quantity = Convert.ToInt32(row["quantity"]);
                entity.BarcodeType = Convert.ToInt32(row["BarcodeType"]);

                decimal getSalePrice;
                // Each price is set only when its text parses; otherwise NetPrice and RetailPrice
                // keep their defaults.
                if (StringUtils.TryGetDecimal(row["salePrice"].ToString(), out getSalePrice))
                {
                    entity.NetPrice = getSalePrice;
                }

                decimal getTaxIncludedPrice;
                if (StringUtils.TryGetDecimal(row["TaxIncludedSalePrice"].ToString(), out getTaxIncludedPrice))
                {
                    entity.RetailPrice = getTaxIncludedPrice;
                }

                // Maps Sage barcode codes to local ones: 1 is EAN13, 2 Code39, 3 UPCA, and any
                // other code, 0 included, becomes ITF14.
                switch (entity.BarcodeType)
                {
                    case 1:
                        entity.BarcodeType = (int)BarcodeType.EAN13;
                        break;
                    case 2:
                        entity.BarcodeType = (int)BarcodeType.Code39;
                        break;
                    case 3:
                        entity.BarcodeType = (int)BarcodeType.UPCA;
                        break;
                    default:
                        entity.BarcodeType = (int)BarcodeType.ITF14;
                        break;
                }

                provider.Save(entity, true);

                if (SageConnectorSyncEvent != null)
                    SageConnectorSyncEvent(i++, entity.Description);
            }
        }

        /// <summary>
        /// Pulls Sage families into local item groups keyed by FamilyId, the same number
        /// insertXDItems stores in each item's GroupId.
        /// </summary>
        public void insertXDFamilies()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet entities = _sageDatabase.GetAllFamilies();

                RalnoRa.Entities.ItemGroupBE entity;
                ItemGroupProvider provider = new ItemGroupProvider();

                int i = 1;

                EntitiesCount = entities.Tables[0].Rows.Count;

                foreach (DataRow row in entities.Tables[0].Rows)
                {
                    entity = new RalnoRa.Entities.ItemGroupBE();

                    entity.Id = Convert.ToInt32(row["FamilyId"].ToString());
                    entity.Description = row["Description"].ToString();

                    // Descriptions longer than 30 characters keep their first 30.
                    if (!string.IsNullOrEmpty(entity.Description) && entity.Description.Length > 30)
                    {
                        entity.Description = entity.Description.Substring(0, 30);
                    }

                    // An existing group is reloaded and only its Description is changed, so its
                    // other local fields survive the update.
                    var getEntity = provider.Get(entity.Id);
                    if (getEntity != null)
                    {
                        getEntity.Description = entity.Description;
                        provider.Save(getEntity, false);
                    }
                    else
                    {
                        provider.Save(entity, true);
                    }

                    if (SageConnectorSyncEvent != null)
                        SageConnectorSyncEvent(i++, entity.Description);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Pushes each local sales document header from LastSync up to syncUntil, or now, to Sage.
        /// For each document it writes a sale transaction, an optional ledger entry, tax totals,
        /// line details with stock changes, tenders and a counter update, and each stage runs only
        /// if the one before reported success. There is no try/catch, so an exception stops the
        /// remaining documents and reaches the caller.
        /// </summary>
        public void insertSageDocuments()
        {
            SalesDocumentProvider _pdProv = new SalesDocumentProvider();
            DocumentHeaderProvider provider = new DocumentHeaderProvider();

            SageDatabase _sageDatabase = new SageDatabase(Config);

            var headers = provider.GetAllHeaders(Config.LastSync, syncUntil ?? DateTime.Now);

            foreach (var head in headers)
            {
                var lines = _pdProv.GetAllDocumentBodyOf(head.DocumentTypeId, head.SerieId, head.Number, "DocumentsBodys");

                // This result gates every later stage for this document.
                bool addHeaderResult = _sageDatabase.AddSaleTransaction(head, lines.Count);


                // A ledger entry is written only for documents with an amount still due.
                if (head.DueValue > 0 && addHeaderResult)
                {
                    _sageDatabase.AddCustomerLedgerAccount(head);
                }


                bool addTaxResult = false;
                if (addHeaderResult)
                {
                    // Groups lines by tax id and rate and sums each group; three lines at (A, 23)
                    // and one at (B, 6) give two tax records. Max over a group only returns the
                    // key value its lines share.
                    foreach (var item in lines.GroupBy(t => new { t.TaxId, t.TaxValue })
                        .Select(z => new
                        {
                            taxId = z.Max(o => o.TaxId),
                            taxValue = z.Max(o => o.TaxValue),
                            total = z.Sum(o => o.TotalIncome),
                            totalTaxes = z.Sum(o => o.TotalTaxes),
                            totalIncome = z.Sum(o => o.Total)
                        }))
                    {
                        TaxValueBE taxValue = new TaxValueBE();
                        taxValue.TaxId = item.taxId;
                        taxValue.TaxValue = item.taxValue;
                        // The group's summed TotalIncome is stored as Total and its summed Total
                        // as TotalIncome.
                        taxValue.Total = item.total;
                        taxValue.TotalTaxes = item.totalTaxes;
                        taxValue.TotalIncome = item.totalIncome;

                        // addTaxResult is overwritten for each group, so the last group's outcome
                        // decides whether lines are written; a document with no lines has no group
                        // and stops here.
                        addTaxResult = _sageDatabase.AddTaxTransaction(head, taxValue);
                    }
                }

                bool addLineResult = false;
                if (addTaxResult)
                {
                    // Lines are numbered from 1. The four calls are chained with &&, so a failed
                    // step skips the remaining steps of that line but not the lines after it.
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (_sageDatabase.AddSaleTransactionDetail(head, lines[i], i + 1) &&
                            _sageDatabase.AddTaxTransactionDetail(head, lines[i], i + 1) &&
                            _sageDatabase.UpdateItemStock(head, lines[i].ItemKeyId, lines[i].Quantity) &&
                            _sageDatabase.AddStockHistory(head, lines[i], i + 1))
                        {
                            // Set when any one line passes all four steps and never reset, so one
                            // good line is enough for tenders and the counter update.
                            addLineResult = true;
                        }
                    }
                }

                if (addLineResult)
                {
                    InvoicePaymentDetailProvider _payProv = new InvoicePaymentDetailProvider();

                    // Payments are looked up by number, series and type, the same key used for the
                    // body lines.
                    var pays = _payProv.GetAllForDocument(head.Number, head.SerieId, head.DocumentTypeId);

                    foreach (var item in pays)
                    {
                        _sageDatabase.AddTenderLineItem(head, item);
                    }

                    // Runs once per document, after its tenders.
                    _sageDatabase.UpdateDocumentCounter(head);
                }
            }
        }

        /// <summary>
        /// Takes the given configuration as is, without reading ConfigProvider, and runs no sync;
        /// it only loads priceConfig.
        /// </summary>
        public SageConnector(SageConfigBE config)
        {
            Config = config;

            try
            {
                // SageConfig.json is resolved against the process's current directory; without it,
                // Price0 to Price5 map to columns 0 to 5 in order.
                if (!File.Exists("SageConfig.json"))
                {
                    priceConfig = new PriceConfiguration
                    {
                        Price0 = 0,
                        Price1 = 1,
                        Price2 = 2,
                        Price3 = 3,
                        Price4 = 4,
                        Price5 = 5,
                        WorkstationId = 1
                    };
                }
                else
                {
                    string output = File.ReadAllText("SageConfig.json");
                    // Fields absent from the file stay 0, the default for an int in a struct.
                    priceConfig = JsonConvert.DeserializeObject<PriceConfiguration>(output);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the stored configuration and, when ConfigProvider.Get returns true, runs a
        /// complete sync; when it returns false nothing else runs and priceConfig keeps every index
        /// at 0.
        /// </summary>
        public SageConnector()
        {
            Config = new SageConfigBE();

            ConfigProvider pr = new ConfigProvider();

            if (pr.Get(Config))
            {
                try
                {
                    if (!File.Exists("SageConfig.json"))
                    {
                        // These defaults differ from the other constructor's: Price0 is left at 0
                        // and Price5 also reads column 0.
                        priceConfig = new PriceConfiguration
                        {
                            Price1 = 1,
                            Price2 = 2,
                            Price3 = 3,
                            Price4 = 4,
                            Price5 = 0,
                            WorkstationId = 1
                        };
                    }
                    else
                    {
                        string output = File.ReadAllText("SageConfig.json");
                        priceConfig = JsonConvert.DeserializeObject<PriceConfiguration>(output);
                    }

                    // Captured once before any step, so documents are read up to this instant and
                    // the same value becomes the next LastSync; a document created while the sync
                    // runs falls after this end point and is left for a later run.
                    syncUntil = DateTime.Now;

                    // Push steps run first, then the pulls, then documents; every step reads the
                    // same Config.LastSync because it is advanced only after all of them.
                    insertSageCustomers();

                    insertSageItems();

                    insertXDCustomers();

                    insertXDFamilies();

                    insertXDItems();

                    insertSageDocuments();

                    // Reached only if all six steps finish; any exception skips this and the save,
                    // so the next run repeats the same window.
                    Config.LastSync = syncUntil.Value;

                    ConfigProvider p = new ConfigProvider();
                    p.Save(Config, false);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Pulls salesmen as users with an empty password and a forced password change, so each sets
        /// a password at first login. They get no supervisor, manager or admin rights.
        /// </summary>
        public void insertXDUsers()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet entities = _sageDatabase.GetAllUsers();

                RalnoRa.Entities.UserBE entity;
                UserProvider provider = new UserProvider();

                int i = 1;

                EntitiesCount = entities.Tables[0].Rows.Count;

                foreach (DataRow row in entities.Tables[0].Rows)
                {
                    entity = new RalnoRa.Entities.UserBE();

                    // The Sage SalesmanID becomes the local user Id, the same number
                    // insertXDCustomers stores in each customer's SalesMan.
                    entity.Id = Convert.ToInt32(row["SalesmanID"].ToString());
                    entity.Name = row["SalesmanName"].ToString();
                    entity.Address = row["AddressLine1"].ToString();
                    entity.State = row["AddressLine2"].ToString();
                    entity.Country = Localization.Localization.ConvertToISOAplha2(row["CountryID"].ToString());

                    // Splits on single spaces: "1000-001 Lisboa" gives PostalCode "1000-001" and
                    // City "Lisboa"; a city of several words keeps only its first word, and a
                    // value with no space leaves City unset.
                    string[] postalCity = row["Postalcode"].ToString().Split(' ');

                    if (postalCity.Length > 0)
                    {
                        entity.PostalCode = postalCity[0].Trim();
                    }
                    else
                    {
                        entity.PostalCode = "0000-000";
                    }


                    if (postalCity.Length > 1)
                    {
                        entity.City = postalCity[1];
                    }

                    entity.MaxDiscount = StringUtils.StringToDecimal(row["MaximumDiscount"].ToString());
                    entity.Commission = StringUtils.StringToDecimal(row["ComissionOnSale"].ToString());
                    entity.Password = string.Empty;
                    entity.ChangePassword = 1;
                    entity.Supervisor = false;
                    entity.Manager = false;
                    entity.IsAdmin = false;

                    // Tries an insert first and, on any exception, saves the same entity as an
                    // update; an error from the update goes to the outer catch.
                    try
                    {
                        provider.Save(entity, true);
                    }
                    catch
                    {
                        provider.Save(entity, false);
                    }

                    if (SageConnectorSyncEvent != null)
                        SageConnectorSyncEvent(i++, entity.Name);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Pulls Sage party addresses, linking each to its local entity through PartyID as
        /// EntityKeyId and keeping AddressID as Id. Postal code and city are split exactly as in
        /// insertXDUsers, and saving uses the same insert-then-update fallback.
        /// </summary>
        public void insertXDAddress()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet entities = _sageDatabase.GetAllAddress();

                RalnoRa.Entities.EntityAddress entity;
                EntityAddressProvider provider = new EntityAddressProvider();

                int i = 1;

                EntitiesCount = entities.Tables[0].Rows.Count;

                foreach (DataRow row in entities.Tables[0].Rows)
                {
                    entity = new RalnoRa.Entities.EntityAddress();

                    entity.EntityKeyId = row["PartyID"].ToString();
                    entity.Id = Convert.ToInt32(row["AddressID"].ToString());
                    entity.AddressLine1 = row["AddressLine1"].ToString();
                    entity.AddressLine2 = row["AddressLine2"].ToString();
                    entity.Country = Localization.Localization.ConvertToISOAplha2(row["CountryID"].ToString());

                    string[] postalCity = row["Postalcode"].ToString().Split(' ');

                    if (postalCity.Length > 0)
                    {
                        entity.PostalCode = postalCity[0].Trim();
                    }
                    else
                    {
                        entity.PostalCode = "0000-000";
                    }


                    if (postalCity.Length > 1)
                    {
                        entity.City = postalCity[1];
                    }

                    // AddressTypeCode must be numeric text; anything else throws and ends the
                    // pull.
                    entity.AddressType = Convert.ToInt32(row["AddressTypeCode"].ToString());

                    try
                    {
                        provider.Save(entity, true);
                    }
                    catch
                    {
                        provider.Save(entity, false);
                    }

                    if (SageConnectorSyncEvent != null)
                        SageConnectorSyncEvent(i++, entity.AddressLine1);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds local covenant agreements from Sage customer contracts, attaching the contract
        /// items of the same customer and contract. documentsTypes and documentsSeries map Sage
        /// document and series texts to local ids, and a text missing from them leaves type or
        /// series at 0.
        /// </summary>
        public void insertXDCovenantsAgreement(Dictionary<string, int> documentsTypes, Dictionary<string, int> documentsSeries)
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet contracts = _sageDatabase.GetAllCustomerContract();
                DataSet contractsItems = _sageDatabase.GetAllCustomerContractItem();

                CovenantsAgreement entity;
                CovenantsAgreementProvider provider = new CovenantsAgreementProvider();

                int i = 1;

                EntitiesCount = contracts.Tables[0].Rows.Count;

                foreach (DataRow row in contracts.Tables[0].Rows)
                {
                    entity = new RalnoRa.Entities.CovenantsAgreement();

                    // Both ids are new Guids each time the method runs.
                    entity.Id = Guid.NewGuid();
                    // The Sage contract id serves as both Name and Description, and Name is what
                    // item rows are matched against below.
                    entity.Name = row["CUSTOMERCONTRACTID"].ToString();
                    entity.Description = row["CUSTOMERCONTRACTID"].ToString();

                    int serieId = 0;
                    documentsSeries.TryGetValue(row["SERIALTOCREATE"].ToString(), out serieId);

                    entity.DocumentSerie = serieId;

                    int typeId = 0;
                    documentsTypes.TryGetValue(row["DOCUMENTTOCREATE"].ToString(), out typeId);

                    entity.DocumentType = typeId;

                    // Sage periodicity codes: 0 takes DAYS as a day count, 1, 2, 3, 4 and 8 give
                    // month periods of 1, 2, 3, 6 and 4, 5 is yearly and 7 is two weeks. Any other
                    // code leaves PeriodicityType unset and the value at 1.
                    int dV = Convert.ToInt32(row["PERIODICITY"].ToString());

                    entity.PeriodicityValue = 1;

                    switch (dV)
                    {
                        case 0:
                            entity.PeriodicityType = (int)DeliveryModeValues.DAYS_NUMBER;
                            entity.PeriodicityValue = Convert.ToInt32(row["DAYS"].ToString());
                            break;
                        case 1:
                            entity.PeriodicityType = (int)DeliveryModeValues.MONTH_NUMBER;
                            break;
                        case 2:
                            entity.PeriodicityType = (int)DeliveryModeValues.MONTH_NUMBER;
                            entity.PeriodicityValue = 2;
                            break;
                        case 3:
                            entity.PeriodicityType = (int)DeliveryModeValues.MONTH_NUMBER;
                            entity.PeriodicityValue = 3;
                            break;
                        case 4:
                            entity.PeriodicityType = (int)DeliveryModeValues.MONTH_NUMBER;
                            entity.PeriodicityValue = 6;
                            break;
                        case 5:
                            entity.PeriodicityType = (int)DeliveryModeValues.YEAR_NUMBER;
                            break;
                        case 7:
                            entity.PeriodicityType = (int)DeliveryModeValues.WEEK_NUMBER;
                            entity.PeriodicityValue = 2;
                            break;
                        case 8:
                            entity.PeriodicityType = (int)DeliveryModeValues.MONTH_NUMBER;
                            entity.PeriodicityValue = 4;
                            break;
                    }

                    entity.PaymentMode = Convert.ToInt32(row["PAYMENTID"].ToString());

                    entity.IsGlobal = false;
                    // Cast straight to the enum, so Sage price line n becomes the
                    // CovenantAgreementPrices value n.
                    entity.PriceType = (CovenantAgreementPrices)Convert.ToInt32(row["PRICELINEID"].ToString());
                    // Only the text FALSE, in any case, gives false; TRUE, empty or any other text
                    // gives true.
                    entity.WithTax = !row["CONTRACTTAXINCLUDED"].ToString().Equals("FALSE", StringComparison.InvariantCultureIgnoreCase);
                    entity.CustomerCovenantAgreementId = Guid.NewGuid();
                    // An unparsable LastContractDate ends as DateTime.MinValue.
                    DateTime lastProcessDate = DateTime.MinValue;
                    DateTime.TryParse(row["LastContractDate"].ToString(), out lastProcessDate);
                    entity.LastProcessDate = lastProcessDate;

                    DateTime initialDate = DateTime.MinValue;
                    DateTime.TryParse(row["InitialDate"].ToString(), out initialDate);
                    entity.InitialDate = initialDate;

                    DateTime finalDate = DateTime.MaxValue;
                    DateTime.TryParse(row["FinalDate"].ToString(), out finalDate);
                    entity.FinalDate = finalDate;

                    DateTime nextDate = DateTime.MinValue;
                    DateTime.TryParse(row["NextContractDate"].ToString(), out nextDate);
                    entity.NextDate = nextDate;

                    entity.EntityKeyId = row["CustomerID"].ToString();
                    entity.Address = Convert.ToInt32(row["PartyAddressId"].ToString());

                    entity.ItemList = new List<CovenantAgreementItem>();
                    CovenantAgreementItem item;
                    // Scans every item row for each contract; a row belongs when its CustomerID
                    // matches ignoring case and its CustomerContractID equals Name exactly, case
                    // included.
                    foreach (DataRow itemrow in contractsItems.Tables[0].Rows)
                    {
                        if (entity.EntityKeyId.Equals(itemrow["CustomerID"].ToString(), StringComparison.InvariantCultureIgnoreCase)
                            && entity.Name.Equals(itemrow["CustomerContractID"].ToString()))
                        {
                            item = new CovenantAgreementItem();
                            item.ItemKeyId = itemrow["ItemId"].ToString();
                            item.Description = itemrow["ItemDescription"].ToString();
                            item.Quantity = StringUtils.StringToDecimal(itemrow["Quantity"].ToString());
                            item.UnitPrice = StringUtils.StringToDecimal(itemrow["UnitPrice"].ToString());
                            // UnitPrice fills both UnitPrice and NetPrice.
                            item.NetPrice = StringUtils.StringToDecimal(itemrow["UnitPrice"].ToString());
                            item.TaxIncludedPrice = StringUtils.StringToDecimal(itemrow["TaxIncludedPrice"].ToString());
                            item.Discount = StringUtils.StringToDecimal(itemrow["Discount"].ToString());

                            entity.ItemList.Add(item);
                        }
                    }

                    // A save error is written to the console and rethrown, which ends the whole
                    // pull through the outer catch.
                    try
                    {
                        provider.Save(entity, true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        throw ex;
                    }

                    if (SageConnectorSyncEvent != null)
                        SageConnectorSyncEvent(i++, entity.Name);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists each distinct TransDocumentID among Sage contracts as a key with an empty value;
        /// repeats are skipped.
        /// </summary>
        public Dictionary<string, string> GetSageContractsDocumentsTypes()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet contracts = _sageDatabase.GetAllSageContractsDocumentsTypes();

                Dictionary<string, string> result = new Dictionary<string, string>();
                foreach (DataRow row in contracts.Tables[0].Rows)
                {
                    string key = row["TransDocumentID"].ToString();

                    if (!result.ContainsKey(key))
                        result.Add(key, "");
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns Sage taxable groups as (id, description) pairs; unlike the other methods it
        /// returns null on any error instead of rethrowing.
        /// </summary>
        public List<System.Tuple<int, string>> GetSageTaxableGroups()
        {
            try
            {
                List<System.Tuple<int, string>> result = new List<System.Tuple<int, string>>();
                SageDatabase sageDatabase = new SageDatabase(Config);

                foreach (DataRow row in sageDatabase.GetTaxableGroups().Tables[0].Rows)
                {
                    int group = Convert.ToInt32(row["TaxableGroupId"].ToString());
                    string description = row["Description"].ToString();

                    result.Add(new System.Tuple<int, string>(group, description));
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return null;
            }
        }

        /// <summary>
        /// Collects each distinct Series among Sage contracts with value 0, in the same
        /// string-to-int shape as the documentsSeries parameter of insertXDCovenantsAgreement.
        /// </summary>
        public Dictionary<string, int> GetSageContractsDocumentsSeries()
        {
            try
            {
                SageDatabase _sageDatabase = new SageDatabase(Config);

                DataSet contracts = _sageDatabase.GetAllSageContractsDocumentsSeries();

                Dictionary<string, int> result = new Dictionary<string, int>();
                foreach (DataRow row in contracts.Tables[0].Rows)
                {
                    string key = row["Series"].ToString();

                    if (!result.ContainsKey(key))
                        result.Add(key, 0);
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps each local price slot to an index in the totals and nets arrays: Price0 feeds the
        /// purchase price and Price1 to Price5 feed retail prices 1 to 5. Being a struct, any unset
        /// field is 0, the first column.
        /// </summary>
        public struct PriceConfiguration
        {
            public int Price0 { get; set; }

            public int Price1 { get; set; }

            public int Price2 { get; set; }

            public int Price3 { get; set; }

            public int Price4 { get; set; }

            public int Price5 { get; set; }

            /// <summary>
            /// Set to 1 by both built-in defaults, which leave XDTerminal at 0.
            /// </summary>
            public int WorkstationId { get; set; }

            public int XDTerminal { get; set; }
        }
    }
}
