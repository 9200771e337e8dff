/*
 * Builds the report of receipts issued between two dates, with one output row per receipt, payment
 * type and bank detail. The constructor derives the columns from ReceiptsIssuedByDatesData and
 * registers a start date and an end date parameter. Refresh writes those dates as yyyy-MM-dd
 * parameter values, runs the SQL from GetQuery through ReportDataProvider, maps the returned
 * DataTable into ReceiptsIssuedByDatesData objects and raises ReportRefreshed. Values exposes the
 * mapped list, and SetValues can replace it directly. The query's column aliases must match both
 * the property names and the column names read in GetValuesFromDataTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// One report row; each property name equals a column alias of the query in GetQuery, and the
	/// DisplayNameLocalized numbers supply the translated column headers.
	/// </summary>
	public class ReceiptsIssuedByDatesData
	{
		[DisplayNameLocalized(4236)]
		public string EntityKeyID { get; set; }

		[DisplayNameLocalized(14119)] //Recibo
		public string Receipt { get; set; }

		[DisplayNameLocalized(5041)]
		public Int32 DocumentTypeId { get; set; }

		[DisplayNameLocalized(1004)]
		public Int32 SerieId { get; set; }

		[DisplayNameLocalized(102)]
		public Int32 Number { get; set; }

		[DisplayNameLocalized(10417)]
		public string EntityDescription { get; set; }

		[DisplayNameLocalized(10151)]
		public DateTime Data { get; set; }

		[DisplayNameLocalized(10202)]
		public Decimal Total { get; set; }

		[DisplayNameLocalized(1005)] //Tipo de pagamento
		public string PaymentDescription { get; set; }

		/// <summary>
		/// The bank fields from here through DeferredDate come from the left-joined bank detail
		/// table; when a receipt has no bank detail, the query substitutes empty strings, a zero
		/// Amount and a fixed placeholder DeferredDate instead of nulls.
		/// </summary>
		[DisplayNameLocalized(31266)]
		public string BankKeyId { get; set; }

		[DisplayNameLocalized(70)]
		public string BankDescription { get; set; }

		[DisplayNameLocalized(35302)]
		public string AccountNumber { get; set; }

		[DisplayNameLocalized(38015)]
		public string CheckSequenceNumber { get; set; }

		[DisplayNameLocalized(14467)]
		public decimal Amount { get; set; }

		[DisplayNameLocalized(38016)]
		public DateTime DeferredDate { get; set; }

        [DisplayNameLocalized(827)] //Observações
        public string Observations { get; set; }
    }

	[ClassTranslation(38014)]
	[ReportDataType(typeof(ReceiptsIssuedByDatesData))]
	public class ReceiptsIssuedByDatesReport : ReportBase
	{
		private ReportParameter<Date> _initialDate;
		private ReportParameter<Date> _finalDate;

		/// <summary>
		/// Starts empty so Values returns an empty list before the first Refresh; Refresh and
		/// SetValues replace the whole list rather than adding to it.
		/// </summary>
		private List<ReceiptsIssuedByDatesData> _values = new List<ReceiptsIssuedByDatesData>();
		private ObservableCollection<Column> _columns;

		public ReceiptsIssuedByDatesReport()
		{						
			// Columns are read once, from the attributes of ReceiptsIssuedByDatesData filtered by
			// the report-column flag, so the shown columns follow that class's properties.
			_columns = Extensions.GetColumns(typeof(ReceiptsIssuedByDatesData), BrowsableFlagTypes.ReportColumns);
			
            // The default range runs from one month before today up to today.
            this._initialDate = new ReportParameter<Date>()
			{
				Name = "InicialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				Value = Date.Today.AddMonths(-1),
				ParamHolder = "@initialDate",
				Dynamic = false,				
            };

			this._finalDate = new ReportParameter<Date>()
			{
				Name = "FinalDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				Value = Date.Today,
				ParamHolder = "@finalDate",
				Dynamic = false,				
            };

			// Both dates share one parameter group, and ParameterGroups is passed with the query
			// to ExecuteQuery in Refresh.
			ReportParameterGroup dateParams = new ReportParameterGroup(Language.Translate(32972));
			dateParams.Parameters = new List<ReportParameter>();
			dateParams.Parameters.Add(this._initialDate);
			dateParams.Parameters.Add(this._finalDate);

			this.ParameterGroups.Add(dateParams);
		}		

		public override ObservableCollection<Column> Columns
		{
			get
			{
				return _columns;
			}
		}

		public override string Name
		{
			get
			{   //Recibos emitidos por data 
				return Language.Translate(43255);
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
			get { return typeof(ReceiptsIssuedByDatesData); }
		}

		public override ReportQuery GetQuery()
		{
            // The inner query yields one row per receipt and payment type, so a receipt paid in
            // two ways gives two rows. Every bank detail row with the same series, number,
            // document type and payment type then repeats that row again.
            string queryCommand = @"select 
					Tabx.EntityKeyID as EntityKeyID,
					Concat(xconfigdocumentstypes.keyid,' ', tabx.SerieId, '/', tabx.Number) as Receipt,
					Tabx.DocumentTypeId as DocumentTypeId,
					Tabx.SerieId as SerieId,
					Tabx.Number as Number,  
					Tabx.EntityDescription as EntityDescription,
					Tabx.CreationDate as Data,
					Tabx.Total as Total,
					Tabx.Description as PaymentDescription,
					ifnull(paymentbankdetails.BankKeyId, '') as BankKeyId,
					ifnull(paymentbankdetails.BankDescription, '') as BankDescription,
					ifnull(paymentbankdetails.AccountNumber, '') as AccountNumber,
					ifnull(paymentbankdetails.CheckSequenceNumber,'') as CheckSequenceNumber,
					ifnull(paymentbankdetails.Amount, 0) as Amount,
					ifnull(paymentbankdetails.DeferredDate, Date('1900-01-01')) as DeferredDate,
					Tabx.obs as Observations
				from (
					SELECT 
						EntityKeyID,
							ReceiptsHeaders.SerieId as SerieId,
							ReceiptsHeaders.DocumentTypeId as DocumentTypeId,
							ReceiptsHeaders.Number as Number,
							ReceiptsHeaders.EntityDescription as EntityDescription,
							ReceiptsHeaders.CreationDate as CreationDate,
							ReceiptsHeaders.Total as Total,
							ReceiptsHeaders.Obs as Obs,
							xconfigpaymenttypes.Description as Description,
							receiptspaymentdetails.PaymentTypeId as PaymentTypeId
					FROM
						ReceiptsHeaders						
					left join receiptspaymentdetails ON receiptspaymentdetails.DocumentGuid = ReceiptsHeaders.Guid
					left join xconfigpaymenttypes ON xconfigpaymenttypes.Id = receiptspaymentdetails.PaymentTypeId
					group by ReceiptsHeaders.SerieId , ReceiptsHeaders.Number , ReceiptsHeaders.DocumentTypeId , receiptspaymentdetails.paymenttypeid
					) as tabx
						left join
					paymentbankdetails ON paymentbankdetails.SerieId = tabx.SerieId
						and paymentbankdetails.Number = tabx.Number
						and paymentbankdetails.DocumentTypeId = tabx.DocumentTypeId
						and paymentbankdetails.PaymentTypeId = tabx.PaymentTypeId
						left join
					xconfigdocumentstypes ON xconfigdocumentstypes.id = tabx.DocumentTypeId";

			var reportQuery = new ReportQuery();
			// The filter is held apart from the SQL body: Sql ends with the WHERE_CLAUSE marker
			// and WhereClause holds the condition. Both sides pass through DATE(), so a receipt
			// created at any time on the final day still falls inside the range. CreationDate
			// refers to the column exposed by the inner query tabx.
			reportQuery.Sql = queryCommand + ReportQuery.WHERE_CLAUSE;
            reportQuery.WhereClause = "WHERE date(CreationDate) " +
				"BETWEEN " +
				"DATE(" + this._initialDate.ParamHolder + ") " +
				"AND DATE(" + this._finalDate.ParamHolder + ") ";

			reportQuery.DataTableName = "CustomerDueDocumentsReport";

			return reportQuery;
		}

		public override IList GetValuesFromDataTable(DataTable dataTable)
		{
            List<ReceiptsIssuedByDatesData> values = new List<ReceiptsIssuedByDatesData>();
            try
            {
				// A null table yields an empty list rather than an exception.
				if (dataTable == null)
				{
					return new List<ReceiptsIssuedByDatesData>();
				}

				// Each column is copied only when it is not DBNull; a null leaves the property at
				// its default, so a null Number becomes 0 and a null Data becomes
				// DateTime.MinValue.
				for (int index = 0; index < dataTable.Rows.Count; index++)
				{
					DataRow currentRow = dataTable.Rows[index];
					ReceiptsIssuedByDatesData data = new ReceiptsIssuedByDatesData();					

					if (!currentRow.IsNull("EntityKeyId"))
					{
						data.EntityKeyID = currentRow["EntityKeyId"].ToString();
					}					

					if (!currentRow.IsNull("Receipt"))
					{
						data.Receipt = currentRow["Receipt"].ToString();						
					}

					if (!currentRow.IsNull("DocumentTypeId"))
					{
						data.DocumentTypeId = Convert.ToInt32(currentRow["DocumentTypeId"]);
					}

					if (!currentRow.IsNull("SerieId"))
					{
						data.SerieId = Convert.ToInt32(currentRow["SerieId"]);
					}

					if (!currentRow.IsNull("Number"))
					{
						data.Number = Convert.ToInt32(currentRow["Number"]);
					}
					
					if (!currentRow.IsNull("EntityDescription"))
					{
						data.EntityDescription = currentRow["EntityDescription"].ToString();
					}
					
					if (!currentRow.IsNull("Data"))
					{
						data.Data = Convert.ToDateTime(currentRow["Data"]);
					}

					if (!currentRow.IsNull("Total"))
					{
						data.Total = Convert.ToDecimal(currentRow["Total"]);
					}
					
					if (!currentRow.IsNull("PaymentDescription"))
					{
						data.PaymentDescription = currentRow["PaymentDescription"].ToString();
					}
					
					if (!currentRow.IsNull("BankKeyId"))
					{
						data.BankKeyId = currentRow["BankKeyId"].ToString();
					}
					
					if (!currentRow.IsNull("BankDescription"))
					{
						data.BankDescription = currentRow["BankDescription"].ToString();
					}
					
					if (!currentRow.IsNull("AccountNumber"))
					{
						data.AccountNumber = currentRow["AccountNumber"].ToString();
					}
					
					if (!currentRow.IsNull("CheckSequenceNumber"))
					{
						data.CheckSequenceNumber = currentRow["CheckSequenceNumber"].ToString();
					}
					
					if (!currentRow.IsNull("Amount"))
					{
						data.Amount = Convert.ToDecimal(currentRow["Amount"]);
					}
					
					if (!currentRow.IsNull("DeferredDate"))
					{
						data.DeferredDate = Convert.ToDateTime(currentRow["DeferredDate"]);
					}

					if (!currentRow.IsNull("Observations"))
					{
						data.Observations = currentRow["Observations"].ToString();
					}

					values.Add(data);

				}
            }
            catch (Exception)
            {
                throw;
            }
			return values;
		}

		public override void Refresh()
		{
            // ParamValue must be set before GetQuery and ExecuteQuery run, because the dates
            // travel as yyyy-MM-dd text that the SQL converts with DATE().
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
			_finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

			DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
			// When the provider returns no table, the previous _values are kept, and
			// ReportRefreshed still fires below.
			if (dataTable != null)
			{
				this._values = (List<ReceiptsIssuedByDatesData>)this.GetValuesFromDataTable(dataTable);
			}

			if (ReportRefreshed != null)
			{
				ReportRefreshed(this, EventArgs.Empty);
			}
		}

		public override void SetValues(System.Collections.IList values)
		{
			// The cast requires a List<ReceiptsIssuedByDatesData>; any other IList implementation
			// throws InvalidCastException.
			this._values = (List<ReceiptsIssuedByDatesData>)values;
		}

		public override string ReportGuid
		{
			// Constant identifier returned by every instance of this report.
			get { return "77835070-B000-42F6-A949-186C627B6B0D"; }
		}
	}
}
