/*
 * Produces the cashier declaration correction report, which lists the corrections recorded for one
 * business account. The constructor builds the column set from the
 * CashierDeclarationCorrectionData type and registers a single business account parameter whose
 * choices come from the global account list. Refresh runs the SQL from GetQuery through
 * ReportDataProvider, passing the parameter groups so @businessaccount is bound. It then maps each
 * returned row to a data object and raises ReportRefreshed. Translated labels are embedded
 * directly into the SQL text after their single quotes are escaped.
 */
using System;
using System.Data;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    [ClassTranslation(46953)]
    [ReportDataType(typeof(CashierDeclarationCorrectionData))]
    public class CashierDeclarationCorrectionReport : ReportBase
    {
		/// <summary>
		/// Current report rows, exposed as-is through Values. They are replaced by Refresh or
		/// SetValues and stay null until one of them runs.
		/// </summary>
		private List<CashierDeclarationCorrectionData> _declarationCorrectionData;
        private readonly ObservableCollection<RalnoRa.Framework.Column> _columns;

        public CashierDeclarationCorrectionReport()
        {
            // Columns are computed once here, and the Columns property keeps returning this same
            // collection.
            _columns = typeof(CashierDeclarationCorrectionData).GetColumns();

			// The value list is built only once, during construction. Value 1 is the preselected
			// account id. ParamHolder must match the @businessaccount placeholder in Query, or the
			// filter is not bound.
			var businessAccountParams = new ReportParameterList<int>
			{
				Name = "BusinessAccount", 
				Description = Language.Translate(43784), 
				Caption = Language.Translate(43784), 
				Value = 1, 
				ParamHolder = "@businessaccount", 
				Dynamic = false, 
				ShowOnWidget = true,
				ValueList = LoadBusinessAccountValuesParams()
			};

			ParameterGroups.Add(new ReportParameterGroup
			{
				Parameters = new List<ReportParameter>
				{
					businessAccountParams
				}
			});
        }

        /// <summary>
        /// Turns each global business account into an id/name pair for the parameter drop-down. An
        /// empty global list yields no choices.
        /// </summary>
        List<KeyValuePair<int, string>> LoadBusinessAccountValuesParams()
        {
            var list = new List<KeyValuePair<int, string>>();

            foreach (BusinessAccount businessAccount in GlobalVars.GlobalListBusinessAccount)
            {
                list.Add(new KeyValuePair<int, string>(businessAccount.Id, businessAccount.Name));
            }

            return list;
        }

        public override string Name => Language.Translate(46953);

        public override System.Collections.IList Values => _declarationCorrectionData;

        public override Type ValuesType => typeof(CashierDeclarationCorrectionData);

        public override System.Collections.ObjectModel.ObservableCollection<RalnoRa.Framework.Column> Columns => _columns;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Because of the 'as' cast, any list that is not a
        /// List&lt;CashierDeclarationCorrectionData&gt; leaves the report with null Values.
        /// </summary>
        public override void SetValues(System.Collections.IList values) =>
            _declarationCorrectionData = values as List<CashierDeclarationCorrectionData>;

        public override void Refresh()
        {
            DataTable _declarationCorrectionDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // If the provider returns no table, the previous rows are kept, but ReportRefreshed is
            // still raised below.
            if (_declarationCorrectionDataTable != null)
            {
                // The cast cannot fail, because GetValuesFromDataTable always returns a List of
                // this type, falling back to an empty one.
                _declarationCorrectionData = (List<CashierDeclarationCorrectionData>)GetValuesFromDataTable(_declarationCorrectionDataTable);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null table gives an empty list rather than null. Each column is read by name, so the
        /// aliases in Query must match these strings.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(DataTable data) =>
            data?.Rows?.Cast<DataRow>()?.Select(row => new CashierDeclarationCorrectionData
            {
                SessionId = row.GetValueOrFallback<int>("SessionId"),
				AccountName = row.GetValueOrFallback<string>("AccountName"),
                CorrectedDate = row.GetValueOrFallback<DateTime>("CorrectedDate"),
				CorrectedUser = row.GetValueOrFallback<string>("CorrectedUser"),
				OriginalAmount = row.GetValueOrFallback<decimal>("OriginalAmount"),
				CorrectedAmount = row.GetValueOrFallback<decimal>("CorrectedAmount"),
				PaymentGroup = row.GetValueOrFallback<string>("PaymentGroup"),
				PaymentType = row.GetValueOrFallback<string>("PaymentType"),
				Currency = row.GetValueOrFallback<string>("Currency"),
				CorrectionReason = row.GetValueOrFallback<string>("CorrectionReason"),
            })?.ToList() ?? new List<CashierDeclarationCorrectionData>();
        public override ReportQuery GetQuery() =>
            new ReportQuery { Sql = Query, DataTableName = nameof(CashierDeclarationCorrectionReport) };

        /// <summary>
        /// Doubles single quotes so translated text can sit inside a SQL string literal; for
        /// example, it's becomes it''s. A null input returns null, which interpolates as nothing
        /// and gives the literal ''.
        /// </summary>
        static string SqlText(string value) => value?.Replace("'", "''");

        /// <summary>
        /// LEFT JOINs keep every correction row even when its session, user, payment type or
        /// currency is missing; the joined columns are then null. PaymentGroupId 0 and 1 map to two
        /// labels, and any other id gets the third. A PaymentTypeId of 0 shows dashes instead of a
        /// description.
        /// </summary>
        string Query =>
            $@"SELECT
	cas.Id AS SessionId,
    ba.Name AS AccountName,
    cdc.CorrectedDate,
	u.Name AS CorrectedUser,
  	cdc.OriginalAmount,
  	cdc.CorrectedAmount,
  	(
  		CASE 
  			WHEN cdc.PaymentGroupId = 0 THEN '{SqlText(Language.Translate(14190))}'
  			WHEN cdc.PaymentGroupId = 1 THEN '{SqlText(Language.Translate(14191))}'
  			ELSE '{SqlText(Language.Translate(14192))}'
  		END
  	) AS PaymentGroup,
  	(
  		CASE 
  			WHEN cdc.PaymentTypeId <> 0
  			THEN xcpt.Description
  			ELSE '-----'
  		END
  	) AS PaymentType,
	xcc.Description AS Currency,
  	cdc.CorrectionReason
FROM cashierdeclarationscorrection AS cdc
LEFT JOIN cashieraccountsession AS cas ON cas.Guid = cdc.CashierAccountSessionGuid
LEFT JOIN businessaccounts AS ba ON ba.Id = cdc.BusinessAccountId
LEFT JOIN users AS u ON u.Id = cdc.CorrectedUserId
LEFT JOIN xconfigpaymenttypes AS xcpt ON xcpt.Id = cdc.PaymentTypeId
LEFT JOIN xconfigcurrency AS xcc ON xcc.Id = cdc.CurrencyId
WHERE
	cdc.BusinessAccountId = @businessaccount;";
    }
}
