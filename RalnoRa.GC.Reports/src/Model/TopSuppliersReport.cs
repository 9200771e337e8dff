/*
 * Builds a report of the ten entities with the largest signed net totals over lines of document
 * type 1, and turns the query result into TopSuppliersData rows. Refresh runs the SQL from
 * GetQuery through the shared ReportDataProvider and converts the table with
 * GetValuesFromDataTable. It then stores the list in _values and raises ReportRefreshed; SetValues
 * can replace that list directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(TK.Reports.TopSuppliers)]
    public class TopSuppliersReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        private List<TopSuppliersData> _values = new List<TopSuppliersData>();

        public TopSuppliersReport()
        {
            AutoGenerate = true;
            // Columns are built once from TopSuppliersData and returned by the Columns property
            // for the report's lifetime.
            _columns = typeof(TopSuppliersData).GetColumns();
        }
        public override string Name => Language.Translate(TK.Reports.TopSuppliers);

        public override System.Collections.IList Values => _values;
        public override Type ValuesType => typeof(TopSuppliersData);
        public override ObservableCollection<Column> Columns => _columns;

        public override void Refresh()
        {
            DataTable resultDataTable = null;
            if (HasParameters())
            {
                resultDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                resultDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            // A null result keeps the rows from the previous refresh, or the initial empty list.
            if (resultDataTable != null)
            {
                _values = ((List<TopSuppliersData>)GetValuesFromDataTable(resultDataTable));
            }

            if (ReportRefreshed != null)
            { ReportRefreshed(this, EventArgs.Empty); }
        }

        public override ReportQuery GetQuery()
        {
            // CashierFlow 1 lines count negative and CashierFlow 2 lines positive, each rounded to
            // two decimals before summing; for example 10.004 with flow 2 and 3.5 with flow 1 give
            // 10.00 - 3.50 = 6.50. The left join keeps lines with no matching entity, grouped
            // under a null KeyId and Name; rows are sorted by Total descending and cut to 10.
            var query = new ReportQuery
            {
                Sql = @"select
	                    	entities.KeyId,
                            entities.Name,
	                    	sum(case
	                    		when xconfigdocumentstypes.CashierFlow = 1 then -round(documentsbodys.TotalNetAmount, 2)
	                    		when xconfigdocumentstypes.CashierFlow = 2 then round(documentsbodys.TotalNetAmount, 2)
	                    		else 0
	                    		end) as Total
	                    from
	                    	documentsbodys
	                    		inner join 
	                    	xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
	                    	    left join
	                    	entities on entities.KeyId = documentsbodys.EntityKeyId
						" + ReportQuery.WHERE_CLAUSE + @"
	                    group by entities.KeyId, entities.Name, entities.Salesman, entities.PostalCode                      
	                    order by Total desc limit 10;",
                WhereClause = @"where xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow <> 0 ",
                DataTableName = "TopSuppliersReport"
            };

            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Positions 0, 1 and 2 follow the select order KeyId, Name, Total; a null cell leaves
            // the property at its default, null or 0.
            var values = new List<TopSuppliersData>(dataTable.Rows.Count);

            // A bad cast stops the loop and is passed on to the caller.
            try
            {
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];
                    var entry = new TopSuppliersData();
                    if (!row.IsNull(0)) { entry.SupplierKeyId = (string)row[0]; }
                    if (!row.IsNull(1)) { entry.SupplierName = (string)row[1]; }
                    if (!row.IsNull(2)) { entry.TotalNetAmount = (decimal)row[2]; }
                    values.Add(entry);
                }
            }
            catch { throw; }

            return values;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // The list is stored as given, without copying; any other IList type makes the cast
            // throw.
            _values = (List<TopSuppliersData>)values;
        }

        public override string ReportGuid => "9DD352EA-A929-49D7-B632-BBD7AB0C4331";
    }
}
