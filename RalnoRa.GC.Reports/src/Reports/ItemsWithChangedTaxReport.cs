/*
 * Finds items sold in a date range under a tax of one tax group whose item record now carries
 * another group, and can hand them to a tax-change view. SetupParams builds the date range and the
 * previous and current tax-group lists. Refresh checks the two groups, runs GetQuery through
 * ReportDataProvider and maps the rows into ItemsWithChangedTaxData with GetValuesFromDataTable.
 * The menu button from GetMenuOptions is enabled only when rows exist, and it passes their items
 * and the previous group id to the callback given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// One result row per item and tax region. The two tax ids are copied from the report
    /// parameters, not read from the query.
    /// </summary>
    [ClassTranslation(46263)]
    public class ItemsWithChangedTaxData
    {
        [DisplayNameLocalized(37403)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(37404)]
        [ColumnWidth(250)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// The retail price stored on a matching document line, shown next to the item's current
        /// RetailPrice1.
        /// </summary>
        [DisplayNameLocalized(46264)]
        [AmountCellTemplate]
        public decimal PriceBeforeChange { get; set; }

        [DisplayNameLocalized(46265)]
        [TaxCellTemplate]
        public int TaxIdBeforeChange { get; set; }

        /// <summary>
        /// The latest close date among the matching document lines for this item and region.
        /// </summary>
        [DisplayNameLocalized(46266)]
        public DateTime DateOfChange { get; set; }

        [DisplayNameLocalized(46267)]
        [AmountCellTemplate]
        public decimal PriceAfterChange { get; set; }

        [DisplayNameLocalized(46268)]
        [TaxCellTemplate]
        public int TaxIdAfterChange { get; set; }

        [DisplayNameLocalized(35126)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35127)]
        [ColumnWidth(150)]
        public string GroupDescription { get; set; }

        /// <summary>
        /// The global item entity for ItemKeyId, or null when the key is not in
        /// GlobalVars.GlobalDictionaryItems. It is export-only and is what the tax-change callback
        /// receives.
        /// </summary>
        [DisplayNameLocalized(30129)]
        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        public ItemBE Item { get; set; }
    }

    [ClassTranslation(46263)]
    [ReportDataType(typeof(ItemsWithChangedTaxData))]
    public class ItemsWithChangedTaxReport : ReportBase
    {
        private readonly ObservableCollection<Column> _columns;
        private List<ItemsWithChangedTaxData> _values = new List<ItemsWithChangedTaxData>();

        /// <summary>
        /// The callback receives the item list and the previous tax group. When it is null, as from
        /// the parameterless constructor, the menu action still runs but calls nothing.
        /// </summary>
        public ItemsWithChangedTaxReport(Action<List<ItemBE>, int> itemTaxChangeViewRequest)
        {
            _itemTaxChangeViewRequest = itemTaxChangeViewRequest;
            SetupParams();
            _columns = typeof(ItemsWithChangedTaxData).GetColumns();
        }

        public ItemsWithChangedTaxReport() : this(null)
        {
        }

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        private ReportParameterList<int> _currentTaxGroupId;
        private ReportParameterList<int> _previousTaxGroupId;
        private readonly Action<List<ItemBE>, int> _itemTaxChangeViewRequest;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        private void SetupParams()
        {
            // The date defaults are computed when the report is built: 1 January to 31 December of
            // that year.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new System.DateTime(System.DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                ShowOnWidget = true,
            };


            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new System.DateTime(System.DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                        {
                            _initialDate,
                            _finalDate
                        }
            });

            // Both lists share the same pairs of tax code id and description from
            // GlobalVars.GlobalListTaxesCodes, read once here. A Value of 0 means nothing is
            // chosen, which Refresh rejects.
            var taxgroup = GlobalVars.GlobalListTaxesCodes.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();

            _currentTaxGroupId = new ReportParameterList<int>
            {
                Name = "CurrentTaxGroup",
                Caption = Language.Translate(46289),
                Description = "Seleciona a taxa actual",
                ParamHolder = "@p_currentTaxGroup",
                Value = 0,
                ValueList = taxgroup,
            };

            _previousTaxGroupId = new ReportParameterList<int>
            {
                Name = "PreviousTaxGroup",
                Caption = Language.Translate(46290),
                Description = "Seleciona a taxa anterior",
                ParamHolder = "@p_previousTaxGroup",
                Value = 0,
                ValueList = taxgroup,
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(35988))
            {
                Parameters = new List<ReportParameter>(1)
                        {
                            _previousTaxGroupId,
                            _currentTaxGroupId
                        }
            });
        }

        public override string Name
        {
            get { return Language.Translate(46263); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override bool HasMenuOptions
        {
            get { return true; }
        }

        public override MenuGroup GetMenuOptions(string viewId)
        {
            var menuActions = new MenuGroup("ItemsWithChangedTaxData", Language.Translate(4185));

            // Adds a single button whose command is ShowTaxChangeView and whose enabled state
            // comes from CanExecute.
            menuActions.AppendMenuButton(
                viewId,
                "IVA",
                Language.Translate(44136),
                new CommandParameter(""),
                "16x16/taxes.png", "32x32/taxes.png", ShowTaxChangeView, null, CanExecute);

            return menuActions;
        }

        /// <summary>
        /// VisibleDataRequest is raised before _values is read, so the list sent reflects whatever
        /// its handlers change. Items missing from the global dictionary are passed as null
        /// entries.
        /// </summary>
        private void ShowTaxChangeView(CommandParameter obj)
        {
            VisibleDataRequest?.Invoke(this, new EventArgs());

            if (_values?.Count > 0)
            {
                var itens = _values.Select(x => x.Item).ToList();
                _itemTaxChangeViewRequest?.Invoke(itens, _previousTaxGroupId.Value);
            }
        }

        private bool CanExecute(CommandParameter param)
        {
            return _values?.Count > 0;
        }

        /// <summary>
        /// Three guards stop the refresh with a warning, before any query runs and without raising
        /// ReportRefreshed: the previous group is unset, the current group is unset, or the two are
        /// equal. For example, previous 2 and current 2 gives the third warning.
        /// </summary>
        public override void Refresh()
        {
            if (_previousTaxGroupId.Value == 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(31581), Language.Translate(46298));
                return;
            }

            if (_currentTaxGroupId.Value == 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(31581), Language.Translate(46299));
                return;
            }

            if (_previousTaxGroupId.Value == _currentTaxGroupId.Value)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(31581), Language.Translate(46291));
                return;
            }

            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // If the provider returns no table, the previous rows stay in _values and
            // ReportRefreshed is still raised.
            if (data != null)
            {
                _values = (List<ItemsWithChangedTaxData>)GetValuesFromDataTable(data);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(ItemsWithChangedTaxData); }
        }

        /// <summary>
        /// Keeps document lines closed in the date range whose tax id belongs, in the header's tax
        /// region, to the previous tax group, and whose item now has tax1 equal to the current
        /// group. Grouping by item and tax region gives one row per pair, with MAX(closedate) as
        /// the last sale under the old group.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery();
            query.Sql = @"SELECT DISTINCT
                            db.ItemKeyid,
                            it.Description,
                            db.RetailPrice,
                            it.RetailPrice1,
                            MAX(db.closedate) AS lastclosedate,
                            db.ItemGroupId,
                            ItemsGroups.Description AS GroupDescription
                        FROM
                            documentsBodys AS db
                                INNER JOIN
                            documentsHeaders AS dh ON db.documentguid = dh.guid
                                INNER JOIN
                            items AS it ON db.itemKeyId = it.keyId
                                INNER JOIN
                            ItemsGroups ON db.ItemGroupId = ItemsGroups.Id
                                INNER JOIN
                            xconfigtaxesgroups taxesGroup ON db.taxid = taxesGroup.taxId
                                AND dh.TaxRegionId = taxesGroup.regionid
                        " + ReportQuery.WHERE_CLAUSE + @"
                        " + ReportQuery.OTHER_CLAUSES;

            // DATE() on both sides compares calendar days only, so a line closed at any time on
            // the final date is included.
            query.WhereClause = @"WHERE
                            DATE(db.closeDate) BETWEEN DATE(" + _initialDate.ParamHolder + ") AND DATE(" + _finalDate.ParamHolder + @")
                                AND taxesGroup.taxcodeId = " + _previousTaxGroupId.ParamHolder + @"
                                AND it.tax1 = " + _currentTaxGroupId.ParamHolder;
            // GROUP BY must follow the where clause, which matches the marker order in Sql. This
            // part also carries the closing semicolon.
            query.OtherClauses = @"GROUP BY db.ItemKeyid, dh.taxRegionid;";
            query.DataTableName = "ItemsWithChangedTaxData";

            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            var result = new List<ItemsWithChangedTaxData>();
            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];

                    // TaxIdBeforeChange and TaxIdAfterChange take the parameter values, so every
                    // row carries the same pair.
                    var val = new ItemsWithChangedTaxData
                    {
                        ItemKeyId = row.GetValueOrFallback<string>("ItemKeyId"),
                        ItemDescription = row.GetValueOrFallback<string>("Description"),
                        PriceBeforeChange = row.GetValueOrFallback<decimal>("RetailPrice"),
                        TaxIdBeforeChange = _previousTaxGroupId.Value,
                        DateOfChange = row.GetValueOrFallback<DateTime>("lastclosedate"),
                        PriceAfterChange = row.GetValueOrFallback<decimal>("RetailPrice1"),
                        TaxIdAfterChange = _currentTaxGroupId.Value,
                        GroupId = row.GetValueOrFallback<int>("ItemGroupId"),
                        GroupDescription =  row.GetValueOrFallback<string>("GroupDescription"),
                    };
                    // A null ItemKeyId would throw here; the exception is passed on to the
                    // caller.
                    if (GlobalVars.GlobalDictionaryItems.TryGetValue(val.ItemKeyId, out var item))
                    {
                        val.Item = item;
                    }
                    result.Add(val);
                }
            }
            catch
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Replaces the rows with the given list, which must be a
        /// List&lt;ItemsWithChangedTaxData&gt; or the cast throws.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemsWithChangedTaxData>)values;
        }

        /// <summary>
        /// A fixed identifier for this report that is the same for every instance.
        /// </summary>
        public override string ReportGuid
        {
            get { return "58E896A2-C3E0-4F9B-863A-0E15BC90361D"; }
        }
    }
}
