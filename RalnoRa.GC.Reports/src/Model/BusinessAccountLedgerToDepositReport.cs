/*
 * Builds a report of business-account ledger lines that have not yet been deposited and fall
 * within a creation-date range. The constructor creates the two date parameters and the column
 * list. Refresh copies each parameter's date into its ParamValue text, runs the SQL from GetQuery
 * through ReportDataProvider, and maps the returned table to LedgerToDepositData rows via
 * GetValuesFromDataTable, which Values then exposes. GetQuery reads those ParamValue strings, so
 * it only produces a correct range after Refresh has set them.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using static RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(38135)]
    [ReportDataType(typeof(LedgerToDepositData))]
    public class BusinessAccountLedgerToDepositReport : ReportBase
    {

        /// <summary>
        /// Starts as an empty list, so Values never returns null before the first successful
        /// Refresh.
        /// </summary>
        private List<LedgerToDepositData> _values = new List<LedgerToDepositData>();
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private readonly ObservableCollection<Column> _columns;
        public BusinessAccountLedgerToDepositReport()
        {
            this.SetupParams();
            AutoGenerate = true;
            // The columns are derived once from the LedgerToDepositData type, and every read of
            // Columns returns that same collection.
            this._columns = typeof(LedgerToDepositData).GetColumns();
        }

        private void SetupParams()
        {
            // The range defaults to the first day of the current year through today, with both
            // ends at midnight.
            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Translate(32989),
                Caption = Translate(32970),
                CaptionWidth = 65,
                Value = (Date)new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                ShowOnWidget = true,
            };

            this._finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Translate(32990),
                Caption = Translate(32971),
                CaptionWidth = 65,
                Value = (Date)new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                ParamHolder = "@finalDate",
                Dynamic = false,
                ShowOnWidget = true,
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });
        }

        public override string Name
        {
            get
            {
                return Translate(38135);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(LedgerToDepositData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        public override void Refresh()
        {
            try
            {
                // The dates are formatted as yyyy-MM-dd text because GetQuery pastes ParamValue
                // straight into the SQL literals; calling GetQuery before this step would use
                // unset or stale values.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

                System.Data.DataTable dt;

                // HasParameters chooses between the overload that also receives ParameterGroups
                // and the one that receives only the query.
                if (HasParameters())
                {
                    // query with parameters
                    dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    // without parameters
                    dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }

                // A null table leaves the previously loaded rows in place rather than clearing
                // them.
                if (dt != null)
                {
                    // The cast holds because GetValuesFromDataTable always builds a
                    // List<LedgerToDepositData>.
                    _values = (List<LedgerToDepositData>)GetValuesFromDataTable(dt);
                }

                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so callers get no exception, the earlier
                // values remain, and ReportRefreshed is not raised.
                Log.Write(e);
            }
        }

        #region QueryPart1

        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();

            // Date() drops the time part, so BETWEEN includes every line created on the final day.
            // Only lines with DocumentIsDeposited = 0, a PaymentDetailGuid different from the
            // fixed guid literal, and an owning account of Type 1 are kept. Results are ordered by
            // creation date, then payment date, then balance type.
            query.Sql = @"select 
 Id, BusinessAccountId, CreationDate, PaymentDate, 
 EntityType, EntityKeyId, AccountHeadingId, AccountCategoryId, BalanceType, Amount, Comments, 
 CurrencyId, CurrencyRate, DocReferences, DocumentTypeId, DocumentSerieId, DocumentNumber, 
 IsManual, IsPending, FixedMovementId, OriginalTransferId, DocumentGuid, 
 DocumentIsDeposited, PaymentDetailGuid 
 from BusinessAccountLedger 
 WHERE  
    ( Date(CreationDate) Between '" + _initialDate.ParamValue + @"' and '" + _finalDate.ParamValue + @"' )
    and DocumentIsDeposited = 0
    and PaymentDetailGuid != '00000000-0000-0000-0000-000000000000'
    and exists (select BusinessAccountId from BusinessAccounts where businessaccounts.Type = 1 and businessaccounts.Id = businessaccountledger.BusinessAccountId)
 Order by CreationDate, PaymentDate, BalanceType;";

            query.DataTableName = "BusinessAccountLedger";

            return query;
        }
        #endregion

        public override IList GetValuesFromDataTable(System.Data.DataTable dt)
        {
            // Only CreationDate, PaymentDate, BalanceType, Amount and Comments are copied. A null
            // column leaves its property at the default, such as DateTime.MinValue, 0 or null, and
            // an empty table yields an empty list.
            List<LedgerToDepositData> list = new List<LedgerToDepositData>(dt.Rows.Count);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow dr = dt.Rows[i];
                LedgerToDepositData data = new LedgerToDepositData();

                if (!dr.IsNull("CreationDate")) data.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());
                if (!dr.IsNull("PaymentDate")) data.PaymentDate = Convert.ToDateTime(dr["PaymentDate"].ToString());

                if (!dr.IsNull("BalanceType")) data.BalanceType = Convert.ToInt32(dr["BalanceType"].ToString());
                if (!dr.IsNull("Amount")) data.Amount = Convert.ToDecimal(dr["Amount"].ToString());
                if (!dr.IsNull("Comments")) data.Comments = dr["Comments"].ToString();

                list.Add(data);
            }

            return list;
        }

        public override void SetValues(IList values)
        {
            // The cast throws InvalidCastException for any non-null IList that is not a
            // List<LedgerToDepositData>.
            this._values = (List<LedgerToDepositData>)values;
        }

        public override string ReportGuid => "E7C4D093-28E0-4617-85BB-FEE10D02CABD";

    }
}
