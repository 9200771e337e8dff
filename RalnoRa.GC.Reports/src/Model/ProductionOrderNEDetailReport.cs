/*
 * Builds a report of open detail lines on documents whose type has InvoiceType NE or DI, limited
 * to items of type 18 with composite type 1 and stock control on, and shows each line's quantity
 * still to produce next to the item's summed stock. GetQuery assembles the SQL from the parameters
 * created in SetupParameters. Refresh runs that SQL and hands the DataTable to
 * GetValuesFromDataTable, which maps each row and, when the components option is set, expands the
 * composition tree into extra rows through AddComponent and GetProductionQuantity. The mapped rows
 * live in _values, which the wizard menu action passes to a wizard and which SetValues can
 * replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using Services = RalnoRa.Framework.Services;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.Data;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The parameter fields are kept because GetQuery reads their Value and ParamHolder directly,
    /// and each ParamHolder is the name the SQL fragments refer to.
    /// </summary>
    [ClassTranslation(42009)]
    public class ProductionOrderNEDetailReport : ReportBase
    {
        private ReportParameterList<int> _series;
        private ReportParameterList<int> _compositeTypeParam;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameter<bool> _includeComponents;
        /// <summary>
        /// Grid columns are derived from the ProductionOrderNEDetailData type once, when the report
        /// is created.
        /// </summary>
        private ObservableCollection<Column> _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ProductionOrderNEDetailData));
        /// <summary>
        /// The current rows. Refresh replaces them only when the query returns a table, and
        /// SetValues replaces them as well.
        /// </summary>
        private List<ProductionOrderNEDetailData> _values = new List<ProductionOrderNEDetailData>();

        public ProductionOrderNEDetailReport()
        {
            this.SetupParameters();
        }

        public override bool HasMenuOptions => true;


        /// <summary>
        /// The wizard group is offered only while XDLicence.IsActiveProtectionExpired is false;
        /// otherwise null is returned and callers get no menu group.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            if (!XDLicence.IsActiveProtectionExpired)
            {
                var menu = new MenuGroup("NE_Wizard", Language.Translate(43241));

                menu.AppendMenuButton(viewId, "NE_Wizard_bt", Language.Translate(42195), new CommandParameter("NE_Wizard_bt"), "16x16/NE_productionorder_wizard.png", "32x32/NE_productionorder_wizard.png", ProductionOrders_From_NE_WizardManager_Request);

                return menu;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// VisibleDataRequest is raised before _values is checked, so whatever its handlers leave
        /// in _values is what the wizard receives. With no rows a message is shown and no wizard
        /// opens.
        /// </summary>
        void ProductionOrders_From_NE_WizardManager_Request(CommandParameter obj)
        {
            VisibleDataRequest(this, new EventArgs());
            if (_values == null || _values.Count == 0)
            {
                MessageDispatcher.Show(Language.Translate(43251), Language.Translate(42195));
                return;
            }
            // When GetService returns null, the action ends without any message.
            WizardFactory wz = Services.WizardFactoryService.GetService("ProductionOrders_From_NE_WizardManager");

            if (wz != null)
            {
                List<object> selection;
                wz.ShowManager(out selection, _values);
                // Only a non-null selection triggers Refresh, so the rows are re-queried after the
                // wizard returns one.
                if (selection != null)
                {
                    Refresh();
                }
            }
        }

        private void SetupParameters()
        {
            // The list from GlobalListXConfigDocumentsSeries gets an extra entry with key 0 at the
            // top. The value 0, which is also the default, makes GetQuery leave out the series
            // filter.
            this._series = new ReportParameterList<int>
            {
                Name = "SerieId",
                Description = Language.Translate(37875),
                Caption = Language.Translate(37875),
                CaptionWidth = 70,
                ValueList = GlobalVars.GlobalListXConfigDocumentsSeries.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList(),
                Value = 0,
                ParamHolder = "@p_serieId"
            };
            this._series.ValueList.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33093)));
            this.ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>()
                {
                    this._series
                }
            });

            // The default range runs from DateTime.MinValue.Date to today. GetQuery compares
            // Date(db.CreationDate) with BETWEEN, so both ends are inclusive whole days.
            this._initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = DateTime.MinValue.Date,
                ParamHolder = "@p_initialDate"
            };

            this._finalDate = new ReportParameter<Date>
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = DateTime.Now.Date,
                ParamHolder = "@p_finalDate"
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>
                {
                    this._initialDate,
                    this._finalDate
                }
            });

            // Both customer bounds are compared after LPAD to 25 characters in GetQuery. The final
            // default of 25 'Z' characters fills that whole width, so under the padded comparison
            // it sits above keys made of digits and upper-case letters.
            this._initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@p_initialCustomer",
                Dynamic = false
            };

            this._finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",

                Caption = Language.Translate(33020),
                Value = new string('Z', 25),

                ParamHolder = "@p_finalCustomer",
                Dynamic = false
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>
                {
                    this._initialCustomer,
                    this._finalCustomer
                }
            });

            // An empty or whitespace item value leaves the item filter out of the query entirely.
            // _includeComponents decides in GetValuesFromDataTable whether composition rows are
            // added.
            this._item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(43107),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };

            this._includeComponents = new ReportParameter<bool>
            {
                Name = "Components",
                Caption = Language.Translate(43252),
                CaptionWidth = 200
            };

            this.ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>()
                {
                    this._item,
                    _includeComponents
                }
            });
        }

        public override string Name => Language.Translate(42009);

        public override IList Values => _values;

        public override Type ValuesType => typeof(ProductionOrderNEDetailData);

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// If ExecuteQuery returns null, _values stays as it was but ReportRefreshed is still
        /// raised. Any exception is logged and not rethrown, and the event is skipped when the
        /// exception comes before it.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                var dt = Data.ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

                if (dt != null)
                {
                    this._values = (List<ProductionOrderNEDetailData>)this.GetValuesFromDataTable(dt);
                }

                if (this.ReportRefreshed != null)
                {
                    this.ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override ReportQuery GetQuery()
        {
            // The item condition is appended only for a non-blank item value; otherwise the item
            // filter is absent.
            string item = "";
            if (this._item.Value != null && !string.IsNullOrWhiteSpace(this._item.Value))
            {
                item = " and db.ItemKeyId = " + this._item.ParamHolder;
            }

            var query = new ReportQuery();
            // Quantity is the line quantity minus quantities referenced with relation type 2,
            // minus those referenced with relation type 14 to production orders of the same item.
            // For example, 10 ordered, 3 under type 2 and 4 under type 14 gives 3.
            // OriginalQuantity keeps the raw line quantity for the component expansion. Rows are
            // grouped by db.Guid, so the stock columns sum every ItemStock row of the item and
            // attribute code. A line with no attribute row is matched to stock whose AttributeCode
            // is the empty string.
            query.Sql = @"
                        SELECT 						
					    	dh.Guid as DocumentGuid,
					    	concat(docType.KeyId, ' ', dh.SerieId, '/', dh.Number) as DocumentDescription,
                            db.CreationDate as DocumentDate,
                            db.Guid as DetailGuid,
					    	dh.EntityKeyId as EntityKeyId,
					    	ent.Name as EntityName,
					    	db.ItemKeyId as ItemKeyId,
                            attribs.AttributeCode as AttributeCode,
					    	db.Quantity - ifnull(docRef.Quantity,0) - ifnull(docRefProd.Quantity,0) as Quantity,
					    	sum(stock.AvailableQuantity) as ActualStock,
					    	sum(stock.MinimumQuantity) as MinimumStock,
					    	sum(stock.RestockQuantity) as RestockStock,
                            db.Quantity as OriginalQuantity
                        FROM
                            DocumentsBodys AS db
                                INNER JOIN
                            DocumentsHeaders AS dh ON dh.Guid = db.DocumentGuid
                                INNER JOIN
                            XConfigDocumentsTypes AS docType ON docType.Id = db.DocumentTypeId
                                INNER JOIN
                            Items AS it ON it.KeyId = db.ItemKeyId
                                INNER JOIN
                            Entities as ent ON ent.KeyId=dh.EntityKeyId
						    LEFT JOIN
						    (
						    	select
						    		OriginBodyGuid,
						    		sum(ifnull(Quantity,0)) as Quantity
						    	from
						    		DocumentsReferences
						    	where
						    		RelationType = 2
						    	group by OriginBodyGuid
						    ) as docRef ON docRef.OriginBodyGuid = db.Guid
                                LEFT JOIN
                            (
						    	select
						    		OriginBodyGuid,
                                    productionOrder.ItemKeyId,
						    		sum(ifnull(Quantity,0)) as Quantity
						    	from
						    		DocumentsReferences
                                inner join 
                                    productionOrder on DocumentsReferences.DestinationDocumentGuid = productionOrder.Guid
						    	where
						    		RelationType = 14
						    	group by OriginBodyGuid, productionOrder.ItemKeyId
						    ) as docRefProd ON docRefProd.OriginBodyGuid = db.Guid and docRefProd.ItemKeyId = db.ItemKeyId
                        	    LEFT JOIN
						    	itemattributedetails as attribs on attribs.documentguid = db.DocumentGuid and attribs.detailGuid = db.Guid 
                                    LEFT JOIN
						    	ItemStock as stock on stock.ItemKeyId = db.ItemKeyId AND stock.AttributeCode = if(attribs.AttributeCode is null, '', attribs.AttributeCode) " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES + " group by db.Guid order by db.CreationDate ;";

            query.DataTableName = "ProductionOrderNEDetail";
            // The fixed filter keeps document types with stock flow and stock behaviour 1, and
            // items of type 18 with composite type 1 and stock control.
            query.WhereClause = @" where (docType.InvoiceType = 'NE' OR docType.InvoiceType = 'DI') and docType.StockFlow = 1 and docType.stockBehaviour = 1 and it.ItemType = 18 and it.CompositeType = 1 and it.StockControl = 1 ";
            // Each fragment starts with " and" so it can follow WhereClause. The customer bounds
            // and keys are left-padded with '#' to 25 characters, so where '#' sorts below their
            // characters, shorter keys sort first. For example, "Z9" becomes 23 '#' plus "Z9",
            // which sorts below "100" with 22 '#' before its first digit.
            query.OtherClauses = (this._series.Value != 0 ? " and dh.SerieId = " + this._series.ParamHolder : "") +
                                 string.Format(@" and  Date(db.CreationDate) BETWEEN {0} and {1} ", this._initialDate.ParamHolder, this._finalDate.ParamHolder) +
                                 " and LPAD(dh.EntityKeyId,25,'#') >= LPAD(" + this._initialCustomer.ParamHolder + ",25,'#') and LPAD(dh.EntityKeyId,25,'#') <= LPAD(" + this._finalCustomer.ParamHolder + ",25,'#')" +
                                 item;

            return query;
        }

        /// <summary>
        /// One stockList dictionary is shared by every row of this call, so each item and attribute
        /// pair is read from ItemStockProvider once per refresh. An exception on any row is logged,
        /// and the rows mapped before it are returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ProductionOrderNEDetailData> values = new List<ProductionOrderNEDetailData>();
            Dictionary<string, ItemStock> stockList = new Dictionary<string, ItemStock>();

            try
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    decimal originalQuantity;
                    // originalQuantity comes back separately because the model holds only the
                    // netted Quantity. It is the base that the first level of components is
                    // multiplied by.
                    ProductionOrderNEDetailData data = this.GetProductionOrderNEDetailData(dr, out originalQuantity);
                    values.Add(data);
                    if (this._includeComponents.Value)
                    {

                        this.AddComponent(data, values, originalQuantity, stockList);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return values;
        }

        /// <summary>
        /// Adds one row per composite detail of data.Item whose component is stock-controlled, of
        /// item type 18 and itself a Composition, then recurses into it. This places each subtree
        /// depth-first right after its parent row. A null Item adds nothing, and the recursion
        /// depth follows the depth of the composition tree.
        /// </summary>
        private void AddComponent(ProductionOrderNEDetailData data, List<ProductionOrderNEDetailData> values, decimal originalQuantity, Dictionary<string, ItemStock> stockList)
        {
            if (data.Item != null)
            {
                RalnoRa.Data.ItemStockProvider provider = new RalnoRa.Data.ItemStockProvider();
                foreach (CompositeDetail com in data.Item.CompositeDetails)
                {
                    if (com.Component.StockControl && com.Component.ItemType == 18 && com.Component.CompositeType == CompositeType.Composition)
                    {
                        // Fields not overwritten below come from the clone of the parent row,
                        // including DocumentGuid and DetailGuid, which GetProductionQuantity
                        // reads.
                        ProductionOrderNEDetailData component = data.Clone();

                        component.ItemKeyId = com.ComponentKeyId;
                        component.AttributeCode = com.AttributesKey;
                        // Need is parent quantity times the component quantity per unit, minus
                        // what production orders from the same detail line already hold for this
                        // component, floored at 0. For example, 5 × 2 − 3 gives 7. The top level
                        // multiplies the line's original quantity, and deeper levels multiply the
                        // parent component's netted quantity.
                        component.Quantity = originalQuantity * com.Quantity - this.GetProductionQuantity(component);
                        if (component.Quantity < 0)
                        {
                            component.Quantity = 0;
                        }

                        ItemStock its = new ItemStock { ItemKeyId = component.ItemKeyId, AttributeCode = component.AttributeCode };

                        // Stock is fetched once per unique key and cached. If GetAll returns null,
                        // the cached entry keeps the quantities the new ItemStock started with.
                        if (!stockList.ContainsKey(its.GetUniqueKey(false)))
                        {
                            List<ItemStock> stockQuantities = provider.GetAll(component.ItemKeyId, component.AttributeCode);
                            if (stockQuantities != null)
                            {
                                its.AvailableQuantity = stockQuantities.Sum(x => x.AvailableQuantity);
                                its.MinimumQuantity = stockQuantities.Sum(x => x.MinimumQuantity);
                                its.RestockQuantity = stockQuantities.Sum(x => x.RestockQuantity);
                            }

                            stockList.Add(its.GetUniqueKey(false), its);
                        }

                        its = stockList[its.GetUniqueKey(false)];
                        component.ActualStock = its.AvailableQuantity;
                        component.MinimumStock = its.MinimumQuantity;
                        component.RestockStock = its.RestockQuantity;

                        values.Add(component);

                        // The component's netted quantity becomes the multiplier for its own
                        // components.
                        AddComponent(component, values, component.Quantity, stockList);
                    }
                }
            }
        }

        /// <summary>
        /// Sums ProductionQuantity of production orders linked by relation type 14 to the given
        /// document, detail line and item. SUM over no rows yields NULL, which arrives as null or
        /// DBNull and leaves the result at 0.
        /// </summary>
        private decimal GetProductionQuantity(ProductionOrderNEDetailData data)
        {
            decimal result = 0;
            var sql = @"SELECT 
                            SUM(po.ProductionQuantity)
                        FROM
                            DocumentsReferences as dr
                                INNER JOIN
                            productionOrder as po ON dr.DestinationDocumentGuid = po.Guid
                        WHERE
                            dr.RelationType = 14 AND
                            dr.OriginDocumentGuid = @p_originDocGuid AND
                            dr.OriginBodyGuid = @p_originDetailGuid AND
                            PO.ItemKeyId = @p_itemKeyId;";

            object dbRes = Db.CurrentDatabase.ExecuteScalarCommand(sql, new[] { Db.CurrentDatabase.CreateParameter("@p_itemKeyId", data.ItemKeyId), Db.CurrentDatabase.CreateParameter("@p_originDetailGuid", data.DetailGuid), Db.CurrentDatabase.CreateParameter("@p_originDocGuid", data.DocumentGuid) });

            if (dbRes != null && !(dbRes is DBNull))
            {
                result = Convert.ToDecimal(dbRes);
            }
            return result;
        }

        /// <summary>
        /// Each column is read only when not null, and the model default is kept otherwise.
        /// originalQuantity stays 0 when OriginalQuantity is null, and a negative Quantity is
        /// raised to 0.
        /// </summary>
        private ProductionOrderNEDetailData GetProductionOrderNEDetailData(DataRow dr, out decimal originalQuantity)
        {
            originalQuantity = 0;
            try
            {
                ProductionOrderNEDetailData model = new ProductionOrderNEDetailData();

                if (!dr.IsNull("DocumentGuid"))
                {
                    model.DocumentGuid = Guid.Parse(dr["DocumentGuid"].ToString());
                }
                if (!dr.IsNull("DocumentDescription"))
                {
                    model.DocumentDescription = dr["DocumentDescription"].ToString();
                }
                if (!dr.IsNull("DocumentDate"))
                {
                    model.DocumentDate = Convert.ToDateTime(dr["DocumentDate"]);
                }
                if (!dr.IsNull("DetailGuid"))
                {
                    model.DetailGuid = Guid.Parse(dr["DetailGuid"].ToString());
                }
                if (!dr.IsNull("EntityKeyId"))
                {
                    model.EntityKeyId = dr["EntityKeyId"].ToString();
                }
                if (!dr.IsNull("EntityName"))
                {
                    model.EntityName = dr["EntityName"].ToString();
                }
                if (!dr.IsNull("ItemKeyId"))
                {
                    model.ItemKeyId = dr["ItemKeyId"].ToString();
                }
                
                if (!dr.IsNull("Quantity"))
                {
                    model.Quantity = Convert.ToDecimal(dr["Quantity"].ToString());
                }
                if (!dr.IsNull("OriginalQuantity"))
                {
                    originalQuantity = Convert.ToDecimal(dr["originalQuantity"].ToString());
                }
                if (!dr.IsNull("AttributeCode"))
                {
                    model.AttributeCode = dr["AttributeCode"].ToString();
                }

                if (!dr.IsNull("ActualStock"))
                {
                    model.ActualStock = Convert.ToDecimal(dr["ActualStock"].ToString());
                }

                if (!dr.IsNull("MinimumStock"))
                {
                    model.MinimumStock = Convert.ToDecimal(dr["MinimumStock"].ToString());
                }

                if (!dr.IsNull("RestockStock"))
                {
                    model.RestockStock = Convert.ToDecimal(dr["RestockStock"].ToString());
                }
                if (model.Quantity < 0)
                {
                    model.Quantity = 0;
                }

                return model;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The list must be a List&lt;ProductionOrderNEDetailData&gt;; any other IList makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<ProductionOrderNEDetailData>)values;
        }
    }
}
