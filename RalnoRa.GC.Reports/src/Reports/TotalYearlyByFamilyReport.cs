/*
 * Builds a five-year comparison of sales or purchase totals per item family, shown as a tree. The
 * constructor picks the document type from the entity base type, registers the tax and date
 * parameters and labels the year and variation columns with calendar years. Refresh formats the
 * dates, runs the SQL from GetQuery through ReportDataProvider and turns the table into rows with
 * GetValuesFromDataTable. That method adds rows for missing ancestor families and rolls child
 * totals up into their parents. Setting SelectedItem rebuilds the five-year summary for the chosen
 * row and raises a change notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
	public abstract class TotalYearlyByFamilyReport : ReportBase, ITreeView
	{
		/// <summary>
		/// Set to 1 for purchases (CP) and 0 otherwise; it is used both as the DocumentType filter
		/// value and to decide whether GetQuery negates the sums.
		/// </summary>
		int _docType;
		string _title;
		List<TotalYearlyByFamilyReportData> _values;
		/// <summary>
		/// Chooses gross Total over TotalNetAmount in GetQuery. Only taxesTypeSelectionChanged
		/// changes it, so it starts false, which matches the tax parameter's initial Value of 0.
		/// </summary>
		bool _withTaxes;
		ReportParameter<Date> _initialDate;
		ReportParameter<Date> _finalDate;
		ReportParameterList<int> _taxes;
		private System.Collections.ObjectModel.ObservableCollection<Column> _columns;

		/// <summary>
		/// Rebuilt on every SelectedItem set rather than cleared in place.
		/// </summary>
		ComparisonLast5YearsSummary _summary;
		TotalYearlyByFamilyReportData _selectedItem;

		/// <summary>
		/// Year captions captured in the constructor for the matching columns; they are reused as
		/// summary keys so the summary entries match the column headers.
		/// </summary>
		string _year_n;
		string _year_n1;
		string _year_n2;
		string _year_n3;
		string _year_n4;
		protected TotalYearlyByFamilyReport(EntityBaseType baseType)
		{
			_values = new List<TotalYearlyByFamilyReportData>();
			_summary = new ComparisonLast5YearsSummary();

			// Any base type other than CP, including the FC used by the sales report, gets the
			// sales setup.
			if (baseType == EntityBaseType.CP)
			{
				_docType = 1;
				_title = Language.Translate(46221); //Compras por Familia
			}
			else
			{
				_docType = 0;
				_title = Language.Translate(39389); //Vendas por Família
			}

			SetupParams();
			//Fields                                        
			_columns = Extensions.GetColumns(typeof(TotalYearlyByFamilyReportData));
			// Captions come from the local clock at construction time, so they stay fixed for the
			// life of this instance.
			foreach (Column c in _columns)
			{
				switch (c.FieldName)
				{
					case "Year_n":
						{
							this._year_n = DateTime.Now.Year.ToString();
							c.FieldCaption = this._year_n;
							break;
						}
					case "Year_n1":
						{
							this._year_n1 = DateTime.Now.AddYears(-1).Year.ToString();
							c.FieldCaption = this._year_n1;
							break;
						}
					case "Year_n2":
						{
							this._year_n2 = DateTime.Now.AddYears(-2).Year.ToString();
							c.FieldCaption = this._year_n2;
							break;
						}
					case "Year_n3":
						{
							this._year_n3 = DateTime.Now.AddYears(-3).Year.ToString();
							c.FieldCaption = this._year_n3;
							break;
						}
					case "Year_n4":
						{
							this._year_n4 = DateTime.Now.AddYears(-4).Year.ToString();
							c.FieldCaption = this._year_n4;
							break;
						}
					case "Variation_n1_n":
						{
							// Each variation caption names the older year first, matching the
							// formula (newer - older) / older used in GetValuesFromDataTable.
							c.FieldCaption = "Δ {0}-{1}".FormatWith(DateTime.Now.AddYears(-1).Year.ToString(), DateTime.Now.Year.ToString());
							break;
						}
					case "Variation_n2_n1":
						{
							c.FieldCaption = "Δ {0}-{1}".FormatWith(DateTime.Now.AddYears(-2).Year.ToString(), DateTime.Now.AddYears(-1).Year.ToString());
							break;
						}
					case "Variation_n3_n2":
						{
							c.FieldCaption = "Δ {0}-{1}".FormatWith(DateTime.Now.AddYears(-3).Year.ToString(), DateTime.Now.AddYears(-2).Year.ToString());
							break;
						}
					case "Variation_n4_n3":
						{
							c.FieldCaption = "Δ {0}-{1}".FormatWith(DateTime.Now.AddYears(-4).Year.ToString(), DateTime.Now.AddYears(-3).Year.ToString());
							break;
						}
				}
			}
		}

		/// <summary>
		/// Registers two groups: the tax choice, and a date range whose ParamHolders are referenced
		/// by the WHERE clause in GetQuery.
		/// </summary>
		void SetupParams()
		{
			_taxes = new ReportParameterList<int>
			{
				Name = "TaxIncluded",
				Description = "",
				Caption = Language.Translate(32978), //"Valores a IVA"
				ParamHolder = "@widthTaxes",
				Value = 0,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>
				{
					new KeyValuePair<int, string>(1, Language.Translate(32986)), //"Com IVA"
					new KeyValuePair<int, string>(0, Language.Translate(32987)) //"Sem IVA"
				}
			};

			_taxes.SelectionChanged += taxesTypeSelectionChanged;

			ReportParameterGroup group = new ReportParameterGroup(Language.Translate(32988)) //"Impostos"
			{
				Parameters = new List<ReportParameter>(1)
				{
					_taxes
				}
			};
			ParameterGroups.Add(group);

			// The default range runs from 1 January four years back to 31 December of this year,
			// which spans exactly the five year buckets the query sums; IsVisible is false for
			// both dates.
			_initialDate = new ReportParameter<RalnoRa.Framework.Date>
			{
				Name = "InitialDate",
				Description = Language.Translate(32989), //"Data Inicial do intervalo de tempo a considerar na listagem"
				Caption = Language.Translate(32970), //"Data Inicial",
				Value = new DateTime(DateTime.Now.AddYears(-4).Year, 01, 01).Date,
				ParamHolder = "@initialDate",
				IsVisible = false,
				Dynamic = false
			};

			_finalDate = new ReportParameter<RalnoRa.Framework.Date>
			{
				Name = "EndDate",
				Description = Language.Translate(32990), //"Data final do intervalo de tempo a considerar na listagem"
				Caption = Language.Translate(32971), //"Data Final",
				Value = new DateTime(DateTime.Now.Year, 12, 31).Date,
				ParamHolder = "@finalDate",
				IsVisible = false,
				Dynamic = false
			};

			ReportParameterGroup parameterGroupRestrictions = new ReportParameterGroup(Language.Translate(32972)) //Restrict Data
			{
				Parameters = new List<ReportParameter>(2)
				{
					_initialDate,
					_finalDate
				}
			};
			ParameterGroups.Add(parameterGroupRestrictions);
		}

		#region Event Handling

		//Taxes option changed
		void taxesTypeSelectionChanged(object sender, EventArgs e)
		{
			// Value 1 is the with-tax entry in ValueList; any other value selects net amounts.
			this._withTaxes = _taxes.Value == 1;
		}

		#endregion
		#region Report Properties

		public override string Name
		{
			get
			{
				return _title;
			}
		}

		public override IList Values
		{
			get
			{
				return _values;
			}
		}

		public override object SelectedItem
		{
			set
			{
				// A null or non-matching object resets the summary to empty but still raises the
				// notification, so listeners see the cleared summary.
				_selectedItem = value as TotalYearlyByFamilyReportData;
				if (_selectedItem != null)
				{
					_summary = new ComparisonLast5YearsSummary();

					// Entries are added oldest year first so the summary reads in chronological
					// order.
					_summary.Values.Add(new KeyValuePair<string, decimal>(_year_n4, _selectedItem.Year_n4));
					_summary.Values.Add(new KeyValuePair<string, decimal>(_year_n3, _selectedItem.Year_n3));
					_summary.Values.Add(new KeyValuePair<string, decimal>(_year_n2, _selectedItem.Year_n2));
					_summary.Values.Add(new KeyValuePair<string, decimal>(_year_n1, _selectedItem.Year_n1));
					_summary.Values.Add(new KeyValuePair<string, decimal>(_year_n, _selectedItem.Year_n));

					RaisePropertyChanged("ReportSummaryData");
				}
				else
				{
					_summary = new ComparisonLast5YearsSummary();
					RaisePropertyChanged("ReportSummaryData");
				}
			}
			get
			{
				return _selectedItem;
			}
		}

		public override void Refresh()
		{
			try
			{
				// Dates are stored in ParamValue as yyyy-MM-dd strings before the query runs; the
				// WHERE clause compares them through DATE().
				_initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
				_finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

				DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
				// A null table leaves the previous _values in place, but ReportRefreshed is still
				// raised.
				if (dataTable != null)
				{
					_values = (List<TotalYearlyByFamilyReportData>)GetValuesFromDataTable(dataTable);
				}

				if (ReportRefreshed != null)
					this.ReportRefreshed(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				// Any failure, including a query or cast error, is only logged, and
				// ReportRefreshed is not raised in that case.
				Log.Write(ex);
			}
		}

		public override Type ValuesType
		{
			get { return typeof(TotalYearlyByFamilyReportData); }
		}

		public override string ColumnGenerator
		{
			get { return "columnGeneratorStyleWithWidth"; }
		}

		public override System.Collections.ObjectModel.ObservableCollection<Column> Columns
		{
			get
			{
				return _columns;
			}
		}

		#endregion
		#region Report Methods
		/// <summary>
		/// Returns one row per ItemGroupId with five yearly sums. The buckets are keyed to the
		/// database's CURDATE year; the date parameters only limit which rows are read.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			string symbol = string.Empty;
			// Purchases negate every sum. For example, a purchase line of 100 with cashierflow 1
			// contributes -100, and one with cashierflow 2 contributes +100.
			if (this._docType == 1) symbol = "-";

			// Both choices multiply by each line's CurrencyRate; the tax flag only picks gross
			// Total or TotalNetAmount.
			string amount = _withTaxes ? " (Total * CurrencyRate)" : " (TotalNetAmount * CurrencyRate) ";

			var REP01 = new ReportQuery();
			// A line with cashierflow 1 adds its amount and one with cashierflow 2 subtracts it;
			// any other flag adds 0. A line outside a bucket's year adds 0 to that column.
			REP01.Sql = @"
			SELECT 
				db.ItemGroupId,
				db.CurrencyId,
				" + symbol + @"SUM(CASE
					WHEN
						YEAR(db.closedate) = YEAR(CURDATE()) - 4
					THEN
						CASE
							WHEN doctype.cashierflow = 1 THEN " + amount + @"
							WHEN doctype.cashierflow = 2 THEN - " + amount + @"
							ELSE 0
						END
					ELSE 0
				END) AS year_n4,
				" + symbol + @"SUM(CASE
					WHEN
						YEAR(db.closedate) = YEAR(CURDATE()) - 3
					THEN
						CASE
							WHEN doctype.cashierflow = 1 THEN " + amount + @"
							WHEN doctype.cashierflow = 2 THEN - " + amount + @"
							ELSE 0
						END
					ELSE 0
				END) AS year_n3,
				" + symbol + @"SUM(CASE
					WHEN
						YEAR(db.closedate) = YEAR(CURDATE()) - 2
					THEN
						CASE
							WHEN doctype.cashierflow = 1 THEN " + amount + @"
							WHEN doctype.cashierflow = 2 THEN - " + amount + @"
							ELSE 0
						END
					ELSE 0
				END) AS year_n2,
				" + symbol + @"SUM(CASE
					WHEN
						YEAR(db.closedate) = YEAR(CURDATE()) - 1
					THEN
						CASE
							WHEN doctype.cashierflow = 1 THEN " + amount + @"
							WHEN doctype.cashierflow = 2 THEN - " + amount + @"
							ELSE 0
						END
					ELSE 0
				END) AS year_n1,
				" + symbol + @"SUM(CASE
					WHEN
						YEAR(db.closedate) = YEAR(CURDATE())
					THEN
						CASE
							WHEN doctype.cashierflow = 1 THEN " + amount + @"
							WHEN doctype.cashierflow = 2 THEN - " + amount + @"
							ELSE 0
						END
					ELSE 0
				END) AS year_n
			FROM
				documentsBodys AS db
					INNER JOIN
				xconfigdocumentstypes AS doctype ON db.documenttypeid = doctype.id " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES;

			// Keeps only lines of the chosen document type that have a cashier flow and an item
			// group and whose close date is inside the range; the @ names are the ParamHolders of
			// the two date parameters.
			REP01.WhereClause = string.Format(" WHERE DocType.DocumentType = {0} AND DocType.CashierFlow <> 0 AND db.ItemGroupId != 0", this._docType)	//Document Type Filter
				+ " AND (DATE(CloseDate) >= DATE(" + _initialDate.ParamHolder + ")" //Dates Filter
				+ " AND  DATE(CloseDate) <= DATE(" + _finalDate.ParamHolder + "))"; //Dates Filter

			// Grouping by family alone gives one row per family.
			REP01.OtherClauses = "GROUP BY db.ItemGroupId";

			REP01.DataTableName = "TotalYearlyByFamilyReportData";
			return REP01;
		}

		public override void SetValues(IList values)
		{
			_values = (List<TotalYearlyByFamilyReportData>)values;
		}

		public override IList GetValuesFromDataTable(DataTable dataTable)
		{
			List<TotalYearlyByFamilyReportData> returnList = new List<TotalYearlyByFamilyReportData>(dataTable.Rows.Count);
			for (var i = 0; i < dataTable.Rows.Count; i++)
			{
				DataRow dataRow = dataTable.Rows[i];
				TotalYearlyByFamilyReportData data = new TotalYearlyByFamilyReportData();
				// A null column leaves the property as constructed, so a missing year is not read
				// as a value.
				if (!dataRow.IsNull("ItemGroupId"))
				{
					// Values are read through their string form, then converted.
					data.ItemGroupId = Convert.ToInt32(dataRow["ItemGroupId"].ToString());
				}
				if (!dataRow.IsNull("year_n4"))
				{
					data.Year_n4 = dataRow["year_n4"].ToString().StringToDecimal();
				}
				if (!dataRow.IsNull("year_n3"))
				{
					data.Year_n3 = dataRow["year_n3"].ToString().StringToDecimal();
				}
				if (!dataRow.IsNull("year_n2"))
				{
					data.Year_n2 = dataRow["year_n2"].ToString().StringToDecimal();
				}
				if (!dataRow.IsNull("year_n1"))
				{
					data.Year_n1 = dataRow["year_n1"].ToString().StringToDecimal();
				}
				if (!dataRow.IsNull("year_n"))
				{
					data.Year_n = dataRow["year_n"].ToString().StringToDecimal();
				}
				if (!dataRow.IsNull("CurrencyId"))
				{
					data.CurrencyId = Convert.ToInt32(dataRow["CurrencyId"].ToString());
				}
				// Each variation is the percent change from the older year to the newer one, and a
				// zero base gives 0. For example, Year_n4 = 200 and Year_n3 = 250 give (250 - 200)
				// / 200 * 100 = 25.
				if (data.Year_n4 != 0)
				{
					data.Variation_n4_n3 = ((data.Year_n3 - data.Year_n4) / data.Year_n4) * 100;
				}
				else
				{
					data.Variation_n4_n3 = 0.00M;
				}

				if (data.Year_n3 != 0)
				{
					data.Variation_n3_n2 = ((data.Year_n2 - data.Year_n3) / data.Year_n3) * 100;
				}
				else
				{
					data.Variation_n3_n2 = 0.00M;
				}

				if (data.Year_n2 != 0)
				{
					data.Variation_n2_n1 = ((data.Year_n1 - data.Year_n2) / data.Year_n2) * 100;
				}
				else
				{
					data.Variation_n2_n1 = 0.00M;
				}

				if (data.Year_n1 != 0)
				{
					data.Variation_n1_n = ((data.Year_n - data.Year_n1) / data.Year_n1) * 100;
				}
				else
				{
					data.Variation_n1_n = 0.00M;
				}

				// Takes the description and parent from the global family list; an id not found
				// there leaves ParentId as constructed.
				ItemGroupBE itemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == data.ItemGroupId);
				if (itemGroup != null)
				{
					data.ItemGroupDescription = itemGroup.Description;
					data.ItemGroup = itemGroup;
					data.ParentId = itemGroup.IdParent;
				}
				returnList.Add(data);
			}

			// Must run before the roll-up so every ancestor has a row to receive its children's
			// totals.
			AddMissingParentItems(returnList);

			// Rows are processed deepest first, so each parent adds its direct children's totals
			// after those children have absorbed their own descendants. Variations are recomputed
			// after each child; a zero base keeps the previous percentage.
			foreach (var TYRD in returnList.OrderByDescending(r => GetFamilyDepth(r, returnList)))
			{
				foreach (var TYFRD in returnList)
				{
					if (TYFRD.ParentId == TYRD.ItemGroupId)
					{
						// For example, family 1 with its own Year_n of 10 and a child 3 whose
						// Year_n is already 40 after absorbing its own child ends with 50.
						TYRD.Year_n += TYFRD.Year_n;
						TYRD.Year_n1 += TYFRD.Year_n1;
						TYRD.Year_n2 += TYFRD.Year_n2;
						TYRD.Year_n3 += TYFRD.Year_n3;
						TYRD.Year_n4 += TYFRD.Year_n4;

						if (TYRD.Year_n1 != 0)
						{
							TYRD.Variation_n1_n = ((TYRD.Year_n - TYRD.Year_n1) / TYRD.Year_n1) * 100;
						}

						if (TYRD.Year_n2 != 0)
						{
							TYRD.Variation_n2_n1 = ((TYRD.Year_n1 - TYRD.Year_n2) / TYRD.Year_n2) * 100;
						}
						if (TYRD.Year_n3 != 0)
						{
							TYRD.Variation_n3_n2 = ((TYRD.Year_n2 - TYRD.Year_n3) / TYRD.Year_n3) * 100;
						}

						if (TYRD.Year_n4 != 0)
						{
							TYRD.Variation_n4_n3 = ((TYRD.Year_n3 - TYRD.Year_n4) / TYRD.Year_n4) * 100;
						}
					}
				}
			}

			return returnList;
		}

		/// <summary>
		/// Counts parent hops that stay inside values; a parent missing from the list ends the
		/// walk, and the depth &lt; values.Count bound stops a cycle of parents from looping
		/// forever. For example, the chain 7 -&gt; 3 -&gt; 1 -&gt; 0 gives 7 a depth of 2.
		/// </summary>
		private static int GetFamilyDepth(TotalYearlyByFamilyReportData item, List<TotalYearlyByFamilyReportData> values)
		{
			int depth = 0;
			var current = item;
			while (current.ParentId != 0 && depth < values.Count)
			{
				int parentId = current.ParentId;
				current = values.FirstOrDefault(v => v.ItemGroupId == parentId);
				if (current == null)
					break;
				depth++;
			}
			return depth;
		}

		/// <summary>
		/// Adds zero-valued rows for each ancestor that the query did not return, so no parent link
		/// points to a missing row. For example, if family 7 has parent 3, 3 has parent 1 and
		/// neither 3 nor 1 was returned, rows are added for 3 and then 1.
		/// </summary>
		private void AddMissingParentItems(List<TotalYearlyByFamilyReportData> values)
		{
			var existingIds = new HashSet<int>(values.Select(v => v.ItemGroupId));
			var missingParentIds = values.Where(v => v.ParentId != 0 && !existingIds.Contains(v.ParentId)).Select(v => v.ParentId).Distinct().ToList();

			foreach (var parentId in missingParentIds)
			{
				int currentParentId = parentId;

				// existingIds grows as rows are added, so an ancestor shared by several families
				// is added once; a parent missing from the global list stops the climb.
				while (currentParentId != 0 && !existingIds.Contains(currentParentId))
				{
					var parentItemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == currentParentId);
					if (parentItemGroup == null)
					{

						break;
					}

					var additionalData = new TotalYearlyByFamilyReportData
					{
						ItemGroupId = parentItemGroup.Id,
						ItemGroup = parentItemGroup,
						ItemGroupDescription = parentItemGroup.Description,
						ParentId = parentItemGroup.IdParent,
					};

					values.Add(additionalData);
					existingIds.Add(additionalData.ItemGroupId);

					currentParentId = parentItemGroup.IdParent;
				}
			}
		}


		/// <summary>
		/// The tree links each row's ParentId to another row's ItemGroupId, which is why
		/// GetValuesFromDataTable fills ParentId and adds missing parents.
		/// </summary>
		public bool AllowTreeViewSearch { get { return true; } }
		public string KeyFieldName { get { return "ItemGroupId"; } }
		public string ParentFieldName { get { return "ParentId"; } }
		public TreeDerivationMode DerivationMode { get { return TreeDerivationMode.ParentLinked; } }

		#endregion
	}

	#region Extended Reports


	/// <summary>
	/// Report for Total by Family (Sales)
	/// </summary>
	[ClassTranslation(39395)]
	[ReportDataType(typeof(TotalYearlyByFamilyReportData))]
	public class TotalYearlyByFamilySalesReport : TotalYearlyByFamilyReport
	{
		/// <summary>
		/// FC selects the sales setup (_docType 0, sums not negated).
		/// </summary>
		public TotalYearlyByFamilySalesReport()
			: base(EntityBaseType.FC) { }

		public override string ReportGuid
		{
			get { return "170F4C38-6957-46E5-B9F7-BEB79E9FA297"; }
		}
	}



	/// <summary>
	/// Report for Total by Family (Purchases)
	/// </summary>
	[ClassTranslation(46221)]//Compras por Família
	[ReportDataType(typeof(TotalYearlyByFamilyReportData))]
	public class TotalYearlyByFamilyPurchaseReport : TotalYearlyByFamilyReport
	{
		/// <summary>
		/// CP selects the purchase setup: _docType 1 and negated sums.
		/// </summary>
		public TotalYearlyByFamilyPurchaseReport()
			: base(EntityBaseType.CP) { }

		public override string ReportGuid
		{
			get { return "67A1D551-CCBC-4D30-8586-F90765FF8C21"; }
		}
	}
	#endregion
}
