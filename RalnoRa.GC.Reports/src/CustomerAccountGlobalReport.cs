/*
 * Builds a customer checking-account statement over a customer key range and a date range,
 * optionally narrowed to one entity type. The constructor registers five parameters, and their
 * ParamHolder names are the @p_ placeholders used in the SQL of GetQuery and GetBalance. Refresh
 * runs GetQuery and converts the result with GetValuesFromDataTable. That conversion first calls
 * GetBalance for per-customer opening balances before the start date and places those rows ahead
 * of the period's movements. It keeps one running total across all rows and a separate one per
 * customer. The resulting list backs Values and GetGenericReport, and the header filled during
 * conversion goes out alongside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using MySqlConnector;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports
{
	[ClassTranslation(32234)]
	[ReportDataType(typeof(CustomerAccountGlobalData))]
	public class CustomerAccountGlobalReport : ReportBase
	{
		#region Parameters

		/// <summary>
		/// Customer key range bounds. The SQL compares them after LPAD padding, so their defaults
		/// in the constructor depend on the sort mode.
		/// </summary>
		private ReportParameterLookup<string, Entity> _initialEntity;
		private ReportParameterLookup<string, Entity> _finalEntity;
		/// <summary>
		/// Holds either "All" or an entity type Id as text. The values "0" and "1" also add
		/// document-type filters in both queries.
		/// </summary>
		private ReportParameterList<string> _entityType;

		/// <summary>
		/// Movements before this date feed the opening-balance rows; movements on or after it are
		/// listed as detail rows.
		/// </summary>
		private ReportParameter<Date> _initialDate;
		private ReportParameter<Date> _finalDate;

		public override bool HasGenericReport
		{
			get { return true; }
		}

		#endregion

		#region Variables and Constructors

		/// <summary>
		/// Column set derived once from the CustomerAccountGlobalData type in the constructor.
		/// </summary>
		private ObservableCollection<Column> _columns;
		/// <summary>
		/// Starts empty, so Values returns an empty list before the first Refresh.
		/// </summary>
		private List<CustomerAccountGlobalData> _values = new List<CustomerAccountGlobalData>();
		/// <summary>
		/// Filled at the end of GetValuesFromDataTable; GetGenericReport hands it out as the
		/// header.
		/// </summary>
		private CustomerAccountGlobalReportHeaderParameters _headerParam = new CustomerAccountGlobalReportHeaderParameters();

		public CustomerAccountGlobalReport()
		{
			_columns = typeof(CustomerAccountGlobalData).GetColumns();

			// When customer keys sort as numbers, the range defaults to "0" through nine nines,
			// otherwise "A" through nine Zs. Either way the default range spans keys written in
			// that sort style.
			_initialEntity = new ReportParameterLookup<string, Entity>()
			{
				Name = "InitialEntity",
				Caption = Language.Translate(33019),
				Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "0" : "A",
				ParamHolder = "@p_initialEntity",
				Dynamic = false
			};
			_finalEntity = new ReportParameterLookup<string, Entity>()
			{
				Name = "FinalEntity",
				Caption = Language.Translate(33020),
				Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
				ParamHolder = "@p_finalEntity",
				Dynamic = false
			};

			// Refresh passes these groups to ExecuteQuery, so each parameter's ParamHolder must
			// match the @p_ name written in the SQL text.
			this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
			{
				Parameters = new List<ReportParameter>(2)
				{
					_initialEntity,
					_finalEntity
				}
			});

			var entityTypesProvider = new RalnoRa.Data.EntityTypesProvider();
			// Entity type Ids become strings so they compare directly with the "0" and "1" checks
			// in GetQuery and GetBalance.
			var entityTypesList = entityTypesProvider.GetAll().Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
			// The "All" entry goes first and is the default. Choosing it removes the EntitiesTypes
			// join from both queries.
			entityTypesList.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33022)));

			_entityType = new ReportParameterList<string>()
			{
				Name = "EntityType",
				Caption = Language.Translate(33023),
				ValueList = entityTypesList,
				ParamHolder = "@p_entityType",
				Value = "All",
				Dynamic = false
			};
			this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33024))
			{
				Parameters = new List<ReportParameter>(1)
				{
					_entityType
				}
			});

			// Defaults to the first of January of the current year, running through today.
			_initialDate = new ReportParameter<Date>()
			{
				Name = "InicialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				Value = new Date(DateTime.Now.Year, 1, 1),
				ParamHolder = "@p_initialDate",
				Dynamic = false
			};
			_finalDate = new ReportParameter<Date>()
			{
				Name = "FinalDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				Value = Date.Today,
				ParamHolder = "@p_finalDate",
				Dynamic = false
			};

			this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
			{
				Parameters = new List<ReportParameter>(2)
				{
					_initialDate,
					_finalDate
				}
			});
		}

		#endregion

		#region Report methods

		public override string Name => Language.Translate(32234);

		public override IList Values => _values;

		public override Type ValuesType => typeof(CustomerAccountGlobalData);

		public override ObservableCollection<Column> Columns => _columns;

		public override void Refresh()
		{
			DataTable dt;
			// Parameter groups are passed only when HasParameters reports any.
			if (this.HasParameters())
				dt = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
			else
				dt = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());

			// A null table leaves the previous values and header in place, but ReportRefreshed is
			// still raised.
			if (dt != null)
				this._values = (List<CustomerAccountGlobalData>)this.GetValuesFromDataTable(dt);

			ReportRefreshed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Keys are compared after LPAD to 25 characters with '#', which sorts below digits and
		/// letters, so shorter keys come first. For example, '9' pads to 24 '#' plus '9' and '10'
		/// to 23 '#' plus '10', so '9' sorts below '10' as it would numerically. Key '0' is
		/// excluded, and both date bounds are inclusive on the calendar date.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			// Total is signed after conversion by CurrencyRate: debit negative, credit positive,
			// any other type zero. MovD and MovC hold the unsigned converted amounts. Example: a
			// 'D' row with Total 50 and rate 2 gives MovD 100, MovC 0 and Total -100. DueValue
			// follows the same sign rule but is 0 for RE or PF document types with MovementType 0.
			// The ORDER BY keeps rows chronological, so the running balances accumulate in date
			// order.
			var query = new ReportQuery()
			{
				Sql =
                     @"SELECT     CheckingAccountCustomers.Id,     CheckingAccountCustomers.CustomerKeyId,     CheckingAccountCustomers.CustomerName,     CheckingAccountCustomers.RegisterDate,     CheckingAccountCustomers.ExpirationDate,     CheckingAccountCustomers.SerieId,     CheckingAccountCustomers.DocNumber,     CheckingAccountCustomers.InternalNumber,     CheckingAccountCustomers.Description,     (case         when Type = 'D' then (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)         else 0     end) AS MovD,     (case         when Type = 'C' then (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)         else 0     end) AS MovC,     (CASE     WHEN Type = 'D' THEN (- 1) * (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)     WHEN Type = 'C' THEN (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)     ELSE 0     END) AS Total,     CheckingAccountCustomers.Type,     CheckingAccountCustomers.CurrencyId,     CheckingAccountCustomers.DocumentTypeId,     CheckingAccountCustomers.CurrencyRate,     DocType.KeyId AS KeyId,     Case          WHEN (DocType.invoicetype = 'RE' OR DocType.invoicetype = 'PF') AND CheckingAccountCustomers.MovementType = 0 THEN 0          when CheckingAccountCustomers.Type = 'C' then (DocHeader.DueValue * DocHeader.CurrencyRate)          when CheckingAccountCustomers.Type = 'D' then (-1) * (DocHeader.DueValue * DocHeader.CurrencyRate)          else 0.00 end as DueValue,     DocHeader.CloseUserId,     DocHeader.Id,     DocHeader.ExtraDocReference FROM     CheckingAccountCustomers         INNER JOIN     XConfigDocumentsTypes AS DocType ON DocType.Id = CheckingAccountCustomers.DocumentTypeId     <<ENTITYTYPECONDITION>>        LEFT JOIN     documentsheaders AS DocHeader ON DocHeader.DocumentTypeId = CheckingAccountCustomers.DocumentTypeId         AND DocHeader.SerieId = CheckingAccountCustomers.SerieId         AND DocHeader.Number = CheckingAccountCustomers.DocNumber " + ReportQuery.WHERE_CLAUSE + "ORDER BY CheckingAccountCustomers.RegisterDate, DocHeader.CreationDate, DocHeader.OsDate, CheckingAccountCustomers.Id; ",
				WhereClause = "WHERE     (CustomerKeyId <> '0' ) AND (LPAD(CustomerKeyId,25,'#') >= LPAD(" + _initialEntity.ParamHolder + ",25,'#')) AND (LPAD(CustomerKeyId,25,'#') <= LPAD(" + _finalEntity.ParamHolder + ",25,'#') )" +
                "        And DATE(RegisterDate) >= DATE(" + _initialDate.ParamHolder + ")         AND DATE(RegisterDate) <= DATE(" + _finalDate.ParamHolder + ") ",
				DataTableName = "CheckingAccountCustomersGlobal"
			};

			// The <<ENTITYTYPECONDITION>> marker is replaced in every case. For a specific type,
			// the inner join on EntitiesTypes keeps only customers registered under that type Id.
			if (_entityType.Value == "All")
				query.Sql = query.Sql.Replace("<<ENTITYTYPECONDITION>>", "");
			else
				query.Sql = query.Sql.Replace("<<ENTITYTYPECONDITION>>", "INNER join EntitiesTypes ON CheckingAccountCustomers.CustomerKeyId = EntitiesTypes.EntityKeyId      " +
                                                                         "AND EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder + " ");

			// Types "0" and "1" also restrict document types to that DocumentType, type-2 RE or PF
			// respectively, or type-2 CC with a matching DefaultEntityType. Any other type Id gets
			// only the join.
			if (_entityType.Value == "0")
				query.WhereClause += " AND (DocType.DocumentType = 0 OR (DocType.DocumentType=2 AND DocType.InvoiceType='RE') OR (DocType.DocumentType=2 AND DocType.InvoiceType='CC' AND DocType.DefaultEntityType = 0)) ";
			else if (_entityType.Value == "1")
				query.WhereClause += " AND (DocType.DocumentType = 1 OR (DocType.DocumentType=2 AND DocType.InvoiceType='PF') OR (DocType.DocumentType=2 AND DocType.InvoiceType='CC' AND DocType.DefaultEntityType = 1)) ";

			return query;
		}

		/// <summary>
		/// Produces opening rows first, then one row per detail record. Both loops share
		/// movementAmountByBalance, a running total over every row regardless of customer, which
		/// feeds BalanceDebt and BalanceCredit. balancesDictionary keeps a per-customer running
		/// total for EntityBalanceDebt and EntityBalanceCredit. A negative running value is shown
		/// as a positive debt; zero or positive is shown as credit. Example: an opening row of -100
		/// for customer A gives BalanceDebt 100, and a following credit of 30 for A gives -70, so
		/// BalanceDebt 70 and EntityBalanceDebt 70.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable dataTable)
		{
			// Keys compare case-insensitively under the current culture, so keys differing only in
			// case share one running balance.
			var balancesDictionary = new Dictionary<string, decimal>(StringComparer.CurrentCultureIgnoreCase);
			// A null result from GetBalance means no opening rows are produced.
			DataTable balanceTable = GetBalance();
			decimal movementAmountByBalance = 0.00M;

			List<CustomerAccountGlobalData> list = new List<CustomerAccountGlobalData>();
			try
			{
				//Entity Balances
                if (balanceTable != null)
				{
					for (int i = 0; i < balanceTable.Rows.Count; i++)
					{
						DataRow dr = balanceTable.Rows[i];

						var customerAccountGlobalData = new CustomerAccountGlobalData();

						customerAccountGlobalData.Description = Language.Translate(34302); //Saldo Transitado...
						// These rows use currency rate 1 and the global currency, because
						// GetBalance already converts Total by CurrencyRate before summing.
						customerAccountGlobalData.RegisterDate = (DateTime)this._initialDate.Value;
						customerAccountGlobalData.ExpirationDate = (DateTime)this._initialDate.Value;
						// GetBalance columns are: 0 key, 1 signed CurrentTotal, 2 Debit, 3 Credit.
						customerAccountGlobalData.CustomerKeyId = dr[0].ToString();
						customerAccountGlobalData.CurrencyRate = 1;
						customerAccountGlobalData.CurrencyId = GlobalVars.GlobalCurrency.Id;
						customerAccountGlobalData.Total = StringUtils.StringToDecimal(dr[1]);
						customerAccountGlobalData.MovementDebt = StringUtils.StringToDecimal(dr[2]);
						customerAccountGlobalData.MovementCredit = StringUtils.StringToDecimal(dr[3]);

						// A zero opening total is typed as credit.
						if (customerAccountGlobalData.Total < 0)
							customerAccountGlobalData.Type = "D";
						else
							customerAccountGlobalData.Type = "C";

						movementAmountByBalance += customerAccountGlobalData.Total;
						if (movementAmountByBalance < 0)
						{
							customerAccountGlobalData.BalanceDebt = -movementAmountByBalance;
							customerAccountGlobalData.BalanceCredit = 0;
						} 
						else
						{
							customerAccountGlobalData.BalanceCredit = movementAmountByBalance;
							customerAccountGlobalData.BalanceDebt = 0;
						}

						//CustomerBalances
                        balancesDictionary[customerAccountGlobalData.CustomerKeyId] = customerAccountGlobalData.Total;
						// The dictionary now holds this key's opening total, and later detail rows
						// for the same customer add to it.
						if (customerAccountGlobalData.Total < 0)
						{
							customerAccountGlobalData.EntityBalanceDebt = -customerAccountGlobalData.Total;
							customerAccountGlobalData.EntityBalanceCredit = 0;
						}
						else
						{
							customerAccountGlobalData.EntityBalanceCredit = customerAccountGlobalData.Total;
							customerAccountGlobalData.EntityBalanceDebt = 0;
						}

						// The name comes from the cached entity cast to Account because the
						// balance query returns no name. Detail rows take the name from the SQL
						// instead.
						if (GlobalVars.GlobalDictionaryEntities.ContainsKey(customerAccountGlobalData.CustomerKeyId))
						{
							customerAccountGlobalData.Entity = GlobalVars.GlobalDictionaryEntities[customerAccountGlobalData.CustomerKeyId];
							customerAccountGlobalData.CustomerTypesHolder = customerAccountGlobalData.Entity.TypeHolder;
							customerAccountGlobalData.CustomerName = ((Account)customerAccountGlobalData.Entity).Name;
						}

						list.Add(customerAccountGlobalData);
					}
				}

				//Data
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					// Indexes follow the SELECT order in GetQuery; reading by position avoids the
					// two columns both named Id. A null cell leaves its property at the default.
					DataRow dr = dataTable.Rows[i];

					var customerAccountGlobalData = new CustomerAccountGlobalData();
					if (!dr.IsNull(0))
						customerAccountGlobalData.Id = (int)dr[0];
					if (!dr.IsNull(1))
						customerAccountGlobalData.CustomerKeyId = dr[1].ToString();
					if (!dr.IsNull(2))
						customerAccountGlobalData.CustomerName = dr[2].ToString();
					if (!dr.IsNull(3))
						customerAccountGlobalData.RegisterDate = Convert.ToDateTime(dr[3]);
					if (!dr.IsNull(4))
						customerAccountGlobalData.ExpirationDate = Convert.ToDateTime(dr[4]);
					if (!dr.IsNull(5))
						customerAccountGlobalData.SerieId = (int)dr[5];
					if (!dr.IsNull(6))
						customerAccountGlobalData.DocNumber = (int)dr[6];
					if (!dr.IsNull(7))
						customerAccountGlobalData.InternalNumber = (int)dr[7];
					if (!dr.IsNull(8))
						customerAccountGlobalData.Description = dr[8].ToString();
					if (!dr.IsNull(9))
						customerAccountGlobalData.MovementDebt = Convert.ToDecimal(dr[9]);
					if (!dr.IsNull(10))
						customerAccountGlobalData.MovementCredit = Convert.ToDecimal(dr[10]);
					if (!dr.IsNull(11))
						customerAccountGlobalData.Total = Convert.ToDecimal(dr[11]);
					if (!dr.IsNull(12))
						customerAccountGlobalData.Type = dr[12].ToString();
					if (!dr.IsNull(13))
						customerAccountGlobalData.CurrencyId = (int)dr[13];
					if (!dr.IsNull(14))
						customerAccountGlobalData.DocumentTypeId = (int)dr[14];
					if (!dr.IsNull(15))
						customerAccountGlobalData.CurrencyRate = Convert.ToDecimal(dr[15]);
					if (!dr.IsNull(16))
						customerAccountGlobalData.DocAcronym = dr[16].ToString();
					if (!dr.IsNull(17))
						customerAccountGlobalData.DueValue = Convert.ToDecimal(dr[17]);
					if (!dr.IsNull(18))
						customerAccountGlobalData.CloseUserId = (int)dr[18];
					if (!dr.IsNull(19))
						customerAccountGlobalData.DocumentId = (int)dr[19];
					if (!dr.IsNull(20))
						customerAccountGlobalData.DocReference = dr[20].ToString();

					// DocShortName is built from document type, series and number, even when some
					// of these stayed at their defaults because of null cells.
					DocumentIdentifier documentIdentifier = new DocumentIdentifier(customerAccountGlobalData.DocumentTypeId,
						customerAccountGlobalData.SerieId, customerAccountGlobalData.DocNumber);
					customerAccountGlobalData.DocShortName = documentIdentifier.ToString();

					// Continues the running total started by the opening rows, so the first detail
					// row already includes every opening balance.
					movementAmountByBalance += customerAccountGlobalData.Total;
					if (movementAmountByBalance < 0)
					{
						customerAccountGlobalData.BalanceDebt = -movementAmountByBalance;
						customerAccountGlobalData.BalanceCredit = 0;
					}
					else
					{
						customerAccountGlobalData.BalanceCredit = movementAmountByBalance;
						customerAccountGlobalData.BalanceDebt = 0;
					}

					// A customer with no opening row starts from zero.
					if (!balancesDictionary.ContainsKey(customerAccountGlobalData.CustomerKeyId))
						balancesDictionary[customerAccountGlobalData.CustomerKeyId] = 0.00M;
					
					balancesDictionary[customerAccountGlobalData.CustomerKeyId] += customerAccountGlobalData.Total;
					if (balancesDictionary[customerAccountGlobalData.CustomerKeyId] < 0)
					{
						customerAccountGlobalData.EntityBalanceDebt = -balancesDictionary[customerAccountGlobalData.CustomerKeyId];
						customerAccountGlobalData.EntityBalanceCredit = 0;
					}
					else
					{
						customerAccountGlobalData.EntityBalanceCredit = balancesDictionary[customerAccountGlobalData.CustomerKeyId];
						customerAccountGlobalData.EntityBalanceDebt = 0;
					}

					// Unlike opening rows, the name from the SQL is kept and not replaced from the
					// entity.
					if (GlobalVars.GlobalDictionaryEntities.ContainsKey(customerAccountGlobalData.CustomerKeyId))
					{
						customerAccountGlobalData.Entity = GlobalVars.GlobalDictionaryEntities[customerAccountGlobalData.CustomerKeyId];
						customerAccountGlobalData.CustomerTypesHolder = customerAccountGlobalData.Entity.TypeHolder;
					}

                    list.Add(customerAccountGlobalData);
				}

				// The header is only set when every row converts. Any exception is logged and
				// passed on to the caller.
				_headerParam.Balance = movementAmountByBalance;
                _headerParam.InitialDate = this._initialDate.Value;
				_headerParam.FinalDate = this._finalDate.Value;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				throw;
			}

			return list;
		}

		/// <summary>
		/// Sums each customer's movements strictly before the start date, using the same key range
		/// and entity-type filters as GetQuery. Each amount is converted by CurrencyRate, giving a
		/// signed CurrentTotal plus separate Debit and Credit sums. Unlike the detail query, any
		/// Type other than 'C' counts negatively in CurrentTotal. Any exception is written to the
		/// console and null is returned.
		/// </summary>
		private DataTable GetBalance()
		{
            try
			{
				string sql =
                     @"SELECT 
                                CustomerKeyId,
                                SUM(CASE
                                    WHEN Type = 'C' THEN (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)
                                    ELSE ((CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate) * (- 1))
                                END) AS CurrentTotal,
                                SUM(CASE
                                    WHEN Type = 'D' THEN (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)
                                    ELSE 0
                                END) AS Debit,
                                SUM(CASE
                                    WHEN Type = 'C' THEN (CheckingAccountCustomers.Total * CheckingAccountCustomers.CurrencyRate)
                                    ELSE 0
                                END) AS Credit
                            FROM
                                CheckingAccountCustomers
                                <<ENTITYTYPECONDITION>>
                                    INNER JOIN
                                XConfigDocumentsTypes AS DocType ON DocType.Id = CheckingAccountCustomers.DocumentTypeId
                            WHERE
                                (CustomerKeyId <> '0')
                                    AND (LPAD(CustomerKeyId, 25, '#') >= LPAD(" + _initialEntity.ParamHolder + ", 25, '#'))"
                                    + @" AND (LPAD(CustomerKeyId, 25, '#') <= LPAD(" + _finalEntity.ParamHolder + ", 25, '#'))" +
                                    @" AND DATE(RegisterDate) < DATE(@p_initialDate) <<ENTITYTYPECONDITIONWHERE>>
                            GROUP BY CustomerKeyId;";

				if (_entityType.Value == "All")
					sql = sql.Replace("<<ENTITYTYPECONDITION>>", "");
				else
					sql = sql.Replace("<<ENTITYTYPECONDITION>>", "INNER join EntitiesTypes ON CheckingAccountCustomers.CustomerKeyId = EntitiesTypes.EntityKeyId      " +
                                                                 "AND EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder + " ");

				// <<ENTITYTYPECONDITIONWHERE>> is always replaced, with empty text for "All" and
				// for any type Id other than "0" or "1".
				if (_entityType.Value == "0")
					sql = sql.Replace("<<ENTITYTYPECONDITIONWHERE>>", " AND (DocType.DocumentType = 0 OR (DocType.DocumentType=2 AND DocType.InvoiceType='RE') OR (DocType.DocumentType=2 AND DocType.InvoiceType='CC' AND DocType.DefaultEntityType = 0)) ");
				else if (_entityType.Value == "1")
					sql = sql.Replace("<<ENTITYTYPECONDITIONWHERE>>", " AND (DocType.DocumentType = 1 OR (DocType.DocumentType=2 AND DocType.InvoiceType='PF') OR (DocType.DocumentType=2 AND DocType.InvoiceType='CC' AND DocType.DefaultEntityType = 1)) ");
				else
					sql = sql.Replace("<<ENTITYTYPECONDITIONWHERE>>", "");

				// The date is passed as yyyy-MM-dd text for DATE() in the SQL. No end date is
				// needed because only earlier movements are summed.
				string date = _initialDate.Value.ToString("yyyy-MM-dd");
                MySqlParameter[] parameters = new MySqlParameter[4];
				parameters[0] = new MySqlParameter(_initialEntity.ParamHolder, _initialEntity.Value);
				parameters[1] = new MySqlParameter(_finalEntity.ParamHolder, _finalEntity.Value);
				parameters[2] = new MySqlParameter(_initialDate.ParamHolder, date);
				// Passed even for "All", where the SQL no longer contains its placeholder.
				parameters[3] = new MySqlParameter(_entityType.ParamHolder, _entityType.Value);

				return Db.CurrentDatabase.GetDataTable(sql, parameters);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
			return null;
		}

		/// <summary>
		/// Hands out the current rows and the header from the last conversion. Before any
		/// conversion, both are the empty objects created with the instance.
		/// </summary>
		public override GenericReport GetGenericReport()
		{
			return new GenericReport<CustomerAccountGlobalReportHeaderParameters, CustomerAccountGlobalData>()
			{
				Details = this._values,
				Header = this._headerParam
			};
		}

		public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

		/// <summary>
		/// Replaces only the rows; the header keeps the values from the last conversion. The
		/// argument must be a List&lt;CustomerAccountGlobalData&gt;, or the cast throws.
		/// </summary>
		public override void SetValues(IList values) => _values = (List<CustomerAccountGlobalData>)values;

		public override string ReportGuid => "B844A7D3-38B3-4DC8-81D3-4FA11DBE573F";

		#endregion
	}
}
