/*
 * Builds a ranked report that totals document lines per entity and lets the user choose the
 * period, whether amounts include taxes, and an optional entity-type filter. The constructor reads
 * the columns from the row type and then builds the parameter groups. The selection-changed
 * handlers keep the hidden initial and final date parameters in step with the month, year and
 * totals choices. GetQuery reads those parameters and the cached tax flag to build the SQL.
 * Refresh runs the query through ReportDataProvider, maps each returned row into a row object by
 * column position and raises ReportRefreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Data;
using System.Collections.ObjectModel;
using System.Globalization;
using TopPurchasesBySupplierData = RalnoRa.GC.Reports.Model.TopSalesByCustomerData;

namespace RalnoRa.GC.Reports.Model
{
	[ReportDataType( typeof( TopPurchasesBySupplierData ) )]
	[ClassTranslation( 32160 )]
	public class TopPurchasesBySupplierReport : ReportBase
	{
		ObservableCollection<Column> _columns;
		ReportParameterList<int> _entityType;
		ReportParameterList<int> _taxes;
		ReportParameterList<int> _totals;
		ReportParameterList<int> _anualTotals;
		ReportParameterList<int> _monthlyTotals;
		ReportParameter<Date> _initialDate;
		ReportParameter<Date> _finalDate;
		/// <summary>
		/// Cached copy of the taxes choice, read by GetQuery. It is updated only by
		/// taxesTypeSelectionChanged. It starts false, which matches the default _taxes value of 0.
		/// </summary>
		bool _withTaxes;

		public TopPurchasesBySupplierReport()
		{
			this._columns = Extensions.GetColumns( typeof( TopPurchasesBySupplierData ) );
			SetupParams();
		}

		/// <summary>
		/// Indice [0] - Id | Indice [1] - Descricao
		/// </summary>
		/// <returns></returns>
		public List<KeyValuePair<int, string>> populateTerminal()
		{
			var toReturn = new List<KeyValuePair<int, string>>();
			foreach ( var terminal in GlobalVars.GlobalListTerminals  )
			{
				// The caption puts the id before the description, for example "3 [Description]",
				// so terminals that share a description can still be told apart.
				toReturn.Add( new KeyValuePair<int, string>( terminal.Id, terminal.Id + " [" + terminal.Description + "]" ) );
			}

			return toReturn;
		}

		/// <summary>
		/// Indice [0] - Id | Indice [1] - Descricao
		/// </summary>
		/// <returns></returns>
		public List<KeyValuePair<int, string>> populateMonthNames()
		{
			var toReturn = new List<KeyValuePair<int, string>>();
			// Ids run from 1 to 12 so they match the month numbers used by Date. Only indexes 0 to
			// 11 of MonthNames are read.
			for ( var i = 0; i <= 11; i++ )
			{
				toReturn.Add( new KeyValuePair<int, string>( i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ) );
			}

			return toReturn;
		}

		/// <summary>
		/// Devolve uma lista dos Ãºltimos X anos em relaÃ§Ã£o ao ano atual. Ex: (2012, 2011, 2010, ...)
		/// Indice [0] - Id | Indice [1] - Descricao
		/// </summary>
		/// <returns></returns>
		public List<KeyValuePair<int, string>> populateLastXYears( int years )
		{
			var toReturn = new List<KeyValuePair<int, string>>();
			// The bound is inclusive, so it yields years + 1 entries. With 10 this gives the
			// current year and the ten years before it, newest first.
			for ( var i = 0; i <= years; i++ )
			{
				toReturn.Add( new KeyValuePair<int, string>( DateTime.Now.Year - i, ( DateTime.Now.Year - i ).ToString() ) );
			}

			return toReturn;
		}

		private void SetupParams()
		{
			_taxes = new ReportParameterList<int>
			{
				Name = "TaxIncluded",
				Description = "",
				Caption = Language.Translate( 32978 ),
				ParamHolder = "@widthTaxes",
				Value = 0,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>
				{
					new KeyValuePair<int, string>( 1, Language.Translate( 32986 ) ),
					new KeyValuePair<int, string>( 0, Language.Translate( 32987 ) )
				}
			};
			// Registering handlers after each parameter is built means the handlers can assume the
			// fields they read already exist. The call at the end of this method is the first time
			// any of them runs.
			_taxes.SelectionChanged += new EventHandler<EventArgs>( taxesTypeSelectionChanged );

			// Value 1 selects monthly totals, 2 selects yearly totals, and any other value, here
			// 3, selects a free date range. The handlers below branch on these numbers.
			_totals = new ReportParameterList<int>
			{
				Name = "Totais",
				Description = "",
				Caption = Language.Translate( 32979 ),
				ParamHolder = "@totals",
				Value = 1,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>
				{
					new KeyValuePair<int, string>( 1, Language.Translate( 32980 ) ),
					new KeyValuePair<int, string>( 2, Language.Translate( 32981 ) ),
					new KeyValuePair<int, string>( 3, Language.Translate( 32982 ) )
				}
			};
			_totals.SelectionChanged += new EventHandler<EventArgs>( totalsTypeSelectionChanged );

			_monthlyTotals = new ReportParameterList<int>
			{
				Name = "Month",
				Description = Language.Translate( 32983 ),
				Caption = Language.Translate( 32984 ),
				ParamHolder = "@month",
				ValueList = populateMonthNames(),
				Value = DateTime.Today.Month,
				Dynamic = false
			};
			_monthlyTotals.SelectionChanged += new EventHandler<EventArgs>( monthlyTotalsTypeSelectionChanged );

			_anualTotals = new ReportParameterList<int>
			{
				Name = "AnualTotals",
				Description = "",
				Caption = Language.Translate( 32985 ),
				ParamHolder = "@monthlytotals",
				Value = DateTime.Now.Year,
				Dynamic = false,
				ValueList = populateLastXYears( 10 )
			};
			_anualTotals.SelectionChanged += new EventHandler<EventArgs>( anualTotalsTypeSelectionChanged );

			this.ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 32988 ) )
			{
				Parameters = new List<ReportParameter> { _taxes, _totals }
			} );

			// These defaults cover the whole current year but are replaced by the handler call at
			// the end of this method. Both parameters stay hidden until the free-range totals
			// option is chosen.
			_initialDate = new ReportParameter<Date>
			{
				Name = "InitialDate",
				Description = Language.Translate( 32989 ),
				Caption = Language.Translate( 32970 ),
				Value = new DateTime( DateTime.Now.Year, 1, 1 ),
				ParamHolder = "@initialDate",
				Dynamic = false,
				IsVisible = false
			};
			_finalDate = new ReportParameter<Date>
			{
				Name = "EndDate",
				Description = Language.Translate( 32990 ),
				Caption = Language.Translate( 32971 ),
				Value = new DateTime( DateTime.Now.Year, 12, 31 ),
				ParamHolder = "@finalDate",
				Dynamic = false,
				IsVisible = false
			};

			this.ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 32972 ) )
			{
				Parameters = new List<ReportParameter> { _initialDate, _finalDate, _anualTotals, _monthlyTotals }
			} );

			// Entity types with id 0 are dropped so that 0 refers only to the entry inserted at
			// index 0. GetQuery treats that entry as "no entity-type filter".
			var entityTypes = new EntityTypesProvider().GetAll()
				.Where( x => x.Id != 0 )
				.Select( x => new KeyValuePair<int, string>( x.Id, x.Description ) )
				.ToList();
			entityTypes.Insert( 0, new KeyValuePair<int, string>( 0, Language.Translate( 33093 ) ) );

			_entityType = new ReportParameterList<int>
			{
				Name = "Entity",
				Description = "",
				Caption = Language.Translate( 33023 ),
				ParamHolder = "@entityType",
				Value = 0,
				Dynamic = false,
				ValueList = entityTypes
			};

			this.ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 33024 ) )
			{
				Parameters = new List<ReportParameter> { _entityType }
			} );

			// Runs once so the dates match the defaults. With totals at 1, this sets the range to
			// the first through last day of the current month of the current year.
			anualTotalsTypeSelectionChanged( null, null );
		}

		void taxesTypeSelectionChanged( object sender, EventArgs e )
		{
			_withTaxes = _taxes.Value == 1;
		}

		/// <summary>
		/// Sets which period parameters are visible and recomputes the dates. Choosing the free
		/// range always resets the dates to the current calendar year, whatever was entered before.
		/// </summary>
		void totalsTypeSelectionChanged( object sender, EventArgs e )
		{
			if ( _totals.Value == 1 )
			{
				_monthlyTotals.IsVisible = true;
				_anualTotals.IsVisible = true;
				_initialDate.IsVisible = false;
				_finalDate.IsVisible = false;
				_initialDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 1 );
				// DaysInMonth gives the last day, so month 4 ends on day 30 and February ends on
				// day 28 or 29 depending on the selected year.
				_finalDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth( _anualTotals.Value, _monthlyTotals.Value ) );
				return;
			}

			if ( _totals.Value == 2 )
			{
				_monthlyTotals.IsVisible = false;
				_anualTotals.IsVisible = true;
				_initialDate.IsVisible = false;
				_finalDate.IsVisible = false;
				_initialDate.Value = new DateTime( _anualTotals.Value, 1, 1 );
				_finalDate.Value = new DateTime( _anualTotals.Value, 12, 31 );
				return;
			}

			_monthlyTotals.IsVisible = false;
			_anualTotals.IsVisible = false;
			_initialDate.IsVisible = true;
			_finalDate.IsVisible = true;
			_initialDate.Value = new DateTime( DateTime.Now.Year, 1, 1 );
			_finalDate.Value = new DateTime( DateTime.Now.Year, 12, 31 );
		}

		/// <summary>
		/// Always computes a one-month range, even when the month parameter is hidden. A month
		/// change therefore also overwrites the dates while yearly totals are active.
		/// </summary>
		void monthlyTotalsTypeSelectionChanged( object sender, EventArgs e )
		{
			_initialDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 1 );
			_finalDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth( _anualTotals.Value, _monthlyTotals.Value ) );
		}

		/// <summary>
		/// Recomputes the range for the selected year. Any totals value other than 1 gives the full
		/// year from January 1 to December 31.
		/// </summary>
		void anualTotalsTypeSelectionChanged( object sender, EventArgs e )
		{
			if ( _totals.Value == 1 )
			{
				_initialDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 1 );
				_finalDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth( _anualTotals.Value, _monthlyTotals.Value ) );
				return;
			}

			_initialDate.Value = new DateTime( _anualTotals.Value, 1, 1 );
			_finalDate.Value = new DateTime( _anualTotals.Value, 12, 31 );
		}

		public override string Name
		{
			get
			{
				return Language.Translate( 32160 );
			}
		}

		List<TopPurchasesBySupplierData> _values = new List<TopPurchasesBySupplierData>();
		/// <summary>
		/// Lista com os dados do relatÃ³rio TopPurchasesBySupplier. Esta lista Ã© preenchida quando o mÃ©todo Refresh Ã© executado.
		/// </summary>
		public override System.Collections.IList Values
		{
			get
			{
				return this._values;
			}
		}

		public override Type ValuesType
		{
			get
			{
				return typeof( TopPurchasesBySupplierData );
			}
		}

		public override ObservableCollection<Column> Columns
		{
			get
			{
				return this._columns;
			}
		}

		/// <summary>
		/// Atualiza o conteÃºdo das colunas e dos valores com base nos parÃ¢metros definidos
		/// </summary>
		public override void Refresh()
		{
			// If the provider returns null, _values keeps its previous contents, but
			// ReportRefreshed is still raised.
			var dt = ReportDataProvider.GetInstance().ExecuteQuery( this.GetQuery(), this.ParameterGroups );
			if ( dt != null )
			{
				this._values = ( List<TopPurchasesBySupplierData> ) this.GetValuesFromDataTable( dt );
			}

			if ( ReportRefreshed != null )
				ReportRefreshed( this, EventArgs.Empty );
		}

		public override ReportQuery GetQuery()
		{
			// The tax choice swaps both the sale amount column and the purchase price column, so
			// sales, cost and profit all stay on the same tax basis.
			var amountField = _withTaxes ? " documentsbodys.TotalAmount " : " documentsbodys.TotalNetAmount ";
			var priceField = _withTaxes ? " items.PurchasePrice " : " items.PurchaseNetPrice ";
			var entityTypeJoin = "";
			if ( _entityType.Value != 0 )
			{
				// The join filters entities by type through an inner join and is added only when a
				// type other than 0 is selected. An entity with no matching EntitiesTypes row is
				// left out of the results.
				entityTypeJoin = " inner join EntitiesTypes on EntitiesTypes.EntityKeyId = documentsbodys.EntityKeyId and EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder;
			}

			var query = new ReportQuery();

			// Each line is rounded to 2 decimals before it is summed, and lines with CashierFlow 1
			// count with the opposite sign. For example, a line with quantity 2, price 3 and
			// amount 10 adds 10 to sales, 6 to cost and 4 to profit under flow 2, and -10, -6 and
			// -4 under flow 1. Results are grouped per entity and sorted by TotalSales, highest
			// first.
			query.Sql =
				@"select
    documentsbodys.EntityKeyId as EntityKeyId,
    entities.Name as EntityName,
    entities.Salesman as EntitySalesman,
    entities.PostalCode as EntityPostalCode,
    sum(case
        when xconfigdocumentstypes.CashierFlow = 1 then -round(" + amountField + @", 2)
        when xconfigdocumentstypes.CashierFlow = 2 then round(" + amountField + @", 2)
        else 0
    end) as TotalSales,
    sum(case
        when xconfigdocumentstypes.CashierFlow = 1 then -round(documentsbodys.Quantity * " + priceField + @", 2)
        when xconfigdocumentstypes.CashierFlow = 2 then round(documentsbodys.Quantity * " + priceField + @", 2)
        else 0
    end) as TotalCost,
    sum(case
        when xconfigdocumentstypes.CashierFlow = 1 then round((documentsbodys.Quantity * " + priceField + @") - " + amountField + @", 2)
        when xconfigdocumentstypes.CashierFlow = 2 then round(" + amountField + @" - (documentsbodys.Quantity * " + priceField + @"), 2)
        else 0
    end) as ProfitValue
from 
    documentsbodys
        inner join
    xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
        inner join
    items on items.KeyId = documentsbodys.ItemKeyId
        left join
    entities on entities.KeyId = documentsbodys.EntityKeyId " + entityTypeJoin
+ ReportQuery.WHERE_CLAUSE
+ @"
group by documentsbodys.EntityKeyId, entities.Name, entities.Salesman, entities.PostalCode
order By TotalSales desc";
			// The lower bound compares CloseDate as stored, while the upper bound compares only
			// its date part. Lines closed at any time on the final day are therefore included.
			query.WhereClause =
				@"where
    xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.Cashierflow <> 0
	and
    documentsbodys.CloseDate >= date(" + _initialDate.ParamHolder + ") and date(documentsbodys.CloseDate) <= date(" + _finalDate.ParamHolder + ") ";

			query.DataTableName = "TopSalesByCustomerData";
			return query;
		}

		public override System.Collections.IList GetValuesFromDataTable( System.Data.DataTable dataTable )
		{
			// Columns are read by position, 0 to 6, in the order of the SELECT list in GetQuery.
			// Reordering or adding selected columns requires changing this mapping too. A null
			// column leaves the property at its default: null for strings and 0 for numbers.
			var values =
				new List<TopPurchasesBySupplierData>( dataTable.Rows.Count );
			// If any conversion fails, reading stops and the error is passed on to the caller.
			try
			{
				for ( var i = 0 ; i < dataTable.Rows.Count ; i++ )
				{
					var row = dataTable.Rows[i];
					var newItem = new TopPurchasesBySupplierData();

					// Text columns are cast directly, so a non-string value throws. Numeric
					// columns go through Convert, which accepts any numeric type the provider
					// returns.
					if ( !row.IsNull( 0 ) )
						newItem.EntityKeyId = ( string ) row[0];

					if ( !row.IsNull( 1 ) )
						newItem.CustomerName = ( string ) row[1];

					if ( !row.IsNull( 2 ) )
						newItem.SalesmanId = Convert.ToInt32( row[2] );

					if ( !row.IsNull( 3 ) )
						newItem.PostalCode = ( string ) row[3];

					if ( !row.IsNull( 4 ) )
						newItem.TotalSales = Convert.ToDecimal( row[4] );

					if ( !row.IsNull( 5 ) )
						newItem.TotalCost = Convert.ToDecimal( row[5] );

					if ( !row.IsNull( 6 ) )
						newItem.TotalProfit = Convert.ToDecimal( row[6] );

					values.Add( newItem );
				}
			}
			catch ( Exception )
			{
				throw;
			}


			return values;
		}

		public override string ColumnGenerator
		{
			get
			{
				return "columnGeneratorStyleWithWidth";
			}
		}

		#region IReportBase Members


		/// <summary>
		/// The cast throws if the list passed in is not a List of this report's row type.
		/// </summary>
		public override void SetValues( System.Collections.IList values )
		{
			_values = ( List<TopPurchasesBySupplierData> ) values;
		}

		#endregion

		/// <summary>
		/// Fixed identifier returned for this report; it must stay the same for every instance.
		/// </summary>
		public override string ReportGuid
		{
			get
			{
				return "79FD8F99-DACE-473B-AAF1-365094A27207";
			}
		}
	}

	/// <summary>
	/// One result row per entity, one property per column produced by GetQuery. The attributes give
	/// each column's caption, width and cell template. Entity is hidden and is not filled by
	/// GetValuesFromDataTable.
	/// </summary>
	[ClassTranslation( 35294 )]
	public class TopSalesByCustomerData
	{
		[DisplayNameLocalized( 35295 )]
		[ColumnWidth( 100 )]
		[ColumnCustomSort( ColumnCustomSort.ColumnCustomSortMode.EntityIdMode )]
		[EntityLinkCellTemplateAttribute( typeof( Entity ) )]
		[SensitiveDataCellTemplateAttribute( typeof( Entity ), "KeyId", "Entity" )]
		public string EntityKeyId { get; set; }

		[DisplayNameLocalized( 35296 )]
		[ColumnWidth( 250 )]
		[SensitiveDataCellTemplateAttribute( typeof( Entity ), "Name", "Entity" )]
		public string CustomerName { get; set; }

		[DisplayNameLocalized( 35297 )]
		[ColumnWidth( 100 )]
		[EntityType( typeof( UserBE ), "SalesmanId", true )]
		[EntityLinkCellTemplateAttribute( typeof( UserBE ) )]
		[SensitiveDataCellTemplateAttribute( typeof( UserBE ), "Id", "SalesmanId" )]
		public int SalesmanId { get; set; }

		[DisplayNameLocalized( 35298 )]
		[ColumnWidth( 150 )]
		public string PostalCode { get; set; }

		[DisplayNameLocalized( 35299 )]
		[ColumnWidth( 100 )]
		[AmountCellTemplate]
		public decimal TotalSales { get; set; }

		[DisplayNameLocalized( 35300 )]
		[ColumnWidth( 100 )]
		[AmountCellTemplate]
		public decimal TotalCost { get; set; }

		[DisplayNameLocalized( 35301 )]
		[ColumnWidth( 100 )]
		[AmountCellTemplate]
		public decimal TotalProfit { get; set; }

		/// <summary>
		/// Shares caption key 35296 with CustomerName.
		/// </summary>
		[DisplayNameLocalized( 35296 )]
		[BrowsableFlags( BrowsableFlagTypes.Hidden )]
		public Entity Entity { get; set; }
	}
}
