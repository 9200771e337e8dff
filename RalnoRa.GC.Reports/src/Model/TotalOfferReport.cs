/*
 * Builds a report of offered and fully discounted item quantities per terminal and item, within a
 * date-and-time window. Only the two date parameters go into ParameterGroups. Two time parameters,
 * derived from the dates, sit in _extraParams and are passed to ReportDataProvider alongside the
 * groups. Refresh formats dates and times into ParamValue, runs the SQL from GetQuery, maps rows
 * by column position and raises ReportRefreshed. The SQL merges DocumentsBodys and DocBodysManual,
 * signs quantities by the document type's CashierFlow and labels each group with a translated
 * offer method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// ReportDataType, ValuesType and the list built by GetValuesFromDataTable all name
    /// TotalOfferData.
    /// </summary>
    [ReportDataType(typeof(TotalOfferData))]
    [ClassTranslation(31225)] // Total de Ofertas e descontos
    public class TotalOfferReport : ReportBase
    {
        /// <summary>
        /// The dates default to the first and last days of the current year.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// The time parameters have no Name or Caption and stay out of ParameterGroups. They reach
        /// ExecuteQuery through _extraParams and take their values from the time part of the two
        /// date parameters.
        /// </summary>
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        private ObservableCollection<Framework.Column> _columns;
        private List<ReportParameter> _extraParams;

        private List<TotalOfferData> _values = new List<TotalOfferData>();

        public TotalOfferReport()
        {
            SetupParams();
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(TotalOfferData));
        }

        private void SetupParams() 
        {
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Utils.Localization.Language.Translate(32989), // Data Inferior
                Caption = Utils.Localization.Language.Translate(32970), // Data Inicial
                Value = new DateTime( DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Utils.Localization.Language.Translate(32990), // Data Superior
                Caption = Utils.Localization.Language.Translate(32971), // Data Final
                Value = new DateTime( DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // This has to be built after _initialDate, since its ParamValue reads
            // _initialDate.Value; Refresh recomputes the value before each query anyway.
            _initialTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@initialTime",
                ParamValue = this._initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            _finalTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@finalTime",
                ParamValue = this._finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // Refresh passes this list as the third argument to ExecuteQuery.
            this._extraParams = new List<ReportParameter>(2) { this._initialTime, this._finalTime };

            // Only the date group is added to ParameterGroups.
            base.ParameterGroups.Add(new ReportParameterGroup(Utils.Localization.Language.Translate(32972)) // Período
            {
                Parameters = new List<ReportParameter>(2) { this._initialDate, this._finalDate }
            });
        }

        public override string Name => Utils.Localization.Language.Translate(31225); // Total de Ofertas e Descontos

        public override IList Values => this._values;

        public override void Refresh()
        {
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");
            // Times come from the same Value as the dates. With an initial time of 08:00:00, a
            // line closed on the initial day at 07:30 is excluded and one closed at 09:00 is kept;
            // lines on later days pass at any time.
            this._initialTime.ParamValue = this._initialDate.Value.ToString("HH:mm:ss");
            this._finalTime.ParamValue = this._finalDate.Value.ToString("HH:mm:ss");

            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups, this._extraParams);

            // On a null table the previous _values stay in place; the cast holds because
            // GetValuesFromDataTable builds a List<TotalOfferData>.
            if (dataTable != null)
                this._values = (List<TotalOfferData>) GetValuesFromDataTable(dataTable);

            // Raised whether or not new rows were loaded.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType => typeof(TotalOfferData);

        public override ReportQuery GetQuery()
        {
            // Here WHERE_CLAUSE follows the LEFT JOIN, so the filter applies once to the merged
            // rows. Quantity adds for CashierFlow 1, subtracts for 2 and adds 0.000 otherwise:
            // selling 5 and returning 2 gives 3. The OfferMethod labels are translated when
            // GetQuery runs and embedded as SQL literals. IsOffer = 1 with price 0 gets the offer
            // label, and with a price above 0 the specific-price label. Anything else gets the
            // discount label, such as a 100 discount without the offer flag. DiscountValue is
            // grouped but not selected, so an item can yield several rows.
            ReportQuery query = new ReportQuery
            {
                Sql = "SELECT " + 
                      "     View1.Terminal AS Terminal, " +
                      "     View1.ItemKeyId AS ItemKeyId, " +
                      "     View1.ItemDescription AS ItemDescription, " +
                      "     sum(CASE " +
                      "         WHEN Doctype.CashierFlow = 1 THEN (View1.Quantity) " +
                      "         WHEN Doctype.CashierFlow = 2 THEN ((- 1) * (View1.Quantity)) " +
                      "         ELSE 0.000 " +
                      "     END) AS Quantity, " +
                      "     (CASE " +
                      "         WHEN (IsOffer = 1 and RetailPrice = 0) THEN ('" + RalnoRa.Utils.Localization.Language.Translate(10446) + "') " + // Oferta 
                      "         WHEN (IsOffer = 1 and RetailPrice > 0) THEN ('" + RalnoRa.Utils.Localization.Language.Translate(10474) + "') " + // Preço Específico
                      "         ELSE '" + RalnoRa.Utils.Localization.Language.Translate(403) + "' " + // Desconto (...%)
                      "     END) as OfferMethod " +
                      "FROM (" +
                      "         SELECT " +
                      "              ItemKeyId, " +
                      "             ItemDescription, " +
                      "             Quantity, " +
                      "             CloseDate, " +
                      "             DocumentTypeId, " +
                      "             IsOffer, " +
                      "             DiscountValue, " +
                      "             RetailPrice, " +
                      "             Terminal " +
                      "         FROM DocumentsBodys As db " +
                      "  		UNION ALL " +
                      "  		SELECT " +
                      "              ItemKeyId, " +
                      "             ItemDescription, " +
                      "             Quantity, " +
                      "             CloseDate, " +
                      "             DocumentTypeId, " +
                      "             IsOffer, " +
                      "             DiscountValue, " +
                      "             RetailPrice, " +
                      "             Terminal " +
                      "     FROM DocBodysManual AS DBM " +
                      ") AS View1 LEFT JOIN XConfigDocumentsTypes AS DocType " +
                "       ON DocType.Id = View1.DocumentTypeId " +
                      ReportQuery.WHERE_CLAUSE +
                      " GROUP BY View1.Terminal, " +
                      "          View1.ItemKeyId, " +
                      "          DiscountValue, " +
                      "          OfferMethod;"
            };
            // Times bound only the first and last days; a final time of midnight keeps the whole
            // final day. Lines are kept
            // when flagged as an offer or fully discounted.
            query.WhereClause = " WHERE ((DATE( CloseDate ) > DATE(" + _initialDate.ParamHolder + ") OR (DATE( CloseDate ) = DATE(" + _initialDate.ParamHolder + ") AND TIME( CloseDate ) >= TIME(" + _initialTime.ParamHolder + ")))" +
                "       AND " +
                "       (DATE( CloseDate ) < DATE(" + _finalDate.ParamHolder + ") OR (DATE( CloseDate ) = DATE(" + _finalDate.ParamHolder + ") AND (TIME( CloseDate ) <= TIME(" + _finalTime.ParamHolder + ") OR TIME(" + _finalTime.ParamHolder + ") = '00:00:00')))" +
                "       AND " +
                "       (IsOffer = 1 OR DiscountValue = 100) )";
            query.DataTableName = "TotalOfferReport";
            return query;
        }

        public override ObservableCollection<Framework.Column> Columns => _columns;

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Cells are read by index in the SELECT order: terminal, item key, description,
            // quantity, method.
            List<TotalOfferData> values = new List<TotalOfferData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; ++i)
                {
                    DataRow el = dataTable.Rows[i];
                    TotalOfferData data = new TotalOfferData();

                    // The (int) unboxing needs the Terminal cell to hold an Int32; a NULL cell
                    // leaves 0, or null for the strings.
                    if (!el.IsNull(0))
                        data.Terminal = (int)el[0];

                    if (!el.IsNull(1))
                        data.ItemKeyId = (string)el[1];

                    if (!el.IsNull(2))
                        data.ItemDescription = (string)el[2];

                    // The (decimal) unboxing needs the summed quantity to arrive as a decimal.
                    if (!el.IsNull(3))
                        data.Quantity = (decimal)el[3];

                    if (!el.IsNull(4))
                        data.OfferMethod = (string)el[4];

                    values.Add(data);
                }
            }
            catch (Exception)
            {

            }

            return values;
        }

        public override void SetValues(IList values)
        {
            // Keeps the given list by reference; a non-null IList of any other type throws
            // InvalidCastException here.
            this._values = (List<TotalOfferData>) values;
        }

        public override string ReportGuid => "7BC1A98B-7A4C-4AA0-96B6-0C72B6C3184A";
    }
}
