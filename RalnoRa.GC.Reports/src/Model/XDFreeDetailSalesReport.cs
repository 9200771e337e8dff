/*
 * Builds a report of sales document lines linked to records of one of three XDfree tables,
 * filtered by date, customer, user, item and document-type ranges. The constructor creates the
 * parameter groups and the column list. Refresh copies each parameter's value into its string
 * ParamValue, runs GetQuery through ReportDataProvider with those groups, and turns the returned
 * DataTable into XDFreeDetailSalesData rows with GetValuesFromDataTable. The reference-type
 * parameter picks one of two query shapes: 0 matches references attached to single lines, and any
 * other value matches references attached to the document header. Assigning BindingObject selects
 * a record's table and id and refreshes at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using Localization = RalnoRa.Utils.Localization;
using Column = RalnoRa.Framework.Column;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Report model whose rows are XDFreeDetailSalesData. It keeps every parameter object in a
    /// field so that GetQuery and GetValuesFromDataTable can read their current values and
    /// placeholder names.
    /// </summary>
    [ClassTranslation(37322)]
    [ReportDataType(typeof(XDFreeDetailSalesData))]
    public class XDFreeDetailSalesReport : ReportBase
    {
        /// <summary>
        /// Column definitions, read once from XDFreeDetailSalesData in the constructor and exposed
        /// through Columns.
        /// </summary>
        private  ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;
        private ReportParameterLookup<string, ItemBE> _initialItem;
        private ReportParameterLookup<string, ItemBE> _finalItem;
        /// <summary>
        /// Document-type filter: 0 means no filter, -1, -2 and -3 select fixed groups in GetQuery,
        /// and any positive value is a configured document type id.
        /// </summary>
        private ReportParameterList<int> _docs;
        /// <summary>
        /// Name of the lines table the query reads, either documentsbodys or docbodyscanceled; it
        /// is written as text into the FROM clause.
        /// </summary>
        private ReportParameterList<string> _bodyTable;
        /// <summary>
        /// Selected XDfree table, one of XDfree01, XDfree02 or XDfree03. It decides which id lookup
        /// is shown and which one the query uses.
        /// </summary>
        private ReportParameterList<string> _tableId;
        /// <summary>
        /// One record lookup per XDfree table. A value of 0 means no single record, so the query
        /// matches any record of the selected table.
        /// </summary>
        private ReportParameterLookup<int, XDfree01> _xdfreeId01;
        private ReportParameterLookup<int, XDfree02> _xdfreeId02;
        private ReportParameterLookup<int, XDfree03> _xdfreeId03;
        /// <summary>
        /// 0 selects line-level references; any other value selects header-level references (see
        /// GetQuery).
        /// </summary>
        private ReportParameterList<int> _referenceType;
        /// <summary>
        /// Table id given to the constructor; it becomes the starting value of _tableId.
        /// </summary>
        string _xdtableid;
        /// <summary>
        /// Last record assigned through BindingObject, also returned by its getter.
        /// </summary>
        private XDfreeBE _currentXDFree;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Starts on table XDfree01, which matches the lookup that SetupParams leaves visible.
        /// </summary>
        public XDFreeDetailSalesReport() : this(EDocumentType.Invoice, "XDfree01")
        {
        }

        public XDFreeDetailSalesReport(string tableId) : this(EDocumentType.Invoice, tableId)
        {
        }

        /// <summary>
        /// Rows from the last refresh. Refresh replaces them when a query returns data, SetValues
        /// replaces them directly, and Values exposes them.
        /// </summary>
        List<XDFreeDetailSalesData> _values = new List<XDFreeDetailSalesData>();

        /// <summary>
        /// SetupParams must run after _xdtableid is assigned, because it seeds the table parameter
        /// from that field.
        /// </summary>
        public XDFreeDetailSalesReport(EDocumentType docType, string tableId)
        {
            _xdtableid = tableId;
            SetupParams();
            _columns = typeof(XDFreeDetailSalesData).GetColumns();
        }

        /// <summary>
        /// Creates every report parameter and adds six groups in this order: XDfree reference,
        /// dates, customers, users, items, documents. Every range except the dates defaults to its
        /// widest span, so an untouched report covers all customers, users and items for the last
        /// month.
        /// </summary>
        private void SetupParams()
        {
            _tableId = new ReportParameterList<string>
            {
                Name = "tableId",
                ParamHolder = "@tableId",
                Value = _xdtableid,
                Caption = Localization.Language.Translate(38008),
            };

            // Keeps the visible id lookup in step with the chosen table.
            _tableId.SelectionChanged += XDFree;

            // Only XDfree tables enabled in the global configuration are offered, each shown under
            // its configured name.
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable1)
                _tableId.ValueList.Add(new KeyValuePair<string, string>("XDfree01", GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1));
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable2)
                _tableId.ValueList.Add(new KeyValuePair<string, string>("XDfree02", GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable2));
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.VisibleTable3)
                _tableId.ValueList.Add((new KeyValuePair<string, string>("XDfree03", GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable3)));


            // Only the XDfree01 lookup starts visible, matching the default table; XDFree switches
            // visibility when the table changes.
            _xdfreeId01 = new ReportParameterLookup<int, XDfree01>
            {
                Name = "xdfreeid01",
                ParamHolder = "@xdfreeid01",
                Caption = Localization.Language.Translate(38009),
                Value = 0,
            };

            _xdfreeId02 = new ReportParameterLookup<int, XDfree02>
            {
                Name = "xdfreeid02",
                ParamHolder = "@xdfreeid02",
                Caption = Localization.Language.Translate(38009),
                Value = 0,
                IsVisible = false
            };

            _xdfreeId03 = new ReportParameterLookup<int, XDfree03>
            {
                Name = "xdfreeid03",
                ParamHolder = "@xdfreeid03",
                Caption = Localization.Language.Translate(38009),
                Value = 0,
                IsVisible = false
            };

            _referenceType = new ReportParameterList<int>
            {
                Name = "referenceType",
                Caption = Localization.Language.Translate(43357),
                ParamHolder = "@referenceType",
                Value = 0
            };
            _referenceType.ValueList.Add(new KeyValuePair<int, string>(0, Localization.Language.Translate(39346)));
            _referenceType.ValueList.Add(new KeyValuePair<int, string>(1, Localization.Language.Translate(39347)));

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(42858))
            {
                Parameters = new List<ReportParameter>()
                {
                    _tableId,
                    _referenceType,
                    _xdfreeId01,
                    _xdfreeId02,
                    _xdfreeId03
                }
            });

            // The date range defaults to the month ending today. Refresh sends both ends as
            // yyyy-MM-dd, and the query compares them with DATE(db.CloseDate) inclusively, so the
            // whole of both end days is counted.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Localization.Language.Translate(32989),
                Caption = Localization.Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Localization.Language.Translate(32990),
                Caption = Localization.Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });

            // The customer range runs from "0" up to a bound chosen by the sort setting:
            // "999999999" when keys sort as numbers, "ZZZZZZZZZ" otherwise.
            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Localization.Language.Translate(33019),
                Value = "0",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Localization.Language.Translate(33020),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber
                    ? "999999999"
                    : "ZZZZZZZZZ",
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>(2) { _initialCustomer, _finalCustomer }
            });

            // The user range 0 to 999999999 is compared with db.CloseUserId in the query, not with
            // the creation user shown in the rows.
            _initialUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "InitialUser",
                Caption = Localization.Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            _finalUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "FinalUser",
                Caption = Localization.Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialUser,
                    _finalUser
                }
            });

            // The item range runs from "0" to 25 Zs and is applied to db.ItemKeyId.
            _initialItem = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "InitialItem",
                Caption = Localization.Language.Translate(33073),
                Value = "0",
                ParamHolder = "@initialItem",
                Dynamic = false
            };

            _finalItem = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "FinalItem",
                Caption = Localization.Language.Translate(33074),
                Value = new string('Z', 25),
                ParamHolder = "@finalItem",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(330735))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialItem,
                    _finalItem
                }
            });

            // The negative entries are fixed groups handled in GetQuery, and configured document
            // types follow under their own ids. A configured type is filtered by its own id only
            // when that id is above 0.
            _docs = new ReportParameterList<int>();
            _docs.Caption = Localization.Language.Translate(33071);
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Localization.Language.Translate(33072)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-1, Localization.Language.Translate(32253)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-2, Localization.Language.Translate(37812)));
            _docs.ValueList.Add(new KeyValuePair<int, string>(-3, Localization.Language.Translate(32254)));

            foreach (var d in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                _docs.ValueList.Add(new KeyValuePair<int, string>(d.Id, d.Description));
            }
            _docs.Value = 0;

            // Chooses which of the two line tables is read; the default is documentsbodys.
            _bodyTable = new ReportParameterList<string>();
            _bodyTable.ValueList.Add(new KeyValuePair<string, string>("documentsbodys", Localization.Language.Translate(43132)));
            _bodyTable.ValueList.Add(new KeyValuePair<string, string>("docbodyscanceled", Localization.Language.Translate(43133)));
            _bodyTable.Value = "documentsbodys";

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(33070))
            {
                Parameters = new List<ReportParameter>()
                {
                    _docs,
                    _bodyTable
                }
            });
        }

        /// <summary>
        /// Shows only the id lookup that belongs to the selected table; any other table value
        /// leaves visibility unchanged. Hidden lookups keep their values, but GetQuery reads only
        /// the one that matches the current table.
        /// </summary>
        void XDFree(object sender, EventArgs args)
        {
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
        /// Assigning a record points the report at that record's table and id, then refreshes
        /// immediately. The value must be a non-null XDfreeBE, since the cast and the TableId read
        /// depend on it. If TableId is none of the three known ids, only the table changes, and the
        /// lookups of other tables keep their earlier values.
        /// </summary>
        public override object BindingObject
        {
            get => _currentXDFree;
            set
            {
                _currentXDFree = (XDfreeBE)value;
                _tableId.Value = _currentXDFree.TableId;

                if (_tableId.Value == "XDfree01")
                {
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

                // Runs the query straight away, so every binding costs a database round trip.
                Refresh();

            }
        }

        public override string Name => Localization.Language.Translate(37322);
        public override IList Values => _values;

        /// <summary>
        /// Copies each parameter's typed Value into its string ParamValue before the query runs;
        /// ExecuteQuery receives ParameterGroups, which holds these same objects, together with the
        /// query. The referenceType, docs and bodyTable parameters get no ParamValue here:
        /// bodyTable and docs are written into the SQL as text, and referenceType only picks the
        /// query shape.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";
            _initialItem.ParamValue = _initialItem.Value;
            _finalItem.ParamValue = _finalItem.Value;
            _tableId.ParamValue = _tableId.Value;
            _xdfreeId01.ParamValue = _xdfreeId01.Value.ToString();
            _xdfreeId02.ParamValue = _xdfreeId02.Value.ToString();
            _xdfreeId03.ParamValue = _xdfreeId03.Value.ToString();


            // When no DataTable comes back, the previous rows stay in _values, and ReportRefreshed
            // fires either way.
            var data = ReportDataProvider.GetInstance()
                .ExecuteQuery(GetQuery(), ParameterGroups);

            // The cast holds because GetValuesFromDataTable returns a List<XDFreeDetailSalesData>
            // on every path.
            if (data != null)
                _values = (List<XDFreeDetailSalesData>)GetValuesFromDataTable(data);

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override Type ValuesType => typeof(XDFreeDetailSalesData);

        /// <summary>
        /// Builds the SQL in stages. The base text holds the markers &lt;&lt;TOTALS&gt;&gt; and
        /// &lt;&lt;GROUPBY&gt;&gt; plus {0} for the reference join, while the WHERE text is
        /// assembled separately and stored in WhereClause. The reference-type mode decides how all
        /// three markers are filled, and the document filter is appended to WhereClause last.
        /// Values are referenced through their @ placeholders, except the lines table name and the
        /// document-type id, which are written into the text.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The FROM table comes from _bodyTable. BaseTypeName and ExtraFieldRegistryId come
            // from the ExtraTableRef alias that the join inserted at {0} defines. Customers
            // without a sales zone get a fixed fallback zone name.
            var reportQuery = new ReportQuery
            {
                Sql = @"SELECT
						DocType.KeyId AS DocumentTypeKeyId,
                        db.DocumentTypeId,
						DocType.Description AS DocumentTypeDescription,
						db.SerieId,
						db.Number,
						db.Terminal,
						db.CloseDate,
						db.CreationUserId,
						CreationUser.Name AS CreationUserName,
						db.EntityKeyId,
                        Entity.Name AS CustomerName,
        				Entity.Vat AS CustomerVat,
						Entity.Address AS CustomerAddress,
						Entity.PostalCode AS CustomerPostalCode,
						Entity.City AS CustomerCity,
						Entity.State AS Entities,
						db.ItemKeyId,
						db.ItemDescription,
						db.ItemGroupId,
						ItemsGroups.Description AS ItemGroupDescription,
						db.ItemType,
						db.Quantity,
						db.RetailPrice,
						db.TaxValue,
						db.Discount,
						db.DiscountValue,
						db.TotalDiscounts,
						db.HoldingTaxValue,
						db.NetPrice,
                        <<TOTALS>>
						db.PaymentType AS PaymentTypeId,
						XConfigPaymentTypes.Description AS PaymentTypeDescription,
						db.DiscountPercent1,
                        db.DiscountPercent2,
                        db.DiscountPercent3,
						db.Observation,
                        db.CurrencyId,
                        db.DocumentGuid,
                        Entity.SalesZoneId AS SalesZoneId,
                        ExtraTableRef.BaseTypeName,
                        ExtraTableRef.ExtraFieldRegistryId,
                        IF(saleszone.Description IS NULL, 'Sem Zona',saleszone.Description) AS SalesZoneName
					FROM " + _bodyTable.Value + @" AS db
                    LEFT JOIN xconfigdocumentstypes AS DocType
                           ON DocType.Id = db.DocumentTypeId
					LEFT JOIN Users AS CreationUser
						   ON CreationUser.Id = db.CreationUserId
					LEFT JOIN ItemsGroups
						   ON ItemsGroups.Id = db.ItemGroupId
					LEFT JOIN XConfigPaymentTypes
						   ON XConfigPaymentTypes.Id = db.PaymentType 
                    LEFT JOIN Entities AS Entity 
                           ON db.EntityKeyId=Entity.KeyId
                    LEFT JOIN saleszone 
                           ON Entity.SalesZoneId = saleszone.Id 
                    {0} " + ReportQuery.WHERE_CLAUSE +
                 @"
                    <<GROUPBY>>
					ORDER BY db.CloseDate DESC;",

                WhereClause = "<<WHERE>>",
                DataTableName = "DetailSalesReport"
            };

            // All four ranges are inclusive at both ends; <<BASETYPE>> and <<ID>> are filled below
            // according to the mode.
            var whereClause = @"WHERE(DATE(db.CloseDate) >= " + _initialDate.ParamHolder + @" AND DATE(db.CloseDate ) <= " + _finalDate.ParamHolder + @")
                            AND
                            (db.EntityKeyId >= " + _initialCustomer.ParamHolder + ") AND (db.EntityKeyId <= " + _finalCustomer.ParamHolder + @")
                            AND
                            (db.CloseUserId >= " + _initialUser.ParamHolder + ") AND (db.CloseUserId <= " + _finalUser.ParamHolder + @")
                            AND
                            (db.ItemKeyId >= " + _initialItem.ParamHolder + @" AND db.ItemKeyId <= " + _finalItem.ParamHolder + @")
                            <<BASETYPE>> <<ID>>";

            // Line-level mode adds nothing here; its table and record tests sit in the join
            // condition below instead.
            if (_referenceType.Value == 0)
            {
                whereClause = whereClause.Replace("<<BASETYPE>>", "");
                whereClause = whereClause.Replace("<<ID>>", "");
            }
            else
            {
                // Header-level mode filters on the inner-joined reference: always on the table,
                // and on the record only when its lookup is not 0. For example, table XDfree02
                // with id 5 adds both tests, while id 0 adds only the table test.
                whereClause = whereClause.Replace("<<BASETYPE>>", " AND (ExtraTableRef.BaseTypeName = " + _tableId.ParamHolder + ")");

                if (_tableId.Value == "XDfree01" && _xdfreeId01.Value != 0)
                {
                    whereClause = whereClause.Replace("<<ID>>", " AND (ExtraTableRef.ExtraFieldRegistryId = " + _xdfreeId01.ParamHolder + ")");
                }
                else if (_tableId.Value == "XDfree02" && _xdfreeId02.Value != 0)
                {
                    whereClause = whereClause.Replace("<<ID>>", " AND (ExtraTableRef.ExtraFieldRegistryId = " + _xdfreeId02.ParamHolder + ")");
                }
                else if (_tableId.Value == "XDfree03" && _xdfreeId03.Value != 0)
                {
                    whereClause = whereClause.Replace("<<ID>>", " AND (ExtraTableRef.ExtraFieldRegistryId = " + _xdfreeId03.ParamHolder + ")");
                }
                else
                {
                    whereClause = whereClause.Replace("<<ID>>", "");
                }

            }

            // WhereClause held only <<WHERE>>, so this replaces it whole.
            reportQuery.WhereClause = reportQuery.WhereClause.Replace("<<WHERE>>", whereClause);

            string innerJoin;

            // Line-level mode joins references on both DocumentGuid and the line Guid, limited to
            // the selected table and record, so a line with several references yields several rows;
            // the GROUP BY on type, series, number and line Guid folds them back to one row per
            // line, and the totals are taken once per line for that reason.
            if (_referenceType.Value == 0)
            {
                // Because this is a LEFT JOIN, lines with no matching reference still come back
                // with null reference columns. GetValuesFromDataTable removes them by requiring
                // BaseTypeName to equal the selected table.
                innerJoin = "LEFT JOIN documentextrafieldreference AS ExtraTableRef ON ExtraTableRef.DocGuid = db.DocumentGuid AND ExtraTableRef.DetailGuid = db.Guid AND ExtraTableRef.BaseTypeName = " + _tableId.ParamHolder;
                if (_tableId.Value == "XDfree01" && _xdfreeId01.Value != 0)
                    innerJoin += " AND ExtraTableRef.ExtraFieldRegistryId = " + _xdfreeId01.ParamHolder;
                else if (_tableId.Value == "XDfree02" && _xdfreeId02.Value != 0)
                    innerJoin += " AND ExtraTableRef.ExtraFieldRegistryId = " + _xdfreeId02.ParamHolder;
                else if (_tableId.Value == "XDfree03" && _xdfreeId03.Value != 0)
                    innerJoin += " AND ExtraTableRef.ExtraFieldRegistryId = " + _xdfreeId03.ParamHolder;
                // Example: a line with Total 50 joined to two references yields two rows of 50.
                // MAX returns 50, whereas SUM would report 100.
                reportQuery.Sql = reportQuery.Sql.Replace("<<TOTALS>>", @"MAX(db.Total) AS Total,
                                                                          MAX(db.TotalNetAmount) AS TotalNetAmount,
                                                                          MAX(db.TotalTaxAmount) AS TotalTaxAmount,
                                                                          MAX(db.TotalAmount) AS TotalAmount,
                                                                          MAX(db.TotalAmount + db.TotalDiscounts) AS TotalGrossAmount,");
                reportQuery.Sql = reportQuery.Sql.Replace("<<GROUPBY>>", " GROUP BY db.DocumentTypeId, db.SerieId, db.number, db.Guid");
            }
            else
            {
                // Header-level references are those with an empty or null DetailGuid. The inner
                // joins drop the lines of documents that have none, and with no GROUP BY a line
                // repeats once per matching header reference.
                innerJoin = @"INNER JOIN documentsHeaders as dh ON db.DocumentGuid = dh.guid
                                  INNER JOIN documentextrafieldreference AS ExtraTableRef ON ExtraTableRef.DocGuid = dh.Guid AND (ExtraTableRef.DetailGuid = '' OR ExtraTableRef.DetailGuid IS NULL)";

                reportQuery.Sql = reportQuery.Sql.Replace("<<TOTALS>>",@"db.Total,
						                                                  db.TotalNetAmount,
						                                                  db.TotalTaxAmount,
						                                                  db.TotalAmount,
						                                                  db.TotalAmount + db.TotalDiscounts as TotalGrossAmount,");
                // A blank replaces the marker, so ORDER BY follows the WHERE text directly.
                reportQuery.Sql = reportQuery.Sql.Replace("<<GROUPBY>>", " ");
            }

            // Fills {0} with the join; for string.Format to accept the SQL text, it must hold no
            // other braces.
            reportQuery.Sql = string.Format(reportQuery.Sql, innerJoin);
            // Document filter: -1 and -3 select DocType.DocumentType 0 and 1, -2 selects a fixed
            // set of invoice type codes, a positive value selects one document type id, and 0 adds
            // nothing.
            if (_docs.Value == -1)
            {
                reportQuery.WhereClause += " AND DocType.DocumentType = 0";
            }
            else if (_docs.Value == -2)
            {
                reportQuery.WhereClause += " AND DocType.InvoiceType IN ('FT','FS','FR','NC','ND')";
            }
            else if (_docs.Value == -3)
            {
                reportQuery.WhereClause += " AND DocType.DocumentType = 1";
            }
            else if (_docs.Value > 0)
            {
                reportQuery.WhereClause += " AND db.DocumentTypeId = " + _docs.Value.ToString();
            }

            return reportQuery;
        }

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Maps each row to XDFreeDetailSalesData, setting a property only when its column is not
        /// DBNull, so absent values keep the item's defaults. Any exception is logged and ends the
        /// loop, keeping the items built so far. In line-level mode the list is then filtered in
        /// memory by table and record.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var values = new List<XDFreeDetailSalesData>();

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // Stays -1 when the row has no DocumentTypeId, which stops DocShortName from
                    // being built below.
                    int documentTypeId = -1;
                    if (data != null)
                    {
                        var row = data.Rows[i];
                        var item = new XDFreeDetailSalesData();

                        // new Guid throws on malformed text, and the catch below then stops the
                        // whole mapping.
                        if (!row.IsNull("DocumentGuid"))
                            item.Guid = new Guid(row.Field<string>("DocumentGuid"));
                        if (!row.IsNull("DocumentTypeKeyId"))
                            item.TypeKeyId = row["DocumentTypeKeyId"].ToString();
                       
                        if (!row.IsNull("SerieId"))
                            item.Series = Convert.ToInt32(row["SerieId"]);
                        if (!row.IsNull("Number"))
                            item.Number = Convert.ToInt32(row["Number"]);
                        if (!row.IsNull("Terminal"))
                            item.Terminal = Convert.ToInt32(row["Terminal"]);
                        if (!row.IsNull("CloseDate"))
                            item.CreateDate = Convert.ToDateTime(row["CloseDate"]);
                        if (!row.IsNull("CreationUserId"))
                            item.CreationUserId = Convert.ToInt32(row["CreationUserId"]);
                        if (!row.IsNull("CreationUserName"))
                            item.CreationUserName = row["CreationUserName"].ToString();
                        if (!row.IsNull("EntityKeyId"))
                            item.EntityKeyId = row["EntityKeyId"].ToString();
                        if (!row.IsNull("CustomerName"))
                            item.EntityDescription = row["CustomerName"].ToString();
                        if (!row.IsNull("CustomerVat"))
                            item.EntityVat = row["CustomerVat"].ToString();
                       
                        if (!row.IsNull("ItemKeyId"))
                            item.ItemKeyId = row["ItemKeyId"].ToString();
                        if (!row.IsNull("ItemDescription"))
                            item.ItemDescription = row["ItemDescription"].ToString();
                        if (!row.IsNull("ItemGroupId"))
                            item.ItemGroupId = Convert.ToInt32(row["ItemGroupId"]);
                   
                        if (!row.IsNull("ItemGroupDescription"))
                            item.ItemGroupDescription = row["ItemGroupDescription"].ToString();
                        if (!row.IsNull("ItemType"))
                            item.ItemType = Convert.ToInt32(row["ItemType"]);
                        if (!row.IsNull("Quantity"))
                            item.Quantity = Convert.ToDecimal(row["Quantity"]);
                        if (!row.IsNull("RetailPrice"))
                            item.RetailPrice = Convert.ToDecimal(row["RetailPrice"]);
                        if (!row.IsNull("TaxValue"))
                            item.TaxValue = Convert.ToDecimal(row["TaxValue"]);
                        if (!row.IsNull("Discount"))
                            item.Discount = row["Discount"].ToString();
                        if (!row.IsNull("DiscountPercent1"))
                            item.DiscountPercent1 = Convert.ToDecimal(row["DiscountPercent1"]);
                        if (!row.IsNull("DiscountPercent2"))
                            item.DiscountPercent2 = Convert.ToDecimal(row["DiscountPercent2"]);
                        if (!row.IsNull("DiscountPercent3"))
                            item.DiscountPercent3 = Convert.ToDecimal(row["DiscountPercent3"]);
                       
                        if (!row.IsNull("DiscountValue"))
                            item.DiscountValue = Convert.ToDecimal(row["DiscountValue"]);
                        if (!row.IsNull("TotalDiscounts"))
                            item.TotalDiscounts = Convert.ToDecimal(row["TotalDiscounts"]);
                        if (!row.IsNull("HoldingTaxValue"))
                            item.HoldingTaxValue = Convert.ToDecimal(row["HoldingTaxValue"]);
                        if (!row.IsNull("NetPrice"))
                            item.NetPrice = Convert.ToDecimal(row["NetPrice"]);

                        if (!row.IsNull("TotalNetAmount"))
                            item.TotalNetAmount = Convert.ToDecimal(row["TotalNetAmount"]);
                        if (!row.IsNull("TotalTaxAmount"))
                            item.TotalTaxAmount = Convert.ToDecimal(row["TotalTaxAmount"]);
                        if (!row.IsNull("TotalAmount"))
                            item.TotalAmount = Convert.ToDecimal(row["TotalAmount"]);
                        if (!row.IsNull("Total"))
                            item.Total = Convert.ToDecimal(row["Total"]);
                        if(!row.IsNull("TotalGrossAmount"))
                            item.TotalGrossAmount = Convert.ToDecimal(row["TotalGrossAmount"]);

                        if (!row.IsNull("PaymentTypeId"))
                            item.PaymentTypeId = Convert.ToInt32(row["PaymentTypeId"]);
                        if (!row.IsNull("PaymentTypeDescription"))
                            item.PaymentTypeDescription = row["PaymentTypeDescription"].ToString();
                        
                        if (!row.IsNull("Observation"))
                            item.Observations = row["Observation"].ToString();
                        if (!row.IsNull("SaleszoneId"))
                            item.SalesZoneId = Convert.ToInt32(row["SaleszoneId"]);
                        if (!row.IsNull("SalesZoneName"))
                            item.SalesZoneName = row["SalesZoneName"].ToString();
                        if (!row.IsNull("CurrencyId"))
                            item.CurrencyId = Convert.ToInt32(row["CurrencyId"]);
                        // Field<int> needs the column to hold an int; any other type throws and is
                        // caught below.
                        if (!row.IsNull("DocumentTypeId"))
                            documentTypeId = row.Field<int>("DocumentTypeId");

                        if (!row.IsNull("BaseTypeName"))
                            item.BaseTypeName = row["BaseTypeName"].ToString();

                        if (!row.IsNull("ExtraFieldRegistryId"))
                            item.ExtraFieldRegistryId = Convert.ToInt32(row["ExtraFieldRegistryId"]);

                        if (!row.IsNull("CurrencyId"))
                            item.CurrencyId = Convert.ToInt32(row["CurrencyId"]);

                        // The short document name needs a known type id and a positive series and
                        // number; series 0, for example, leaves it unset.
                        if (documentTypeId != -1 && item.Series > 0 && item.Number > 0)
                            item.DocShortName = new DocumentIdentifier(documentTypeId, item.Series, item.Number).ToString();
                        
                        values.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            // Line-level mode keeps rows whose BaseTypeName equals the selected table and, when
            // that table's lookup is not 0, whose ExtraFieldRegistryId equals the lookup. Lines
            // without a reference carry a null BaseTypeName and are dropped. Example: table
            // XDfree03 with id 4 keeps only rows with XDfree03 and 4, while id 0 keeps every
            // XDfree03 row.
            if (_referenceType.Value == 0 && values != null && values.Count > 0)
            {
                if (_tableId.Value == "XDfree01" && _xdfreeId01.Value != 0)
                {
                    return values.Where(x => x.BaseTypeName == _tableId.Value && x.ExtraFieldRegistryId == _xdfreeId01.Value).ToList();
                }
                else if (_tableId.Value == "XDfree02" && _xdfreeId02.Value != 0)
                {
                    return values.Where(x => x.BaseTypeName == _tableId.Value && x.ExtraFieldRegistryId == _xdfreeId02.Value).ToList();
                }
                else if (_tableId.Value == "XDfree03" && _xdfreeId03.Value != 0)
                {
                    return values.Where(x => x.BaseTypeName == _tableId.Value && x.ExtraFieldRegistryId == _xdfreeId03.Value).ToList();
                }
                else
                {
                    return values.Where(x => x.BaseTypeName == _tableId.Value).ToList();
                }           
            }

            return values;
        }

        /// <summary>
        /// Replaces the rows directly; the argument must be a List&lt;XDFreeDetailSalesData&gt;, or
        /// the cast throws.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<XDFreeDetailSalesData>)values;
        }

        /// <summary>
        /// Fixed identifier returned for this report.
        /// </summary>
        public override string ReportGuid => "5CBF79BB-35F4-465B-84FC-3571B7F6701D";
    }
}
