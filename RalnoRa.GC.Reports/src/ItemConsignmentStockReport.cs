/*
 * Builds a stock report for items found on document lines whose type has StockBehaviour 2 and a
 * non-zero stockFlow. For each such item it gives the signed balances before a start date and the
 * incoming and outgoing totals from that date up to an end date. The report's constructor
 * registers the two dates and a warehouse picker as parameter groups. GetQuery turns them into one
 * SQL batch, GetValuesFromDataTable maps each result row to an ItemConsignmentStockData, and
 * SetValues stores the list that Values then returns. Each row looks its item up in
 * GlobalVars.GlobalDictionaryItems when its key is set, so that dictionary must be filled before
 * rows are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
	/// <summary>
	/// One result row per item. Every quantity starts at 0 and keeps that value when the query
	/// returns NULL for its column.
	/// </summary>
	[ClassTranslation(42005)]
	public class ItemConsignmentStockData
	{
		/// <summary>
		/// Written only through the ItemKeyId setter, which keeps _item in step with it.
		/// </summary>
		private string _keyid;
		private RalnoRa.Entities.ItemBE _item;

		[EntityLinkCellTemplate(typeof(RalnoRa.Entities.ItemBE))]
		[EntityType(typeof(RalnoRa.Entities.ItemBE), "ItemKeyId", true)]
		[DisplayNameLocalized(35197)]
		[ColumnWidth(280)]
		[ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Alphabetic)]
		public string ItemKeyId
		{
			get
			{
				return _keyid;
			}
			set
			{
				_keyid = value;
				// Blank keys and keys absent from the global dictionary both set _item to null, so
				// Item and ItemDescription never keep an item from an earlier key. For example,
				// setting "A1" and then "" clears the link.
				if (!string.IsNullOrWhiteSpace(_keyid) && GlobalVars.GlobalDictionaryItems.ContainsKey(_keyid))
				{
					_item = GlobalVars.GlobalDictionaryItems[_keyid];
				}
				else
				{
					_item = null;
				}
			}
		}

		[DisplayNameLocalized(31314)]
		public string ItemDescription
		{
			get
			{
				// The null-conditional makes a row with no resolved item show a null description
				// instead of throwing.
				return _item?.Description;
			}
		}

		[DisplayNameLocalized(32190)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal PreviousQuantity { get; set; }

		[DisplayNameLocalized(42017)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal PreviousCustomerConsignmentQuantity { get; set; }

		[DisplayNameLocalized(42018)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal PreviousSupplierConsignmentQuantity { get; set; }

		[DisplayNameLocalized(42019)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal IncomingQuantity { get; set; }

		[DisplayNameLocalized(42020)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal OutgoingQuantity { get; set; }

		[DisplayNameLocalized(42021)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal CustomerConsignmentIncomingQuantity { get; set; }
		
		[DisplayNameLocalized(42022)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal CustomerConsignmentOutgoingQuantity { get; set; }

		[DisplayNameLocalized(42023)]
		[ColumnWidth(150)]
		[QuantityCellTemplate]
		public decimal SupplierConsignmentIncomingQuantity { get; set; }

		[DisplayNameLocalized(42024)]
		public decimal SupplierConsignmentOutgoingQuantity { get; set; }

		[DisplayNameLocalized(35197)]
		[BrowsableFlags(BrowsableFlagTypes.HideGuid | BrowsableFlagTypes.HideSearch)]
		public RalnoRa.Entities.ItemBE Item
		{
			get
			{
				return _item;
			}
		}
	}

	[ClassTranslation(42005)]
	[ReportDataType(typeof(ItemConsignmentStockData))]
	public class ItemConsignmentStockReport : ReportBase
	{
		private RalnoRa.GC.Reports.Model.ReportParameter<Date> _initialDate;
		private RalnoRa.GC.Reports.Model.ReportParameter<Date> _finalDate;
		private RalnoRa.GC.Reports.Model.ReportParameterList<int> _warehouse;
		private List<ItemConsignmentStockData> _values = new List<ItemConsignmentStockData>();

		public ItemConsignmentStockReport()
		{
			// initialDate 
			_initialDate = new RalnoRa.GC.Reports.Model.ReportParameter<RalnoRa.Framework.Date>()
			{
				Name = "InitialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				ParamHolder = "@initialDate",
				Value = RalnoRa.Framework.Date.Today.AddMonths(-1),
				Dynamic = false
			};
			// finalDate
			_finalDate = new RalnoRa.GC.Reports.Model.ReportParameter<RalnoRa.Framework.Date>()
			{
				Name = "EndDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				ParamHolder = "@finalDate",
				Value = RalnoRa.Framework.Date.Today,
				Dynamic = false
			};

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
			{
				Parameters = new List<RalnoRa.GC.Reports.Model.ReportParameter>() { _initialDate, _finalDate }
			});

			// Warehouses
			var warehouses = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();
			// This entry has key 0 and goes first in the list; 0 is also the parameter's default,
			// and GetQuery reads 0 as "no warehouse filter".
			warehouses.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33072)));
			_warehouse = new RalnoRa.GC.Reports.Model.ReportParameterList<int>()
			{
				Name = "Warehouse",
				Caption = Language.Translate(33084),
				ValueList = warehouses,
				ParamHolder = "@warehouse",
				Value = 0,
				Dynamic = false
			};
			// Any property change on the warehouse parameter reruns the report at once through
			// Refresh.
			_warehouse.PropertyChanged += (a, c) => { Refresh(); };

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
			{
				Parameters = new List<RalnoRa.GC.Reports.Model.ReportParameter>() { _warehouse }
			});
		}

		public override string Name
		{
			get
			{
				return Language.Translate(42005);
			}
		}

		public override IList Values
		{
			get
			{
				return _values;
			}
		}

		public override Type ValuesType
		{
			get
			{
				return typeof(ItemConsignmentStockData);
			}
		}

		public override ReportQuery GetQuery()
		{
			// The batch fills a temporary key table, then sums ItemStockOrders rows only for keys
			// in that table. IF NOT EXISTS plus DELETE lets a later run in the same session reuse
			// the table without keeping old keys. GROUP BY ItemKeyId inserts each key once, so the
			// primary key never rejects a row. Before @initialDate, stockflow 1 adds and any other
			// value subtracts. From @initialDate on, stockflow 1 and stockflow 2 rows go into
			// separate positive columns, and the outer WHERE stops at @finalDate. Example: 10 in
			// and 3 out before the start give PreviousQuantity 7; 5 in after the start give
			// IncomingQuantity 5.
			var sql = @"
            CREATE TEMPORARY TABLE IF NOT EXISTS consignedItems
            (
	            keyId varchar(25) not null,
                primary key (keyId)
            );

            DELETE FROM consignedItems;

            INSERT INTO consignedItems (keyId)
            SELECT 
                db.ItemKeyId
            FROM
                documentsBodys AS db
                    INNER JOIN
                xconfigdocumentsTypes AS xcdt ON db.DocumentTypeId = xcdt.id
            WHERE
                xcdt.StockBehaviour = 2
                    AND xcdt.stockFlow <> 0
            GROUP BY db.ItemKeyId;

            SELECT 
                ItemKeyId,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) < @initialDate
                    THEN
                        CASE
                            WHEN stockflow = 1 THEN quantity
                            ELSE - quantity
                        END
                    ELSE 0
                END) AS PreviousQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) < @initialDate
                    THEN
                        CASE
                            WHEN stockflow = 1 THEN CustomerConsignmentQuantity
                            ELSE - CustomerConsignmentQuantity
                        END
                    ELSE 0
                END) AS PreviousCustomerConsignmentQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) < @initialDate
                    THEN
                        CASE
                            WHEN stockflow = 1 THEN SupplierConsignmentQuantity
                            ELSE - SupplierConsignmentQuantity
                        END
                    ELSE 0
                END) AS PreviousSupplierConsignmentQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) >= @initialDate
                            AND stockflow = 1
                    THEN
                        quantity
                    ELSE 0
                END) AS IncomingQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) >= @initialDate
                            AND stockflow = 2
                    THEN
                        quantity
                    ELSE 0
                END) AS OutgoingQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) >= @initialDate
                            AND stockflow = 1
                    THEN
                        CustomerConsignmentQuantity
                    ELSE 0
                END) AS CustomerConsignmentIncomingQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) >= @initialDate
                            AND stockflow = 2
                    THEN
                        CustomerConsignmentQuantity
                    ELSE 0
                END) AS CustomerConsignmentOutgoingQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) >= @initialDate
                            AND stockflow = 1
                    THEN
                        SupplierConsignmentQuantity
                    ELSE 0
                END) AS SupplierConsignmentIncomingQuantity,
                SUM(CASE
                    WHEN
                        DATE(taxPointDate) >= @initialDate
                            AND stockflow = 2
                    THEN
                        SupplierConsignmentQuantity
                    ELSE 0
                END) AS SupplierConsignmentOutgoingQuantity
            FROM
                ItemStockOrders as iso
                    INNER JOIN consignedItems ON iso.ItemKeyId = consignedItems.KeyId
            WHERE
                DATE(taxPointDate) <= @finalDate " + ReportQuery.WHERE_CLAUSE + @"
            GROUP BY ItemKeyId;";

			var reportQuery = new ReportQuery
			{
				Sql = sql
			};

			// A value of 0 leaves WhereClause unset, so rows from every warehouse are summed. Any
			// other id adds a clause that starts with AND, because the WHERE_CLAUSE marker follows
			// the date condition in the SQL.
			if (_warehouse.Value != 0)
			{
				reportQuery.WhereClause = "AND WarehouseId = @warehouse";
			}

			return reportQuery;
		}

		/// <summary>
		/// Builds a new list and returns it without storing it; _values changes only through
		/// SetValues.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable dataTable)
		{
			var values = new List<ItemConsignmentStockData>();

			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				var row = dataTable.Rows[i];
				var itemData = new ItemConsignmentStockData();

				// A NULL column is skipped, so the property keeps its default: a null key or a 0
				// quantity.
				if (!row.IsNull("ItemKeyId"))
				{
					itemData.ItemKeyId = row["ItemKeyId"].ToString();
				}

				if (!row.IsNull("PreviousQuantity"))
				{
					// Field<decimal> casts the stored value without converting it, so each SUM
					// column must reach the DataTable as decimal.
					itemData.PreviousQuantity = row.Field<decimal>("PreviousQuantity");
				}

				if (!row.IsNull("PreviousCustomerConsignmentQuantity"))
				{
					itemData.PreviousCustomerConsignmentQuantity = row.Field<decimal>("PreviousCustomerConsignmentQuantity");
				}
				
				if (!row.IsNull("PreviousSupplierConsignmentQuantity"))
				{
					itemData.PreviousSupplierConsignmentQuantity = row.Field<decimal>("PreviousSupplierConsignmentQuantity");
				}
				
				if (!row.IsNull("IncomingQuantity"))
				{
					itemData.IncomingQuantity = row.Field<decimal>("IncomingQuantity");
				}
				
				if (!row.IsNull("OutgoingQuantity"))
				{
					itemData.OutgoingQuantity = row.Field<decimal>("OutgoingQuantity");
				}
				
				if (!row.IsNull("CustomerConsignmentIncomingQuantity"))
				{
					itemData.CustomerConsignmentIncomingQuantity = row.Field<decimal>("CustomerConsignmentIncomingQuantity");
				}
				
				if (!row.IsNull("CustomerConsignmentOutgoingQuantity"))
				{
					itemData.CustomerConsignmentOutgoingQuantity = row.Field<decimal>("CustomerConsignmentOutgoingQuantity");
				}
				
				if (!row.IsNull("SupplierConsignmentIncomingQuantity"))
				{
					itemData.SupplierConsignmentIncomingQuantity = row.Field<decimal>("SupplierConsignmentIncomingQuantity");
				}
				
				if (!row.IsNull("SupplierConsignmentOutgoingQuantity"))
				{
					itemData.SupplierConsignmentOutgoingQuantity = row.Field<decimal>("SupplierConsignmentOutgoingQuantity");
				}

				values.Add(itemData);
			}
			
			return values;
		}

		public override void SetValues(IList values)
		{
			// The cast expects exactly the list type that GetValuesFromDataTable returns; any
			// other IList implementation throws InvalidCastException.
			_values = (List<ItemConsignmentStockData>)values;
		}

		public override string ReportGuid
		{
			// A constant, so every instance reports the same identifier.
			get { return "A2DE8E42-EE98-4D8E-A3D5-FBCB0FB673CA"; }
		}
	}
}
