/*
 * Produces a line-by-line report of sales, purchase or production documents, one DetailSalesData
 * per document body line. The constructor fixes a document type that decides the title, whether
 * customer filters exist, which document types can be picked and the sign given to quantities and
 * amounts. Refresh copies each filter value into its query text, runs the SQL built by GetQuery
 * through ReportDataProvider and turns the table into rows with GetValuesFromDataTable. That
 * mapping keys rows by line Guid, enriches them from global caches and, when asked, has the
 * extra-fields provider fill them using a filter built to mirror the main query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RalnoRa.Data.Providers;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The translation id matches the one SetupProperties uses for the base title, and the data
    /// type attribute names the same row class that ValuesType returns and Columns is built from.
    /// </summary>
    [RalnoRa.Utils.ClassTranslation(31214)]
    [RalnoRa.Utils.ReportDataType(typeof(DetailSalesData))]
    public class DetailSalesReport : ReportBase
    {
        /// <summary>
        /// Column set taken from DetailSalesData plus any extra columns of SalesDocumentDetail;
        /// built once in the constructor and returned as is by Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<Framework.Date> _finalDate;
        /// <summary>
        /// When true, GetQuery and the extra-fields filter drop lines whose ItemType is 12; the
        /// parameter it holds is named ExcludeCommentTypeItems.
        /// </summary>
        private ReportParameter<bool> _showCommentTypeItems;
        /// <summary>
        /// Customer range lookups; both stay null when the document type is Production, so every
        /// use of them in this class sits behind the same Production check.
        /// </summary>
        private ReportParameterLookup<string, Entities.Entity> _initialCustomer;
        private ReportParameterLookup<string, Entities.Entity> _finalCustomer;
        /// <summary>
        /// User range compared against DocBody.CloseUserId; the defaults 0 and 999999999 span every
        /// id between them.
        /// </summary>
        private ReportParameterLookup<int, Entities.UserBE> _initialUser;
        private ReportParameterLookup<int, Entities.UserBE> _finalUser;
        /// <summary>
        /// Item key range; the defaults run from the empty string to 25 'Z' characters and are
        /// compared as plain strings, without the padding used for customers.
        /// </summary>
        private ReportParameterLookup<string, Entities.ItemBE> _initialItem;
        private ReportParameterLookup<string, Entities.ItemBE> _finalItem;
        private ReportParameter<bool> _includeExtraFields;
        /// <summary>
        /// Document type choice: 0 means no filter, -1 (offered only for Customer and Supplier)
        /// means the fixed invoice-type list in GetQuery, and any other value is a single document
        /// type id.
        /// </summary>
        private ReportParameterList<int> _docs;
        /// <summary>
        /// Holds the name of the body table to read, live or canceled lines; the chosen key is
        /// written straight into the FROM clause, so each key must be an actual table name.
        /// </summary>
        private ReportParameterList<string> _bodyTable;
        /// <summary>
        /// Starts empty so Values is never null before the first successful Refresh.
        /// </summary>
        private List<DetailSalesData> _values = new List<DetailSalesData>();
        private string _name = string.Empty;
        /// <summary>
        /// (EDocumentType)(-1) stands for customer, supplier and production documents together.
        /// </summary>
        private EDocumentType _docType;
        
        /// <summary>
        /// Fixed generator key for the column layout; it does not vary with the document type.
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }
        
        /// <summary>
        /// Passes -1 as the document type, so the report spans every kind of document and Id
        /// returns "-1".
        /// </summary>
        public DetailSalesReport() : this((EDocumentType)(-1), "")
        {
        }
        
        public DetailSalesReport(EDocumentType docType) : this(docType, "")
        {
        }
        
        /// <summary>
        /// Parameters are created before the columns and the title. The property text only matters
        /// when docType is not Customer, Supplier or Production, and it must not be null then,
        /// because SetupParams calls Equals on it.
        /// </summary>
        public DetailSalesReport(EDocumentType docType, string property)
        {
            _docType = docType;
            SetupParams(property);
            SetupProperties();
        }
        
        private void SetupProperties()
        {
            _columns = typeof(DetailSalesData).GetColumns();
            
            // Acrescenta pseudo eventuais campos extra
            typeof(SalesDocumentDetail).AppendExtendableObjectColumns(_columns, null, false);

            // The title is the base translation plus a suffix for Customer, Supplier or
            // Production; any other type, including -1, keeps the bare base text.
            _name = Language.Translate(31214);
            if (_docType == EDocumentType.Customer)
                _name = _name + " - " + Language.Translate(38903);
            else if (_docType == EDocumentType.Supplier)
                _name = _name + " - " + Language.Translate(38904);
            else if (_docType == EDocumentType.Production)
                _name = _name + " - " + Language.Translate(38905);
        }
        
        /// <summary>
        /// Builds the parameter groups in display order: dates, customers (skipped for Production),
        /// users, items, then one group for document options. That last group is added with no
        /// parameters and receives its list only at the end, so no other group may be added after
        /// it.
        /// </summary>
        private void SetupParams(string property)
        {
            // initial date
            _initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Framework.Date.Today.AddMonths(-1),
                Dynamic = false
            };

            // end date
            _finalDate = new ReportParameter<Framework.Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Framework.Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate
                }
            });
            
            // Clients
            if (_docType != EDocumentType.Production)
            {
                // The empty lower bound and the 25-'Z' upper bound pair with the LPAD to 25
                // characters used in GetQuery.
                _initialCustomer = new ReportParameterLookup<string, Entities.Entity>()
                {
                    Name = "InitialCustomer",
                    Caption = Language.Translate(33019),
                    Value = "",
                    ParamHolder = "@initialCustomer",
                    Dynamic = false
                };
                
                _finalCustomer = new ReportParameterLookup<string, Entities.Entity>()
                {
                    Name = "FinalCustomer",
                    Caption = Language.Translate(33020),
                    Value = new string('Z', 25),
                    ParamHolder = "@finalCustomer",
                    Dynamic = false
                };

                ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
                {
                    Parameters = new List<ReportParameter>(2)
                    {
                        _initialCustomer,
                        _finalCustomer
                    }
                });
            }
            
            // Users
            _initialUser = new ReportParameterLookup<int, Entities.UserBE>()
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            _finalUser = new ReportParameterLookup<int, Entities.UserBE>()
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialUser,
                    _finalUser
                }
            });
            
            // Items
            _initialItem = new ReportParameterLookup<string, Entities.ItemBE>()
            {
                Name = "InitialItem",
                Caption = Language.Translate(33073),
                Value = "",
                ParamHolder = "@initialItem",
                Dynamic = false
            };

            _finalItem = new ReportParameterLookup<string, Entities.ItemBE>()
            {
                Name = "FinalItem",
                Caption = Language.Translate(33074),
                Value = new string('Z', 25),
                ParamHolder = "@finalItem",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(330735))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialItem,
                    _finalItem
                }
            });

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            // Collects the document options in display order: document type, body table, line
            // exclusion flag and, when available, extra fields.
            List<ReportParameter> list1 = new List<ReportParameter>(1);
            _docs = new ReportParameterList<int>();
            _docs.Caption = Language.Translate(33071);
            // Entry 0 means no document type filter and reuses the group caption text.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33070)));
            _docs.ParamHolder = "@docType";
            if (_docType == EDocumentType.Customer || _docType == EDocumentType.Supplier)
            {
                // Entry -1 asks GetQuery for the fixed invoice-type list instead of a single type.
                _docs.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(37812)));
            }

            // Candidate document types from the global configuration: a fixed docType takes only
            // its own kind, otherwise the property text chooses customer and supplier types or all
            // three kinds.
            List<XConfigDocumentsTypesBE> listDocType = new List<XConfigDocumentsTypesBE>();

            if (_docType == EDocumentType.Customer || _docType == EDocumentType.Supplier || _docType==EDocumentType.Production)
            {
                listDocType.AddRange(GlobalVars.GlobalListXConfigDocumentsTypes.Where(x => x.DocumentType == (int)_docType));
            }
            else if (property.Equals("Customer"))
            {
                listDocType.AddRange(GlobalVars.GlobalListXConfigDocumentsTypes.Where(x => x.DocumentType ==(int) EDocumentType.Customer || x.DocumentType == (int)EDocumentType.Supplier));
            }
            else
            {
                listDocType.AddRange(GlobalVars.GlobalListXConfigDocumentsTypes.Where(x => x.DocumentType == (int)EDocumentType.Customer || x.DocumentType == (int)EDocumentType.Supplier || x.DocumentType == (int)EDocumentType.Production));
            }
            
            // For a fixed docType the list is already filtered, so the test always passes; for -1
            // every candidate passes; with any other value none does and only the fixed entries
            // remain.
            foreach (XConfigDocumentsTypesBE doc in listDocType)
            {
                if (doc.DocumentType == (int)_docType || (int)_docType==-1) // No caso de Os dois tipos, é do cliente e do fornecedor
                {
                    _docs.ValueList.Add(new KeyValuePair<int, string>(doc.Id, doc.Description));
                }
            }
            // Starts with no document type filter.
            _docs.Value = 0;

            _bodyTable = new ReportParameterList<string>();
            _bodyTable.ValueList.Add(new KeyValuePair<string, string>("documentsbodys", Language.Translate(43132)));
            _bodyTable.ValueList.Add(new KeyValuePair<string, string>("docbodyscanceled", Language.Translate(43133)));
            // Defaults to live lines; GetQuery pairs this key with the matching header table and
            // the mapping flags canceled lines as deleted.
            _bodyTable.Value = "documentsbodys";

            list1.Add(_docs);
            list1.Add(_bodyTable);

            // Default false keeps lines of ItemType 12 in the result.
            _showCommentTypeItems = new ReportParameter<bool>()
            {
                Name = "ExcludeCommentTypeItems",
                Description = Language.Translate(43134),
                Caption = Language.Translate(43135),
                ParamHolder = "@excludeCommentTypeItems",
                CaptionWidth = 200,
                Value = false,
                Dynamic = false
            };
            list1.Add(_showCommentTypeItems);

            _includeExtraFields = new ReportParameter<bool>()
            {
                Name = "IncludeExtraFields",
                Caption = Language.Translate(39133),
                CaptionWidth = 200,
                Value = false,
                Dynamic = false
            };

            // Se tem campos editados, adicionamos o parametro que inclui os campos da tabela extraída para o relatório
            if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(SalesDocumentDetail).Name))
            {
                // Offered only when an extra table is registered for SalesDocumentDetail;
                // GetValuesFromDataTable checks the same condition again before using the flag.
                list1.Add(_includeExtraFields);
            }

            // Fills the empty group added earlier; this relies on that group still being the last
            // entry in ParameterGroups.
            ParameterGroups[ParameterGroups.Count - 1].Parameters = list1;
        }

        /// <summary>
        /// Returns the title composed once in SetupProperties.
        /// </summary>
        public override string Name
        {
            get
            {
                return _name;
            }
        }

        public override IList Values
        {
            get
            {
                // Returns the current list itself; Refresh and SetValues replace it rather than
                // editing it.
                return _values;
            }
        }
        
        /// <summary>
        /// Copies each filter value into its ParamValue text, then passes a freshly built query and
        /// all parameter groups to ReportDataProvider. Any exception in these steps or in the
        /// mapping is logged and swallowed, leaving _values unchanged and ReportRefreshed unraised.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Dates go out as yyyy-MM-dd text, which the SQL wraps in date().
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

                // Customer lookups are null for Production, so they are skipped there.
                if (_docType != EDocumentType.Production)
                {
                    _initialCustomer.ParamValue = _initialCustomer.Value;
                    _finalCustomer.ParamValue = _finalCustomer.Value;
                }

                // User ids are sent as their decimal text, for example "999999999".
                _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
                _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";

                _initialItem.ParamValue = _initialItem.Value;
                _finalItem.ParamValue = _finalItem.Value;

                DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                // A null table leaves the previous rows in place, but ReportRefreshed is still
                // raised afterwards.
                if (data != null)
                {
                    _values = (List<DetailSalesData>)GetValuesFromDataTable(data);
                }

                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception x)
            {
                Log.Write(x);
            }
        }
        
        /// <summary>
        /// Fixed to DetailSalesData, the type built by GetValuesFromDataTable.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(DetailSalesData); }
        }

        /// <summary>
        /// Builds the SQL from fragments chosen by the current parameter values. Range bounds stay
        /// as named placeholders, while the table names, the document kind number and fixed filter
        /// fragments are written into the text. For non-Production types the customer lookups must
        /// already exist.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The header table follows the chosen body table: canceled lines join canceled
            // headers, any other choice joins documentsHeaders.
            var reportDocumentsTable = "documentsHeaders";
            if (_bodyTable.Value.Equals("docbodyscanceled"))
            {
                reportDocumentsTable = "docheaderscanceled";
            }

            var sqlEntity = "";
            if (_docType != EDocumentType.Production)
            {
                // Key and bounds are left-padded with '#' to 25 characters so keys of different
                // length compare at equal width; for example C12 becomes 22 '#' followed by C12,
                // and the default empty lower bound becomes 25 '#'. LPAD cuts anything longer than
                // 25 down to 25 characters.
                sqlEntity = $"and LPAD(DocBody.EntityKeyId, 25, '#') BETWEEN LPAD(" +
                            $"{_initialCustomer.ParamHolder}, 25, '#') AND LPAD({_finalCustomer.ParamHolder}, 25, '#') ";
            }

            var sqlQuantity = "";
            // -1 limits the result to a fixed list of invoice types for Customer or Supplier; any
            // other nonzero value filters on the single chosen id through @docType; 0 adds
            // nothing. With -1 and a type other than Customer or Supplier nothing is added either.
            if (_docs.Value == -1)
            {
                if (_docType == EDocumentType.Customer)
                    sqlQuantity = " and doctype.InvoiceType IN ('FT','FS','VD','FR','NC','ND')"; 
                else if (_docType == EDocumentType.Supplier)
                    sqlQuantity = " and doctype.InvoiceType IN ('FTF','FSF','VDF','FRF','NCF','NDF')";
            }
            else if (_docs.Value != 0)
            {
                sqlQuantity = " and DocBody.DocumentTypeId = " + _docs.ParamHolder + " ";
            }

            // Sign prefixes for the CASE columns below. By default lines of a type with
            // CashierFlow 2 are negated and others kept; for Supplier it is the reverse. Example:
            // quantity 3 on a CashierFlow 2 type shows -3 for Customer or -1 and 3 for Supplier,
            // while the same quantity on another flow shows 3 for Customer and -3 for Supplier.
            var quantityPositive = "";
            var minusCashierPositive = "-";
            var docTypeSql = "";
            // With -1 there is no document kind filter, so customer, supplier and production lines
            // all come back with the default signs.
            if ((int)_docType != -1)
            {
                docTypeSql = " and doctype.DocumentType = " + (int)_docType+ " ";
                if (_docType == EDocumentType.Supplier)
                {
                    quantityPositive = "-";
                    minusCashierPositive = "";
                }
            }
            
            var showCommentTypeSql = "";
            if (_showCommentTypeItems.Value)
            {
                // Applies the exclusion; 12 is written into the SQL as a literal.
                showCommentTypeSql = " and DocBody.ItemType <> 12 ";
            }
            // Sql carries the ReportQuery.WHERE_CLAUSE marker while the filter is kept separately
            // in WhereClause. Money columns are multiplied by CurrencyRate, and TotalGrossAmount
            // adds discounts back onto TotalAmount with no sign change. The left join on
            // ItemAttributeDetails can return several rows for one body line. The final date test
            // compares only the date part, so the whole final day is included.
            ReportQuery query = new ReportQuery
            {
                Sql = $@"select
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
                            DocBody.CurrencyRate as CurrencyRate,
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
                    	    	WHEN Doctype.CashierFlow = 2 THEN {minusCashierPositive}round(DocBody.Quantity, 3)
                    	    	ELSE {quantityPositive}round(DocBody.Quantity, 3)
                    	    END as Quantity,
                    	    (DocBody.RetailPrice * DocBody.CurrencyRate) as RetailPrice ,
                    	    DocBody.TaxValue,
                    	    DocBody.Discount,
                    	    DocBody.DiscountPercent1,
                    	    DocBody.DiscountPercent2,
                    	    DocBody.DiscountPercent3,
                    	    DocBody.DiscountValue,
                    	    (DocBody.TotalDiscounts * DocBody.CurrencyRate) as TotalDiscounts,
                    	    DocBody.HoldingTaxValue,
                            CASE
                            WHEN doctype.CashierFlow = 2 THEN {minusCashierPositive}(DocBody.TotalHoldingTaxes * DocBody.CurrencyRate)
                            ELSE {quantityPositive}(DocBody.TotalHoldingTaxes * DocBody.CurrencyRate)
                             END as TotalHoldingTaxes,
                    	    (DocBody.NetPrice * DocBody.CurrencyRate) as NetPrice,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN {minusCashierPositive}(DocBody.TotalNetAmount * DocBody.CurrencyRate)
                    	        ELSE {quantityPositive}(DocBody.TotalNetAmount * DocBody.CurrencyRate)
                    	    END as TotalNetAmount,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN {minusCashierPositive}(DocBody.TotalTaxAmount * DocBody.CurrencyRate)
                    	        ELSE {quantityPositive}(DocBody.TotalTaxAmount * DocBody.CurrencyRate)
                    	    END as TotalTaxAmount,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN {minusCashierPositive}(DocBody.TotalAmount * DocBody.CurrencyRate)
                    	        ELSE {quantityPositive}(DocBody.TotalAmount * DocBody.CurrencyRate)
                    	    END as TotalAmount,
                    	    CASE
                    	        WHEN Doctype.CashierFlow = 2 THEN {minusCashierPositive}round(DocBody.Total * DocBody.CurrencyRate, 2)
                    	        ELSE {quantityPositive}round(DocBody.Total * DocBody.CurrencyRate, 3)
                    	    END as Total,
                    	   (DocBody.TotalAmount + DocBody.TotalDiscounts) * DocBody.CurrencyRate as TotalGrossAmount ,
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
                            DocBody.LastCostPrice,
                            DocBody.AverageCostPrice,
                            attribs.AttributeCode,
                            items.unitOfSale,
                            items.DefaultSupplierKeyId as DefaultSupplierKeyId,
                            Supplier.Name AS DefaultSupplierName
                        from 
                        	{_bodyTable.Value} as DocBody
                        		inner join
                            {reportDocumentsTable} as DocHeader on DocBody.documentGuid = DocHeader.guid
                                inner join
                            xconfigdocumentstypes as Doctype on Doctype.Id = DocBody.DocumentTypeId
                                left join
                            items on items.KeyId = DocBody.ItemKeyId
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
                            ItemAttributeDetails as attribs on attribs.documentguid = docBody.documentguid and attribs.detailGuid = docBody.guid 
                                left join
                        	Saleszone on Saleszone.Id = Entity.SalesZoneId
                                left join
                        	entities as Supplier on Supplier.KeyId = DefaultSupplierKeyId
                        {ReportQuery.WHERE_CLAUSE}
					    order by DocBody.CloseDate desc;",
                
                WhereClause = $@"where
                        	        DocBody.CloseDate >= date({_initialDate.ParamHolder}) and date(DocBody.CloseDate) <= date({_finalDate.ParamHolder}) {sqlEntity}  and
                        	        DocBody.CloseUserId >= {_initialUser.ParamHolder} and DocBody.CloseUserId <= {_finalUser.ParamHolder}
                                        and
                                    DocBody.ItemKeyId >= {_initialItem.ParamHolder} and DocBody.ItemKeyId <= {_finalItem.ParamHolder}" +
                                
                              $"{sqlQuantity}{docTypeSql}{showCommentTypeSql}",
                
                DataTableName = "DetailSalesReport"
            };
            return query;
        }
        
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }
        
        /// <summary>
        /// Maps each row to a DetailSalesData kept in a dictionary keyed by line Guid, so a later
        /// row with the same Guid, for instance from several attribute rows of one line, replaces
        /// the earlier one. Mapping exceptions propagate to the caller; inside Refresh they are
        /// logged.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            Dictionary<string, DetailSalesData> dict = new Dictionary<string, DetailSalesData>();
            try
            {
                DetailSalesData detail;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // Reset for each row so a missing DocumentTypeId cannot reuse the previous
                    // row's id.
                    int docTypeId = -1;
                    if (data != null)
                    {
                        DataRow row = data.Rows[i];

                        detail = new DetailSalesData();
                        if (!row.IsNull("DocumentGuid")) detail.DocumentGuid = row.Field<string>("DocumentGuid");
                        if (!row.IsNull("Guid")) detail.Guid = row.Field<string>("Guid");
                        // Several columns are renamed on the way in, for example SerieId to Series
                        // and CustomerName to EntityDescription; a null column leaves the property
                        // at its default.
                        if (!row.IsNull("DocumentTypeKeyId")) detail.TypeKeyId = row["DocumentTypeKeyId"].ToString();
                        if (!row.IsNull("SerieId")) detail.Series = Convert.ToInt32(row["SerieId"]);
                        if (!row.IsNull("Number")) detail.Number = Convert.ToInt32(row["Number"]);
                        if (!row.IsNull("Terminal")) detail.Terminal = Convert.ToInt32(row["Terminal"]);
                        if (!row.IsNull("Session")) detail.Session = Convert.ToInt32(row["Session"]);
                        if (!row.IsNull("Shift")) detail.Shift = Convert.ToInt32(row["Shift"]);
                        if (!row.IsNull("SessionDate")) detail.SessionDate = Convert.ToDateTime(row["SessionDate"]);
                        if (!row.IsNull("CreationDate")) detail.CreateDate = Convert.ToDateTime(row["CreationDate"]);
                        if (!row.IsNull("CreationUserId")) detail.CreationUserId = Convert.ToInt32(row["CreationUserId"]);
                        if (!row.IsNull("CreationUserName")) detail.CreationUserName = row["CreationUserName"].ToString();
                        if (!row.IsNull("CloseDate")) detail.CloseDate = Convert.ToDateTime(row["CloseDate"]);
                        if (!row.IsNull("CloseUserId")) detail.CloseUserId = Convert.ToInt32(row["CloseUserId"]);
                        if (!row.IsNull("CloseUserName")) detail.CloseUserName = row["CloseUserName"].ToString();
                        if (!row.IsNull("EntityKeyId")) detail.EntityKeyId = row["EntityKeyId"].ToString();
                        if (!row.IsNull("CustomerName")) detail.EntityDescription = row["CustomerName"].ToString();
                        if (!row.IsNull("CustomerVat")) detail.EntityVat = row["CustomerVat"].ToString();
                        if (!row.IsNull("ItemKeyId")) detail.ItemKeyId = row["ItemKeyId"].ToString();
                        if (!row.IsNull("ItemDescription")) detail.ItemDescription = row["ItemDescription"].ToString();
                        if (!row.IsNull("ItemGroupId")) detail.ItemGroupId = Convert.ToInt32(row["ItemGroupId"]);
                        if (!row.IsNull("ItemGroupDescription")) detail.ItemGroupDescription = row["ItemGroupDescription"].ToString();
                        if (!row.IsNull("DefaultSupplierKeyId")) detail.DefaultSupplierKeyId = row["DefaultSupplierKeyId"].ToString();
                        if (!row.IsNull("DefaultSupplierName")) detail.DefaultSupplierName = row["DefaultSupplierName"].ToString();
                        if (!row.IsNull("ItemType")) detail.ItemType = Convert.ToInt32(row["ItemType"]);
                        if (!row.IsNull("Quantity")) detail.Quantity = Convert.ToDecimal(row["Quantity"]);
                        if (!row.IsNull("RetailPrice")) detail.RetailPrice = Convert.ToDecimal(row["RetailPrice"]);
                        if (!row.IsNull("TaxValue")) detail.TaxValue = Convert.ToDecimal(row["TaxValue"]);
                        if (!row.IsNull("Discount")) detail.Discount = StringUtils.StringToDecimal(row["Discount"].ToString());
                        if (!row.IsNull("DiscountPercent1")) detail.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"]);
                        if (!row.IsNull("DiscountPercent2")) detail.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"]);
                        if (!row.IsNull("DiscountPercent3")) detail.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"]);
                        if (!row.IsNull("DiscountValue")) detail.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"]);
                        if (!row.IsNull("TotalDiscounts")) detail.TotalDiscounts = Convert.ToDecimal(row["TotalDiscounts"]);
                        if (!row.IsNull("HoldingTaxValue")) detail.HoldingTaxValue = Convert.ToDecimal(row["HoldingTaxValue"]);
                        if (!row.IsNull("TotalHoldingTaxes")) detail.TotalHoldingTaxes = Convert.ToDecimal(row["TotalHoldingTaxes"]);
                        if (!row.IsNull("NetPrice")) detail.NetPrice = Convert.ToDecimal(row["NetPrice"]);
                        if (!row.IsNull("TotalNetAmount")) detail.TotalNetAmount = Convert.ToDecimal(row["TotalNetAmount"]);
                        if (!row.IsNull("TotalTaxAmount")) detail.TotalTaxAmount = Convert.ToDecimal(row["TotalTaxAmount"]);
                        if (!row.IsNull("TotalAmount")) detail.TotalAmount = Convert.ToDecimal(row["TotalAmount"]);
                        if (!row.IsNull("Total")) detail.Total = Convert.ToDecimal(row["Total"]);
                        if (!row.IsNull("TotalGrossAmount")) detail.TotalGrossAmount = Convert.ToDecimal(row["TotalGrossAmount"]);
                        if (!row.IsNull("LastCostPrice")) detail.LastCostPrice = Convert.ToDecimal(row["LastCostPrice"]);
                        if (!row.IsNull("AverageCostPrice")) detail.AverageCostPrice = Convert.ToDecimal(row["AverageCostPrice"]);
                        if (!row.IsNull("OriginWarehouse")) detail.WarehouseId = Convert.ToInt32(row["OriginWarehouse"]);
                        if (!row.IsNull("DestinationWarehouse")) detail.DestinationWarehouseId = Convert.ToInt32(row["DestinationWarehouse"]);
                        if (!row.IsNull("SaleZoneAreaObjectId")) detail.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"]);
                        if (!row.IsNull("CreationDate"))
                        {
                            // CreationDate also supplies the time-of-day column.
                            detail.Time = Convert.ToDateTime(row["CreationDate"]).TimeOfDay;
                        }
                        if (!row.IsNull("PaymentTypeId")) detail.PaymentTypeId = Convert.ToInt32(row["PaymentTypeId"]);
                        if (!row.IsNull("PaymentTypeDescription")) detail.PaymentTypeDescription = row["PaymentTypeDescription"].ToString();

                        if (!row.IsNull("IdShop")) detail.ShopId = Convert.ToInt32(row["IdShop"]);
                        // Deleted comes from the chosen table, not from a column: every line read
                        // from canceled bodies is flagged.
                        if (_bodyTable.Value == "docbodyscanceled")
                        {
                            detail.Deleted = true;
                        }

                        if (!row.IsNull("DeletedDate")) detail.DeletedDate = Convert.ToDateTime(row["DeletedDate"]);
                        // Any IsOffer value whose text is not "0" counts as an offer.
                        if (!row.IsNull("IsOffer")) detail.IsOffer = row["IsOffer"].ToString() != "0";
                        if (!row.IsNull("Observation")) detail.Observations = row["Observation"].ToString();
                        if (!row.IsNull("SaleszoneId")) detail.SalesZoneId = Convert.ToInt32(row["SaleszoneId"]);
                        if (!row.IsNull("SalesZoneName")) detail.SalesZoneName = row["SalesZoneName"].ToString();
                        if (!row.IsNull("CurrencyId")) detail.CurrencyId = Convert.ToInt32(row["CurrencyId"]);

                        if (!row.IsNull("DocumentTypeId")) docTypeId = row.Field<int>("DocumentTypeId");

                        // A short document name is built only when the type id was read and both
                        // series and number are positive; for example type 5, series 1, number 0
                        // gets none.
                        if (docTypeId != -1 && detail.Series > 0 && detail.Number > 0)
                        {
                            detail.DocShortName = new DocumentIdentifier(docTypeId, detail.Series, detail.Number).ToString();
                        }

                        if (!row.IsNull("AttributeCode"))
                        {
                            detail.AttributeCode = row["AttributeCode"].ToString();
                        }
                        
                        if (!row.IsNull("unitOfSale"))
                            detail.UnitOfSale = Convert.ToInt32(row["unitOfSale"]);

                        // Entity data and barcode come from global in-memory caches, not from the
                        // query, so they reflect those caches at mapping time.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(detail.EntityKeyId))
                        {
                            detail.EntityData = GlobalVars.GlobalDictionaryEntities[detail.EntityKeyId];
                        }
                        if (GlobalVars.GlobalDictionaryItems.ContainsKey(detail.ItemKeyId))
                        {
                            ItemBE itemBe = GlobalVars.GlobalDictionaryItems[detail.ItemKeyId];
                            if (!string.IsNullOrWhiteSpace(itemBe.Barcode))
                            {
                                // Mask-type barcodes are expanded with the line's attributes when
                                // those are set; otherwise the item's stored barcode is used
                                // unchanged. Items with a blank barcode leave Barcode unset.
                                if (itemBe.BarcodeType == (int) EBarcodeType.ItemMask && detail.Attributes != null)
                                {
                                    detail.Barcode = GlobalVars.ItemAttributeMaskManager.GetBarcode(itemBe.Barcode,
                                        detail.Attributes);
                                }
                                else
                                {
                                    detail.Barcode = itemBe.Barcode;
                                }
                            }
                        }
                        dict[detail.Guid] = detail;
                    }
                }
            }
            catch
            {
                throw;
            }

            // Extra fields are filled only when the option is ticked and an extra table is
            // registered, the same condition that made the option visible.
            if (_includeExtraFields.Value && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(SalesDocumentDetail).Name))
            {
                // The empty array is only an initial value; the out parameter below replaces it.
                DbParameter[] parameters = { };
                var whereString = GetExtraTableWereClause(out parameters);

                ExtendableObjectDataProvider<SalesDocumentDetail> dataProvider = new ExtendableObjectDataProvider<SalesDocumentDetail>();
                // Passes the Guid-keyed dictionary along with a filter and its parameters that
                // mirror the main query's ranges.
                dataProvider.FillAll(dict, whereString, parameters);
            }

            return new List<DetailSalesData>(dict.Values);
        }

        /// <summary>
        /// Rebuilds the main filter against documentsbodys for the extra-fields provider, returning
        /// the text and, through parameters, six parameters or eight when the customer range
        /// applies. Here both sides of the date test go through DATE(), customer keys are compared
        /// without padding, and only a positive document type id filters, written as a literal; -1
        /// and 0 add no document filter.
        /// </summary>
        private string GetExtraTableWereClause(out DbParameter[] parameters)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append($"DATE(documentsbodys.CloseDate) >= DATE({_initialDate.ParamHolder}) AND DATE(documentsbodys.CloseDate) <= DATE({_finalDate.ParamHolder})");
            // Without braces this if governs only the single Append that follows.
            if (_docType != EDocumentType.Production)

                stringBuilder.Append(
                    $" AND (documentsbodys.EntityKeyId >= {_initialCustomer.ParamHolder}) AND (documentsbodys.EntityKeyId <= {_finalCustomer.ParamHolder})");

            stringBuilder.Append(
                $" AND (documentsbodys.CloseUserId >= {_initialUser.ParamHolder}) AND" +
                $"(documentsbodys.CloseUserId <= {_finalUser.ParamHolder}) AND (documentsbodys.ItemKeyId >= {_initialItem.ParamHolder} AND documentsbodys.ItemKeyId <= {_finalItem.ParamHolder})");

            if (_docs.Value > 0)
                stringBuilder.Append(" AND documentsbodys.DocumentTypeId = " + _docs.Value);

            if (_showCommentTypeItems.Value)
            {
                stringBuilder.Append(" AND documentsbodys.ItemType <> 12 ");
            }
            
            // Only the date, user and item parameters are always created. Customer parameters are
            // appended below only when the customer clause was written.
            parameters = new[]
            {
                Db.CurrentDatabase.CreateParameter(_initialDate.ParamHolder, _initialDate.Value.DateTimeValue),
                Db.CurrentDatabase.CreateParameter(_finalDate.ParamHolder, _finalDate.Value.DateTimeValue),
                Db.CurrentDatabase.CreateParameter(_initialUser.ParamHolder, _initialUser.Value),
                Db.CurrentDatabase.CreateParameter(_finalUser.ParamHolder, _finalUser.Value),
                Db.CurrentDatabase.CreateParameter(_initialItem.ParamHolder, _initialItem.Value),
                Db.CurrentDatabase.CreateParameter(_finalItem.ParamHolder, _finalItem.Value)
            };

            if (_docType != EDocumentType.Production)
            {
                // Grows the array by copying into a new one two slots longer: slots 6 and 7 hold
                // the customer bounds.
                DbParameter[] augmented = new DbParameter[parameters.Length + 2];
                parameters.CopyTo(augmented, 0);
                augmented[parameters.Length] = Db.CurrentDatabase.CreateParameter(_initialCustomer.ParamHolder, _initialCustomer.Value);
                augmented[parameters.Length + 1] = Db.CurrentDatabase.CreateParameter(_finalCustomer.ParamHolder, _finalCustomer.Value);
                parameters = augmented;
            }
            return stringBuilder.ToString();
        }

        
        /// <summary>
        /// Expects a List&lt;DetailSalesData&gt;; any other IList fails the cast.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<DetailSalesData>)values;
        }

        public override string Id
        {
            get
            {
                // The enum name of the document type, such as Customer, or "-1" for the all-types
                // report.
                return _docType.ToString();
            }
        }
        
        public override string ReportGuid
        {
            get
            {
                // Fixed identifier returned by every instance, whatever its document type.
                return "1471F994-582B-4B61-A201-63483D99F902";
            }
        }
    }
}
