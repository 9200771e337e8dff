/*
 * Edits one item issue for a single document detail and exposes it to a view through
 * property-change notifications and IDataErrorInfo. The constructor derives stock rules from the
 * detail, its item and the global warehouse list. It hands those rules to an ItemIssueProvider,
 * then starts from the first issue in the request or a fresh one from NewEntity. Setting
 * ItemIssueId or calling Get looks an id up through the provider and then adopts the stored issue,
 * refuses it, or creates a new issue with that id. Validate, the indexer and Error check id
 * length, quantity against _maxQuantity, return week and duplicates (through FindItemIssue), and
 * Save appends the current issue to the detail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.ViewModel
{
    public class ItemIssueViewModel : BindableBase, IDataErrorInfo
    {
        #region VARIABLES

        private ItemIssueProvider _provider;
        private ItemIssue _itemIssue;
        private DocumentDetail _detail;
        private StockFlow _stockFlow;
        private ItemBE _item;
        private Guid _originBodyGuid = Guid.Empty;
        /// <summary>
        /// _isNew is set to true just before CanAddNewItemIssue is consulted for an unknown id.
        /// NewEntity and the ItemIssue setter reset it to false. Validate reads it for the
        /// return-week and stock checks.
        /// </summary>
        private bool _allowNegativeStock, _controlStock, _isNew, _isLast, _hasDuplicate, _canMultiplesIssues;
        private int _warehouse;
        /// <summary>
        /// Upper bound used by the Quantity validation in the indexer and Error; UpdateMaxQuantity
        /// recomputes it.
        /// </summary>
        private decimal _maxQuantity;
        private List<ItemIssue> _listItemIssues = new List<ItemIssue>();

        #endregion

        #region CONSTRUCTORS

        public ItemIssueViewModel(RequestItemIssueInfoEventArgs args, bool loadList = true, decimal maxQuantity = 0)
        {
            _detail = args.OriginalDetail;
            _stockFlow = args.StockFlow;

            // Inventory flow is the only case that allows multiple issues. It is then treated as
            // ingoing, so the provider and every later stock check see ingoing rather than
            // inventory.
            _canMultiplesIssues = _stockFlow == StockFlow.inventory;
            // A maxQuantity of 0 means no limit was given, so a detail quantity of 12 becomes the
            // bound 12.
            _maxQuantity = maxQuantity == 0 ? _detail.Quantity : maxQuantity;
            _stockFlow = _stockFlow == StockFlow.inventory ? StockFlow.ingoing : _stockFlow;
            _item = _detail.Item;
            _warehouse = _detail.OriginWarehouse;
            _controlStock = _item.StockControl;

            // Both fills must run before the provider is built below, because it receives
            // _allowNegativeStock and _originBodyGuid. NewEntity also needs _item, _warehouse and
            // _maxQuantity, which are already set at this point.
            FillAllowNegativeStock();
            FillOriginBodyGuid();

            // Only the first supplied issue is used; further entries in args.ItemIssues are
            // ignored here.
            if (args.ItemIssues == null || args.ItemIssues.Count == 0)
                NewEntity();
            else
                _itemIssue = args.ItemIssues[0];

            _provider = new ItemIssueProvider(_stockFlow, _originBodyGuid, _controlStock, _allowNegativeStock);
            // With loadList false the list stays empty.
            if (loadList) _listItemIssues = _provider.GetAll(_detail.ItemKeyId, _warehouse);
        }

        /// <summary>
        /// Only sales document details can set an origin. The first reference pointing at this
        /// detail as Conversion or ReferenceOrigin is used. Its origin body is kept only when the
        /// origin document type is neither order stock behaviour nor outgoing flow. Otherwise
        /// _originBodyGuid stays Guid.Empty.
        /// </summary>
        private void FillOriginBodyGuid()
        {
            SalesDocumentDetail sddetail = _detail as SalesDocumentDetail;

            if (sddetail != null)
            {
                if (sddetail.DetailReferences != null && sddetail.DetailReferences.Count > 0)
                {
                    var _detailReference = sddetail.DetailReferences.FirstOrDefault(x => x.DestinationBodyGuid == sddetail.Guid &&
                                                    (x.RelationType == DocumentRelationType.Conversion || x.RelationType == DocumentRelationType.ReferenceOrigin));

                    if (_detailReference != null && _detailReference.OriginDocIdentifier.TypeEntity.StockBehaviour != (int)StockBehaviour.Order &&
                            _detailReference.OriginDocIdentifier.TypeEntity.StockFlow != (int)StockFlow.outgoing)
                    {
                        _originBodyGuid = _detailReference.OriginBodyGuid;
                    }
                }
            }
        }

        /// <summary>
        /// A permission of 1 forces negative stock on and 2 forces it off. Any other value defers
        /// to the origin warehouse. An unknown warehouse, or one without the flag, leaves the field
        /// at its default false.
        /// </summary>
        private void FillAllowNegativeStock()
        {
            if (_item.NegativeStockPermission == 1)
            {
                _allowNegativeStock = true;
            }
            else if (_item.NegativeStockPermission == 2)
            {
                _allowNegativeStock = false;
            }
            else
            {
                WarehouseBE warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == _detail.OriginWarehouse);
                if (warehouse != null && warehouse.AllowNegativeStock)
                    _allowNegativeStock = true;
            }
        }

        #endregion

        #region PROPERTIES

        public List<ItemIssue> ListItemIssues
        {
            get { return this._listItemIssues; }
        }

        public ItemIssue ItemIssue
        {
            get { return _itemIssue; }
            // A null value is ignored. The incoming issue is cloned by a JSON round trip, so edits
            // here do not alter the caller's object, and the quantity already entered is carried
            // over onto the clone.
            set
            {
                if (value != null)
                {
                    decimal quantity = _itemIssue.Quantity;
                    _itemIssue = Newtonsoft.Json.JsonConvert.DeserializeObject<ItemIssue>(Newtonsoft.Json.JsonConvert.SerializeObject(value));

                    _itemIssue.Quantity = quantity;

                    _isNew = false;
                    this.RaiseProperties();
                }
            }
        }

        /// <summary>
        /// Empty or unchanged ids do nothing. A stored issue is adopted unless the online outgoing
        /// stock check finds it empty. An unknown id becomes a new issue only if CanAddNewItemIssue
        /// allows it.
        /// </summary>
        public string ItemIssueId
        {
            get { return this.ItemIssue.IssueId; }
            set
            {
                if (!string.IsNullOrEmpty(value) && value != ItemIssue.IssueId)
                {
                    ItemIssue itemIssue = _provider.Get(_detail.ItemKeyId, value, this._warehouse);
                    if (itemIssue != null)
                    {
                        if (!GlobalVars.IsOffline && _controlStock && _stockFlow == StockFlow.outgoing && !_allowNegativeStock && itemIssue.Quantity <= 0)
                        {
                            MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(39590), Language.Translate(46609));
                            // Raising the notification without changing the issue makes the bound
                            // view read back the previous IssueId, undoing the typed value.
                            this.RaisePropertyChanged("ItemIssueId");
                        }
                        else
                        {
                            // Assigning through the property gets the clone and quantity
                            // carry-over from the setter.
                            ItemIssue = itemIssue;
                            this.RaiseProperties();
                        }
                    }
                    else
                    {
                        _isNew = true;

                        if (!this.CanAddNewItemIssue)
                        {
                            if (GlobalVars.IsOffline)
                            {
                                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(39590), Language.Translate(46610));
                            }
                            else
                            {
                                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(39590), Language.Translate(46611));
                            }
                            this.RaisePropertyChanged("ItemIssueId");
                            // Restores _isNew from the current issue, since the refused id never
                            // became an issue.
                            _isNew = ItemIssue.IsNew;
                        }
                        else
                        {
                            if (_isNew)
                            {
                                // The quantity typed for the previous issue survives; NewEntity
                                // would otherwise reset it to _maxQuantity.
                                decimal quantity = _itemIssue.Quantity;

                                this.NewEntity();
                                _itemIssue.IssueId = value;
                                _itemIssue.Quantity = quantity;

                                this.RaiseProperties();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Offline always refuses, and uncontrolled stock always allows. Controlled stock refuses
        /// only a new issue when negative stock is forbidden and the flow is not ingoing; for
        /// example, an outgoing detail with permission 2 and an unknown id gives false.
        /// </summary>
        public bool CanAddNewItemIssue
        {
            get
            {
                if (GlobalVars.IsOffline)
                    return false;

                if (_controlStock == false)
                    return true;

                if (_controlStock && _allowNegativeStock == false && _isNew && _stockFlow != StockFlow.ingoing)
                    return false;

                return true;
            }
        }

        public bool CanEditItemIssue
        {
            get { return this.ItemIssue.IsNew; }
        }

        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        public decimal Quantity
        {
            get { return _itemIssue.Quantity; }
            set
            {
                _itemIssue.Quantity = value;
            }
        }

        /// <summary>
        /// Updated only as a side effect of the indexer validating "ItemIssueId".
        /// </summary>
        public bool HasDuplicate
        {
            get { return _hasDuplicate; }
        }

        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                _isLast = value;
                RaisePropertyChanged("IsLast");
            }
        }

        public bool CanMultiplesIssues
        {
            get { return this._canMultiplesIssues; }
        }

        #endregion

        #region DELEGATES

        public FindItemIssueDelegate FindItemIssue { get; set; }
        public CheckIssueQuantityDelegate CheckQuantity { get; set; }

        #endregion

        #region FUNCTION

        public string MaskCulture
        {
            get { return System.Threading.Thread.CurrentThread.CurrentCulture.Name; }
        }

        /// <summary>
        /// The decimal places come from configuration; a setting of 2 gives
        /// "###,###,###,###,###,##0.00".
        /// </summary>
        public string QuantityMask
        {
            get { return $"###,###,###,###,###,##0.{new string('0', GlobalVars.GlobalXConfigBE.OtherConfigurations.StockQuantityDecimalsPlaces)}"; }
        }

        /// <summary>
        /// Appends the current issue by reference, with no duplicate check against issues already
        /// on the detail.
        /// </summary>
        public void Save()
        {
            if (_detail.ItemIssues != null)
                _detail.ItemIssues.Add(_itemIssue);
            else
                _detail.ItemIssues = new List<ItemIssue>(1) { _itemIssue };
        }

        /// <summary>
        /// Example: detail quantity 10, sum 7 and current issue quantity 3 give a new bound of 10 -
        /// 7 + 3 = 6.
        /// </summary>
        public void UpdateMaxQuantity(decimal sum)
        {
            _maxQuantity = _detail.Quantity - sum + _itemIssue.Quantity;
        }

        /// <summary>
        /// Returns null when an existing issue is refused by the stock rules, or when an unknown id
        /// is refused by CanAddNewItemIssue; otherwise an unknown id gives a new issue with that id
        /// and warehouse.
        /// </summary>
        public ItemIssue Get(string itemKeyId, string issueId, int warehouseId)
        {
            // Unlike the ItemIssue setter, this stores the provider's object directly, with no
            // clone and no quantity carry-over.
            _itemIssue = _provider.Get(itemKeyId, issueId, warehouseId);

            //if item exists
            if (_itemIssue != null)
            {
                //checks issue stock
                if (!GlobalVars.IsOffline && _controlStock && _stockFlow == StockFlow.outgoing && !_allowNegativeStock && _itemIssue.Quantity <= 0)
                {
                    _itemIssue = null;
                    return _itemIssue;
                }
            }
            else
            {
                //checks CanAddNewItemIssue
                _isNew = true;
                if (!CanAddNewItemIssue)
                {
                    _itemIssue = null;
                    return _itemIssue;
                }

                NewEntity();
                ItemIssue.IssueId = issueId;
                ItemIssue.WarehouseId = warehouseId;
            }

            return _itemIssue;
        }

        /// <summary>
        /// The return week is the week of year seven days ahead under the current culture's week
        /// rule, and the year comes from that same date. For example, starting on 28 December gives
        /// 4 January, so the year is the next one. Quantity starts at _maxQuantity.
        /// </summary>
        public void NewEntity()
        {
            DateTimeFormatInfo _dfi = System.Globalization.DateTimeFormatInfo.CurrentInfo;
            DateTime dt = DateTime.Now.AddDays(7);

            _itemIssue = new ItemIssue
            {
                ItemKeyId = _item.KeyId,
                ReturnWeek = _dfi.Calendar.GetWeekOfYear(dt, _dfi.CalendarWeekRule, _dfi.FirstDayOfWeek),
                ReturnYear = dt.Year,
                Quantity = _maxQuantity,
                WarehouseId = _warehouse
            };

            _isNew = false;
            RaiseProperties();
        }

        /// <summary>
        /// Refreshes the bindings that depend on which issue is current.
        /// </summary>
        public void RaiseProperties()
        {
            RaisePropertyChanged("ItemIssueId");
            RaisePropertyChanged("ItemIssue");
            RaisePropertyChanged("CanEditItemIssue");
        }

        /// <summary>
        /// Collects every failing rule into one response instead of stopping at the first.
        /// </summary>
        public FunctionResponse Validate()
        {
            FunctionResponse response = new FunctionResponse(true);

            if (String.IsNullOrEmpty(_itemIssue.IssueId))
                response.AppendError(Language.Translate(46612));

            if (!String.IsNullOrEmpty(_itemIssue.IssueId) && _itemIssue.IssueId.Length != 5)
                response.AppendError(Language.Translate(46613));

            DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;

            int weekOfYear = dfi.Calendar.GetWeekOfYear(DateTime.Now, dfi.CalendarWeekRule, dfi.FirstDayOfWeek);
            int year = DateTime.Now.Year;

            // For new issues, in current week 20 of year Y, ReturnWeek 18 with ReturnYear Y fails,
            // while ReturnYear Y+1 passes.
            if (_isNew && (_itemIssue.ReturnWeek < weekOfYear) && (_itemIssue.ReturnYear <= year))
            {
                response.AppendError(Language.Translate(46614));
            }

            // An existing outgoing issue under controlled stock without negative stock must hold
            // at least the detail quantity.
            if (_controlStock && !_isNew && _stockFlow == StockFlow.outgoing && !_allowNegativeStock && _itemIssue.Quantity < _detail.Quantity)
            {
                response.AppendError(Language.Translate(46615));
            }

            return response;
        }


        #endregion

        #region IDATAERROR

        /// <summary>
        /// An empty string means the column is valid. Columns other than Quantity and ItemIssueId
        /// are never reported.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch (columnName)
                {
                    case "Quantity":
                        {
                            // The over-limit message takes precedence, so zero or negative
                            // quantity is reported only when it is within the bound.
                            if (_itemIssue.Quantity > _maxQuantity)
                                result = string.Format(Language.Translate(39636), _maxQuantity);

                            else if (_itemIssue.Quantity <= 0)
                                result = Language.Translate(39635);
                        }
                        break;
                    case "ItemIssueId":
                        {
                            // Skipped when no FindItemIssue delegate is set or the id is empty. A
                            // duplicate is reported before the length rule and also sets
                            // _hasDuplicate.
                            if (FindItemIssue != null && !string.IsNullOrEmpty(_itemIssue.IssueId))
                            {
                                if (FindItemIssue(_itemIssue.IssueId))
                                {
                                    result = Language.Translate(46662);
                                    _hasDuplicate = true;
                                }
                                else
                                {
                                    _hasDuplicate = false;
                                    //validar largo
                                    if (_itemIssue.IssueId.Length != 5)
                                        result = Language.Translate(46613);
                                }

                            }
                        }
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Repeats the quantity and length rules but not the duplicate, return-week or stock
        /// checks, returning only the first failure.
        /// </summary>
        public string Error
        {
            get
            {
                if (_itemIssue.Quantity > _maxQuantity)
                    return string.Format(Language.Translate(39636), _maxQuantity);
                if (_itemIssue.Quantity <= 0)
                    return Language.Translate(39635);
                if (!string.IsNullOrEmpty(_itemIssue.IssueId) && _itemIssue.IssueId.Length != 5)
                    return Language.Translate(46613);
                return string.Empty;
            }
        }

        #endregion
    }
}
