/*
 * Lists issued receipt headers filtered by a date range, a customer key range, a creating-user
 * range and an optional document-type choice, as rows of IssuedReceiptsReportData. The
 * constructors build the parameter groups and the columns. Refresh turns the current parameter
 * values into query parameters, runs GetQuery's SQL through ReportDataProvider and maps the
 * returned table into _values with GetValuesFromDataTable. Mapping copies the row columns, derives
 * two totals and fills display text from the GlobalVars lists of users, document types,
 * currencies, series and entities. A menu button asks for a Yes/No confirmation and then sends
 * document identifiers built from _values to GlobalVars.OnBulkPrintRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// Row type for the report: each public property is a grid column whose attributes give its
    /// localized caption, width and cell template, while the hidden properties carry ids that the
    /// templates and bulk print read.
    /// </summary>
    [ClassTranslation(32209)]
    public class IssuedReceiptsReportData
    {
        /// <summary>
        /// The link cell is built from DocumentTypeId, SerieId and Number, the same triple used to
        /// compose this text during mapping; the text stays null when mapping rejects that triple.
        /// </summary>
        [DisplayNameLocalized(35268)] // Double click to open document
        [EntityLinkCellTemplate(nameof(DocumentTypeId), DocTypeField.Id, nameof(SerieId), nameof(Number))]
        public string DocShotName { get; set; }
        [DisplayNameLocalized(35047)] // Serie
        [ColumnWidth(80)]
        public string SerieHolder { get; set; }
        [DisplayNameLocalized(35044)] // Doc. Type
        [ColumnWidth(70)]
        public string DocTypeHolder { get; set; }
        [DisplayNameLocalized(35002)] // Number
        [ColumnWidth(60)]
        public int Number { get; set; }
        [DisplayNameLocalized(35012)] // Date
        [ColumnWidth(80)]
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Not read from the query: it is set to Total plus OtherValues after mapping and shown in
        /// the currency named by CurrencyId, like the other amount columns.
        /// </summary>
        [DisplayNameLocalized(32041)] // Paid Ammount
        [ColumnWidth(100)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal PaidAmount { get; set; }
        [DisplayNameLocalized(32035)] // Total
        [ColumnWidth(100)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal Total { get; set; }
        /// <summary>
        /// Derived as Total plus DiscountValue; for example, Total 90 and DiscountValue 10 give
        /// 100.
        /// </summary>
        [DisplayNameLocalized(32036)] // Total Overall
        [ColumnWidth(100)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal GrossTotal { get; set; }
        [DisplayNameLocalized(35136)] // Total Liquidity
        [ColumnWidth(100)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal TotalIncome { get; set; }
        [DisplayNameLocalized(35131)] // Total Taxes
        [ColumnWidth(100)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal TotalTaxes { get; set; }
        [DisplayNameLocalized(32210)] // Others
        [ColumnWidth(100)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal OtherValues { get; set; }
        [DisplayNameLocalized(35245)] // % Disc. Total.
        [ColumnWidth(80)]
        [PercentageCellTemplate]
        public decimal DiscountPercentage { get; set; }
        [DisplayNameLocalized(35023)] // Order Total Discount
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal DiscountValue { get; set; }
        /// <summary>
        /// This key also drives the sensitive-data templates of the customer columns below, which
        /// all pass nameof(EntityKeyId) as their key.
        /// </summary>
        [DisplayNameLocalized(35016)] // Customer
        [ColumnWidth(70)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", nameof(EntityKeyId))]
        [EntityLinkCellTemplate(typeof(Entity))]
        [EntityType(typeof(Entity), nameof(EntityKeyId))]
        [ColumnCustomSort]
        public string EntityKeyId { get; set; }
        /// <summary>
        /// Filled from the entity dictionary only when the key is found there; otherwise it stays
        /// null.
        /// </summary>
        [DisplayNameLocalized(31911)] // Customer Type
        [ColumnWidth(80)]
        public string EntityTypeHolder { get; set; }
        [DisplayNameLocalized(35017)] // Name
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", nameof(EntityKeyId))]
        public string EntityDescription { get; set; }
        [DisplayNameLocalized(35018)] // Address
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), "Address", nameof(EntityKeyId))]
        public string EntityAddress { get; set; }
        [DisplayNameLocalized(35019)] // Postal Code
        [ColumnWidth(80)]
        [SensitiveDataCellTemplate(typeof(Entity), "PostalCode", nameof(EntityKeyId))]
        public string EntityPostalCode { get; set; }
        [DisplayNameLocalized(35020)] // City
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "City", nameof(EntityKeyId))]
        public string EntityCity { get; set; }
        [DisplayNameLocalized(35021)] // Country/State
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "State", nameof(EntityKeyId))]
        public string EntityState { get; set; }
        [DisplayNameLocalized(35022)] // Vat no.
        [SensitiveDataCellTemplate(typeof(Entity), "Vat", nameof(EntityKeyId))]
        public string EntityVat { get; set; }
        [DisplayNameLocalized(35073)] // Notes
        [ColumnWidth(80)]
        public string Obs { get; set; }
        /// <summary>
        /// Also the key used to find UserName in GlobalVars.GlobalListEmployee; it is 0 when the
        /// column is NULL.
        /// </summary>
        [DisplayNameLocalized(35187)] // User Id
        [ColumnWidth(60)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", nameof(CreationUserId))]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [EntityType(typeof(UserBE), nameof(CreationUserId))]
        public int CreationUserId { get; set; }
        [DisplayNameLocalized(35188)] // User Name
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", nameof(CreationUserId))]
        public string UserName { get; set; }
        [DisplayNameLocalized(32031)] // Currency Key
        [ColumnWidth(80)]
        public string CurrencyKeyHolder { get; set; }
        [DisplayNameLocalized(35242)] // Change
        [ColumnWidth(60)]
        public decimal CurrencyRate { get; set; }
        [DisplayNameLocalized(35043)] // Deleted
        [ColumnWidth(50)]
        public bool Deleted { get; set; }
        [DisplayNameLocalized(32220)] // Cancelation Reason
        [ColumnWidth(50)]
        public string StatusReason { get; set; }
        [DisplayNameLocalized(35004)] // Terminal
        [ColumnWidth(50)]
        public int Terminal { get; set; }
        /// <summary>
        /// Hidden from the layout view; ReceiptId, NumberCopies, OsDate, CurrencyId, SerieId and
        /// DocumentTypeId are set from the row during mapping.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public int NumDocCx { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public int ReceiptId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public int NumberCopies { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public DateTime OsDate { get; set; }
        /// <summary>
        /// The key that the amount templates and the currency lookup use; it is 0 when the column
        /// is NULL, which finds a currency only if one has Id 0.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public int CurrencyId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public int SerieId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.HideFromLayoutView)]
        public int DocumentTypeId { get; set; }
    }

    /// <summary>
    /// Report definition bound to IssuedReceiptsReportData through ReportDataType; _values holds
    /// the last mapped rows, and both Values and bulk print read it.
    /// </summary>
    [ClassTranslation(32209)]
    [ReportDataType(typeof(IssuedReceiptsReportData))]
    public class IssuedReceiptsReport : ReportBase
    {
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        /// <summary>
        /// Starts empty so that Values is non-null before the first Refresh; it is replaced, not
        /// cleared, on each refresh that returns data and on each SetValues call.
        /// </summary>
        List<IssuedReceiptsReportData> _values = new List<IssuedReceiptsReportData>();

        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;

        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _docs;
        private ReportParameter<bool> _excludDeleted;
        /// <summary>
        /// Limits both the document choices in the list parameter and the query; an int value of -1
        /// applies no limit in either place.
        /// </summary>
        private EDocumentType _docType;

        /// <summary>
        /// Order matters here: SetupParams reads _docType when it fills the document list, so
        /// _docType is assigned first.
        /// </summary>
        public IssuedReceiptsReport(EDocumentType docType)
        {
            
            this._docType = docType;
            SetupParams();
            _columns = typeof(IssuedReceiptsReportData).GetColumns();
        
        }

        /// <summary>
        /// Uses EDocumentType.All as the document type and otherwise builds the same parameters and
        /// columns.
        /// </summary>
        public IssuedReceiptsReport()
        {
            _docType = EDocumentType.All;
            SetupParams();
            _columns = typeof(IssuedReceiptsReportData).GetColumns();
        }

        /// <summary>
        /// Adds four parameter groups in a fixed order: dates, customers, users, then options. The
        /// options group is created empty and filled at the end through its index.
        /// </summary>
        private void SetupParams()
        {
            // Defaults to two months before today; Refresh sends it to SQL as yyyy-MM-dd text
            // under @initialDate.
            _initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Framework.Date.Today.AddMonths(-2),
                Dynamic = false
            };

            // Defaults to today; the query compares it inclusively through DATE(), so receipts
            // from the whole final day are kept.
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
                Parameters = new List<ReportParameter>
                {
                    _initialDate,
                    _finalDate
                }
            });

            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            // An upper bound of 25 'Z' characters, paired with the empty lower bound above, makes
            // the default range cover the keys that the database compares as falling between them.
            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>
                {
                    _initialCustomer,
                    _finalCustomer
                }
            });

            _initialUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            // With 0 as the lower bound, this default range admits creating user ids from 0 to
            // 999999999.
            _finalUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>
                {
                    _initialUser,
                    _finalUser
                }
            });

            // Empty here; its parameter list is assigned below once the document list and the
            // deleted flag exist.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            List<ReportParameter> options = new List<ReportParameter>(1);

            _docs = new ReportParameterList<int>();
            _docs.Caption = Language.Translate(33071);
            // Key 0 is the no-filter choice: GetQuery's IF compares the type id only when the
            // selected value is not 0, so a configured type with Id 0 could not be selected as a
            // filter.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));
            foreach (XConfigDocumentsTypesBE x in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
				// Keeps only the configured types of the report's document type, or all of them
				// when _docType is -1.
				if (x.DocumentType == (int)_docType || (int)this._docType == -1)
				{
					_docs.ValueList.Add(new KeyValuePair<int, string>(x.Id, x.Description));
				}

            }
            // The selected value reaches SQL as literal text written by GetQuery, not through this
            // placeholder, which the query text does not contain.
            _docs.ParamHolder = "@_doc";
            _docs.Value = 0;
            options.Add(_docs);

            // Has no ParamHolder: GetQuery reads Value directly and appends the Deleted = 0
            // condition when it is true, which is the default.
            _excludDeleted = new ReportParameter<bool>();
            _excludDeleted.Caption = Language.Translate(35345);
            _excludDeleted.Value =true;
            options.Add(_excludDeleted);

            // Index 3 is the fourth group; it is the empty options group added above only if
            // ParameterGroups was empty before SetupParams ran.
            ParameterGroups[3].Parameters = options;

        }

        public override string Name => Language.Translate(32209);


        /// <summary>
        /// Returns the current list object, so a replacement made by Refresh or SetValues shows on
        /// the next read.
        /// </summary>
        public override System.Collections.IList Values => _values;

        public override void Refresh()
        {
            // Dates are sent as yyyy-MM-dd text and compared in SQL through DATE(), so the time of
            // day in CreationDate does not affect the range.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            // An int's ToString never returns null, so these lines send the id as decimal text.
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";

            // The query is rebuilt on every refresh because the document filter and the deleted
            // flag are written into its text from their current values.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // When the provider returns null, the previous _values are kept, yet ReportRefreshed
            // is still raised.
            if (data != null)
            {
                // The cast holds because GetValuesFromDataTable returns a
                // List<IssuedReceiptsReportData>.
                _values = (List<IssuedReceiptsReportData>)GetValuesFromDataTable(data);
            }
            ReportRefreshed?.Invoke(this, System.EventArgs.Empty);

        }

        public override Type ValuesType => typeof(IssuedReceiptsReportData);

        public override ReportQuery GetQuery()
        {
            // Sql and WhereClause are kept separate: Sql places ReportQuery.WHERE_CLAUSE before
            // ORDER BY CreationDate ascending, and the optional conditions below are appended to
            // WhereClause only. The inner join drops receipts whose DocumentTypeId has no
            // xconfigdocumentstypes row. With _docs.Value 7 the last condition reads IF(7 != 0,
            // xconfigdocumentstypes.Id = 7, true); with 0 it is always true.
            ReportQuery query = new ReportQuery()
            {
                Sql =
                    @"SELECT 
                            Receipts.Id,
                            Receipts.DocumentTypeId,
                            Receipts.SerieId,
                            Receipts.Number,
                            Receipts.OsDate,
                            Receipts.CreationDate,
                            Receipts.CreationUserId,
                            Receipts.EntityKeyId,
                            Receipts.EntityDescription,
                            Receipts.EntityAddress,
                            Receipts.EntityPostalCode,
                            Receipts.entitycity,
                            Receipts.entitystate,
                            Receipts.EntityVat,
                            Receipts.CurrencyId,
                            Receipts.CurrencyRate,
                            Receipts.DiscountPercentage,
                            Receipts.DiscountValue,
                            Receipts.Total,
                            Receipts.Obs,
                            Receipts.Deleted,
                            Receipts.TotalIncome,
                            Receipts.TotalTaxes,
                            Receipts.StatusReason,
                            Receipts.NumDocCx,
                            Receipts.Terminal,
                            Receipts.NumberCopies,
                            Receipts.OtherValues
                    FROM
                        receiptsheaders As Receipts 
                    INNER JOIN xconfigdocumentstypes on Receipts.DocumentTypeId = xconfigdocumentstypes.Id" + ReportQuery.WHERE_CLAUSE + " ORDER BY Receipts.CreationDate ASC;",
                WhereClause = @"WHERE DATE(Receipts.CreationDate) >= DATE(" + _initialDate.ParamHolder + @")
							    AND
							    DATE(Receipts.CreationDate ) <= DATE(" + _finalDate.ParamHolder + @")
                                AND
                                (Receipts.EntityKeyId >= " + _initialCustomer.ParamHolder + ") AND (Receipts.EntityKeyId <= " + _finalCustomer.ParamHolder + @")
                                AND
                                (Receipts.CreationUserId >= " + _initialUser.ParamHolder + ") AND (Receipts.CreationUserId <= " + _finalUser.ParamHolder + @")
                                AND
                                IF(" + _docs.Value.ToString() + " != 0, xconfigdocumentstypes.Id = " + _docs.Value.ToString() + ", true)",
                DataTableName = "IssuedReceiptsReport"
            };

			// Same -1 rule as in SetupParams: any other value restricts rows to configured types
			// with that DocumentType.
			if ((int)_docType != -1)
				query.WhereClause += " AND xconfigdocumentstypes.DocumentType = " + (int)_docType;

			// Read while the query is built, so toggling the option takes effect on the next
			// Refresh.
			if (_excludDeleted.Value)
            {
                query.WhereClause += " AND Receipts.Deleted = 0";
            }

            return query;
        }

        public override System.Collections.ObjectModel.ObservableCollection<Framework.Column> Columns => _columns;

        /// <summary>
        /// This maps the query rows to report items. Any exception stops the mapping and is passed
        /// on to the caller, so a partial list is never returned as if it were complete.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(DataTable dataTable)
        {
            // A new list on each call; Refresh replaces _values with it.
            List<IssuedReceiptsReportData> items = new List<IssuedReceiptsReportData>();

            try
            {
                IssuedReceiptsReportData receipt;
                // Rows are mapped in table order, which follows the query's ORDER BY CreationDate.
                for (var r = 0; r < dataTable.Rows.Count; ++r)
                {
                    if (dataTable != null)
                    {
                        var dr = dataTable.Rows[r];

                        // Each column is copied only when it is not NULL, so a NULL leaves the
                        // property's default: 0 for numbers, false for the flag, null for strings
                        // and DateTime.MinValue for dates.
                        receipt = new IssuedReceiptsReportData();
                        if (!dr.IsNull("Id"))
                        {
                            // Id and DocumentTypeId are converted through their text form; a value
                            // whose text is not an integer throws FormatException.
                            receipt.ReceiptId = Convert.ToInt32(dr["Id"].ToString());
                        }
                        if (!dr.IsNull("DocumentTypeId"))
                        {
                            receipt.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString());
                        }
                        if (!dr.IsNull("SerieId"))
                        {
                            receipt.SerieId = Convert.ToInt32(dr["SerieId"]);
                        }
                        if (!dr.IsNull("Number"))
                        {
                            receipt.Number = Convert.ToInt32(dr["Number"]);
                        }
                        if (!dr.IsNull("Terminal"))
                        {
                            receipt.Terminal = Convert.ToInt32(dr["Terminal"]);
                        }
                        if (!dr.IsNull("OsDate"))
                        {
                            receipt.OsDate = Convert.ToDateTime(dr["OsDate"]);
                        }
                        if (!dr.IsNull("CreationDate"))
                        {
                            receipt.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
                        }
                        if (!dr.IsNull("CreationUserId"))
                        {
                            receipt.CreationUserId = Convert.ToInt32(dr["CreationUserId"]);
                        }
                        if (!dr.IsNull("EntityKeyId"))
                        {
                            receipt.EntityKeyId = dr["EntityKeyId"].ToString();
                        }
                        if (!dr.IsNull("EntityDescription"))
                        {
                            receipt.EntityDescription = dr["EntityDescription"].ToString();
                        }
                        if (!dr.IsNull("EntityAddress"))
                        {
                            receipt.EntityAddress = dr["EntityAddress"].ToString();
                        }
                        if (!dr.IsNull("EntityPostalCode"))
                        {
                            receipt.EntityPostalCode = dr["EntityPostalCode"].ToString();
                        }
                        if (!dr.IsNull("EntityCity"))
                        {
                            receipt.EntityCity = dr["EntityCity"].ToString();
                        }
                        if (!dr.IsNull("EntityState"))
                        {
                            receipt.EntityState = dr["EntityState"].ToString();
                        }
                        if (!dr.IsNull("EntityVat"))
                        {
                            receipt.EntityVat = dr["EntityVat"].ToString();
                        }
                        if (!dr.IsNull("DiscountValue"))
                        {
                            receipt.DiscountValue = Convert.ToDecimal(dr["DiscountValue"]);
                        }
                        if (!dr.IsNull("Total"))
                        {
                            receipt.Total = Convert.ToDecimal(dr["Total"]);
                        }
                        if (!dr.IsNull("TotalIncome"))
                        {
                            receipt.TotalIncome = Convert.ToDecimal(dr["TotalIncome"]);
                        }
                        if (!dr.IsNull("TotalTaxes"))
                        {
                            receipt.TotalTaxes = Convert.ToDecimal(dr["TotalTaxes"]);
                        }
                        if (!dr.IsNull("NumberCopies"))
                        {
                            receipt.NumberCopies = Convert.ToInt32(dr["NumberCopies"]);
                        }
                        if (!dr.IsNull("CurrencyId"))
                        {
                            receipt.CurrencyId = Convert.ToInt32(dr["CurrencyId"]);
                        }
                        if (!dr.IsNull("Deleted"))
                        {
                            // Convert.ToBoolean on text accepts only True or False, in any letter
                            // case, so the Deleted value must render as one of those.
                            receipt.Deleted = Convert.ToBoolean(dr["Deleted"].ToString());
                        }
                        if (!dr.IsNull("Obs"))
                        {
                            receipt.Obs = dr["Obs"].ToString();
                        }
                        if (!dr.IsNull("OtherValues"))
                        {
                            receipt.OtherValues = Convert.ToDecimal(dr["OtherValues"]);
                        }

                        // Computed after all columns are read, so a NULL Total or OtherValues
                        // counts as 0; for example, Total 100 and OtherValues 5 give 105.
                        receipt.PaidAmount = receipt.Total + receipt.OtherValues;

                        receipt.GrossTotal = receipt.Total + receipt.DiscountValue;
                        
                        // Each lookup searches a global list linearly for every row; when nothing
                        // matches, the display field stays null.
                        UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == receipt.CreationUserId);
                        if (user != null)
                        {
                            receipt.UserName = user.Name;
                        }

                        // DocTypeHolder shows the type's KeyId, while SerieHolder below shows the
                        // series' Description.
                        XConfigDocumentsTypesBE docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == receipt.DocumentTypeId);
                        if (docType != null)
                        {
                            receipt.DocTypeHolder = docType.KeyId;
                        }

                        DocumentCurrencyBE curency = GlobalVars.GlobalCurrencyList.FirstOrDefault(x => x.Id == receipt.CurrencyId);
                        if (curency != null)
                        {
                            receipt.CurrencyKeyHolder = curency.KeyId;
                        }

                        XConfigDocumentsSeriesBE series = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == receipt.SerieId);
                        if (series != null)
                        {
                            receipt.SerieHolder = series.Description;
                        }

                        // A NULL SerieId or Number leaves 0 and fails this test, so DocShotName
                        // stays null; for example, type 3, series 2 and number 15 pass and are
                        // formatted by DocumentIdentifier.ToString.
                        if (receipt.DocumentTypeId != -1 && receipt.SerieId > 0 && receipt.Number > 0)
                        {
                            receipt.DocShotName = new DocumentIdentifier(
                                receipt.DocumentTypeId,
                                receipt.SerieId,
                                receipt.Number).ToString();
                        }

                        // The null test comes first because EntityKeyId is null whenever its
                        // column was NULL.
                        if (receipt.EntityKeyId != null && GlobalVars.GlobalDictionaryEntities.ContainsKey(receipt.EntityKeyId))
                        {
                            Entity entity = GlobalVars.GlobalDictionaryEntities[receipt.EntityKeyId];
                            receipt.EntityTypeHolder = entity.TypeHolder;
                        }

                        items.Add(receipt);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return items;
        }

        /// <summary>
        /// Replaces the rows as a whole; the cast throws InvalidCastException unless values is a
        /// List&lt;IssuedReceiptsReportData&gt;.
        /// </summary>
        public override void SetValues(System.Collections.IList values)
        {
            _values = (List<IssuedReceiptsReportData>)values;
        }

        /// <summary>
        /// Constant identifier returned on every call.
        /// </summary>
        public override string ReportGuid => "B21A002E-8630-4570-B936-51844654964B";

        public override bool HasMenuOptions => true;

        /// <summary>
        /// Builds one PrintOptions group holding a single button for the given view; the button's
        /// command runs BulkPrintDocuments with an empty CommandParameter.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {

			var result = new MenuGroup("PrintOptions", Language.Translate(4185));
            result.AppendMenuButton(viewId, "bulkPrint", Language.Translate(43149),
                        new CommandParameter(""), "16x16/print.png", "32x32/print.png", BulkPrintDocuments);

            return result;

        }

        private void BulkPrintDocuments(CommandParameter obj)
        {
            // Nothing is loaded, so it returns before asking the user.
            if (_values == null || _values.Count == 0)
                return;
            if (MessageDispatcher.Show(Language.Translate(40305), Language.Translate(32275), MessageButton.YesNo) == MessageResult.Yes)
            {
                // Called after confirmation and before _values is read, so the identifiers come
                // from _values as this call leaves it.
                UpdateValuesWithVisibleData();
				// Identifiers use the same type, series and number triple as DocShotName but
				// without its checks, so rows with 0 in series or number are sent as well; the
				// request is raised with this report as sender.
				BulkPrintEventArgs args = new BulkPrintEventArgs(_values.Select(x => new DocumentIdentifier(x.DocumentTypeId,x.SerieId, x.Number)).ToList(), EDocumentType.IssuedInvoice);
				GlobalVars.OnBulkPrintRequest(this, args);
            }
	   }
	}
}
