/*
 * Builds a report of issued sales-document detail lines that carry an online-platform reference,
 * filtered by platform, close date, customer, closing user, item, document type and comment rows.
 * The constructor calls SetupParams to build the parameter groups and then sets up the columns,
 * loading the platform choices from DocumentsReferences rows with RelationType 19. Refresh copies
 * the range values into their ParamValue fields and runs the SQL from GetQuery through
 * ReportDataProvider with ParameterGroups. GetValuesFromDataTable then turns the resulting
 * DataTable into typed rows. When the extra-fields option is on, those rows are then filled from
 * the extra table using the filter from GetExtraTableWereClause. The parameter fields are shared
 * state read by every step, so their values at the time of Refresh decide both queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using MySqlConnector;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The report title comes from the same text id that Name returns.
    /// </summary>
    [ClassTranslation(42191)]
    [ReportDataType(typeof(OnlinePlatformIssuedDocumentsDetailsReport))]
    public class OnlinePlatformIssuedDocumentsDetailsReport : ReportBase
    {
        #region Variables
	    /// <summary>
	    /// Platform choice. The key "(All)" keeps every line that has a platform tag, and any other
	    /// key restricts docRef.Tag to that key in GetQuery.
	    /// </summary>
	    private ReportParameterList<string>	_platform;
        /// <summary>
        /// Start of the close-date range. It defaults to one month before today, is sent as
        /// yyyy-MM-dd text by Refresh and is sent as a DateTime to the extra-field filter.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        /// <summary>
        /// End of the close-date range. It defaults to today, and only the date part of CloseDate
        /// is compared with it, so the whole final day is included.
        /// </summary>
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Parameter named ExcludeCommentTypeItems. It decides whether lines with ItemType 12 are
        /// filtered; GetQuery and GetExtraTableWereClause each test it.
        /// </summary>
        private ReportParameter<bool> _showCommentTypeItems;
        /// <summary>
        /// Lower customer key, compared as a string against DocBody.EntityKeyId. It defaults to
        /// empty, which sorts before any key.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        /// <summary>
        /// Upper customer key. It defaults to 25 'Z' characters, so keys that sort at or below that
        /// text pass by default.
        /// </summary>
        private ReportParameterLookup<string, Entity> _finalCustomer;
        /// <summary>
        /// Lower closing-user id. It defaults to 0.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _initialUser;
        /// <summary>
        /// Upper closing-user id. It defaults to 999999999.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _finalUser;
        /// <summary>
        /// Lower item key, compared as text like the customer bounds. It defaults to empty.
        /// </summary>
        private ReportParameterLookup<string, ItemBE> _initialItem;
        /// <summary>
        /// Upper item key. It defaults to 25 'Z' characters.
        /// </summary>
        private ReportParameterLookup<string, ItemBE> _finalItem;
        /// <summary>
        /// Extra-field option. It is offered only when an extra table is registered for
        /// SalesDocumentDetail, and it steers only GetValuesFromDataTable.
        /// </summary>
        private ReportParameter<bool> _includeExtraFields;

        /// <summary>
        /// Column set built once in the constructor and returned by Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Document-type choice. 0 applies no filter, -1 selects a fixed set of fiscal invoice
        /// types, and any other key is the id of an issued document type.
        /// </summary>
        private ReportParameterList<int> _docs;
        /// <summary>
        /// Name of the detail table to read, either documentsbodys or docbodyscanceled. GetQuery
        /// writes this value straight into the SQL and picks the matching header table.
        /// </summary>
        private ReportParameterList<string> _bodyTable;
        /// <summary>
        /// Rows from the last successful refresh, or from SetValues. The list starts out empty, so
        /// Values is never null before the first refresh.
        /// </summary>
        private List<OnlinePlatformIssuedDocumentsDetailsReportData> _values = new List<OnlinePlatformIssuedDocumentsDetailsReportData>();
        #endregion

        /// <summary>
        /// Parameters are built first. The columns then come from the row type, and the
        /// extendable-object columns of SalesDocumentDetail are appended to the same collection.
        /// </summary>
        public OnlinePlatformIssuedDocumentsDetailsReport()
        {
            this.SetupParams();

            this._columns = Extensions.GetColumns(typeof(OnlinePlatformIssuedDocumentsDetailsReportData));
            Extensions.AppendExtendableObjectColumns(typeof(SalesDocumentDetail), this._columns, null, false);
        }

        /// <summary>
        /// Adds five parameter groups in a fixed order: dates with platform, customers, users,
        /// items, and a last group holding the document, table, comment and extra-field controls.
        /// </summary>
        private void SetupParams()
        {
            // Plataforma
            this._platform = new ReportParameterList<string>
                           {
                               Name = "Platform",
                               Description = Language.Translate(43235),
                               Caption = Language.Translate(43236),
                               ParamHolder = "@platform",
                               Value = "(All)",
                               Dynamic = false
            };
            // "(All)" goes in first, so it is the first choice and matches the default Value.
            // GetQuery tests for this exact key.
            this._platform.ValueList.Add(new KeyValuePair<string, string>("(All)", "(Todas)"));

            
            // Lists one choice for each distinct tag among the RelationType 19 references, which
            // are the values docRef.Tag can take in GetQuery. This query runs each time a report
            // object is constructed.
            var platforms = Db.CurrentDatabase.GetDataTable(@"SELECT DISTINCT Tag from DocumentsReferences WHERE RelationType = 19;");
            foreach (DataRow platform in platforms.Rows)
            {
                // A null or missing Tag becomes null. The check below skips null, empty and
                // whitespace tags, so only usable tags become choices.
                string platformFieldValue = (!platform.IsNullOrNotExists("Tag"))?platform["Tag"].ToString():null;
                if(!string.IsNullOrWhiteSpace(platformFieldValue))
                    this._platform.ValueList.Add(new KeyValuePair<string, string>(platformFieldValue, platformFieldValue));
            }
            
            // Data inicial
            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };
            // Data final
            this._finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            // The platform choice is shown in the same group as the close-date range.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
              Parameters = new List<ReportParameter>(2) {_platform, this._initialDate, this._finalDate }  
            });


            this._initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };
            this._finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            // Customer range group. Both lookups bind through their ParamHolder names used in the
            // WHERE clause.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>(2) { this._initialCustomer, this._finalCustomer }
            });

            this._initialUser = new ReportParameterLookup<int, UserBE> { Name = "InitialUser", Caption = Language.Translate(33067), Value = 0, ParamHolder = "@initialUser", Dynamic = false };
            this._finalUser = new ReportParameterLookup<int, UserBE> { Name = "FinalUser", Caption = Language.Translate(33068), Value = 999999999, ParamHolder = "@finalUser", Dynamic = false };

            // Closing-user range group. Its values are compared with DocBody.CloseUserId, not the
            // creation user.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>(2) { this._initialUser, this._finalUser }
            });

            this._initialItem = new ReportParameterLookup<string, ItemBE> { Name = "InitialItem", Caption = Language.Translate(33073), Value = "", ParamHolder = "@initialItem", Dynamic = false };
            this._finalItem = new ReportParameterLookup<string, ItemBE> { Name = "FinalItem", Caption = Language.Translate(33074), Value = new string('Z', 25), ParamHolder = "@finalItem", Dynamic = false };

            // Item range group. Its bounds are compared with DocBody.ItemKeyId.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(330735))
            {
                Parameters = new List<ReportParameter>(2) { this._initialItem, this._finalItem }
            });

            // This group is added empty and must stay the last one added. The end of this method
            // assigns its parameter list by taking the last entry of ParameterGroups.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            // Collects the controls for the last group in the order they will appear.
            var parameters = new List<ReportParameter>(1);
            
            this._docs = new ReportParameterList<int> {Caption = Language.Translate(33071)};
            // Key 0 means no document-type filter. Its caption reuses the group's text.
            this._docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33070)));
            this._docs.ParamHolder ="@docType";
            // Key -1 makes GetQuery filter on the invoice types FT, FS, VD, FR, NC and ND.
            this._docs.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(37812)));
            // Offers only the document types whose DocumentType marks them as issued, keyed by id
            // and shown by description.
            foreach (XConfigDocumentsTypesBE docs in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                if (docs.DocumentType == (int)XConfigDocumentsCreation.Issued)
                {
                    this._docs.ValueList.Add(new KeyValuePair<int, String>(docs.Id, docs.Description));
                }
            }
            // The default is 0, so no document-type filter applies until the user picks one.
            this._docs.Value = 0;
            
            // Two fixed choices, each key being a table name. The active bodies table is the
            // default, and GetQuery derives the header table from this choice.
            this._bodyTable = new ReportParameterList<string>();
            this._bodyTable.ValueList.Add(new KeyValuePair<string, string>("documentsbodys", Language.Translate(43132)));
            this._bodyTable.ValueList.Add(new KeyValuePair<string, string>("docbodyscanceled", Language.Translate(43133)));
            this._bodyTable.Value = "documentsbodys";
            parameters.Add(this._docs);
            parameters.Add(this._bodyTable);
           
            // The default false keeps comment rows in the main query.
            this._showCommentTypeItems = new ReportParameter<bool>
            {
                Name = "ExcludeCommentTypeItems",
                Description = Language.Translate(43134),
                Caption = Language.Translate(43135),
                ParamHolder = "@excludeCommentTypeItems",
                CaptionWidth = 200,
                Value = false,
                Dynamic = false
            };
            // The comment-row control joins the last group after the document and table choices.
            parameters.Add(_showCommentTypeItems);

            // This parameter has no Name or ParamHolder because it never reaches the SQL. It only
            // decides whether GetValuesFromDataTable loads extra fields.
            this._includeExtraFields = new ReportParameter<bool>();
            this._includeExtraFields.Caption = Language.Translate(39133);
            this._includeExtraFields.Value = false;

            // When no extra table is registered for SalesDocumentDetail, the control is not shown
            // and its value stays false.
            if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(SalesDocumentDetail).Name))
            {
                parameters.Add(this._includeExtraFields);
            }


            // The last group here is the empty one added above, which now gets the document,
            // table, comment and optional extra-field controls.
            this.ParameterGroups[this.ParameterGroups.Count - 1].Parameters = parameters;
        }
        

        /// <summary>
        /// Name of the column generator style the report uses to lay out its columns.
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override string Name
        {
            get { return Language.Translate(42191); }
        }

        /// <summary>
        /// Returns the current row list. Refresh or SetValues can replace it with another list
        /// instance.
        /// </summary>
        public override IList Values
        {
            get { return this._values; }
        }

        /// <summary>
        /// Row type of the Values list, matching the type used to build the columns.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(OnlinePlatformIssuedDocumentsDetailsReportData); }
        }
        
        public override ObservableCollection<Column> Columns
        {
            get { return this._columns; }
        }

        /// <summary>
        /// Runs the whole report. It copies the range values into ParamValue, executes the query
        /// and maps the rows, then raises ReportRefreshed. Any exception is logged and swallowed,
        /// which leaves the previous rows in place and raises no event.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Dates are sent as yyyy-MM-dd text, and the SQL passes them through date() before
                // comparing.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
                // Customer and item keys are sent as their text values unchanged.
                _initialCustomer.ParamValue = _initialCustomer.Value;
                _finalCustomer.ParamValue = _finalCustomer.Value;
                // User ids are converted to text for the parameter values.
                _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
                _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";
                _initialItem.ParamValue = _initialItem.Value;
                _finalItem.ParamValue = _finalItem.Value;

                // The provider receives the query and the parameter groups. The groups carry each
                // ParamHolder and value that the SQL placeholders refer to.
                DataTable values = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
                
                // A null table leaves the previous rows unchanged, but the refreshed event is
                // still raised below.
                if (values != null)
                {
                    // The cast holds because GetValuesFromDataTable builds and returns exactly
                    // this list type.
                    this._values = (List<OnlinePlatformIssuedDocumentsDetailsReportData>)this.GetValuesFromDataTable(values);
                }
                // Subscribers are notified only after _values has been replaced.
                if (this.ReportRefreshed != null)
                {
                    this.ReportRefreshed(this, new EventArgs());
                }
            }
            catch (Exception e)
            {
                // Failures from the query, the mapping or the extra-field load all end here, so
                // callers of Refresh never see the exception.
                Log.Write(e);
            }
        }

        /// <summary>
        /// Builds the SQL text from the current parameter values. Filter fragments are chosen here,
        /// and the range bounds are left as placeholders. The detail table name is written into the
        /// SQL as text.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // tratamento do Where do Platform
            string platformsWhereClause = "docRef.Tag IS NOT NULL";
            // docRef is a LEFT JOIN, so the default IS NOT NULL test keeps only lines that have a
            // RelationType 19 reference. Picking one platform instead compares the tag with the
            // @platform placeholder.
            if (this._platform.Value != "(All)")
            {
                platformsWhereClause = "docRef.Tag = " + this._platform.ParamHolder;
            }
            // The header table must match the detail table, because canceled lines are joined to
            // docheaderscanceled and active lines to documentsHeaders.
            string doctable = "documentsHeaders";
            if (this._bodyTable.Value.Equals("docbodyscanceled"))
            {
                doctable = "docheaderscanceled";
            }
            //Tratamento da Query - Verificar se foi selecionado um Doc Fiscal
            string docType = "";
            
            // -1 selects the fixed fiscal type list, any other nonzero key filters
            // DocBody.DocumentTypeId through @docType, and 0 adds nothing.
            if (this._docs.Value == -1)
            {
                docType = " and doctype.InvoiceType IN ('FT','FS','VD','FR','NC','ND')";
            }
            else if (this._docs.Value != 0)
            {
                docType = " and DocBody.DocumentTypeId = " + this._docs.ParamHolder + " ";
            }
            // This text is empty, so every ELSE branch of the CASE expressions below yields the
            // value with its sign unchanged.
            string entities__query = "";
            
            // Placed before the value for rows whose document type has CashierFlow 2, which flips
            // the sign. For example, Quantity 2.5 is shown as -2.50 (rounded to 2 places) for such
            // a row and as 2.500 (rounded to 3 places) otherwise.
            string negativeSx = "-";
            string isNegative = " and doctype.DocumentType = ";

            // Always appended after any document-type fragment. It keeps only document types whose
            // DocumentType equals the issued value, even when -1 or 0 is chosen.
            string quotationFilter = isNegative + (int)XConfigDocumentsCreation.Issued + " ";
            
            string filterRemoveCommentRowsType = "";
            // When the flag is true, lines with ItemType 12 are dropped from the main query.
            if (this._showCommentTypeItems.Value)
            {
                filterRemoveCommentRowsType = " and DocBody.ItemType <> 12 ";
            }
            
            
            
            // The detail and header tables and the document type are inner joins, and the
            // remaining lookups are left joins that may yield nulls. The attribs subquery
            // collapses each line's attributes into one string of {attribute,value} pairs ordered
            // by attribute id and joined by ';'. For example, attributes 3=7 and 5=2 give
            // {3,7};{5,2}. TotalGrossAmount adds TotalAmount and TotalDiscounts without the
            // CashierFlow sign flip. Rows come out newest CloseDate first.
            var query = new ReportQuery
            {
                Sql = @"select
                            docRef.Tag as Platform,
                    	    DocBody.DocumentGuid as DocumentGuid,
                    	    DocBody.Guid,
                    	    Doctype.KeyId as DocumentTypeKeyId,
                    	    DocType.Description as DocumentTypeDescription,
                    	    DocBody.SerieId,
                    	    DocBody.Number,
                    	    DocBody.Terminal,
                    	    DocBody.Session,
                    	    DocBody.Shift,
                    	    DocBody.SaleZoneAreaObjectId,
                    	    DocBody.SessionDate,
                    	    DocBody.CreationDate,
                    	    DocBody.CreationUserId,
                    	    CreationUser.Name as CreationUserName,
                    	    DocBody.CloseDate,
                    	    DocBody.CloseUserId,
                    	    CloseUser.Name as CloseUserName,
                    	    DocBody.EntityKeyId,
                    	    DocHeader.EntityDescription as CustomerName,
                    	    DocHeader.EntityVat as CustomerVat,
                    	    DocHeader.EntityAddress as CustomerAddress,
                    	    DocHeader.EntityPostalCode as CustomerPostalCode,
                    	    DocHeader.EntityCity as CustomerCity,
                    	    DocHeader.EntityState as CustomerState,
                    	    DocBody.ItemKeyId,
                    	    DocBody.ItemDescription as ItemDescription,
                    	    DocBody.ItemGroupId,
                    	    ItemsGroups.Description as ItemGroupDescription,
                    	    DocBody.ItemType,
                    	    CASE
                    	    	WHEN Doctype.CashierFlow = 2 THEN " + negativeSx + @"round(DocBody.Quantity, 2)
                    	    	ELSE " + entities__query + @"round(DocBody.Quantity, 3)
                    	    END as Quantity,
                    	    DocBody.RetailPrice,
                    	    DocBody.TaxValue,
                    	    DocBody.Discount,
                    	    DocBody.DiscountPercent1,
                    	    DocBody.DiscountPercent2,
                    	    DocBody.DiscountPercent3,
                    	    DocBody.DiscountValue,
                    	    DocBody.TotalDiscounts,
                    	    DocBody.HoldingTaxValue,
                            CASE
                    	        WHEN doctype.CashierFlow = 2 THEN " + negativeSx + @"DocBody.TotalHoldingTaxes
                    	        ELSE " + entities__query + @"DocBody.TotalHoldingTaxes
                    	    END as TotalHoldingTaxes,
                    	    DocBody.NetPrice,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN " + negativeSx + @"DocBody.TotalNetAmount
                    	        ELSE " + entities__query + @"DocBody.TotalNetAmount
                    	    END as TotalNetAmount,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN " + negativeSx + @"DocBody.TotalTaxAmount
                    	        ELSE " + entities__query + @"DocBody.TotalTaxAmount
                    	    END as TotalTaxAmount,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN " + negativeSx + @"DocBody.TotalAmount
                    	        ELSE DocBody.TotalAmount
                    	    END as TotalAmount,
                    	    CASE
                    	        WHEN Doctype.CashierFlow = 2 THEN " + negativeSx + @"round(DocBody.TotalAmount, 2)
                    	        ELSE " + entities__query + @"round(DocBody.TotalAmount, 3)
                    	    END as Total,
                    	    DocBody.TotalAmount + DocBody.TotalDiscounts as TotalGrossAmount,
                    	    DocBody.OriginWarehouse,
                    	    DocBody.DestinationWarehouse,  
                    	    DocBody.PaymentType as PaymentTypeId,
                    	    XConfigPaymentTypes.Description as PaymentTypeDescription,
                    	    DocBody.Bar,
                    	    DocBody.IdShop,
                            DocBody.DeletedDate,
                    	    DocBody.IsOffer,
                    	    DocBody.Observation,
                    	    Entity.SalesZoneId as SalesZoneId,
                    	    IF(Saleszone.Description IS NULL, 'Sem Zona',Saleszone.Description) as SalesZoneName,
                    	    DocBody.CurrencyId,
                    	    DocBody.DocumentTypeId,
                            attribs.AttributeCode
                        from 
                        	" + this._bodyTable.Value + @" as DocBody
                        		inner join
                            " + doctable + @" as DocHeader on DocBody.documentGuid = DocHeader.guid
                                inner join
                            xconfigdocumentstypes as Doctype on Doctype.Id = DocBody.DocumentTypeId
                        		left join
                        	entities as Entity on Entity.KeyId = DocBody.EntityKeyId
                        		left join
                        	Users as CreationUser on CreationUser.Id = DocBody.CreationUserId
                        		left join
                        	Users as CloseUser on CloseUser.Id = DocBody.CloseUserId
                        		left join
                        	ItemsGroups on ItemsGroups.Id = DocBody.ItemGroupId
                        		left join
                        	XConfigPaymentTypes on XConfigPaymentTypes.Id = DocBody.PaymentType 
                        		left join
                            (
                                select 
                                    DocumentGuid, 
									DetailGuid, 
                                    group_concat('{', Attributeid, ',', attributevalueid,'}' order by Attributeid separator ';') as attributecode
                                from 
                                    detailitemattributesmapping
                                GROUP BY DocumentGuid, DetailGuid
                            ) as attribs on attribs.documentguid = docBody.documentguid and attribs.detailGuid = docBody.guid 
                                left join
                        	Saleszone on Saleszone.Id = Entity.SalesZoneId
                                LEFT JOIN 
                            DocumentsReferences AS docRef ON docRef.DestinationBodyGuid = DocBody.Guid AND docRef.RelationType = 19 -- OnlinePlatform
                        " + ReportQuery.WHERE_CLAUSE + @"
					    order by DocBody.CloseDate desc;",
                WhereClause =
                    @"where
                                    " + platformsWhereClause + @"
                        	        and DocBody.CloseDate >= date(" + this._initialDate.ParamHolder + ") and date(DocBody.CloseDate) <= date(" + this._finalDate.ParamHolder + @")
                                    and DocBody.EntityKeyId >= " + this._initialCustomer.ParamHolder + " and DocBody.EntityKeyId <= " + this._finalCustomer.ParamHolder + @" 
                                    and DocBody.CloseUserId >= " + _initialUser.ParamHolder + " and DocBody.CloseUserId <= " + _finalUser.ParamHolder + @"
                                    and DocBody.ItemKeyId >=   " + _initialItem.ParamHolder + " and DocBody.ItemKeyId <= " + _finalItem.ParamHolder + @"
                                    " + docType + quotationFilter + filterRemoveCommentRowsType,
                DataTableName = "DetailSalesReport"
            };
            // Sql carries the ReportQuery.WHERE_CLAUSE marker where the filter belongs, and
            // WhereClause holds that filter. The filter covers platform, close dates, customer,
            // closing-user and item ranges, and then the document-type, issued and comment
            // fragments.
            return query;
        }

        /// <summary>
        /// Maps each result row into a report row keyed by line Guid, optionally fills extra
        /// fields, and returns the rows as a new list of the report data type.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // Keyed by line Guid, so each detail line appears once. The extendable-object provider
            // later fills the same row objects through this dictionary.
            var _valuesDictionary = new Dictionary<string, OnlinePlatformIssuedDocumentsDetailsReportData>();
            try
            {
                // Any exception is passed on to the caller, so no partial list is returned. A
                // null Guid would raise such an exception when used as a dictionary key.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // -1 marks that the row has no document type id, which blocks building
                    // DocShortName below.
                    int tempDocTypeId = -1;

                    if (data != null)
                    {
                        // Each DataRow is read by column alias from the query. A column the query
                        // does not return would make the IsNull check throw.
                        DataRow column = data.Rows[i];
                        OnlinePlatformIssuedDocumentsDetailsReportData ndata = new OnlinePlatformIssuedDocumentsDetailsReportData();

                        // Platform alone uses IsNullOrNotExists; every other column is read with
                        // IsNull.
                        if (!column.IsNullOrNotExists("Platform"))
                            ndata.Platform = column["Platform"].ToString();
                        // Guid values are read as strings with Field<string>, which expects the
                        // column to hold text.
                        if (!column.IsNull("DocumentGuid"))
                            ndata.DocumentGuid = column.Field<string>("DocumentGuid");

                        if (!column.IsNull("Guid"))
                            ndata.Guid = column.Field<string>("Guid");

                        if (!column.IsNull("DocumentTypeKeyId"))
                        {
                            ndata.TypeKeyId = column["DocumentTypeKeyId"].ToString();
                        }
                        if (!column.IsNull("SerieId"))
                        {
                            ndata.Series = Convert.ToInt32(column["SerieId"]);
                        }
                        if (!column.IsNull("Number"))
                        {
                            ndata.Number = Convert.ToInt32(column["Number"]);
                        }
                        if (!column.IsNull("Terminal"))
                        {
                            ndata.Terminal = Convert.ToInt32(column["Terminal"]);
                        }
                        if (!column.IsNull("Session"))
                        {
                            ndata.Session = Convert.ToInt32(column["Session"]);
                        }
                        if (!column.IsNull("Shift"))
                        {
                            ndata.Shift = Convert.ToInt32(column["Shift"]);
                        }
                        if (!column.IsNull("SessionDate"))
                        {
                            ndata.SessionDate = Convert.ToDateTime(column["SessionDate"]);
                        }
                        if (!column.IsNull("CreationDate"))
                        {
                            ndata.CreateDate = Convert.ToDateTime(column["CreationDate"]);
                        }
                        if (!column.IsNull("CreationUserId"))
                        {
                            ndata.CreationUserId = Convert.ToInt32(column["CreationUserId"]);
                        }
                        if (!column.IsNull("CreationUserName"))
                        {
                            ndata.CreationUserName = column["CreationUserName"].ToString();
                        }
                        if (!column.IsNull("CloseDate"))
                        {
                            ndata.CloseDate = Convert.ToDateTime(column["CloseDate"]);
                        }
                        if (!column.IsNull("CloseUserId"))
                        {
                            ndata.CloseUserId = Convert.ToInt32(column["CloseUserId"]);
                        }
                        if (!column.IsNull("CloseUserName"))
                        {
                            ndata.CloseUserName = column["CloseUserName"].ToString();
                        }
                        if (!column.IsNull("EntityKeyId"))
                        {
                            ndata.EntityKeyId = column["EntityKeyId"].ToString();
                        }
                        if (!column.IsNull("CustomerName"))
                        {
                            ndata.EntityDescription = column["CustomerName"].ToString();
                        }
                        if (!column.IsNull("CustomerVat"))
                        {
                            ndata.EntityVat = column["CustomerVat"].ToString();
                        }
                        if (!column.IsNull("ItemKeyId"))
                        {
                            ndata.ItemKeyId = column["ItemKeyId"].ToString();
                        }
                        if (!column.IsNull("ItemDescription"))
                        {
                            ndata.ItemDescription = column["ItemDescription"].ToString();
                        }
                        if (!column.IsNull("ItemGroupId"))
                        {
                            ndata.ItemGroupId = Convert.ToInt32(column["ItemGroupId"]);

                        }
                        if (!column.IsNull("ItemGroupDescription"))
                        {
                            ndata.ItemGroupDescription = column["ItemGroupDescription"].ToString();

                        }
                        if (!column.IsNull("ItemType"))
                        {
                            ndata.ItemType = Convert.ToInt32(column["ItemType"]);
                        }
                        if (!column.IsNull("Quantity"))
                        {
                            ndata.Quantity = Convert.ToDecimal(column["Quantity"]);
                        }
                        if (!column.IsNull("RetailPrice"))
                        {
                            ndata.RetailPrice = Convert.ToDecimal(column["RetailPrice"]);
                        }
                        if (!column.IsNull("TaxValue"))
                        {
                            ndata.TaxValue = Convert.ToDecimal(column["TaxValue"]);
                        }
                        if (!column.IsNull("Discount"))
                        {
                            ndata.Discount = column["Discount"].ToString().StringToDecimal();
                        }
                        if (!column.IsNull("DiscountPercent1"))
                        {
                            ndata.DiscountPercent1 = column["DiscountPercent1"].StringToDecimal();
                        }
                        if (!column.IsNull("DiscountPercent2"))
                        {
                            ndata.DiscountPercent2 = column["DiscountPercent2"].StringToDecimal();
                        }
                        if (!column.IsNull("DiscountPercent3"))
                        {
                            ndata.DiscountPercent3 = column["DiscountPercent3"].StringToDecimal();
                        }
                        if (!column.IsNull("DiscountValue"))
                        {
                            ndata.DiscountValue = column["DiscountValue"].StringToDecimal();
                        }
                        if (!column.IsNull("TotalDiscounts"))
                        {
                            ndata.TotalDiscounts = Convert.ToDecimal(column["TotalDiscounts"]);
                        }
                        if (!column.IsNull("HoldingTaxValue"))
                        {
                            ndata.HoldingTaxValue = Convert.ToDecimal(column["HoldingTaxValue"]);
                        }
                        if (!column.IsNull("TotalHoldingTaxes"))
                        {
                            ndata.TotalHoldingTaxes = Convert.ToDecimal(column["TotalHoldingTaxes"]);
                        }
                        if (!column.IsNull("NetPrice"))
                        {
                            ndata.NetPrice = Convert.ToDecimal(column["NetPrice"]);
                        }
                        if (!column.IsNull("TotalNetAmount"))
                        {
                            ndata.TotalNetAmount = Convert.ToDecimal(column["TotalNetAmount"]);
                        }
                        if (!column.IsNull("TotalTaxAmount"))
                        {
                            ndata.TotalTaxAmount = Convert.ToDecimal(column["TotalTaxAmount"]);
                        }
                        if (!column.IsNull("TotalAmount"))
                        {
                            ndata.TotalAmount = Convert.ToDecimal(column["TotalAmount"]);
                        }
                        if (!column.IsNull("Total"))
                        {
                            ndata.Total = Convert.ToDecimal(column["Total"]);
                        }
                        if (!column.IsNull("TotalGrossAmount"))
                        {
                            ndata.TotalGrossAmount = Convert.ToDecimal(column["TotalGrossAmount"]);
                        }
                        if (!column.IsNull("OriginWarehouse"))
                        {
                            ndata.WarehouseId = Convert.ToInt32(column["OriginWarehouse"]);
                        }
                        if (!column.IsNull("DestinationWarehouse"))
                        {
                            ndata.DestinationWarehouseId = Convert.ToInt32(column["DestinationWarehouse"]);
                        }
                        if (!column.IsNull("PaymentTypeId"))
                        {
                            ndata.PaymentTypeId = Convert.ToInt32(column["PaymentTypeId"]);
                        }
                        if (!column.IsNull("PaymentTypeDescription"))
                        {
                            ndata.PaymentTypeDescription = column["PaymentTypeDescription"].ToString();
                        }
                        if (!column.IsNull("IdShop"))
                        {
                            ndata.ShopId = Convert.ToInt32(column["IdShop"]);
                        }
                        // Deleted is set from the chosen detail table, not from a column, so every
                        // row read from docbodyscanceled is marked deleted.
                        if (this._bodyTable.Value == "docbodyscanceled")
                            ndata.Deleted = true;
                        if (!column.IsNull("DeletedDate"))
                            ndata.DeletedDate = Convert.ToDateTime(column["DeletedDate"]);
                        if (!column.IsNull("IsOffer"))
                        {
                            // Any stored value whose text is not "0" counts as an offer.
                            ndata.IsOffer = column["IsOffer"].ToString() != "0";
                        }
                        if (!column.IsNull("Observation"))
                        {
                            ndata.Observations = column["Observation"].ToString();
                        }

                        // DataRow lookup by name falls back to a case-insensitive match, so this
                        // finds the SalesZoneId alias.
                        if (!column.IsNull("SaleszoneId"))
                            ndata.SalesZoneId = Convert.ToInt32(column["SaleszoneId"]);
                        if (!column.IsNull("SalesZoneName"))
                        {                            
                            ndata.SalesZoneName = column["SalesZoneName"].ToString();
                        }                            
                        if (!column.IsNull("CurrencyId"))
                            ndata.CurrencyId = Convert.ToInt32(column["CurrencyId"]);
                        // The document type id is kept only in a local to build DocShortName and
                        // is not stored on the row.
                        if (!column.IsNull("DocumentTypeId"))
                            tempDocTypeId = column.Field<int>("DocumentTypeId");

                        // The short name is built only when the type id, Series and Number are all
                        // present. For example, Series 1 with Number 0 leaves DocShortName unset.
                        if (tempDocTypeId != -1 && ndata.Series > 0 && ndata.Number > 0)
                            ndata.DocShortName = (new DocumentIdentifier(tempDocTypeId, ndata.Series, ndata.Number)).ToString();

                        if (!column.IsNull("AttributeCode"))
                        {
                            ndata.AttributeCode = column["AttributeCode"].ToString();
                        }
                        
                        // Attaches the cached entity when the global dictionary already holds this
                        // customer key. Otherwise EntityData stays unset.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(ndata.EntityKeyId))
                        {
                            ndata.EntityData = GlobalVars.GlobalDictionaryEntities[ndata.EntityKeyId];
                        }

                        // A later row with the same Guid replaces an earlier one. For example, if
                        // one line has two platform references, it yields two result rows and only
                        // the one read last remains.
                        _valuesDictionary[ndata.Guid] = ndata;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            // Extra fields load only when the option is on and an extra table is registered under
            // the report row type's name.
            if (this._includeExtraFields.Value && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(OnlinePlatformIssuedDocumentsDetailsReportData).Name))
            {
                // Builds a filter over documentsbodys with the eight range parameters it refers
                // to.
                var extraTableWhereClause = this.GetExtraTableWereClause(out DbParameter[] parameters);

                var ExtendedObjectsDic = new ExtendableObjectDataProvider<OnlinePlatformIssuedDocumentsDetailsReportData>();
                // FillAll receives the dictionary, so it fills the same row objects that the list
                // below returns.
                ExtendedObjectsDic.FillAll(_valuesDictionary, extraTableWhereClause, parameters);
            }
            // Copies the dictionary's rows into a new list, which Refresh then casts back to this
            // list type.
            return new List<OnlinePlatformIssuedDocumentsDetailsReportData>(_valuesDictionary.Values);
        }

        /// <summary>
        /// Builds the WHERE text and parameters used to select extra-field data. It repeats the
        /// date, customer, closing-user and item ranges on documentsbodys, but adds no platform or
        /// body-table condition.
        /// </summary>
        private string GetExtraTableWereClause(out DbParameter[] parameters)
        {
            var sb = new StringBuilder();

            // Both ends compare only the date part of CloseDate, matching the inclusive range used
            // by the main query.
            sb.Append(string.Format("DATE(documentsbodys.CloseDate) >= DATE({0}) AND DATE(documentsbodys.CloseDate) <= DATE({1})", this._initialDate.ParamHolder, this._finalDate.ParamHolder));
            sb.Append(string.Format(" AND (documentsbodys.EntityKeyId >= {0}) AND (documentsbodys.EntityKeyId <= {1})", this._initialCustomer.ParamHolder, this._finalCustomer.ParamHolder));
            sb.Append(string.Format(" AND (documentsbodys.CloseUserId >= {0}) AND(documentsbodys.CloseUserId <= {1}) AND (documentsbodys.ItemKeyId >= {2} AND documentsbodys.ItemKeyId <= {3})", this._initialUser.ParamHolder, this._finalUser.ParamHolder, this._initialItem.ParamHolder, this._finalItem.ParamHolder));

            // Only a positive document type id is added, and it is written as a literal number.
            // Neither 0 nor -1 adds a condition here.
            if (this._docs.Value > 0)
            {
                sb.Append(" AND documentsbodys.DocumentTypeId = " + this._docs.Value.ToString());
            }

            // Here a false flag is what adds the ItemType 12 exclusion.
            if (!this._showCommentTypeItems.Value)
            {
                sb.Append(" AND documentsbodys.ItemType <> 12 ");
            }

            // The eight parameters match the date, customer, item and user placeholders used in the
            // clause. Dates are passed as DateTime values instead of formatted text.
            parameters = new DbParameter[8];
            parameters[0] = new MySqlParameter(this._initialDate.ParamHolder, this._initialDate.Value.DateTimeValue);
            parameters[1] = new MySqlParameter(this._finalDate.ParamHolder, this._finalDate.Value.DateTimeValue);
            parameters[2] = new MySqlParameter(this._initialCustomer.ParamHolder, this._initialCustomer.Value);
            parameters[3] = new MySqlParameter(this._finalCustomer.ParamHolder, this._finalCustomer.Value);
            parameters[4] = new MySqlParameter(this._initialItem.ParamHolder, this._initialItem.Value);
            parameters[5] = new MySqlParameter(this._finalItem.ParamHolder, this._finalItem.Value);
            parameters[6] = new MySqlParameter(this._initialUser.ParamHolder, this._initialUser.Value);
            parameters[7] = new MySqlParameter(this._finalUser.ParamHolder, this._finalUser.Value);



            // The order of the parameters does not matter, since each one is bound by its
            // ParamHolder name.
            return sb.ToString();
        }

        /// <summary>
        /// Replaces the rows directly without running the query. The cast throws an
        /// InvalidCastException for any IList that is not this list type.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<OnlinePlatformIssuedDocumentsDetailsReportData>)values;
        }
    }
}
