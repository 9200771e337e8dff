/*
 * Loads every row of XConfigSaleZonesAreaObjects, ordered by id, and turns each row into a
 * SaleZoneAreaData item. GetQuery supplies the SQL and GetValuesFromDataTable maps the result
 * table. That mapping fills two parallel lists: the typed items behind Values and one dictionary
 * per item behind WidgetValues, which is how the class serves as an ICloudWidgetDataHolder. Both
 * lists are rebuilt on each load, so they describe the same rows in the same order only after
 * GetValuesFromDataTable has run.
 */
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.GC.Reports;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Collections;
using System;

namespace RalnoRa.GC.Widgets
{
    public class SaleZoneAreaOnlineReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Typed rows returned by Values; replaced, not appended to, on each load or SetValues
        /// call.
        /// </summary>
        private List<SaleZoneAreaData> _values = new List<SaleZoneAreaData>();

        /// <summary>
        /// Dictionary form of the same rows, one per item from SaleZoneAreaData.ToDictionary,
        /// exposed through WidgetValues.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        public override string Name { get { return Language.Translate(4073); } }

        public override IList Values {
            get {
                return _values;
            }

        }

        public override Type ValuesType {
            get {
                return typeof(SaleZoneAreaData);
            }
        }

        /// <summary>
        /// IFNULL turns missing numeric and flag columns into 0, so those arrive as 0 rather than
        /// DBNull. Columns such as Id, Description, Status, LoginDate, LogoutDate, Terminal and
        /// CustomerKeyId can still be null.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return new ReportQuery
            {
                Sql = @"
                    SELECT
                        Id,
                        IFNULL(DefaultSerieId, 0) AS DefaultSerieId,
                        IFNULL(defaultDocumentTypeId, 0) AS DefaultDocumentTypeId,
                        Description,
                        Status,
                        IFNULL(Total, 0) AS Total,
                        IFNULL(Discount, 0) AS Discount,
                        IFNULL(NumberPersons, 0) AS NumberPersons,
                        IFNULL(FreeTable, 0) AS FreeTable,
                        LoginDate,
                        LogoutDate,
                        IFNULL(CardSerieId, 0) AS CardSerieId,
                        IFNULL(SaleZoneAreaObjectId1, 0) AS SaleZoneAreaObjectId1,
                        IFNULL(SaleZoneAreaObjectId2, 0) AS SaleZoneAreaObjectId2,
                        IFNULL(ServiceTxCanceled, 0) AS ServiceTxCanceled,
                        IFNULL(Inactive, 0) AS Inactive,
                        blocktransferto,
                        blocktransferfrom,
                        initialuseronly,
                        initialuser,
                        ServiceTxSuspended,
                        PrintOrderOnCloseAccount,
                        Terminal,
                        CustomerKeyId
                    FROM
                        XConfigSaleZonesAreaObjects
                    ORDER BY id;"
            };
        }

        /// <summary>
        /// Starts from fresh lists, so rows from a previous load never carry over into the result.
        /// Each column is read only when it is not DBNull and is converted through its string form;
        /// a null column leaves the item's property at its default. DataRow lookups ignore case
        /// when there is no exact match, which is how InitialUser finds the lowercase initialuser
        /// column.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            _values = new List<SaleZoneAreaData>();
            _widgetValues = new List<Dictionary<string, object>>();

            // Null or empty input returns the empty list, and WidgetValues is empty too because
            // both lists were just reset.
            if (data == null || data.Rows.Count == 0)
            {
                return _values;
            }
            foreach (DataRow row in data.Rows)
            {
                var item = new SaleZoneAreaData();

                if (!row.IsNull("Id"))
                {
                    item.Id = Convert.ToInt32(row["Id"].ToString());
                }

                // Every item gets SaleZoneAreaId 1, whatever the row holds.
                item.SaleZoneAreaId = 1;

                if (!row.IsNull("DefaultSerieId"))
                {
                    item.DefaultSerieId = Convert.ToInt32(row["DefaultSerieId"].ToString());
                }

                if (!row.IsNull("DefaultDocumentTypeId"))
                {
                    item.DefaultDocumentTypeId = Convert.ToInt32(row["DefaultDocumentTypeId"].ToString());
                }

                if (!row.IsNull("Description"))
                {
                    item.Description = row["Description"].ToString();
                }

                if (!row.IsNull("Status"))
                {
                    item.Status = Convert.ToInt32(row["Status"].ToString());
                }

                if (!row.IsNull("Total"))
                {
                    item.Total = Convert.ToDecimal(row["Total"].ToString());
                }

                if (!row.IsNull("Discount"))
                {
                    item.Discount = Convert.ToDecimal(row["Discount"].ToString());
                }

                if (!row.IsNull("NumberPersons"))
                {
                    item.NumberPersons = Convert.ToInt32(row["NumberPersons"].ToString());
                }

                if (!row.IsNull("FreeTable"))
                {
                    // DbUtil.GetBoolean receives the column's text, and because of the IFNULL in
                    // the query a null FreeTable reaches it as 0.
                    item.FreeTable = DbUtil.GetBoolean(row["FreeTable"].ToString());
                }

                if (!row.IsNull("ServiceTxCanceled"))
                {
                    item.ServiceTxCanceled = DbUtil.GetBoolean(row["ServiceTxCanceled"].ToString());
                }

                if (!row.IsNull("LoginDate"))
                {
                    item.LoginDate = Convert.ToDateTime(row["LoginDate"].ToString());
                }

                if (!row.IsNull("LogoutDate"))
                {
                    item.LogoutDate = Convert.ToDateTime(row["LogoutDate"].ToString());
                }

                if (!row.IsNull("CardSerieId"))
                {
                    item.CardSerieId = Convert.ToInt32(row["CardSerieId"].ToString());
                }

                if (!row.IsNull("Inactive"))
                {
                    item.Inactive = DbUtil.GetBoolean(row["Inactive"].ToString());
                }

                if (!row.IsNull("InitialUser"))
                {
                    item.InitialUser = Convert.ToInt32(row["InitialUser"].ToString());
                }

                if (!row.IsNull("ServiceTxSuspended"))
                {
                    item.ServiceTxSuspended = DbUtil.GetBoolean(row["ServiceTxSuspended"].ToString());
                }

                if (!row.IsNull("Terminal"))
                {
                    item.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                }

                if (!row.IsNull("CustomerKeyId"))
                {
                    item.CustomerKeyId = row["CustomerKeyId"].ToString();
                }

                if (!row.IsNull("NumberPersons"))
                {
                    item.NumberPersons = Convert.ToInt32(row["NumberPersons"].ToString());
                }

                // The item and its dictionary are added together, so index i of Values and index i
                // of WidgetValues describe the same row.
                _values.Add(item);
                _widgetValues.Add(item.ToDictionary());
            }


            return _values;
        }

        /// <summary>
        /// Replaces only the typed list; WidgetValues keeps the dictionaries from the last
        /// GetValuesFromDataTable call. The cast throws InvalidCastException unless the argument is
        /// a List&lt;SaleZoneAreaData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<SaleZoneAreaData>)values;
        }

        public List<Dictionary<string, object>> WidgetValues { get { return _widgetValues; } }

        /// <summary>
        /// Reports the current local time on every read; assignments are ignored.
        /// </summary>
        public DateTime SessionDate { get { return DateTime.Now; } set { } }
    }
}
