/*
 * Reports each customer's total points from the points ledger. The constructor runs Refresh at
 * once, so creating the report already queries the provider. Refresh passes GetQuery's SQL and the
 * parameter groups to ReportDataProvider. No parameters are added in this class. The resulting
 * table is mapped by column name into CustomersPointsReportData rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(CustomersPointsReportData))]
    [ClassTranslation(46971)]
    public class CustomersPointsReport : ReportBase
    {
        public override string Name
        {
            get { return RalnoRa.Utils.Localization.Language.Translate(46971); }
        }

        public override Type ValuesType
        {
            get { return typeof(CustomersPointsReportData); }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override IList Values
        {
            get { return _values; }
        }

        private List<CustomersPointsReportData> _values = new List<CustomersPointsReportData>();

        /// <summary>
        /// Constructing the report runs the query, so the rows are ready without a separate Refresh
        /// call.
        /// </summary>
        public CustomersPointsReport()
            : base()
        {
            Refresh();
        }

        #region Methods

        public override void Refresh()
        {
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (dataTable != null)
            {
                _values = (List<CustomersPointsReportData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The inner join lists only customers with at least one ledger row. ifnull turns a NULL
        /// sum into 0. For example, ledger rows of 50, -20 and a NULL give 30, because SUM skips
        /// NULLs.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return new ReportQuery()
            {
                Sql = @"
                SELECT 
                    KeyId,
                    Name,
                    Vat,
                    ifnull(sum(DH.points),0) as TotalPoints
                FROM
                    Entities
                        inner join
                    Entitypointsledger AS DH ON DH.EntityKeyId = KeyId
                GROUP BY KeyId",

                DataTableName = "Entities"
            };
        }

        /// <summary>
        /// Columns are read by name, so their order in the SELECT does not matter. Any exception is
        /// logged and swallowed, and the rows mapped before the failure are returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<CustomersPointsReportData> result = new List<CustomersPointsReportData>(data.Rows.Count);

            try
            {
                for (int pos = 0; pos < data.Rows.Count; pos++)
                {
                    DataRow dataRow = data.Rows[pos];
                    CustomersPointsReportData prod = new CustomersPointsReportData();

                    if (!dataRow.IsNull("KeyId"))
                        prod.EntityKeyId = dataRow["KeyId"].ToString();

                    if (!dataRow.IsNull("Name"))
                        prod.EntityDescription = dataRow["Name"].ToString();

                    if (!dataRow.IsNull("Vat"))
                        prod.Vat = dataRow["Vat"].ToString();
                    
                    // The points sum is parsed from its text form by StringUtils.StringToDecimal
                    // instead of being unboxed.
                    if (!dataRow.IsNull("TotalPoints"))
                        prod.Points = StringUtils.StringToDecimal(dataRow["TotalPoints"].ToString());

                    result.Add(prod);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return result;
        }

        /// <summary>
        /// The argument must be a List&lt;CustomersPointsReportData&gt;, or the cast throws.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<CustomersPointsReportData>)values;
        }

        #endregion

        public override string ReportGuid
        {
            get { return "7FD2FD01-9DC1-48F5-8A83-3F71ED03E0AC"; }
        }
    }

    [ClassTranslation(46971)]
    public class CustomersPointsReportData
    {
        [EntityType(typeof(Entity), nameof(EntityKeyId), true)]
        [EntityLinkCellTemplate(typeof(Entity), null)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.SortBySelectedField)]
        [DisplayNameLocalized(35016)]
        [ColumnWidth(120)]
        public string EntityKeyId { get; set; }


        [DisplayNameLocalized(35017)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.Name), nameof(Entity))]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(31256)]
        [ColumnWidth(150)]
        public string Vat { get; set; }

        [DisplayNameLocalized(36874)]
        [ColumnWidth(150)]
        public decimal Points { get; set; }
    }
}
