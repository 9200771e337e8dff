/*
 * Turns a stored sales-document header and its body rows into a populated document of type T, and
 * returns null (`default(T)`) if any step throws. With `LoadFullData`, the entity, payment mode
 * and payment type come from the global caches and, failing that, from database providers. Without
 * it, they are rebuilt from the header's own fields. The body rows are then walked twice. The
 * first pass sums per-tax totals for the header. The second builds `SalesDocumentDetail` lines and
 * attaches attributes, batches, serial numbers, item issues, stock and extendable data loaded by
 * document Guid. Payment details are enriched with bank, voucher or TPA records keyed by their
 * `ChildGuid`, and document-level totals are accumulated line by line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SalesDocumentProvider
    {
        /// <summary>
        /// Both catch blocks log the exception and return `default(T)`, so callers get null rather
        /// than a partly built document when any lookup, provider or detail fill fails.
        /// `wasSuspended` redirects the extendable-data reads to the suspended tables and also
        /// skips the stock bookkeeping.
        /// </summary>
        public T BuildFromOldEntities<T>(DocumentHeaderBE header, List<DocumentBodyBE> bodyList, bool LoadFullData = true, bool wasSuspended = false) where T : ItemTransactionDocument, new()
        {
            // The `new()` constraint on T is what allows the concrete document type to be created
            // here before any field is known.
            var document = new T();
            document.Guid = header.Guid;

            // This lightweight account is always built from the header, in both the full and the
            // light branch. Its balance and contacts are copied from the resolved entity further
            // down, after that entity exists.
            var entityForAccountDto = new Account {
                KeyId = header.EntityKeyId,
                Name = header.EntityDescription
            };

            Entity entity = null;

            if (LoadFullData)
            {
                // A cached entity is used first so that a document for a known customer needs no
                // database read.
                if (GlobalVars.GlobalDictionaryEntities.ContainsKey(header.EntityKeyId))
                {
                    var source = GlobalVars.GlobalDictionaryEntities[header.EntityKeyId];
                    // The cached entity is deep-copied through a JSON round trip, so the `Vat` and
                    // `Country` overwritten below change only this copy.
                    // `ReferenceLoopHandling.Ignore` skips self-referencing properties instead of
                    // throwing during serialization.
                    entity = JsonConvert.DeserializeObject<Entity>(JsonConvert.SerializeObject(source, Formatting.None, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
                    // `CustomValues` are refilled from the source's own entries, so the copy holds
                    // the original value objects rather than whatever JSON deserialization
                    // produced for object-typed values.
                    entity.CustomValues.Clear();
                    foreach (KeyValuePair<string, object> customValue in source.CustomValues)
                    {
                        entity.CustomValues.Add(customValue.Key, customValue.Value);
                    }
                }

                var entityProvider = new EntityProvider(_currentDb);

                // The database is queried only when the cache had no match and there is a key to
                // look up. An empty `EntityKeyId` goes straight to an empty entity.
                if (entity == null && !string.IsNullOrEmpty(header.EntityKeyId))
                    entity = entityProvider.Get(header.EntityKeyId);

                if (entity == null)
                    entity = new Entity { };
                else
                {
                    // Balance calculation is switched on only for entities with a real key. A
                    // blank key or the key "0" leaves it off.
                    if (!string.IsNullOrWhiteSpace(entity.KeyId) && entity.KeyId != "0")
                            entity.AllowBalanceCalculation(true);
                }


                // Header values override the VAT and country of the loaded entity, so the document
                // shows what was stored when it was saved.
                entity.Vat = header.EntityVat;

                entity.Country = header.EntityCountry;
                // Each of these global-list lookups yields null when no item has the header's id.
                // The payment fields get database or empty fallbacks below; type and series do
                // not.
                document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == header.DocumentTypeId);

                document.SeriesEntity = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == header.SerieId);

                document.PaymentMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.Id == header.PaymentModeId);

                document.PaymentType = GlobalVars.GlobalListPaymentType.FirstOrDefault(x => x.Id == header.PaymentType);

                // A payment mode missing from the global list is read from the database. If that
                // also finds nothing, an empty `PaymentModeBE` keeps the property non-null.
                if (document.PaymentMode == null)
                {
                    var paymentModeProvider = new PaymentModeProvider(_currentDb);
                    document.PaymentMode = paymentModeProvider.Get(header.PaymentModeId);
                }

                if (document.PaymentMode == null)
                    document.PaymentMode = new PaymentModeBE { };


                // Payment type gets only the database fallback here. The empty-object fallback
                // after the branch covers the case where that lookup also returns null.
                if (document.PaymentType == null)
                {
                    var paymentTypeProvider = new PaymentTypeProvider(_currentDb);
                    document.PaymentType = paymentTypeProvider.Get(header.PaymentType);
                }

                // `FillHeaderExtraData` fills `document.ExtraInfo`, which the next check reads.
                FillHeaderExtraData(document);

                // A non-blank customer identification issuer country from the extra info takes
                // precedence over the header's `EntityCountry` assigned above.
                if (document.ExtraInfo != null && !string.IsNullOrWhiteSpace(document.ExtraInfo.CustomerIdentificationIssuerCountry))
                {
                    entity.Country = document.ExtraInfo.CustomerIdentificationIssuerCountry;
                }

            }
            else
            {

                // Light mode makes no entity or payment lookups in the database. The entity is
                // rebuilt only from the address and identity fields stored on the header.
                entity = new Entity();
                entity.KeyId = header.EntityKeyId;
                entity.Vat = header.EntityVat;
                entity.Name = header.EntityDescription;
                entity.Address = header.EntityAddress;
                entity.PostalCode = header.EntityPostalCode;
                entity.State = header.EntityState;
                entity.City = header.EntityCity;
                entity.Country = header.EntityCountry;
                document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == header.DocumentTypeId);

                document.SeriesEntity = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == header.SerieId);

                document.PaymentMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.Id == header.PaymentModeId);

                document.PaymentType = GlobalVars.GlobalListPaymentType.FirstOrDefault(x => x.Id == header.PaymentType);

            }

            // An unknown currency id still yields a currency object carrying that id. In both
            // cases the header's stored rate is then written onto the object the document will
            // use.
            var globalCurrency = GlobalVars.GlobalCurrencyList.FirstOrDefault(x => x.Id == header.CurrencyId);
            DocumentCurrencyBE docCurrency;
            if (globalCurrency == null)
            {
                docCurrency = new DocumentCurrencyBE() {Id = header.CurrencyId};
            }
            else
            {
                docCurrency = globalCurrency.Clone();
            }
            docCurrency.EuroConvertionRate = header.CurrencyRate;

            // In light mode the entity is freshly created, so the account receives whatever
            // defaults `Entity` has for balance, email and contacts.
            entityForAccountDto.Balance = entity.Balance;
            entityForAccountDto.ContactEmail = entity.ContactEmail;
            entityForAccountDto.ContactList = entity.ContactList;

            // These checks run after both branches. The light branch and a failed provider lookup
            // can leave either property null, and later code can rely on them being non-null.
            if (document.PaymentMode == null)
                document.PaymentMode = new PaymentModeBE { };

            if (document.PaymentType == null)
                document.PaymentType = new PaymentTypeBE { };

            // The document address always has `Guid.Empty` as its id and is taken from the
            // header's entity fields, not from the entity's stored addresses.
            var docAddress = new Address()
            {
                Id = Guid.Empty,
                Line1 = header.EntityAddress,
                PostalCode = header.EntityPostalCode,
                StateOrProvince = header.EntityState,
                City = header.EntityCity,
                Country = header.EntityCountry
            };

            var headerDiscountPercentage = new DiscountPercentage();
            headerDiscountPercentage.Percentage1 = header.DiscountPercent1;
            headerDiscountPercentage.Percentage2 = header.DiscountPercent2;
            headerDiscountPercentage.Percentage3 = header.DiscountPercent3;
            // A fixed header discount value is stored as `TotalPercentage` only when all three
            // percentages are zero. For example, `DiscountValue` 5 with percents 0/0/0 gives
            // `TotalPercentage` 5, while percent1 10 leaves `TotalPercentage` untouched.
            if (header.DiscountValue != decimal.Zero && header.DiscountPercent1 == decimal.Zero && header.DiscountPercent2 == decimal.Zero && header.DiscountPercent3 == decimal.Zero)
            {
                headerDiscountPercentage.TotalPercentage = header.DiscountValue;
            }

            // Each `TaxValue` in this list accumulates the totals of every line that shares its
            // tax id.
            var headerTaxes = new List<TaxValue>();

            if (bodyList != null)
            {
                try
                {
                    
                    // First pass over the body: comment rows carry no amounts and are skipped.
                    foreach (var detailContainer in bodyList)
                    {
                        if (detailContainer.ItemType == (int)ItemType.comment)
                            continue;

                        var detailsList = new List<DocumentBodyBE>();

                        // A container with children contributes its children's amounts instead of
                        // its own, so the same amounts are not counted twice.
                        if (detailContainer.ChildList != null && detailContainer.ChildList.Count > 0)
                        {
                            detailsList.AddRange(detailContainer.ChildList);
                        }
                        else
                        {
                            detailsList.Add(detailContainer);
                        }

                        foreach (var detail in detailsList)
                        {
                            // Tax totals are keyed by `TaxId`. The first line with a given id
                            // creates the entry; later lines only add to it.
                            var tax = headerTaxes.FirstOrDefault(x => x.Id == detail.TaxId);

                            if (tax == null)
                            {
                                var taxBE = GlobalVars.GlobalListTaxes.FirstOrDefault(x => x.Id == detail.TaxId);
                                tax = new TaxValue();
                                // An id missing from the global tax list produces a `TaxValue`
                                // that is never added to `headerTaxes`. The amounts added to it
                                // below therefore appear nowhere in `document.Taxes`.
                                if (taxBE != null)
                                {
                                    tax.Description = taxBE.Description;
                                    tax.DocumentDescription = taxBE.DocumentDescription;
                                    tax.ExemptionKeyId = taxBE.ExemptionKeyId;
                                    tax.Id = taxBE.Id;
                                    // The rate and the secondary rate come from the first line
                                    // seen for this tax id, not from the global tax definition.
                                    tax.Tax = detail.TaxValue;
                                    tax.TaxCode = taxBE.TaxCode;
                                    tax.TaxType = taxBE.TaxType;
                                    var secondaryTaxBE = GlobalVars.GlobalListTaxes.FirstOrDefault(x => x.Id == detail.SecondTaxId);
                                    if (secondaryTaxBE != null)
                                    {
                                        tax.SecondaryId = secondaryTaxBE.Id;
                                        tax.SecondaryTax = detail.SecondTaxValue;
                                    }
                                    headerTaxes.Add(tax);
                                }
                            }

                            // Worked example: two lines with the same `TaxId` and `TotalTaxAmount`
                            // 2.30 and 1.15 leave the entry's `TaxAmount` at 3.45. Net, total and
                            // secondary amounts are summed the same way.
                            tax.TaxAmount += detail.TotalTaxAmount;
                            tax.TaxIncidenceAmount += detail.TotalNetAmount;
                            tax.TaxTotalAmount += detail.TotalAmount;
                            tax.SecondaryTaxAmount += detail.SecondTaxAmount;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return default(T);
                }
            }

            document.IsNew = false;
            document.Account = entityForAccountDto;
            document.Address = docAddress;
            document.CreateDate = header.CreationDate;
            document.LastChange = header.SyncStamp;
            document.Currency = docCurrency;
            document.HasTaxIncludedPrices = header.HasTaxIncludedPrices;
            // The header discount amount is the document's total discount minus the part that came
            // from lines. For example, `TotalDiscounts` 12 with `LineDiscountAmount` 7 gives 5.
            document.HeaderDiscountAmount = header.TotalDiscounts - header.LineDiscountAmount;
            document.HeaderDiscountPercentage = headerDiscountPercentage;
            // When `TotalPercentage` reads zero, the header discount amount is forced to 0
            // whatever the subtraction above gave.
            if (headerDiscountPercentage.TotalPercentage == decimal.Zero)
            {
                document.HeaderDiscountAmount = 0;
            }
            document.LineDiscountAmount = header.LineDiscountAmount;
            document.HoldingTaxPercentage = header.HoldingTaxValue;
            document.HoldingTaxAmount = header.TotalHoldingTaxes;
            document.Number = header.Number;
            document.OsDate = header.OsDate;
            document.PaidAmount = header.PaidAmount;
            document.Series = header.SerieId;
            document.SignatureHashPT = header.SignatureHashPT;
            document.SignatureStampPT = header.SignatureStampPT;
            document.SignatureVersionPT = header.SignatureVersionPT;
            document.TotalIncome = header.TotalIncome;
            document.TotalNetAmount = header.TotalNetAmount;
            document.TotalAmount = header.Total;
            document.TotalTaxAmount = header.TotalTaxAmount;
            document.TotalTaxes = header.TotalTaxes;
            document.TotalServiceTax = header.TotalServiceTax;
            document.Taxes = headerTaxes;
            document.Type = header.DocumentTypeId;
            document.Entity = entity;
            document.NumbersCopies = header.NumberCopies;
            document.ExternalDocumentPrimaryKey = new ExternalDocumentPrimaryKey { ConcatenatedString = header.DocReference };

            // Lines are gathered in this collection and assigned to `document.Details` only at the
            // end, after every step has succeeded.
            var listDetails = new ObservableCollection<SalesDocumentDetail>();
            document.DueDate = header.DueDate;
            document.DueValue = header.DueValue;

            document.LoadPlaceDate = header.LoadPlaceDate;
            document.UnloadPlaceDate = header.UnloadPlaceDate;

            // Load and unload places are rebuilt from their stored description strings by
            // `FunctionValidation.GetAddress`.
            document.LoadPlace = FunctionValidation.GetAddress(header.LoadPlaceDescription);
            document.UnloadPlace = FunctionValidation.GetAddress(header.UnloadPlaceDescription);
            document.Observation = header.Obs;

            document.CarrierDescription = header.CarrierDescription;
            document.StatusReason = header.StatusReason;
            document.EmissionReason = header.EmissionReason;
            document.ATDocCodeId = header.ATDocCodeId;
            document.Deleted = header.Deleted;
            document.SalesManId = header.CreationUserId;

            // The salesman object is resolved only in full mode and only when the employee list
            // holds entries. Otherwise only `SalesManId` is set.
            if (GlobalVars.GlobalListEmployee != null && GlobalVars.GlobalListEmployee.Count > 0 && LoadFullData)
            {
                document.SalesMan = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == document.SalesManId);
            }

            document.CloseUserId = header.CloseUserId;
            document.PaymentDetails = header.InvoicePaymentDetailsList;
            document.EntityAddressId = header.EntityAddressId;
            document.ExtraDocReference = header.ExtraDocReference;
            document.CashierFlow = header.CashierFlow;
            document.CheckingAccountFlow = header.CheckingAccountFlow;
            document.DocumentKeyId = header.DocumentKeyId;
            document.InvoiceType = header.InvoiceType; 
            document.RoundValue = header.RoundValue;
            document.Closed = header.Closed;
            document.Points = header.Points;
            document.QeroDiscountAmount = header.QeroDiscountAmount;
            document.CashierAccountSessionId = header.Session;
            document.Table = header.SaleZoneAreaObjectId;
            document.CheckSum = header.CheckSum;
            document.ClientVat = header.ClientVat;
            document.DocumentSeriesId = header.DocumentSeriesId;

            // The first region whose id matches the header's `TaxRegionId` is used.
            if (GlobalVars.GlobalListRegions != null)
            {
                foreach (var region in GlobalVars.GlobalListRegions)
                {
                    if (header.TaxRegionId == region.Id)
                    {
                        document.TaxRegion = region;
                        break;
                    }
                }
            }

            // A positive region id with no match still yields a region object with that id and the
            // description "UNKNOWN". An id of zero or less leaves `TaxRegion` null.
            if (document.TaxRegion == null && header.TaxRegionId > 0)
            {
                document.TaxRegion = new XConfigRegionBE() { Id = header.TaxRegionId, Description = "UNKNOWN" };
            }


            try
            {
                // Everything from here to the header extendable fill shares one try block. Any
                // failure in payments, detail tables, stock or lines returns `default(T)`.
                if (document.PaymentDetails != null)
                {
                    // More than one non-change payment line replaces the payment type with an
                    // empty `PaymentTypeBE`, because a single type no longer describes the whole
                    // payment.
                    if (document.PaymentDetails.Count(x => x.IsChange == false) > 1)
                    {
                        document.PaymentType = new PaymentTypeBE() {  };
                    }

                    foreach (var paymentDetail in document.PaymentDetails)
                    {

                        // Only payment lines that point at a child record are enriched. The bank
                        // detail is tried first for every mechanism.
                        if (paymentDetail.ChildGuid != Guid.Empty)
                        {
                            var bankDetailProvider = new PaymentBankDetailsProvider(_currentDb);
                            paymentDetail.PaymentBankDetail = bankDetailProvider.Get(paymentDetail.ChildGuid);

                            //Voucher Detail
                            if (paymentDetail.PaymentMechanism.Equals("CO") && paymentDetail.PaymentBankDetail == null)
                            {
                                var voucherDetailProvider = new VoucherPaymentDetailProvider(_currentDb);
                                paymentDetail.VoucherPaymentDetail = voucherDetailProvider.Get(paymentDetail.ChildGuid);
                                paymentDetail.VoucherPaymentDetail.Voucher.IsNewForDocument = false;
                            }

                            //TPA Detail
                            if ((paymentDetail.PaymentMechanism.Equals("CC") || paymentDetail.PaymentMechanism.Equals("CD")))
                            {
                                // For mechanisms "CC" and "CD", the TPA detail is read only when
                                // neither a bank nor a voucher detail was attached.
                                if (paymentDetail.PaymentBankDetail == null && paymentDetail.VoucherPaymentDetail == null)
                                {
                                    var tpaPaymentDetailProvider = new TPAPaymentDetailProvider(_currentDb);
                                    paymentDetail.TPAPaymentDetail = tpaPaymentDetailProvider.Get(paymentDetail.ChildGuid);

                                }


                            }



                        }






                    }

                }


                // The second pass runs only when body rows were supplied. Without them the
                // document keeps an empty `Details` collection and no references or stock.
                if (bodyList != null)
                {
            
                    // All per-line auxiliary data for the document comes back as named tables. A
                    // table that is not in the result gives null from `FirstOrDefault`, and that
                    // null is passed on to the matching helper.
                    var dtList = GetDocumentDetailsData(document.Guid, LoadFullData, wasSuspended);
                    var refData = dtList.FirstOrDefault(x => x.TableName == "references");
                    var attributesData = dtList.FirstOrDefault(x => x.TableName == "attributes");
                    var batchesData = dtList.FirstOrDefault(x => x.TableName == "batches");
                    var serialNumbersData = dtList.FirstOrDefault(x => x.TableName == "serialNumbers");
                    var itemIssuesData = dtList.FirstOrDefault(x => x.TableName == "ItemIssues");
                    var extraTablesForReferences = new DocumentExtraFieldReferenceProvider(_currentDb).GetAll(dtList.FirstOrDefault(x => x.TableName == "extraTableReferences"));

                    var documentRefProvider = new DocumentReferenceProvider(_currentDb);
                    document.DocumentReferences = documentRefProvider.GetAllForDocument(refData);


                    //Stock
                    var itemStockProvider = new ItemStockProvider();
                    // The flag passed to the stock lookup is true only when the document type's
                    // `DocumentType` equals 3.
                    var typeIsTransfer = document.TypeEntity.DocumentType == 3;
                    // The advancement totals are reset because they are accumulated line by line
                    // below.
                    document.AdvancementNetAmount = 0;
                    document.AdvancementTaxIncludedAmount = 0;
                    var stockDict = itemStockProvider.GetAllForDocument(document.Guid, typeIsTransfer);
                    // `OriginalStock` maps each item's unique stock key to the summed quantity of
                    // its lines in this document.
                    document.OriginalStock = new Dictionary<string, decimal>();

                    // Each helper groups its table's rows into a dictionary keyed by the Guid of
                    // the line or component the rows belong to.
                    Dictionary<Guid, List<ItemAttributeElement>> allAttributes = GetAllAttributes(attributesData);
                    Dictionary<Guid, List<ItemBatch>> allBatches = GetAllBatches(batchesData);
                    Dictionary<Guid, List<ItemSerialNumber>> allSerialNumbers = GetAllSerialNumbers(serialNumbersData);
                    Dictionary<Guid, List<ItemIssue>> allItemIssues = GetAllItemIssues(itemIssuesData);

                    foreach (var detail in bodyList)
                    {
                        // Body rows without an item key produce no detail line at all and add
                        // nothing to the document totals.
                        if (!string.IsNullOrEmpty(detail.ItemKeyId))
                        {
                            var documentDetail = new SalesDocumentDetail();
                            documentDetail.FillFromBody(document, detail);

                            if (LoadFullData)
                            {

                                // Attributes, batches, serial numbers and item issues are attached
                                // only in full mode, and only when a group exists for this line's
                                // Guid.
                                if (allAttributes.ContainsKey(documentDetail.Guid))
                                {
                                    documentDetail.AttributesInfo = new ItemDocAttributeInfo { Attributes = ItemAttributeElement.ReorderAttributesByUserConfig(documentDetail.ItemKeyId, allAttributes[documentDetail.Guid]) ?? new List<ItemAttributeElement>() };
                                }

                                if (allBatches.ContainsKey(documentDetail.Guid))
                                {
                                    documentDetail.Batches = allBatches[documentDetail.Guid];
                                }

                                if (allSerialNumbers.ContainsKey(documentDetail.Guid))
                                {
                                    documentDetail.ListItemSerialNumber = allSerialNumbers[documentDetail.Guid];
                                }


                                if (allItemIssues.ContainsKey(documentDetail.Guid))
                                {
                                    documentDetail.ItemIssues = allItemIssues[documentDetail.Guid];
                                }

                                // Components of a composite item get their own attributes, batches
                                // and serial numbers by component Guid. Item issues are attached
                                // only to the parent line.
                                if (documentDetail.Item.ItemType == (int)ItemType.Composite && documentDetail.HasComponents)
                                {
                                    foreach (var component in documentDetail.Components)
                                    {
                                        // Each component, and each of its batches and serial
                                        // numbers, is tagged with the parent line's item key so it
                                        // can be traced back to the composite.
                                        component.ComponentBelongs = detail.ItemKeyId;

                                        if (allAttributes.ContainsKey(component.Guid))
                                        {
                                            component.AttributesInfo = new ItemDocAttributeInfo { Attributes = ItemAttributeElement.ReorderAttributesByUserConfig(component.ItemKeyId, allAttributes[component.Guid]) ?? new List<ItemAttributeElement>() };
                                        }

                                        if (allBatches.ContainsKey(component.Guid))
                                        {
                                            component.Batches = allBatches[component.Guid];
                                        }

                                        if (allSerialNumbers.ContainsKey(component.Guid))
                                        {
                                            component.ListItemSerialNumber = allSerialNumbers[component.Guid];
                                        }

                                        if (component != null && component.Batches != null && component.Batches.Count > 0)
                                        {
                                            foreach (var itembatch in component.Batches)
                                            {
                                                itembatch.ComponentBelongs = documentDetail.ItemKeyId;
                                            }
                                        }

                                        if (component != null && component.ListItemSerialNumber != null && component.ListItemSerialNumber.Count > 0)
                                        {
                                            foreach (var itemserialnumber in component.ListItemSerialNumber)
                                            {
                                                itemserialnumber.ComponentBelongs = documentDetail.ItemKeyId;
                                            }
                                        }

                                    }

                                }

                            }



                            // Stock bookkeeping is skipped for suspended documents.
                            if (!string.IsNullOrEmpty(documentDetail.ItemKeyId) && !wasSuspended)
                            {
                                var itemStck = new ItemStock
                                {
                                    ItemKeyId = documentDetail.ItemKeyId
                                };

                                if (documentDetail.HasAttributes())
                                {
                                    itemStck.Attributes = documentDetail.ItemAttributes;
                                }

                                // The stock key combines the item key with the line's attributes
                                // when it has any, so the same item with different attributes is
                                // tracked separately.
                                var itemUniqueKey = itemStck.GetUniqueKey(false);

                                // Current stock is taken per origin warehouse. If the item key is
                                // known but the warehouse is not, `CurrentStock` keeps what
                                // `FillFromBody` set. If the key is unknown, lines that move stock
                                // get an empty `ItemStock`.
                                if (stockDict.ContainsKey(itemUniqueKey))
                                {
                                    if (stockDict[itemUniqueKey].ContainsKey(documentDetail.OriginWarehouse))
                                    {
                                        documentDetail.CurrentStock = stockDict[itemUniqueKey][documentDetail.OriginWarehouse];
                                    }
                                }
                                else
                                {
                                    if (documentDetail.StockFlow != StockFlow.Do_Nothing)
                                        documentDetail.CurrentStock = new ItemStock();
                                }

                                // Quantities for the same key add up. For example, two lines of
                                // one item with quantities 2 and 3 record 5.
                                if (!document.OriginalStock.ContainsKey(itemUniqueKey))
                                    document.OriginalStock.Add(itemUniqueKey, documentDetail.Quantity);
                                else document.OriginalStock[itemUniqueKey] += documentDetail.Quantity;
                            }

                            // Extendable data is read only for the `RalnoRa_PharmacyDev` program
                            // on an SQLite database in full mode. Suspended documents read it from
                            // the "SuspendedDocumentsBodys" table.
                            if (XDLicence.DefaultXDProg == License.XDProg.RalnoRa_PharmacyDev && _currentDb.DbType == (int)IniFile.DatabaseType.SQLite && LoadFullData)
                            {
                                var dataProvider = new ExtendableObjectDataProvider<SalesDocumentDetail>(_currentDb);
                                if (wasSuspended)
                                    dataProvider.Fill(ref documentDetail, "SuspendedDocumentsBodys");
                                else
                                    dataProvider.Fill(ref documentDetail);

                                dataProvider.FillExtraTableReference(ref documentDetail, extraTablesForReferences, documentDetail.Guid.ToString());

                            }

                            // Child rows become child details of this line. Each child's tax value
                            // is also added to the parent's `TaxValues`.
                            if (detail.ChildList.Count > 0)
                            {
                                foreach (var child in detail.ChildList)
                                {
                                    // Any line that has children has its item's `TaxOverProfit`
                                    // set to true.
                                    documentDetail.Item.TaxOverProfit = true;
                                    var childDetail = new SalesDocumentDetail();
                                    childDetail.FillFromBody(document, child);

                                    if (XDLicence.DefaultXDProg == License.XDProg.RalnoRa_PharmacyDev && _currentDb.DbType == (int)IniFile.DatabaseType.SQLite && LoadFullData)
                                    {
                                        var dataProvider = new ExtendableObjectDataProvider<SalesDocumentDetail>(_currentDb);
                                        dataProvider.Fill(ref childDetail);
                                        // Child lines use the default extendable table and the
                                        // overload that takes the document Guid, whatever
                                        // `wasSuspended` is.
                                        dataProvider.FillExtraTableReference(ref childDetail, document.Guid, childDetail.Guid.ToString());
                                    }

                                    documentDetail.ChildDetails.Add(childDetail);
                                    documentDetail.TaxValues.Add(childDetail.TaxValue);
                                }

                                // The parent's tax value becomes a copy of the first child's with
                                // its amounts zeroed, so the amounts are carried only by the
                                // children. The count check above guarantees that index 0 exists.
                                documentDetail.TaxValue = documentDetail.ChildDetails[0].TaxValue.Clone();
                                documentDetail.TaxValue.TaxAmount = 0;
                                documentDetail.TaxValue.TaxIncidenceAmount = 0;
                                documentDetail.TaxValue.TaxTotalAmount = 0;
                            }

                            listDetails.Add(documentDetail);

                            // Shipment cost lines add their gross and net totals to the document's
                            // shipment costs.
                            if (documentDetail.Item.ItemType == (int)ItemType.ShipmentCosts)
                            {
                                document.ShipmentCosts += documentDetail.TotalAmount;
                                document.ShipmentNetCosts += documentDetail.TotalNetAmount;
                            }
                            else if (documentDetail.Item.ItemType == (int)ItemType.ReturnablePackage || documentDetail.Item.IsUndeductableEcoTax())
                            {
                                // Returnable packages and undeductable eco-tax lines are split by
                                // sign. For example, a `TotalAmount` of -1.50 adds 1.50 to
                                // `ValueDeductions`, and a total of exactly 0 also goes to
                                // deductions, where it adds nothing.
                                if (documentDetail.TotalAmount > 0)
                                {
                                    document.ValuesAdditions += documentDetail.TotalAmount;
                                }
                                else
                                {
                                    document.ValueDeductions += Math.Abs(documentDetail.TotalAmount);
                                }
                            }

                            if (!documentDetail.Item.IsUndeductableEcoTax() && !documentDetail.Item.IsInformativeEcoTax())
                            {
                                // Gross totals are unit price times quantity, rounded per line to
                                // two places with halves away from zero. For example, 0.125 × 3 =
                                // 0.375 adds 0.38. Undeductable and informative eco-tax lines are
                                // excluded.
                                document.GrossTotalNetAmount += Math.Round(documentDetail.Price.NetPrice * documentDetail.Quantity, 2, MidpointRounding.AwayFromZero);
                                document.GrossTotalAmount += Math.Round(documentDetail.Price.TaxIncludedPrice * documentDetail.Quantity, 2, MidpointRounding.AwayFromZero);
                            }

                            if (documentDetail.Item.ItemType == (int)ItemType.Advance)
                            {
                                // Advance totals use the raw body row's net and total values
                                // rather than the values on the filled detail.
                                document.AdvancementNetAmount += detail.TotalNetAmount;
                                document.AdvancementTaxIncludedAmount += detail.Total;
                            }

                            // Each line with a non-zero holding tax percentage overwrites the
                            // header value, so the last such line wins.
                            if (documentDetail.HoldingTaxPercentage != decimal.Zero)
                            {
                                document.HoldingTaxPercentage = documentDetail.HoldingTaxPercentage;
                            }
                        }
                    }
                }


                // Header extendable data follows the same program, database and full-mode
                // condition as the lines, with "SuspendedDocumentsHeaders" used for suspended
                // documents.
                if (XDLicence.DefaultXDProg == License.XDProg.RalnoRa_PharmacyDev && _currentDb.DbType == (int)IniFile.DatabaseType.SQLite && LoadFullData)
                {
                    var dataProvider = new ExtendableObjectDataProvider<T>(_currentDb);
                    if (wasSuspended)
                        dataProvider.Fill(ref document, "SuspendedDocumentsHeaders");
                    else
                        dataProvider.Fill(ref document);

                    dataProvider.FillExtraTableReference(ref document, document.Guid, null);

                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return default(T);
            }

            // Reached only when nothing above threw, so a returned document always has its full
            // detail list attached.
            document.Details = listDetails;
            return document;
        }
    }
}
