/*
 * Lists the customers with the largest signed net totals across document headers, up to a row
 * limit taken from a single integer parameter. Refresh runs GetQuery's SQL through
 * ReportDataProvider, passing the parameter groups only when HasParameters is true. It then maps
 * the DataTable into TopCustomersData items kept in _values. GetQuery writes the limit straight
 * into the SQL text instead of binding it as a placeholder, and ReportRefreshed fires after every
 * Refresh.
 */
namespace RalnoRa.GC.Reports.Model
{
    #region Usings
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using RalnoRa.GC.Reports.Data;
    using RalnoRa.Utils;
    using RalnoRa.Framework;
    using RalnoRa.Entities;
    using RalnoRa.Utils.Localization;
    #endregion

    /// <summary>
    /// One line per customer, ranked by signed net amount.
    /// </summary>
    public class TopCustomersData
    {
        /// <summary>
        /// Held as text because the query must return the key as a string column for the cast in
        /// GetValuesFromDataTable. The attribute asks for numeric rather than text sorting.
        /// </summary>
        [DisplayNameLocalized(35167)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
        [ColumnWidth(75)]
        public string CustomerKeyId { get; set; }

        /// <summary>
        /// The link attribute names CustomerKeyId as the property that holds the key of the linked
        /// entity.
        /// </summary>
        [DisplayNameLocalized(35168)]
        [EntityLinkCellTemplateAttribute(typeof(Entity), "CustomerKeyId")]
        [ColumnWidth(150)]
        public string CustomerName { get; set; }

        [DisplayNameLocalized(35172)]
        [AmountCellTemplateAttribute()]
        [ColumnWidth(75)]
        public decimal TotalNetAmount { get; set; }
    }

    [ClassTranslation(32949)]
    public class TopCustomersReport : ReportBase
    {
        ObservableCollection<Column> _columns;
        List<TopCustomersData> _values = new List<TopCustomersData>();
        /// <summary>
        /// The only parameter. It sets how many customers the query returns.
        /// </summary>
        ReportParameter<int> _param;

        public TopCustomersReport()
        {
            this.AutoGenerate = true;
            this._columns = Extensions.GetColumns(typeof(TopCustomersData));
            this.GenerateParameters();
        }

        private void GenerateParameters()
        {
            // No ParamHolder is set, because GetQuery places the limit into the SQL text instead
            // of binding it. The default of 10 is also the fallback when ParamValue is not a
            // number.
            this._param = new ReportParameter<int>
            {
                Caption = Language.Translate(33062),
                Name = "Limite",
                ShowOnWidget = true,
                Value = 10
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(4318))
            {
                Parameters = new List<ReportParameter>(1)
                {
                    this._param
                }
            });
        }

        public override string Name
        {
            get
            {
                return Language.Translate(32949);
            }
        }

        public override IList Values
        {
            get
            {
                return this._values;
            }
        }

        public override Type ValuesType   
        {
            get
            {
                return typeof(TopCustomersData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return this._columns;
            }
        }

        public override void Refresh()
        {
            DataTable dataTable;

            // Without parameters the query runs without parameter groups. In both branches
            // GetQuery has already built the limit into the SQL.
            if (this.HasParameters())
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());
            }

            // A null table leaves the previous results in place.
            if (dataTable != null)
            {
                this._values = (List<TopCustomersData>)this.GetValuesFromDataTable(dataTable);
            }

            if (this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override ReportQuery GetQuery()
        {
            int limit;
            // If ParamValue cannot be parsed, the typed Value is used instead (10 by default). The
            // limit is an int, so only digits ever reach the SQL text.
            if (!int.TryParse(this._param.ParamValue, out limit))
            {
                // For example, a ParamValue of "25" gives Limit 25, while a null, empty or
                // non-numeric ParamValue gives Limit 10 from the default Value.
                limit = this._param.Value;
            }

            // The inner query sums per customer key: a header of 100 with flow 1 and one of 30
            // with flow 2 give 70. The Entities conditions sit in the outer WHERE, so a customer
            // with no matching Entities row is dropped despite the LEFT JOIN.
            ReportQuery query = new ReportQuery();
            // Totals come from document headers, where CashierFlow 2 subtracts. Only entities of
            // type 0 that are active and not key '0' are kept, and results are sorted highest
            // first.
            query.Sql = @"SELECT src.EntityKeyId,Entities.`Name`,src.SuperSum FROM
                        (
                            SELECT 
                            DocumentsHeaders.EntityKeyId,
                            Sum(CASE
                                WHEN DocType.CashierFlow = 2 THEN (- 1 * TotalNetAmount)
                                ELSE TotalNetAmount
                            END) as SuperSum
                            FROM DocumentsHeaders
                            LEFT JOIN XConfigDocumentsTypes AS DocType ON DocType.Id = DocumentsHeaders.DocumentTypeId
                            WHERE
                            DocumentsHeaders.EntityKeyId != '0'
                            AND DocType.DocumentType = 0
                            AND DocType.CashierFlow <> 0
                            GROUP BY DocumentsHeaders.EntityKeyId
                        ) AS src
                        INNER JOIN EntitiesTypes ON EntitiesTypes.EntityKeyId = src.EntityKeyId 
                        LEFT JOIN Entities ON Entities.KeyId = src.EntityKeyId 
                        WHERE EntitiesTypes.EntityTypeId = 0
                        AND Entities.Inactive=0 
                        Order by SuperSum DESC
                        Limit " + limit + ";";
            query.DataTableName = "TopCustomersReport";
            return query;
        }

        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            List<TopCustomersData> values = new List<TopCustomersData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Columns are read by position in outer SELECT order: key, name, then the
                    // summed amount. The key must arrive as a string and the sum as a decimal.
                    DataRow row = dataTable.Rows[i];
                    TopCustomersData data = new TopCustomersData();

                    // Positional, exact-type casts. A type mismatch ends the loop and is passed on
                    // to the caller.
                    if (!row.IsNull(0)) { data.CustomerKeyId = (string)row[0]; }
                    if (!row.IsNull(1)) { data.CustomerName = (string)row[1]; }
                    if (!row.IsNull(2)) { data.TotalNetAmount = (decimal)row[2]; }
                    values.Add(data);
                }
            }
            catch
            {
                throw;
            }

            return values;
        }

        /// <summary>
        /// Replaces the list. The argument has to be a List&lt;TopCustomersData&gt;, or the cast
        /// throws.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<TopCustomersData>)values;
        }

        /// <summary>
        /// A fixed identifier for this report type, the same for every instance.
        /// </summary>
        public override string ReportGuid
        {
            get
            {
                return "DAC43115-8F21-4AF7-83A3-5CC5BAB7873B";
            }
        }
    }
}
