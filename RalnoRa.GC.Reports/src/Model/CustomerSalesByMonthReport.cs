/*
 * Builds a pivot report of signed sales per customer, item, year, quarter and month, and turns the
 * query result into a list of CustomerSalesByMonthData rows. The constructor sets up the pivot
 * field layout once. Refresh runs the SQL from GetQuery through ReportDataProvider, maps the
 * returned table in GetValuesFromDataTable and replaces the cached list. It then notifies
 * listeners. SetValues lets a caller swap in a list directly, without that notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class CustomerSalesByMonthReport : PivotReportBase
    {
        private List<PivotGridField> _fields;
        private List<CustomerSalesByMonthData> _values = new List<CustomerSalesByMonthData>();

        public CustomerSalesByMonthReport()
        {
            SetFields();
            AutoGenerate = true;
        }

        private void SetFields()
        {
            // The currency mask from GlobalVars is wrapped as a composite format item, "{0:" +
            // mask + "}". It is built once here and shared by the three money fields, so a later
            // currency change does not reach an existing report instance. Quantity gets no
            // CellFormat.
            string cellFormat = "{0:" + GlobalVars.GlobalCurrency.MaskCurrency(false, true) + "}";
            
            // Captions are translated once, at construction. Each FieldName matches a
            // CustomerSalesByMonthData property filled in GetValuesFromDataTable. The two key ids
            // are only offered as filters, names and descriptions form the rows,
            // Year/Quarter/Month nest as columns, and the four measures are summed into cells.
            _fields = new List<PivotGridField>()
            {
                new PivotGridField() { Name = "_KeyId", Caption = Language.Translate(31599), FieldName = "KeyId", Area = PivotFieldArea.FilterArea },
                new PivotGridField() { Name = "_Name", Caption = Language.Translate(31590), FieldName = "Name", Area = PivotFieldArea.RowArea },
                new PivotGridField() { Name = "_ItemKeyId", Caption = Language.Translate(31589), FieldName = "ItemKeyId", Area = PivotFieldArea.FilterArea  },
                new PivotGridField() { Name = "_ItemDescription", Caption = Language.Translate(31591), FieldName = "ItemDescription", Area = PivotFieldArea.RowArea },
                new PivotGridField() { Name = "_Year", Caption = Language.Translate(31592), FieldName = "Year", Area =  PivotFieldArea.ColumnArea},
                new PivotGridField() { Name = "_Quarter", Caption = Language.Translate(31593), FieldName = "Quarter", Area =  PivotFieldArea.ColumnArea},
                new PivotGridField() { Name = "_Month", Caption = Language.Translate(31594),  FieldName = "Month", Area = PivotFieldArea.ColumnArea},
                new PivotGridField() { Name = "_Quantity", Caption = Language.Translate(31595), FieldName = "Quantity", Area = PivotFieldArea.DataArea },
                new PivotGridField() { Name = "_Total", Caption = Language.Translate(31596), FieldName = "Total",  Area = PivotFieldArea.DataArea, CellFormat = cellFormat },
                new PivotGridField() { Name = "_TotalNetAmount", Caption = Language.Translate(31597), FieldName = "TotalNetAmount", Area = PivotFieldArea.DataArea, CellFormat = cellFormat },
                new PivotGridField() { Name = "_TotalTaxAmount", Caption = Language.Translate(31598), FieldName = "TotalTaxAmount", Area = PivotFieldArea.DataArea, CellFormat = cellFormat }
            };
        }

        public override List<PivotGridField> Fields
        {
            get { return _fields; }
        }
        public override string Name
        {
            get { return Language.Translate(32963); }
        }

        public override IList Values
        {
          get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(CustomerSalesByMonthData); }
        }

        public override System.Collections.ObjectModel.ObservableCollection<Column> Columns
        {
          get { return null; }
        }

        /// <summary>
        /// Always raises the "Values" change and ReportRefreshed, even when the provider returns no
        /// table. In that case the list from the previous refresh, or the initial empty list, is
        /// what listeners read.
        /// </summary>
        public override void Refresh()
        {
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable builds a
                // List<CustomerSalesByMonthData>. _values is replaced before the notifications
                // below, so handlers see the new rows.
                _values = (List<CustomerSalesByMonthData>)GetValuesFromDataTable(dataTable);
            }

            RaisePropertyChanged("Values");

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each measure is signed by the document type's CashierFlow: 1 adds, 2 subtracts, and
        /// anything else contributes 0. For example, sales of 5 and 3 units with a return of 2
        /// units give Quantity 6. Quantities are rounded to 3 decimals and amounts to 2 before
        /// summing.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The quarter is the ceiling of month/3. When the database divides with fractions,
            // month 5 gives 1.67, which rounds up to quarter 2, and month 12 gives quarter 4.
            // ReportQuery.WHERE_CLAUSE sits between the joins and the GROUP BY. The WhereClause
            // below keeps only DocumentType 0 and drops CashierFlow 0 rows.
            return new ReportQuery()
            {
                Sql = @"SELECT DocBodys.EntityKeyId AS KeyId,
        Clients.Name AS Name,
        DocBodys.ItemKeyId AS ItemKeyId,
        DocBodys.ItemDescription AS ItemDescription,
        year(DocBodys.closeDate) AS year,
        ceiling(Month(closeDate)/3) AS quarter,
        month(DocBodys.closeDate) AS month,
        Sum( CASE 
            WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.Quantity,3) ) 
            WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) " + " * Round( DocBodys.Quantity,3)" + @" ) 
            ELSE 0 
        END )" + " AS Quantity" + @",
        Sum( CASE 
            WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalAmount,2) ) 
            WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) " + " * Round(DocBodys.TotalAmount,2)" + @" ) 
            ELSE 0
        END )" + " AS Total" + @",
        Sum( CASE 
            WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalNetAmount,2) ) 
            WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) " + " * Round(DocBodys.TotalNetAmount,2)" + @" ) 
            ELSE 0
        END )" + " AS TotalNetAmount" + @",
        Sum( CASE 
            WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalTaxAmount,2) ) 
            WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) " + " * Round(DocBodys.TotalTaxAmount,2)" + @" ) 
            ELSE 0
        END )" + " AS TotalTaxAmount" + @"
   FROM DocumentsBodys AS DocBodys
        LEFT JOIN Entities AS Clients
               ON Clients.KeyId = DocBodys.EntityKeyId
        LEFT JOIN xconfigdocumentstypes AS docType
               ON DocBodys.documenttypeid = doctype.id " + ReportQuery.WHERE_CLAUSE + @"
 GROUP BY EntityKeyId, ItemKeyId, year(DocBodys.closeDate), ceiling(Month(closeDate)/3), month(DocBodys.closeDate);",

                WhereClause = @"WHERE docType.DocumentType=0 AND Doctype.CashierFlow<>0 ",
                DataTableName = "CustomerSalesReportByMonth"
            };
        }

        /// <summary>
        /// Columns are read by position in SELECT order: 0 to 3 as strings, 4 to 6 as
        /// year/quarter/month, 7 as quantity and 8 to 10 as amounts. NULL cells leave the property
        /// at its default. An empty table yields an empty list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<CustomerSalesByMonthData> result = new List<CustomerSalesByMonthData>(data.Rows.Count);
            try
            {
                for (int pos = 0; pos < data.Rows.Count; pos++)
                {
                    DataRow dataRow = data.Rows[pos];
                    CustomerSalesByMonthData prod = new CustomerSalesByMonthData();

                    if (!dataRow.IsNull(0)) prod.KeyId = (string)dataRow[0];
                    if (!dataRow.IsNull(1)) prod.Name = (string)dataRow[1];
                    if (!dataRow.IsNull(2)) prod.ItemKeyId = (string)dataRow[2];
                    if (!dataRow.IsNull(3)) prod.ItemDescription = (string)dataRow[3];
                    // Direct unboxing casts require the boxed value to be exactly int (or decimal
                    // for columns 8 to 10). Any other provider type throws InvalidCastException
                    // and ends the loop through the catch below.
                    if (!dataRow.IsNull(4)) prod.Year = (int)dataRow[4];
                    if (!dataRow.IsNull(5)) prod.Quarter = (int)dataRow[5];
                    if (!dataRow.IsNull(6)) prod.Month = (int)dataRow[6];

                    // Quantity goes through its text form and float.TryParse under the current
                    // culture. If parsing fails, the property is left untouched instead of
                    // throwing.
                    float value = 0;
                    if (!dataRow.IsNull(7) && float.TryParse(dataRow[7].ToString(), out value))
                        prod.Quantity = value;

                    if (!dataRow.IsNull(8)) prod.Total = (decimal)dataRow[8];
                    if (!dataRow.IsNull(9)) prod.TotalNetAmount = (decimal)dataRow[9];
                    if (!dataRow.IsNull(10)) prod.TotalTaxAmount = (decimal)dataRow[10];

                    result.Add(prod);
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and rethrown, so no partial list reaches Refresh.
                // Refresh then keeps its earlier values.
                Log.Write(ex); throw ex;
            }

            return result;
        }
        /// <summary>
        /// The argument must be a List&lt;CustomerSalesByMonthData&gt;, or the cast throws. Unlike
        /// Refresh, this raises no change notification.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<CustomerSalesByMonthData>)values;
        }

        public override string ReportGuid
        {
            get { return "DC1E2054-7437-4322-BFA9-319AEA2DD548"; }
        }
    }
}
