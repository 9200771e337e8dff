/*
 * Builds a customer account statement for one selected customer over a date range, optionally
 * narrowed to one entity type. The constructor registers the customer, entity-type and date
 * parameters. Refresh binds their values and runs the two statements from GetQuery in one call. It
 * turns the first result table into an opening-balance row and the second into movement rows, then
 * walks the list to give every row a running balance. The same pass loads the customer's ageing
 * totals into a summary object, exposed as ReportSummaryData and used as the header of the generic
 * report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Caption key 31084 is the same one Name translates, so the class caption and the report title
    /// come from one entry.
    /// </summary>
    [ClassTranslation(31084)]
    [ReportDataType(typeof(CustomerAccountData))]
    public class CustomerAccountReport : ReportBase
    {
        private ReportParameterLookup<string, Entity> _customer;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Entity-type filter: -1 adds no condition, while 0 and 1 select the two document filters
        /// built in GetQuery; any other value also adds none.
        /// </summary>
        private ReportParameterList<int> _entityType;
        /// <summary>
        /// Built once from the properties of CustomerAccountData and not changed by any parameter.
        /// </summary>
        private ObservableCollection<Column> _columns;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        [Browsable(false)]
        public ReportParameter<Date> InitialDate
        {
            get => _initialDate;
            set => _initialDate = value;
        }

        [Browsable(false)]
        public ReportParameter<Date> FinalDate
        {
            get => _finalDate;
            set => _finalDate = value;
        }

        [Browsable(false)]
        public ReportParameterLookup<string, Entity> Customer
        {
            get => _customer;
            set => _customer = value;
        }

        /// <summary>
        /// Rows shown by the report; Refresh replaces the list with a new one instead of clearing
        /// it, and SetValues can replace it from outside.
        /// </summary>
        private List<CustomerAccountData> _values = new();
        /// <summary>
        /// Single summary instance that RebuildExtractList overwrites field by field on each
        /// refresh, so anyone holding it sees the latest customer.
        /// </summary>
        private readonly CustomerAccountSummary _customerSummmaryData = new();

        public CustomerAccountReport()
        {
            // Parameters are grouped in a fixed order: customer, entity type, then the date pair;
            // each ParamHolder is the token GetQuery writes into the SQL text.
            _columns = typeof(CustomerAccountData).GetColumns();
            _customer = new ReportParameterLookup<string, Entity> { Name = "InitialCustomer", Caption = Language.Translate(33025), Value = string.Empty, ParamHolder = "@p_customer", Dynamic = false, ShowOnWidget = true };

            var entityTypeProvider = new EntityTypesProvider();
            // Keys are the values GetQuery tests; -1 is the default and applies no document
            // filter.
            List<KeyValuePair<int, string>> entityTypes = new() { new KeyValuePair<int, string>(-1, Language.Translate(33022)), new KeyValuePair<int, string>(0, Language.Translate(30152)), new KeyValuePair<int, string>(1, Language.Translate(30153)) };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33026)) { Parameters = new List<ReportParameter> { _customer } });

            _entityType = new ReportParameterList<int> { Name = "EntityType", Caption = Language.Translate(33023), ValueList = entityTypes, ParamHolder = "@p_entityType", Value = -1, Dynamic = false, ShowOnWidget = true };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33024)) { Parameters = new List<ReportParameter> { _entityType } });


            // Dates default to the first of January of the current year through today.
            _initialDate = new ReportParameter<Date> { Name = "InicialDate", Description = Language.Translate(32989), Caption = Language.Translate(32970), Value = new Date(DateTime.Now.Year, 1, 1), ParamHolder = "@p_initialDate", Dynamic = false, ShowOnWidget = true };

            _finalDate = new ReportParameter<Date> { Name = "FinalDate", Description = Language.Translate(32990), Caption = Language.Translate(32971), Value = Date.Today, ParamHolder = "@p_finalDate", Dynamic = false, ShowOnWidget = true };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate } });
        }

        public override string Name => Language.Translate(31084);

        public override IList Values => _values;

        public override Type ValuesType => typeof(CustomerAccountData);

        public override ObservableCollection<Column> Columns => _columns;

        public override bool HasGenericReport => true;

        public override void Refresh()
        {
            // Without a selected customer it shows a warning and returns early, so ReportRefreshed
            // is not raised and the previous rows stay in place.
            if (_customer.SelectedEntity == null)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(31581), Language.Translate(42943));
                return;
            }

            _customer.SelectedEntity.AllowBalanceCalculation(true);

            // The customer value goes in as is; dates are sent as yyyy-MM-dd text, so only the day
            // part reaches the query.
            _customer.ParamValue = _customer.Value;
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // The combined query yields two tables: index 0 holds credit and debit sums before the
            // start date, index 1 the movements in range, in the column order
            // GetValuesFromDataTable reads.
            var ds = ReportDataProvider.GetInstance().ExecuteMultipleQuery(GetQuery(), ParameterGroups);
            if (ds != null)
            {
                _values = new List<CustomerAccountData>();

                //Rebuild Credit List
                var initialBalance = GetInitialBalance(ds.Tables[0]);
                // The opening row is added first, and only when earlier movements exist;
                // RebuildExtractList relies on that position to skip it.
                if (initialBalance != null)
                {
                    _values.Add(initialBalance);
                }
                _values.AddRange((List<CustomerAccountData>)GetValuesFromDataTable(ds.Tables[1]));

                RebuildExtractList(_values, initialBalance);
            }

            // Raised whenever the early return was not taken, including when the provider returned
            // null and the old rows were kept.
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when the table is missing or empty; otherwise one synthetic row dated at
        /// the start date for the selected customer, with rate 1 in the global currency because the
        /// query already multiplied each total by its own rate.
        /// </summary>
        private CustomerAccountData GetInitialBalance(DataTable dt)
        {
            CustomerAccountData cc = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                cc = new CustomerAccountData();
                cc.Description = Language.Translate(34302);
                cc.RegisterDate = (DateTime)_initialDate.Value;
                cc.ExpirationDate = (DateTime)_initialDate.Value;
                cc.CustomerKeyId = _customer.SelectedEntity.KeyId;
                cc.CustomerName = _customer.SelectedEntity.Name;
                cc.CurrencyRate = 1;
                cc.CurrencyId = GlobalVars.GlobalCurrency.Id;

                // Column 0 holds the type and column 1 its converted sum; the query groups by type
                // so C and D appear at most once, other types are ignored, and a null sum counts
                // as zero.
                for (int r = 0; r < dt.Rows.Count; ++r)
                {
                    DataRow dr = dt.Rows[r];
                    decimal totalAsDecimal = 0m;

                    if (!dr.IsNull(1))
                    {
                        totalAsDecimal = System.Convert.ToDecimal(dr[1]);
                    }

                    if (!dr.IsNull(0))
                    {
                        if (dr[0].ToString() == "C")
                        {
                            cc.MovementCredit = totalAsDecimal;
                        }
                        else if (dr[0].ToString() == "D")
                        {
                            cc.MovementDebt = totalAsDecimal;
                        }
                    }
                }

                // Net opening position: credit 500 and debit 200 give BalanceCredit 300, Total
                // 300, type C; credit 200 and debit 500 give BalanceDebt 300, Total -300, type D.
                // Equal sums take the debit branch with a zero balance.
                if (cc.MovementCredit > cc.MovementDebt)
                {
                    cc.BalanceCredit = cc.MovementCredit - cc.MovementDebt;
                    cc.Total = cc.BalanceCredit;
                    cc.Type = "C";
                }
                else
                {
                    cc.BalanceDebt = cc.MovementDebt - cc.MovementCredit;
                    cc.Total = -cc.BalanceDebt;
                    cc.Type = "D";
                }
            }

            return cc;
        }

        /// <summary>
        /// Fills running balances in list order, so the ORDER BY of the detail statement decides
        /// each row's balance. The running value is signed: positive is credit, negative is debt.
        /// </summary>
        private void RebuildExtractList(List<CustomerAccountData> clientCCList, CustomerAccountData initialBalance)
        {
            decimal balance = 0.0m;
            int startIndex = 0;
            if (initialBalance != null)
            {
                // The opening row sits at index 0 and already has its balance, so the loop starts
                // after it and seeds the running total from it.
                startIndex = 1;

                if (initialBalance.BalanceDebt > 0)
                {
                    balance = -initialBalance.BalanceDebt;
                }
                else
                {
                    balance = initialBalance.BalanceCredit;
                }
            }

            CustomerAccountData cc = null;
            for (int i = startIndex; i < clientCCList.Count; ++i)
            {
                cc = clientCCList[i];
                // C rows add their credit movement and D rows subtract their debit movement; DC
                // rows only get both movements rounded to four places, half away from zero,
                // leaving the balance unchanged.
                if (cc.Type.Equals("C"))
                {
                    balance += cc.MovementCredit;
                }
                else if (cc.Type.Equals("D"))
                {
                    balance -= cc.MovementDebt;
                }
                else if (cc.Type.Equals("DC"))
                {
                    cc.MovementDebt = Math.Round(cc.MovementDebt, 4, MidpointRounding.AwayFromZero);
                    cc.MovementCredit = Math.Round(cc.MovementCredit, 4, MidpointRounding.AwayFromZero);
                }

                // Both fields are cleared before one is set, so a row shows either debt or credit.
                // Example: opening credit 300, then D 450 gives -150, shown as BalanceDebt 150; a
                // following C 100 gives -50, BalanceDebt 50.
                cc.BalanceCredit = cc.BalanceDebt = 0;

                if (balance < 0)
                {
                    cc.BalanceDebt = -balance;
                }
                else
                {
                    cc.BalanceCredit = balance;
                }

                // The short document name is built from document type, series and number.
                DocumentIdentifier docIdFromExtractListEntry = new(cc.DocumentTypeId, cc.SerieId, cc.DocNumber);
                cc.DocShotName = docIdFromExtractListEntry.ToString();
            }

            #region CustomerSummaryData

            // The summary is fetched by the customer's key alone, so it ignores the report's dates
            // and entity-type filter.
            var entityBalance = new EntityProvider().GetEntityBalance(_customer.SelectedEntity.KeyId);
            _customerSummmaryData.Due0To30Days = entityBalance.Period1;
            _customerSummmaryData.Due30To60Days = entityBalance.Period2;
            _customerSummmaryData.Due60To90Days = entityBalance.Period3;
            _customerSummmaryData.DueMore90Days = entityBalance.Period4;
            _customerSummmaryData.Unexpired = entityBalance.Unexpired;
            _customerSummmaryData.Customer = _customer.SelectedEntity;
            _customerSummmaryData.Balance = entityBalance.Balance;

            #endregion
        }

        /// <summary>
        /// Builds two SQL statements sent as one batch, the opening sums and the movement detail;
        /// parameter holders are written into the text as names, and their values travel in
        /// ParameterGroups.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            string whereClause = string.Empty;
            // Type 0 keeps document type 0, RE invoices, and CC invoices whose default entity type
            // is 0; type 1 mirrors this with document type 1, PF and default entity type 1. The
            // same text goes into both statements so opening and detail share the filter.
            if (_entityType.Value == 0)
            {
                whereClause = "AND (xcdt.DocumentType = 0 OR (xcdt.DocumentType=2 AND xcdt.InvoiceType='RE') OR (xcdt.DocumentType=2 AND xcdt.InvoiceType='CC' AND xcdt.DefaultEntityType = 0)) ";
            }
            else if (_entityType.Value == 1)
            {
                whereClause = "AND (xcdt.DocumentType = 1 OR (xcdt.DocumentType=2 AND xcdt.InvoiceType='PF') OR (xcdt.DocumentType=2 AND xcdt.InvoiceType='CC' AND xcdt.DefaultEntityType = 1)) ";
            }


            ReportQuery rq = new();

            // Opening sums take RegisterDate strictly before the start date, while the detail uses
            // an inclusive range on DATE(RegisterDate), so a movement on the start day counts only
            // in the detail. The inner join drops movements without a matching document type.
            rq.Sql = string.Format(@"SELECT 
                        cac.Type, 
                        SUM(cac.Total * cac.CurrencyRate) AS total 
                    FROM 
                        CheckingAccountCustomers AS cac 
                    INNER JOIN  
                        XConfigDocumentsTypes AS xcdt ON xcdt.Id = cac.DocumentTypeId 
                    WHERE 
                        cac.CustomerKeyId = {0}
                            AND cac.RegisterDate < {1}
                            {2}
                    GROUP BY cac.Type;",
                _customer.ParamHolder, _initialDate.ParamHolder, whereClause);

            // Column order must match the indices in GetValuesFromDataTable, 0 for Id through 20
            // for TotalHoldingTaxes; moving a column shifts every later field. Debit amounts are
            // negated in Total and DueValue, DueValue is zero for RE or PF documents with movement
            // type 0, and CloseUserId prefers the receipt's creator when a receipt matches.
            rq.Sql = rq.Sql + string.Format(@"
                SELECT 
                    cac.Id, 
                    cac.RegisterDate, 
                    cac.ExpirationDate, 
                    cac.SerieId,
                    cac.DocNumber,      
                    cac.Description,
                    (case 
                        when Type = 'D' then (cac.Total * cac.CurrencyRate) 
                        else 0 
                    end) AS MovD, 
                    (case 
                        when Type = 'C' then (cac.Total * cac.CurrencyRate)
                        else 0 
                    end) AS MovC,
                    (CASE 
                    WHEN Type = 'D' THEN (- 1) * (cac.Total * cac.CurrencyRate)
                    WHEN Type = 'C' THEN (cac.Total * cac.CurrencyRate) 
                    ELSE 0
                    END) AS Total,
                    rh.DiscountValue AS FinancialDiscount,
                    cac.Type, 
                    cac.CurrencyId, 
                    cac.DocumentTypeId,
                    cac.CurrencyRate,
                    xcdt.KeyId,
                    case
                        WHEN (xcdt.invoicetype = 'RE' OR xcdt.invoicetype = 'PF') AND cac.MovementType = 0 THEN 0
                        when cac.type = 'C' then (DocHeader.DueValue * DocHeader.CurrencyRate)
                        when cac.type = 'D' then (- 1) * (DocHeader.DueValue * DocHeader.CurrencyRate)
                        else 0.00
                    end as DueValue,
                    CASE 
                        WHEN rh.Id IS NOT NULL THEN rh.CreationUserId ELSE DocHeader.CloseUserId 
                    END  AS CloseUserId,
                    cac.SyncStamp,
                    DocHeader.Id,
                    DocHeader.ExtraDocReference,
                    DocHeader.TotalHoldingTaxes
                FROM 
                    CheckingAccountCustomers AS cac
                LEFT JOIN  
                    XConfigDocumentsTypes AS xcdt ON xcdt.Id = cac.DocumentTypeId 
                LEFT JOIN 
                    documentsheaders AS DocHeader ON DocHeader.DocumentTypeId = cac.DocumentTypeId  AND DocHeader.SerieId = cac.SerieId  AND DocHeader.Number = cac.DocNumber 
                LEFT JOIN
                    receiptsheaders AS rh ON rh.DocumentTypeId = cac.DocumentTypeId  AND rh.SerieId = cac.SerieId  AND rh.Number = cac.DocNumber {0} ORDER BY cac.RegisterDate, DocHeader.creationDate, DocHeader.osdate, rh.creationDate, rh.osdate, cac.Id;"
            , ReportQuery.WHERE_CLAUSE);

            // The detail filter is kept in WhereClause, while the statement carries the
            // ReportQuery.WHERE_CLAUSE marker where it belongs.
            rq.WhereClause = string.Format(@"
                WHERE
                    cac.CustomerKeyId = {0}
                    AND DATE(cac.RegisterDate) BETWEEN {1} AND {2}
                    {3}", _customer.ParamHolder, _initialDate.ParamHolder, _finalDate.ParamHolder, whereClause);
            rq.DataTableName = "CheckingAccountCustomers";

            return rq;
        }

        /// <summary>
        /// Maps each row by column position, leaving a field at its default when its column is
        /// null, and stamps every row with the selected customer's key and name, so a customer must
        /// be selected.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<CustomerAccountData> retList = new(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; ++i)
                {
                    var dataRow = dataTable.Rows[i];
                    CustomerAccountData cc = new();

                    if (!dataRow.IsNull(0))
                        cc.Id = Convert.ToInt32(dataRow[0]);
                    if (!dataRow.IsNull(1))
                        cc.RegisterDate = Convert.ToDateTime(dataRow[1]);
                    if (!dataRow.IsNull(2))
                        cc.ExpirationDate = Convert.ToDateTime(dataRow[2]);
                    if (!dataRow.IsNull(3))
                        cc.SerieId = Convert.ToInt32(dataRow[3]);
                    if (!dataRow.IsNull(4))
                        cc.DocNumber = Convert.ToInt32(dataRow[4]);
                    if (!dataRow.IsNull(5))
                        cc.Description = dataRow[5].ToString();
                    if (!dataRow.IsNull(6))
                        cc.MovementDebt = Convert.ToDecimal(dataRow[6]);
                    if (!dataRow.IsNull(7))
                        cc.MovementCredit = Convert.ToDecimal(dataRow[7]);
                    if (!dataRow.IsNull(8))
                        cc.Total = Convert.ToDecimal(dataRow[8]);
                    if (!dataRow.IsNull(9))
                        cc.FinancialDiscount = Convert.ToDecimal(dataRow[9]);
                    if (!dataRow.IsNull(10))
                        cc.Type = dataRow[10].ToString();
                    if (!dataRow.IsNull(11))
                        cc.CurrencyId = Convert.ToInt32(dataRow[11]);
                    if (!dataRow.IsNull(12))
                        cc.DocumentTypeId = Convert.ToInt32(dataRow[12]);
                    if (!dataRow.IsNull(13))
                        cc.CurrencyRate = Convert.ToDecimal(dataRow[13]);
                    if (!dataRow.IsNull(14))
                        cc.DocAcronym = dataRow[14].ToString();
                    if (!dataRow.IsNull(15))
                        cc.DueValue = Convert.ToDecimal(dataRow[15]);
                    if (!dataRow.IsNull(16))
                        cc.CloseUserId = Convert.ToInt32(dataRow[16]);
                    if (!dataRow.IsNull(17))
                        cc.SyncStamp = Convert.ToDateTime(dataRow[17]);
                    if (!dataRow.IsNull(18))
                        cc.DocumentId = Convert.ToInt32(dataRow[18]);
                    if (!dataRow.IsNull(19))
                        cc.DocReference = dataRow[19].ToString();
                    if (!dataRow.IsNull(20))
                        cc.TotalHoldingTaxes = Convert.ToDecimal(dataRow[20]);

                    cc.CustomerKeyId = _customer.SelectedEntity.KeyId;
                    cc.CustomerName = _customer.SelectedEntity.Name;

                    retList.Add(cc);
                };
            }
            catch
            {
            }

            return retList;
        }

        /// <summary>
        /// Header falls back to an empty Entity before any refresh has set the summary's customer.
        /// </summary>
        public override RalnoRa.Utils.Printing.GenericReport GetGenericReport()
        {
            return new RalnoRa.Utils.Printing.GenericReport<Entities.Entity, CustomerAccountData>
            {
                Details = _values,
                Header = _customerSummmaryData?.Customer ?? new Entity()
            };
        }

        public override object ReportSummaryData => _customerSummmaryData;

        /// <summary>
        /// The list passed in must be a List&lt;CustomerAccountData&gt;; any other IList fails the
        /// cast.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<CustomerAccountData>)values;
        }

        public override string ReportGuid => "187C0D37-D399-4DFD-B4B2-F2BA99216722";
    }
}
