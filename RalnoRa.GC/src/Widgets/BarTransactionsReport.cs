/*
 * Loads per-bar sales totals for one session date and turns them into rows for the BarTransactions
 * widget. The constructor registers the single sessiondate parameter, and GetQuery supplies the
 * SQL that reads it. GetValuesFromDataTable maps the returned table into BarTransactionsData
 * objects, computing TotalNet for each row and BarRatio from the sum of all rows' Total. The same
 * pass fills WidgetValues, the dictionary form the widget reads, so WidgetValues is current only
 * after GetValuesFromDataTable has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public class BarTransactionsReport : ReportBase, ICloudWidgetDataHolder
	{
		#region Fields
		#region Sql parameters
		/// <summary>
		/// Defaults to today's date. CloudWidgetBase matches this Name, sessiondate,
		/// case-insensitively against the SessionDate key of the widget's parameter values, so that
		/// key overrides this default.
		/// </summary>
		private ReportParameter<Date> _sessionDate = new ReportParameter<Date>()
		{
			Value = DateTime.Now.Date,
			ParamHolder = "@sessiondate",
			Caption = Language.Translate(45300),
			IsVisibleOnWidget = true,
			Name = "sessiondate"
		};
		#endregion

		/// <summary>
		/// Both lists are replaced rather than cleared on each load, so a list handed out earlier
		/// keeps its old rows.
		/// </summary>
		private List<BarTransactionsData> _values = new List<BarTransactionsData>();
		private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
		#endregion

		public BarTransactionsReport()
		{
			// The group takes the SessionDate property's name; the widget's values are matched
			// against the parameter inside it, not against the group.
			var parameterGroup = new ReportParameterGroup(nameof(SessionDate))
			{
				Parameters = new List<ReportParameter>()
				{
					_sessionDate
				}
			};
			this.ParameterGroups.Add(parameterGroup);
		}

		public override string Name => Language.Translate(45331);
		public override IList Values => _values;
		public override Type ValuesType => typeof(BarTransactionsData);

		public List<Dictionary<string, object>> WidgetValues => _widgetValues;

		#region Sql parameters
		/// <summary>
		/// Reads and writes through the report parameter, so setting this property and setting the
		/// parameter from widget values change the same stored date.
		/// </summary>
		public DateTime SessionDate
		{
			get { return (DateTime)_sessionDate.Value; }
			set { _sessionDate.Value = value; }
		}
		#endregion


		/// <summary>
		/// Unions three sources, TmpDocumentsTables, DocumentsBodysOpen and DocumentsBodys, then
		/// groups by bar. Lines under internal consumption count only toward TotalInternal; other
		/// lines count toward Total and TotalOffers. The listed item keys are left out. Each
		/// branch is filtered to the session date.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			// In every branch Total is the gross line value, Quantity times RetailPrice, and
			// TotalOffers is that gross less the line's own Total. Two items at 5.00 with a line
			// Total of 8.00 give offers of 2.00. Status, Cashier, Signed and Locked are carried
			// through the union, but the outer select does not read them. The outer sums are
			// rounded to 2 places.
			return new ReportQuery()
			{
				#region Sql
				Sql = @"select
	                        SessionDate,
	                        Bar,
	                        sum(Quantity) as Quantity,
	                        Round(sum(case when InternalConsumption = 1 then Total else cast(0 as decimal(18,6)) end), 2) as TotalInternal,
	                        Round(sum(case when InternalConsumption = 1 then cast(0 as decimal(18,6)) else TotalOffers end), 2) as TotalOffers,
	                        Round(sum(case when InternalConsumption = 1 then cast(0 as decimal(18,6)) else Total end), 2) as Total
	                        from (
                        select
	                        db.SaleZoneAreaObjectId,
	                        sd.Id as SerieId,
	                        db.Bar as Bar,
	                        1 as Status,
	                        date(db.creationdate) as SessionDate,
	                        cast(0 as signed) as DocumentTypeId,
	                        cast(0 as signed) as DocumentSerieId,
	                        cast(0 as signed) as DocumentNumber,
	                        cast(0 as signed) as Cashier,
	                        cast(0 as signed) as CashierFlow,
	                        db.ItemKeyId,
	                        db.Quantity as Quantity,
	                        db.Quantity * db.RetailPrice as Total,
	                        (db.quantity * db.retailprice) - db.Total as TotalOffers,
	                        sd.PrepaidCards,
	                        sd.InternalConsumption,
	                        case when db.DiscountValue = 100 then
		                        1
	                        else
		                        0
	                        end as Signed,
	                        case when lc.KeyId is null then
		                        0
	                        else
		                        1
	                        end as Locked
	                        from TmpDocumentsTables db
	                        left join SeriesDiscount sd on
		                        db.SaleZoneAreaObjectId >= sd.StartSerie and db.SaleZoneAreaObjectId <= sd.EndSerie and sd.Active = 1
	                        left join LockedCards lc on
		                        db.SaleZoneAreaObjectId = lc.KeyId
	                        left join XConfig on
		                        XConfig.Id = 1
	                        where
		                        date(db.creationdate) = date(@sessiondate)
                        union all
                        select
	                        db.SaleZoneAreaObjectId,
	                        sd.Id as SerieId,
	                        db.Bar as Bar,
	                        1 as Status,
	                        date(db.CloseDate) as SessionDate,
	                        cast(0 as signed) as DocumentTypeId,
	                        cast(0 as signed) as DocumentSerieId,
	                        cast(0 as signed) as DocumentNumber,
	                        cast(0 as signed) as Cashier,
	                        cast(0 as signed) as CashierFlow,
	                        db.ItemKeyId,
	                        db.Quantity as Quantity,
	                        db.Quantity * db.RetailPrice as Total,
	                        ( db.quantity *  db.retailprice) - db.Total as TotalOffers,
	                        sd.PrepaidCards,
	                        sd.InternalConsumption,
	                        case when db.DiscountValue = 100 then
		                        1
	                        else
		                        0
	                        end as Signed,
	                        case when lc.KeyId is null then
		                        0
	                        else
		                        1
	                        end as Locked
	                        from DocumentsBodysOpen db
	                        left join SeriesDiscount sd on
		                        db.SaleZoneAreaObjectId >= sd.StartSerie and db.SaleZoneAreaObjectId <= sd.EndSerie and sd.Active = 1
	                        left join LockedCards lc on
		                        db.SaleZoneAreaObjectId = lc.KeyId
	                        where
		                        date(db.CloseDate) = date(@sessiondate)
                        union all
                        select
	                        db.SaleZoneAreaObjectId,
	                        sd.Id as SerieId,
	                        db.Bar as Bar,
	                        2 as Status,
	                        date(db.closedate) as SessionDate,
	                        db.DocumentTypeId as DocumentTypeId,
	                        db.SerieId as DocumentSerieId,
	                        db.Number as DocumentNumber,
	                        dh.Terminal as Cashier,
	                        dt.CashierFlow as CashierFlow,
	                        db.ItemKeyId,
	                        db.Quantity as Quantity,
	                        db.Quantity * db.RetailPrice as Total,
	                        (db.quantity *  db.retailprice) - db.Total as TotalOffers,
	                        sd.PrepaidCards,
	                        sd.InternalConsumption,
	                        case when db.DiscountValue = 100 then
		                        1
	                        else
		                        0
	                        end as Signed,
	                        case when lc.KeyId is null then
		                        0
	                        else
		                        1
	                        end as Locked
	                        from DocumentsBodys db
	                        left join SeriesDiscount sd on
		                        db.SaleZoneAreaObjectId >= sd.StartSerie and db.SaleZoneAreaObjectId <= sd.EndSerie and sd.Active = 1
	                        left join LockedCards lc on
		                        db.SaleZoneAreaObjectId = lc.KeyId
	                        left join XConfigDocumentsTypes dt on
		                        db.DocumentTypeId = dt.Id
	                        left join documentsheaders dh on
		                        db.documenttypeid = dh.documenttypeid and
		                        db.serieid = dh.serieid and
		                        db.number = dh.number
	                        where
		                        date(db.closedate) = date(@sessiondate)
                        ) as tabx
	                        where
		                        itemkeyid not in ('9002','9014','9015','9016')
	                        group by bar;"
				#endregion
			};
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// Starting both lists over means repeated loads never mix rows from an earlier session
			// date.
			_values = new List<BarTransactionsData>();
			_widgetValues = new List<Dictionary<string, object>>();

			// On a null or empty table both lists stay empty, so the widget shows no rows.
			if (data == null || data.Rows.Count == 0) return _values;

			BarTransactionsData transactionData;
			DataRow itemDataRow;
			// This is the sum of Total over the rows whose Total is not null; the second loop
			// divides by it.
			decimal totalBarsPrice = 0;

			for (int i = 0; i < data.Rows.Count; i++)
			{
				itemDataRow = data.Rows[i];

				transactionData = new BarTransactionsData();
				
				// Each column is read only when it is not null, so a null leaves the property at
				// its default, zero or DateTime.MinValue.
				if(!itemDataRow.IsNull(nameof(BarTransactionsData.SessionDate))){
					transactionData.SessionDate = itemDataRow.Field<DateTime>(nameof(BarTransactionsData.SessionDate));
				}
				if(!itemDataRow.IsNull(nameof(BarTransactionsData.Bar))){
					// Field<T> casts rather than converts, so each column must arrive as exactly
					// the CLR type asked for, or the read throws.
					transactionData.Bar = itemDataRow.Field<int>(nameof(BarTransactionsData.Bar));
				}
				if(!itemDataRow.IsNull(nameof(BarTransactionsData.Quantity))){
					transactionData.Quantity = itemDataRow.Field<decimal>(nameof(BarTransactionsData.Quantity));
				}
				if(!itemDataRow.IsNull(nameof(BarTransactionsData.TotalInternal))){
					transactionData.TotalInternal = itemDataRow.Field<decimal>(nameof(BarTransactionsData.TotalInternal));
				}
				if(!itemDataRow.IsNull(nameof(BarTransactionsData.TotalOffers))){
					transactionData.TotalOffers = itemDataRow.Field<decimal>(nameof(BarTransactionsData.TotalOffers));
				}
				if(!itemDataRow.IsNull(nameof(BarTransactionsData.Total))){
					var total = itemDataRow.Field<decimal>(nameof(BarTransactionsData.Total));
					transactionData.Total = total;
					// This needs TotalOffers already set, so it must stay after its read. Total
					// already excludes internal lines. Example: Total 100, offers 5 gives TotalNet 95.
					transactionData.TotalNet = total - transactionData.TotalOffers;

					// Rows with a null Total add nothing here and keep TotalNet at zero.
					totalBarsPrice += transactionData.Total;
				}


				_values.Add(transactionData);
			}

			// A second pass is needed because each ratio uses the total across all rows. For
			// example, bars with Total 60 and 40 sum to 100 and get ratios 0.6 and 0.4. A zero sum
			// gives every bar 0 instead of dividing by zero.
			foreach (var item in _values)
			{
				item.BarRatio = totalBarsPrice == 0 ? 0 : item.Total / totalBarsPrice;
				// WidgetValues is filled here, after BarRatio is set, so each dictionary carries
				// the ratio.
				this._widgetValues.Add(item.ToDictionary());
			}

			return _values;
		}

		/// <summary>
		/// Replaces only _values; WidgetValues keeps the rows from the last table load. The cast
		/// throws if the list is not a List&lt;BarTransactionsData&gt;.
		/// </summary>
		public override void SetValues(IList values)
		{
			_values = (List<BarTransactionsData>)values;
		}
	}
}
