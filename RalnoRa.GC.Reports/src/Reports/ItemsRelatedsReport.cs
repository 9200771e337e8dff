/*
 * Lists, for a range of item keys, the items related to each one in one of five ways picked from a
 * combo box: composition rows, two kinds of complement, and the compositedetail table read in
 * either direction. SetupParams builds the parameters. GetQuery joins the SQL chosen by SqlQuery
 * with a key-range where clause and the extra filter from SqlOtherWhereQuery. Refresh runs that
 * query through ReportDataProvider and turns the table into ItemsRelatedsData rows. Except for
 * composition details, descriptions come from GlobalVars.GlobalDictionaryItems, so keys missing
 * there are listed without one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Reports;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public  class ItemsRelatedsReport : ReportBase
    {
        /// <summary>
        /// The selected relation kind. Its Value (0 to 4) drives the query text, the extra filter
        /// and how rows are mapped, and it is read again on every Refresh.
        /// </summary>
        private ReportParameterList<int> _itemType;
        private ReportParameterLookup<string, ItemBE> _initialItem;
        private ReportParameterLookup<string, ItemBE> _finalItem;
        private List<ItemsRelatedsData> _values = new List<ItemsRelatedsData>();
        /// <summary>
        /// Grid columns are built once from the attributes of ItemsRelatedsData and returned
        /// unchanged by Columns.
        /// </summary>
        private readonly ObservableCollection<Column> _columns = typeof(ItemsRelatedsData).GetColumns();
        /// <summary>
        /// Keys 0 to 4 are the same numbers handled by the switches in SqlQuery, SqlOtherWhereQuery
        /// and GetValuesFromDataTable, so a new key needs a case in each of them.
        /// </summary>
        private readonly List<KeyValuePair<int, string>> _detailsTypes = new List<KeyValuePair<int, string>>() { new KeyValuePair<int, string> (0, Language.Translate (43165)), new KeyValuePair<int, string>(1, Language.Translate (43166)), new KeyValuePair<int, string>(2, Language.Translate (43167)), new KeyValuePair<int, string>(3, Language.Translate (43168)), new KeyValuePair<int, string>(4, Language.Translate (37665)) };


        public ItemsRelatedsReport()
	    {
            SetupParams();
	    }

        private void SetupParams()
        {
            _itemType = new ReportParameterList<int>
            {
                Name = "itemType",
                Description = Language.Translate(31344),
                Caption = Language.Translate(31344) + ":",
                CaptionWidth = 90,
                Value = 0,
                ParamHolder = "@p_itemType",
                ValueList = _detailsTypes,
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter>
                {
                    _itemType
                }
            });

            _initialItem = new ReportParameterLookup<string, ItemBE>
            {
                Name = "InitialItem",
                Caption = Language.Translate(33073),
                Value = "",
                ParamHolder = "@initialItem",
                Dynamic = false
            };

            // The start and end bound an inclusive key range used by GetQuery's where clause. The
            // end defaults to 25 'Z' characters, so the default range reaches every key that
            // compares at or below that string.
            _finalItem = new ReportParameterLookup<string, ItemBE>
            {
                Name = "FinalItem",
                Caption = Language.Translate(33074),
                Value = new string('Z', 25),
                ParamHolder = "@finalItem",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter>
                {
                    _initialItem,
                    _finalItem
                }
            });
        }

        private bool CanExecute(CommandParameter arg)
        {
            return !LockRefreshing;
        }

        public override bool HasMenuOptions
        {
            get { return false; }
        }

        public override string Name
        {
            get { return Language.Translate(43169); }
        }

        public override System.Collections.IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemsRelatedsData); }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override void Refresh()
        {
            LockRefreshing = true;
            // GetValuesFromDataTable always builds a List<ItemsRelatedsData>, which is what makes
            // this cast hold. LockRefreshing stays true while the query runs.
            _values = (List<ItemsRelatedsData>)GetValuesFromDataTable(ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), ParameterGroups));
            SetValues(_values);
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
            LockRefreshing = false;
        }

        /// <summary>
        /// Picks the SELECT for the chosen relation and aliases its columns to KeyId, DetailKeyId,
        /// DetailDescription and DetailQuantity, the names GetValuesFromDataTable reads. Only the
        /// composition query returns DetailDescription. Any value outside 0 to 4 leaves the result
        /// null.
        /// </summary>
        private string SqlQuery()
        {
            string result = null;

            switch (_itemType.Value)
            {
                case 0:
                    result = @"SELECT
                                ItemKeyId as KeyId, 
                                CompositionKeyId as DetailKeyId,
                                Description as DetailDescription,
                                Quantity as DetailQuantity
                            FROM
                            	ItemsComposition ";
                    break;
                case 1:
                case 2:
                    result = @"SELECT
                                ItemKeyId as KeyId, 
                                ComplementKeyId as DetailKeyId,
                                Quantity as DetailQuantity
                            FROM
                            	ItemsComplements ";
                    break;
                case 3: // pertence
                    result = @"SELECT
                                ItemKeyId as KeyId, 
                                ComponentKeyId as DetailKeyId,
                                Quantity as DetailQuantity
                            FROM
                            	compositedetail ";
                    break;
                // Uses the same table as case 3 with the two key columns swapped, so each
                // component is listed with the items that contain it. GetQuery filters on
                // ComponentKeyId to match.
                case 4: // contem
                    result = @"SELECT
                                ComponentKeyId as KeyId,
                                ItemKeyId as DetailKeyId, 
                                Quantity as DetailQuantity
                            FROM
                            	compositedetail ";
                    break;
            }
            // The marker constants sit where the report query puts its where clause and then its
            // extra clauses, in that order, before the closing semicolon.
            if (result != null)
                result += ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES + ";";
            return result;
        }

        /// <summary>
        /// Cases 1 and 2 share the ItemsComplements query and are told apart here. For example,
        /// value 2 yields " and ComplementType = 2", which follows the key-range condition. The
        /// other cases add nothing.
        /// </summary>
        private string SqlOtherWhereQuery()
        {
            switch (_itemType.Value)
            {
                case 0:
                case 3:
                case 4:
                    return null;
                case 1:
                case 2:// complementos
                    return " and ComplementType = " + _itemType.Value.ToString();
            }
            return null;
        }

        public override ReportQuery GetQuery()
        {
            var result = new ReportQuery
            {
                Sql = SqlQuery(),
                OtherClauses = SqlOtherWhereQuery(),
                DataTableName = "ItemCenasTableName"
            };
            // The range applies to whichever column is aliased KeyId: ComponentKeyId for case 4
            // and ItemKeyId otherwise. For case 0 the clause reads "where ItemKeyId >=
            // @initialItem and ItemKeyId <= @finalItem".
            if(_itemType.Value == 4)
            {
                result.WhereClause = "where ComponentKeyId >= " + _initialItem.ParamHolder + " and ComponentKeyId <= " +
                _finalItem.ParamHolder;
            }
            else
            {
                result.WhereClause = "where ItemKeyId >= " + _initialItem.ParamHolder + " and ItemKeyId <= " +
                _finalItem.ParamHolder;
            }
            return result;
        }

        /// <summary>
        /// Maps each data row to one ItemsRelatedsData. A field stays at its default when its
        /// column is null.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(DataTable dt)
        {
            var result = new List<ItemsRelatedsData>();
            foreach (DataRow dr in dt.Rows)
            {
                var row = new ItemsRelatedsData();
                if (!dr.IsNull("KeyId"))
                {
                    row.KeyId = dr.Field<string>("KeyId");
                }

                // The lookup is skipped for empty keys. A key missing from the global dictionary
                // leaves Description unset instead of throwing.
                if (!string.IsNullOrEmpty(row.KeyId) && GlobalVars.GlobalDictionaryItems.ContainsKey(row.KeyId))
                {
                    row.Description = GlobalVars.GlobalDictionaryItems[row.KeyId].Description;
                }
                if (!dr.IsNull("DetailKeyId"))
                {
                    row.DetailKeyId = dr.Field<string>("DetailKeyId");
                }
                // Only the composition query returns DetailDescription, so type 0 reads it from
                // the row. Every other type has no such column and looks the detail key up in the
                // global dictionary instead.
                if(_itemType.Value == 0)
                {
                    if (!dr.IsNull("DetailDescription"))
                    {
                        row.DetailDescription = dr.Field<string>("DetailDescription");
                    }
                }
                else
                 if (!string.IsNullOrEmpty(row.DetailKeyId) && GlobalVars.GlobalDictionaryItems.ContainsKey(row.DetailKeyId))
                {
                    row.DetailDescription = GlobalVars.GlobalDictionaryItems[row.DetailKeyId].Description;
                }
                
                if (!dr.IsNull("DetailQuantity"))
                {
                    row.DetailQuantity = dr.Field<decimal>("DetailQuantity");
                }
                
                result.Add(row);
            }
            return result;
        }

        public override void SetValues(System.Collections.IList values)
        {
            
        }

    }
}
