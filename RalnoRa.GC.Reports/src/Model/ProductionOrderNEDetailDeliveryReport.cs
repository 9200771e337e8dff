/*
 * Lists the detail lines of documents whose type has InvoiceType 'NE' and whose item has item type
 * 18, composite type 1 and stock control on. For each line it shows how much of the ordered
 * quantity is referenced elsewhere, produced, still in production and missing, plus the summed
 * available stock. The constructor builds the filter parameters into ParameterGroups. Refresh
 * sends GetQuery and those groups to ReportDataProvider, maps each row through
 * GetValuesFromDataTable, replaces _values and raises ReportRefreshed. Errors are logged, not
 * thrown to the caller.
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
    /// Name returns the same translation key 42196, so the class caption and the report title stay
    /// in step.
    /// </summary>
    [ClassTranslation(42196)]
    [ReportDataType(typeof(ProductionOrderNEDetailDeliveryData))]
    public class ProductionOrderNEDetailDeliveryReport : ReportBase
    {
        #region Fields
        /// <summary>
        /// A value of 0 is the "all series" entry inserted at the head of the list; GetQuery adds
        /// no series filter while it is selected.
        /// </summary>
        private ReportParameterList<int> _series;
        private ReportParameterList<int> _compositeTypeParam;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Customer keys form an inclusive range that defaults from an empty string up to 25 'Z'
        /// characters; both ends are compared after LPAD to width 25.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterLookup<string, ItemBE> _item;
        /// <summary>
        /// Columns are derived once from the data type, so they match the properties filled in
        /// GetProductionOrderNEDetailData.
        /// </summary>
        private ObservableCollection<Column> _columns = Extensions.GetColumns(typeof(ProductionOrderNEDetailDeliveryData));
        /// <summary>
        /// Starts empty and is replaced, not appended to, by Refresh and SetValues.
        /// </summary>
        private List<ProductionOrderNEDetailDeliveryData> _values = new List<ProductionOrderNEDetailDeliveryData>();
        #endregion

        #region Constructors

        public ProductionOrderNEDetailDeliveryReport()
        {
            // Parameters are built here so ParameterGroups is filled before any GetQuery or
            // Refresh call reads the parameter fields.
            SetupParameters();
        }

        private void SetupParameters()
        {
            _series = new ReportParameterList<int>
            {
                Name = "SerieId",
                Description = Language.Translate(37875),
                Caption = Language.Translate(37875),
                CaptionWidth = 70,
                ValueList = GlobalVars.GlobalListXConfigDocumentsSeries.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList(),
                Value = 0,
                ParamHolder = "@p_serieId",
            };
            // Inserted after the list is built so the "all" entry with key 0 sits first and
            // matches the default Value of 0.
            _series.ValueList.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33093)));

            ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>()
                {
                    _series
                }
            });

            // The default start is the earliest DateTime date, so the range has no practical lower
            // bound until the user changes it.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = DateTime.MinValue.Date,
                ParamHolder = "@p_initialDate",
            };

            // The default end is today's date, taken when the report object is constructed rather
            // than when it is refreshed.
            _finalDate = new ReportParameter<Date>
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = DateTime.Now.Date,
                ParamHolder = "@p_finalDate",
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>()
                {
                    _initialDate,
                    _finalDate,
                }
            });

            _initialCustomer = new ReportParameterLookup<string, Entity>()
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@p_initialCustomer",
                Dynamic = false,
            };

            // Twenty-five 'Z' characters match the LPAD width of 25 used in the query, making this
            // the top of the default key range.
            _finalCustomer = new ReportParameterLookup<string, Entity>()
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@p_finalCustomer",
                Dynamic = false,
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>()
                {
                    _initialCustomer,
                    _finalCustomer,
                }
            });

            // An empty or whitespace value leaves the query without an item filter.
            _item = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(43107),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false,
            };

            ParameterGroups.Add(new ReportParameterGroup()
            {
                Parameters = new List<ReportParameter>()
                {
                    _item,
                }
            });
        }

        #endregion

        #region Properties
        public override string Name
        {
            get => Language.Translate(42196);
        }

        /// <summary>
        /// Returns the current list reference; after a Refresh this is a different list object than
        /// before.
        /// </summary>
        public override IList Values => _values;

        public override Type ValuesType => typeof(ProductionOrderNEDetailDeliveryData);

        public override ObservableCollection<Column> Columns => _columns;
        #endregion

        #region Public Methods
        public override void Refresh()
        {
            try
            {
                // The @p_ names used in GetQuery are the ParamHolder values of the parameters
                // passed here in ParameterGroups.
                DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

                // A null table keeps the previous _values, but the refreshed event below still
                // fires.
                if (dataTable != null)
                {
                    // GetValuesFromDataTable always builds a List of this type, so the as-cast
                    // does not yield null here.
                    _values = GetValuesFromDataTable(dataTable) as List<ProductionOrderNEDetailDeliveryData>;
                }

                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in an event handler, is logged and swallowed; if the
                // query fails, the event is not raised.
                Log.Write(ex);
            }
        }
        #endregion
        #region Private Methods

        public override ReportQuery GetQuery()
        {
            string item = "";
            if (_item.Value != null && !string.IsNullOrWhiteSpace(_item.Value))
            {
                // Appended at the very end of OtherClauses, so it joins the other filters with
                // 'and'.
                item = " and db.ItemKeyId = " + _item.ParamHolder;
            }
            // The docRef subquery groups reference rows of relation types 2 and 14 by origin
            // detail line. Rows with no production order add to OtherQuantity. Rows pointing to an
            // order in state 2 add to ProducedQuantity. Rows pointing to any other state add to
            // ProductionQuantity, and the latest FinalDate of those orders becomes
            // ProductionFinalDate. The attribs subquery joins a line's attributes in attribute id
            // order: attribute 3 with value 7 and attribute 5 with value 9 give "{3,7};{5,9}".
            // Stock rows are matched on item and that code, using '' when the line has no
            // attributes. They are summed per detail line by the group by db.Guid.
            ReportQuery rq = new ReportQuery
            {
                Sql = @"
                        SELECT 
                            dh.Guid as DocumentGuid,
                            concat(docType.KeyId, ' ', dh.SerieId, '/', dh.Number) as DocumentDescription,
                            db.CreationDate as DocumentDate,
                            db.Guid as DetailGuid,
                            dh.EntityKeyId as EntityKeyId,
                            ent.Name as EntityName,
                            db.ItemKeyId as ItemKeyId,
                        	attribs.AttributeCode as AttributeCode,
                            db.Quantity as TotalQuantity,
                        	docRef.OtherQuantity as OtherQuantity,
                            docRef.ProducedQuantity as ProducedQuantity,
                        	docRef.ProductionQuantity as ProductionQuantity,
                        	docRef.ProductionFinalDate as ProductionFinalDate,
                        	sum(stock.AvailableQuantity) as ActualStock
                        FROM
                            DocumentsBodys AS db
                                INNER JOIN
                            DocumentsHeaders AS dh ON dh.Guid = db.DocumentGuid
                                INNER JOIN
                            XConfigDocumentsTypes AS docType ON docType.Id = db.DocumentTypeId
                                INNER JOIN
                            Items AS it ON it.KeyId = db.ItemKeyId
                                INNER JOIN
                            Entities AS ent ON ent.KeyId = dh.EntityKeyId
                                LEFT JOIN
                            (
                        		SELECT 
                        			DocumentsReferences.OriginBodyGuid, 			
                        			sum(case when ProductionOrder.Guid is null then DocumentsReferences.Quantity else 0 end) as OtherQuantity,
                                    sum(case when ProductionOrder.Guid is not null and ProductionOrder.ProductionState = 2 then DocumentsReferences.Quantity else 0 end) as ProducedQuantity,
                        			sum(case when ProductionOrder.Guid is not null and ProductionOrder.ProductionState <> 2 then DocumentsReferences.Quantity else 0 end) as ProductionQuantity,
                        			max(case when ProductionOrder.ProductionState <> 2 then ProductionOrder.FinalDate else null end) as ProductionFinalDate
                        		FROM
                        			DocumentsReferences
                        				LEFT JOIN
                        			ProductionOrder on ProductionOrder.Guid = DocumentsReferences.DestinationDocumentGuid
                        		WHERE
                        			RelationType = 2 or RelationType = 14
                        		group by DocumentsReferences.OriginBodyGuid
                        	) AS docRef ON docRef.OriginBodyGuid = db.Guid
                                LEFT JOIN
                        	(
                        		select 
                        			DocumentGuid, 
                        			DetailGuid, 
                        			group_concat('{', Attributeid, ',', attributevalueid,'}' order by Attributeid separator ';') as attributecode
                        		from 
                        			detailitemattributesmapping
                        		group by DocumentGuid, DetailGuid
                        	) AS attribs ON attribs.documentguid = db.DocumentGuid and attribs.detailGuid = db.Guid 
                        		LEFT JOIN
                        	ItemStock AS stock ON stock.ItemKeyId = db.ItemKeyId and stock.AttributeCode = if(attribs.AttributeCode is null, '', attribs.AttributeCode) " +
                        ReportQuery.WHERE_CLAUSE +
                        ReportQuery.OTHER_CLAUSES +
                        @" group by db.Guid order by db.CreationDate ;",
                DataTableName = "ProductionOrderNEDetail",
                WhereClause = @" where docType.InvoiceType = 'NE' and it.ItemType = 18 and it.CompositeType = 1 and it.StockControl = 1 ",
                OtherClauses =
                        (_series.Value != 0 ? " and dh.SerieId = " + _series.ParamHolder : "") +
                         $" and  Date(db.CreationDate) BETWEEN {_initialDate.ParamHolder} and {_finalDate.ParamHolder} " +
                         " and LPAD(dh.EntityKeyId,25,'#') >= LPAD(" + _initialCustomer.ParamHolder + ",25,'#') and LPAD(dh.EntityKeyId,25,'#') <= LPAD(" + _finalCustomer.ParamHolder + ",25,'#')" +
                        item,
            };

            return rq;
        }

        /// <summary>
        /// Rows are mapped in table order. If one row fails, the error is logged and the rows
        /// mapped so far are returned as a partial list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ProductionOrderNEDetailDeliveryData> stockReport = new List<ProductionOrderNEDetailDeliveryData>();
            try
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    ProductionOrderNEDetailDeliveryData prod = GetProductionOrderNEDetailData(dr);
                    stockReport.Add(prod);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return stockReport;
        }

        /// <summary>
        /// Each column is copied only when it is not DBNull; otherwise the property keeps its
        /// default value.
        /// </summary>
        private ProductionOrderNEDetailDeliveryData GetProductionOrderNEDetailData(DataRow dr)
        {
            try
            {

                ProductionOrderNEDetailDeliveryData prod = new ProductionOrderNEDetailDeliveryData();

                if (!dr.IsNull("DocumentGuid"))
                {
                    // The value is parsed from its string form, so it works whether the provider
                    // returns a Guid or a text column.
                    prod.DocumentGuid = Guid.Parse(dr["DocumentGuid"].ToString());
                }

                if (!dr.IsNull("DocumentDescription"))
                {
                    prod.DocumentDescription = dr["DocumentDescription"].ToString();
                }

                if (!dr.IsNull("DocumentDate"))
                {
                    prod.DocumentDate = Convert.ToDateTime(dr["DocumentDate"]);
                }

                if (!dr.IsNull("DetailGuid"))
                {
                    prod.DetailGuid = Guid.Parse(dr["DetailGuid"].ToString());
                }

                if (!dr.IsNull("EntityKeyId"))
                {
                    prod.EntityKeyId = dr["EntityKeyId"].ToString();
                }
                if (!dr.IsNull("EntityName"))
                {
                    prod.EntityName = dr["EntityName"].ToString();
                }
                if (!dr.IsNull("ItemKeyId"))
                {
                    prod.ItemKeyId = dr["ItemKeyId"].ToString();
                }
                if (!dr.IsNull("AttributeCode"))
                {
                    prod.AttributeCode = dr["AttributeCode"].ToString();
                }
                if (!dr.IsNull("TotalQuantity"))
                {
                    // The query's TotalQuantity becomes NeQuantity, and OtherQuantity becomes
                    // ProcessedQuantity below.
                    prod.NeQuantity = Convert.ToDecimal(dr["TotalQuantity"].ToString());
                }
                if (!dr.IsNull("OtherQuantity"))
                {
                    prod.ProcessedQuantity = Convert.ToDecimal(dr["OtherQuantity"].ToString());
                }
                if (!dr.IsNull("ProducedQuantity"))
                {
                    prod.ProducedQuantity = Convert.ToDecimal(dr["ProducedQuantity"].ToString());
                }
                if (!dr.IsNull("ProductionQuantity"))
                {
                    prod.ProductionQuantity = Convert.ToDecimal(dr["ProductionQuantity"].ToString());
                }
                // Depends on ProductionQuantity being set just above. The date is kept only while
                // some quantity is still in production, matching the query, which takes the date
                // only from orders not in state 2.
                if (prod.ProductionQuantity > 0 && !dr.IsNull("ProductionFinalDate"))
                {
                    prod.ProductionFinalDate = Convert.ToDateTime(dr["ProductionFinalDate"].ToString());
                }

                // Must run after all four quantities are read. With NeQuantity 10, processed 2,
                // produced 3 and in production 4, the missing quantity is 1. With 7 in production
                // the result is -2, which is clamped to 0.
                prod.MissingQuantity = prod.NeQuantity - prod.ProcessedQuantity - prod.ProducedQuantity - prod.ProductionQuantity;
                if (prod.MissingQuantity < 0)
                {
                    prod.MissingQuantity = 0;
                }

                // Null when no stock row matched the item and attribute code, since the LEFT JOIN
                // sum has nothing to add; the property then keeps its default.
                if (!dr.IsNull("ActualStock"))
                {
                    prod.ActualStock = Convert.ToDecimal(dr["ActualStock"].ToString());
                }

                return prod;
            }
            catch (Exception ex)
            {
                // The exception goes to the catch in GetValuesFromDataTable, which logs it and
                // stops mapping further rows.
                throw ex;
            }
        }

        public override void SetValues(IList values)
        {
            // A direct cast, so passing any IList that is not this exact List type throws
            // InvalidCastException.
            _values = (List<ProductionOrderNEDetailDeliveryData>)values;
        }
        #endregion

        #region Events
        #endregion
    }
}
