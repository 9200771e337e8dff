/*
 * Runs one SQL query for a single session date and turns its result, one row per document series,
 * into DocumentSeriesData items for the DocumentSeries widget. The constructor registers the
 * SessionDate parameter, which the query binds as @SessionDate. GetQuery supplies the SQL.
 * GetValuesFromDataTable then rebuilds two parallel lists from the returned table: the typed
 * Values and the WidgetValues dictionaries that the widget reads. SetValues replaces only the
 * typed list, so WidgetValues still holds what the last table produced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DocumentSeriesReport : ReportBase, ICloudWidgetDataHolder
    {
        private ReportParameter<Framework.Date> _sessionDate;

        public DocumentSeriesReport()
        {
            // One group named SessionDate holds only this parameter and is appended to the
            // inherited ParameterGroups.
            ReportParameterGroup paramGroup = new ReportParameterGroup("SessionDate");
            // Defaults to the local current date with the time cut off; IsVisibleOnWidget marks it
            // for display on the widget.
            this._sessionDate = new ReportParameter<Framework.Date>
            {
                Value = (Framework.Date)DateTime.Now.Date,
                ParamHolder = "@SessionDate",
                Name = "SessionDate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true
            };

            paramGroup.Parameters = new List<ReportParameter>
            {
                this._sessionDate
            };

            this.ParameterGroups.Add(paramGroup);
        }

        /// <summary>
        /// Uses the same translation key as the DocumentSeries widget's Name.
        /// </summary>
        public override string Name => Language.Translate(45316);

        private List<DocumentSeriesData> _values = new List<DocumentSeriesData>();

        /// <summary>
        /// Returns the current list object; GetValuesFromDataTable and SetValues replace it rather
        /// than clearing it, so a reference taken earlier keeps the old items.
        /// </summary>
        public override IList Values => this._values;

        /// <summary>
        /// ValuesType names DocumentSeriesData, the type of the items that Values holds.
        /// </summary>
        public override Type ValuesType => typeof(DocumentSeriesData);

        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        /// <summary>
        /// Filled in step with _values, one dictionary per item in the same order.
        /// </summary>
        public List<Dictionary<string, object>> WidgetValues => this._widgetValues;

        /// <summary>
        /// Reads and writes the parameter value through explicit conversions between DateTime and
        /// Framework.Date.
        /// </summary>
        public DateTime SessionDate
        {
            get { return (DateTime)_sessionDate.Value; }
            set { _sessionDate.Value = (Framework.Date)value; }
        }

        /// <summary>
        /// Rows are grouped by SerieId. Totals and value columns are summed and rounded to 2
        /// places, and flag columns become 1 if any row in the series has them. CardCount is 1 for
        /// a prepaid or internal-consumption series; otherwise it is COUNT(id), which counts rows,
        /// not distinct cards. Headers whose type has CashierFlow 2 enter with negated Total,
        /// InternalConsumptionValue, SignedValue and LockedValue, so they subtract from the sums.
        /// Signed is 1 only for closed headers with DiscountValue 100.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The inner query unions three row sources for the session date. The first is cards in
            // XConfigSaleZonesAreaObjects that have a document header created that day. The second
            // is document headers closed that day whose type has CashierFlow 1 or 2, or whose
            // series is internal consumption; their status is forced to 2. The third is cards in
            // XConfigSaleZonesAreaObjectsHistory for that date with no header created the same
            // day. Each card is matched to an active SeriesDiscount whose StartSerie..EndSerie
            // range contains its Id. Unmatched rows get SerieId 0 and an empty description, so
            // they form one group.
            return new ReportQuery
            {
                Sql = @"SELECT 
                            Id,
                            SerieId,
                            serieDescription,
                            CASE
                                WHEN (PrepaidCards = 1) THEN 2
                                ELSE Status
                            END AS Status,
                            ROUND(SUM(Total), 2) AS Total,
                            CASE
                                WHEN
                                    (PrepaidCards = 1
                                        OR InternalConsumption = 1)
                                THEN
                                    1
                                ELSE COUNT(id)
                            END AS CardCount,
                            MAX(CAST(PrepaidCards AS SIGNED)) AS PrepaidCards,
                            MAX(CAST(InternalConsumption AS SIGNED)) AS InternalConsumption,
                            ROUND(SUM(InternalConsumptionValue), 2) AS InternalConsumptionValue,
                            MAX(CAST(Signed AS SIGNED)) AS Signed,
                            ROUND(SUM(SignedValue), 2) AS SignedValue,
                            MAX(CAST(Locked AS SIGNED)) AS Locked,
                            ROUND(SUM(LockedValue), 2) AS LockedValue
                        FROM
                            (SELECT 
                                c.Id AS Id,
                                IFNULL(sd.Id, 0) AS SerieId,
                                IFNULL(sd.Name, '') AS serieDescription,
                                c.Status AS Status,
                                0 AS Cashier,
                                c.Total,
                                IFNULL(sd.PrepaidCards, 0) AS PrepaidCards,
                                IFNULL(sd.InternalConsumption, 0) as InternalConsumption,
                                CASE
                                    WHEN sd.InternalConsumption THEN c.Total
                                    ELSE 0
                                END AS InternalConsumptionValue,
                                0 AS Signed,
                                0 AS SignedValue,
                                CASE
                                    WHEN lc.KeyId IS NULL THEN 0
                                    ELSE 1
                                END AS Locked,
                                CASE
                                    WHEN lc.KeyId IS NULL THEN 0
                                    ELSE c.Total
                                END AS LockedValue
                            FROM
                                XConfigSaleZonesAreaObjects c
                            LEFT JOIN SeriesDiscount sd ON c.Id >= sd.StartSerie
                                AND c.Id <= sd.EndSerie
                                AND sd.Active = 1
                            LEFT JOIN LockedCards lc ON c.Id = lc.KeyId
                            LEFT JOIN documentsheaders dh ON c.Id = dh.SaleZoneAreaObjectId
                            WHERE DATE(dh.creationdate) = DATE(@SessionDate)
                                AND NOT (c.status = 2 AND c.total = 0
                                    AND sd.PrepaidCards = 0
                                    AND dh.Id IS NOT NULL)
                            UNION ALL SELECT 
                                h.SaleZoneAreaObjectId AS Id,
                                IFNULL(sd.Id, 0) AS SerieId,
                                IFNULL(sd.Name, '') AS serieDescription,
                                2 AS Status,
                                h.Terminal AS Cashier,
                                CASE
                                    WHEN dt.CashierFlow = 2 THEN (-1)*h.Total
                                    ELSE h.Total
                                END AS TOTAL,
                                IFNULL(sd.PrepaidCards, 0) AS PrepaidCards,
                                IFNULL(sd.InternalConsumption, 0) AS InternalConsumption,
                                CASE
                                    WHEN sd.InternalConsumption = 1 THEN
                                        CASE
                                            WHEN dt.CashierFlow = 2 THEN (-1)*h.Total
                                            ELSE h.Total
                                        END
                                    ELSE 0
                                END AS InternalConsumptionValue,
                                CASE
                                    WHEN h.DiscountValue = 100 THEN 1
                                    ELSE 0
                                END AS Signed,
                                CASE
                                    WHEN h.DiscountValue = 100 THEN
                                        CASE
                                            WHEN dt.CashierFlow = 2 THEN (-1)*ROUND(h.TotalIncome + h.TotalTaxes, 2)
                                            ELSE ROUND(h.TotalIncome + h.TotalTaxes, 2)
                                        END
                                    ELSE 0
                                END AS SignedValue,
                                CASE
                                    WHEN lc.KeyId IS NULL THEN 0
                                    ELSE 1
                                END AS Locked,
                                CASE
                                    WHEN lc.KeyId IS NULL THEN 0
                                    ELSE
                                        CASE
                                            WHEN dt.CashierFlow = 2 THEN (-1)*h.Total
                                            ELSE h.Total
                                        END
                                END AS LockedValue
                            FROM
                                DocumentsHeaders h
                            LEFT JOIN XConfigDocumentsTypes dt ON h.DocumentTypeId = dt.Id
                            LEFT JOIN SeriesDiscount sd ON h.SaleZoneAreaObjectId >= sd.StartSerie
                                AND h.SaleZoneAreaObjectId <= sd.EndSerie
                                AND sd.Active = 1
                            LEFT JOIN LockedCards lc ON h.SaleZoneAreaObjectId = lc.KeyId
                            WHERE (dt.CashierFlow = 1
                                OR dt.CashierFlow = 2
                                OR sd.InternalConsumption = 1)
                                AND DATE(h.CloseDate) = DATE(@SessionDate)
                            UNION ALL SELECT 
                                c.Id AS Id,
                                IFNULL(sd.Id, 0) AS SerieId,
                                IFNULL(sd.Name, '') AS serieDescription,
                                c.Status AS Status,
                                0 AS Cashier,
                                c.Total,
                                IFNULL(sd.PrepaidCards, 0) AS PrepaidCards,
                                IFNULL(sd.InternalConsumption, 0) AS InternalConsumption,
                                CASE
                                    WHEN sd.InternalConsumption = 1 THEN c.Total
                                    ELSE 0
                                END AS InternalConsumptionValue,
                                0 AS Signed,
                                0 AS SignedValue,
                                CASE
                                    WHEN lc.KeyId IS NULL THEN 0
                                    ELSE 1
                                END AS Locked,
                                CASE
                                    WHEN lc.KeyId IS NULL THEN 0
                                    ELSE c.Total
                                END AS LockedValue
                            FROM
                                XConfigSaleZonesAreaObjectsHistory c
                            LEFT JOIN SeriesDiscount sd ON c.Id >= sd.StartSerie
                                AND c.Id <= sd.EndSerie
                                AND sd.Active = 1
                            LEFT JOIN LockedCards lc ON c.Id = lc.KeyId
                            LEFT JOIN documentsheaders h ON c.Id = h.SaleZoneAreaObjectId
                                AND DATE(c.SessionDate) = DATE(h.CreationDate)
                            WHERE
                                h.Id IS NULL
                                    AND DATE(c.SessionDate) = DATE(@sessionDate)) AS tabx
                        GROUP BY SerieId;"
            };
        }

        /// <summary>
        /// Makes two passes over the table. The first sums CardCount over all rows to get the
        /// denominator. The second builds one item per row with sales_percentage = card_Count * 100
        /// / that sum. For CardCount values 3 and 1 the sum is 4, giving 75 and 25.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // Both lists are replaced on every call, so results never pile up across refreshes; a
            // null or empty table leaves them empty and returns the new empty typed list.
            this._values = new List<DocumentSeriesData>();
            this._widgetValues = new List<Dictionary<string, object>>();

            if (data == null || data.Rows.Count == 0) return this._values;

            DocumentSeriesData item;

            System.Data.DataRow row;

            long totalCardCount = 0;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                row = data.Rows[i];
                if (!row.IsNull("CardCount"))
                {
                    // Field<long> unboxes the stored value, so CardCount must arrive as a 64-bit
                    // integer; null counts are skipped and add nothing.
                    totalCardCount += row.Field<long>("CardCount");
                }
            }

            for (int i = 0; i < data.Rows.Count; i++)
            {
                row = data.Rows[i];

                item = new DocumentSeriesData();
                // A row with a null CardCount keeps whatever count and percentage the new item
                // starts with.
                if (!row.IsNull("CardCount"))
                {
                    item.card_Count = row.Field<long>("CardCount");
                    item.sales_percentage = (item.card_Count * 100) / totalCardCount;
                }

                if (!row.IsNull("serieDescription"))
                {
                    item.serie_description = row.Field<string>("serieDescription");
                }

                if (!row.IsNull("Total"))
                {
                    // Total, SignedValue and LockedValue are read as decimal, and Signed and
                    // Locked as long, each only when the column is not null.
                    item.total = row.Field<decimal>("Total");
                }

                if (!row.IsNull("SignedValue"))
                {
                    item.signedValue = row.Field<decimal>("SignedValue");
                }

                if (!row.IsNull("LockedValue"))
                {
                    item.lockedValue = row.Field<decimal>("LockedValue");
                }

                if (!row.IsNull("Signed"))
                {
                    item.signed = row.Field<long>("Signed");
                }

                if (!row.IsNull("Locked"))
                {
                    item.locked = row.Field<long>("Locked");
                }

                // Each display string is built only when both its count and its value are present,
                // with the value formatted to two decimals in the current culture; count 1 and
                // value 12.5 give "Bloqueados: 1/12.50".
                if (!row.IsNull("Locked") && !row.IsNull("LockedValue"))
                {
                    item.lockedDisplay = $"Bloqueados: {item.locked}/{item.lockedValue.ToString("0.00")}";
                }

                if (!row.IsNull("Signed") && !row.IsNull("SignedValue"))
                {
                    item.signedDisplay = $"Bloqueados: {item.signed}/{item.signedValue.ToString("0.00")}";
                }

                // The dictionary and the typed item are added together, keeping both lists aligned
                // by index.
                this._widgetValues.Add(item.ToDictionary());
                this._values.Add(item);
            }

            return this.Values;
        }

        /// <summary>
        /// Replaces only the typed list; the cast throws if the list is not a
        /// List&lt;DocumentSeriesData&gt;, and WidgetValues is left unchanged.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<DocumentSeriesData>)values;
        }
    }
}
