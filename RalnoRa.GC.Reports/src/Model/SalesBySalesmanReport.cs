/*
 * Produces a pivot report of sales per salesperson and item. Refresh runs the SQL from GetQuery
 * through the shared ReportDataProvider. GetValuesFromDataTable then turns the table into
 * SalesBySalesmanData rows by column position, and the result is stored in _values before
 * listeners are notified. SetFields builds the pivot layout once, in the constructor. It binds
 * each field by FieldName to a property of the data type and places it in the column, row, filter
 * or data area.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Collections.ObjectModel;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Each instance holds one grouped row of the sales query, and its properties are listed in the
    /// same order as SELECT columns 0 to 10, which GetValuesFromDataTable reads by position.
    /// </summary>
    public class SalesBySalesmanData
    {
        [DisplayNameLocalized(35169)]
        [EntityType(typeof(RalnoRa.Entities.ItemBE), "ItemKeyId", true)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35170)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// Properties without DisplayNameLocalized get their captions from the pivot fields in
        /// SetFields.
        /// </summary>
        public int SalesmanId { get; set; }

        public string SalesmanName { get; set; }

        [DisplayNameLocalized(35171)]
        public int Year { get; set; }

        /// <summary>
        /// Quarter is computed in SQL as ceiling(month/3), so May (5) gives 5/3 ≈ 1.67, which
        /// rounds up to 2, while March gives exactly 1.
        /// </summary>
        public int Quarter { get; set; }

        public int Month { get; set; }

        /// <summary>
        /// A float summed from quantities rounded to three decimals; it arrives through a string
        /// parse rather than a direct cast.
        /// </summary>
        public float Quantity { get; set; }

        /// <summary>
        /// Total and the two amounts below it are signed sums, because lines of CashierFlow 2
        /// documents are subtracted, so they can fall below zero.
        /// </summary>
        [DisplayNameLocalized(35172)]
        public decimal Total { get; set; }

        public decimal TotalNetAmount { get; set; }

        public decimal TotalTaxAmount { get; set; }
    }

	/// <summary>
	/// A pivot of signed quantities and amounts, with the salesperson in rows, the item in columns
	/// and the period as a filter.
	/// </summary>
	public class SalesBySalesmanReport : PivotReportBase
	{
		/// <summary>
		/// Built once by SetFields in the constructor, so the currency mask is read at construction
		/// time and a later mask change does not reach an existing instance.
		/// </summary>
		private List<PivotGridField> _fields;
        /// <summary>
        /// Starts empty so Values is not null before the first Refresh; Refresh and SetValues
        /// replace the whole list rather than adding to it.
        /// </summary>
        private List<SalesBySalesmanData> _values = new List<SalesBySalesmanData>();

		public SalesBySalesmanReport()
            : base()
		{
			// SetFields has to run here, because Fields returns _fields as is and would be null
			// without it.
			SetFields();
			this.AutoGenerate = true;
		}

		private void SetFields()
		{
			// Every amount field uses the global currency mask, for example a mask of 0.00 gives
			// the format string {0:0.00}.
			string totalCellFormat = "{0:" + GlobalVars.GlobalCurrency.MaskCurrency(false, true) + "}";

			// Each FieldName names a SalesBySalesmanData property, while Name is a separate
			// underscore-prefixed identifier. Item fields form the columns, salesperson fields the
			// rows, and year, quarter and month the filters. The four measures form the data
			// cells, and only the three money measures take the currency format.
			this._fields = new List<PivotGridField>() 
			{
				new PivotGridField()
				{
					Name = "_ItemKeyId",
					Caption = Language.Translate(31589),
					FieldName = "ItemKeyId",
					Area = PivotFieldArea.ColumnArea
				},
				new PivotGridField()
				{
					Name = "_ItemDescription",
					Caption = Language.Translate(31591),
					FieldName = "ItemDescription",
					Area = PivotFieldArea.ColumnArea
				},
                new PivotGridField()
                {
                    Name = "_SalesmanId",
                    Caption = Language.Translate(33091),
                    FieldName = "SalesmanId",
                    Area = PivotFieldArea.RowArea
                },
                new PivotGridField()
                {
                    Name = "_SalesmanName",
                    Caption = Language.Translate(33092),
                    FieldName = "SalesmanName",
                    Area = PivotFieldArea.RowArea
                },
				new PivotGridField()
				{
					Name = "_Year",
					Caption = Language.Translate(31592),
					FieldName = "Year",
					Area = PivotFieldArea.FilterArea
				},
				new PivotGridField()
				{
					Name = "_Quarter",
					Caption = Language.Translate(31593),
					FieldName = "Quarter",
					Area = PivotFieldArea.FilterArea
				},
				new PivotGridField()
				{
					Name = "_Month",
					Caption = Language.Translate(31594),
					FieldName = "Month",
					Area = PivotFieldArea.FilterArea
				},
				new PivotGridField()
				{
					Name = "_Quantity",
					Caption = Language.Translate(31595),
					FieldName = "Quantity",
					Area = PivotFieldArea.DataArea
				},
				new PivotGridField()
				{
					Name = "_Total",
					Caption = Language.Translate(31596),
					FieldName = "Total",
					Area = PivotFieldArea.DataArea,
					CellFormat = totalCellFormat
				},
				new PivotGridField()
				{
					Name = "_TotalNetAmount",
					Caption = Language.Translate(31597),
					FieldName = "TotalNetAmount",
					Area = PivotFieldArea.DataArea,
					CellFormat = totalCellFormat
				},
				new PivotGridField()
				{
					Name = "_TotalTaxAmount",
					Caption = Language.Translate(31598),
					FieldName = "TotalTaxAmount",
					Area = PivotFieldArea.DataArea,
					CellFormat = totalCellFormat
				}
			};
		}

		public override List<PivotGridField> Fields
		{
			get { return this._fields; }
		}

		public override string Name
		{
            get { return Language.Translate(32967); }  //"Vendas por Vendedor"
		}

        public override IList Values
        {
			get { return this._values; }
		}

        public override Type ValuesType
        {
            get { return typeof(SalesBySalesmanData); }
        }

        public override ObservableCollection<Column> Columns
        {
            // A pivot report lays out its data through Fields, so no column list is provided.
            get { return null; }
        }

        public override void Refresh()
        {
            // No parameter groups are passed, because this query has no placeholders.
            DataTable values = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());
            // When the provider returns null, the previous list stays in place, yet the change
            // notice and ReportRefreshed below still fire.
            if (values != null)
            {
                this._values = (List<SalesBySalesmanData>)this.GetValuesFromDataTable(values);
            }

            // Raising the change notice lets bound pivot views reload the new list.
            RaisePropertyChanged("Values");

            // Raised after _values is replaced, so handlers see the new list.
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each line's salesperson is the user who created it (CreationUserId). A line with no
        /// matching user still appears through the LEFT JOIN, and the reader then leaves SalesmanId
        /// at 0 and SalesmanName null.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // CashierFlow 1 adds a line's amounts and 2 subtracts them. The WHERE clause excludes
            // flow 0, so the ELSE branch never adds anything.
            string querySQL = @"SELECT DocBodys.ItemKeyId AS ItemKeyId, 
								 DocBodys.ItemDescription AS ItemDescription, 
								 salesman.Id As SalesmanId, 
								 salesman.Name As SalesmanName, 
								 year(DocBodys.closeDate) AS year, 
								 ceiling(Month(closeDate)/3) AS quarter, 
								 month(DocBodys.closeDate) AS month, 
								 Sum( CASE 
									  WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.Quantity,3) ) 
									  WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) * Round( DocBodys.Quantity,3) ) 
									  ELSE 0 
								 END ) AS Quantity, 
								 Sum( CASE 
									  WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalAmount,2) ) 
									  WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) * Round(DocBodys.TotalAmount,2) ) 
									  ELSE 0 
								 END ) AS Total, 
								 Sum( CASE 
									  WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalNetAmount,2) ) 
									  WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) * Round(DocBodys.TotalNetAmount,2) ) 
									  ELSE 0 
								 END ) AS TotalNetAmount, 
								 Sum( CASE 
									  WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalTaxAmount,2) ) 
									  WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) * Round(DocBodys.TotalTaxAmount,2) ) 
									  ELSE 0 
								 END ) AS TotalTaxAmount 
								FROM DocumentsBodys AS DocBodys 
									LEFT JOIN users AS salesman 
										ON salesman.Id = DocBodys.CreationUserId 
									LEFT JOIN xconfigdocumentstypes AS docType 
										ON DocBodys.documenttypeid = doctype.id " + ReportQuery.WHERE_CLAUSE +
                            @"GROUP BY EntityKeyId, 
										 ItemKeyId, 
										 SalesmanId, 
										 SalesmanName, 
										 year(DocBodys.closeDate), 
										 ceiling(Month(closeDate)/3), 
										 month(DocBodys.closeDate);";

            var reportQuery = new ReportQuery();
            // The GROUP BY also uses EntityKeyId, which is not selected, so one item, salesperson
            // and month can produce several rows, one per entity.
            reportQuery.Sql = querySQL;
            // Only document type 0 is included; the trailing space keeps this clause apart from
            // the GROUP BY text that follows the marker in Sql.
            reportQuery.WhereClause = "WHERE docType.DocumentType=0 AND Doctype.CashierFlow<>0 ";

            reportQuery.DataTableName = "SalesBySalesman";

            return reportQuery;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            // The capacity read assumes data is not null.
            List<SalesBySalesmanData> values = new List<SalesBySalesmanData>(data.Rows.Count);

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];
                    SalesBySalesmanData value = new SalesBySalesmanData();
                    // Fields are read by ordinal, so the SELECT column order must stay exactly as
                    // listed here.
                    if (!row.IsNull(0)) value.ItemKeyId = (string)row[0];
                    if (!row.IsNull(1)) value.ItemDescription = (string)row[1];
                    // These direct casts need the provider to return exactly string, int and
                    // decimal. Any other type throws InvalidCastException, which is logged and
                    // rethrown below.
                    if (!row.IsNull(2)) value.SalesmanId = (int)row[2];
                    if (!row.IsNull(3)) value.SalesmanName = (string)row[3];
                    // The SQL aliases year, quarter and month are lowercase, which does not matter
                    // here because columns are read by ordinal.
                    if (!row.IsNull(4)) value.Year = (int)row[4];
                    if (!row.IsNull(5)) value.Quarter = (int)row[5];
                    if (!row.IsNull(6)) value.Month = (int)row[6];
                    if (!row.IsNull(7))
                    {
                        float quantity;
                        // Quantity goes through its string form and is parsed with the current
                        // culture. If parsing fails, Quantity stays 0.
                        if (Single.TryParse(row[7].ToString(), out quantity))
                            value.Quantity = quantity;
                    }
                    if (!row.IsNull(8)) value.Total = (decimal)row[8];
                    if (!row.IsNull(9)) value.TotalNetAmount = (decimal)row[9];
                    if (!row.IsNull(10)) value.TotalTaxAmount = (decimal)row[10];

                    values.Add(value);
                }
            }
            catch (Exception ex)
            {
                // Logging before the rethrow records a failed conversion here even if a caller
                // later handles the exception.
                Log.Write(ex);
                throw ex;
            }

            return values;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // The cast throws InvalidCastException for any list that is not a
            // List<SalesBySalesmanData>; a null argument passes the cast and leaves Values null.
            this._values = (List<SalesBySalesmanData>)values;
        }

        public override string ReportGuid
        {
            // Returned as a constant, so every instance of this report gives the same identifier.
            get { return "AEC70E3B-3D89-4260-A080-116B18538DFD"; }
        }

    }
}
