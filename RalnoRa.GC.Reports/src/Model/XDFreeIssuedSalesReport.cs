/*
 * Builds a report of sales document headers that carry a header-level extra-field reference to one
 * of three extra-field tables. The rows are filtered by close date, customer key range, closing
 * user range and document type, then read into XDFreeIssuedSalesData objects. The constructor
 * builds the parameter groups once. Refresh copies parameter values into their ParamValue form,
 * asks GetQuery for SQL built from the current selections, runs it through ReportDataProvider with
 * ParameterGroups, and replaces _values with the rows mapped by GetValuesFromDataTable. The table
 * selector's SelectionChanged handler keeps only the matching registry lookup visible, and setting
 * BindingObject picks a table and record and then refreshes at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The translation id here is the same one Name uses, and the data type matches ValuesType, so
    /// the attribute metadata and the runtime properties describe the same report.
    /// </summary>
    [ClassTranslation(37321)]
    [ReportDataType(typeof(XDFreeIssuedSalesData))]
    public class XDFreeIssuedSalesReport : ReportBase
    {
        /// <summary>
        /// Holds the rows of the latest successful refresh or of SetValues; the reference is
        /// replaced, not filled in place, so a list obtained earlier from Values keeps the old
        /// rows.
        /// </summary>
        private List<XDFreeIssuedSalesData> _values = new List<XDFreeIssuedSalesData>();
        /// <summary>
        /// The customer bounds are string keys compared with &gt;= and &lt;= against
        /// DocHeader.EntityKeyId, so the range is inclusive at both ends and follows the database's
        /// string ordering.
        /// </summary>
        private ReportParameterLookup<string, RalnoRa.Entities.Entity> _initialCustomer;
        private ReportParameterLookup<string, RalnoRa.Entities.Entity> _finalCustomer;
        /// <summary>
        /// The user bounds are int ids compared with CloseUserId, inclusive at both ends; Refresh
        /// turns them into text before the query runs.
        /// </summary>
        private ReportParameterLookup<int, RalnoRa.Entities.UserBE> _initialUser;
        private ReportParameterLookup<int, RalnoRa.Entities.UserBE> _finalUser;
        /// <summary>
        /// Filled once in the constructor from the data type and returned by Columns; parameter
        /// changes never alter it.
        /// </summary>
        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Holds the document-type choice: 0, -1, -2 and -3 are fixed options and positive values
        /// are configured document type Ids; GetQuery turns the choice into SQL text instead of a
        /// bound parameter.
        /// </summary>
        private ReportParameterList<int> _docs;
        /// <summary>
        /// Selects which header table GetQuery reads from; two table names are offered.
        /// </summary>
        private ReportParameterList<string> _headerTable;
        private ReportParameterList<string> _tableId;
        /// <summary>
        /// One lookup per extra-field table; a Value of 0 means no record is chosen, and GetQuery
        /// reads only the lookup matching _tableId.
        /// </summary>
        private ReportParameterLookup<int, RalnoRa.Entities.XDfree01> _xdfreeId01;
        private ReportParameterLookup<int, RalnoRa.Entities.XDfree02> _xdfreeId02;
        private ReportParameterLookup<int, RalnoRa.Entities.XDfree03> _xdfreeId03;
        /// <summary>
        /// Table name given to the constructor; SetupParams uses it as the starting value of the
        /// table selector.
        /// </summary>
        private string _xdtableid;
        /// <summary>
        /// Last object set through BindingObject; the query does not read it, only the values
        /// copied from it into the lookups and the selector.
        /// </summary>
        private RalnoRa.Entities.XDfreeBE _currentXDFree;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// The default opens on the first extra-field table, even when configuration hides it from
        /// the selector list.
        /// </summary>
        public XDFreeIssuedSalesReport() : this("XDfree01")
        {
            
        }
        /// <summary>
        /// Passes EDocumentType.NONE to the three-argument constructor, so only tableId affects the
        /// result.
        /// </summary>
        public XDFreeIssuedSalesReport(string tableId) : this(EDocumentType.NONE, tableId)
        { }

        /// <summary>
        /// docType is not used; the document filter always starts at 0, meaning all types.
        /// </summary>
        public XDFreeIssuedSalesReport(EDocumentType docType,string tableId)
        {
            // Must be assigned before SetupParams, which reads it as the selector's starting
            // value; swapping the two lines would start the selector with null.
            _xdtableid = tableId;
            SetupParams();

            _columns = typeof(XDFreeIssuedSalesData).GetColumns();
        }

        /// <summary>
        /// Parameters are grouped in the order the report UI lists them: table, dates, customers,
        /// users, documents.
        /// </summary>
        void SetupParams()
        {
            // The selector's Value is the constructor's table name even when that name is not
            // among the options added below, for example when its table is hidden by
            // configuration.
            _tableId = new ReportParameterList<string>
            {
                Name = "tableId",
                ParamHolder = "@tableId",
                Value = _xdtableid,
                Caption = Language.Translate(38008),
            };
            // The handler is attached before any option is added; it only adjusts the visibility
            // of the three registry lookups and does not refresh the report.
            _tableId.SelectionChanged += XDFree;
            // Each table is offered only if configuration marks it visible, so the list can end up
            // empty.
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable1)
            {
                // Keys are the table names that GetQuery, XDFree and BindingObject compare
                // against, while the shown text comes from configuration, so renaming a table in
                // configuration does not change the key.
                _tableId.ValueList.Add(new KeyValuePair<string, string>("XDfree01", GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1));
            }
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable2)
            {
                _tableId.ValueList.Add(new KeyValuePair<string, string>("XDfree02", GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable2));
            }
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable3)
            {
                _tableId.ValueList.Add(new KeyValuePair<string, string>("XDfree03", GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable3));
            }

            // Only the first lookup starts visible, which matches the default table "XDfree01".
            _xdfreeId01 = new ReportParameterLookup<int, RalnoRa.Entities.XDfree01>
            {
                Name = "xdfreeid01",
                ParamHolder = "@xdfreeid01",
                Caption = Language.Translate(38009),
                Value = 0,
            };
            // Same caption as the first lookup; the user tells them apart only by which one is
            // visible.
            _xdfreeId02 = new ReportParameterLookup<int, RalnoRa.Entities.XDfree02>
            {
                Name = "xdfreeid02",
                ParamHolder = "@xdfreeid02",
                Caption = Language.Translate(38009),
                Value = 0,
                IsVisible = false
            };
            _xdfreeId03 = new ReportParameterLookup<int, RalnoRa.Entities.XDfree03>
            {
                Name = "xdfreeid03",
                ParamHolder = "@xdfreeid03",
                Caption = Language.Translate(38009),
                Value = 0,
                IsVisible = false
            };

            // All three registry lookups sit in one group with the selector, and visibility
            // decides which one the user sees. This group's caption is passed as fixed text, not
            // through Language.Translate.
            ParameterGroups.Add(new ReportParameterGroup("Tabela")
            {
                Parameters = new List<ReportParameter> { _tableId, _xdfreeId01, _xdfreeId02, _xdfreeId03 }
            });

            // By default the report covers the last two months up to today, both days included.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-2),
                Dynamic = false
            };
            // Date.Today is read when the report object is built, so a report kept open past
            // midnight keeps its earlier defaults until the user changes them.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });

            // Refresh copies this Value to ParamValue unchanged, and the query compares it with >=
            // against DocHeader.EntityKeyId.
            _initialCustomer = new ReportParameterLookup<string, RalnoRa.Entities.Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };
            // Twenty-five 'Z' characters act as an upper bound for string customer keys that sort
            // below it.
            _finalCustomer = new ReportParameterLookup<string, RalnoRa.Entities.Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>(2) { _initialCustomer, _finalCustomer }
            });

            // Starting at 0 with the >= comparison keeps every closing user id from 0 upward.
            _initialUser = new ReportParameterLookup<int, RalnoRa.Entities.UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };
            // With the defaults the query keeps rows whose CloseUserId lies in 0..999999999; a row
            // with a NULL CloseUserId fails both SQL comparisons and is left out, and the same
            // holds for a NULL EntityKeyId in the customer range.
            _finalUser = new ReportParameterLookup<int, RalnoRa.Entities.UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>(2) { _initialUser, _finalUser }
            });

            // These two lists get no Name or ParamHolder, so no placeholder in the SQL refers to
            // them; GetQuery reads their Value directly.
            _docs = new ReportParameterList<int>();
            _docs.Caption = Language.Translate(33071);
            // The fixed options use 0 and negative codes, while GetQuery sends only positive
            // values to its single-type branch, so a configured Id is filtered as one type only
            // when it is positive.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(32253)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-2, Language.Translate(37812)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-3, Language.Translate(32254)));
            foreach (XConfigDocumentsTypesBE documentType in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                // Each configured type's Id becomes the option value; when it is selected,
                // GetQuery filters DocHeader.DocumentTypeId on that exact Id.
                _docs.ValueList.Add(new KeyValuePair<int, string>(documentType.Id, documentType.Description));
            }
            // Default 0 adds no document-type condition to the WHERE text.
            _docs.Value = 0;

            _headerTable = new ReportParameterList<string>();
            _headerTable.ValueList.Add(new KeyValuePair<string, string>("documentsheaders", Language.Translate(43132)));
            _headerTable.ValueList.Add(new KeyValuePair<string, string>("docheaderscanceled", Language.Translate(43133)));
            // Default reads the normal header table; choosing the other option makes GetQuery read
            // from docheaderscanceled with the same columns and joins.
            _headerTable.Value = "documentsheaders";

            // This group holds both lists, and ExecuteQuery receives it with the other groups
            // through ParameterGroups even though neither list has a placeholder in the SQL.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070))
            {
                Parameters = new List<ReportParameter> { _docs, _headerTable }
            });
        }

        /// <summary>
        /// Setting the bound XDfree record switches the table selector to its table, copies its Id
        /// into the matching lookup, and refreshes at once. The value must be an XDfreeBE, or the
        /// cast throws.
        /// </summary>
        public override object BindingObject
        {
            get { return _currentXDFree; }
            set
            {
                _currentXDFree = (RalnoRa.Entities.XDfreeBE)value;
                // Assigning Value here may not raise SelectionChanged, so the visibility of the
                // lookups may not follow this change.
                _tableId.Value = _currentXDFree.TableId;
                // The branches test the value just assigned, so a TableId outside the three names
                // sets no lookup; GetQuery then drops the registry condition and filters
                // BaseTypeName on that name alone.
                if (_tableId.Value == "XDfree01")
                {
                    // Only the matching lookup gets the record's Id; the other two keep their old
                    // values, which GetQuery ignores while this table is selected.
                    _xdfreeId01.Value = _currentXDFree.Id;
                }
                else if (_tableId.Value == "XDfree02")
                {
                    _xdfreeId02.Value = _currentXDFree.Id;
                }
                else if (_tableId.Value == "XDfree03")
                {
                    _xdfreeId03.Value = _currentXDFree.Id;
                }
                // Refresh runs synchronously in the setter, so binding a record costs a full
                // query; a failure inside Refresh is logged there and not thrown to the setter's
                // caller.
                Refresh();
            }
        }

        /// <summary>
        /// Only the lookup for the selected extra-field table is shown. An unknown table value
        /// leaves visibility unchanged.
        /// </summary>
        private void XDFree(object sender, EventArgs args)
        {
            // Each branch hides the two other lookups before showing its own, so exactly one of
            // the three is visible after a known table is picked. Switching from XDfree01 to
            // XDfree03 hides 01 and 02 and shows 03, while the Value of 01 is kept.
            if (_tableId.Value == "XDfree01")
            {
                _xdfreeId02.IsVisible = false;
                _xdfreeId03.IsVisible = false;
                _xdfreeId01.IsVisible = true;
            }
            else if (_tableId.Value == "XDfree02")
            {
                _xdfreeId01.IsVisible = false;
                _xdfreeId03.IsVisible = false;
                _xdfreeId02.IsVisible = true;
            }
            else if (_tableId.Value == "XDfree03")
            {
                _xdfreeId01.IsVisible = false;
                _xdfreeId02.IsVisible = false;
                _xdfreeId03.IsVisible = true;
            }
        }

        /// <summary>
        /// Uses the same translation id as the class attribute.
        /// </summary>
        public override string Name => Language.Translate(37321);

        /// <summary>
        /// Returns the field itself, so the list seen here is the one from the last successful
        /// Refresh or SetValues.
        /// </summary>
        public override IList Values => _values;

        public override void Refresh()
        {
            // Any exception from preparing parameters, running the query or mapping rows is logged
            // and swallowed: _values stays as before and ReportRefreshed is not raised.
            try
            {
                // Dates are sent as yyyy-MM-dd text, and the WHERE clause compares date(CloseDate)
                // with date(param). Both ends are therefore inclusive whole days, whatever time of
                // day CloseDate holds.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
                // Customer and table values are already strings and go over unchanged.
                _initialCustomer.ParamValue = _initialCustomer.Value;
                _finalCustomer.ParamValue = _finalCustomer.Value;
                // int.ToString() never returns null, so the ?? "" fallback is never used.
                _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
                _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";
                // This feeds @tableId, which the WHERE text compares with
                // documentextrafieldreference.BaseTypeName.
                _tableId.ParamValue = _tableId.Value;

                // If the provider returns null, _values keeps the rows from the previous refresh,
                // yet ReportRefreshed is still raised.
                DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (dataTable != null)
                {
                    // The cast holds because GetValuesFromDataTable builds a
                    // List<XDFreeIssuedSalesData>; an exception from the mapping reaches the catch
                    // below before _values is assigned, so the old rows stay.
                    _values = (List<XDFreeIssuedSalesData>)GetValuesFromDataTable(dataTable);
                }

                // Raised after _values is replaced, so handlers reading Values see the new rows.
                ReportRefreshed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Same type named by the ReportDataType attribute and cast to in Refresh and SetValues.
        /// </summary>
        public override Type ValuesType => typeof(XDFreeIssuedSalesData);

        /// <summary>
        /// Builds the SQL in order: the document filter text, the FROM table name, then the WHERE
        /// text with its registry condition, which is finally put in place of
        /// &lt;&lt;WHERE&gt;&gt;. Nothing is cached, so each call reflects the current parameter
        /// values.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Document type codes: 0 adds no filter, -1 keeps DocumentType 0, -2 keeps the
            // invoice-like types listed below, -3 keeps DocumentType 1, and a positive value is a
            // single xconfigdocumentstypes Id. Any other negative value also adds no filter.
            string docFilter = " ";
            if (_docs.Value == -1)
            {
                // The leading and trailing spaces let this text follow the <<ID>> replacement in
                // the WHERE text without running words together.
                docFilter = " and xconfigdocumentstypes.DocumentType = 0 ";
            }
            else if (_docs.Value == -2)
            {
                // These codes are matched as literals against InvoiceType, so adding a type to
                // this option means editing the string.
                docFilter = " and xconfigdocumentstypes.InvoiceType in ('FT','FS','FR','NC','ND') ";
            }
            else if (_docs.Value == -3)
            {
                docFilter = " and xconfigdocumentstypes.DocumentType = 1 ";
            }
            else if (_docs.Value > 0)
            {
                // The value is an int from the option list, so it is concatenated as a number and
                // not bound to a placeholder.
                docFilter = " and DocHeader.DocumentTypeId = " + _docs.Value.ToString() + " ";
            }

            // Only the two known table names can reach the FROM clause; any other value of
            // _headerTable falls back to "documentsheaders", so the name spliced into the SQL is
            // always one of these two literals.
            string headerTable = _headerTable.Value == "docheaderscanceled" ? "docheaderscanceled" : "documentsheaders";

            ReportQuery query = new ReportQuery();
            // Money totals are multiplied by CurrencyRate in SQL, so Total 200 at rate 0.5 arrives
            // as 100; DueValue, HoldingTaxValue, LineDiscountAmount and RoundValue come back as
            // stored. The inner join on documentextrafieldreference keeps only documents with a
            // header-level reference row, and a document with several matching rows appears once
            // per row. The zone comes through the customer's entities record, and a missing zone
            // gets fixed fallback text. Rows are ordered by CreationDate although the date filter
            // uses CloseDate.
            query.Sql = @"select
                            xconfigdocumentstypes.KeyId as DocTypeKeyId,
                            xconfigdocumentstypes.Description as DocTypeDescription,
                            DocHeader.Number as Number,
                            DocHeader.SerieId as Series,
                            DocHeader.Terminal as Terminal, 
                            DocHeader.Shift as Shift,
                            DocHeader.Session as Session, 
                            DocHeader.SaleZoneAreaObjectId AS TableId, 
                            DocHeader.OsDate as OsDate, 
                            DocHeader.CreationDate as CreationDate, 
                            DocHeader.CreationUserId as CreationUserId,
                            CreationUser.Name as CreationUserName,
                            DocHeader.CloseDate as CloseDate, 
                            DocHeader.CloseUserId as CloseUserId,
                            CloseUser.Name as CloseUserName,
                            DocHeader.DueDate as DueDate, 
                            DocHeader.EntityKeyId as EntityKeyId, 
                            DocHeader.EntityDescription as EntityDescription, 
                            DocHeader.EntityAddress as EntityAddress, 
                            DocHeader.EntityPostalCode as EntityPostalCode, 
                            DocHeader.EntityCity as EntityCity,
                            DocHeader.EntityState as EntityState, 
                            DocHeader.EntityVat as EntityVat, 
                            (DocHeader.DiscountValue * DocHeader.CurrencyRate) as DiscountValue, 
                            (DocHeader.TotalNetAmount * DocHeader.CurrencyRate) as TotalNetAmount, 
                            (DocHeader.TotalTaxAmount * DocHeader.CurrencyRate) as TotalTaxAmount, 
                            (DocHeader.TotalDiscounts * DocHeader.CurrencyRate) as TotalDiscounts,
                            (DocHeader.Total  * DocHeader.CurrencyRate) as Total, 
                            DocHeader.DiscountPercent1 as DiscountPercent1, 
                            DocHeader.DiscountPercent2 as DiscountPercent2, 
                            DocHeader.DiscountPercent3 as DiscountPercent3, 
                            DocHeader.PaymentType as PaymentType,
                            xconfigpaymenttypes.Description as PaymentTypeDescription, 
                            DocHeader.Obs as Observation, 
                            DocHeader.IdShop as IdShop, 
                            DocHeader.LoadPlaceDate as LoadPlaceDate, 
                            DocHeader.LoadPlaceDescription as LoadPlaceDescription, 
                            DocHeader.UnloadPlaceDate as UnloadPlaceDate, 
                            DocHeader.UnloadPlaceDescription as UnloadPlaceDescription, 
                            DocHeader.CarrierDescription as CarrierDescription,
                            DocHeader.HoldingTaxValue as HoldingTaxValue, 
                            (DocHeader.TotalHoldingTaxes * DocHeader.CurrencyRate) as TotalHoldingTaxes, 
                            DocHeader.DueValue as DueValue, 
                            (DocHeader.PaidAmount * DocHeader.CurrencyRate) as PaidAmount, 
                            DocHeader.PaymentModeId as PaymentModeId, 
                            DocHeader.NumberCopies as NumberCopies,
                            DocHeader.CurrencyId as CurrencyId, 
                            DocHeader.ATDocCodeID as ATDocCodeID, 
                            DocHeader.LineDiscountAmount as LineDiscountAmount, 
                            DocHeader.RoundValue as RoundValue, 
                            DocHeader.HasTaxIncludedPrices as HasTaxIncludedPrices, 
                            DocHeader.Deleted as Deleted, 
                            DocHeader.SaleZoneAreaObjectId as SalesZoneId, 
                            if(saleszone.Description is null, 'Sem Zona', saleszone.Description) as SalesZoneName,
                            DocHeader.Guid as Guid, 
                            DocHeader.DocumentTypeId as DocumentTypeId, 
                            DocHeader.ExtraDocReference as ExtraDocReference
                        from
                            " + headerTable + @" as DocHeader
                                   inner join
                            documentextrafieldreference on documentextrafieldreference.DocGuid = DocHeader.Guid and documentextrafieldreference.DetailGuid = ''
                                   inner join
                            xconfigdocumentstypes on xconfigdocumentstypes.Id = DocHeader.DocumentTypeId
                                   left join
                            users as CreationUser on CreationUser.Id = DocHeader.CreationUserId
                                   left join
                            users as CloseUser on CloseUser.Id = DocHeader.CloseUserId
                                   left join
                            xconfigpaymenttypes on xconfigpaymenttypes.Id = DocHeader.PaymentType
                                   left join
                            entities on entities.KeyId = DocHeader.EntityKeyId
                                   left join
                            saleszone on saleszone.Id = entities.SalesZoneId
                        <<WHERE>> " + ReportQuery.WHERE_CLAUSE + @"
                        order by DocHeader.CreationDate asc;";
            // This name identifies the result table handed to the data provider.
            query.DataTableName = "XDFreeIssuedSalesReport";

            // The WHERE text holds a <<ID>> marker that the branches below must always replace,
            // either with a registry filter or with an empty string; a leftover marker would go
            // into the SQL as-is. This text is then put in place of <<WHERE>> in query.Sql, so
            // both replacements have to happen before the query is returned.
            string where = "where date(DocHeader.CloseDate) >= date(" + _initialDate.ParamHolder + ") and date(DocHeader.CloseDate ) <= date(" + _finalDate.ParamHolder + @")      
                                  and DocHeader.EntityKeyId >= " + _initialCustomer.ParamHolder + " and DocHeader.EntityKeyId <= " + _finalCustomer.ParamHolder + @"
                                  and DocHeader.CloseUserId >= " + _initialUser.ParamHolder + " and DocHeader.CloseUserId <= " + _finalUser.ParamHolder + @"
                                  and documentextrafieldreference.BaseTypeName = " + _tableId.ParamHolder + " <<ID>> " + docFilter;

            // A registry id of 0 means no record was chosen, so every record of the selected
            // extra-field table is listed. Only the lookup that matches the current table value is
            // read, so an id left over in another table's lookup has no effect.
            if (_tableId.Value == "XDfree01" && _xdfreeId01.Value != 0)
            {
                where = where.Replace("<<ID>>", " AND (documentextrafieldreference.ExtraFieldRegistryId = " + _xdfreeId01.ParamHolder + ")");
            }
            else if (_tableId.Value == "XDfree02" && _xdfreeId02.Value != 0)
            {
                where = where.Replace("<<ID>>", " AND (documentextrafieldreference.ExtraFieldRegistryId = " + _xdfreeId02.ParamHolder + ")");
            }
            else if (_tableId.Value == "XDfree03" && _xdfreeId03.Value != 0)
            {
                where = where.Replace("<<ID>>", " AND (documentextrafieldreference.ExtraFieldRegistryId = " + _xdfreeId03.ParamHolder + ")");
            }
            else
            {
                where = where.Replace("<<ID>>", "");
            }

            // The WHERE text goes in place of the marker, and ReportQuery.WHERE_CLAUSE, which the
            // SQL places right after it, stays in the final text.
            query.Sql = query.Sql.Replace("<<WHERE>>", where);
            return query;
        }

        public override ObservableCollection<Column> Columns => _columns;

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // One object is built per row, in table order, and an empty table gives an empty list.
            // DataRow.IsNull(string) throws when a column is absent, so the table must carry every
            // column aliased in GetQuery.
            List<XDFreeIssuedSalesData> result = new List<XDFreeIssuedSalesData>();
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    XDFreeIssuedSalesData data = new XDFreeIssuedSalesData();
                    // -1 marks a missing DocumentTypeId and blocks the short name built below.
                    int documentTypeId = -1;

                    if (!row.IsNull("DocTypeKeyId"))
                        data.TypeKeyId = row["DocTypeKeyId"].ToString();
                    if (!row.IsNull("DocTypeDescription"))
                        data.TypeDescription = row["DocTypeDescription"].ToString();
                    if (!row.IsNull("Number"))
                        data.Number = Convert.ToInt32(row["Number"]);
                    if (!row.IsNull("Series"))
                        data.Series = Convert.ToInt32(row["Series"]);
                    if (!row.IsNull("Terminal"))
                        data.Terminal = Convert.ToInt32(row["Terminal"]);
                    if (!row.IsNull("Shift"))
                        data.Shift = Convert.ToInt32(row["Shift"]);
                    if (!row.IsNull("Session"))
                        data.Session = Convert.ToInt32(row["Session"]);
                    // Convert.ToDateTime accepts DateTime values as well as date strings.
                    if (!row.IsNull("OsDate"))
                        data.OsDate = Convert.ToDateTime(row["OsDate"]);
                    if (!row.IsNull("CreationDate"))
                        data.CreateDate = Convert.ToDateTime(row["CreationDate"]);
                    if (!row.IsNull("CreationUserId"))
                        data.CreationUserId = Convert.ToInt32(row["CreationUserId"]);
                    if (!row.IsNull("CreationUserName"))
                        data.CreationUserName = row["CreationUserName"].ToString();
                    // This is the column the report's date range filters on; here it is kept with
                    // its time of day.
                    if (!row.IsNull("CloseDate"))
                        data.CloseDate = Convert.ToDateTime(row["CloseDate"]);
                    if (!row.IsNull("CloseUserId"))
                        data.CloseUserId = Convert.ToInt32(row["CloseUserId"]);
                    if (!row.IsNull("CloseUserName"))
                        data.CloseUserName = row["CloseUserName"].ToString();
                    if (!row.IsNull("DueDate"))
                        data.DueDate = Convert.ToDateTime(row["DueDate"]);
                    if (!row.IsNull("EntityKeyId"))
                        data.EntityKeyId = row["EntityKeyId"].ToString();
                    if (!row.IsNull("EntityDescription"))
                        data.EntityDescription = row["EntityDescription"].ToString();
                    if (!row.IsNull("EntityAddress"))
                        data.EntityAddress = row["EntityAddress"].ToString();
                    if (!row.IsNull("EntityPostalCode"))
                        data.EntityPostalCode = row["EntityPostalCode"].ToString();
                    if (!row.IsNull("EntityCity"))
                        data.EntityCity = row["EntityCity"].ToString();
                    if (!row.IsNull("EntityState"))
                        data.EntityState = row["EntityState"].ToString();
                    if (!row.IsNull("EntityVat"))
                        data.EntityVat = row["EntityVat"].ToString();
                    if (!row.IsNull("DiscountValue"))
                        data.DiscountValue = Convert.ToDecimal(row["DiscountValue"]);
                    if (!row.IsNull("TotalNetAmount"))
                        data.TotalNetAmount = Convert.ToDecimal(row["TotalNetAmount"]);
                    if (!row.IsNull("TotalTaxAmount"))
                        data.TotalTaxAmount = Convert.ToDecimal(row["TotalTaxAmount"]);
                    if (!row.IsNull("TotalDiscounts"))
                        data.TotalDiscounts = Convert.ToDecimal(row["TotalDiscounts"]);
                    if (!row.IsNull("Total"))
                        data.Total = Convert.ToDecimal(row["Total"]);

                    // Gross is derived from the already currency-converted total and discounts, so
                    // it has to come after both are read. For example, Total 90 plus
                    // TotalDiscounts 10 gives 100. If either column is null, that field keeps its
                    // default value in the sum.
                    data.TotalGrossAmount = data.Total + data.TotalDiscounts;

                    if (!row.IsNull("DiscountPercent1"))
                        data.DiscountPercent1 = Convert.ToDecimal(row["DiscountPercent1"]);
                    if (!row.IsNull("DiscountPercent2"))
                        data.DiscountPercent2 = Convert.ToDecimal(row["DiscountPercent2"]);
                    if (!row.IsNull("DiscountPercent3"))
                        data.DiscountPercent3 = Convert.ToDecimal(row["DiscountPercent3"]);
                    // The PaymentType column is a numeric id; its text comes separately through
                    // the join with xconfigpaymenttypes.
                    if (!row.IsNull("PaymentType"))
                        data.PaymentTypeId = Convert.ToInt32(row["PaymentType"]);
                    if (!row.IsNull("PaymentTypeDescription"))
                        data.PaymentTypeDescription = row["PaymentTypeDescription"].ToString();
                    if (!row.IsNull("Observation"))
                        data.Observations = row["Observation"].ToString();
                    // The IdShop column is stored in ShopId; the column and property names differ.
                    if (!row.IsNull("IdShop"))
                        data.ShopId = Convert.ToInt32(row["IdShop"]);
                    if (!row.IsNull("LoadPlaceDate"))
                        data.LoadPlaceDate = Convert.ToDateTime(row["LoadPlaceDate"]);
                    if (!row.IsNull("LoadPlaceDescription"))
                        data.LoadPlaceDescription = row["LoadPlaceDescription"].ToString();
                    if (!row.IsNull("UnloadPlaceDate"))
                        data.UnloadPlaceDate = Convert.ToDateTime(row["UnloadPlaceDate"]);
                    if (!row.IsNull("UnloadPlaceDescription"))
                        data.UnloadPlaceDescription = row["UnloadPlaceDescription"].ToString();
                    if (!row.IsNull("CarrierDescription"))
                        data.CarrierDescription = row["CarrierDescription"].ToString();
                    if (!row.IsNull("HoldingTaxValue"))
                        data.HoldingTaxValue = Convert.ToDecimal(row["HoldingTaxValue"]);
                    if (!row.IsNull("TotalHoldingTaxes"))
                        data.TotalHoldingTaxes = Convert.ToDecimal(row["TotalHoldingTaxes"]);
                    if (!row.IsNull("DueValue"))
                        data.DueValue = Convert.ToDecimal(row["DueValue"]);
                    if (!row.IsNull("PaidAmount"))
                        data.PaidAmount = Convert.ToDecimal(row["PaidAmount"]);
                    if (!row.IsNull("PaymentModeId"))
                        data.PaymentModeId = Convert.ToInt32(row["PaymentModeId"]);
                    if (!row.IsNull("NumberCopies"))
                        data.NumberCopies = Convert.ToInt32(row["NumberCopies"]);
                    if (!row.IsNull("CurrencyId"))
                        data.CurrencyId = Convert.ToInt32(row["CurrencyId"]);
                    // The AT code is kept as text, not converted to a number.
                    if (!row.IsNull("ATDocCodeID"))
                        data.ATDocCodeID = row["ATDocCodeID"].ToString();
                    if (!row.IsNull("LineDiscountAmount"))
                        data.LineDiscountAmount = Convert.ToDecimal(row["LineDiscountAmount"]);
                    if (!row.IsNull("RoundValue"))
                        data.RoundValue = Convert.ToDecimal(row["RoundValue"]);
                    // Flags are read as text, so any value whose string form is not "0" counts as
                    // true, and "False" would count as true.
                    if (!row.IsNull("HasTaxIncludedPrices"))
                        data.HasTaxIncludedPrices = row["HasTaxIncludedPrices"].ToString() != "0";
                    if (!row.IsNull("Deleted"))
                        data.Deleted = row["Deleted"].ToString() != "0";
                    // The column is aliased SalesZoneId in the query; this lookup relies on
                    // DataTable column names being case-insensitive.
                    if (!row.IsNull("SaleszoneId"))
                        data.SalesZoneId = Convert.ToInt32(row["SaleszoneId"]);
                    // The query replaces a null zone description with fixed text, so in rows from
                    // GetQuery this column is never null.
                    if (!row.IsNull("SalesZoneName"))
                        data.SalesZoneName = row["SalesZoneName"].ToString();
                    // Guid is read as a string; a non-string column or malformed text throws, and
                    // the exception is passed on to the caller.
                    if (!row.IsNull("Guid"))
                        data.Guid = new Guid(row.Field<string>("Guid"));
                    // Field<int> unboxes directly, so the column must come back as a 32-bit
                    // integer; a wider type such as Int64 throws InvalidCastException here.
                    if (!row.IsNull("DocumentTypeId"))
                        documentTypeId = row.Field<int>("DocumentTypeId");
                    // Field<string> casts instead of converting, so a non-string column throws.
                    if (!row.IsNull("ExtraDocReference"))
                        data.ExtraDocReference = row.Field<string>("ExtraDocReference");

                    // The short name is built only when the type id, series and number are all
                    // present and positive; otherwise DocShotName keeps its default.
                    if (documentTypeId != -1 && data.Series > 0 && data.Number > 0)
                    {
                        // For example type 5, series 2 and number 17 pass the check; the layout of
                        // the text comes from DocumentIdentifier.ToString.
                        data.DocShotName = new DocumentIdentifier(documentTypeId, data.Series, data.Number).ToString();
                    }

                    // Every row is added, even when some of its fields kept their defaults because
                    // the column was null.
                    result.Add(data);
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; called from Refresh, the exception
                // ends in its logging catch and no partial list is returned.
                throw;
            }
            return result;
        }

        /// <summary>
        /// Replaces the rows without querying and without raising ReportRefreshed.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The cast throws unless the list is a List<XDFreeIssuedSalesData>.
            _values = (List<XDFreeIssuedSalesData>)values;
        }

        /// <summary>
        /// A constant string, the same for every instance of this report.
        /// </summary>
        public override string ReportGuid => "D339D25D-1BBC-44FD-8548-60EB5DD07D10";
    }
}
