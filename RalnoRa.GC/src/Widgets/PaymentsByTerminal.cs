/*
 * Lists the net amount paid per terminal and payment type on the day of a session date.
 * PaymentsByTerminalReport holds the date parameter and supplies a query that unions invoice
 * payments with receipt payments. Its GetValuesFromDataTable turns each result row into a
 * PaymentsByTerminalData plus a dictionary. The PaymentsByTerminal widget owns one report and
 * returns those dictionaries as Values, with one ValuesConfiguration entry per field. Until
 * GetValuesFromDataTable runs, Values is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// One result row; fields whose column came back null keep their defaults, 0 for ids and
    /// amounts and null for descriptions.
    /// </summary>
    public class PaymentsByTerminalData
    {
        public int terminal { get; set; }
        public string tdescription { get; set; }
        public int paymenttypeid { get; set; }
        public string pdescription { get; set; }
        public decimal total_paid { get; set; }
    }
    public class PaymentsByTerminalReport : ReportBase, ICloudWidgetDataHolder
    {
        List<PaymentsByTerminalData> _values;
        ReportParameter<Date> _sessionDate;
        /// <summary>
        /// Converts between DateTime and the Date stored in the parameter; the value decides which
        /// day both query branches select.
        /// </summary>
        public DateTime SessionDate
        {
            get
            {
                return ((DateTime)_sessionDate.Value);
            }
            set
            {
                _sessionDate.Value = (Date)value;
            }
        }
        List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
        public PaymentsByTerminalReport()
        {
            var parameterGroup = new ReportParameterGroup("SessionDate");
            _sessionDate = new ReportParameter<Date>
            {
                Value = ((Date)DateTime.Now.Date),
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
            };

            parameterGroup.Parameters = new List<ReportParameter> { _sessionDate };

            ParameterGroups.Add(parameterGroup);
        }

        public override string Name
        {
            get { return Language.Translate(45305); }
        }

        public override System.Collections.IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(PaymentsByTerminalData); }
        }

        public List<Dictionary<string, object>> WidgetValues
        {
            get { return _widgetValues; }
        }

        /// <summary>
        /// The inner query has two branches. The first sums invoice payment detail totals per
        /// terminal and payment type for type-0 documents created on the session day, excluding
        /// checking-account payments, with the header's cashier flow choosing the sign. The second
        /// sums receipt payment net amounts per terminal and payment type for receipts created that
        /// day, with the document type's cashier flow choosing the sign. UNION ALL keeps both rows,
        /// so a pair used in both branches appears twice instead of being added. The outer LEFT
        /// JOINs attach descriptions, leaving them null when no config row exists.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Sign example: on one terminal and payment type, a 50.00 invoice payment under flow 1
            // and a 20.00 one under flow 2 sum to 30.00, and any other flow counts 0.00. The
            // receipt branch uses LEFT JOINs, so a receipt without bodies or payment details can
            // yield a row with a null payment type and a null total.
            return new ReportQuery
            {
                Sql = @"SELECT 
	                terminal,
	                xconfigterminals.description AS tdescription,
	                total AS total_paid,
	                paymenttypeid,
	                xconfigpaymenttypes.Description AS pdescription
                FROM (
		                SELECT 
			                dh.Terminal,
				                SUM(CASE
					                WHEN dh.CashierFlow = 1 THEN ipd.total
					                WHEN dh.CashierFlow = 2 THEN -ipd.total
					                ELSE 0.00
				                END) AS total,
				                ipd.PaymentTypeId,
				                ipd.paymentmechanism
		                FROM
			                documentsheaders AS dh
		                INNER JOIN invoicepaymentdetails AS ipd ON ipd.invoicenumber = dh.number
			                AND ipd.serieid = dh.SerieId
			                AND ipd.documenttypeid = dh.documenttypeid
		                INNER JOIN xconfigdocumentstypes AS xcdt ON xcdt.id = dh.DocumentTypeId
		                WHERE xcdt.Documenttype = 0
			                AND DATE(dh.CreationDate) = DATE(@sessiondate)
                            AND ipd.IsCheckingAccount = 0
		                GROUP BY dh.Terminal , ipd.PaymentTypeId
		                UNION ALL
		                SELECT 
			                rh.Terminal,
				                SUM(CASE
					                WHEN xcdt.CashierFlow = 1 THEN rpd.netamount
					                WHEN xcdt.CashierFlow = 2 THEN - rpd.netamount
					                ELSE 0.00
				                END) AS total,
				                rpd.PaymentTypeId,
				                rpd.paymentmechanism
		                FROM
			                receiptsheaders AS rh
		                LEFT JOIN receiptsbodys AS rb ON rb.idheader = rh.id
		                LEFT JOIN receiptspaymentdetails AS rpd ON rpd.IdBody = rb.Id
		                LEFT JOIN xconfigdocumentstypes AS xcdt ON xcdt.id = rh.DocumentTypeId
		                WHERE
			                DATE(rh.CreationDate) = DATE(@sessiondate)
		                GROUP BY rh.Terminal , rpd.PaymentTypeId
                    ) AS tabx
	            LEFT JOIN xconfigterminals ON xconfigterminals.id = tabx.Terminal
	            LEFT JOIN xconfigpaymenttypes ON xconfigpaymenttypes.id = tabx.PaymentTypeId;"
            };
        }

        /// <summary>
        /// Resets both lists first, so a null or empty table returns an empty list and leaves
        /// WidgetValues empty rather than holding an earlier run's rows. Otherwise each row becomes
        /// one item in table row order, with no merging of repeated terminal and payment type
        /// pairs.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(System.Data.DataTable data)
        {
            _values = new List<PaymentsByTerminalData>();
            _widgetValues = new List<Dictionary<string, object>>();
            if (data == null || data.Rows.Count == 0)
            {
                return _values;
            }

            for (int i = 0; i < data.Rows.Count; i++)
            {
                var row = data.Rows[i];
                var itemValues = new PaymentsByTerminalData();
                // Each column is read only when non-null, since Field<T> on a null cell of a value
                // type throws; a null id stays 0 and a null description stays null.
                if (!row.IsNull("terminal"))
                {
                    itemValues.terminal = row.Field<int>("terminal");
                }
                if (!row.IsNull("paymenttypeid"))
                {
                    itemValues.paymenttypeid = row.Field<int>("paymenttypeid");
                }
                if (!row.IsNull("pdescription"))
                {
                    itemValues.pdescription = row.Field<string>("pdescription");
                }
                if (!row.IsNull("tdescription"))
                {
                    itemValues.tdescription = row.Field<string>("tdescription");
                }
                if (!row.IsNull("total_paid"))
                {
                    itemValues.total_paid = row.Field<decimal>("total_paid");
                }
                // The dictionary and the typed item land at the same index in their lists.
                _widgetValues.Add(itemValues.ToDictionary());
                _values.Add(itemValues);
            }
            return _values;
        }

        /// <summary>
        /// Replaces only the typed list; WidgetValues is unchanged, and the cast throws
        /// InvalidCastException for any other list type.
        /// </summary>
        public override void SetValues(System.Collections.IList values)
        {
            _values = (List<PaymentsByTerminalData>)values;
        }
    }
    public class PaymentsByTerminal : CloudWidgetBase
    {
        PaymentsByTerminalReport report = new PaymentsByTerminalReport();
        public override ReportBase Report
        {
            get { return report; }
        }

        public override WidgetTypeId Type
        {
            get { return WidgetTypeId.GRID; }
        }

        /// <summary>
        /// Five groups of one entry each; the Name strings match the PaymentsByTerminalData
        /// property names, and both ids are shown with the FLOAT kind.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                return new List<List<IWidgetValueConfiguration>>
                {
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName=Language.Translate(30892),
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "terminal",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        }
                    },
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                             DisplayName=Language.Translate(31236),
                            DataType = WidgetValueDataKind.STRING,
                            Name = "tdescription",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        }
                    },
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                             DisplayName=Language.Translate(32057),
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "paymenttypeid",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        }
                    },
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                             DisplayName=Language.Translate(32099),
                            DataType = WidgetValueDataKind.STRING,
                            Name = "pdescription",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        }
                    },
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                             DisplayName=Language.Translate(33466),
                            DataType = WidgetValueDataKind.CURRENCY,
                            Name = "total_paid",
                            DataFormat= "EUR",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Same translated text as the report's Name.
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(45305); }
        }
        public override IWidgetConfiguration Configuration
        {
            get
            {
                return new WidgetConfiguration
                {
                    ShowLabel = true,
                    SupportsConfig = false,
                    SupportsRefresh = true
                };
            }
        }

        /// <summary>
        /// Returns the report's current list, which each GetValuesFromDataTable run replaces, so a
        /// reference held from an earlier read keeps the older rows.
        /// </summary>
        public override List<Dictionary<string, object>> Values
        {
            get
            {
                return report.WidgetValues;
            }
        }
    }
}
