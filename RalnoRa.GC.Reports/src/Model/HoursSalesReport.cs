/*
 * Lists hours sold per user and item: the query sums Quantity as TotalTime and TotalNetAmount from
 * issued or cancelled document bodies with ItemType 2 closed within a date range. HoursSalesData
 * is the row type, and its attributes drive column captions, widths and cell templates. The
 * document type given to the constructor limits both the document combo and an extra join in the
 * query. SetupParams fills the parameter fields that GetQuery reads, and Refresh formats the
 * dates, runs the query and maps the rows through GetValuesFromDataTable.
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

namespace RalnoRa.GC.Reports.Model { 
    /// <summary>
    /// One grouped result row. CurrencyId is flagged as extra data and is named by the amount
    /// template as the source of the currency shown with TotalNetAmount.
    /// </summary>
    [ClassTranslation(Words.Times)]
    public class HoursSalesData
    {
        /// <summary>
        /// CreationUserId is linked to UserBE and rendered through the sensitive-data template
        /// keyed on the user's Id; CreationUserName uses the same template keyed on the user's
        /// Name.
        /// </summary>
        [EntityType(typeof(UserBE), "CreationUserId", true)]
        [DisplayNameLocalized(Words.AccountManageridColumn)]
        [ColumnWidth(80)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(UserBE.Id), "CreationUserId")]
        public int CreationUserId { get; set; }

        [DisplayNameLocalized(Words.Makeractualnetamountnegative)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(UserBE.Name), "CreationUserId")]
        public string CreationUserName { get; set; }

        [DisplayNameLocalized(Words.ProductIdhGridColumn)]
        [ColumnWidth(80)]
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(Words.ProductDescriptionhDepreciation)]
        [ColumnWidth(180)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(Words.TotalTime)]
        [ColumnWidth(120)]
        public decimal TotalTime { get; set; }

        [DisplayNameLocalized(Words.Amount)]
        [ColumnWidth(120)]
        [AmountWithCurrencyFieldCellTemplate(currencyPropertyName: "CurrencyId")]
        public decimal TotalNetAmount { get; set; }
        
        [BrowsableFlags(BrowsableFlagTypes.ExtraDataField)]
        public int CurrencyId { get; set; }
    }

    [ClassTranslation(Words.Times)]

    [ReportDataType(typeof(HoursSalesData))]
    public class HoursSalesReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// _values is replaced by Refresh only when the query returns a table, or by SetValues.
        /// </summary>
        private List<HoursSalesData> _values = new List<HoursSalesData>();

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _docs;
        private ReportParameterList<string> _bodyTable;
        /// <summary>
        /// _docType is fixed at construction; SetupParams and GetQuery both read it.
        /// </summary>
        private EDocumentType _docType;
        /// <summary>
        /// With a specific type, both the document list and the query are restricted to documents
        /// configured with that DocumentType.
        /// </summary>
        public HoursSalesReport(EDocumentType docType) : base()
        {
            this._docType = docType;
            this.SetupParams();
            _columns = typeof(HoursSalesData).GetColumns();
        }

        public HoursSalesReport()  : base()
        {
            // -1 means "any document type". It disables both the document type filter on the list
            // and the join in the query.
            this._docType = (EDocumentType)(-1);
            this.SetupParams();
            _columns = typeof(HoursSalesData).GetColumns();

        }

        private void SetupParams()
        {
            // The default range runs from two months before today up to today.
            _initialDate =
                new ReportParameter<Date>
                {
                    Name = "InitialDate",
                    Description = Language.Translate(Words.ClickHereToSetTheInitialDate),
                    Caption = Language.Translate(Words.StartDate),
                    ParamHolder = "@initialDate",
                    Value = Date.Today.AddMonths(-2),
                    Dynamic = false
                };

            _finalDate =
                new ReportParameter<Date>
                {
                    Name = "EndDate",
                    Description = Language.Translate(Words.ClickHereToSetTheEndDate),
                    Caption = Language.Translate(Words.EndDateLabel),
                    ParamHolder = "@finalDate",
                    Value = Date.Today,
                    Dynamic = false
                };
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(Words.DateFilter))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate },
            });

            // Added empty here; its parameters are assigned at the end of SetupParams.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(Words.Documents)));

            List<ReportParameter>  lstParam = new List<ReportParameter>(1);

            _docs = new ReportParameterList<int>();
            _docs.Caption = Language.Translate(Words.Document);
            foreach (var docType in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                if(docType.DocumentType == (int)_docType || (int)_docType == -1)
                {
                    // "NC" invoice types are never offered as a choice.
                    if(docType.InvoiceType != "NC") _docs.ValueList.Add(new KeyValuePair<int, string>(docType.Id, docType.Description));
                }
            }
            // The default is 1 even if no document with Id 1 passed the filter above.
            _docs.Value = 1;
            // @docTypeId is the placeholder that GetQuery writes into the where clause when a
            // document is chosen.
            _docs.ParamHolder = "@docTypeId";
            lstParam.Add(_docs);


            // _bodyTable gets no ParamHolder, since its Value is written into the SQL text rather
            // than passed as a parameter.
            _bodyTable = new ReportParameterList<string>();             
            // The key is a table name put directly into the FROM clause, so only these two values
            // should be allowed.
            _bodyTable.ValueList.Add(new KeyValuePair<string, string>("documentsbodys", "Emitidos"));
            _bodyTable.ValueList.Add(new KeyValuePair<string, string>("docbodyscanceled", "Anulados"));
            _bodyTable.Value = "documentsbodys";
            lstParam.Add(_bodyTable);

            // Index 1 is the "Documents" group added above, so the two Add calls must stay in this
            // order.
            this.ParameterGroups[1].Parameters = lstParam;
        }

        public override string Name
        {
            get
            {
                return Language.Translate(Words.Times);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override void Refresh()
        {
            // The dates are sent as yyyy-MM-dd strings because the query wraps them in date().
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            // The parameter groups passed here carry both date placeholders and @docTypeId with
            // the query.
            DataTable data =
                ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            if (data != null)
                _values = (List<HoursSalesData>)GetValuesFromDataTable(data);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(HoursSalesData);
            }
        }

        /// <summary>
        /// Results are grouped by user and item, so each line sums all of one user's matching rows
        /// for one item. Users are left joined, so a body whose user is missing leaves
        /// CreationUserName null. ItemDescription and CurrencyId are selected without being grouped
        /// or aggregated.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            string _docId = "";
            // 0 or less leaves the document type unfiltered. Otherwise the @docTypeId placeholder
            // is bound to the parameter.
            if (_docs.Value > 0)
            {
                _docId = " and DocBody.DocumentTypeId = "
                + _docs.ParamHolder + " ";
            }

            string _joinQuery = "";
            string _whereQuery = "";
            // The extra join and its DocumentType condition are only added for a specific type,
            // and the condition is appended after the date and document filters.
            if((int)_docType != -1)
            {
                _joinQuery = " left join xconfigdocumentstypes on xconfigdocumentstypes.Id = DocBody.DocumentTypeId ";
                _whereQuery = " and xconfigdocumentstypes.DocumentType = " + (int)_docType + " ";
            }

           // The start date compares CloseDate directly while the end date compares
           // date(CloseDate), so rows closed at any time on the end day are included.
           var _query = new ReportQuery()
            {
                Sql = @"select
							DocBody.CreationUserId,
							users.Name as CreationUserName,
							DocBody.ItemKeyId,
							DocBody.ItemDescription,
							sum(DocBody.Quantity) as TotalTime,
							sum(DocBody.TotalNetAmount) as TotalNetAmount,
							DocBody.CurrencyId
                    	from 
                    		" + _bodyTable.Value + @" as DocBody
                    		    left join
                    		users on users.Id = DocBody.CreationUserId " + _joinQuery + ReportQuery.WHERE_CLAUSE + @"
                    	group by DocBody.CreationUserId, DocBody.ItemKeyId
                    	order by DocBody.CreationUserId asc;",
                WhereClause =
                    @"where
                    		        DocBody.ItemType = 2
                    		        	and
                    		        DocBody.CloseDate >= date(" + this._initialDate.ParamHolder + @")
                                        and
                                    date(DocBody.CloseDate) <= date(" + this._finalDate.ParamHolder + @") " + _docId + _whereQuery,
                DataTableName = "HoursSalesReport"
            };
            return _query;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Maps each row to HoursSalesData, leaving a property at its default when its column is
        /// null. Convert.ToInt16 throws for Ids above 32767; the empty catch then returns only the
        /// rows gathered before that row.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<HoursSalesData> list = new List<HoursSalesData>();
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {

                    // This check runs only after Rows has already been read, so a null table
                    // throws before it is reached.
                    if (dataTable != null)
                    {
                        DataRow row = dataTable.Rows[i];
                        HoursSalesData reportLine1 = new HoursSalesData();
                        if (!row.IsNull("CreationUserId"))
                            reportLine1.CreationUserId = Convert.ToInt16(row["CreationUserId"]);
                        if (!row.IsNull("CreationUserName"))
                            reportLine1.CreationUserName = row["CreationUserName"].ToString();
                        if (!row.IsNull("ItemKeyId"))
                            reportLine1.ItemKeyId = row["ItemKeyId"].ToString();
                        if (!row.IsNull("ItemDescription"))
                            reportLine1.ItemDescription = row["ItemDescription"].ToString();
                        if (!row.IsNull("TotalTime"))
                            reportLine1.TotalTime = Convert.ToDecimal(row["TotalTime"]);
                        if (!row.IsNull("TotalNetAmount"))
                            reportLine1.TotalNetAmount = Convert.ToDecimal(row["TotalNetAmount"]);
                        if (!row.IsNull("CurrencyId"))
                            reportLine1.CurrencyId = Convert.ToInt16(row["CurrencyId"]);
                        list.Add(reportLine1);
                        
                    }
                }
            }
            catch (Exception)
            {

            }
            return list;
        }

        /// <summary>
        /// Casts directly, so the argument must be a List&lt;HoursSalesData&gt;; any other IList
        /// throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<HoursSalesData>)values;
        }

        public override string ReportGuid => "3302C6AA-835F-43C9-BA16-6207CCF4ED06";
    }
}
