using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.License;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace RalnoRa.Business
{
    /// <summary>
    /// Builds a sales, purchase or stock document: header (type, series, number, customer,
    /// payment), its lines through the detail manager, totals, validation and saving with the
    /// series counter.
    /// </summary>
    public partial class SalesDocumentManager
    {
        #region Private Members

        private readonly DbUniversal _context;
        private ItemTransactionDocument _document;
        private DocumentNature _documentNature;
        private StockFlow _stockFlow;
        private List<PaymentTypeBE> _paymentTypeList;
        private List<ItemSupplier> _itemSupplierData;
        private int _advancementDocumentCount;
        private int _suspendedDocumentCount;
        private decimal _customerLineDiscount;
        private ItemContractManager _itemContractManager;
        private SalesDocumentDetailManager _detailManager;
        private int _defaultWarehouseId;
        private DateTime _originalLoadPlaceDate;
        private DateTime _originalTaxPointDate;
        private QeroSubscriberBalance _qeroSubscriberBalance;
        private Task _qeroBalanceTask;
        // A hold made on the customer's points (phone and gross amount in cents); cancelled when
        // the customer changes or the manager is disposed.
        private string _qeroHoldPhone;
        private int _qeroHoldAmountGross;
        private bool _disposed;

        /// <summary>
        /// Values of UserBE.Profile; a plain user login is never a salesman.
        /// </summary>
        private static class UserProfile
        {
            public const int Employee = 0;
            public const int User = 1;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the chosen customer carries a warning message.
        /// </summary>
        public event EventHandler<EntityWarningMessageEventArgs> ShowEntityWarningMessage;

        /// <summary>
        /// Raised when the lines were changed as a whole and must be shown again.
        /// </summary>
        public event EventHandler RefreshDetailsRequested;

        protected void OnRefreshDetails()
        {
            RefreshDetailsRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Constructors

        public SalesDocumentManager(DbUniversal context, EDocumentType docType)
            : this(context, docType, null, StockFlow.None)
        {
        }

        /// <summary>
        /// documentNature chooses the default type (e.g. "GDF"); stockFlow chooses the default
        /// stock type when no nature is given.
        /// </summary>
        public SalesDocumentManager(DbUniversal context, EDocumentType docType, DocumentNature documentNature, StockFlow stockFlow)
            : base(docType)
        {
            _context = context ?? Db.CurrentDatabase;
            _documentNature = documentNature;
            _stockFlow = stockFlow;

            _paymentTypeList = GlobalVars.GlobalListPaymentType != null && GlobalVars.GlobalListPaymentType.Count > 0
                ? GlobalVars.GlobalListPaymentType
                : new PaymentTypeProvider(_context).GetAll();

            _defaultWarehouseId = IniFile.TerminalConfiguration != null ? IniFile.TerminalConfiguration.DefaultWarehouseId : 0;

            _detailManager = new SalesDocumentDetailManager(this, _context);

            if (XDLicence.IsModuleActive(LicenseModules.ItemContracts))
            {
                _itemContractManager = new ItemContractManager(_context);
            }
        }

        #endregion

        #region Properties

        public ItemTransactionDocument CurrentDocument
        {
            get { return _document; }
        }

        public SalesDocumentDetailManager DetailManager
        {
            get { return _detailManager; }
        }

        public DbUniversal Context
        {
            get { return _context; }
        }

        public bool IsSale
        {
            get { return DocType == EDocumentType.Sales; }
        }

        public bool IsPurchase
        {
            get { return DocType == EDocumentType.Purchase; }
        }

        public bool IsStock
        {
            get { return DocType == EDocumentType.Stock; }
        }

        public TerminalBE CurrentTerminal
        {
            get { return IniFile.TerminalConfiguration; }
        }

        public int DefaultWarehouseId
        {
            get { return _defaultWarehouseId; }
        }

        /// <summary>
        /// The date new lines take as their tax point date.
        /// </summary>
        public DateTime DefaultTaxPointDate { get; set; }

        public int AdvancementDocumentCount
        {
            get { return _advancementDocumentCount; }
        }

        public int SuspendedDocumentCount
        {
            get { return _suspendedDocumentCount; }
        }

        public QeroSubscriberBalance QeroSubscriberBalance
        {
            get { return _qeroSubscriberBalance; }
            set
            {
                _qeroSubscriberBalance = value;
                RaisePropertyChanged("QeroSubscriberBalance");
                RaisePropertyChanged("CustomerQeroPoints");
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// Starts a new document with the default type, series and number of this manager's kind,
        /// the final consumer ("0") as customer and the terminal's defaults. False when no document
        /// type of this kind is configured.
        /// </summary>
        public override bool Init()
        {
            switch (DocType)
            {
                case EDocumentType.Purchase:
                    _document = new PurchaseDocument();
                    break;
                case EDocumentType.Stock:
                    _document = new StockDocument();
                    break;
                default:
                    _document = new SalesDocument();
                    break;
            }

            _document.IsNew = true;
            _document.Guid = Guid.NewGuid();
            _document.Details = new ObservableCollection<SalesDocumentDetail>();
            _document.DocumentReferences = new List<DocumentReferenceBE>();
            _document.PaymentDetails = new List<InvoicePaymentDetailsBE>();
            _document.Taxes = new List<TaxValue>();
            _document.ExtraInfo = new SalesDocumentExtraInfo();
            _document.Address = new Address();
            _document.LoadPlace = new Address();
            _document.UnloadPlace = new Address();
            _document.HeaderDiscountPercentage = new DiscountPercentage();
            _document.Entity = new Entity { KeyId = string.Empty };
            _document.Account = new Account { KeyId = string.Empty };
            _document.CashierAccountSessionId = 0;
            _document.NumbersCopies = 1;
            // The terminal's currency (GlobalVars.LoadCurrency); the purchase prices and the header read it.
            _document.Currency = GlobalVars.GlobalActualCurrency ?? GlobalVars.GlobalCurrency;

            DocumentPrimaryKey key;
            if (_documentNature == null && _stockFlow != StockFlow.None && DocType == EDocumentType.Stock)
            {
                key = GetDefaultDocumentKey(_stockFlow);
            }
            else
            {
                key = GetDefaultDocumentKey(_documentNature);
            }

            if (!SetSeries(key.Series) || !SetType(key.Type))
            {
                return false;
            }

            // The terminal may name its own series for this document type.
            DocDefaultsConfig docDefault = CurrentTerminal?.GetDocDefaultsConfig(_document.Type);
            if (docDefault != null && docDefault.SerieId != 0 && docDefault.SerieId != _document.Series)
            {
                SetSeries(docDefault.SerieId);
            }

            DateTime now = DateTime.Now;
            _document.OsDate = now;
            _document.LastChange = now;
            _document.LoadPlaceDate = now;
            _document.UnloadPlaceDate = now;
            SetOriginalLoadPlaceDate(now);
            SetOriginalTaxPointDate(_document.CreateDate);

            UserBE salesman = SystemSettings.CurrentUser ?? GlobalVars.GlobalCurrentEmployee;
            if (salesman != null && salesman.Id != 0)
            {
                _document.SalesManId = salesman.Id;
                _document.SalesMan = salesman;
                _document.CloseUserId = salesman.Id;
            }

            if (docDefault != null && docDefault.SalesmanId != 0)
            {
                SetSalesmanId(docDefault.SalesmanId);
            }

            // Payment defaults: the terminal's type for this document type, else the first one;
            // the first mode that is paid at once.
            PaymentTypeBE paymentType = null;
            if (docDefault != null && docDefault.PaymentTypeId != 0)
            {
                paymentType = _paymentTypeList.FirstOrDefault(x => x.Id == docDefault.PaymentTypeId);
            }
            if (paymentType == null && _paymentTypeList.Count > 0)
            {
                paymentType = _paymentTypeList[0];
            }
            SetPaymentType(paymentType);

            PaymentModeBE paymentMode = GlobalVars.GlobalListPaymentMode?.FirstOrDefault(x => x.IncrementDays == 0);
            SetPaymentMode(paymentMode);

            if (docDefault != null && docDefault.WarehouseId != 0)
            {
                _defaultWarehouseId = docDefault.WarehouseId;
            }

            if (docDefault != null && !string.IsNullOrEmpty(docDefault.Observations))
            {
                _document.Observation = docDefault.Observations;
            }

            // The company's side of the transport comes first; the customer's side is set by
            // SetEntity.
            if (_document.TypeEntity.HasUnloadPlace())
            {
                if (SwapLoadAndUnloadAddress) SetUnloadPlace(GetDefaultLoadPlaceAddress());
                else SetLoadPlace(GetDefaultLoadPlaceAddress());
            }

            SetEntity(GetEntity("0") ?? new Entity { KeyId = "0", Name = string.Empty, IsCustomer = true }, true);

            RaisePropertyChanged("CurrentDocument");
            return true;
        }

        private Entity GetEntity(string keyId)
        {
            Entity entity = null;
            if (GlobalVars.GlobalDictionaryEntities != null && GlobalVars.GlobalDictionaryEntities.TryGetValue(keyId, out entity))
            {
                return entity;
            }
            return new EntityProvider(_context).Get(keyId);
        }

        #endregion

        #region Type, Series, Number, Account

        /// <summary>
        /// Sets a configured, active document type of this manager's kind. A new document takes
        /// the next number of the new type.
        /// </summary>
        public override bool SetType(int type)
        {
            XConfigDocumentsTypesBE typeEntity = GlobalVars.GlobalListXConfigDocumentsTypes?.FirstOrDefault(x => x.Id == type);
            if (typeEntity == null)
            {
                typeEntity = new DocumentTypeProvider(_context).GetAll().FirstOrDefault(x => x.Id == type);
            }

            if (typeEntity == null || typeEntity.Inactive || typeEntity.DocumentType != (int)DocType)
            {
                return false;
            }

            _document.Type = type;
            _document.TypeEntity = typeEntity;
            _document.InvoiceType = typeEntity.InvoiceType;
            _document.CheckingAccountFlow = typeEntity.CheckingAccountFlow;
            _document.CashierFlow = typeEntity.CashierFlow;
            _document.HasTaxIncludedPrices = typeEntity.IsTaxIncluded;

            if (_document.IsNew && _document.SeriesEntity != null)
            {
                RenumberNewDocument();
            }

            RaisePropertyChanged("TypeId");
            RaisePropertyChanged("CurrentDocument.TypeEntity");
            return true;
        }

        /// <summary>
        /// Sets an existing, active series. A new document takes the next number of the series.
        /// </summary>
        public override bool SetSeries(int series)
        {
            XConfigDocumentsSeriesBE seriesEntity = GlobalVars.GlobalListXConfigDocumentsSeries?.FirstOrDefault(x => x.Id == series);
            if (seriesEntity == null)
            {
                seriesEntity = new DocumentSeriesProvider(_context).GetAll().FirstOrDefault(x => x.Id == series);
            }

            if (seriesEntity == null || seriesEntity.Inactive)
            {
                return false;
            }

            _document.Series = series;
            _document.SeriesEntity = seriesEntity;

            if (_document.IsNew && _document.TypeEntity != null)
            {
                RenumberNewDocument();
            }

            RaisePropertyChanged("SeriesId");
            return true;
        }

        /// <summary>
        /// A number can only be given to a document not saved yet, and never below 1; Save keeps
        /// it unless the counter has already passed it.
        /// </summary>
        public override bool SetNumber(int number)
        {
            if (number <= 0 || !_document.IsNew)
            {
                return false;
            }

            _document.Number = number;
            RaisePropertyChanged("Number");
            return true;
        }

        /// <summary>
        /// The account becomes the document's entity; a bare account is looked up by its key.
        /// </summary>
        public override bool SetAccount(Account account)
        {
            if (account == null)
            {
                return false;
            }

            Entity entity = account as Entity ?? GetEntity(account.KeyId);
            if (entity == null)
            {
                return false;
            }

            return SetEntity(entity);
        }

        private void RenumberNewDocument()
        {
            _document.Number = GetNextNumber(_document.Type, _document.Series, out DateTime createDate);
            _document.CreateDate = createDate.Date == DateTime.Now.Date ? DateTime.Now : createDate;
            _document.DocumentSeriesId = GetCounterATCUD(_document.Type, _document.Series);
            DefaultTaxPointDate = _document.CreateDate;
            SetIdentifiers();
            if (_document.PaymentMode != null)
            {
                _document.DueDate = _document.PaymentMode.CalculateDueDate(_document.CreateDate);
            }
            else
            {
                _document.DueDate = _document.CreateDate;
            }
            RaisePropertyChanged("Number");
        }

        /// <summary>
        /// The type's key ("FAC"), the identifier ("FAC 1/12") and, in the header's ATCUD column,
        /// the series validation code of the counter (the SAF-T file adds the number to it).
        /// </summary>
        private void SetIdentifiers()
        {
            _document.DocumentKeyId = _document.TypeEntity.KeyId;
            _document.DocumentIdentifier = DocumentIdentifier.GetIdentifier(_document.TypeEntity, _document.Series, _document.Number);
            _document.ATCUD = _document.DocumentSeriesId;
        }

        /// <summary>
        /// The next number of the counter of this type and series (1 when there is none). The
        /// creation date is today, or the date of the last number when that is later.
        /// </summary>
        public override int GetNextNumber(int type, int series, out DateTime createDate)
        {
            createDate = DateTime.Now.Date;
            int number = 1;

            DataRow row = _context.GetDataRow(
                "SELECT Counter, LastIncrementDate FROM XConfigDocumentsCounters WHERE DocumentId = @p_type AND SerieId = @p_serie;",
                _context.CreateParameter("@p_type", type),
                _context.CreateParameter("@p_serie", series));

            if (row != null)
            {
                if (!row.IsNull("Counter"))
                {
                    number = Convert.ToInt32(row["Counter"]) + 1;
                }
                if (!row.IsNull("LastIncrementDate"))
                {
                    DateTime lastIncrement = Convert.ToDateTime(row["LastIncrementDate"]);
                    if (lastIncrement.Date > createDate)
                    {
                        createDate = lastIncrement.Date;
                    }
                }
            }

            return number;
        }

        private string GetCounterATCUD(int type, int series)
        {
            if (!_context.ColumnExists("XConfigDocumentsCounters", "ATCUD"))
            {
                return null;
            }

            object value = _context.ExecuteScalarCommand(
                "SELECT ATCUD FROM XConfigDocumentsCounters WHERE DocumentId = @p_type AND SerieId = @p_serie;",
                _context.CreateParameter("@p_type", type),
                _context.CreateParameter("@p_serie", series));

            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        /// <summary>
        /// The counter checksum: SHA1 of type, number, series and the licence VAT, as
        /// FixCountersManager checks it.
        /// </summary>
        private static string GetCounterCheckSum(int type, int number, int series)
        {
            string hash = type.ToString() + number.ToString() + series.ToString() + XDLicence.ClientVat;
            return Hash.GetHash(hash, Hash.HashType.SHA1, Encoding.UTF8);
        }

        #endregion

        #region Payment

        public bool SetPaymentType(PaymentTypeBE paymentType)
        {
            if (paymentType == null || _document == null)
            {
                return false;
            }

            _document.PaymentType = paymentType;
            RaisePropertyChanged("PaymentTypeId");
            RaisePropertyChanged("CurrentDocument.PaymentType");
            return true;
        }

        /// <summary>
        /// The due date follows the mode's days from the creation date.
        /// </summary>
        public bool SetPaymentMode(PaymentModeBE paymentMode)
        {
            if (paymentMode == null || _document == null)
            {
                return false;
            }

            _document.PaymentMode = paymentMode;
            SetDueDate(paymentMode.CalculateDueDate(_document.CreateDate));
            RaisePropertyChanged("PaymentModeId");
            return true;
        }

        #endregion

        #region Customer

        /// <summary>
        /// A saved document keeps its customer once it is certified or has payments; a purchase
        /// takes only suppliers and a sale only customers (or the final consumer).
        /// </summary>
        public bool CanChangeCustomer(Entity entity)
        {
            if (entity == null || _document == null)
            {
                return false;
            }

            if (!_document.IsNew && (_document.TypeEntity.CertificationPT || (_document.PaymentDetails != null && _document.PaymentDetails.Count > 0)))
            {
                return false;
            }

            if (entity.KeyId == "0")
            {
                return true;
            }

            if (IsPurchase)
            {
                return entity.IsSuplier;
            }

            if (IsSale)
            {
                return entity.IsCustomer;
            }

            return true;
        }

        /// <summary>
        /// The customer discount is given to the lines or the header, never to both (see
        /// SetCustomerLineDiscount); here the clone's discount is cleared when discounts are off
        /// for this document kind.
        /// </summary>
        private void HandleDiscountsTarget(Entity tempCustomer)
        {
            // Purchases and stock documents never take the customer's sales discount.
            if (!IsSale)
            {
                tempCustomer.Discount = 0;
            }
        }

        /// <summary>
        /// The tax region follows the customer's country when a region of that key exists,
        /// otherwise the company's region. True when the region changed.
        /// </summary>
        private bool SetTaxRegion(Entity entity)
        {
            XConfigRegionBE region = null;
            List<XConfigRegionBE> regions = GlobalVars.GlobalListRegions;

            if (regions != null && regions.Count > 0)
            {
                if (entity != null && !string.IsNullOrEmpty(entity.Country))
                {
                    region = regions.FirstOrDefault(x => string.Equals(x.KeyId, entity.Country, StringComparison.InvariantCultureIgnoreCase));
                }

                if (region == null && GlobalVars.GlobalXConfigBE != null && !string.IsNullOrEmpty(GlobalVars.GlobalXConfigBE.TaxCountryRegion))
                {
                    region = regions.FirstOrDefault(x => string.Equals(x.KeyId, GlobalVars.GlobalXConfigBE.TaxCountryRegion, StringComparison.InvariantCultureIgnoreCase));
                }

                if (region == null)
                {
                    region = regions[0];
                }
            }

            int oldRegionId = _document.TaxRegion != null ? _document.TaxRegion.Id : 0;
            int newRegionId = region != null ? region.Id : 0;

            _document.TaxRegion = region;

            return oldRegionId != newRegionId;
        }

        /// <summary>
        /// Prices of lines follow the customer's price line (sales only); with a changed tax
        /// region the line taxes are taken again from the items.
        /// </summary>
        private void UpdateDetailsForCustomer(bool updatePrices, bool updateTaxes)
        {
            if (_document.Details == null || _document.Details.Count == 0)
            {
                return;
            }

            foreach (SalesDocumentDetail detail in _document.Details)
            {
                if (detail.Item == null)
                {
                    continue;
                }

                _detailManager.Init(detail, false, true);

                if (updatePrices && IsSale)
                {
                    _detailManager.SetPriceFromItem();
                }

                if (updateTaxes)
                {
                    _detailManager.SetTaxFromItem();
                }

                _detailManager.Calculate();
            }

            Calculate();
            OnRefreshDetails();
        }

        private void UpdateHeaderDiscountPercentage(decimal discount)
        {
            _document.HeaderDiscountPercentage = new DiscountPercentage
            {
                Percentage1 = discount,
                TotalPercentage = discount
            };

            Calculate();
            RaisePropertyChanged("HeaderDiscountPercentage");
        }

        private void UpdateDetailsSalesmanId()
        {
            if (_document.Details == null) return;

            foreach (SalesDocumentDetail detail in _document.Details)
            {
                detail.SalesManId = _document.SalesManId;
            }
        }

        private void UpdateDetailsCloseUserId()
        {
            if (_document.Details == null) return;

            foreach (SalesDocumentDetail detail in _document.Details)
            {
                detail.CloseUserId = _document.CloseUserId;
            }
        }

        #endregion

        #region Qero

        private bool QeroActive
        {
            get
            {
                return GlobalVars.GlobalQeroSettings != null && !string.IsNullOrEmpty(GlobalVars.GlobalQeroSettings.ApiUrl)
                       && !string.IsNullOrEmpty(GlobalVars.GlobalQeroSettings.QeroApiKey);
            }
        }

        /// <summary>
        /// A Qero subscriber is a known customer (not "0") with a mobile phone, while Qero is set up.
        /// </summary>
        private bool ValidateQeroSubscriber()
        {
            return QeroActive && _document.Entity != null && _document.Entity.KeyId != "0"
                   && !string.IsNullOrEmpty(_document.Entity.MobilePhone1);
        }

        /// <summary>
        /// Reads the subscriber's points in the background; a failure leaves no balance.
        /// </summary>
        private void GetQeroSubscriberBalanceNewTask()
        {
            string phone = _document.Entity.MobilePhone1;
            QeroSubscriberBalance = null;
            _qeroBalanceTask = Task.Run(() =>
            {
                try
                {
                    QeroSubscriberBalance = new QeroCommunication().GetSubscriberBalance(phone);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    QeroSubscriberBalance = null;
                }
            });
        }

        /// <summary>
        /// Keeps the points hold made for the current customer, so it can be cancelled later.
        /// </summary>
        public void SetQeroHoldMovement(string phone, int amountGross)
        {
            _qeroHoldPhone = phone;
            _qeroHoldAmountGross = amountGross;
        }

        private void QeroCancelHoldMovement()
        {
            if (string.IsNullOrEmpty(_qeroHoldPhone))
            {
                return;
            }

            try
            {
                new QeroCommunication().CancelHoldMovement(_qeroHoldPhone, _qeroHoldAmountGross);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                _qeroHoldPhone = null;
                _qeroHoldAmountGross = 0;
            }
        }

        #endregion

        #region Calculate

        /// <summary>
        /// Totals of the header from its lines: line discounts, header discount, taxes by rate,
        /// holding tax and the totals; amounts rounded to 2 places.
        /// </summary>
        public override void Calculate()
        {
            if (_document == null)
            {
                return;
            }

            decimal headerDiscount = _document.HeaderDiscountPercentage.TotalPercentage != 0
                ? _document.HeaderDiscountPercentage.TotalPercentage
                : _document.HeaderDiscountPercentage.Percentage1;

            decimal grossNet = 0, lineDiscount = 0, headerDiscountAmount = 0, totalNet = 0, totalTax = 0;
            var taxes = new Dictionary<int, TaxValue>();

            foreach (SalesDocumentDetail detail in _document.Details)
            {
                _detailManager.CalculateDetail(detail, headerDiscount, _document.HasTaxIncludedPrices);

                decimal lineGrossNet = Math.Round(detail.Quantity * detail.Price.NetPrice, 2, MidpointRounding.AwayFromZero);
                decimal lineNetAfterLineDiscount = SalesDocumentDetailManager.ApplyDiscounts(lineGrossNet, detail.DiscountPercent);

                grossNet += lineGrossNet;
                if (headerDiscount != 0)
                {
                    headerDiscountAmount += lineNetAfterLineDiscount - detail.TotalNetAmount;
                }
                totalNet += detail.TotalNetAmount;
                totalTax += detail.TotalTaxAmount;

                int taxId = detail.TaxValue != null ? detail.TaxValue.Id : 0;
                TaxValue tax;
                if (!taxes.TryGetValue(taxId, out tax))
                {
                    tax = detail.TaxValue != null ? detail.TaxValue.Clone() : new TaxValue();
                    tax.TaxIncidenceAmount = 0;
                    tax.TaxAmount = 0;
                    tax.TaxTotalAmount = 0;
                    taxes.Add(taxId, tax);
                }
                tax.TaxIncidenceAmount += detail.TotalNetAmount;
                tax.TaxAmount += detail.TotalTaxAmount;
                tax.TaxTotalAmount += detail.TotalAmount;
            }

            // What the lines lost to their own discounts; with tax-included prices this also
            // takes the cents of working the net out of the price with tax.
            lineDiscount = grossNet - totalNet - headerDiscountAmount;

            _document.Taxes = taxes.Values.ToList();
            _document.GrossTotalNetAmount = grossNet;
            _document.LineDiscountAmount = lineDiscount;
            _document.HeaderDiscountAmount = headerDiscountAmount;
            _document.TotalNetAmount = totalNet;
            _document.TotalTaxAmount = totalTax;
            _document.TotalTaxes = totalTax;
            _document.HoldingTaxAmount = Math.Round(totalNet * _document.HoldingTaxPercentage / 100m, 2, MidpointRounding.AwayFromZero);
            _document.GrossTotalAmount = grossNet + totalTax + lineDiscount + headerDiscountAmount;
            _document.TotalAmount = totalNet + totalTax + _document.ShipmentCosts + _document.ValuesAdditions - _document.ValueDeductions - _document.QeroDiscountAmount;
            _document.TotalIncome = totalNet;
            _document.DueValue = _document.TotalAmount - _document.HoldingTaxAmount - _document.PaidAmount;

            RaisePropertyChanged("TotalAmount");
            RaisePropertyChanged("TotalNetAmount");
            RaisePropertyChanged("TotalTaxAmount");
        }

        #endregion

        #region Validate

        /// <summary>
        /// Validation messages of the last Validate call.
        /// </summary>
        public List<string> ValidationErrors { get; } = new List<string>();

        /// <summary>
        /// A document needs a type and active series, an entity, at least one line with an item,
        /// and for sales above the type's VAT limit a customer with a VAT number.
        /// </summary>
        public override bool Validate()
        {
            ValidationErrors.Clear();

            if (_document == null)
            {
                ValidationErrors.Add("No document.");
                return false;
            }

            if (_document.TypeEntity == null || _document.TypeEntity.Inactive)
            {
                ValidationErrors.Add("The document type is not valid.");
            }

            if (_document.SeriesEntity == null || _document.SeriesEntity.Inactive)
            {
                ValidationErrors.Add("The document series is not valid.");
            }

            if (_document.Entity == null || string.IsNullOrEmpty(_document.Entity.KeyId))
            {
                ValidationErrors.Add("The document has no entity.");
            }

            if (_document.Details == null || _document.Details.Count == 0)
            {
                ValidationErrors.Add("The document has no lines.");
            }
            else if (_document.Details.Any(x => x.Item == null || string.IsNullOrEmpty(x.ItemKeyId)))
            {
                ValidationErrors.Add("A line has no item.");
            }

            if (IsSale && _document.TypeEntity != null && _document.TypeEntity.NifLimit > 0
                && _document.TotalAmount > _document.TypeEntity.NifLimit
                && (_document.Entity == null || _document.Entity.KeyId == "0" || string.IsNullOrEmpty(_document.Entity.Vat)))
            {
                ValidationErrors.Add("Above " + _document.TypeEntity.NifLimit.ToString("0.00") + " the customer needs a VAT number.");
            }

            if (_document.PaymentType == null && IsSale)
            {
                ValidationErrors.Add("The document has no payment type.");
            }

            foreach (string error in ValidationErrors)
            {
                Log.Write(error);
            }

            return ValidationErrors.Count == 0;
        }

        #endregion

        #region Save

        /// <summary>
        /// Recalculates, validates and saves the document; a new one takes the next number of its
        /// counter, which moves on in the same transaction.
        /// </summary>
        public override bool Save()
        {
            // Lines added after the customer was chosen are tied to the customer's contracts too.
            if (IsSale && _itemContractManager != null)
            {
                _itemContractManager.ApplyEntityContracts(this);
            }

            Calculate();

            if (!Validate())
            {
                return false;
            }

            bool isNew = _document.IsNew;

            _context.StartTransaction();
            try
            {
                if (isNew)
                {
                    // A number given beforehand is kept when no later one was issued meanwhile;
                    // otherwise the document takes the counter's next number.
                    _document.Number = Math.Max(_document.Number, GetNextNumber(_document.Type, _document.Series, out DateTime createDate));
                    if (_document.CreateDate.Date < createDate)
                    {
                        _document.CreateDate = createDate;
                    }
                    SetIdentifiers();
                    _document.CheckSum = GetCounterCheckSum(_document.Type, _document.Number, _document.Series);
                    _document.ClientVat = XDLicence.ClientVat;
                    new DocumentCounterProvider(_context).UpdateCounter(_document.Type, _document.Series, _document.Number, _document.CheckSum, _document.CreateDate);
                }

                foreach (SalesDocumentDetail detail in _document.Details)
                {
                    detail.DocumentGuid = _document.Guid;
                    if (detail.TaxPointDate == DateTime.MinValue)
                    {
                        detail.TaxPointDate = DefaultTaxPointDate == DateTime.MinValue ? _document.CreateDate : DefaultTaxPointDate;
                    }
                }

                var provider = new SalesDocumentProvider(_context);
                if (!provider.Save(_document, isNew))
                {
                    _context.RollbackTransaction();
                    return false;
                }

                _context.CommitTransaction();
            }
            catch (Exception)
            {
                _context.RollbackTransaction();
                throw;
            }

            _document.IsNew = false;
            foreach (SalesDocumentDetail detail in _document.Details)
            {
                detail.State = AutoSaveProperty.SAVED;
            }

            RaisePropertyChanged("Number");
            return true;
        }

        #endregion

        #region Inventory from handheld

        /// <summary>
        /// Builds a stock document from a handheld document: a count becomes a counting document,
        /// an adjustment an inventory, entries ingoing and exits outgoing stock, in the handheld's
        /// warehouse. False when no stock type fits or an item is unknown.
        /// </summary>
        public bool GenerateInventoryCount(MobileDocument mobileDocument)
        {
            if (mobileDocument == null)
            {
                return false;
            }

            switch (mobileDocument.Type)
            {
                case StockOperation.ENTRY:
                    _stockFlow = StockFlow.ingoing;
                    break;
                case StockOperation.EXIT:
                    _stockFlow = StockFlow.outgoing;
                    break;
                case StockOperation.INVENTORY:
                    // A count stays open until an inventory document takes it over.
                    _stockFlow = StockFlow.count;
                    break;
                default:
                    _stockFlow = StockFlow.inventory;
                    break;
            }
            _documentNature = null;

            if (!Init())
            {
                return false;
            }

            if (_document.TypeEntity.StockFlow != (int)_stockFlow)
            {
                Log.Write("No stock document type for flow " + _stockFlow.ToString() + ".");
                return false;
            }

            if (!string.IsNullOrEmpty(mobileDocument.EntityKeyId) && mobileDocument.EntityKeyId != "0")
            {
                Entity entity = GetEntity(mobileDocument.EntityKeyId);
                if (entity != null)
                {
                    SetEntity(entity, true);
                }
            }

            if (mobileDocument.WarehouseId != 0)
            {
                _defaultWarehouseId = mobileDocument.WarehouseId;
            }

            _document.Observation = string.IsNullOrEmpty(mobileDocument.AdditionalInfo) ? mobileDocument.Name : mobileDocument.AdditionalInfo;

            var itemProvider = new ItemProvider(_context);
            foreach (MobileDocumentDetail line in mobileDocument.Items ?? new List<MobileDocumentDetail>())
            {
                ItemBE item = GlobalVars.GlobalListItemBE?.FirstOrDefault(x => x.KeyId == line.ItemId) ?? itemProvider.Get(line.ItemId);
                if (item == null)
                {
                    Log.Write("Item " + line.ItemId + " of the handheld document does not exist.");
                    return false;
                }

                _detailManager.Init(false, false);
                _detailManager.SetWarehouse(_defaultWarehouseId);
                var added = _detailManager.SetItem(item, ItemAttributeElement.FromKey(line.AttributeCode), ItemDetailAdditionFlags.force);
                if (!added.Success)
                {
                    Log.Write(added.GetErrorMessage());
                    return false;
                }
                // What the handheld read is taken as it is: no stock check refuses it.
                _detailManager.SetQuantity(Convert.ToDecimal(line.Quantity), false, true);
                if (line.Price > 0)
                {
                    _detailManager.SetUnitPrice(Convert.ToDecimal(line.Price));
                }
                if (line.ItemSerialNumbers != null && line.ItemSerialNumbers.Count > 0)
                {
                    _detailManager.CurrentDetail.ListItemSerialNumber = line.ItemSerialNumbers;
                }
                if (line.Batches != null && line.Batches.Count > 0)
                {
                    _detailManager.CurrentDetail.Batches = line.Batches;
                }
                _detailManager.Commit(false, false);
            }

            Calculate();
            return true;
        }

        #endregion

        #region Item auto creation

        /// <summary>
        /// A new item copied from the auto-creation model item, with its own Guid and no key; null
        /// when auto creation is off or the model item is not found.
        /// </summary>
        public ItemBE NewDefaultItem()
        {
            if (!AllowItemAutoCreation)
            {
                return null;
            }

            Guid modelGuid = GlobalVars.GlobalXConfigBE.OtherConfigurations.ItemAutoCreationSettings.ItemModelGuid;
            ItemBE model = GlobalVars.GlobalListItemBE?.FirstOrDefault(x => x.Guid == modelGuid);
            if (model == null)
            {
                object keyId = _context.ExecuteScalarCommand("SELECT KeyId FROM Items WHERE Guid = @p_guid;", _context.CreateParameter("@p_guid", modelGuid.ToString()));
                if (keyId != null && keyId != DBNull.Value)
                {
                    model = new ItemProvider(_context).Get(keyId.ToString());
                }
            }

            if (model == null)
            {
                return null;
            }

            // A deep copy, so the model item is never changed through the new one.
            ItemBE item = Newtonsoft.Json.JsonConvert.DeserializeObject<ItemBE>(Newtonsoft.Json.JsonConvert.SerializeObject(model));
            item.Guid = Guid.NewGuid();
            item.SyncGuid = Guid.NewGuid();
            item.KeyId = null;
            item.CurrentStock = 0;
            return item;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            QeroCancelHoldMovement();

            try
            {
                _qeroBalanceTask?.Wait(2000);
            }
            catch (AggregateException)
            {
            }

            ShowEntityWarningMessage = null;
            RefreshDetailsRequested = null;
        }

        #endregion
    }

    /// <summary>
    /// The customer whose warning message must be shown.
    /// </summary>
    public class EntityWarningMessageEventArgs : EventArgs
    {
        public EntityWarningMessageEventArgs(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; private set; }

        public string Message
        {
            get { return Entity != null ? Entity.WarningMessage : null; }
        }
    }
}
