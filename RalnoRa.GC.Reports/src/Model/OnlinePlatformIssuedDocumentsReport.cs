/*
 * Builds a sales-document report limited to documents that have a DocumentsReferences row with
 * RelationType 19, showing the reference Tag as the platform. The constructor sets up the
 * parameter groups and columns. Refresh copies the chosen parameter values into their ParamValue
 * slots, runs the SQL that GetQuery assembles from those same parameters, and has
 * GetValuesFromDataTable turn each returned row into a report data object. It then raises
 * ReportRefreshed. The resulting _values list is shared by the Values property, SetValues and the
 * bulk-print menu command, which sends one identifier per row to GlobalVars.OnBulkPrintRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using MySqlConnector;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The ReportDataType attribute names the same row type that ValuesType returns and that
    /// GetValuesFromDataTable builds.
    /// </summary>
    [ClassTranslation(43239)]
    [ReportDataType(typeof(OnlinePlatformIssuedDocumentsReportData))]
    public class OnlinePlatformIssuedDocumentsReport : ReportBase
    {
        /// <summary>
        /// Current result rows, starting empty so bulk printing does nothing before the first
        /// refresh. Refresh replaces the list only when the query returns a table, SetValues
        /// replaces it from outside, and Values and BulkPrintDocuments read it.
        /// </summary>
        private List<OnlinePlatformIssuedDocumentsReportData> _values = new List<OnlinePlatformIssuedDocumentsReportData>();

        /// <summary>
        /// Customer range bounds, bound as text and compared with DocHeader.EntityKeyId, so
        /// ordering is by string comparison in the database rather than by number.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        /// <summary>
        /// Created only when EntityTypesProvider returns more than two types, so it stays null
        /// otherwise; GetQuery and SetupParams both check for null before using it.
        /// </summary>
        private ReportParameterList<int> _entityType;
        /// <summary>
        /// Closing-user id range; the defaults 0 and 999999999 leave the user filter effectively
        /// open.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Platform choice whose key "(All)" is a sentinel that GetQuery compares as a literal to
        /// decide between any tag and one exact tag.
        /// </summary>
        private ReportParameterList<string> _platform;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Document type choice: 0 means no type filter, -1 means the fixed InvoiceType list in
        /// GetQuery, and any other value is a single DocumentTypeId.
        /// </summary>
        private ReportParameterList<int> _docs;
        private ReportParameterList<int> _series;
        /// <summary>
        /// Chooses the source header table, and through it the date column filtered on, the Deleted
        /// flag on each row and which reason column fills EmissionReason.
        /// </summary>
        private ReportParameterList<string> _headerTable;
        /// <summary>
        /// When true, GetValuesFromDataTable makes a second load of extendable fields into the
        /// mapped rows.
        /// </summary>
        private ReportParameter<bool> _includeExtraFields;

        public OnlinePlatformIssuedDocumentsReport()
        {
            // Must run first because SetupParams fills ParameterGroups, and later code addresses
            // the optional group by index 3.
            SetupParams();
            _columns = typeof(OnlinePlatformIssuedDocumentsReportData).GetColumns();
            // Extendable columns of SalesDocument are appended to the data-type columns here,
            // whatever _includeExtraFields holds; only the loading of their values depends on that
            // flag.
            typeof(SalesDocument).AppendExtendableObjectColumns(_columns);
        }

        /// <summary>
        /// Menu options are offered only while XDLicence.IsActiveProtectionExpired is false.
        /// </summary>
        public override bool HasMenuOptions => !XDLicence.IsActiveProtectionExpired;

        public override MenuGroup GetMenuOptions(string viewId)
        {
            var group = new MenuGroup("PendingReportOptions", Language.Translate(4185));
            // The button invokes BulkPrintDocuments; its CommandParameter carries an empty string,
            // which that method ignores.
            RalnoRa.GC.Reports.Utils.Extensions.AppendMenuButton(group, viewId, "bulkPrint", Language.Translate(43149), new CommandParameter(""), 
                "16x16/print.png", "32x32/print.png", BulkPrintDocuments, null, null);
            return group;
        }

        private void BulkPrintDocuments(CommandParameter obj)
        {
            // Nothing to print on a null or empty list, and the confirmation is not shown either.
            if (_values == null || _values.Count == 0)
                return;

            // Printing continues only when the user answers Yes; any other answer returns without
            // touching _values.
            var result = MessageDispatcher.Show(Language.Translate(40305), Language.Translate(32275), MessageButton.YesNo);

            if (result != MessageResult.Yes)
                return;

            // The identifiers below are read from _values only after this call.
            UpdateValuesWithVisibleData();
            // Each row becomes a DocumentIdentifier made from its DocumentTypeId, Series and
            // Number, in the same order as the list, and every identifier is tagged as a sales
            // document.
            var bulkPrint = new BulkPrintEventArgs(_values.Select(x => new DocumentIdentifier(x.DocumentTypeId, x.Series, x.Number)).ToList(), EDocumentType.SalesDocument);
            GlobalVars.OnBulkPrintRequest(this, bulkPrint);
        }

        //<summary> Method to setup each parameter in report setting like 
        //          value's holder, description, caption, default value, 
        //          value's list and dynamic reference 
        //</summary>
        //<param Text="void">Carries no parameters </param>
        //<returns Text="void">Doesn't return a value</returns>
        private void SetupParams()
        {
            _platform = new ReportParameterList<string>
            {
                Name = "Platform",
                Description = Language.Translate(43235),
                Caption = Language.Translate(43236),
                ParamHolder = "@platform",
                Value = "(All)",
                Dynamic = false
            };

            _platform.ValueList.Add(new KeyValuePair<string, string>("(All)", Language.Translate(33093)));
            // The platform choices are read once, synchronously, when the report is constructed:
            // one entry per distinct tag. A tag added later shows up only in a new report
            // instance.
            foreach (DataRow row in Db.CurrentDatabase.GetDataTable("SELECT DISTINCT Tag from DocumentsReferences WHERE RelationType = 19;").Rows)
            {
                // Null, missing and whitespace-only tags are skipped, so the list never offers an
                // empty key that would collide with nothing in the filter.
                string tag = row.IsNullOrNotExists("Tag") ? null : row["Tag"].ToString();
                if (string.IsNullOrWhiteSpace(tag))
                    continue;

                _platform.ValueList.Add(new KeyValuePair<string, string>(tag, tag));
            }

            // Default window runs from two calendar months before today up to today, for example
            // from the 10th two months ago to the 10th of the current month.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-2),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            // First group (index 0): platform and date range.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _platform, _initialDate, _finalDate }
            });

            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            // The upper customer bound defaults to 25 'Z' characters, so under string ordering it
            // sits above typical alphanumeric keys and the default range covers them.
            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            var entityTypeProvider = new EntityTypesProvider();
            var entityTypes = entityTypeProvider.GetAll();
            // With two or fewer entity types no type parameter exists, and GetQuery adds no
            // entity-type join or filter.
            if (entityTypes.Count > 2)
            {
                _entityType = new ReportParameterList<int>
                {
                    Name = "EntityType",
                    Caption = Language.Translate(31804),
                    Value = -1,
                    ParamHolder = "@p_entitytype"
                };
                // Key -1 is the "all" entry; GetQuery treats any negative value as no filter.
                _entityType.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072)));
                foreach (EntityTypes entityType in entityTypes)
                {
                    // The type with Id 1 is left out of the list, so it can be reached only
                    // through the -1 "all" choice.
                    if (entityType.Id == 1)
                        continue;
                    _entityType.ValueList.Add(new KeyValuePair<int, string>(entityType.Id, entityType.Description));
                }
            }

            // Second group (index 1): customer range, plus the entity type only when it was
            // created above.
            var entityParams = new List<ReportParameter>
            {
                _initialCustomer,
                _finalCustomer
            };
            if (_entityType != null)
                entityParams.Add(_entityType);

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021)) { Parameters = entityParams });

            _initialUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };
            _finalUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            // Third group (index 2): closing-user range.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>(2) { _initialUser,_finalUser }
            });

            // Fourth group (index 3) is added empty and filled at the end of this method by index,
            // so inserting another group before it would make that assignment land on the wrong
            // group.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            var optionalParams = new List<ReportParameter>(1);

            _docs = new ReportParameterList<int>();
            _docs.Name = "DocumentTypeId";
            _docs.Caption = Language.Translate(33071);
            // Key 0 stands for every document type and key -1 for the InvoiceType subset that
            // GetQuery spells out.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(37812)));

            // Only configured types whose DocumentType equals the sales-document enum value are
            // offered.
            foreach (var d in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                if (d.DocumentType == (int)EDocumentType.SalesDocument)
                    _docs.ValueList.Add(new KeyValuePair<int, string>(d.Id, d.Description));
            }
            _docs.Value = 0; // All documents

            _docs.ParamHolder = "@docTypeId";

            // Series uses 0 for "all". Every configured series is listed, whatever its document
            // type.
            _series = new ReportParameterList<int>();
            _series.Name = "SerieId";
            _series.Caption = Language.Translate(37875);
            _series.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
            _series.ParamHolder = "@serieId";

            foreach (XConfigDocumentsSeriesBE serie in GlobalVars.GlobalListXConfigDocumentsSeries)
            {
                _series.ValueList.Add(new KeyValuePair<int, string>(serie.Id, serie.Description));
            }

            optionalParams.Add(_docs);
            optionalParams.Add(_series);

            // This parameter gets no Name or ParamHolder. Its value is never bound; GetQuery turns
            // it into table and column names through comparisons that allow only the two listed
            // keys.
            _headerTable = new ReportParameterList<string>();

            _headerTable.ValueList.Add(new KeyValuePair<string, string>("documentsheaders", Language.Translate(43132)));
            _headerTable.ValueList.Add(new KeyValuePair<string, string>("docheaderscanceled", Language.Translate(43133)));
            _headerTable.Value = "documentsheaders";
            optionalParams.Add(_headerTable);


            // This parameter has no ParamHolder either; only GetValuesFromDataTable reads it.
            _includeExtraFields = new ReportParameter<bool>
            {
                Name = "IncludeExtraFields",
                Caption = Language.Translate(39133),
                Value = false
            };
            optionalParams.Add(_includeExtraFields);

            // Replaces the parameter list of the empty group added earlier, giving it document
            // type, series, header table and extra fields.
            ParameterGroups[3].Parameters = optionalParams;
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        //Report's name
        public override string Name => Language.Translate(43239);

        //Matrix for the retrieved query
        public override IList Values => _values;
        //New data's type rather than simple "Values"
        public override Type ValuesType => typeof(OnlinePlatformIssuedDocumentsReportData);

        public override ObservableCollection<Column> Columns => _columns;

        //<summary> Method to refresh report parameter values,data and update report screen </summary>
        //<param Text="void">Carries no parameters </param>
        //<returns Text="void">Doesn't return a value</returns>

        public override void Refresh()
        {
            // Only the parameters whose ParamValue is assigned here get their current Value copied
            // before the query runs. Dates are formatted as year-month-day with dashes, for
            // example the fifth of March becomes year-03-05.
            _platform.ParamValue = _platform.Value;
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            // User ids are bound as their decimal text, so the default 999999999 becomes the
            // string "999999999".
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";

            // The groups are passed along with the query, whose SQL refers to parameters only by
            // their ParamHolder names.
            DataTable table = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // If the provider returns null, the previous _values stay in place, but
            // ReportRefreshed is still raised.
            if (table != null)
            {
                // The cast relies on GetValuesFromDataTable returning a List of this data type,
                // which the override below does.
                _values = (List<OnlinePlatformIssuedDocumentsReportData>)GetValuesFromDataTable(table);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // With no platform chosen, any non-null tag passes. This makes the LEFT JOIN to
            // DocumentsReferences keep only headers that have a RelationType 19 reference.
            string platformFilter = "docRef.Tag IS NOT NULL";

            // A specific platform is compared through its placeholder, never by inlining the tag
            // text.
            if (_platform.Value != "(All)")
            {
                platformFilter = "docRef.Tag = " + _platform.ParamHolder;
            }

            // An empty string that stands for "no entity-type condition" in both branches below.
            const string dueOperator = "";
            int requiredValue;

            string serieFilter = "";
            // Series 0 adds no condition; any other id filters on DocHeader.SerieId through the
            // placeholder.
            if (_series.Value != 0)
            {
                serieFilter = " and DocHeader.SerieId = " + _series.ParamHolder + " ";
            }

            string docFilter = "";
            // -1 limits results to the listed InvoiceType codes; 0 falls through with no type
            // condition.
            if (_docs.Value == -1)
            {
                docFilter = " and doctype.InvoiceType IN ('FT','FS','VD','FR','NC','ND')";
            }
            else if (_docs.Value != 0)
            {
                docFilter = " and DocHeader.DocumentTypeId = " + _docs.ParamHolder + " ";
            }

            string docTypeCheck = " and doctype.DocumentType = ";
            requiredValue = (int)EDocumentType.SalesDocument;
            // Always appended, so every row's document type has DocumentType equal to the
            // SalesDocument enum value, which is embedded as a number in the SQL text.
            string docTypeFilter = docTypeCheck + requiredValue.ToString() + " ";

            string nameFilter;
            string entityTypeJoin = "";

            // A negative entity type (the -1 "all" entry) adds nothing. Any other value joins
            // EntitiesTypes and keeps only entities linked to that type id.
            if (_entityType != null)
            {
                if (_entityType.Value < 0)
                {
                    nameFilter = dueOperator;
                }
                else
                {
                    entityTypeJoin = " left join EntitiesTypes on EntitiesTypes.EntityKeyId = Entity.KeyId ";
                    nameFilter = " and EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder + " ";
                }
            }
            else
            {
                nameFilter = dueOperator;
            }

            // Cancelled headers are filtered by CreationDate and issued ones by CloseDate. Any
            // value other than "docheaderscanceled" falls back to documentsheaders, so only two
            // fixed table names can reach the SQL.
            var secondDatefilter = _headerTable.Value == "docheaderscanceled" ? "CreationDate" : "CloseDate";
            var headerTableName = _headerTable.Value == "docheaderscanceled" ? "docheaderscanceled" : "documentsheaders";

            // Amounts are negated when CashierFlow is 2: a Total of 120 is returned as -120, and
            // TotalGrossAmount with Total 100 and TotalDiscounts 20 becomes -120. A header with
            // several RelationType 19 references appears once per reference, and rows come back in
            // ascending CreationDate order. Sql holds ReportQuery.WHERE_CLAUSE between the joins
            // and the ORDER BY, and the filters are built separately in WhereClause.
            var query = new ReportQuery()
            {
                Sql = @"select 
                            docRef.Tag AS Platform,
                        	DocHeader.Id as DocumentId,
                            DocHeader.Terminal as Terminal,
                            DocHeader.Session as Session,
                            DocHeader.Shift as Shift,
                            DocHeader.SerieId as Series,
                            DocHeader.Number as Number,
                            DocHeader.TotalCustomers as TotalCustomers,
                            DocHeader.OsDate as OsDate,
                            DocHeader.CreationDate as CreationDate,
                            DocHeader.CreationUserId as CreationUserId,
                            DocHeader.CloseUserId as CloseUserId,
                            DocHeader.CloseDate as CloseDate,
                            DocHeader.EntityKeyId as EntityKeyId,
                            DocHeader.EntityDescription as EntityDescription,
                            DocHeader.EntityAddress as EntityAddress,
                            DocHeader.EntityPostalCode as EntityPostalCode,
                            DocHeader.entitycity as EntityCity,
                            DocHeader.entitystate as EntityState,
                            DocHeader.EntityVat as EntityVat,
                            DocHeader.CurrencyId as CurrencyId,
                            DocHeader.CurrencyRate as CurrencyRate,
                            DocHeader.Discount as Discount,
                            DocHeader.DiscountValue as DiscountValue,
                            DocHeader.RoundValue as RoundValue,
                            CASE
                    	        WHEN DocHeader.CashierFlow = 2 THEN - DocHeader.Total
                    	        ELSE DocHeader.Total
                    	    END as Total,
                            DocHeader.TotalDiscounts as TotalDiscounts,
                            DocHeader.TotalHoldingTaxes as TotalHoldingTaxes,
                            CASE
                    	        WHEN DocHeader.CashierFlow = 2 THEN - DocHeader.TotalNetAmount
                    	        ELSE DocHeader.TotalNetAmount
                    	    END as TotalNetAmount,
                            CASE
                    	        WHEN DocHeader.CashierFlow = 2 THEN - DocHeader.TotalTaxAmount
                    	        ELSE DocHeader.TotalTaxAmount
                    	    END as TotalTaxAmount,
                            DocHeader.PaymentType as PaymentType,
                            DocHeader.DocumentTypeId as DocumentTypeId,
                            DocHeader.Obs as Observation,
                            DocHeader.IdShop as IdShop,
                            DocHeader.DueDate as DueDate,
                            DocHeader.LoadPlaceDate as LoadPlaceDate,
                            DocHeader.UnloadPlaceDate as UnloadPlaceDate,
                            DocHeader.LoadPlaceDescription as LoadPlaceDescription,
                            DocHeader.UnloadPlaceDescription as UnloadPlaceDescription,
                            DocHeader.CarrierDescription as CarrierDescription,
                            DocHeader.HoldingTaxValue as HoldingTaxValue,
                            DocHeader.DueValue as DueValue,
                            DocHeader.ATDocCodeID as ATDocCodeID,
                            DocHeader.NumberCopies as NumberCopies,
                            DocHeader.PaymentModeId as PaymentModeId,
                            DocHeader.Guid as Guid,
                            DocHeader.HasTaxIncludedPrices as HasTaxIncludedPrices,
                            DocHeader.DiscountPercent1 as DiscountPercent1,
                            DocHeader.DiscountPercent2 as DiscountPercent2,
                            DocHeader.DiscountPercent3 as DiscountPercent3,
                            DocHeader.LineDiscountAmount as LineDiscountAmount,
                            DocHeader.PaidAmount as PaidAmount,
                            DocHeader.EntityAddressId as EntityAddressId,
                            DocHeader.EntityCountry as EntityCountry,
                            DocHeader.CashierFlow as CashierFlow,
                            DocHeader.InvoiceType as InvoiceType,
                            DocHeader.DocumentKeyId as DocumentKeyId,
                            DocHeader.ExtraDocReference as ExtraDocReference,
                            DocHeader.StatusReason as StatusReason,
                            DocHeader.EmissionReason as EmissionReason,
                            doctype.EntityType as DocTypeEntityType,
                            doctype.Description as DocTypeDescription,
                            doctype.KeyId as DocTypeKeyId,
                            doctype.DocumentType as DocTypeDocumentType,
                            doctype.StockBehaviour as DocTypeStockBehaviour,
                            Entity.EntityType as EntityType,
                            Entity.Name as EntityName,
                            Entity.SalesMan as EntitySalesMan,
                            Entity.SalesZoneId as SalesZoneId,
                            CreationUser.Name as CreationUserName, 
                            CloseUser.Name as CloseUserName,
                            PaymentTypes.Description as PaymentTypeDescription,
                            if(saleszone.Description is null, 'Sem Zona',saleszone.Description) as SalesZoneName,
                            CASE
                    	        WHEN DocHeader.CashierFlow = 2 THEN -(DocHeader.Total + DocHeader.TotalDiscounts)
                                ELSE DocHeader.Total + DocHeader.TotalDiscounts
                    	    END as TotalGrossAmount,
                            DocHeaderED.Status AS ExtraDataStatus
                        from
                        	" + headerTableName + @" as DocHeader
                                left join
                        	DocumentsHeadersExtraData as DocHeaderED on DocHeaderED.Guid = DocHeader.Guid
                        		inner join
                        	XConfigDocumentsTypes as doctype on doctype.Id = DocHeader.DocumentTypeId
                        		left join
                        	entities as Entity on Entity.KeyId = DocHeader.EntityKeyId
                        		left join
                        	Users as CreationUser on CreationUser.Id = DocHeader.CreationUserId
                        		left join
                        	Users as CloseUser on CloseUser.Id = DocHeader.CloseUserId
                        		left join
                        	XConfigPaymentTypes as PaymentTypes on PaymentTypes.Id = DocHeader.PaymentType
                        		left join
                        	SalesZone on SalesZone.Id = Entity.SalesZoneId 

                                LEFT JOIN
                            DocumentsReferences AS docRef ON docRef.DestinationDocumentGuid = DocHeader.Guid AND docRef.RelationType = 19 " + entityTypeJoin + ReportQuery.WHERE_CLAUSE + @" order by DocHeader.CreationDate asc;",
                /*Note that, when passing column names, we should use the alias specified in 
						  the script, rather than the original column name*/
                WhereClause = @"where
                                    " + platformFilter + @"
                                        and
                                    DocHeader." + secondDatefilter + @" >= date(" + _initialDate.ParamHolder + @") and date(DocHeader." + secondDatefilter + @") <= date(" + _finalDate.ParamHolder + @")
                                    	and
                                    DocHeader.EntityKeyId >= " + _initialCustomer.ParamHolder + " and DocHeader.EntityKeyId <= " + _finalCustomer.ParamHolder + @"
                                    	and
                                    DocHeader.CloseUserId >= " + _initialUser.ParamHolder + " and DocHeader.CloseUserId <= " + _finalUser.ParamHolder + serieFilter + docFilter + docTypeFilter + nameFilter,
						DataTableName = "IssuedSalesReport"
            };

            // The lower date bound compares the raw column with date(), while the upper bound
            // truncates the column first. As a result, a document at 18:00 on the final day still
            // matches. Rows with a null CloseUserId fail the user range in SQL and are dropped.
            return query;
        }




        /// <summary>
        /// Maps each DataRow to a report data object column by column. A null column is skipped, so
        /// its property keeps whatever value a new object has. Extra fields are optionally loaded
        /// once all rows have been mapped.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<OnlinePlatformIssuedDocumentsReportData> values = new List<OnlinePlatformIssuedDocumentsReportData>();

            //Populate result list
            try
            {
                // Rows are read by index, and output order matches the query's CreationDate
                // ordering.
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    OnlinePlatformIssuedDocumentsReportData reportData;
                    if (dataTable != null)
                    {
                        DataRow row = dataTable.Rows[i];
                        reportData = new OnlinePlatformIssuedDocumentsReportData();

                        if (!row.IsNull("Platform"))
                        {
                            reportData.Platform = row["Platform"].ToString();
                        }

                        //Populate ReportData
                        if (!row.IsNull("DocTypeKeyId"))
                        {
                            reportData.TypeKeyId = row["DocTypeKeyId"].ToString();
                        }

                        if (!row.IsNull("DocTypeDescription"))
                        {
                            reportData.TypeDescription = row["DocTypeDescription"].ToString();
                        }

                        if (!row.IsNull("Number"))
                        {
                            // Convert.ToInt32 throws on values outside the Int32 range; because of
                            // the rethrow below, one bad row aborts the whole mapping.
                            reportData.Number = Convert.ToInt32(row["Number"]);
                        }

                        if (!row.IsNull("Series"))
                        {
                            reportData.Series = Convert.ToInt32(row["Series"]);
                        }

                        if (!row.IsNull("Terminal"))
                        {
                            reportData.Terminal = Convert.ToInt32(row["Terminal"]);
                        }

                        if (!row.IsNull("Shift"))
                        {
                            reportData.Shift = Convert.ToInt32(row["Shift"]);
                        }

                        if (!row.IsNull("Session"))
                        {
                            reportData.Session = Convert.ToInt32(row["Session"]);
                        }

                        // Convert.ToDateTime also throws on values it cannot convert, with the
                        // same effect on the whole result.
                        if (!row.IsNull("OsDate"))
                        {
                            reportData.OsDate = Convert.ToDateTime(row["OsDate"]);
                        }

                        if (!row.IsNull("CreationDate"))
                        {
                            reportData.CreateDate = Convert.ToDateTime(row["CreationDate"]);
                        }

                        if (!row.IsNull("CreationUserId"))
                        {
                            reportData.CreationUserId = Convert.ToInt32(row["CreationUserId"]);
                        }

                        if (!row.IsNull("CreationUserName"))
                        {
                            reportData.CreationUserName = row["CreationUserName"].ToString();
                        }

                        if (!row.IsNull("CloseDate"))
                        {
                            reportData.CloseDate = Convert.ToDateTime(row["CloseDate"]);
                        }

                        if (!row.IsNull("CloseUserId"))
                        {
                            reportData.CloseUserId = Convert.ToInt32(row["CloseUserId"]);
                        }

                        if (!row.IsNull("CloseUserName"))
                        {
                            reportData.CloseUserName = row["CloseUserName"].ToString();
                        }

                        if (!row.IsNull("DueDate"))
                        {
                            reportData.DueDate = Convert.ToDateTime(row["DueDate"]);
                        }

                        if (!row.IsNull("EntityKeyId"))
                        {
                            reportData.EntityKeyId = row["EntityKeyId"].ToString();
                        }

                        if (!row.IsNull("EntityDescription"))
                        {
                            reportData.EntityDescription = row["EntityDescription"].ToString();
                        }

                        if (!row.IsNull("EntityAddress"))
                        {
                            reportData.EntityAddress = row["EntityAddress"].ToString();
                        }

                        if (!row.IsNull("EntityPostalCode"))
                        {
                            reportData.EntityPostalCode = row["EntityPostalCode"].ToString();
                        }

                        if (!row.IsNull("EntityCity"))
                        {
                            reportData.EntityCity = row["EntityCity"].ToString();
                        }

                        if (!row.IsNull("EntityState"))
                        {
                            reportData.EntityState = row["EntityState"].ToString();
                        }

                        if (!row.IsNull("EntityVat"))
                        {
                            reportData.EntityVat = row["EntityVat"].ToString();
                        }

                        // Amount columns arrive already sign-adjusted for CashierFlow 2 where the
                        // SQL applied a CASE (Total, TotalNetAmount, TotalTaxAmount,
                        // TotalGrossAmount); DiscountValue and the other amounts are taken as
                        // stored.
                        if (!row.IsNull("DiscountValue"))
                        {
                            reportData.DiscountValue = Convert.ToDecimal(row["DiscountValue"]);
                        }

                        if (!row.IsNull("TotalNetAmount"))
                        {
                            reportData.TotalNetAmount = Convert.ToDecimal(row["TotalNetAmount"]);
                        }

                        if (!row.IsNull("TotalTaxAmount"))
                        {
                            reportData.TotalTaxAmount = Convert.ToDecimal(row["TotalTaxAmount"]);
                        }

                        if (!row.IsNull("TotalDiscounts"))
                        {
                            reportData.TotalDiscounts = Convert.ToDecimal(row["TotalDiscounts"]);
                        }

                        if (!row.IsNull("TotalGrossAmount"))
                        {
                            reportData.TotalGrossAmount = Convert.ToDecimal(row["TotalGrossAmount"]);
                        }

                        if (!row.IsNull("Total"))
                        {
                            reportData.Total = Convert.ToDecimal(row["Total"]);
                        }

                        if (!row.IsNull("DiscountPercent1"))
                        {
                            reportData.DiscountPercent1 = Convert.ToDecimal(row["DiscountPercent1"]);
                        }

                        if (!row.IsNull("DiscountPercent2"))
                        {
                            reportData.DiscountPercent2 = Convert.ToDecimal(row["DiscountPercent2"]);
                        }

                        if (!row.IsNull("DiscountPercent3"))
                        {
                            reportData.DiscountPercent3 = Convert.ToDecimal(row["DiscountPercent3"]);
                        }

                        if (!row.IsNull("PaymentType"))
                        {
                            reportData.PaymentTypeId = Convert.ToInt32(row["PaymentType"]);
                        }

                        if (!row.IsNull("PaymentTypeDescription"))
                        {
                            reportData.PaymentTypeDescription = row["PaymentTypeDescription"].ToString();
                        }

                        if (!row.IsNull("Observation"))
                        {
                            reportData.Observations = row["Observation"].ToString();
                        }

                        if (!row.IsNull("IdShop"))
                        {
                            reportData.ShopId = Convert.ToInt32(row["IdShop"]);
                        }

                        if (!row.IsNull("LoadPlaceDate"))
                        {
                            reportData.LoadPlaceDate = Convert.ToDateTime(row["LoadPlaceDate"]);
                        }

                        if (!row.IsNull("LoadPlaceDescription"))
                        {
                            reportData.LoadPlaceDescription = row["LoadPlaceDescription"].ToString();
                        }

                        if (!row.IsNull("UnloadPlaceDate"))
                        {
                            reportData.UnloadPlaceDate = Convert.ToDateTime(row["UnloadPlaceDate"]);
                        }

                        if (!row.IsNull("UnloadPlaceDescription"))
                        {
                            reportData.UnloadPlaceDescription = row["UnloadPlaceDescription"].ToString();
                        }

                        if (!row.IsNull("CarrierDescription"))
                        {
                            reportData.CarrierDescription = row["CarrierDescription"].ToString();
                        }

                        if (!row.IsNull("HoldingTaxValue"))
                        {
                            reportData.HoldingTaxValue = Convert.ToDecimal(row["HoldingTaxValue"]);
                        }

                        if (!row.IsNull("TotalHoldingTaxes"))
                        {
                            reportData.TotalHoldingTaxes = Convert.ToDecimal(row["TotalHoldingTaxes"]);
                        }

                        if (!row.IsNull("DueValue"))
                        {
                            reportData.DueValue = Convert.ToDecimal(row["DueValue"]);
                        }

                        if (!row.IsNull("PaidAmount"))
                        {
                            // This relies on DueValue being mapped just above: a PaidAmount of 100
                            // with a DueValue of 30 gives 70. When DueValue was null, the
                            // property's existing value is subtracted instead.
                            reportData.PaidAmount = Convert.ToDecimal(row["PaidAmount"]) - reportData.DueValue;
                        }

                        if (!row.IsNull("PaymentModeId"))
                        {
                            reportData.PaymentModeId = Convert.ToInt32(row["PaymentModeId"]);
                        }

                        if (!row.IsNull("NumberCopies"))
                        {
                            reportData.NumberCopies = Convert.ToInt32(row["NumberCopies"]);
                        }

                        if (!row.IsNull("CurrencyId"))
                        {
                            reportData.CurrencyId = Convert.ToInt32(row["CurrencyId"]);
                        }

                        if (!row.IsNull("ATDocCodeID"))
                        {
                            reportData.ATDocCodeID = row["ATDocCodeID"].ToString();
                        }

                        if (!row.IsNull("LineDiscountAmount"))
                        {
                            reportData.LineDiscountAmount = Convert.ToDecimal(row["LineDiscountAmount"]);
                        }

                        if (!row.IsNull("RoundValue"))
                        {
                            reportData.RoundValue = Convert.ToDecimal(row["RoundValue"]);
                        }

                        if (!row.IsNull("HasTaxIncludedPrices"))
                        {
                            reportData.HasTaxIncludedPrices = DbUtil.GetBoolean(row["HasTaxIncludedPrices"]);
                        }

                        // Every row read from the cancelled-headers table is flagged Deleted,
                        // whatever its own columns hold.
                        if (_headerTable.Value == "docheaderscanceled")
                        {
                            reportData.Deleted = true;
                        }

                        // The lookup spells the name "SaleszoneId" while the SQL alias is
                        // SalesZoneId; DataRow column lookup by name ignores case, so both refer
                        // to the same column.
                        if (!row.IsNull("SaleszoneId"))
                        {
                            reportData.SalesZoneId = Convert.ToInt32(row["SaleszoneId"]);
                        }

                        if (!row.IsNull("SalesZoneName"))
                        {
                            reportData.SalesZoneName = row["SalesZoneName"].ToString();
                        }

                        if (!row.IsNull("Guid"))
                        {
                            // Field<T> performs no conversion and throws InvalidCastException if
                            // the column's stored type is not exactly T. Here that means string
                            // for Guid and int for DocumentTypeId and CashierFlow.
                            reportData.Guid = row.Field<string>("Guid");
                        }

                        if (!row.IsNull("DocumentTypeId"))
                        {
                            reportData.DocumentTypeId = row.Field<int>("DocumentTypeId");
                        }

                        if (!row.IsNull("ExtraDocReference"))
                        {
                            reportData.ExtraDocReference = row.Field<string>("ExtraDocReference");
                        }

                        // A short name is built only once type, series and number have all been
                        // mapped, and only when the type is non-zero and both series and number
                        // are positive; otherwise DocShotName keeps its default.
                        if (reportData.DocumentTypeId != 0 && reportData.Series > 0 && reportData.Number > 0)
                            reportData.DocShotName = new DocumentIdentifier(reportData.DocumentTypeId, reportData.Series, reportData.Number).ToString();

                        if (!row.IsNull("CashierFlow"))
                        {
                            reportData.CashierFlow = row.Field<int>("CashierFlow");
                        }

                        if (!row.IsNull("DocTypeDocumentType"))
                        {
                            reportData.DocumentType = row.Field<int>("DocTypeDocumentType");
                        }

                        // For cancelled headers EmissionReason is filled from StatusReason and the
                        // EmissionReason column is ignored; issued headers use EmissionReason.
                        if (_headerTable.Value == "docheaderscanceled")
                        {
                            if (!row.IsNull("StatusReason"))
                            {
                                reportData.EmissionReason = row.Field<string>("StatusReason");
                            }
                        }
                        else if (!row.IsNull("EmissionReason"))
                        {
                            reportData.EmissionReason = row.Field<string>("EmissionReason");
                        }

                        if (!row.IsNull("ExtraDataStatus"))
                        {
                            reportData.ExtraDataStatus = row.Field<string>("ExtraDataStatus");
                        }

                        // Rows whose EntityKeyId is not a key of the global entities dictionary
                        // leave EntityData unset.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(reportData.EntityKeyId))
                        {
                            reportData.EntityData = GlobalVars.GlobalDictionaryEntities[reportData.EntityKeyId];
                        }

                        values.Add(reportData);
                    }
                }

            }
            catch (Exception)
            {
                // The bare throw rethrows the same exception with its stack, so the caller never
                // receives a partial list.
                throw;
            }

            // Extra fields are loaded into the same objects already in the list, with their own
            // filter clause and bound parameters instead of the main query's.
            if (_includeExtraFields.Value)
            {
                DbParameter[] parameters;
                var extraTableWhereClause = GetExtraTableWereClause(out parameters);
                new ExtendableObjectDataProvider<SalesDocument>().FillAll(values, extraTableWhereClause, parameters);
            }

            return values;
        }

        /// <summary>
        /// Builds the filter for the extendable-field load: DocumentsHeaders limited by CloseDate
        /// date range, customer range and closing-user range. The clause does not include platform,
        /// series, document type, entity type or header-table choices. The six placeholders in the
        /// text match the six parameters created below by name.
        /// </summary>
        private string GetExtraTableWereClause(out DbParameter[] parameters)
        {
            var beginDateParameter = _initialDate.ParamHolder;
            var endDateParameter = _finalDate.ParamHolder;
            var beginCustomerParameter = _initialCustomer.ParamHolder;
            var endCustomerParameter = _finalCustomer.ParamHolder;
            var wehereClause = string.Format(@"DATE(DocumentsHeaders.CloseDate) >= DATE({0}) AND DATE(DocumentsHeaders.CloseDate) <= DATE({1}) AND
                           DocumentsHeaders.EntityKeyId >= {2} AND DocumentsHeaders.EntityKeyId <= {3} AND
                           DocumentsHeaders.CloseUserId >= {4} AND DocumentsHeaders.CloseUserId <= {5};", beginDateParameter, endDateParameter, beginCustomerParameter, endCustomerParameter, _initialUser.ParamHolder, _finalUser.ParamHolder);
            // Unlike Refresh, which binds formatted text, these parameters carry the raw values:
            // DateTimeValue for the dates, the customer strings, and the user ids as integers.
            parameters = new DbParameter[6];
            parameters[0] = new MySqlParameter(_initialDate.ParamHolder, _initialDate.Value.DateTimeValue);
            parameters[1] = new MySqlParameter(_finalDate.ParamHolder, _finalDate.Value.DateTimeValue);
            parameters[2] = new MySqlParameter(_initialCustomer.ParamHolder, _initialCustomer.Value);
            parameters[3] = new MySqlParameter(_finalCustomer.ParamHolder, _finalCustomer.Value);
            parameters[4] = new MySqlParameter(_initialUser.ParamHolder, _initialUser.Value);
            parameters[5] = new MySqlParameter(_finalUser.ParamHolder, _finalUser.Value);

            return wehereClause;
        }

        /// <summary>
        /// The cast requires a List of this report's data type; any other IList implementation
        /// throws InvalidCastException here and leaves _values unchanged.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<OnlinePlatformIssuedDocumentsReportData>)values;
        }
    }
}
