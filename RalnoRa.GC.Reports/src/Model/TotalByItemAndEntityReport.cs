/*
 * Builds a report of document-line totals grouped by item and entity, for customers on sales
 * documents or suppliers on purchase documents, chosen by the base type passed in by each
 * subclass. SetupParams creates the on-screen parameters. Its selection handlers then keep the
 * date range, the tax flag and the terminal mode in step with what the user picks. Refresh turns
 * the dates into SQL text, asks GetQuery for the SQL, runs it through the report data provider and
 * maps the rows into typed items with GetValuesFromDataTable before raising ReportRefreshed.
 * GetQuery reads the fields the handlers maintain (_withTaxes, terminalFilterSelected and the date
 * values) rather than the raw list selections, so those handlers must have run for a choice to
 * take effect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Data;
using System.Globalization;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.GC.Reports.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Shared report over document lines grouped by item and entity; the constructor's base type
    /// picks entry or sales documents and the title.
    /// </summary>
    public abstract class TotalByItemAndEntityReport<T> : ReportBase where T : TotalByItemAndEntity, new()
    {
        #region Constructors

        /// <summary>
        /// Current report rows. Refresh and SetValues replace the whole list rather than editing
        /// it, and Values hands out this same instance.
        /// </summary>
        List<T> _values = new List<T>();

        /// <summary>
        /// Protected, so only the two concrete reports below can create it, each passing its own
        /// entity base type.
        /// </summary>
        protected TotalByItemAndEntityReport( EntityBaseType baseType )
        {
            // Parameters are built first. Their defaults and the seeded date range exist before
            // the document type and title are set below.
            SetupParams( baseType );

            // Grid columns come from the row type T, not from the query, so the customer and
            // supplier reports can differ in columns while sharing one SQL statement.
            _columns = Extensions.GetColumns( typeof( T ) );

            // Suppliers read entry documents, and GetQuery negates their amounts so purchases show
            // with the opposite sign to sales.
            if( baseType == EntityBaseType.Supplier )
            {
                // This value ends up in the WHERE clause as DocType.DocumentType. Client and any
                // base type other than Supplier fall to the sales branch.
                _docType = (int)EDocumentType.Purchase;
                _title = Language.Translate( 45607 );
            }
            else
            {
                _docType = (int)EDocumentType.Sales;
                _title = Language.Translate( 45606 );
            }
        }	
        
        #endregion

        #region Abstract Properties Implementation

        /// <summary>
        /// Fixed key for the column generator style used to lay out the grid; nothing here computes
        /// it.
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        #endregion

        #region Auxiliary structures to setup params

        /// <summary>
        /// One entry per known terminal, keyed by its id and labelled as id plus description in
        /// brackets; for example id 3 with description Bar gives "3 [Bar]". With no terminals the
        /// list is empty, yet _terminal still defaults to value 1.
        /// </summary>
        private List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> locations = new List<KeyValuePair<int, string>>();
            foreach( TerminalIdentification location in GlobalVars.GlobalListTerminals )
                locations.Add( new KeyValuePair<int, string>( location.Id, location.Id.ToString() + " [" + location.Description + "]" ) );
            return locations;
        }

        /// <summary>
        /// MonthNames holds 13 entries, the last empty for twelve-month calendars, so the loop
        /// stops at index 11. Index i becomes key i + 1, matching the 1 to 12 month numbers that
        /// the date handlers pass to new Date.
        /// </summary>
        private List<KeyValuePair<int, string>> populateMonthNames()
        {
            var months = new List<KeyValuePair<int, string>>();
            for( int i = 0; i <= 11; i++ )
                months.Add( new KeyValuePair<int, string>( i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[ i ] ) );
            return months;
        }

        /// <summary>
        /// Yields years + 1 entries, newest first, because the loop includes both ends. With 10 the
        /// list holds the current year and the ten before it, and its keys are the year numbers the
        /// date handlers use directly.
        /// </summary>
        private List<KeyValuePair<int, string>> populateLastXYears( int years )
        {
            var res = new List<KeyValuePair<int, string>>();
            for( int i = 0; i <= years; i++ )
                res.Add( new KeyValuePair<int, string>( DateTime.Now.Year - i, ( DateTime.Now.Year - i ).ToString() ) );
            return res;
        }

        #endregion

        #region Setup Parameters

        /// <summary>
        /// Groups are added in display order: tax and totals, dates, view by terminal, entity
        /// range, then category. Each list parameter gets its change handler wired before the
        /// seeding calls near the end.
        /// </summary>
        private void SetupParams( EntityBaseType baseType )
        {
            // The default value 0 (not included) matches the default false of _withTaxes. The two
            // stay aligned only through taxesTypeSelectionChanged.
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
                    new KeyValuePair<int, string>( 1, Language.Translate( 32986 ) ), //Sim [Taxa]Incluída
                    new KeyValuePair<int, string>( 0, Language.Translate( 32987 ) ), //Não [Taxa]Incluída
                }
            };
            // GetQuery reads _withTaxes, not _taxes.Value, so without this handler the tax choice
            // would never reach the SQL.
            _taxes.SelectionChanged += new EventHandler<EventArgs>( taxesTypeSelectionChanged );

            // Values 1, 2 and 3 stand for monthly, annual and custom. The date handlers test only
            // 1 and 2 and treat anything else as the last case.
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
                    new KeyValuePair<int, string>( 1, Language.Translate( 32980 ) ), //Mensal
                    new KeyValuePair<int, string>( 2, Language.Translate( 32981 ) ), //Anual
                    new KeyValuePair<int, string>( 3, Language.Translate( 32982 ) )  //Outro
                }
            };
            _totals.SelectionChanged += new EventHandler<EventArgs>( totalsTypeSelectionChanged );
            // Keys run 1 to 12 and the default is today's month, so the seeded monthly range is
            // the current month.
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
            // Defaults to the current year, which is the first entry of the year list.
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

            // The tax option and the totals mode share the first group.
            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 32988 ) )
            { //Imposto incluídas
                Parameters = new List<ReportParameter> { _taxes, _totals }
            } );

            // Starts as the whole current year and hidden. The seeding call below overwrites the
            // value before the report is first shown.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate( 32989 ),
                Caption = Language.Translate( 32970 ),
                Value = new Date( DateTime.Now.Year, 1, 1 ),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate( 32990 ),
                Caption = Language.Translate( 32971 ),
                Value = new Date( DateTime.Now.Year, 12, 31 ),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };
            // The two time parameters sit in no group; they reach the query only through
            // _extraParams, and Refresh sets their values again before each run.
            _initialTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@initialTime",
                ParamValue = _initialDate.Value.ToString( "HH:mm:ss" ),
                Dynamic = false
            };
            _finalTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@finalTime",
                ParamValue = _finalDate.Value.ToString( "HH:mm:ss" ),
                Dynamic = false
            };
            // A list box whose values are the terminalFilterType constants. Its handler decides
            // whether the terminal list is shown and which terminal mode GetQuery applies.
            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate( 32994 ),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>( terminalFilterType_General, Language.Translate( 32995 ) ),//geral
                    new KeyValuePair<int, string>( terminalFilterType_ByTerminal, Language.Translate( 32996 ) ),//por Dispositivo
                    new KeyValuePair<int, string>( terminalFilterType_AllTerminals, Language.Translate( 32997 ) ),//todos Dispositivos
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            _terminalFilterType.SelectionChanged += new EventHandler<EventArgs>( terminalFilterTypeSelectionChanged );
            // Shown only in the by-terminal mode, the only mode in which GetQuery binds its
            // @terminals holder into the WHERE clause.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate( 32998 ),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox,
            };

            // Passed to ExecuteQuery alongside ParameterGroups so that these holders are available
            // without being shown.
            _extraParams = new List<ReportParameter>
            {
                _initialTime,
                _finalTime
            };

            // Holds both the custom dates and the year and month pickers; the totals handler
            // toggles which of them are visible.
            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 32972 ) )
            { //Data
                Parameters = new List<ReportParameter> { _initialDate, _finalDate, _anualTotals, _monthlyTotals }
            } );

            // The terminal mode and the terminal list are laid out side by side in this group.
            _viewBy = new ReportParameterGroup( Language.Translate( 33013 ) )
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add( _terminalFilterType );
            _viewBy.Parameters.Add( _terminal );
            ParameterGroups.Add( _viewBy );

            // Seeds the date range from the default year and month before any selection event
            // fires; with the default monthly mode this covers the current month.
            anualTotalsTypeSelectionChanged( null, null );
            // With the default mode 1 this hides the terminal list and sets terminalFilterSelected
            // to general. Until this call the field is 0, a value GetQuery does not match in any
            // branch.
            terminalFilterTypeSelectionChanged( null, null );

            // The empty default start is padded to 25 '#' characters by LPAD in the WHERE clause,
            // so it sits at the bottom of the padded key range.
            _initialEntity = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate( 33019 ),
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };
            // Twenty-five 'Z' characters already fill the padded width, so LPAD leaves this
            // default upper bound unchanged.
            _finalEntity = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate( 33020 ),
                Value = new string( 'Z', 25 ),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 33021 ) )
            {// Filtros
                Parameters = new List<ReportParameter> { _initialEntity, _finalEntity }
            } );

            // Every category is listed by its id as a string, and that id is bound as @p_category
            // when a category other than "All" is chosen.
            List<KeyValuePair<string, string>> categories = (from x in new ItemCategoriesProvider().GetAll() select new KeyValuePair<string, string>( x.Id.ToString(), x.Description )).ToList();
            // "All" sits first and is matched literally in GetQuery to drop the category join; a
            // category id equal to "All" could not be selected.
            categories.Insert( 0, new KeyValuePair<string, string>( "All", Language.Translate( 33022 ) ) );

            // Defaults to "All", so by default the category join is left out of the SQL.
            _itemCategories = new ReportParameterList<string>
            {
                Name = "ItemCategories",
                Caption = Language.Translate( 39349 ) + ":",
                ValueList = categories,
                ParamHolder = "@p_category",
                Value = "All",
                Dynamic = false,
                IsVisible = categories.Count > 0
            };

            // The category list sits alone in the last group.
            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 39349 ) )
            {// Category
               Parameters = new List<ReportParameter> { _itemCategories }
            } );
        }

        /// <summary>
        /// The three cases match the terminalFilterType constants: general shows one terminal 0, by
        /// terminal filters on one terminal, all terminals groups per terminal.
        /// </summary>
        private void terminalFilterTypeSelectionChanged( object sender, EventArgs e )
        {
            switch( _terminalFilterType.Value )
            {
                case terminalFilterType_General:
                    _terminal.IsVisible = false;
                    // GetQuery reads this field, not the list value, so any other value leaves the
                    // previous choice in force.
                    terminalFilterSelected = terminalFilterType_General;
                    break;
                case terminalFilterType_ByTerminal:
                    // Only here is the terminal list shown, because this is the only mode in which
                    // GetQuery filters on a single terminal.
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;
                case terminalFilterType_AllTerminals:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A value of 1 means taxes included; any other value clears the flag.
        /// </summary>
        private void taxesTypeSelectionChanged( object sender, EventArgs e )
        {
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Hiding parameters alone does not change the query; the date range is recomputed here
        /// because only the date values reach the SQL.
        /// </summary>
        private void totalsTypeSelectionChanged( object sender, EventArgs e )
        {
            if( _totals.Value == 1 ) // Mensal
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                // Example: year 2024, month 2 gives 2024-02-01 to 2024-02-29 through DaysInMonth.
                _initialDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 1 );
                _finalDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value,
                                             Date.DaysInMonth( _anualTotals.Value, _monthlyTotals.Value ) );
            }
            else if( _totals.Value == 2 ) //Anual
            {
                // Annual mode hides the month picker and spans the whole selected year.
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                // The range is built as a DateTime and cast to Date, unlike the monthly branch,
                // which constructs Date directly.
                _initialDate.Value = (Date)new DateTime( _anualTotals.Value, 1, 1 );
                _finalDate.Value = (Date)new DateTime( _anualTotals.Value, 12, 31 );
            }
            else //Outro
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                // Custom range resets to the current calendar year rather than keeping the last
                // month or year chosen.
                _initialDate.Value = (Date)new DateTime( DateTime.Now.Year, 1, 1 );
                _finalDate.Value = (Date)new DateTime( DateTime.Now.Year, 12, 31 );
            }
        }

        /// <summary>
        /// Runs even when the month list is hidden, so changing the month while in annual mode
        /// narrows the range to that month until the mode changes again.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged( object sender, EventArgs e )
        {
            // The range always uses the currently selected year together with the new month.
            _initialDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 1 );
            _finalDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value,
                                         Date.DaysInMonth( _anualTotals.Value, _monthlyTotals.Value ) );
        }

        /// <summary>
        /// Any mode other than monthly falls to the full year, so in custom mode changing the year
        /// overwrites the user's own dates.
        /// </summary>
        private void anualTotalsTypeSelectionChanged( object sender, EventArgs e )
        {
            // Seeding in SetupParams calls this handler with null arguments, so it must not use
            // sender or e.
            if( _totals.Value == 1 ) // Mensal
            {
                _initialDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 1 );
                _finalDate.Value = new Date( _anualTotals.Value, _monthlyTotals.Value, 
                                             Date.DaysInMonth( _anualTotals.Value, _monthlyTotals.Value ) );
            }
            else //Anual
            {
                _initialDate.Value = (Date)new DateTime( _anualTotals.Value, 1, 1 );
                _finalDate.Value = (Date)new DateTime( _anualTotals.Value, 12, 31 );
            }
        }

        #endregion

        #region Interface Imlpementation

        /// <summary>
        /// Title set by the constructor, translated from the customer or supplier text id.
        /// </summary>
        public override string Name
        {
            get { return _title; }
        }

        /// <summary>
        /// Returns the live list, so callers see whatever Refresh or SetValues stored last.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Dates are turned into their SQL text here, just before the query runs, so changes made
        /// after the last selection event are still picked up.
        /// </summary>
        public override void Refresh()
        {
            // Dates are written as yyyy-MM-dd text, which the SQL wraps in DATE() for comparison
            // against each line's CloseDate.
            _initialDate.ParamValue = _initialDate.Value.ToString( "yyyy-MM-dd" );
            _finalDate.ParamValue = _finalDate.Value.ToString( "yyyy-MM-dd" );
            // The time holders take the time part of the same two dates.
            _initialTime.ParamValue = _initialDate.Value.ToString( "HH:mm:ss" );
            _finalTime.ParamValue = _finalDate.Value.ToString( "HH:mm:ss" );
            // The query text, the grouped parameters and the extra time parameters go to the
            // provider together, which fills each holder from its parameter.
            DataTable dtValues = ReportDataProvider.GetInstance().ExecuteQuery( GetQuery(), ParameterGroups, _extraParams );
            // On a null table the previous values are kept and the refresh event still fires.
            if( dtValues != null )
                _values = (List<T>)GetValuesFromDataTable( dtValues );

            // The event is raised after _values is replaced, so listeners that read Values see the
            // new rows.
            if( ReportRefreshed != null )
                ReportRefreshed( this, EventArgs.Empty );
        }

        /// <summary>
        /// Gives the element type of Values: TotalByItemAndCustomer for customers, the base row
        /// type for suppliers.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof( T ); }
        }

        /// <summary>
        /// Builds the SQL from the tax option, terminal mode and category choice; parameter holders
        /// stay as names and are bound by the data provider.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // For purchases each amount expression gets a leading "-", so for example
            // "(db.CurrencyRate * ...)" becomes "-(db.CurrencyRate * ...)". Quantity, cost and all
            // money columns then come out with the opposite sign.
            string resultSignal = string.Empty;
            if(_docType == (int)EDocumentType.Purchase )
                resultSignal = "-";

            // Net line value plus its share of the payment division discount, converted by
            // CurrencyRate and rounded to the currency's decimal places.
            string totalNetPriceString = string.Format( " {0}(db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {1}))) ", resultSignal, GlobalVars.GlobalCurrency.DecimalPlaces );
            // Without taxes the credit, debit and total columns fall back to the net amount.
            string totalAmountString = _withTaxes ? string.Format( " {0}(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {1}))) ", resultSignal, GlobalVars.GlobalCurrency.DecimalPlaces ) : totalNetPriceString;
            // The advanced flag chooses average cost over last cost for the Cost column.
            string costProperty = FlagSettingsManager.HasFlag( AdvancedFlags.CostItemOnPriceBasedOnAverageCost ) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";
            // The two CASE variants below differ in which price (retail or net) and which total
            // (with or without tax) they compare, selected by the tax option.
            string ItemDescountString = string.Empty;

            // The discount is list price times quantity minus the charged amount; the CASE brings
            // both sides to the same tax basis whether prices include tax or not.
            if( _withTaxes )
                ItemDescountString += @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    " + resultSignal + @"Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), " + GlobalVars.GlobalCurrency.DecimalPlaces + @")
                                            ELSE
                                                    " + resultSignal + @"Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), " + GlobalVars.GlobalCurrency.DecimalPlaces + @")
                                      END";
            else
                ItemDescountString += @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    " + resultSignal + @"Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), " + GlobalVars.GlobalCurrency.DecimalPlaces + @")
                                            ELSE
                                                    " + resultSignal + @"Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), " + GlobalVars.GlobalCurrency.DecimalPlaces + @")
                                      END";

            // Without taxes the payment division discount is taken off tax by dividing by 1 plus
            // the tax rate.
            string SalesTotalAmount = _withTaxes ? resultSignal + "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : resultSignal + "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";

            // The discount text has no format placeholders, so this call leaves it as it is.
            ItemDescountString = string.Format( ItemDescountString, GlobalVars.GlobalCurrency.DecimalPlaces );

            // Terminal mode 2 filters on the chosen terminal, mode 3 adds the terminal to the
            // grouping, and mode 1 reports every row as terminal 0.
            string terminalMainQuery = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + _terminal.ParamHolder : string.Empty;
            // Adding the terminal to the GROUP BY splits each item and entity pair into one row
            // per terminal.
            string terminalInnerGroup = terminalFilterSelected == terminalFilterType_AllTerminals ? ", db.terminal " : string.Empty;
            // In general mode every row reports terminal 0, so totals are not split by terminal.
            string terminalIdn = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " db.Terminal ";

            // The format arguments are positional. {3}, {4} and the other decimal place slots take
            // the currency's decimal places, {18} to {21} take totalAmountString, {23} and {24}
            // take costProperty, and {26} and {27} take totalNetPriceString. CashierFlow 1 lines
            // add and CashierFlow 2 lines subtract in each sum. The tax column subtracts the
            // amount divided by one plus the tax rate from the amount; for example 123 at a rate
            // of 23 gives 123 minus 100, which is 23. Quantity and cost count only lines passing
            // the ItemType or ParentGuid test, while the money columns sum every line.
            var query = new ReportQuery();
            // Column order is fixed: GetValuesFromDataTable reads by index, 0 item through 14
            // TotalFieldWithoutTaxes, so any column added or moved must be matched there.
            query.Sql =
                string.Format( @"Select 
                    db.ItemKeyId,
                    Items.Description as ItemDescription,
                    {0}sum(case
                            when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                            when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                            else 0.000
                        end) as Qnt,
                    sum(case
                            when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                            when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round({1} - round({2}, {3}), {4})
                            when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then {5}
                            when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round({6} - round({7}, {8}), {9})
                            when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -{10}
                            else 0.000
                        end) AS TotalDiscounts,
                    {11}sum(case
                            when DocType.CashierFlow = 1 then (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {12}))) - round(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {13})) / (1 + (db.taxvalue / 100)),{14})
                            when DocType.CashierFlow = 2 then -(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {15}))) + round(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {16})) / (1 + (db.taxvalue / 100)),{17})
                            else 0.000
                        end) as TotalTaxAmount,
                    sum(case
	                    when DocType.CashierFlow = 1 then {18}
	                    else 0.000
                    end) AS TotalCredit,
                    sum(case
	                    when DocType.CashierFlow = 2 then {19}
	                    else 0.000
                    end) AS TotalDebit,
                    sum(case
                            when DocType.CashierFlow = 1 then {20}
                            when DocType.CashierFlow = 2 then -{21}
                            else 0.000
                        end) AS Total,
                    db.ItemGroupId,
                    ItemsGroups.Description AS GroupDescription,
                    {22}sum(case
                            when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {23} * db.Quantity
                            when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {24} * -db.Quantity
                            else 0.000
                        end) as Cost,
                    db.CurrencyId,{25}, db.EntityKeyId,
                    sum(case
                            when DocType.CashierFlow = 1 then {26}
                            when DocType.CashierFlow = 2 then -{27}
                            else 0.000
                        end) AS TotalFieldWithoutTaxes
            	FROM documentsbodys as db
                        inner join
                     documentsheaders as dh ON dh.Guid = db.DocumentGuid
                        inner join 
                     items on db.ItemKeyId = items.KeyId
                    <<ITEMCATEGORIES>>
                        left join 
                     ItemsGroups ON db.ItemGroupId = ItemsGroups.Id 
            	        left join 
                     xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId {28}
                GROUP BY db.itemkeyid, db.EntityKeyId{29}
                ORDER BY db.itemkeyid, db.EntityKeyId",
             resultSignal, ItemDescountString, SalesTotalAmount, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, ItemDescountString, ItemDescountString, SalesTotalAmount, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, ItemDescountString, resultSignal, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, GlobalVars.GlobalCurrency.DecimalPlaces, totalAmountString, totalAmountString, totalAmountString, totalAmountString, resultSignal, costProperty, costProperty, terminalIdn, totalNetPriceString, totalNetPriceString, ReportQuery.WHERE_CLAUSE, terminalInnerGroup );

            // Keys are left padded to 25 characters so that entity keys of different lengths
            // compare as ranges; dates compare by day only, so the whole final day is included.
            query.WhereClause = string.Format(
                @"WHERE 
                        db.ItemKeyId <> '9000' AND 
                        DocType.DocumentType = {0} AND 
                        DocType.CashierFlow <> 0 AND 
                        items.InformativeTax = 0 AND 
                        DATE(db.CloseDate) >= DATE({1}) AND  DATE(db.CloseDate) <= DATE({2}) AND
                        LPAD(db.EntityKeyId,25,'#') >= LPAD({3},25,'#') AND LPAD(db.EntityKeyId,25,'#') <= LPAD({4},25,'#')
                        {5}", _docType, _initialDate.ParamHolder, _finalDate.ParamHolder, _initialEntity.ParamHolder, _finalEntity.ParamHolder, terminalMainQuery
            );

            // The same table name is used for both the customer and supplier reports.
            query.DataTableName = "TotalPLUReport";

            // The placeholder must be replaced in both branches or the literal marker would stay
            // in the SQL.
            if( _itemCategories.Value == "All" )
                query.Sql = query.Sql.Replace( "<<ITEMCATEGORIES>>", string.Empty );
            else
                query.Sql = query.Sql.Replace( "<<ITEMCATEGORIES>>", "INNER JOIN ItemCategoriesReference ON ItemCategoriesReference.ItemKeyId = db.ItemKeyId AND ItemCategoriesReference.ItemCategoriesId = " + _itemCategories.ParamHolder + " " );
            // The WHERE clause is returned separately, and {28} in the SQL is the marker for where
            // it goes.
            return query;
        }

        /// <summary>
        /// Built once in the constructor from the row type and never rebuilt.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Maps query rows to report rows by column index. Rows with zero net quantity are dropped.
        /// Any exception stops the read and is passed on to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable( DataTable dataTable )
        {
            // Capacity is the number of query rows. Fewer items may end up in it, because rows
            // with zero quantity are skipped.
            List<T> values = new List<T>( dataTable.Rows.Count );
            // Holds the net total used for profit; it is reset only when a row has a non-null
            // column 14.
            decimal totWithTaxes = 0.0M;
            try
            {
                for( int i = 0; i < dataTable.Rows.Count; i++ )
                {
                    DataRow currentRow = dataTable.Rows[ i ];
                    // Needs the new() constraint on T. Each query row starts from a fresh object
                    // with default zero amounts.
                    T temp = new T();

                    // Set only when T is the customer row type. Supplier rows leave it null and
                    // skip the customer-only block below.
                    TotalByItemAndCustomer specRef = null;
                    if( ( temp as TotalByItemAndCustomer ) != null )
                        specRef = temp as TotalByItemAndCustomer;

                    // Text columns are cast directly, so a non-string value in them throws and
                    // stops the whole read.
                    if( !currentRow.IsNull( 0 ) )
                        temp.ItemKeyId = (string)currentRow[ 0 ];

                    if( !currentRow.IsNull( 1 ) )
                        temp.ItemDescription = (string)currentRow[ 1 ];

                    // Numeric columns go through Convert.ToDecimal, which accepts whichever
                    // numeric type the provider returns.
                    if( !currentRow.IsNull( 2 ) )
                        temp.Quantity = Convert.ToDecimal( currentRow[ 2 ] );

                    if( !currentRow.IsNull( 3 ) )
                        temp.TotalDiscounts = Convert.ToDecimal( currentRow[ 3 ] );

                    if( !currentRow.IsNull( 4 ) )
                        temp.TotalTaxes = Convert.ToDecimal( currentRow[ 4 ] );

                    // Total is read before the quantity check because the gross amount below and
                    // SalesMargin both depend on it.
                    if( !currentRow.IsNull( 7 ) )
                        temp.Total = Convert.ToDecimal( currentRow[ 7 ] );


                    // Zero quantity means lines and returns cancelled out or only child lines were
                    // counted, so such rows are skipped.
                    if( temp.Quantity != 0.0M )
                    {
                        #region Fill Common Values

                        // Gross is the total with discounts added back; for example a total of 90
                        // with a discount of 10 gives 100.
                        temp.TotalGrossAmount = temp.Total + temp.TotalDiscounts;

                        // The group id is cast directly and must come back as a boxed int, whereas
                        // CurrencyId and Terminal go through Convert.ToInt32.
                        if( !currentRow.IsNull( 8 ) )
                            temp.GroupId = (int)currentRow[ 8 ];

                        if( !currentRow.IsNull( 9 ) )
                            temp.GroupDescription = (string)currentRow[ 9 ];

                        if( !currentRow.IsNull( 11 ) )
                            temp.CurrencyId = Convert.ToInt32( currentRow[ 11 ] );

                        if( !currentRow.IsNull( 12 ) )
                            temp.Terminal = Convert.ToInt32( currentRow[ 12 ] );

                        if( !currentRow.IsNull( 13 ) )
                            temp.EntityKeyId = (string)currentRow[ 13 ];

                        // An item or entity missing from the global dictionaries leaves Item or
                        // Entity null, and then EntityName stays unset.
                        if( GlobalVars.GlobalDictionaryItems.ContainsKey( temp.ItemKeyId ) )
                            temp.Item = GlobalVars.GlobalDictionaryItems[ temp.ItemKeyId ];

                        if( GlobalVars.GlobalDictionaryEntities.ContainsKey( temp.EntityKeyId ) )
                            temp.Entity = GlobalVars.GlobalDictionaryEntities[ temp.EntityKeyId ];

                        if( temp.Entity != null )
                            temp.EntityName = temp.Entity.Name;
                        #endregion

                        #region Fill specific Customer only Values
                        // Credit, debit, cost and margins are filled only for customer rows, since
                        // only that row type declares them.
                        if( specRef != null )
                        {

                            if( !currentRow.IsNull( 5 ) )
                                specRef.TotalCredit = Convert.ToDecimal( currentRow[ 5 ] );

                            if( !currentRow.IsNull( 6 ) )
                                specRef.TotalDebit = Convert.ToDecimal( currentRow[ 6 ] );

                            if( !currentRow.IsNull( 10 ) )
                                specRef.Cost = Convert.ToDecimal( currentRow[ 10 ] );

                            // totWithTaxes is declared outside the loop, so a null in column 14
                            // reuses the previous row's value.
                            if( !currentRow.IsNull( 14 ) )
                                totWithTaxes = Convert.ToDecimal( currentRow[ 14 ] );

                            // Example: without taxes 120, Cost 80, gives Profit 40, CostMargin 50
                            // and, with Total 160, SalesMargin 25.
                            specRef.Profit = totWithTaxes - specRef.Cost;
                            // With zero cost CostMargin keeps its default zero instead of dividing
                            // by zero.
                            if( specRef.Cost != 0.0M )
                                specRef.CostMargin = specRef.Profit / specRef.Cost * 100.0M;
                            if( specRef.Total != 0.0M )
                                specRef.SalesMargin = specRef.Profit / specRef.Total * 100.0M;
                        }
                        #endregion

                        // Only rows with a non-zero quantity reach the result, in the query's item
                        // and entity order.
                        values.Add( temp );
                    }
                }
            }
            catch( Exception )
            {
                throw;
            }

            return values;
        }

        /// <summary>
        /// The list must really be a List&lt;T&gt;; any other IList makes this cast throw.
        /// </summary>
        public override void SetValues( IList values )
        {
            _values = (List<T>)values;
        }

        /// <summary>
        /// A fixed identifier returned by both concrete reports, since the property is defined only
        /// here.
        /// </summary>
        public override string ReportGuid
        {
            get { return "44A3A27A-CC0C-4CB1-8D2F-1248E8EFBCEB"; }
        }

        #endregion

        #region Reference Value to Terminal Filter Selection

        /// <summary>
        /// These values match the terminal filter list entries and the cases in
        /// terminalFilterTypeSelectionChanged.
        /// </summary>
        const int terminalFilterType_General = 1;
        /// <summary>
        /// Must stay equal to the values offered in the terminal filter list, since the handler and
        /// GetQuery compare against these constants.
        /// </summary>
        const int terminalFilterType_ByTerminal = 2;
        const int terminalFilterType_AllTerminals = 3;

        #endregion

        #region Member Attributes

        /// <summary>
        /// Set once in the constructor and used in the WHERE clause to pick purchase or sales
        /// documents.
        /// </summary>
        int _docType;
        string _title;
        ReportParameterList<int> _taxes;
        ReportParameterList<int> _totals;
        ReportParameterList<int> _anualTotals;
        ReportParameterList<int> _monthlyTotals;
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        ReportParameter<DateTime> _initialTime;
        ReportParameter<DateTime> _finalTime;
        ReportParameterLookup<string, Entity> _initialEntity;
        ReportParameterLookup<string, Entity> _finalEntity;
        ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Terminal mode that GetQuery actually uses. It is written only by
        /// terminalFilterTypeSelectionChanged and is 0 until the seeding call sets it.
        /// </summary>
        int terminalFilterSelected;
        ReportParameterList<int> _terminal;
        ReportParameterGroup _viewBy;
        ObservableCollection<Column> _columns;
        List<ReportParameter> _extraParams;
        /// <summary>
        /// Read by GetQuery to choose the with-tax or net expressions; it changes only in
        /// taxesTypeSelectionChanged.
        /// </summary>
        bool _withTaxes;
        ReportParameterList<string> _itemCategories;
 
        #endregion
    }

    #region Customer Totals

    /// <summary>
    /// Its translation id is the same text id the constructor uses for the customer title.
    /// </summary>
    [ClassTranslation( 45606 )]
    [ReportDataType( typeof( TotalByItemAndCustomer ) )]
    public class TotalByItemAndCustomerReport : TotalByItemAndEntityReport<TotalByItemAndCustomer>
    {
        #region Constructors

        /// <summary>
        /// Client leads the constructor to sales documents and the customer title.
        /// </summary>
        public TotalByItemAndCustomerReport() : base( EntityBaseType.Client )
        {
        }

        #endregion
    }

    #endregion

    #region Supplier Totals

    /// <summary>
    /// Supplier rows use the base row type, so only the shared columns are filled for them.
    /// </summary>
    [ClassTranslation( 45607 )]
    [ReportDataType( typeof( TotalByItemAndEntity ) )]
    public class TotalByItemAndSupplierReport : TotalByItemAndEntityReport<TotalByItemAndEntity>
    {
        #region Constructors

        /// <summary>
        /// Supplier leads the constructor to purchase documents, negated amounts and the supplier
        /// title.
        /// </summary>
        public TotalByItemAndSupplierReport() : base( EntityBaseType.Supplier )
        {
        }

        #endregion
    }

    #endregion
}
