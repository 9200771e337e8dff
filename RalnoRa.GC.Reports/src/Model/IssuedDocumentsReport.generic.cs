/*
 * Builds a configurable report of issued documents, generic over the row type T, for sales,
 * supplier purchase, stock or public-entity sales documents. The constructor stores the document
 * type and public-entity flag, builds the parameter groups in SetupParams, then derives the column
 * set from T. Refresh turns the parameter values into query text, runs the SQL from GetQuery
 * through ReportDataProvider, and maps each result row to a T in FillData via
 * GetValuesFromDataTable, which may then append extra-table fields. The loaded list in _values
 * feeds Values and the bulk print action. Shared fields such as _headerTable steer both query
 * building and row mapping.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections.ObjectModel;

using RalnoRa.GC.Reports.Utils;
using RalnoRa.GC.Reports.Data;

using RalnoRa.Framework;

using RalnoRa.Entities;
using RalnoRa.Utils.Localization;


using RalnoRa.Utils;
using RalnoRa.Data;
using RalnoRa.Data.Providers;

namespace RalnoRa.GC.Reports.Model
{
    public abstract class IssuedDocumentsReport<T> : RalnoRa.GC.Reports.Model.ReportBase where T : IssuedDocumentsData, new()
    {
        #region Parameters

        /// <summary>
        /// Customer key bounds; GetQuery compares them with DocHeader.EntityKeyId after
        /// left-padding both sides to 25 characters.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        /// <summary>
        /// Entity type filter. It stays null unless the report is for Sales and more than two
        /// entity types exist, so every reader checks it for null first.
        /// </summary>
        private ReportParameterList<int> _entityType;

        /// <summary>
        /// Inclusive bounds on DocHeader.CloseUserId, the user who closed the document, not the
        /// creator.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;

        /// <summary>
        /// Column set built from T's properties in the constructor, then trimmed or extended per
        /// document type, and exposed through Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;

        #endregion

        /// <summary>
        /// Sealed, so derived reports cannot change the generator key the grid uses to lay out
        /// columns.
        /// </summary>
        public sealed override string ColumnGenerator => "columnGeneratorStyleWithWidth";


        /// <summary>
        /// Chains to the private constructor with the public-entity flag off.
        /// </summary>
        protected IssuedDocumentsReport(EDocumentType docType) : this(docType, false)
        {
        }

        /// <summary>
        /// Passes the literal 0 as the document type, so the report uses whichever EDocumentType
        /// member has value 0, together with the public-entity filters.
        /// </summary>
        protected IssuedDocumentsReport(bool forPublicEntities) : this(0, forPublicEntities)
        {
        }

        /// <summary>
        /// Rows of the last load. Refresh or SetValues replaces the whole list, and
        /// BulkPrintDocuments reads it.
        /// </summary>
        private List<T> _values = new List<T>();
        private string _name = string.Empty;
        private ReportParameter<RalnoRa.Framework.Date> _initialDate;
        private ReportParameter<RalnoRa.Framework.Date> _finalDate;

        /// <summary>
        /// Document type choice: 0 means no filter, -1 means a fixed group of invoice types, and
        /// any other value is a configured document type Id.
        /// </summary>
        private ReportParameterList<int> _docs;
        private ReportParameterList<int> _series;
        /// <summary>
        /// Chooses the header table and, for public-entity reports, the submission state. GetQuery
        /// and FillData read it directly rather than binding it as a query parameter.
        /// </summary>
        private ReportParameterList<int> _headerTable;
        /// <summary>
        /// Created for every report, but shown in the parameter list only when an extra table is
        /// registered for the document class.
        /// </summary>
        private ReportParameter<bool> _includeExtraFields;
        private EDocumentType _docType;
        private bool _forPublicEntities;

        /// <summary>
        /// Both flags are stored before SetupParams runs because SetupParams reads them to decide
        /// which parameters and choices to build.
        /// </summary>
        private IssuedDocumentsReport(EDocumentType docType, bool forPublicEntities)
        {
            _forPublicEntities = forPublicEntities;
            _docType = docType;

            this.SetupParams();

            // The columns must exist before the branches below trim or extend them.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(T));
            _name = Language.Translate(31216);

            // Each listed document type gets its own title and appends the extendable columns of
            // its matching document class. Other types keep the generic title and only the plain
            // columns of T.
            if (_docType == EDocumentType.Sales)
            {
                if (_forPublicEntities)
                    _name = "Faturação ao Estado e Entidades Públicas";
                else
                    _name = Language.Translate(31527);
                
                RalnoRa.Utils.Extensions.AppendExtendableObjectColumns(typeof(SalesDocument), _columns);
            } else if (_docType == EDocumentType.QuotesToSuppliers)
            {
                _name = Language.Translate(39131);
                RalnoRa.Utils.Extensions.AppendExtendableObjectColumns(typeof(PurchaseDocument), _columns);
            } else if (_docType == EDocumentType.Stock)
            {
                // These four columns are removed from stock reports only.
                var valuesToRemove = new List<string>() { "DiscountValue", "PaidAmount", "DueValue", "DueDate" };
                // Walks backwards so RemoveAt cannot shift an unvisited column into the current
                // index. A forward loop would skip the column that follows each removal.
                for (int i = _columns.Count - 1; i >= 0; i--)
                {
                    if (valuesToRemove.Contains(_columns[i].FieldName))
                        _columns.RemoveAt(i);
                }
                _name = Language.Translate(39132);
                RalnoRa.Utils.Extensions.AppendExtendableObjectColumns(typeof(StockDocument), _columns);
            }

            // Public-entity reports let the user select several rows at once, starting from an
            // empty selection collection.
            if (_forPublicEntities)
            {
                this.AllowMultipleSelection = true;
                SelectedItems = new ObservableCollection<object>();
            }
        }

        /// <summary>
        /// Menu options appear for every document type except Stock, and only while the licence
        /// protection has not expired.
        /// </summary>
        public override bool HasMenuOptions => _docType != EDocumentType.Stock && XDLicence.IsActiveProtectionExpired == false;

        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup pendingDocumentsOptions = null;

            // A document type of -1 yields no menu group, so callers receive null.
            if (_docType != (EDocumentType)(-1))
            {
                pendingDocumentsOptions = new MenuGroup("PendingReportOptions", Language.Translate(4185));

                pendingDocumentsOptions.AppendMenuButton(viewId, "bulkPrint", Language.Translate(43149), new CommandParameter(""),
                        "16x16/print.png", "32x32/print.png", BulkPrintDocuments);
                // The submit button appears only on public-entity reports. Its handler,
                // BulkSubmitDocuments, does nothing unless a derived report overrides it.
                if (_forPublicEntities)
                    pendingDocumentsOptions.AppendMenuButton(viewId, "bulkSubmit", "Integrar com plataforma online", new CommandParameter(""), "16x16/export-cius-pt.png", "32x32/export-cius-pt.png", BulkSubmitDocuments);
            }

            return pendingDocumentsOptions;
        }

        private void BulkPrintDocuments(CommandParameter obj)
        {
            // With no rows loaded nothing is printed, and no confirmation is shown.
            if (_values == null || _values.Count == 0)
                return;

            var reqConfirmacao = MessageDispatcher.Show(RalnoRa.Utils.Localization.Language.Translate(40305), RalnoRa.Utils.Localization.Language.Translate(32275), MessageButton.YesNo);
            if (reqConfirmacao == MessageResult.Yes)
            {
                // Runs before the identifiers are built, so any change it makes to _values is
                // reflected in the print request.
                UpdateValuesWithVisibleData();
                // Each row becomes a DocumentIdentifier built from its type Id, series and number,
                // and the request also carries the report's document type.
                var args = new BulkPrintEventArgs(_values.Select(x => new DocumentIdentifier(x.DocumentTypeId, x.Series, x.Number)).ToList(), _docType);
                GlobalVars.OnBulkPrintRequest(this, args);
            }
        }

        /// <summary>
        /// Empty by default. The submit menu button calls it, so derived public-entity reports
        /// override it to act on the rows.
        /// </summary>
        protected virtual void BulkSubmitDocuments(CommandParameter obj)
        {

        }

        /// <summary>
        /// Builds four parameter groups in a fixed order: dates, customers (with the optional
        /// entity type), users, and a document group whose parameters are assigned at the end
        /// through index 3.
        /// </summary>
        private void SetupParams()
        {
            // Defaults to two months before today, so a new report covers the last two months up
            // to and including today.
            this._initialDate = new ReportParameter<RalnoRa.Framework.Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = RalnoRa.Framework.Date.Today.AddMonths(-2),
                Dynamic = false
            };

            // Defaults to today. Refresh formats both dates as yyyy-MM-dd before the query runs.
            this._finalDate = new ReportParameter<RalnoRa.Framework.Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = RalnoRa.Framework.Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate } });

            this._initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            // The upper bound is 25 'Z' characters, matching the 25-character padding in GetQuery,
            // so padded keys made of digits or capital letters sort at or below it.
            this._finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            // The entity type filter exists only for Sales reports, including public-entity ones.
            if (_docType == EDocumentType.Sales)
            {
                var eType = new EntityTypesProvider();
                var _entityTypes = eType.GetAll();
                // With two or fewer entity types the filter is not created at all, and _entityType
                // stays null.
                if (_entityTypes.Count > 2)
                {
                    _entityType = new ReportParameterList<int>
                    {
                        Name = "EntityType",
                        Caption = Language.Translate(31804),
                        Value = -1,
                        ParamHolder = "@p_entitytype"
                    };
                    // -1 is the "all" choice. GetQuery filters only when the value is zero or
                    // greater.
                    _entityType.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072)));
                    foreach (var item in _entityTypes)
                    {
                        if (item.Id != 1) //1-> é o type de Fornecedor, que deve ser excluidao da listagem
                            _entityType.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
                    }
                }
            }

            // When the entity type filter exists, it joins the customer group rather than a group
            // of its own.
            var list = new List<ReportParameter>() { _initialCustomer, _finalCustomer };
            if (_entityType != null)
                list.Add(_entityType);
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021)) { Parameters = list });

            this._initialUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            // The default bounds of 0 and 999999999 leave the user filter open for any closing
            // user Id in that range.
            this._finalUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069)){ Parameters = new List<ReportParameter> { _initialUser, _finalUser }});

            // Added empty so it becomes the fourth group. Its parameter list is filled at the end
            // of this method.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            var paramsList = new List<ReportParameter>(1);
            // The list capacity of 1 is only an initial size; up to four parameters are added
            // below.
            _docs = new ReportParameterList<int>();
            _docs.Name = "DocumentTypeId";
            _docs.Caption = Language.Translate(33071);
            // 0 is the default "all" choice and adds no document filter in GetQuery.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));
            // && binds tighter than ||, so -1 is offered for non-public Sales reports and for
            // every QuotesToSuppliers report. Public-entity reports instead get the invoice type
            // group automatically in GetQuery when 0 is chosen.
            if (_docType == EDocumentType.Sales && _forPublicEntities == false || _docType == EDocumentType.QuotesToSuppliers)
            {
                _docs.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(37812)));
            }

            // By default every configured document type is a candidate for the list.
            List<XConfigDocumentsTypesBE> documentTypes = GlobalVars.GlobalListXConfigDocumentsTypes;
            if(_forPublicEntities)
            {
                // Public-entity reports list only the configured types that
                // IsFiscalSaleDocument(true) accepts.
                documentTypes = GlobalVars.GlobalListXConfigDocumentsTypes.Where(x => x.IsFiscalSaleDocument(true)).ToList();
            }
            foreach (XConfigDocumentsTypesBE item in documentTypes)
            {
                // Reads as: the item matches the report's type, or the report type is -1 and the
                // item is a Sales or QuotesToSuppliers type. For example, a Stock document type is
                // listed only on a Stock report.
                if (item.DocumentType == (int)_docType || ((int)_docType == -1) && (item.DocumentType == (int)EDocumentType.Sales || item.DocumentType == (int)EDocumentType.QuotesToSuppliers))
                {
                    _docs.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
                }
            }
            // Starts on "all", so a new report applies no document type filter.
            _docs.Value = 0;
            _docs.ParamHolder = "@docTypeId";

            _series = new ReportParameterList<int>();
            _series.Name = "SerieId";
            _series.Caption = Language.Translate(37875);
            // 0 is the "all series" choice and makes GetQuery skip the series filter.
            _series.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
            _series.ParamHolder = "@serieId";
            // Every configured series is listed, whatever the document type.
            foreach (XConfigDocumentsSeriesBE item in GlobalVars.GlobalListXConfigDocumentsSeries)
            {
                _series.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
            }

            paramsList.Add(_docs);
            paramsList.Add(_series);

            // Tipo de documentos: Todos, Só Anulados
            _headerTable = new ReportParameterList<int>();
            // 0 and 1 select the normal or the cancelled header table. 2 and 3 exist only for
            // public-entity reports and filter on submission state.
            _headerTable.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(43132)));
            _headerTable.ValueList.Add(new KeyValuePair<int, string>(1, Language.Translate(43133)));
            if (_forPublicEntities)
            {
                _headerTable.ValueList.Add(new KeyValuePair<int, string>(2, "Submetidos"));
                _headerTable.ValueList.Add(new KeyValuePair<int, string>(3, "Não submetidos"));
            }
            _headerTable.Value = 0;
            paramsList.Add(_headerTable);

            _includeExtraFields = new ReportParameter<bool>();
            _includeExtraFields.Name = "IncludeExtraFields";
            _includeExtraFields.Caption = Language.Translate(39133);
            _includeExtraFields.Value = false;

            // The checkbox is shown only when the report's document class has a registered extra
            // table. GetValuesFromDataTable checks the same condition before filling.
            if (_docType == EDocumentType.Sales && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(SalesDocument).Name))
            {
                paramsList.Add(_includeExtraFields);
            }
            else if (_docType == EDocumentType.QuotesToSuppliers && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(PurchaseDocument).Name))
            {
                paramsList.Add(_includeExtraFields);
            }
            else if (_docType == EDocumentType.Stock && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(StockDocument).Name))
            {
                paramsList.Add(_includeExtraFields);
            }

            // Index 3 is the empty group added earlier, counting the groups added in this method.
            // Adding or reordering groups above would assign these parameters to the wrong group.
            ParameterGroups[3].Parameters = paramsList;
        }

        public override string Name => _name;

        public override System.Collections.IList Values => _values;
        public override void Refresh()
        {
            // Dates are passed as yyyy-MM-dd text, and the SQL wraps them in date(), so time parts
            // play no role.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // Customer bounds go in unchanged; the padding is applied inside the SQL.
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;

            // User bounds go in as their decimal text, so 999999999 becomes "999999999".
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";
            // GetQuery is rebuilt on every refresh because its clauses depend on the current
            // choices, such as series, document type and header table.
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            // A null table leaves the previous rows in _values. The cast holds because
            // GetValuesFromDataTable returns a List<T>.
            if(dt != null)
                _values = (List<T>)GetValuesFromDataTable(dt);
            
            // Listeners are notified after _values is updated, so they see the new rows.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType => typeof(T);

        public override ReportQuery GetQuery()
        {
            var hAccStatusExtra = string.Empty;
            var seriesClause = string.Empty;
            // The series filter is added only when a specific series is chosen. Its value stays a
            // placeholder and is not spliced into the text.
            if (_series.Value != 0)
            {
                seriesClause = " and DocHeader.SerieId = " + _series.ParamHolder + " ";
            }

            var docClause = string.Empty;
            // -1 selects a fixed set of invoice type codes for Sales or QuotesToSuppliers; other
            // document types get no clause from -1. For example, Sales with -1 adds the six sales
            // codes, while a specific Id such as 12 adds DocHeader.DocumentTypeId = @docTypeId.
            if (_docs.Value == -1)
            {
                if (_docType == EDocumentType.Sales)
                {
                    docClause = " and doctype.InvoiceType IN ('FT','FS','VD','FR','NC','ND')";
                }
                else if (_docType == EDocumentType.QuotesToSuppliers)
                {
                    docClause = " and doctype.InvoiceType IN ('FTF','FSF','VDF','FRF','NCF','NDF')";
                }
            }
            else if (_docs.Value != 0)
            {
                docClause = " and DocHeader.DocumentTypeId = " + _docs.ParamHolder + " ";
            }

            var documentTypeClause = string.Empty;
            // Restricts rows to the report's document family. -1 skips this, so Sales and
            // QuotesToSuppliers types can both appear. The enum value is spliced into the SQL as
            // an integer.
            if (_docType != (EDocumentType)(-1))
            {
                documentTypeClause = " and doctype.DocumentType = " + (int)_docType + " ";
            }

            var entityTypeClause = string.Empty;
            var entityTypeTables = string.Empty;
            // The join and the filter are added together because the clause references
            // EntitiesTypes, and -1 ("all") adds neither. For example, a Value of 3 joins
            // EntitiesTypes and keeps only entities linked to type 3.
            if (_entityType != null && _entityType.Value >= 0)
            {
                entityTypeTables = " left join EntitiesTypes on EntitiesTypes.EntityKeyId = Entity.KeyId ";
                entityTypeClause = " and EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder + " ";
            }

            var showPublicDocuments = string.Empty;

            // Public-entity reports fall back to the sales invoice codes when no document choice
            // narrowed the rows. They keep only headers whose extra data is marked as public
            // entity and add WasSubmitted to the selected columns.
            if (_forPublicEntities)
            {
                if (string.IsNullOrWhiteSpace(docClause))
                    docClause = " and doctype.InvoiceType IN ('FT','FS','VD','FR','NC','ND')";

                showPublicDocuments = " and DocHeaderED.IsPublicEntity";
                hAccStatusExtra = ", DocHeaderED.WasSubmitted";

                // 2 keeps only submitted documents and 3 keeps only unsubmitted ones. Both still
                // read the normal header table, since only 1 switches tables.
                if (_headerTable.Value == 2)
                {
                    showPublicDocuments += $" and DocHeaderED.WasSubmitted=1";
                }
                else if (_headerTable.Value == 3)
                {
                    showPublicDocuments += $" and DocHeaderED.WasSubmitted=0";
                }
            }

            string headerTable = "documentsheaders";
            // Choice 1 reads the cancelled headers table under the same DocHeader alias, so the
            // rest of the SQL is unchanged.
            if (_headerTable.Value == 1)
            {
                headerTable = "docheaderscanceled";
            }

            var query = new ReportQuery();
            // Amounts are converted with CurrencyRate. Total, net, tax, gross and to-pay are
            // negated when CashierFlow is 2; for example, Total 100 at rate 1.5 with CashierFlow 2
            // gives -150. TotalGrossAmount is Total plus TotalDiscounts. TotalToPay is Total minus
            // TotalHoldingTaxes plus RoundValue, so 100, 5 and 0.02 at rate 1 give 95.02.
            query.Sql = "select \r\n                        \tDocHeader.Id as DocumentId,\r\n                            DocHeader.Terminal as Terminal,\r\n                            DocHeader.Session as Session,\r\n                            DocHeader.Shift as Shift,\r\n                            DocHeader.SerieId as Series,\r\n                            DocHeader.Number as Number,\r\n                            DocHeader.TotalCustomers as TotalCustomers,\r\n                            DocHeader.OsDate as OsDate,\r\n                            DocHeader.CreationDate as CreationDate,\r\n                            DocHeader.CreationUserId as CreationUserId,\r\n                            DocHeader.CloseUserId as CloseUserId,\r\n                            DocHeader.SyncStamp as CloseDate,\r\n                            DocHeader.EntityKeyId as EntityKeyId,\r\n                            DocHeader.EntityDescription as EntityDescription,\r\n                            DocHeader.EntityAddress as EntityAddress,\r\n                            DocHeader.EntityPostalCode as EntityPostalCode,\r\n                            DocHeader.entitycity as EntityCity,\r\n                            DocHeader.entitystate as EntityState,\r\n                            DocHeader.EntityVat as EntityVat,\r\n                            DocHeader.CurrencyId as CurrencyId,\r\n                            DocHeader.CurrencyRate as CurrencyRate,\r\n                            DocHeader.Discount as Discount,\r\n                            DocHeader.DiscountValue as DiscountValue,\r\n                            DocHeader.RoundValue as RoundValue,\r\n                            CASE\r\n                    \t          WHEN DocHeader.CashierFlow = 2 THEN - (DocHeader.Total * CurrencyRate)\r\n                    \t        ELSE (DocHeader.Total * CurrencyRate)\r\n                    \t    END as Total,\r\n                            DocHeader.TotalDiscounts * CurrencyRate as TotalDiscounts ,\r\n                            DocHeader.TotalHoldingTaxes * CurrencyRate as TotalHoldingTaxes ,\r\n                            CASE\r\n                    \t        WHEN DocHeader.CashierFlow = 2 THEN - (DocHeader.TotalNetAmount * CurrencyRate)\r\n                    \t        ELSE (DocHeader.TotalNetAmount * CurrencyRate)\r\n                    \t    END as TotalNetAmount,\r\n                            CASE\r\n                    \t        WHEN DocHeader.CashierFlow = 2 THEN - (DocHeader.TotalTaxAmount * CurrencyRate)\r\n                    \t        ELSE (DocHeader.TotalTaxAmount * CurrencyRate)\r\n                    \t    END as TotalTaxAmount,\r\n                            DocHeader.PaymentType as PaymentType,\r\n                            DocHeader.DocumentTypeId as DocumentTypeId,\r\n                            DocHeader.Obs as Observation,\r\n                            DocHeader.IdShop as IdShop,\r\n                            DocHeader.DueDate as DueDate,\r\n                            DocHeader.LoadPlaceDate as LoadPlaceDate,\r\n                            DocHeader.UnloadPlaceDate as UnloadPlaceDate,\r\n                            DocHeader.LoadPlaceDescription as LoadPlaceDescription,\r\n                            DocHeader.UnloadPlaceDescription as UnloadPlaceDescription,\r\n                            DocHeader.CarrierDescription as CarrierDescription,\r\n                            DocHeader.HoldingTaxValue as HoldingTaxValue,\r\n                            DocHeader.DueValue as DueValue,\r\n                            DocHeader.ATDocCodeID as ATDocCodeID,\r\n                            DocHeader.NumberCopies as NumberCopies,\r\n                            DocHeader.PaymentModeId as PaymentModeId,\r\n                            DocHeader.Guid as Guid,\r\n                            DocHeader.HasTaxIncludedPrices as HasTaxIncludedPrices,\r\n                            DocHeader.DiscountPercent1 as DiscountPercent1,\r\n                            DocHeader.DiscountPercent2 as DiscountPercent2,\r\n                            DocHeader.DiscountPercent3 as DiscountPercent3,\r\n                            DocHeader.LineDiscountAmount as LineDiscountAmount,\r\n                            DocHeader.PaidAmount * CurrencyRate as PaidAmount,\r\n                            DocHeader.EntityAddressId as EntityAddressId,\r\n                            DocHeader.EntityCountry as EntityCountry,\r\n                            DocHeader.CashierFlow as CashierFlow,\r\n                            DocHeader.InvoiceType as InvoiceType,\r\n                            DocHeader.DocumentKeyId as DocumentKeyId,\r\n                            DocHeader.ExtraDocReference as ExtraDocReference,\r\n                            DocHeader.StatusReason as StatusReason,\r\n                            DocHeader.EmissionReason as EmissionReason,\r\n                            doctype.EntityType as DocTypeEntityType,\r\n                            doctype.Description as DocTypeDescription,\r\n                            doctype.KeyId as DocTypeKeyId,\r\n                            doctype.DocumentType as DocTypeDocumentType,\r\n                            doctype.StockBehaviour as DocTypeStockBehaviour,\r\n                            Entity.EntityType as EntityType,\r\n                            Entity.Name as EntityName,\r\n                            Entity.SalesMan as EntitySalesMan,\r\n                            Entity.SalesZoneId as SalesZoneId,\r\n                            CreationUser.Name as CreationUserName, \r\n                            CloseUser.Name as CloseUserName,\r\n                            PaymentTypes.Description as PaymentTypeDescription,\r\n                            if(saleszone.Description is null, 'Sem Zona',saleszone.Description) as SalesZoneName,\r\n                            CASE\r\n                    \t        WHEN DocHeader.CashierFlow = 2 THEN -((DocHeader.Total + DocHeader.TotalDiscounts) * CurrencyRate)\r\n                                ELSE ((DocHeader.Total + DocHeader.TotalDiscounts) * CurrencyRate)\r\n                    \t    END as TotalGrossAmount,\r\n                            CASE\r\n                    \t         WHEN DocHeader.CashierFlow = 2 THEN - ((DocHeader.Total - DocHeader.TotalHoldingTaxes + DocHeader.RoundValue) * CurrencyRate)\r\n                                ELSE ((DocHeader.Total - DocHeader.TotalHoldingTaxes + DocHeader.RoundValue) * CurrencyRate)\r\n                    \t    END as TotalToPay,\r\n                            DocHeaderED.Status AS ExtraDataStatus" + hAccStatusExtra + "\r\n                        from\r\n                        \t" + headerTable + " as DocHeader\r\n                                left join\r\n                        \tdocumentsheadersextradata as DocHeaderED on DocHeaderED.Guid = DocHeader.Guid\r\n                        \t\tinner join\r\n                        \txconfigdocumentstypes as doctype on doctype.Id = DocHeader.DocumentTypeId\r\n                        \t\tleft join\r\n                        \tentities as Entity on Entity.KeyId = DocHeader.EntityKeyId\r\n                        \t\tleft join\r\n                        \tUsers as CreationUser on CreationUser.Id = DocHeader.CreationUserId\r\n                        \t\tleft join\r\n                        \tUsers as CloseUser on CloseUser.Id = DocHeader.CloseUserId\r\n                        \t\tleft join\r\n                        \txconfigpaymenttypes as PaymentTypes on PaymentTypes.Id = DocHeader.PaymentType\r\n                        \t\tleft join\r\n                        \tsaleszone on saleszone.Id = Entity.SalesZoneId \r\n                            " + entityTypeTables + "\r\n                        " + ReportQuery.WHERE_CLAUSE + "\r\n                        order by DocHeader.CreationDate asc;";
            // Dates are compared on their date part only. Customer keys and bounds are left-padded
            // with '#' to 25 characters so keys of different lengths compare at equal width; for
            // example, "42" becomes 23 '#' followed by "42". The optional clauses are appended in
            // order, and each begins with " and".
            query.WhereClause = "where\r\n                                    date(DocHeader.CreationDate) >= date(" + this._initialDate.ParamHolder + ") and date(DocHeader.CreationDate) <= date(" + this._finalDate.ParamHolder + ")\r\n                                    \tand\r\n                                    LPAD(DocHeader.EntityKeyId, 25, '#') BETWEEN LPAD(" + this._initialCustomer.ParamHolder + ", 25, '#') AND LPAD(" + this._finalCustomer.ParamHolder + ", 25, '#')\r\n                                    \tand\r\n                                    DocHeader.CloseUserId >= " + this._initialUser.ParamHolder + " and DocHeader.CloseUserId <= " + this._finalUser.ParamHolder + seriesClause + docClause + documentTypeClause + entityTypeClause + showPublicDocuments;
            // The same table name is used for every document type and every T.
            query.DataTableName = "IssuedSalesReport";

            return query;
        }

        public override System.Collections.ObjectModel.ObservableCollection<Column> Columns => _columns;

        public override System.Collections.IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            // An empty list is returned when dataTable is null.
            var list = new List<T>();
            try
            {
                if (dataTable != null)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        // FillData is virtual, so derived reports can map further columns for each
                        // row.
                        T item = FillData(dataTable.Rows[i]);
                        list.Add(item);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Extra fields are filled after every row is mapped. The where clause filters on the
            // same date, customer and user parameters as the main query.
            if (_includeExtraFields.Value)
            {
                DbParameter[] parameters;
                var query = this.GetExtraTableWereClause(out parameters);
                // These conditions mirror the ones in SetupParams that show the checkbox, so the
                // provider for the matching document class fills the list. Other document types
                // skip this step even when the flag is set.
                if (this._docType == EDocumentType.Sales && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(SalesDocument).Name))
                    new ExtendableObjectDataProvider<SalesDocument>().FillAll(list, query, parameters);
                else if (this._docType == EDocumentType.QuotesToSuppliers && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(PurchaseDocument).Name))
                    new ExtendableObjectDataProvider<PurchaseDocument>().FillAll(list, query, parameters);
                else if (this._docType == EDocumentType.Stock && GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(StockDocument).Name))
                    new ExtendableObjectDataProvider<StockDocument>().FillAll(list, query, parameters);
            }

            return list;
        }

        /// <summary>
        /// Uses the DocumentsHeaders name rather than the DocHeader alias. The two dates, the two
        /// customer bounds and the two user bounds are bound as parameters.
        /// </summary>
        private string GetExtraTableWereClause(out DbParameter[] parameters)
        {
            var query = $@"DATE(DocumentsHeaders.CreationDate) >= DATE({this._initialDate.ParamHolder}) AND DATE(DocumentsHeaders.CreationDate) <= DATE({this._finalDate.ParamHolder}) AND
                           DocumentsHeaders.EntityKeyId >= {this._initialCustomer.ParamHolder} AND DocumentsHeaders.EntityKeyId <= {this._finalCustomer.ParamHolder} AND
                           DocumentsHeaders.CloseUserId >= {this._initialUser.ParamHolder} AND DocumentsHeaders.CloseUserId <= {this._finalUser.ParamHolder};";

            // Six parameters, in the same order as the placeholders above. Dates are bound as
            // DateTime values rather than the text that Refresh uses.
            parameters = new DbParameter[6];
            parameters[0] = new MySqlConnector.MySqlParameter(this._initialDate.ParamHolder, this._initialDate.Value.DateTimeValue);
            parameters[1] = new MySqlConnector.MySqlParameter(this._finalDate.ParamHolder, this._finalDate.Value.DateTimeValue);
            parameters[2] = new MySqlConnector.MySqlParameter(this._initialCustomer.ParamHolder, this._initialCustomer.Value);
            parameters[3] = new MySqlConnector.MySqlParameter(this._finalCustomer.ParamHolder, this._finalCustomer.Value);
            parameters[4] = new MySqlConnector.MySqlParameter(this._initialUser.ParamHolder, this._initialUser.Value);
            parameters[5] = new MySqlConnector.MySqlParameter(this._finalUser.ParamHolder, this._finalUser.Value);

            return query;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // The direct cast throws InvalidCastException for a list that is not a List<T>. A null
            // list is accepted, and BulkPrintDocuments treats it as empty.
            _values = (List<T>)values;
        }

        /// <summary>
        /// Copies each column of the row onto a new T only when it is not DBNull, so missing values
        /// keep the defaults from T's constructor. Column names must match the aliases in GetQuery.
        /// </summary>
        public virtual T FillData(DataRow dr)
        {
            T item = new T();

            #region Preenchimento dos campos
            #region DocTypeKeyId
            if (dr.IsNull("DocTypeKeyId") == false)
            {
                item.TypeKeyId = dr["DocTypeKeyId"].ToString();
            }
            #endregion DocTypeKeyId
            #region DocTypeDescription
            if (dr.IsNull("DocTypeDescription") == false)
            {
                item.TypeDescription = dr["DocTypeDescription"].ToString();
            }
            #endregion DocTypeDescription
            #region Number
            // Convert.ToInt32 accepts numeric types such as long or decimal from the provider,
            // provided the value fits in Int32.
            if (dr.IsNull("Number") == false)
            {
                item.Number = Convert.ToInt32(dr["Number"]);
            }
            #endregion Number
            #region Series
            if (dr.IsNull("Series") == false)
            {
                item.Series = Convert.ToInt32(dr["Series"]);
            }
            #endregion Series
            #region Terminal
            if (dr.IsNull("Terminal") == false)
            {
                item.Terminal = Convert.ToInt32(dr["Terminal"]);
            }
            #endregion Terminal
            #region Shift
            if (dr.IsNull("Shift") == false)
            {
                item.Shift = Convert.ToInt32(dr["Shift"]);
            }
            #endregion Shift
            #region Session
            if (dr.IsNull("Session") == false)
            {
                item.Session = Convert.ToInt32(dr["Session"]);
            }
            #endregion Session
            #region OsDate
            if (dr.IsNull("OsDate") == false)
            {
                item.OsDate = Convert.ToDateTime(dr["OsDate"]);
            }
            #endregion OsDate
            #region CreateDate
            if (dr.IsNull("CreationDate") == false)
            {
                item.CreateDate = Convert.ToDateTime(dr["CreationDate"]);
            }
            #endregion CreateDate
            #region CreationUserId
            if (dr.IsNull("CreationUserId") == false)
            {
                item.CreationUserId = Convert.ToInt32(dr["CreationUserId"]);
            }
            #endregion CreationUserId
            #region CreationUserName
            if (dr.IsNull("CreationUserName") == false)
            {
                item.CreationUserName = dr["CreationUserName"].ToString();
            }
            #endregion CreationUserName
            #region CloseDate
            if (dr.IsNull("CloseDate") == false)
            {
                item.CloseDate = Convert.ToDateTime(dr["CloseDate"]);
            }
            #endregion CloseDate
            #region CloseUserId
            if (dr.IsNull("CloseUserId") == false)
            {
                item.CloseUserId = Convert.ToInt32(dr["CloseUserId"]);
            }
            #endregion CloseUserId
            #region CloseUserName
            if (dr.IsNull("CloseUserName") == false)
            {
                item.CloseUserName = dr["CloseUserName"].ToString();
            }
            #endregion CloseUserName
            #region DueDate
            if (dr.IsNull("DueDate") == false)
            {
                item.DueDate = Convert.ToDateTime(dr["DueDate"]);
            }
            #endregion DueDate
            #region EntityKeyId
            if (dr.IsNull("EntityKeyId") == false)
            {
                item.EntityKeyId = dr["EntityKeyId"].ToString();
            }
            #endregion EntityKeyId
            #region EntityDescription
            if (dr.IsNull("EntityDescription") == false)
            {
                item.EntityDescription = dr["EntityDescription"].ToString();
            }
            #endregion EntityDescription
            #region EntityAddress
            if (dr.IsNull("EntityAddress") == false)
            {
                item.EntityAddress = dr["EntityAddress"].ToString();
            }
            #endregion EntityAddress
            #region EntityPostalCode
            if (dr.IsNull("EntityPostalCode") == false)
            {
                item.EntityPostalCode = dr["EntityPostalCode"].ToString();
            }
            #endregion EntityPostalCode
            #region EntityCity
            if (dr.IsNull("EntityCity") == false)
            {
                item.EntityCity = dr["EntityCity"].ToString();
            }
            #endregion EntityCity
            #region EntityState
            if (dr.IsNull("EntityState") == false)
            {
                item.EntityState = dr["EntityState"].ToString();
            }
            #endregion EntityState
            #region EntityVat
            if (dr.IsNull("EntityVat") == false)
            {
                item.EntityVat = dr["EntityVat"].ToString();
            }
            #endregion EntityVat
            #region DiscountValue
            if (dr.IsNull("DiscountValue") == false)
            {
                item.DiscountValue = Convert.ToDecimal(dr["DiscountValue"]);
            }
            #endregion DiscountValue
            #region TotalNetAmount
            if (dr.IsNull("TotalNetAmount") == false)
            {
                item.TotalNetAmount = Convert.ToDecimal(dr["TotalNetAmount"]);
            }
            #endregion TotalNetAmount
            #region TotalTaxAmount
            if (dr.IsNull("TotalTaxAmount") == false)
            {
                item.TotalTaxAmount = Convert.ToDecimal(dr["TotalTaxAmount"]);
            }
            #endregion TotalTaxAmount
            #region TotalDiscounts
            if (dr.IsNull("TotalDiscounts") == false)
            {
                item.TotalDiscounts = Convert.ToDecimal(dr["TotalDiscounts"]);
            }
            #endregion TotalDiscounts
            #region TotalGrossAmount
            if (dr.IsNull("TotalGrossAmount") == false)
            {
                item.TotalGrossAmount = Convert.ToDecimal(dr["TotalGrossAmount"]);
            }
            #endregion TotalGrossAmount
            #region Total
            if (dr.IsNull("Total") == false)
            {
                item.Total = Convert.ToDecimal(dr["Total"]);
            }
            #endregion Total
            #region TotalToPay
            if (dr.IsNull("TotalToPay") == false)
            {
                item.TotalToPay = Convert.ToDecimal(dr["TotalToPay"]);
            }
            #endregion TotalToPay
            #region DiscountPercent1
            if (dr.IsNull("DiscountPercent1") == false)
            {
                item.DiscountPercent1 = Convert.ToDecimal(dr["DiscountPercent1"]);
            }
            #endregion DiscountPercent1
            #region DiscountPercent2
            if (dr.IsNull("DiscountPercent2") == false)
            {
                item.DiscountPercent2 = Convert.ToDecimal(dr["DiscountPercent2"]);
            }
            #endregion DiscountPercent2
            #region DiscountPercent3
            if (dr.IsNull("DiscountPercent3") == false)
            {
                item.DiscountPercent3 = Convert.ToDecimal(dr["DiscountPercent3"]);
            }
            #endregion DiscountPercent3
            #region PaymentType
            if (dr.IsNull("PaymentType") == false)
            {
                item.PaymentTypeId = Convert.ToInt32(dr["PaymentType"]);
            }
            #endregion PaymentType
            #region PaymentTypeDescription
            if (dr.IsNull("PaymentTypeDescription") == false)
            {
                item.PaymentTypeDescription = dr["PaymentTypeDescription"].ToString();
            }
            #endregion PaymentTypeDescription
            #region Observations
            if (dr.IsNull("Observation") == false)
            {
                item.Observations = dr["Observation"].ToString();
            }
            #endregion Observations
            #region IdShop
            if (dr.IsNull("IdShop") == false)
            {
                item.ShopId = Convert.ToInt32(dr["IdShop"]);
            }
            #endregion IdShop
            #region LoadPlaceDate
            if (dr.IsNull("LoadPlaceDate") == false)
            {
                item.LoadPlaceDate = Convert.ToDateTime(dr["LoadPlaceDate"]);
            }
            #endregion LoadPlaceDate
            #region LoadPlaceDescription
            if (dr.IsNull("LoadPlaceDescription") == false)
            {
                item.LoadPlaceDescription = dr["LoadPlaceDescription"].ToString();
            }
            #endregion LoadPlaceDescription
            #region UnloadPlaceDate
            if (dr.IsNull("UnloadPlaceDate") == false)
            {
                item.UnloadPlaceDate = Convert.ToDateTime(dr["UnloadPlaceDate"]);
            }
            #endregion UnloadPlaceDate
            #region UnloadPlaceDescription
            if (dr.IsNull("UnloadPlaceDescription") == false)
            {
                item.UnloadPlaceDescription = dr["UnloadPlaceDescription"].ToString();
            }
            #endregion UnloadPlaceDescription
            #region CarrierDescription
            if (dr.IsNull("CarrierDescription") == false)
            {
                item.CarrierDescription = dr["CarrierDescription"].ToString();
            }
            #endregion CarrierDescription
            #region HoldingTaxValue
            if (dr.IsNull("HoldingTaxValue") == false)
            {
                item.HoldingTaxValue = Convert.ToDecimal(dr["HoldingTaxValue"]);
            }
            #endregion HoldingTaxValue
            #region TotalHoldingTaxes
            if (dr.IsNull("TotalHoldingTaxes") == false)
            {
                item.TotalHoldingTaxes = Convert.ToDecimal(dr["TotalHoldingTaxes"]);
            }
            #endregion TotalHoldingTaxes
            #region DueValue
            if (dr.IsNull("DueValue") == false)
            {
                item.DueValue = Convert.ToDecimal(dr["DueValue"]);
            }
            #endregion DueValue
            #region PaidAmount
            if (dr.IsNull("PaidAmount") == false)
            {
                item.PaidAmount = Convert.ToDecimal(dr["PaidAmount"]);

                // Stored as paid minus due, which relies on DueValue having been read just above.
                // For example, PaidAmount 80 and DueValue 20 store 60. When DueValue is null, T's
                // default DueValue is subtracted.
                item.PaidAmount = item.PaidAmount - item.DueValue;
            }
            #endregion PaidAmount
            #region PaymentModeId
            if (dr.IsNull("PaymentModeId") == false)
            {
                item.PaymentModeId = Convert.ToInt32(dr["PaymentModeId"]);
            }
            #endregion PaymentModeId
            #region NumberCopies
            if (dr.IsNull("NumberCopies") == false)
            {
                item.NumberCopies = Convert.ToInt32(dr["NumberCopies"]);
            }
            #endregion NumberCopies
            #region CurrencyId
            if (dr.IsNull("CurrencyId") == false)
            {
                item.CurrencyId = Convert.ToInt32(dr["CurrencyId"]);
            }
            #endregion CurrencyId
            #region ATDocCodeID
            if (dr.IsNull("ATDocCodeID") == false)
            {
                item.ATDocCodeID = dr["ATDocCodeID"].ToString();
            }
            #endregion ATDocCodeID
            #region LineDiscountAmount
            if (dr.IsNull("LineDiscountAmount") == false)
            {
                item.LineDiscountAmount = Convert.ToDecimal(dr["LineDiscountAmount"]);
            }
            #endregion LineDiscountAmount
            #region RoundValue
            if (dr.IsNull("RoundValue") == false)
            {
                item.RoundValue = Convert.ToDecimal(dr["RoundValue"]);
            }
            #endregion RoundValue
            #region HasTaxIncludedPrices
            if (dr.IsNull("HasTaxIncludedPrices") == false)
            {
                item.HasTaxIncludedPrices = DbUtil.GetBoolean(dr["HasTaxIncludedPrices"]);
            }
            #endregion HasTaxIncludedPrices
            #region Extra

            // Rows read from the cancelled headers table are flagged as deleted.
            if (_headerTable.Value == 1)
            {
                item.Deleted = true;
            }

            // The lookup still finds the SalesZoneId alias because DataRow column names fall back
            // to a case-insensitive match.
            if (dr.IsNull("SaleszoneId") == false)
            {
                item.SalesZoneId = Convert.ToInt32(dr["SaleszoneId"]);
            }

            if (dr.IsNull("SalesZoneName") == false)
            {
                item.SalesZoneName = dr["SalesZoneName"].ToString();
            }

            if (dr.IsNull("Guid") == false)
                item.Guid = dr.Field<string>("Guid");

            // Unlike Convert.ToInt32 above, Field<int> unboxes directly, so the stored column type
            // must be int.
            if (dr.IsNull("DocumentTypeId") == false)
                item.DocumentTypeId = dr.Field<int>("DocumentTypeId");

            if (dr.IsNull("ExtraDocReference") == false)
                item.ExtraDocReference = dr.Field<string>("ExtraDocReference");

            // The short document name is built only when type, series and number are all set;
            // otherwise it keeps its default.
            if (item.DocumentTypeId != 0 && item.Series > 0 && item.Number > 0)
            {
                item.DocShotName = new DocumentIdentifier(item.DocumentTypeId, item.Series, item.Number).ToString();
            }

            if (dr.IsNull("CashierFlow") == false)
                item.CashierFlow = dr.Field<int>("CashierFlow");

            if (dr.IsNull("DocTypeDocumentType") == false)
                item.DocumentType = dr.Field<int>("DocTypeDocumentType");

            // For cancelled documents the StatusReason column is used as the reason, stored in the
            // same EmissionReason property.
            if (_headerTable.Value == 1)
            {
                if (dr.IsNull("StatusReason") == false)
                    item.EmissionReason = dr.Field<string>("StatusReason");
            }
            else
            {
                if (dr.IsNull("EmissionReason") == false)
                    item.EmissionReason = dr.Field<string>("EmissionReason");
            }


            if (dr.IsNull("ExtraDataStatus") == false)
                item.ExtraDataStatus = dr.Field<string>("ExtraDataStatus");

            // Attaches the cached entity for the row's customer key when the global cache holds
            // it; otherwise EntityData stays unset.
            if (GlobalVars.GlobalDictionaryEntities.ContainsKey(item.EntityKeyId))
            {
                item.EntityData = GlobalVars.GlobalDictionaryEntities[item.EntityKeyId];
            }
            #endregion Extra
            #endregion Preenchimento dos campos

            return item;
        }

        public override string Id
        {
            get
            {
                // Public-entity reports share one Id whatever their document type. Other reports
                // use the enum name, such as "Sales".
                if (_forPublicEntities)
                {
                    return "PublicEntitiesSales";
                }
                return _docType.ToString();
            }
        }


        /// <summary>
        /// The same constant for every T and every document type, so all variants of this report
        /// share it.
        /// </summary>
        public override string ReportGuid { get { return "73590113-20d1-4085-93fb-531f7a22f904"; } }
    }
}
