/*
 * Builds a customer aged-balance report: for each entity, the open amount of its documents is
 * split by how many days past expiration they are at a chosen final date, and totals are added.
 * SetupParams creates the parameters the user edits: customer key range, entity type, sort order,
 * three day limits and the final date. Refresh checks the limits, runs the SQL built by GetQuery
 * and turns the returned table into CustomerAgeBalanceData rows through GetValuesFromDataTable.
 * That conversion also rebuilds the shared summary object, which feeds ReportSummaryData and the
 * period column captions. A menu button opens a receipt document for the selected row's entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31208)]
    [ReportDataType(typeof(CustomerAgeBalanceData))]
    public class CustomerAgeBalanceReport : RalnoRa.GC.Reports.Model.ReportBase
    {
        /// <summary>
        /// Lower and upper bounds of the entity key range; the WHERE text in GetQuery compares both
        /// after left padding to 25 characters.
        /// </summary>
        ReportParameterLookup<string, Entity> _initialCustomer;
        ReportParameterLookup<string, Entity> _finalCustomer;
        ReportParameter<Framework.Date> _finalDate;
        /// <summary>
        /// Entity type filter; -1 is the extra option inserted first in SetupParams, and it turns
        /// off both entity type and document type filtering.
        /// </summary>
        ReportParameterList<int> _entityType;
        /// <summary>
        /// Sort choice 0, 1 or 2, which GetQuery maps to ORDER BY text; changing it reruns Refresh.
        /// </summary>
        ReportParameterList<int> _orderBy;
        /// <summary>
        /// Upper day limits of the first three overdue buckets; Refresh requires 0 &lt; interval1
        /// &lt; interval2 &lt; interval3.
        /// </summary>
        ReportParameter<int> _interval1;
        ReportParameter<int> _interval2;
        ReportParameter<int> _interval3;

        /// <summary>
        /// Totals over the current rows plus the interval limits; it is rebuilt on each
        /// GetValuesFromDataTable and set to null when no rows come back, so ReportSummaryData can
        /// be null.
        /// </summary>
        CustomerAgeBalanceSummary _customerAgeBalanceSummary;

        /// <summary>
        /// Column definitions generated from CustomerAgeBalanceData; the captions of the four
        /// period columns are replaced after each load.
        /// </summary>
        ObservableCollection<Column> _columns;

        /// <summary>
        /// Customer to start the list with
        /// </summary>
        public String InitialCustomer
        {
            get
            {
                return _initialCustomer.Value;
            }
            set
            {
                _initialCustomer.Value = value;
            }
        }

        /// <summary>
        /// Customer to end the list with
        /// </summary>
        public String FinalCustomer
        {
            get
            {
                return _finalCustomer.Value;
            }
            set
            {
                _finalCustomer.Value = value;
            }
        }

        /// <summary>
        /// Date to end the list with
        /// </summary>
        public Date FinalDate
        {
            get
            {
                return _finalDate.Value;
            }
            set
            {
                _finalDate.Value = value;
            }
        }

        /// <summary>
        /// Rows shown by the report; Refresh replaces them only when the query returns a table, and
        /// SetValues can also replace them.
        /// </summary>
        private List<CustomerAgeBalanceData> _values = new List<CustomerAgeBalanceData>();

        public CustomerAgeBalanceReport()
            : base()
        {
            this.AutoGenerate = true;
            SetupParams();
            // The columns come from the data type's members, so the FieldName strings looked up in
            // TranslateColunms must match CustomerAgeBalanceData property names.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(CustomerAgeBalanceData));
        }

        /// <summary>
        /// Sets the captions of the Period1 to Period4 columns from the summary's IntervalNHolder
        /// values, then raises RefreshColumnCaptions with just those four columns. It reads
        /// _customerAgeBalanceSummary, which GetValuesFromDataTable fills before calling it.
        /// </summary>
        private void TranslateColunms()
        {
            List<Column> aux = new List<Column>();

            Column column = _columns.FirstOrDefault(x => x.FieldName == "Period1");
            column.FieldCaption = this._customerAgeBalanceSummary.Interval1Holder;
            aux.Add(column);

            column = _columns.FirstOrDefault(x => x.FieldName == "Period2");
            column.FieldCaption = this._customerAgeBalanceSummary.Interval2Holder;
            aux.Add(column);

            column = _columns.FirstOrDefault(x => x.FieldName == "Period3");
            column.FieldCaption = this._customerAgeBalanceSummary.Interval3Holder;
            aux.Add(column);

            column = _columns.FirstOrDefault(x => x.FieldName == "Period4");
            column.FieldCaption = this._customerAgeBalanceSummary.Interval4Holder;
            aux.Add(column);

            this.RefreshColumnCaptions(this, new ColumnCaptionRefreshEventArgs(aux));
        }

        /// <summary>
        /// Creates every parameter and adds four ParameterGroups in display order: customer range,
        /// entity type with sort order, intervals, final date. Each ParamHolder is the SQL
        /// parameter name that the text from GetQuery refers to.
        /// </summary>
        void SetupParams()
        {
            _initialCustomer = new ReportParameterLookup<string, Entity>()
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false,
                ShowOnWidget = true
            };            

            _finalCustomer = new ReportParameterLookup<string, Entity>()
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false,
                ShowOnWidget = true
            };            

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021)) { Parameters = new List<ReportParameter>() { _initialCustomer, _finalCustomer } });

            EntityTypesProvider entitiesTypesProvider = new EntityTypesProvider();
            // Entity types from the provider become id and caption pairs for the selection list.
            List<KeyValuePair<int, string>> entitiesTypes = entitiesTypesProvider.GetAll().Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();

            // The pair with key -1 is inserted at index 0 so the list opens with the unfiltered
            // choice, which is also the default Value below.
            KeyValuePair<int, string> invoiceEntities = new KeyValuePair<int, string>(-1, Language.Translate(33022));
            entitiesTypes.Insert(0, invoiceEntities);

            _entityType = new ReportParameterList<int>()
            {
                Name = "EntityType",
                Caption = Language.Translate(33023),
                ValueList = entitiesTypes,
                ParamHolder = "@p_entityType",
                Value = -1,
                Dynamic = false,
                ShowOnWidget = true
            };

            // _orderBy has no ParamHolder because its value never reaches SQL as a parameter;
            // GetQuery turns it into ORDER BY text. The default of 2 sorts by Total descending.
            _orderBy = new ReportParameterList<int>
            {
                Caption = Language.Translate(33027)
            };
            this._orderBy.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33025)));
            this._orderBy.ValueList.Add(new KeyValuePair<int, string>(1, Language.Translate(33028)));
            this._orderBy.ValueList.Add(new KeyValuePair<int, string>(2, Language.Translate(33029)));
            this._orderBy.Description = Language.Translate(33030);
            this._orderBy.Value = 2;
            this._orderBy.Name = "OrderBy";
            this._orderBy.ShowOnWidget = true;
            // A new sort choice reruns the whole query rather than reordering the loaded rows.
            this._orderBy.SelectionChanged += (a, c) =>
            {
                Refresh();
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33031)) { Parameters = new List<ReportParameter>() { _entityType, _orderBy, } });            

            // Defaults to today's date with no time part; GetQuery uses it both as a literal date
            // and through @p_finalDate.
            _finalDate = new ReportParameter<Date>()
            {
                Name = "FinalDate",
                Value = DateTime.Now.Date,
                Caption = Language.Translate(37914),
                ParamHolder = "@p_finalDate",
                ShowOnWidget = true
            };

            // The default limits of 30, 60 and 90 days pass ValidateIntervals. Each caption uses
            // the same translation with the bucket number passed in.
            _interval1 = new ReportParameter<int>()
            {
                Name = "Interval1",
                Caption = Language.Translate(42939, new[] { "1"}),
                Value = 30,
                ParamHolder = "@p_interval1",
                ShowOnWidget = true
            };

            _interval2 = new ReportParameter<int>()
            {
                Name = "Interval2",
                Caption = Language.Translate(42939, new[] { "2" }),
                Value = 60,
                ParamHolder = "@p_interval2",
                ShowOnWidget = true
            };

            _interval3 = new ReportParameter<int>()
            {
                Name = "Interval3",
                Caption = Language.Translate(42939, new[] { "3" }),
                Value = 90,
                ParamHolder = "@p_interval3",
                ShowOnWidget = true
            };

            this.ParameterGroups.Add(new ReportParameterGroup("Intervalos") { Parameters = new List<ReportParameter>() { _interval1, _interval2, _interval3 } });
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33549)) { Parameters = new List<ReportParameter>() { _finalDate } });
        }

        /// <summary>
        /// Menu handler that opens a receipt document for the selected row's entity. It returns
        /// without action when nothing is selected, when the row is not a CustomerAgeBalanceData,
        /// when its Entity was not resolved, or when the entity is neither customer nor supplier.
        /// </summary>
        private void IssueReceipt(CommandParameter parameter)
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            CustomerAgeBalanceData customerBalanceData = this.SelectedItem as CustomerAgeBalanceData;

            if (customerBalanceData == null)
            {
                return;
            }

            if (customerBalanceData.Entity == null)
            {
                return;
            }

            if (!customerBalanceData.Entity.IsSuplier && !customerBalanceData.Entity.IsCustomer)
            {
                return;
            }

            Type controllerType;

            // Looks up the view service for ReceiptDocument; controllerType receives the type to
            // instantiate, and nothing happens if no service is found.
            var controller = RalnoRa.Framework.Services.ViewFactoryService.GetServiceFromEntity(typeof(ReceiptDocument), out controllerType);

            if (controller != null)
            {
                // The document gets a type code, the entity and an empty identifier list. A
                // customer gets "RE", so an entity that is both customer and supplier also gets
                // "RE"; a supplier only gets "PF".
                ViewModelBase document = (ViewModelBase)Activator.CreateInstance(controllerType, new object[] { customerBalanceData.Entity.IsCustomer ? "RE" : (customerBalanceData.Entity.IsSuplier ? "PF" : null), customerBalanceData.Entity, new List<DocumentIdentifier>()
                        });

                // An existing view with the same ViewId is shown with the new document instead of
                // a second view being created.
                if (!controller.ViewManager.ViewExists(document.ViewId))
                {
                    controller.CreateOrAppendView(document).Show();
                }
                else
                {
                    controller.ViewManager.ShowView(document.ViewId, document);
                }
            }
        }

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        public override string Name => Language.Translate(31208);

        /// <summary>
        /// Returns the current list object; Refresh swaps in a new list instead of changing this
        /// one.
        /// </summary>
        public override IList Values => this._values;        

        /// <summary>
        /// Refreshes the values  from database
        /// </summary>
        public override void Refresh()
        {
            // Invalid limits stop the refresh with an error message and leave the current rows in
            // place. For example, 30/60/90 passes, while 30/30/90 fails because interval2 must
            // exceed interval1.
            if (!ValidateIntervals())
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(42942), Language.Translate(42944));
                return;
            }

            // The customer bounds are passed through ParamValue. In the query, both bounds and
            // each key are left-padded with '#' to 25 characters, so shorter numeric keys sort
            // first: "7" becomes 24 '#' plus 7, which is below 23 '#' plus 12 because '#' sorts
            // before digits.
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;            

            // The SQL is rebuilt on every refresh, so the entity type, sort order and literal
            // final date reflect the current parameter values.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            // A null table keeps the previous rows, but ReportRefreshed is still raised.
            if (dataTable != null)
            {
                // The cast succeeds because GetValuesFromDataTable builds and returns a
                // List<CustomerAgeBalanceData>.
                this._values = this.GetValuesFromDataTable(dataTable) as List<CustomerAgeBalanceData>;
            }
            ReportRefreshed?.Invoke(this, EventArgs.Empty);            
        }

        /// <summary>
        /// Requires positive, strictly increasing limits so that each overdue bucket in the SQL
        /// covers a non-empty range of days.
        /// </summary>
        private bool ValidateIntervals()
        {
            if (_interval1.Value <= 0) return false;
            if (_interval2.Value <= _interval1.Value) return false;
            if (_interval3.Value <= _interval2.Value) return false;

            return true;
        }

        public override Type ValuesType => typeof(CustomerAgeBalanceData);            

        /// <summary>
        /// Gets the SQL query to retrieve the data from database
        /// </summary>
        /// <returns>An SQL Query string</returns>
        public override ReportQuery GetQuery()
        {
            // Each document is bucketed by DATEDIFF(final date, ExpirationDate), the days overdue
            // at the final date. A negative value goes to Period0 (Unexpired) and 0..interval1 to
            // Period1; then (interval1, interval2] goes to Period2, (interval2, interval3] to
            // Period3 and anything above interval3 to Period4. With limits of 30/60/90, a document
            // due 45 days before the final date lands in Period2. C amounts are negated and D
            // amounts kept. HAVING drops entities whose rounded sum is zero. Expired adds Period1
            // to Period4, and Total also adds Period0.
            ReportQuery reportQuery = new ReportQuery()
            {
                Sql = string.Format(@"SELECT 
                         view1.EntityKeyId as ID, 
                         cust.name as EntityDescription, 
                         cust.Vat AS EntityVat, 
                         cust.SalesMan AS EntitySalesMan,
                         round((Period1 + Period2 + Period3 + Period4),2) as Expired, 
                         Period0 as Unexpired, 
                         Period1, 
                         Period2, 
                         Period3, 
                         Period4, 
                         Period0 + Period1 + Period2 + Period3 + Period4 as Total,
                         InvoicedTotal                         
                         FROM 
                        (SELECT  
                        	view1.EntityKeyId,                         	
                        	SUM(CASE 
                        		WHEN
                        			Type = 'C'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) < 0 
                        		THEN 
                        			round((View1.Total * (- 1)), 2) 
                        		WHEN 
                        			Type = 'D'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) < 0 
                        		THEN 
                        			round(View1.Total, 2)
                        		ELSE 0.000000
                        	END) AS Period0,
                        	SUM(CASE
                        		WHEN
                        			Type = 'C'
                        					AND DATEDIFF(DATE('{0}'), ExpirationDate) >= 0 
                        			AND DATEDIFF(DATE('{0}'), ExpirationDate) <= @p_interval1 
                        		THEN
                        			round((View1.Total * (- 1)), 2) 
                        		WHEN 
                        			Type = 'D' 
                        					AND DATEDIFF(DATE('{0}'), ExpirationDate) >= 0 
                        			AND DATEDIFF(DATE('{0}'), ExpirationDate) <= @p_interval1 
                        		THEN 
                        			round(View1.Total, 2) 
                        		ELSE 0.000000 
                        	END) AS Period1,
                        	SUM(CASE 
                        		WHEN 
                        			Type = 'C'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) > @p_interval1 
                        			AND DATEDIFF(DATE('{0}'), ExpirationDate) <= @p_interval2 
                        		THEN 
                        			round((View1.Total * (- 1)), 2)
                        		WHEN 
                        			Type = 'D' 
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) > @p_interval1 
                        			AND DATEDIFF(DATE('{0}'), ExpirationDate) <= @p_interval2 
                        		THEN 
                        			round(View1.Total, 2) 
                        		ELSE 0.000000 
                        	END) AS Period2, 
                        	SUM(CASE 
                        		WHEN 
                        			Type = 'C'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) > @p_interval2
                        			AND DATEDIFF(DATE('{0}'), ExpirationDate) <= @p_interval3
                        		THEN
                        			round((View1.Total * (- 1)), 2)
                        		WHEN
                        			Type = 'D'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) > @p_interval2
                        			AND DATEDIFF(DATE('{0}'), ExpirationDate) <= @p_interval3
                        		THEN
                        			round(View1.Total, 2)
                        		ELSE 0.000000
                        	END) AS Period3,
                        	SUM(CASE
                        		WHEN
                        			Type = 'C'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) > @p_interval3
                        		THEN
                        			round((View1.Total * (- 1)), 2)
                        		WHEN
                        			Type = 'D'
                        				AND DATEDIFF(DATE('{0}'), ExpirationDate) > @p_interval3
                        		THEN
                        			round(View1.Total, 2)
                        		ELSE 0.00
                        	END) AS Period4,
                            SUM(CASE
                                WHEN Type = 'C' THEN ROUND((View1.Total * (- 1)), 2)
                                WHEN Type = 'D' THEN ROUND((View1.Total), 2)
                                ELSE 0.00
                            END) AS Total,
                            SUM(CASE
                                WHEN Type = 'C' THEN ROUND((View1.InvoicedTotal * (- 1)), 2)
                                WHEN Type = 'D' THEN ROUND((View1.InvoicedTotal), 2)
                                ELSE 0.00
                            END) AS InvoicedTotal
                        FROM
                        	( 
                        	SELECT
                        		CustomerKeyId as EntityKeyId,
                        		CustomerName as EntityDescription,                        	
                        		CASE
                                    WHEN (xdt.InvoiceType='RE' OR xdt.InvoiceType='PF') AND ca.MovementType = 1 THEN ca.Total - IFNULL(rb.NetAmount, 0)
                                    WHEN (xdt.InvoiceType='RE' OR xdt.InvoiceType='PF') AND ca.MovementType <> 1 THEN 0
                                    WHEN dh.Id is not null THEN ca.Total - IFNULL(rb.NetAmount, 0)
                        		    WHEN dh.Id is null AND ca.InternalNumber <> 0 THEN ca.Total
                                    ELSE 0.000000
                                END as Total,
                        		ca.DocumentTypeId,
                        		RegisterDate,
                        		ExpirationDate,
                        		Type,
                                dh.total as InvoicedTotal
                        	FROM
                        		(SELECT 
							        CustomerKeyId,
							        CustomerName,
                                    DocumentTypeId,
                                    SerieId,
                                    DocNumber,
                                    MovementType,
                                    RegisterDate,
                                    ExpirationDate,
                                    InternalNumber,
                                    ABS(Sum(CASE
							        		    WHEN Type = 'C' THEN Total
							        		    ELSE - Total
							        	    END)) AS Total,
							        CASE
                                        WHEN
                                            SUM(CASE
                                                    WHEN Type = 'C' THEN Total
                                                    ELSE - Total
                                                END) < 0
                                        THEN 'D'
                                        ELSE 'C'
                                    END AS Type
                                 FROM CheckingAccountCustomers
                                 GROUP BY DocumentTypeId, SerieId, DocNumber, MovementType) AS ca
                           LEFT JOIN xconfigdocumentstypes as xdt ON xdt.id = ca.documenttypeid      
                           LEFT JOIN documentsheaders AS dh ON ca.DocNumber = dh.Number
                                    AND ca.DocumentTypeId = dh.DocumentTypeId
                                    AND ca.SerieId = dh.SerieId
                            LEFT JOIN (
                                SELECT 
                                        receiptsbodys.DocumentTypeId AS DocumentTypeId,
                                        receiptsbodys.Serieid AS Serieid,
                                        receiptsbodys.Number AS Number,
                                        SUM(ABS(receiptsbodys.NetAmount)) AS NetAmount
                                    FROM
                                        ReceiptsHeaders
                                    LEFT JOIN ReceiptsBodys ON receiptsheaders.Guid = receiptsbodys.DocumentGuid
                                    WHERE
                                        receiptsheaders.Deleted = 0 and
                                        DATE(receiptsheaders.CreationDate) <= {1}
                                    GROUP BY receiptsbodys.DocumentTypeId , receiptsbodys.SerieId , receiptsbodys.Number
                                ) AS rb ON dh.DocumentTypeId = rb.DocumentTypeId
                                    AND dh.SerieId = rb.SerieId
                                    AND dh.Number = rb.Number
                            WHERE DATE(ca.RegisterDate) <= {1}<<DOCCONDITION>>
                        ) AS View1 GROUP BY View1.EntityKeyId Having round(Total,2) <> 0  ) as View1  LEFT JOIN Entities as cust
                                ON cust.KeyId = View1.EntityKeyId <<ENTITYTYPECONDITION>> {2} ORDER BY <<ORDER>>; ", _finalDate.Value.ToString("yyyy-MM-dd"),_finalDate.ParamHolder, ReportQuery.WHERE_CLAUSE),
                WhereClause = " WHERE View1.EntityKeyId <> '0' " +
                " AND LPAD(View1.EntityKeyId,25,'#') >= LPAD(" + this._initialCustomer.ParamHolder + ",25,'#') " +
                " AND LPAD(View1.EntityKeyId,25,'#') <= LPAD(" + this._finalCustomer.ParamHolder + ",25,'#')",
                DataTableName = "CustomerAgeBalanceReport"
            };

            // Entity type -1 removes both markers, so every entity and document type counts. Any
            // other type joins EntitiesTypes on the chosen id through @p_entityType. Types 0 and 1
            // also keep only documents configured for that side: document type 0, or RE, or CC
            // with default entity type 0, and likewise 1 with PF. Other types add no document
            // filter.
            if (this._entityType.Value == -1)
            {
                reportQuery.Sql = reportQuery.Sql.Replace("<<ENTITYTYPECONDITION>>", string.Empty);
                reportQuery.Sql = reportQuery.Sql.Replace("<<DOCCONDITION>>", string.Empty);
            }
            else
            {
                reportQuery.Sql = reportQuery.Sql.Replace("<<ENTITYTYPECONDITION>>", "INNER join EntitiesTypes ON view1.EntityKeyId = EntitiesTypes.EntityKeyId AND EntitiesTypes.EntityTypeId = " + this._entityType.ParamHolder + " ");
                if (this._entityType.Value == 0)
                {
                    reportQuery.Sql = reportQuery.Sql.Replace("<<DOCCONDITION>>", " AND (xdt.DocumentType = 0 OR xdt.invoicetype='RE'  OR (xdt.invoicetype='CC' AND xdt.defaultentitytype=0)) ");
                }
                else if (this._entityType.Value == 1)
                {
                    reportQuery.Sql = reportQuery.Sql.Replace("<<DOCCONDITION>>", " AND (xdt.DocumentType = 1 OR xdt.invoicetype='PF'  OR (xdt.invoicetype='CC' AND xdt.defaultentitytype=1)) ");
                }
                else
                {
                    reportQuery.Sql = reportQuery.Sql.Replace("<<DOCCONDITION>>", string.Empty);
                }
            }

            // Sort 0 orders by entity key, cast to a signed number when the global sort
            // configuration asks for numeric keys. Sort 1 orders by balance ascending; 2 and any
            // other value order it descending.
            if (this._orderBy.Value == 0)
            {
                if (GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber)
                {
                    reportQuery.Sql = reportQuery.Sql.Replace("<<ORDER>>", "cast(View1.EntityKeyid as signed)");
                }
                else
                {
                    reportQuery.Sql = reportQuery.Sql.Replace("<<ORDER>>", "View1.EntityKeyid");
                }
            }
            else if (this._orderBy.Value == 1)
            {
                reportQuery.Sql = reportQuery.Sql.Replace("<<ORDER>>", "Total ASC");
            }
            else
            {
                reportQuery.Sql = reportQuery.Sql.Replace("<<ORDER>>", "Total DESC");
            }

            return reportQuery;
        }

        public override ObservableCollection<Column> Columns => this._columns;

        /// <summary>
        /// Maps each row by column position, which must match the SELECT order in GetQuery: 0 key,
        /// 1 name, 2 VAT, 3 salesman, 4 Expired, 5 Unexpired, 6-9 Period1-4, 10 Total, 11
        /// InvoicedTotal. A null cell leaves the property at its default.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<CustomerAgeBalanceData> values = new List<CustomerAgeBalanceData>(dataTable.Rows.Count);
            this._customerAgeBalanceSummary = new CustomerAgeBalanceSummary();
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    CustomerAgeBalanceData customerAgeBalanceData = new CustomerAgeBalanceData();

                    if (!row.IsNull(0))
                    {
                        customerAgeBalanceData.KeyId = row[0].ToString();
                    }
                    if (!row.IsNull(1))
                    {
                        customerAgeBalanceData.EntityDescription = row[1].ToString();
                    }
                    if (!row.IsNull(2))
                    {
                        customerAgeBalanceData.EntityVat = row[2].ToString();
                    }
                    if (!row.IsNull(3))
                    {
                        // These are converting casts, so any numeric column type the provider
                        // returns is accepted.
                        customerAgeBalanceData.EntitySalesman = Convert.ToInt32(row[3]);
                    }
                    if (!row.IsNull(4))
                    {
                        customerAgeBalanceData.Expired = Convert.ToDecimal(row[4]);
                    }
                    if (!row.IsNull(5))
                    {
                        customerAgeBalanceData.Unexpired = Convert.ToDecimal(row[5]);
                    }
                    if (!row.IsNull(6))
                    {
                        customerAgeBalanceData.Period1 = Convert.ToDecimal(row[6]);
                    }
                    if (!row.IsNull(7))
                    {
                        customerAgeBalanceData.Period2 = Convert.ToDecimal(row[7]);
                    }
                    if (!row.IsNull(8))
                    {
                        customerAgeBalanceData.Period3 = Convert.ToDecimal(row[8]);
                    }
                    if (!row.IsNull(9))
                    {
                        customerAgeBalanceData.Period4 = Convert.ToDecimal(row[9]);
                    }
                    if (!row.IsNull(10))
                    {
                        customerAgeBalanceData.Total = Convert.ToDecimal(row[10]);
                    }
                    if (!row.IsNull(11))
                    {
                        customerAgeBalanceData.InvoicedTotal = Convert.ToDecimal(row[11]);
                    }

                    // The paid amount is derived rather than queried: an InvoicedTotal of 1000
                    // with an open Total of 250 gives a PaidTotal of 750.
                    customerAgeBalanceData.PaidTotal = customerAgeBalanceData.InvoicedTotal - customerAgeBalanceData.Total;

                    // Entity stays unset when the key is not in the global dictionary, and
                    // IssueReceipt then does nothing for that row.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(customerAgeBalanceData.KeyId))
                    {
                        customerAgeBalanceData.Entity = GlobalVars.GlobalDictionaryEntities[customerAgeBalanceData.KeyId];
                    }

                    // The summary adds up the per-row period values, so its sums match the visible
                    // columns; Balance adds Total, which includes Unexpired.
                    this._customerAgeBalanceSummary.Due0To30Days += customerAgeBalanceData.Period1;
                    this._customerAgeBalanceSummary.Due30To60Days += customerAgeBalanceData.Period2;
                    this._customerAgeBalanceSummary.Due60To90Days += customerAgeBalanceData.Period3;
                    this._customerAgeBalanceSummary.DueMore90Days += customerAgeBalanceData.Period4;
                    _customerAgeBalanceSummary.Unexpired += customerAgeBalanceData.Unexpired;
                    _customerAgeBalanceSummary.Balance += customerAgeBalanceData.Total;                    

                    values.Add(customerAgeBalanceData);
                }
                // The interval limits are stored on the summary before TranslateColunms reads its
                // holder values for the captions.
                _customerAgeBalanceSummary.Interval1 = _interval1.Value;
                _customerAgeBalanceSummary.Interval2 = _interval2.Value;
                _customerAgeBalanceSummary.Interval3 = _interval3.Value;
                TranslateColunms();
            }
            catch (Exception)
            {
            }
            // If an exception occurs during mapping, it ends the loop, and the rows added before
            // it are still returned. With no rows there is no summary, so ReportSummaryData is
            // null for an empty report.
            if (values.Count == 0)
            {
                _customerAgeBalanceSummary = null;
            }
            return values;
        }

        public override void SetValues(IList values)
        {
            // Replaces the rows without rebuilding the summary or the column captions.
            _values = values as List<CustomerAgeBalanceData>;            
        }

        public override string ReportGuid => "F83C851F-99E9-4B15-885A-6A8749D30D5D";

        public override object ReportSummaryData => this._customerAgeBalanceSummary;

        public override bool HasMenuOptions => true;

        /// <summary>
        /// Adds one menu button for the given view, wired to IssueReceipt; that handler does not
        /// read the empty CommandParameter.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup group = new MenuGroup("PendingReportOptions", Language.Translate(4185));
            group.AppendMenuButton(viewId, "ReceiptDocument", Language.Translate(38672), new CommandParameter(""), "16x16/RE.png", "32x32/RE.png", this.IssueReceipt);
            return group;
        }
    }
}
