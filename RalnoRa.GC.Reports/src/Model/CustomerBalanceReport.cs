/*
 * Builds a per-customer balance report from the CheckingAccountCustomers table. GetQuery supplies
 * SQL that nets credits against debits for each customer. Refresh runs that SQL through
 * ReportDataProvider, passing ParameterGroups only when parameters exist, and
 * GetValuesFromDataTable turns each result row into a CustomerBalanceData. Values, Columns and
 * ValuesType expose the result and its column layout to the ReportBase host, and ReportRefreshed
 * is raised at the end of every Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using System.Linq;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31209)]
    [ReportDataType(typeof(CustomerBalanceData))]
    public class CustomerBalanceReport : ReportBase
    {
        ObservableCollection<Column> _columns;
        private List<CustomerBalanceData> _values = new List<CustomerBalanceData>();

        public CustomerBalanceReport()
        {
            // Columns are built once, from the attributes on CustomerBalanceData's properties, so
            // the grid layout follows that type rather than the query.
            this._columns = Extensions.GetColumns(typeof(CustomerBalanceData));
            AutoGenerate = true;
        }

        #region Overrides of ReportBase
        public override string Name => Language.Translate(31209);

        public override IList Values => _values;

        public override void Refresh()
        {
            DataTable dataTable;
            if (HasParameters())
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            // When the provider returns null, the previous _values are kept, but ReportRefreshed
            // still fires.
            if (dataTable != null)
            {
                _values = GetValuesFromDataTable(dataTable) as List<CustomerBalanceData>;
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(CustomerBalanceData);
            }
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery reportQuery = new ReportQuery();

            // A 'D' row subtracts its Total rounded to two places and a 'C' row adds it, summed
            // per CustomerKeyId; for example C 100.00 and D 30.00 give a Balance of 70.00. A row
            // of any other Type yields NULL, which SUM ignores. The WHERE_CLAUSE token sits
            // between FROM and GROUP BY.
            reportQuery.Sql = "SELECT " +
                "       CustomerKeyId," +
                "       CustomerName," +
                "       RegisterDate," +
                "       SUM(CASE" +
                "          WHEN Type = 'D' THEN ( Round(Total,2) * -1 ) " +
                "          WHEN Type = 'C' THEN ( Round(Total,2) )" +
                "       END) as Balance" +
                "  FROM CheckingAccountCustomers " + ReportQuery.WHERE_CLAUSE +
                " GROUP BY CustomerKeyId " +
                " ORDER BY " + DbUtil.GetSQLOrderBy("CustomerKeyId") + "; ";

            reportQuery.DataTableName = "CustomerBalanceReport";

            return reportQuery;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Columns are read by position, so their order must match the SELECT in GetQuery: key,
            // name, register date, balance. A null cell leaves the property at its default. A cell
            // of another type makes its cast throw, and the catch rethrows the exception to the
            // caller unchanged.
            List<CustomerBalanceData> list = new List<CustomerBalanceData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    CustomerBalanceData newData = new CustomerBalanceData();
                    if (!row.IsNull(0))
                    {
                        newData.CustomerKeyId = (string)row[0];
                    }

                    if (!row.IsNull(1))
                    {
                        newData.CustomerName = (string)row[1];
                    }

                    if (!row.IsNull(2))
                    {
                        newData.RegisterDate = (DateTime)row[2];
                    }

                    if (!row.IsNull(3))
                    {
                        newData.Balance = (decimal)row[3];
                    }

                    list.Add(newData);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return list;
        }

        public override void SetValues(IList values)
        {
            // "as" yields null for any list that is not a List<CustomerBalanceData>.
            this._values = values as List<CustomerBalanceData>;
        }

        public override string ReportGuid
        {
            get
            {
                return "B963263C-43D3-4061-B211-E90C35580907";
            }
        }

        #endregion
    }
}
