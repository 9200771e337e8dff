/*
 * Builds the item cost changes report. The constructor registers an item lookup and a date range
 * as parameter groups. GetQuery turns them into one SQL text that unions two sources: cost changes
 * recorded on document lines, and manual price changes. Refresh ties the steps together: it runs
 * that text through ReportDataProvider, maps each returned row to an ItemCostChangesData in
 * GetValuesFromDataTable, stores the list and then raises ReportRefreshed. The parameter fields
 * are read twice: when the SQL is built (their ParamHolder names and the item value) and when the
 * query runs with ParameterGroups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Relatório de alterações de custos dos Artigos.
    /// </summary>
    [ClassTranslation(45723)]
    [ReportDataType(typeof(ItemCostChangesData))]
    public class ItemCostChangesReport : ReportBase
    {
        /// <summary>
        /// Grid columns, built once in the constructor from the properties of ItemCostChangesData.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Optional item filter. An empty Value, the default, leaves both halves of the query
        /// unfiltered by item.
        /// </summary>
        private ReportParameterLookup<string, ItemBE> _item;
        /// <summary>
        /// Start and end of the date range. Each half of the union compares them on the date part
        /// only, so the end date includes its whole day.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Rows shown by the report. It starts as an empty list so Values has a list before the
        /// first refresh, and Refresh or SetValues replaces it as a whole.
        /// </summary>
        private List<ItemCostChangesData> _values = new List<ItemCostChangesData>();


        public ItemCostChangesReport()
        {
            _columns = Extensions.GetColumns(typeof(ItemCostChangesData));

            // The lookup starts with an empty key, meaning no item filter. Its holder @p_item goes
            // into the SQL only once a key is chosen.
            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(43906))
            {
                Parameters = new List<ReportParameter>(1)
                {
                    _item
                }
            });

            // The default range spans from the same day one year earlier up to today, both days
            // included.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddYears(-1),
                Dynamic = false

            };
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate, _finalDate
                }
            });
        }


        public override string Name => Language.Translate(45723);

        public override Type ValuesType => typeof(ItemCostChangesData);

        public override string ReportGuid => "dea9723d-bfb9-425e-a354-7c25b67c0c25";

        public override bool HasGenericReport => false;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }


        /// <summary>
        /// Runs the query, passing the parameter groups along when HasParameters() reports any, and
        /// replaces _values with the mapped rows. When the provider returns null the previous rows
        /// stay in place, and ReportRefreshed is raised in both cases.
        /// </summary>
        public override void Refresh()
        {
            DataTable data;

            if (HasParameters())
            {
                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            }
            else
            {
                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            if (data != null)
            {
                // The cast holds because GetValuesFromDataTable builds a
                // List<ItemCostChangesData>.
                _values = (List<ItemCostChangesData>)GetValuesFromDataTable(data);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both SELECTs must list the same number of columns in the same order. The UNION takes its
        /// column names from the first one, so the second half's PreviousPurchasePrice and
        /// PreviousPurchaseNetPrice arrive as PreviousPrice and PreviousNetPrice, the names
        /// GetValuesFromDataTable reads. ChangeType 0 rows come from document lines and carry only
        /// net cost prices, with tax-included prices set to 0. ChangeType 1 rows are manual changes
        /// with PriceLine 0 and have NULL document fields. The LEFT JOIN keeps document lines that
        /// have no attributes, giving a NULL AttributeCode.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery
            {
                Sql = @"(SELECT 
                             0 AS ChangeType,
                             db.ItemKeyId AS ItemKeyId,
                             attribs.AttributeCode AS AttributeCode,
                             0 AS PreviousPrice,
                             icc.PreviousCostPrice AS PreviousNetPrice,
                             0 AS Price,
                             icc.CurrentCostPrice AS NetPrice,
                             db.CloseUserId AS UserId,
                             db.Terminal AS TerminalId,
                             db.TaxPointDate AS ChangeDate,
                             db.DocumentGuid,
                             db.DocumentTypeId,
                             db.SerieId,
                             db.Number
                         FROM
                             ItemCostChanges AS icc
                                 INNER JOIN
                             DocumentsBodys AS db ON icc.DetailGuid = db.Guid
                                 LEFT JOIN
                             ItemAttributeDetails AS attribs ON db.Guid = attribs.DetailGuid
                         WHERE DATE(db.TaxPointDate) >= DATE(" + _initialDate.ParamHolder + @") AND  
                               DATE(db.TaxPointDate) <= DATE(" + _finalDate.ParamHolder + @") <<FIRSTWHERE>>) 
                         
                         
                         UNION ALL 
                         
                         (SELECT 
                             1 AS ChangeType,
                             micc.ItemKeyId AS ItemKeyId,
                             micc.AttributeCode AS AttributeCode,
                             micc.PreviousPrice AS PreviousPurchasePrice,
                             micc.PreviousNetPrice AS PreviousPurchaseNetPrice,
                             micc.Price AS Price,
                             micc.NetPrice AS NetPrice,
                             micc.UserId AS UserId,
                             micc.TerminalId AS TerminalId,
                             micc.ChangeDate AS ChangeDate,
                             NULL AS DocumentGuid,
                             NULL AS DocumentTypeId,
                             NULL AS SerieId,
                             NULL AS Number
                         FROM
                             ManualItemPriceChanges AS micc
                         WHERE 
                               micc.PriceLine = 0 AND
                               DATE(micc.ChangeDate) >= DATE(" + _initialDate.ParamHolder + @") AND  
                               DATE(micc.ChangeDate) <= DATE(" + _finalDate.ParamHolder + @") <<SECONDWHERE>>) 
                             
                         ORDER BY ChangeDate;",
                DataTableName = "ItemCostChangesReport"

            };

            // Both markers are replaced in either branch, so none reaches the database. With an
            // item chosen, each half gets its own ItemKeyId condition against the same @p_item
            // holder.
            if (!String.IsNullOrEmpty(_item.Value))
            {
                query.Sql = query.Sql.Replace("<<FIRSTWHERE>>", "AND db.ItemKeyId = " + _item.ParamHolder);

                query.Sql = query.Sql.Replace("<<SECONDWHERE>>", "AND micc.ItemKeyId = " + _item.ParamHolder);
            }
            else
            {
                query.Sql = query.Sql.Replace("<<FIRSTWHERE>>", "");

                query.Sql = query.Sql.Replace("<<SECONDWHERE>>", "");
            }

            return query;
        }


        /// <summary>
        /// Maps rows by column name and leaves a property at its default when its column is NULL.
        /// Type gets a translated label only for ChangeType 0 or 1.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<ItemCostChangesData> list = new List<ItemCostChangesData>();

            ItemCostChangesData changesData;

            // Read by the price steps below to choose whether a tax-included price is derived or
            // copied from the row.
            var changeType = 0;

            foreach (DataRow row in data.Rows)
            {
                changesData = new ItemCostChangesData();

                if (!row.IsNull("ChangeType"))
                {
                    changeType = Convert.ToInt32(row["ChangeType"].ToString());

                    if (changeType == 0)
                    {
                        changesData.Type = Language.Translate(35412);
                    }
                    else if (changeType == 1)
                    {
                        changesData.Type = Language.Translate(41672);
                    }
                }

                if (!row.IsNull("ItemKeyId"))
                {
                    changesData.ItemKeyId = row["ItemKeyId"].ToString();
                }

                // ItemAttributeElement.FromKey decodes the code into attribute and value ids. Each
                // pair found in GlobalDicItemAttribute with a matching value becomes "Name:
                // Value", and pairs that are not found are dropped. Two resolved pairs give text
                // like "A: x; B: y". If none resolve, AttributeHolder becomes an empty string.
                if (!row.IsNull("AttributeCode"))
                {
                    var code = row.Field<string>("AttributeCode");

                    if (!string.IsNullOrEmpty(code))
                    {
                        var elements = ItemAttributeElement.FromKey(code);

                        var attributeValues = new List<string>();

                        foreach (var element in elements)
                        {
                            if (GlobalVars.GlobalDicItemAttribute.ContainsKey(element.ItemAttributeId))
                            {
                                var attribute = GlobalVars.GlobalDicItemAttribute[element.ItemAttributeId];

                                var value = attribute.Values.FirstOrDefault(x => x.Id == element.ItemAttributeValueId);

                                if (value != null)
                                {
                                    attributeValues.Add(attribute.Name + ": " + value.Value);
                                }
                            }
                        }

                        changesData.AttributeHolder = string.Join("; ", attributeValues);
                    }
                }

                // The net price is read before the tax-included price because document rows derive
                // the latter from it.
                if (!row.IsNull("PreviousNetPrice"))
                {
                    changesData.PreviousPurchaseNetPrice = Convert.ToDecimal(row["PreviousNetPrice"].ToString());
                }

                // Document rows (type 0) always carry PreviousPrice 0, so their tax-included price
                // is computed from the net price and the item's TaxRate in GlobalDictionaryItems;
                // e.g. PreviousNetPrice 10 goes through CalculateTaxIncludedPrice(10, rate). When
                // the net price is 0, the row's 0 is copied instead. When the item is missing from
                // the dictionary, the property keeps its default. Manual rows copy the stored
                // price as it is.
                if (!row.IsNull("PreviousPrice"))
                {
                    if (changeType == 0 && changesData.PreviousPurchaseNetPrice > 0)
                    {
                        if (GlobalVars.GlobalDictionaryItems.ContainsKey(changesData.ItemKeyId))
                        {
                            changesData.PreviousPurchasePrice = Calculate.CalculateTaxIncludedPrice(changesData.PreviousPurchaseNetPrice,
                                                                        GlobalVars.GlobalDictionaryItems[changesData.ItemKeyId].TaxRate);
                        }
                    }
                    else
                    {
                        changesData.PreviousPurchasePrice = Convert.ToDecimal(row["PreviousPrice"].ToString());
                    }
                }

                if (!row.IsNull("NetPrice"))
                {
                    changesData.PurchaseNetPrice = Convert.ToDecimal(row["NetPrice"].ToString());
                }

                // Same rule as for the previous price, applied to the current price and its net
                // price.
                if (!row.IsNull("Price"))
                {
                    if (changeType == 0 && changesData.PurchaseNetPrice > 0)
                    {
                        if (GlobalVars.GlobalDictionaryItems.ContainsKey(changesData.ItemKeyId))
                        {
                            changesData.PurchasePrice = Calculate.CalculateTaxIncludedPrice(changesData.PurchaseNetPrice,
                                                                      GlobalVars.GlobalDictionaryItems[changesData.ItemKeyId].TaxRate);
                        }
                    }
                    else
                    {
                        changesData.PurchasePrice = Convert.ToDecimal(row["Price"].ToString());
                    }
                }

                if (!row.IsNull("UserId"))
                {
                    changesData.UserId = Convert.ToInt32(row["UserId"].ToString());
                }

                if (!row.IsNull("TerminalId"))
                {
                    changesData.TerminalId = Convert.ToInt32(row["TerminalId"].ToString());
                }

                if (!row.IsNull("ChangeDate"))
                {
                    changesData.ChangeDate = Convert.ToDateTime(row["ChangeDate"].ToString());
                }

                if (!row.IsNull("DocumentTypeId"))
                {
                    changesData.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                }

                if (!row.IsNull("SerieId"))
                {
                    changesData.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                }
                if (!row.IsNull("Number"))
                {
                    changesData.Number = Convert.ToInt32(row["Number"].ToString());
                }

                // Only document rows have all three identifiers. Manual rows get NULLs, keep zeros
                // and therefore get no DocShortName.
                if (changesData.DocumentTypeId != 0 && changesData.SerieId > 0 && changesData.Number > 0)
                {
                    changesData.DocShortName = new DocumentIdentifier(changesData.DocumentTypeId, changesData.SerieId,
                        changesData.Number).ToString();
                }
                list.Add(changesData);
            }

            return list;
        }

        /// <summary>
        /// values must be a List&lt;ItemCostChangesData&gt;; any other IList makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemCostChangesData>)values;
        }
    }
}
