/*
 * Attaches a selected customer or supplier entity to the current document and derives header
 * settings from it: address, salesman, tax region, payment mode and type, line discount, supplier
 * item codes, and load and unload places. SetEntity is the entry point. It clones the entity,
 * loads its balance, stores it on _document, runs the private helpers in a fixed order, then
 * raises property-changed notifications for bound views. The helpers share _document,
 * _customerLineDiscount, _itemSupplierData and the suspended and advancement document counters.
 * The address and date setters write to a local copy through SetProperty, copy it back to
 * _document only when a change is reported, and then raise a notification.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.Data;
using RalnoRa.License;
using System;
using System.Linq;
using System.Data.Odbc;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;


namespace RalnoRa.Business
{
    public partial class SalesDocumentManager : DocumentManager, IDisposable
    {

        #region SetEntity

        /// <summary>
        /// Sets the entity on the document; forceUpdate skips both the same-key check and
        /// CanChangeCustomer. The method returns true on every path, so callers cannot use the
        /// result to tell whether anything changed.
        /// </summary>
        public bool SetEntity(Entity entity, bool forceUpdate = false)
        {
            // A null entity, the same key as the current entity, or a refused change exits here
            // without touching the document.
            if (!CanSetEntity(entity, forceUpdate)) { return true; }

            // This is compared with Account before Account is overwritten below;
            // SetCustomerLineDiscount uses it to skip discount changes when the same customer is
            // selected again, for example through forceUpdate.
            bool sameCustomer = entity.KeyId == _document.Account.KeyId;

            // Every later step works on the value returned by Clone, not on the entity that was
            // passed in.
            var tempCustomer = entity.Clone();

            HandleDiscountsTarget(tempCustomer);

            EntityProvider entP = new EntityProvider(_context);

            // A KeyId of "0" skips the balance query, so Balance and BalanceData keep whatever the
            // clone carried.
            if (tempCustomer.KeyId != "0")
            {
                tempCustomer.BalanceData = entP.GetEntityBalance(tempCustomer.KeyId);
                tempCustomer.Balance = tempCustomer.BalanceData.Balance;
            }

            // Account receives a further Clone of tempCustomer, while Entity receives tempCustomer
            // itself. CanSetEntity compares against Entity.KeyId; sameCustomer compares against
            // Account.KeyId.
            _document.Account = tempCustomer.Clone();
            _document.Entity = tempCustomer;

            // Any pending Qero hold is cancelled before the balance for the new entity is
            // requested or cleared.
            QeroCancelHoldMovement();


            if (ValidateQeroSubscriber() && _document.TypeEntity.IsInvoice())
            {
                GetQeroSubscriberBalanceNewTask();
            }
            else
            {
                QeroSubscriberBalance = null;
            }

            SetAddress(tempCustomer);
            SetSalesman(tempCustomer);

            // Runs after _document.Entity is assigned; its result tells UpdateDetailsForCustomer
            // whether the lines must be reworked for a new tax region.
            bool hasTaxRegionChanged = SetTaxRegion(_document.Entity);

            string invoiceType = _document.TypeEntity.InvoiceType;
            // Payment mode and type are resolved before the line discount and the detail update
            // that follow.
            SetPaymentModeAndType(tempCustomer, invoiceType);
            SetCustomerLineDiscount(sameCustomer, tempCustomer, invoiceType);

            // Only purchase documents load anything here; with the default argument, supplier
            // codes on existing details are refreshed as well.
            LoadItemSupplierInfo();

            UpdateDetailsForCustomer(false, hasTaxRegionChanged);


            // The suspended and advancement counters are looked up only for new documents; an
            // existing document has both reset to zero.
            if (_document.IsNew)
            {
                if (IsSale)
                {
                    GetAdvancementDocumentCount(_document.EntityId);
                }
                else
                {
                    _advancementDocumentCount = 0;
                }
                if (!IsStock)
                {
                    GetSuspendedDocumentCount(_document.EntityId);
                }

                // Item contracts are loaded only when the ItemContracts licence module is active
                // and the invoice type is not "NC".
                if (RalnoRa.Utils.XDLicence.IsModuleActive(RalnoRa.License.LicenseModules.ItemContracts) && _document.TypeEntity.InvoiceType != "NC")
                {
                    _itemContractManager.SetItemContracts(_document.Entity);
                }
            }
            else
            {
                _advancementDocumentCount = 0;
                _suspendedDocumentCount = 0;
            }


            // The public-entity flag, the invoicing entity, contract application and the advanced
            // discount reset apply to sales documents only.
            if (_document.TypeEntity.DocumentType == (int)RalnoRa.Entities.EDocumentType.Sales)
            {
                _document.ExtraInfo.IsPublicEntity = tempCustomer.HoldingTaxType == (int)HoldingTaxTypes.PublicEntity ? true : false;

                // The related entity becomes the invoicing entity only when it exists and is a
                // customer; otherwise any earlier invoicing entity is cleared.
                if (tempCustomer.RelatedEntity != null && _document.ExtraInfo != null && tempCustomer.RelatedEntity.IsCustomer)
                {
                    _document.ExtraInfo.InvoiceEntity = tempCustomer.RelatedEntity;
                }
                else
                {
                    _document.ExtraInfo.InvoiceEntity = null;
                }

                // Contracts are applied first, then Calculate refreshes the document with the
                // contract conditions in place.
                if (_itemContractManager != null)
                {
                    _itemContractManager.ApplyEntityContracts(this);
                    Calculate();
                }

                _detailManager.ResetAdvancedDiscountDetailSettings(_document.Details.Count > 0);

                RaisePropertyChanged("InvoiceEntityKeyId");
                RaisePropertyChanged("InvoiceEntityName");
            }

            // Receives the entity that was passed in, not tempCustomer, so its AddressList
            // supplies the default shipment address.
            SetLoadUnloadPlace(entity);

            // These are string names, so they must match the bound property names exactly or the
            // view will not refresh.
            RaisePropertyChanged("CurrentDocument.Account");
            RaisePropertyChanged("AccountId");
            RaisePropertyChanged("Model");
            RaisePropertyChanged("LoadPlaceCountry");
            RaisePropertyChanged("UnLoadPlaceCountry");
            RaisePropertyChanged("UnloadPlaceNullAddress");
            RaisePropertyChanged("LoadPlaceNullAddress");
            RaisePropertyChanged("PaymentModeId");
            RaisePropertyChanged("PaymentTypeId");
            RaisePropertyChanged("TaxRegion");
            RaisePropertyChanged("CustomerVat");
            RaisePropertyChanged("CustomerCountryCode");
            RaisePropertyChanged("CustomerDocumentEditEnable");
            RaisePropertyChanged("CustomerPhoto");
            RaisePropertyChanged("CustomerNameHolder");
            RaisePropertyChanged("CustomerBalance");
            RaisePropertyChanged("CustomerQeroPoints");
            RaisePropertyChanged("CustomerPoints");
            RaisePropertyChanged("ShowQeroDiscount");

            // Raised only when the entity carries a non-empty warning and a handler is attached.
            if (!String.IsNullOrEmpty(tempCustomer.WarningMessage) && ShowEntityWarningMessage != null)
                ShowEntityWarningMessage(this, new EntityWarningMessageEventArgs(tempCustomer));

            return true;

        }

        /// <summary>
        /// Applies only to invoice types other than "NC" and only when the customer actually
        /// changed. Example: customer Discount 5 with CustomerLineDiscount on gives
        /// _customerLineDiscount 5, and the last line gets 5 if it is still ADDED. With the option
        /// off, _customerLineDiscount is 0 and the header discount becomes 5.
        /// </summary>
        private void SetCustomerLineDiscount(bool sameCustomer, Entity tempCustomer, string invoiceType)
        {
            if (invoiceType != "NC" && !sameCustomer)
            {
                if (RalnoRa.Utils.GlobalVars.GlobalXConfigBE.CustomerLineDiscount)
                {
                    _customerLineDiscount = tempCustomer.Discount;
                    // Only the last detail is touched, and only while its state is still ADDED;
                    // earlier lines keep their discounts.
                    if (_document.Details.Count > 0 && _document.Details[_document.Details.Count - 1].State == AutoSaveProperty.ADDED)
                    {
                        // Init must run before SetDiscountPercentage1 so that the detail manager
                        // targets that last line.
                        _detailManager.Init(_document.Details[_document.Details.Count - 1], false, true);
                        _detailManager.SetDiscountPercentage1(_customerLineDiscount);
                    }
                }
                else
                {
                    _customerLineDiscount = 0;
                    UpdateHeaderDiscountPercentage(tempCustomer.Discount);
                }
            }
        }

        /// <summary>
        /// Runs only for new documents whose type has an unload place. It first clears the load
        /// place (when SwapLoadAndUnloadAddress is true) or the unload place. A default shipment
        /// address, if the entity has one, then becomes the unload place.
        /// </summary>
        private void SetLoadUnloadPlace(Entity entity)
        {
            if (_document.IsNew && _document.TypeEntity.HasUnloadPlace())
            {
                if (SwapLoadAndUnloadAddress) SetLoadPlace(new Address());
                else SetUnloadPlace(new Address());

                RalnoRa.Entities.EntityAddress entityAddress = entity.AddressList?.FirstOrDefault(x => x.DefaultShipmentAddress);
                if (entityAddress != null)
                {
                    SetUnloadPlace(entityAddress.ToAddress());
                }
            }
        }

        /// <summary>
        /// The customer's own salesman takes precedence. Otherwise the default salesman of the
        /// customer's sales zone is used. If neither is set, the document keeps its current
        /// salesman.
        /// </summary>
        private void SetSalesman(Entity tempCustomer)
        {
            if (tempCustomer.SalesMan != 0)
            {
                SetSalesmanId(tempCustomer.SalesMan);
            }
            else if (tempCustomer.SalesZoneId != 0)
            {
                var salesZone = GlobalVars.GlobalListSalesZones.FirstOrDefault(x => x.Id == tempCustomer.SalesZoneId);
                if (salesZone != null && salesZone.DefaultSalesmanId != 0)
                {
                    SetSalesmanId(salesZone.DefaultSalesmanId);
                }
            }
        }

        /// <summary>
        /// Builds the document address from the customer fields. Null postal code, state, city and
        /// country become empty strings, and Line1 comes from AddressUtils.FormatAddress.
        /// </summary>
        private void SetAddress(Entity tempCustomer)
        {
            Address add = new Address();
            add.Line1 = AddressUtils.FormatAddress(tempCustomer.Address, tempCustomer.Complement, tempCustomer.PortNumber, tempCustomer.Country);
            add.PostalCode = tempCustomer.PostalCode ?? string.Empty;
            add.StateOrProvince = tempCustomer.State ?? string.Empty;
            add.City = tempCustomer.City ?? string.Empty;
            add.Country = tempCustomer.Country ?? string.Empty;
            SetAddress(add);
        }

        /// <summary>
        /// A null entity returns false and forceUpdate returns true. Otherwise the entity must have
        /// a different key from the current one, or be new, and CanChangeCustomer must allow it.
        /// </summary>
        private bool CanSetEntity(Entity entity, bool forceUpdate)
        {
            return entity != null && (forceUpdate || ((entity.KeyId != _document.Entity.KeyId || entity.IsNew) && CanChangeCustomer(entity)));
        }

        /// <summary>
        /// Does nothing unless tempDoc names a nonzero EntityAddressId that matches an entry in
        /// docEntity.AddressList. On a match, it sets the address from that entry and copies the
        /// load and unload places from tempDoc.
        /// </summary>
        public void SetExtraAddress(SalesDocument tempDoc, Entity docEntity)
        {
            if (tempDoc.EntityAddressId != 0 && docEntity.AddressList != null && docEntity.AddressList.Count > 0)
            {
                RalnoRa.Entities.EntityAddress entityAddress = docEntity.AddressList.FirstOrDefault(x => x.Id == tempDoc.EntityAddressId);
                if (entityAddress != null)
                {
                    Address add = entityAddress.ToAddress();

                    SetAddress(add);

                    SetLoadPlace(tempDoc.LoadPlace);
                    SetUnloadPlace(tempDoc.UnloadPlace);

                    RaisePropertyChanged("CurrentDocument.Account");
                    RaisePropertyChanged("AccountId");
                    RaisePropertyChanged("Model");
                    RaisePropertyChanged("LoadPlaceCountry");
                    RaisePropertyChanged("UnLoadPlaceCountry");
                    RaisePropertyChanged("UnloadPlaceNullAddress");
                    RaisePropertyChanged("LoadPlaceNullAddress");
                    RaisePropertyChanged("CustomerCountryCode");
                    RaisePropertyChanged("CustomerNameHolder");
                }
            }
        }

        /// <summary>
        /// The count is filtered by this document's type and series and by the given entity key,
        /// and is stored in _suspendedDocumentCount.
        /// </summary>
        public void GetSuspendedDocumentCount(string entityKeyId)
        {
            SalesDocumentProvider pro = new SalesDocumentProvider(_context);
            _suspendedDocumentCount = pro.GetSuspendedDocumentsCount(_document.Type, _document.Series, entityKeyId);
        }

        /// <summary>
        /// The count is queried only when the document type is a fiscal sale document, is not an
        /// advancement itself, and at least one configured document type is an advancement. Every
        /// other case stores 0.
        /// </summary>
        public void GetAdvancementDocumentCount(string entityKeyId)
        {
            SalesDocumentProvider pro = new SalesDocumentProvider(_context);

            if (!_document.TypeEntity.IsFiscalSaleDocument(false))
            {
                _advancementDocumentCount = 0;
            }
            else if (_document.TypeEntity.IsAdvancement)
            {
                _advancementDocumentCount = 0;
            }
            else if (RalnoRa.Utils.GlobalVars.GlobalListXConfigDocumentsTypes.Exists(x => x.IsAdvancement))
            {
                _advancementDocumentCount = pro.GetAdvancementDocumentCount(entityKeyId);
            }
            else
            {
                _advancementDocumentCount = 0;
            }

        }

        /// <summary>
        /// Picks one of three rule sets: MoveSetting 1; invoice type "FR" or MoveSetting 2; or all
        /// other cases. A DefaultPaymentMode of 0 looks up mode Id 1, for example, while 30 looks
        /// up mode 30. Several fallbacks index _paymentTypeList[0], which assumes the list has at
        /// least one entry.
        /// </summary>
        private void SetPaymentModeAndType(Entity tempCustomer, string invoiceType)
        {
            PaymentTypeBE paymentType = null;

            // MoveSetting 1 requires a type that sends to the checking account. It prefers the
            // customer's default type if that type qualifies, then the first type that qualifies,
            // then the first type in the list.
            if (_document.TypeEntity.MoveSetting == 1)
            {
                var payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.Id == (tempCustomer.DefaultPaymentMode == 0 ? 1 : tempCustomer.DefaultPaymentMode));
                // A customer with KeyId "0" never has its mode applied, even when one is found.
                if (payMode != null && tempCustomer.KeyId != "0")
                {
                    SetPaymentMode(payMode);
                }


                if (tempCustomer.DefaultPaymentType > 0)
                {
                    paymentType = _paymentTypeList.FirstOrDefault(x => x.Id == tempCustomer.DefaultPaymentType && x.SendToCheckingAccount == true);
                }
                if (paymentType == null)
                {
                    paymentType = _paymentTypeList.FirstOrDefault(y => y.SendToCheckingAccount);
                }


                if (paymentType != null)
                {
                    SetPaymentType(paymentType);
                }
                else
                {
                    SetPaymentType(_paymentTypeList[0]);
                    // el tipo de pago por defecto si no hay ningun SendToCheckingAccount
                }
            }
            else if (invoiceType.Equals("FR") || _document.TypeEntity.MoveSetting == 2)
            {
                var payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.Id == (tempCustomer.DefaultPaymentMode == 0 ? 1 : tempCustomer.DefaultPaymentMode));
                if (payMode != null && tempCustomer.KeyId != "0")
                {
                    SetPaymentMode(payMode);
                }

                // A null payMode also falls to the else branch. When the mode is immediate and
                // DefaultPaymentType is 0, the payment type is left unchanged.
                if (payMode != null && payMode.IncrementDays == 0)
                {
                    if (tempCustomer.DefaultPaymentType > 0)
                    {
                        paymentType = _paymentTypeList.FirstOrDefault(x => x.Id == tempCustomer.DefaultPaymentType);
                        if (paymentType != null && tempCustomer.KeyId != "0")
                        {
                            SetPaymentType(paymentType);
                        }
                        else
                        {
                            SetPaymentType(_paymentTypeList[0]);
                        }
                    }
                }
                else
                {
                    payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.IncrementDays == 0);
                    if (payMode != null)
                    {
                        SetPaymentMode(payMode);
                    }

                    paymentType = _paymentTypeList.FirstOrDefault(y => y.Id == tempCustomer.DefaultPaymentType);
                    // A missing default type, or one that sends to the checking account, is
                    // swapped for the first type that does not. Example: the customer's default is
                    // a checking-account type, so the first non-checking type is chosen instead.
                    if (paymentType == null || paymentType != null && paymentType.SendToCheckingAccount == true)
                    {
                        paymentType = _paymentTypeList.FirstOrDefault(y => y.SendToCheckingAccount == false);
                    }

                    if (paymentType != null && tempCustomer.KeyId != "0")
                    {
                        SetPaymentType(paymentType);
                    }
                    else
                    {
                        SetPaymentType(_paymentTypeList[0]);
                    }

                }
            }
            else
            {
                // If the customer's mode is not found, or KeyId is "0", the first mode with
                // IncrementDays 0 is used instead.
                var payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.Id == (tempCustomer.DefaultPaymentMode == 0 ? 1 : tempCustomer.DefaultPaymentMode));
                if (payMode != null && tempCustomer.KeyId != "0")
                {
                    SetPaymentMode(payMode);
                }
                else
                {
                    payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.IncrementDays == 0);
                    if (payMode != null)
                    {
                        SetPaymentMode(payMode);
                    }
                }

                // A positive default type is applied only if it exists in the list; otherwise the
                // type stays as it was.
                if (tempCustomer.DefaultPaymentType > 0)
                {
                    paymentType = _paymentTypeList.FirstOrDefault(x => x.Id == tempCustomer.DefaultPaymentType);
                    if (paymentType != null)
                    {
                        SetPaymentType(paymentType);
                    }
                }
                else
                {
                    var docDefault = CurrentTerminal.GetDocDefaultsConfig(_document.Type);
                    // Only when the terminal has no default payment type for this document type
                    // does the invoice type decide. If a default exists, no type is set here.
                    if (docDefault == null || docDefault.PaymentTypeId == 0)
                    {
                        // For "FT" and "NC", the first type that sends to the checking account is
                        // used, if any.
                        if (invoiceType.Equals("FT") || invoiceType.Equals("NC"))
                        {
                            paymentType = _paymentTypeList.FirstOrDefault(x => x.SendToCheckingAccount);
                            if (paymentType != null) SetPaymentType(paymentType);
                        }
                        else if (invoiceType.Equals("FS"))
                        {
                            payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.Id == (tempCustomer.DefaultPaymentMode == 0 ? 1 : tempCustomer.DefaultPaymentMode));

                            if (payMode != null && tempCustomer.KeyId != "0")
                            {
                                SetPaymentMode(payMode);
                            }

                            if (payMode != null && payMode.IncrementDays == 0)
                            {
                                if (tempCustomer.DefaultPaymentType > 0)
                                {
                                    paymentType = _paymentTypeList.FirstOrDefault(x => x.Id == tempCustomer.DefaultPaymentType);
                                    if (paymentType != null && tempCustomer.KeyId != "0")
                                    {
                                        SetPaymentType(paymentType);
                                    }
                                    else
                                    {
                                        SetPaymentType(_paymentTypeList[0]);
                                    }
                                }
                            }
                            else
                            {
                                payMode = GlobalVars.GlobalListPaymentMode.FirstOrDefault(x => x.IncrementDays == 0);
                                if (payMode != null)
                                {
                                    SetPaymentMode(payMode);
                                }

                                paymentType = _paymentTypeList.FirstOrDefault(y => y.Id == tempCustomer.DefaultPaymentType);
                                if (paymentType == null || paymentType != null && paymentType.SendToCheckingAccount == true)
                                {
                                    paymentType = _paymentTypeList.FirstOrDefault(y => y.SendToCheckingAccount == false);
                                }

                                if (paymentType != null && tempCustomer.KeyId != "0")
                                {
                                    SetPaymentType(paymentType);
                                }
                                else
                                {
                                    SetPaymentType(_paymentTypeList[0]);
                                }
                            }
                        }
                    }
                }

                // Final correction: a deferred mode (IncrementDays above 0) paired with a type
                // that does not send to the checking account is switched to a checking-account
                // type. Types without direct debit or a bank receipt are preferred. Example: a
                // 30-day mode with a cash-like type ends on the first plain checking-account type.
                if (_document.PaymentMode != null && _document.PaymentMode.IncrementDays > 0 && _document.PaymentType.SendToCheckingAccount == false)
                {
                    paymentType = _paymentTypeList.FirstOrDefault(y => y.SendToCheckingAccount && !y.IssueDirectDebit && !RalnoRa.Utils.Extensions.IssueBankReceipt(y));
                    if (paymentType == null)
                    {
                        paymentType = _paymentTypeList.FirstOrDefault(y => y.SendToCheckingAccount);
                    }

                    if (paymentType != null) { SetPaymentType(paymentType); }

                    if (paymentType != null) { SetPaymentType(paymentType); }
                }
            }

        }

        #endregion

        #region Supplier items information
        /// <summary>
        /// Reloads the cached supplier item data without rewriting supplier codes on the existing
        /// details.
        /// </summary>
        public void LoadItemSupplierData()
        {
            LoadItemSupplierInfo(false);
        }
        /// <summary>
        /// Carregar todos dados de fornecedores
        /// </summary>
        /// <param name="updateDocumentDetailSupplierInfo">Carregar informação para detalhes</param>
        private void LoadItemSupplierInfo(bool updateDocumentDetailSupplierInfo = true)
        {
            // Other document types leave _itemSupplierData untouched and do not refresh the
            // details.
            if (DocType == EDocumentType.Purchase)
            {
                ItemSupplierProvider itmSpProv = new ItemSupplierProvider(_context);

                // Caches every supplier item record for the document entity;
                // UpdateDetailSupplierInfo matches details against this cache.
                _itemSupplierData = itmSpProv.GetAllFromSupplier(_document.Entity.KeyId);

                if (updateDocumentDetailSupplierInfo)
                {
                    if (_itemSupplierData != null && _itemSupplierData.Count > 0)
                    {
                        foreach (SalesDocumentDetail det in _document.Details)
                        {
                            UpdateDetailSupplierInfo(det);
                        }
                    }
                }

                // The details are refreshed after each load, whether or not their supplier codes
                // were rewritten.
                OnRefreshDetails();
            }
        }


        /// <summary>
        /// Applies to purchase documents with a non-empty cache, and to items that are neither
        /// Service nor Other, or that are PackItem or ConsumableItem. In that case it clears the
        /// supplier code, marks it new, then looks it up by item key, ignoring case, and by
        /// attribute key, with null treated as "". Example: detail "abc" without attributes matches
        /// a record with ItemId "ABC" and a null AttributeKey.
        /// </summary>
        public void UpdateDetailSupplierInfo(SalesDocumentDetail detail)
        {
            if (DocType == EDocumentType.Purchase && _itemSupplierData != null && _itemSupplierData.Count > 0 && ((detail.Item.ItemType != (int)ItemType.Service && detail.Item.ItemType != (int)ItemType.Other) || (detail.Item.ItemType == (int)ItemType.PackItem || detail.Item.ItemType == (int)ItemType.ConsumableItem)))
            {
                detail.SupplierItemKeyId = null;
                detail.IsNewSupplierItemKeyId = true;
                string attributeskey = string.Empty;
                if (detail.AttributesInfo != null && detail.AttributesInfo.Attributes != null)
                {
                    attributeskey = RalnoRa.Entities.ItemAttributeElement.GetKey(detail.AttributesInfo.Attributes);
                }
                // The first match wins if several records share the same item and attribute key.
                var itm = _itemSupplierData.FirstOrDefault(x => x.ItemId.Equals(detail.ItemKeyId, StringComparison.InvariantCultureIgnoreCase) && (x.AttributeKey == null ? "" : x.AttributeKey) == attributeskey);
                if (itm != null)
                {
                    detail.SupplierItemKeyId = itm.SupplierItemId;
                    detail.IsNewSupplierItemKeyId = false;
                }
            }
        }
        #endregion

        #region Address Setters

        /// <summary>
        /// Holds the value last set by SetCustomerLineDiscount; it is 0 when the
        /// CustomerLineDiscount option is off.
        /// </summary>
        public decimal CustomerLineDiscount { get { return _customerLineDiscount; } }

        /// <summary>
        /// Returns what SetProperty reports. The document address is replaced and the notification
        /// raised only when that result is true.
        /// </summary>
        public bool SetAddress(Address address)
        {
            Address currentAddress = _document.Address;
            if (this.SetProperty(ref currentAddress, address))
            {
                _document.Address = currentAddress;
                RaisePropertyChanged("CurrentDocument.Address");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only an employee whose Id matches, whose Profile is not User and who is not inactive can
        /// be assigned; otherwise the method returns false.
        /// </summary>
        public bool SetSalesmanId(int id)
        {
            var user = RalnoRa.Utils.GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == id &&
                                                               x.Profile != UserProfile.User && (!x.Inactive));
            if (user != null)
            {
                return SetSalesman(user);
            }
            return false;
        }

        /// <summary>
        /// Returns false for a null salesman, a missing document, or the salesman already set. On a
        /// change, it copies the new Id onto the details and notifies both the standard and the Pos
        /// salesman properties.
        /// </summary>
        public bool SetSalesman(UserBE salesman)
        {
            if (salesman != null && _document != null && _document.SalesManId != salesman.Id)
            {
                _document.SalesManId = salesman.Id;
                _document.SalesMan = salesman;
                UpdateDetailsSalesmanId();
                RaisePropertyChanged("SalesmanId");
                RaisePropertyChanged("SalesmanName");
                RaisePropertyChanged("SalesmanIdPos");
                RaisePropertyChanged("SalesmanNamePos");
                RaisePropertyChanged("SalesmanPhoto");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same employee filter as SetSalesmanId, and copies a changed close user Id to
        /// the document and its details.
        /// </summary>
        public bool SetCloseUserId(int id)
        {
            var user = RalnoRa.Utils.GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == id &&
                                                                                x.Profile != UserProfile.User && (!x.Inactive));
            if (user != null && _document != null && _document.CloseUserId != id)
            {
                _document.CloseUserId = id;
                UpdateDetailsCloseUserId();
            }
            return false;
        }
        /// <summary>
        /// Starts from the licence holder's address and replaces it with the first load and unload
        /// place whose WarehouseId equals _defaultWarehouseId. Example: _defaultWarehouseId 2 and
        /// an entry with WarehouseId 2 supply the description, city, postal code and country. A
        /// negative _defaultWarehouseId or an empty list keeps the licence address.
        /// </summary>
        public Address GetDefaultLoadPlaceAddress()
        {
            Address loadPlaceAdd = new Address();
            loadPlaceAdd.Line1 = XDLicence.ClientAddress;
            loadPlaceAdd.City = XDLicence.ClientCity;
            loadPlaceAdd.StateOrProvince = XDLicence.ClientCity;
            loadPlaceAdd.PostalCode = XDLicence.ClientPostalCode;
            loadPlaceAdd.Country = Localization.GetCountryCode(XDLicence.ClientCountryCode);

            if (GlobalVars.GlobalListLoadUnloadPlace != null && GlobalVars.GlobalListLoadUnloadPlace.Count > 0 && _defaultWarehouseId >= 0)
            {
                int loadedPlaceIndex = -1;

                loadedPlaceIndex = RalnoRa.Utils.GlobalVars.GlobalListLoadUnloadPlace.FindIndex(x => x.WarehouseId == _defaultWarehouseId);
                if (loadedPlaceIndex >= 0)
                {
                    loadPlaceAdd.Line1 = GlobalVars.GlobalListLoadUnloadPlace[loadedPlaceIndex].Description;
                    loadPlaceAdd.City = GlobalVars.GlobalListLoadUnloadPlace[loadedPlaceIndex].City;
                    loadPlaceAdd.StateOrProvince = GlobalVars.GlobalListLoadUnloadPlace[loadedPlaceIndex].City;
                    loadPlaceAdd.PostalCode = GlobalVars.GlobalListLoadUnloadPlace[loadedPlaceIndex].PostalCode;
                    loadPlaceAdd.Country = GlobalVars.GlobalListLoadUnloadPlace[loadedPlaceIndex].Country;
                }
            }
            return loadPlaceAdd;
        }
        /// <summary>
        /// True only for purchase document types other than "GAF", "GDF" and "NGT".
        /// SetLoadUnloadPlace uses it to choose which place to clear.
        /// </summary>
        public bool SwapLoadAndUnloadAddress
        {
            get
            {
                if (_document.TypeEntity.DocumentType == (int)RalnoRa.Entities.EDocumentType.Purchase)
                {
                    if (_document.TypeEntity.InvoiceType == "GAF")
                    {
                        return false;
                    }
                    else if (_document.TypeEntity.InvoiceType == "GDF")
                    {
                        return false;
                    }
                    else if (_document.TypeEntity.InvoiceType == "NGT")
                    {
                        return false;
                    }

                    return true;
                }
                return false;

            }
        }
        /// <summary>
        /// Same pattern as SetAddress, applied to the load place.
        /// </summary>
        public bool SetLoadPlace(Address address)
        {
            Address currentLoadPlace = _document.LoadPlace;
            if (this.SetProperty(ref currentLoadPlace, address))
            {
                _document.LoadPlace = currentLoadPlace;
                RaisePropertyChanged("CurrentDocument.LoadPlace");
                return true;
            }
            return false;

        }

        /// <summary>
        /// The change check uses the full value, but the stored value is rebuilt from year through
        /// second. Sub-second precision is dropped, so 10:15:30.750 is stored as 10:15:30, and the
        /// DateTime constructor used leaves Kind Unspecified.
        /// </summary>
        public bool SetLoadPlaceDate(DateTime loadPlaceDate)
        {
            DateTime currentLoadPlaceDate = _document.LoadPlaceDate;
            if (this.SetProperty(ref currentLoadPlaceDate, loadPlaceDate))
            {
                _document.LoadPlaceDate = new DateTime(currentLoadPlaceDate.Year, currentLoadPlaceDate.Month, currentLoadPlaceDate.Day, currentLoadPlaceDate.Hour, currentLoadPlaceDate.Minute, currentLoadPlaceDate.Second);
                RaisePropertyChanged("CurrentDocument.LoadPlaceDate");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Also keeps the same truncated value in _originalLoadPlaceDate, even when
        /// SetLoadPlaceDate reported no change.
        /// </summary>
        public void SetOriginalLoadPlaceDate(DateTime loadPlaceDate)
        {
            SetLoadPlaceDate(loadPlaceDate);
            _originalLoadPlaceDate = new DateTime(loadPlaceDate.Year, loadPlaceDate.Month, loadPlaceDate.Day, loadPlaceDate.Hour, loadPlaceDate.Minute, loadPlaceDate.Second);
        }

        /// <summary>
        /// Same pattern as SetAddress, applied to the unload place.
        /// </summary>
        public bool SetUnloadPlace(Address address)
        {
            Address currentUnloadPlace = _document.UnloadPlace;
            if (this.SetProperty(ref currentUnloadPlace, address))
            {
                _document.UnloadPlace = currentUnloadPlace;
                RaisePropertyChanged("CurrentDocument.UnloadPlace");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Truncates to whole seconds after the change check, as SetLoadPlaceDate does.
        /// </summary>
        public bool SetUnloadPlaceDate(DateTime unloadPlaceDate)
        {
            DateTime currentUnloadPlaceDate = _document.UnloadPlaceDate;
            if (this.SetProperty(ref currentUnloadPlaceDate, unloadPlaceDate))
            {
                _document.UnloadPlaceDate = new DateTime(currentUnloadPlaceDate.Year, currentUnloadPlaceDate.Month, currentUnloadPlaceDate.Day, currentUnloadPlaceDate.Hour, currentUnloadPlaceDate.Minute, currentUnloadPlaceDate.Second);
                RaisePropertyChanged("CurrentDocument.UnloadPlaceDate");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Has no change check and returns true on every call, storing the date truncated to whole
        /// seconds in DefaultTaxPointDate.
        /// </summary>
        public bool SetTaxPointDate(DateTime taxPointDate)
        {
            this.DefaultTaxPointDate = new DateTime(taxPointDate.Year, taxPointDate.Month, taxPointDate.Day, taxPointDate.Hour, taxPointDate.Minute, taxPointDate.Second);
            return true;
        }

        /// <summary>
        /// Also stores the truncated date in _originalTaxPointDate.
        /// </summary>
        public void SetOriginalTaxPointDate(DateTime taxPointDate)
        {
            SetTaxPointDate(taxPointDate);
            _originalTaxPointDate = new DateTime(taxPointDate.Year, taxPointDate.Month, taxPointDate.Day, taxPointDate.Hour, taxPointDate.Minute, taxPointDate.Second);
        }

        /// <summary>
        /// Unlike the other date setters, this stores the value as given, without truncating it to
        /// whole seconds.
        /// </summary>
        public bool SetDueDate(DateTime dueDate)
        {
            if (!_document.DueDate.Equals(dueDate))
            {
                _document.DueDate = dueDate;
                RaisePropertyChanged("CurrentDocument.DueDate");
                return true;
            }
            return false;
        }

        #endregion
    }
}
