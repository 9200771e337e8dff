/*
 * Builds the customer checking-account report. SetupParams creates the date, customer range,
 * document type and payment mode parameters in three groups; Refresh copies their values into
 * query parameters, runs the SQL from GetQuery through ReportDataProvider, maps the rows with
 * GetValuesFromDataTable and passes them to RebuildExtractList. That last step fills each row's
 * debit or credit column and document label, ages open amounts by expiration date into
 * _customerSummmaryData, and returns the rows inside the date range. _values is the shared list
 * that Values exposes and SetValues replaces.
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
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(ManualCheckingAccountData))]
    [ClassTranslation(38010)]
    public class ManualCheckingAccountReport : ReportBase
    {
        /// <summary>
        /// Overwritten on every Refresh. Customer is taken from the
        /// initial-customer parameter only, even when a range of customers is selected.
        /// </summary>
        private CustomerAccountSummary _customerSummmaryData = new CustomerAccountSummary();

        /// <summary>
        /// Replaced on each Refresh that gets data and by SetValues; Values hands out this list
        /// itself.
        /// </summary>
        private List<ManualCheckingAccountData> _values = new List<ManualCheckingAccountData>();
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// Limits which document types are offered in the document filter; it must be set before
        /// SetupParams reads it.
        /// </summary>
        private EDocumentType _docType;
        private ReportParameterList<int> _docs;
        private ReportParameterList<int> _payMode;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<Date> _initialDate;
        private ReportParameterLookup<string, Entity> _finalEntity;
        private ReportParameterLookup<string, Entity> _initialEntity;

        /// <summary>
        /// The column list comes from the attributes on ManualCheckingAccountData, and _docType is
        /// assigned first because SetupParams uses it to filter document types.
        /// </summary>
        public ManualCheckingAccountReport()
        {
            _columns = Extensions.GetColumns(typeof (ManualCheckingAccountData));

            _docType = EDocumentType.DocMstr;

            SetupParams();
        }

        [Browsable(false)]
        public ReportParameter<Date> FinalDate
        {
            get { return _finalDate; }
            set { _finalDate = value; }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        [Browsable(false)]
        public ReportParameter<Date> InitialDate
        {
            get { return _initialDate; }
            set { _initialDate = value; }
        }

        /// <summary>
        /// The order of the ParameterGroups.Add calls matters: the document and pay-mode parameters
        /// are attached at the end by index 2, which assumes their group is the third one added.
        /// </summary>
        private void SetupParams()
        {
            // Defaults to a window from two months before today up to today; Refresh later turns
            // both values into "yyyy-MM-dd" strings for the query.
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

            // setup param group
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate
                }
            });

            // The default range spans every key in the sort order used: "0" to "999999999" when
            // keys sort as numbers, "A" to "ZZZZZZZZZ" otherwise; GetQuery compares with the same
            // rule.
            _initialEntity = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33019),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "0" : "A",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            _finalEntity = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33020),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            // setup param group
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialEntity,
                    _finalEntity
                }
            });

            // A payment mode with Id 0 is given key 1, which keeps 0 free for the entry inserted
            // next; the query treats 0 as no pay-mode filter.
            var listTypes = new PaymentModeProvider().GetAll().Select(x => new KeyValuePair<int, string>(x.Id == 0 ? 1 : x.Id, x.Description)).ToList();
            // Key 0 goes first, so the default Value of 0 selects it and the pay-mode filter stays
            // off.
            listTypes.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33072)));

            _payMode = new ReportParameterList<int>
            {
                Name = "PayMode",
                Description = "",
                Caption = Language.Translate(37792),
                ParamHolder = "@payMode",
                Value = 0,
                Dynamic = false,
                ValueList = listTypes,
                ShowOnWidget = true
            };

            // setup param group
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            var parametersList = new List<ReportParameter>(1);

            // Key 0 at the head of the list means no document type filter, matching the IF in the
            // WHERE clause.
            _docs = new ReportParameterList<int>();
            _docs.Caption = Language.Translate(33071);
            _docs.ValueList.Add(new KeyValuePair<int, string>(0,Language.Translate(33072)));

            foreach (var item in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                // Only "CC" document types of the chosen kind are listed; a _docType of -1 would
                // let every "CC" type in.
                if (item.InvoiceType.Equals("CC"))
                    if (item.DocumentType == (int)_docType || (int)_docType == -1)
                        _docs.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
            }

            _docs.ParamHolder = "@_doc";
            _docs.Value = 0;

            parametersList.Add(_docs);
            parametersList.Add(_payMode);

            // Overwrites the parameter list of the group added above, placing the document filter
            // before the pay-mode filter.
            ParameterGroups[2].Parameters = parametersList;
        }

        #region ReportBase Implementation
        public override string Name
        {
            get { return Language.Translate(43170); }
        }

        public override Type ValuesType
        {
            get { return typeof(ManualCheckingAccountData); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// The entity and date values must be copied to ParamValue before the query runs, since the
        /// SQL reads the placeholders, not the parameter values.
        /// </summary>
        public override void Refresh()
        {
            //set report parameters
            _initialEntity.ParamValue = _initialEntity.Value;
            _finalEntity.ParamValue = _finalEntity.Value;
            // The query wraps both sides in DATE(), so only the day part of these strings is
            // compared.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            var clientCCData = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // When the provider returns null, the previous _values is kept and rebuilt again
            // below.
            if (clientCCData != null)
                _values = (List<ManualCheckingAccountData>)GetValuesFromDataTable(clientCCData);


            // An empty result still rebuilds the summary, so it shows zero figures.
            if (_values.Count > 0)
                _values = RebuildExtractList(_values, _initialDate.Value, _finalDate.Value);
            else
                RebuildExtractList(_values, _initialDate.Value, _finalDate.Value);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);

        }

        /// <summary>
        /// Builds the SQL as text: customer movements joined to their document type, to the "CC"
        /// document header with the same type, serie and number, and to its payment mode, ordered
        /// by register date then Id so the list comes out in date order.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var qry = new ReportQuery();

            qry.Sql = @"
                    SELECT 
                        CheckingAccountCustomers.Id,
                        CustomerKeyId,
                        CustomerName,
                        RegisterDate,
                        ExpirationDate,
                        CheckingAccountCustomers.SerieId,
                        CheckingAccountCustomers.DocNumber,
                        InternalNumber,
                        checkingaccountcustomers.Description,
                        Total,
                        Type,
                        CurrencyId,
                        CheckingAccountCustomers.DocumentTypeId,
                        CurrencyRate,
                        DocType.KeyId as DocKeyId,
                        DocHeader.DueValue,
                        DocHeader.CloseUserId,
                        checkingaccountcustomers.SyncStamp,
                        DocHeader.Id,
                        ExtraDocReference,
                        PaymentMode.Description AS PayMode
                    FROM
                        CheckingAccountCustomers
                            INNER JOIN
                        (SELECT 
                            Id, KeyId
                        FROM
                            XConfigDocumentsTypes) AS DocType ON DocType.Id = CheckingAccountCustomers.DocumentTypeId
                            INNER JOIN
                        (SELECT 
                            Id,
                                DocumentTypeId,
                                SerieId,
                                Number,
                                DueValue,
                                CloseUserId,
                                ExtraDocReference,
                                InvoiceType,
                                PaymentModeId
                        FROM
                            documentsheaders) AS DocHeader ON DocHeader.DocumentTypeId = CheckingAccountCustomers.DocumentTypeId
                            AND DocHeader.SerieId = CheckingAccountCustomers.SerieId
                            AND DocHeader.InvoiceType = 'CC'
                            AND DocHeader.Number = CheckingAccountCustomers.DocNumber   
					 INNER JOIN xconfigpaymentmode PaymentMode ON PaymentMode.Id=DocHeader.PaymentModeId " + ReportQuery.WHERE_CLAUSE + @"
                        ORDER BY CheckingAccountCustomers.RegisterDate, CheckingAccountCustomers.Id;";

            string sortByCustomerKey;

            // When keys sort as numbers, both sides are left-padded with '#' to 25 characters; '#'
            // sorts before digits, so "99" padded comes before "100" padded, as numbers would.
            if (GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber)
                sortByCustomerKey =
                    $"AND LPAD(CheckingAccountCustomers.CustomerKeyId,25,'#') >= LPAD({_initialEntity.ParamHolder},25,'#') AND LPAD(CheckingAccountCustomers.CustomerKeyId,25,'#') <= LPAD({_finalEntity.ParamHolder},25,'#')";
            else
                sortByCustomerKey =
                    $"AND CheckingAccountCustomers.CustomerKeyId >= {_initialEntity.ParamHolder} AND CheckingAccountCustomers.CustomerKeyId <= {_finalEntity.ParamHolder}";


            // Register dates are compared by day, inclusive at both ends. A value of 0 in either
            // list filter turns that filter into true, so all document types or payment modes
            // pass.
            qry.WhereClause = $@" WHERE DATE(CheckingAccountCustomers.RegisterDate) >= DATE({_initialDate.ParamHolder})
                                           AND DATE(CheckingAccountCustomers.RegisterDate) <= DATE({_finalDate.ParamHolder})
                                           {sortByCustomerKey}
                                           AND IF({_docs.Value} != 0, DocType.Id = {_docs.Value}, true)AND IF({_payMode.ParamHolder} != 0, PaymentMode.Id = {_payMode.ParamHolder}, true)";

            qry.DataTableName = "CheckingAccountCustomers";

            return qry;
        }
                
        /// <summary>
        /// Maps each row to a ManualCheckingAccountData, skipping null columns so their defaults
        /// remain. An exception stops the loop and is passed on to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Rows are read one by one; a null column leaves the property's default, and a
            // conversion failure ends the mapping with the exception passed up.
            var values = new List<ManualCheckingAccountData>(dataTable.Rows.Count);

            try
            {
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];

                    var manualCC = new ManualCheckingAccountData();

                    if (!row.IsNull("Id"))
                        manualCC.Id = Convert.ToInt32(row["Id"].ToString());

                    if (!row.IsNull("CustomerKeyId"))
                        manualCC.EntityKeyId = row["CustomerKeyId"].ToString();

                    if (!row.IsNull("CustomerName"))
                        manualCC.EntityDescription = row["CustomerName"].ToString();

                    if (!row.IsNull("RegisterDate"))
                        manualCC.RegisterDate = Convert.ToDateTime(row["RegisterDate"]);

                    if (!row.IsNull("ExpirationDate"))
                        manualCC.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"]);

                    if (!row.IsNull("SerieId"))
                        manualCC.SerieId = Convert.ToInt32(row["SerieId"]);

                    if (!row.IsNull("DocNumber"))
                        manualCC.DocNumber = Convert.ToInt32(row["DocNumber"]);

                    if (!row.IsNull("InternalNumber"))
                        manualCC.InternalNumber = Convert.ToInt32(row["InternalNumber"]);

                    if (!row.IsNull("Description"))
                        manualCC.Description = row["Description"].ToString();

                    if (!row.IsNull("PayMode"))
                        manualCC.PayMode = row["PayMode"].ToString();

                    if (!row.IsNull("DocKeyId"))
                        manualCC.DocAcronym = row["DocKeyId"].ToString();

                    // Total, CurrencyRate and DueValue are converted through their text form with
                    // the StringToDecimal extension.
                    if (!row.IsNull("Total"))
                        manualCC.Total = row["Total"].ToString().StringToDecimal();

                    if (!row.IsNull("Type"))
                        manualCC.Type = row["Type"].ToString();

                    if (!row.IsNull("CurrencyId"))
                        manualCC.CurrencyId = Convert.ToInt32(row["CurrencyId"]);

                    if (!row.IsNull("DocumentTypeId"))
                        manualCC.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());

                    if (!row.IsNull("CurrencyRate"))
                        manualCC.CurrencyRate = row["CurrencyRate"].ToString().StringToDecimal();

                    if (!row.IsNull("DueValue"))
                        manualCC.DueValue = row["DueValue"].ToString().StringToDecimal();

                    if (!row.IsNull("SyncStamp"))
                        manualCC.SyncStamp = Convert.ToDateTime(row["SyncStamp"]);

                    // Reads the same "Id" column as above, so DocumentId and Id always match here.
                    if (!row.IsNull("Id"))
                        manualCC.DocumentId = Convert.ToInt32(row["Id"].ToString());

                    if (!row.IsNull("ExtraDocReference"))
                        manualCC.DocReference = row["ExtraDocReference"].ToString();

                    // The customer entity and the document type configuration are attached only
                    // when found; otherwise Entity and TypeEntity stay null.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(manualCC.EntityKeyId))
                        manualCC.Entity = GlobalVars.GlobalDictionaryEntities[manualCC.EntityKeyId];

                    var item = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == manualCC.DocumentTypeId);

                    if (item != null) manualCC.TypeEntity = item;

                    values.Add(manualCC);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return values;
        }

        /// <summary>
        /// Walks the list once, aging open amounts, filling the movement columns and document
        /// label, and keeping the rows between startDate and endDate. Summary totals take in every
        /// row up to endDate, even those before startDate. A null date bound means no limit on that
        /// side. The summary is written every time, even for an empty list, where all figures
        /// become zero.
        /// </summary>
        private List<ManualCheckingAccountData> RebuildExtractList(List<ManualCheckingAccountData> clientCCList, DateTime? startDate, DateTime? endDate)
        {
            var totalDebtValue = 0.0m;
            var totalCreditValue = 0.0m;
            var totalDebtExpired = 0.0m;
            var debtExpiredValue = 0.0m;
            var debtValue0To30Days = 0.0m;
            var creditValue0To30Days = 0.0m;
            var debtValue30To60Days = 0.0m;
            var creditValue30To60Days = 0.0m;
            var debtValue60To90Days = 0.0m;
            var creditValue60To90Days = 0.0m;
            var debtValueMore90Days = 0.0m;
            var creditValueMore90Days = 0.0m;
            var todayDate = DateTime.Today;

            var manualCCListFilteredResult = new List<ManualCheckingAccountData>();

            //if start or end date filter were not selected...
            if (!startDate.HasValue) startDate = DateTime.MinValue;
            if (!endDate.HasValue) endDate = DateTime.MaxValue;

            foreach (var manualCC in clientCCList)
            {
                // Rows after endDate are skipped entirely: they get no movement values and add
                // nothing to the summary.
                if (manualCC.RegisterDate <= endDate)
                {
                    // "C" rows feed the debt accumulators and the credit column; "D" rows feed the
                    // credit accumulators and the debit column.
                    if (manualCC.Type.Equals("C"))
                    {
                        if (manualCC.DueValue > 0)
                        {
                            // Days is today minus expiration: for example an expiration 45 days
                            // ago gives 45 and lands in the 30-to-60 bucket, while one 10 days
                            // ahead gives -10 and goes to the first accumulator, which becomes
                            // Unexpired.
                            if ((todayDate - manualCC.ExpirationDate).Days < 0)
                            {
                                debtExpiredValue += manualCC.DueValue;
                            }
                            else if ((todayDate - manualCC.ExpirationDate).Days <= 30)
                            {
                                debtValue0To30Days += manualCC.DueValue;
                            }
                            else if ((todayDate - manualCC.ExpirationDate).Days <= 60)
                            {
                                debtValue30To60Days += manualCC.DueValue;
                            }
                            else if ((todayDate - manualCC.ExpirationDate).Days <= 90)
                            {
                                debtValue60To90Days += manualCC.DueValue;
                            }
                            else
                            {
                                debtValueMore90Days += manualCC.DueValue;
                            }
                        }
                        // Rounded to 4 places with midpoint away from zero, so 12.34565 becomes
                        // 12.3457.
                        manualCC.MovementCredit = Math.Round(manualCC.Total, 4, MidpointRounding.AwayFromZero);
                    }
                    else if (manualCC.Type.Equals("D"))
                    {
                        // Uses the same day cut-offs as the "C" branch, but adds into the matching
                        // credit accumulators.
                        if (manualCC.DueValue > 0)
                        {
                            if ((todayDate - manualCC.ExpirationDate).Days < 0)
                            {
                                totalDebtExpired += manualCC.DueValue;
                            }
                            else if ((todayDate - manualCC.ExpirationDate).Days <= 30)
                            {
                                creditValue0To30Days += manualCC.DueValue;
                            }
                            else if ((todayDate - manualCC.ExpirationDate).Days <= 60)
                            {
                                creditValue30To60Days += manualCC.DueValue;
                            }
                            else if ((todayDate - manualCC.ExpirationDate).Days <= 90)
                            {
                                creditValue60To90Days += manualCC.DueValue;
                            }
                            else
                            {
                                creditValueMore90Days += manualCC.DueValue;
                            }
                        }
                        manualCC.MovementDebt = Math.Round(manualCC.Total, 4, MidpointRounding.AwayFromZero);
                    }

                    // The label is built for every row up to endDate, including ones left out of
                    // the returned list.
                    DocumentIdentifier docTypeHolder = new DocumentIdentifier(manualCC.DocumentTypeId, manualCC.SerieId, manualCC.DocNumber);
                    manualCC.DocTypeHolder = docTypeHolder.ToString();


                    // Rows before startDate stay in the summary totals above but are left out of
                    // the returned list.
                    if (manualCC.RegisterDate >= startDate)
                    {
                        manualCCListFilteredResult.Add(manualCC);
                    }
                }
            }

            // Each bucket is debt minus credit. For example, a "C" row with DueValue 100 expired
            // 10 days ago and a "D" row with DueValue 40 due in 5 days give Due0To30Days 100,
            // Unexpired -40 and Balance 60.
            _customerSummmaryData.Due0To30Days = (debtValue0To30Days - creditValue0To30Days);
            _customerSummmaryData.Due30To60Days = (debtValue30To60Days - creditValue30To60Days);
            _customerSummmaryData.Due60To90Days = (debtValue60To90Days - creditValue60To90Days);
            _customerSummmaryData.DueMore90Days = (debtValueMore90Days - creditValueMore90Days);
            _customerSummmaryData.Unexpired = (debtExpiredValue - totalDebtExpired);
            // Comes from the initial customer parameter only, even when the range covers several
            // customers.
            _customerSummmaryData.Customer = _initialEntity.SelectedEntity;


            // Totals add the four aged buckets plus the not-yet-due amount for each side, so
            // Balance equals the sum of the five summary buckets.
            totalCreditValue = creditValue0To30Days + creditValue30To60Days + creditValue60To90Days + creditValueMore90Days + totalDebtExpired;
            totalDebtValue = debtValue0To30Days + debtValue30To60Days + debtValue60To90Days + debtValueMore90Days + debtExpiredValue;
            _customerSummmaryData.Balance = totalDebtValue - totalCreditValue;

            return manualCCListFilteredResult;
        }

        /// <summary>
        /// The cast throws when the list is not a List of ManualCheckingAccountData.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ManualCheckingAccountData>)values;
        }

        /// <summary>
        /// Returns a fixed identifier string for this report type.
        /// </summary>
        public override string ReportGuid
        {
            get { return "47778128-8998-4172-8B45-B87B6B07966A"; }
        }

        #endregion

    }
}
