/*
 * Builds a report of item sales, quantities, costs and margins grouped by the
 * DocBodys.SaleZoneAreaObjectId value returned as Id, for a date range and a with/without taxes
 * choice. SetupParams creates the tax and date parameters, and the tax parameter's
 * SelectionChanged handler sets _withTaxes. Refresh formats both dates into ParamValue, runs
 * GetQuery through ReportDataProvider and turns the rows into one TotalItemsPerTableData per Id,
 * each holding its ItemsData lines. GetQuery reads _withTaxes and the date ParamValues when it is
 * called, so the tax choice and date formatting must happen before it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    // Translation id 45834 is also what Name returns, so the class caption and the report name
    // come from the same text.
    [ClassTranslation ( 45834 )]
    #region Attribute
    [ReportDataType ( typeof ( ItemsData ) )]
    #endregion
    public class TotalItemsPerTableReport : ReportBase
    {
        #region Fields
        /// <summary>
        /// Grid columns are generated from TotalItemsPerTableData; the constructor turns the Id
        /// column into a link to DocumentBodyBE.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Value holds the Date; Refresh copies it as a yyyy-MM-dd string into ParamValue, which
        /// GetQuery pastes into the WHERE clause.
        /// </summary>
        public ReportParameter<Date> _initialDate;
        public ReportParameter<Date> _finalDate;
        /// <summary>
        /// Starts empty, so Values returns an empty list before the first Refresh; it is replaced
        /// by Refresh or SetValues.
        /// </summary>
        List<TotalItemsPerTableData> _values = new List<TotalItemsPerTableData> ();
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        /// <summary>
        /// Starts false to match the tax parameter's default Value of 0, and changes only through
        /// taxesTypeSelectionChanged.
        /// </summary>
        private bool _withTaxes;
        private ReportParameterList<int> _taxes;
        #endregion

        #region Construtor
        public TotalItemsPerTableReport ()
            : base ()
        {
            // SetupParams runs before the columns are built, so the parameter groups exist as soon
            // as construction ends.
            SetupParams ();
            _columns = Extensions.GetColumns ( typeof ( TotalItemsPerTableData ) );
            // FirstOrDefault returns null if no column is named "Id", and the assignment would
            // then throw NullReferenceException.
            _columns.FirstOrDefault ( x => x.FieldName == "Id" ).CellTemplateAttribute = new EntityLinkCellTemplateAttribute ( typeof ( DocumentBodyBE ), null );
            // Each table row gets a detail grid of ItemsData bound to its Document list, which
            // GetValuesFromDataTable fills.
            _bindingDetailDescriptor = new ObservableCollection<DetailDescriptor> {
                new GridDetailDescriptor ( "Document", Extensions.GetColumns ( typeof (ItemsData) ), Language.Translate ( 41799 ) )
                    {
                        ModelType              = typeof ( ItemsData ),
                        UseGeneratorStyleWithWidth = true
                    }
            };

        }
        #endregion

        #region Propriedades
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// Adds the tax group first and the date group second, so ParameterGroups holds them in
        /// that order; the dates default to two months ago through today.
        /// </summary>
        private void SetupParams ()
        {
            _taxes = new ReportParameterList<int> ()
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate ( 32978 ),//TaxesType
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                    {
                        new KeyValuePair<int, string> ( 1, Language.Translate ( 32986 ) ),//Com impostos
                        new KeyValuePair<int, string> ( 0,Language.Translate ( 32987 ) )//Sem impostos
                    }
            };
            _taxes.SelectionChanged += taxesTypeSelectionChanged;
            ParameterGroups.Add ( new ReportParameterGroup ( Language.Translate ( 32988 ) ) { Parameters = new List<ReportParameter> { _taxes } });
            _initialDate = new ReportParameter<Date> ()
            {
                Name = "InitialDate",
                Description = Language.Translate ( 32989 ),
                Caption = Language.Translate ( 32970 ),
                ParamHolder = "@initialDate",
                Value = Date.Today.AddMonths ( -2 ),
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date> ()
            {
                Name = "EndDate",
                Description = Language.Translate ( 32990 ),
                Caption = Language.Translate ( 32971 ),
                ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add ( new ReportParameterGroup ( Language.Translate ( 32972 ) ) { Parameters = new List<ReportParameter> { _initialDate, _finalDate } });
        }

        /// <summary>
        /// Only a value of exactly 1 selects with taxes; 0 or any other value gives the net
        /// figures.
        /// </summary>
        private void taxesTypeSelectionChanged ( object sender, EventArgs e )
        {
            _withTaxes = _taxes.Value == 1;
        }

        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get { return _bindingDetailDescriptor; }
            set
            {
                _bindingDetailDescriptor = value;
                RaisePropertyChanged ( "BindingDetailDescriptor" );
            }
        }
        public override string Name
        {
            get { return Language.Translate ( 45834 ); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override void Refresh ()
        {
            // This must happen before GetQuery, because the WhereClause is built from ParamValue
            // and not from Value.
            _initialDate.ParamValue = _initialDate.Value.ToString ( "yyyy-MM-dd" );
            _finalDate.ParamValue = _finalDate.Value.ToString ( "yyyy-MM-dd" );
            DataTable dt = ReportDataProvider.GetInstance ().ExecuteQuery ( GetQuery (), ParameterGroups );
            // When the provider returns null, the previous _values are kept, but ReportRefreshed
            // is still raised below.
            if ( dt != null )
            {
                // The cast works because GetValuesFromDataTable always builds a
                // List<TotalItemsPerTableData>.
                _values = (List<TotalItemsPerTableData>) GetValuesFromDataTable ( dt );
            }
            if ( ReportRefreshed != null )
            {
                ReportRefreshed ( this, EventArgs.Empty );
            }
        }

        public override Type ValuesType { get { return typeof ( TotalItemsPerTableData); } }

        public override ReportQuery GetQuery ()
        {

            // Sets the number of decimal places that every SQL round() in the amount and cost
            // expressions uses.
            int decimals = GlobalVars.GlobalCurrency.DecimalPlaces;
            // With taxes, the amount is TotalAmount plus the division discount on Total. Without
            // taxes, it is TotalNetAmount plus the discount on TotalIncome. Both are scaled by
            // CurrencyRate. For example, with rate 1, TotalAmount 10, Total 10, discount 5 and 2
            // decimals, the amount is 10 + round(0.5, 2) = 10.5.
            string totalAmoumt = _withTaxes ? String.Format ( " (DocBodys.CurrencyRate * (DocBodys.TotalAmount + round(DocBodys.Total * DocBodys.PaymentDivisionDiscount / 100, {0}))) ", decimals )
                                               : String.Format ( " (DocBodys.CurrencyRate * (DocBodys.TotalNetAmount + round(DocBodys.TotalIncome * DocBodys.PaymentDivisionDiscount / 100, {0}))) ", decimals );

            // The UseAverageCost flag decides whether cost uses the average or the last cost
            // price.
            string avgcost = FlagSettingsManager.HasFlag<AdvancedFlags> ( AdvancedFlags.UseAverageCost ) ? "DocBodys.AverageCostPrice" : "DocBodys.LastCostPrice";

            // With taxes, the unit cost is grossed up by TaxValue percent and rounded. For
            // example, rate 1, cost 4 and TaxValue 23 give round(4 * 1.23, 2) = 4.92. Without
            // taxes, only the currency rate is applied.
            string costLine = _withTaxes ? String.Format ( " round(DocBodys.CurrencyRate * {0} * (1 + DocBodys.TaxValue / 100),{1}) ", avgcost, decimals ) : " DocBodys.CurrencyRate * " + avgcost + " ";
            // Same as costLine but with half the cost price. The query uses it only for child
            // lines (non-empty ParentGuid) of items whose TaxOverProfit is 1.
            string costLinePacket = _withTaxes ? String.Format ( " round(DocBodys.CurrencyRate * ({0} /2) * (1 + DocBodys.TaxValue / 100),{1}) ", avgcost, decimals ) : " DocBodys.CurrencyRate * (" + avgcost + "/2) ";

            // CashierFlow 1 adds and 2 subtracts, and any other flow gives 0. Quantity counts only
            // ItemType 15 or parentless lines, while TotalAmount counts every line. Results are
            // grouped per Id and item. The WhereClause excludes ItemKeyId '9000' and keeps
            // creation dates in the inclusive range.
            ReportQuery query = new ReportQuery {
                Sql = @"SELECT DISTINCT DocBodys.ItemKeyId, 
                         itm.Description,
                         DocBodys.SaleZoneAreaObjectId id, 
                         SUM(case
                                when DocType.CashierFlow = 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then  DocBodys.Quantity
                                when DocType.CashierFlow = 2 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then -DocBodys.Quantity
                                else 0.000
                            end) as Quantity,
                         SUM(case
                                when DocType.CashierFlow = 1 then " + totalAmoumt + @"
                                when DocType.CashierFlow = 2 then -1 * " + totalAmoumt + @"
                            else 0.000
                        end)  AS TotalAmount, 

                         SUM((case
                            when DocType.CashierFlow = 1 and it.TaxOverProfit <> 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costLine + @" * DocBodys.Quantity
                            when DocType.CashierFlow = 1 and it.TaxOverProfit = 1 and DocBodys.ParentGuid <> '00000000-0000-0000-0000-000000000000' then " + costLinePacket + @" * DocBodys.Quantity
                            when DocType.CashierFlow = 2 and it.TaxOverProfit <> 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costLine + @" * -DocBodys.Quantity
                            when DocType.CashierFlow = 2 and it.TaxOverProfit = 1 and DocBodys.ParentGuid <> '00000000-0000-0000-0000-000000000000' then " + costLinePacket + @" * -DocBodys.Quantity
                            else 0.000
                        end)) cost 

                       FROM documentsbodys DocBodys
                        LEFT JOIN Items itm ON DocBodys.ItemKeyId = itm.keyId 
                        INNER JOIN xconfigdocumentstypes DocType ON DocType.Id=DocBodys.DocumentTypeId
                        INNER JOIN items it ON DocBodys.ItemKeyId = it.KeyId
                            "+ReportQuery.WHERE_CLAUSE+@"                        
                        GROUP BY DocBodys.SaleZoneAreaObjectId, DocBodys.ItemKeyId ASC",
                WhereClause = " WHERE DocBodys.ItemKeyId <> '9000' AND DATE(DocBodys.CreationDate) BETWEEN '" + _initialDate.ParamValue + "'  AND  '" + _finalDate.ParamValue + "' ",
                DataTableName = "TotalItemsPerTableData"
            };
            return query;
        }
        #endregion

        #region Campos
        public override ObservableCollection<Column> Columns { get { return _columns; } }
        #endregion
        #region Metodos
        /// <summary>
        /// preenche os Values a partir da tabela do resultado do SQL
        /// Pois o ReportDataProvider não sabe preencher entidades de relatório
        /// </summary>
        public override IList GetValuesFromDataTable ( DataTable dataTable )
        {
            //Iniciar valores               
            Dictionary<int, TotalItemsPerTableData> _result = new Dictionary<int, TotalItemsPerTableData> ();
            // Any exception during conversion is passed on to the caller.
            try
            {
                // A null table gives an empty list instead of an exception.
                if ( dataTable == null ) return new List<TotalItemsPerTableData> ();
                
                // Each row holds one item for one Id, and rows that share an Id are merged into
                // the first entry. For example, rows (3, A), (5, B), (3, C) yield Id 3 with [A, C]
                // and Id 5 with [B].
                for ( int i = 0; i < dataTable.Rows.Count; i++ )
                {
                    DataRow dr = dataTable.Rows[i];
                    ItemsData data = new ItemsData ();
                    TotalItemsPerTableData dataMesa = new TotalItemsPerTableData ();

                    #region Identificar Mesa (Id)
                    // A row with a null Id keeps table Id 0, so its items are listed under
                    // table 0.
                    if ( !dr.IsNull ( "Id" ) )
                    {
                        // Convert.ToInt32 throws if the Id value cannot be converted, and the
                        // exception reaches the caller through the rethrow.
                        dataMesa.Id = Convert.ToInt32 ( dr["Id"] );
                    }
                    // Fill rebuilds the item from the row, replacing the ItemsData created above.
                    data = Fill ( dr );

                    dataMesa.Document = new List<ItemsData> ();
                    dataMesa.Document.Add ( data );
                    #endregion
                    #region Unicas e duplicadas Mesa

                    if ( !_result.ContainsKey ( dataMesa.Id ) )                         //Insere dados da mesa única.
                    {
                        _result.Add ( dataMesa.Id, dataMesa );
                    }
                    else // caso exista uma mesa existente, agrupa os itens referentes a todas as mesas com mesmo id.
                    {
                        _result[dataMesa.Id].Document.Add ( data );
                    }

                    #endregion
                }
            }
            catch ( Exception )
            {
                throw;
            }
            // Only the grouped entries are returned, so the count equals the number of distinct
            // Ids and not the number of rows.
            return _result.Values.ToList ();
        }

        /// <summary>
        /// Null columns leave their defaults of 0. Profit is always TotalAmount - Cost. Lookups by
        /// name such as "Cost" also match the SQL alias cost, because DataTable column names fall
        /// back to a case-insensitive match.
        /// </summary>
        private ItemsData Fill ( DataRow dr )
        {
            ItemsData entity = new ItemsData ();
            if ( dr != null )
            {
                if ( !dr.IsNull ( "ItemKeyId" ) )
                {
                    entity.ItemKeyId = dr["ItemKeyId"].ToString ();
                }
                if ( !dr.IsNull ( "Description" ) )
                {
                    entity.Description = dr["Description"].ToString ();
                }
                if ( !dr.IsNull ( "Quantity" ) )
                {
                    entity.Quantity = Convert.ToDecimal ( dr["Quantity"] );
                }
                if ( !dr.IsNull ( "TotalAmount" ) )
                {
                    entity.TotalAmount = Convert.ToDecimal ( dr["TotalAmount"] );
                }
                if ( !dr.IsNull ( "Cost" ) )
                {
                    entity.Cost = Convert.ToDecimal ( dr["Cost"] );
                }
                #region Profit(Ganhos)
                entity.Profit = entity.TotalAmount - entity.Cost;
                #endregion
                #region Limpar Nulos
                // Each margin is set only when its divisor is non-zero and otherwise keeps its
                // default. For example, TotalAmount 10 and Cost 8 give Profit 2, CostMargin 25 and
                // SalesMargin 20.
                if ( entity.Cost != 0 )
                {
                    entity.CostMargin = Math.Round ( entity.Profit / entity.Cost * 100, 2 );
                }
                if ( entity.TotalAmount != 0 )
                {
                    entity.SalesMargin = Math.Round ( entity.Profit / entity.TotalAmount * 100, 2 );
                }
                #endregion
            }
            return entity;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the list is a
        /// List&lt;TotalItemsPerTableData&gt;.
        /// </summary>
        public override void SetValues ( IList values )
        {
            _values = (List<TotalItemsPerTableData>) values;
        }

        #endregion

        public override String ReportGuid { get { return "6FB71898-93B0-40AB-822A-308C70132639"; } }
    }
}
