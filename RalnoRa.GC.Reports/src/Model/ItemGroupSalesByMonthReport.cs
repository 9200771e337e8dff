/*
 * Defines a pivot report of sales per item and family by year, quarter and month. The constructor
 * builds the pivot field list: item and family on rows, family description as a filter, the
 * calendar periods on columns, and quantity and amounts as data. Refresh runs GetQuery through
 * ReportDataProvider and converts the table by column position in GetValuesFromDataTable. It
 * stores the list in _values, then raises PropertyChanged for Values and then ReportRefreshed.
 * ItemGroupSalesByMonthData is the row type, one per grouped result row, and its property names
 * match each pivot field's FieldName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Representa os dados de um relatório de famílias por mês.
    /// </summary>
    public class ItemGroupSalesByMonthData
    {
        /// <summary>
        /// Código do artigo.
        /// </summary>
        [DisplayNameLocalized(35169)]
        [EntityType(typeof(ItemBE), "ItemKeyId", isComboEditor: true)]
        public string ItemKeyId { get; set; }

        /// <summary>
        /// Descrição do artigo.
        /// </summary>
        [DisplayNameLocalized(35170)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// Identificador da família.
        /// </summary>
        public int FamilyId { get; set; }

        /// <summary>
        /// Descrição da família.
        /// </summary>
        public string FamilyDescription { get; set; }

        /// <summary>
        /// Ano.
        /// </summary>
        [DisplayNameLocalized(35171)]
        public int Year { get; set; }

        /// <summary>
        /// Trimestre.
        /// </summary>
        public int Quarter { get; set; }

        /// <summary>
        /// Mês.
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Quantidade.
        /// </summary>
        public float Quantity { get; set; }

        /// <summary>
        /// Montante (IVA incluído).
        /// </summary>
        [DisplayNameLocalized(35172)]
        public decimal Total { get; set; }

        /// <summary>
        /// Montante (IVA excluído).
        /// </summary>
        public decimal TotalNetAmount { get; set; }

        /// <summary>
        /// Valor de IVA.
        /// </summary>
        public decimal TotalTaxAmount { get; set; }
    }

    /// <summary>
    /// Relatório de famílias por mês.
    /// </summary>
    public class ItemGroupSalesByMonthReport : PivotReportBase
    {
        /// <summary>
        /// Pivot field definitions, filled once by SetFields in the constructor and returned by
        /// Fields.
        /// </summary>
        private List<PivotGridField> _fields;

        public ItemGroupSalesByMonthReport()
        {
            SetFields();
            AutoGenerate = true;
        }

        private void SetFields()
        {
            // Composite format string built from the global currency mask and shared by the three
            // amount fields. Quantity gets no CellFormat.
            var totalCellFormat = "{0:" + GlobalVars.GlobalCurrency.MaskCurrency(false, true) + "}";
            // Each FieldName must equal a property of ItemGroupSalesByMonthData. Area places the
            // field in the grid: rows for item and family, filter for family description, columns
            // for Year, Quarter and Month, and data for the sums.
            _fields = new List<PivotGridField>()
            {
                new PivotGridField()
                {
                    Name = "_ItemKeyId",
                    Caption = Language.Translate(31589),
                    FieldName = "ItemKeyId",
                    Area = PivotFieldArea.RowArea
                 },
                new PivotGridField()
                {
                    Name = "_ItemDescription",
                    Caption = Language.Translate(31591),
                    FieldName = "ItemDescription",
                    Area = PivotFieldArea.RowArea
                },
                new PivotGridField()
                {
                    Name = "_FamilyId",
                    Caption = Language.Translate(31600),
                    FieldName = "FamilyId",
                    Area = PivotFieldArea.RowArea
                },
                new PivotGridField()
                {
                    Name = "_FamilyDescription",
                    Caption = Language.Translate(31601),
                    FieldName = "FamilyDescription",
                    Area = PivotFieldArea.FilterArea
                },
                new PivotGridField()
                {
                    Name = "_Year",
                    Caption = Language.Translate(31592),
                    FieldName = "Year",
                    Area = PivotFieldArea.ColumnArea
                },
                new PivotGridField()
                {
                    Name = "_Quarter",
                    Caption = Language.Translate(31593),
                    FieldName = "Quarter",
                    Area = PivotFieldArea.ColumnArea
                },
                new PivotGridField()
                {
                    Name = "_Month",
                    Caption = Language.Translate(31594),
                    FieldName = "Month",
                    Area = PivotFieldArea.ColumnArea
                },
                new PivotGridField()
                {
                    Name = "_Quantity",
                    Caption = Language.Translate(31595),
                    FieldName = "Quantity",
                    Area = PivotFieldArea.DataArea
                },
                new PivotGridField()
                {
                    Name = "_Total",
                    Caption = Language.Translate(31596),
                    FieldName = "Total",
                    Area = PivotFieldArea.DataArea,
                    CellFormat = totalCellFormat
                },
                new PivotGridField()
                {
                    Name = "_TotalNetAmount",
                    Caption = Language.Translate(31597),
                    FieldName = "TotalNetAmount",
                    Area = PivotFieldArea.DataArea,
                    CellFormat = totalCellFormat
                },
                new PivotGridField()
                {
                    Name = "_TotalTaxAmount",
                    Caption = Language.Translate(31598),
                    FieldName = "TotalTaxAmount",
                    Area = PivotFieldArea.DataArea,
                    CellFormat = totalCellFormat
                }
            };
        }

        public override List<PivotGridField> Fields
        {
            get
            {
                return _fields;
            }
        }

        public override string Name
        {
            get
            {
                return Language.Translate(32964);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Current rows. The list starts empty and is replaced by Refresh or SetValues.
        /// </summary>
        private List<ItemGroupSalesByMonthData> _values = new List<ItemGroupSalesByMonthData>();

        public override Type ValuesType
        {
            get
            {
                return typeof(ItemGroupSalesByMonthData);
            }
        }

        /// <summary>
        /// Returns null; this report describes its layout through Fields.
        /// </summary>
        public override System.Collections.ObjectModel.ObservableCollection<Column> Columns
        {
            get
            {
                return null;
            }
        }

       
        /// <summary>
        /// Runs the query without parameter groups. A null table keeps the previous rows, but
        /// PropertyChanged for Values and ReportRefreshed are still raised, in that order.
        /// </summary>
        public override void Refresh()
        {
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

            if (data != null)
            {
                _values = (List<ItemGroupSalesByMonthData>)GetValuesFromDataTable(data);
            }

            RaisePropertyChanged("Values");

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each line's quantity and amounts count positive for CashierFlow 1, negative for
        /// CashierFlow 2 and zero otherwise. Values are rounded to 3 decimals for quantity and 2
        /// for amounts before summing. For example, 2 units on a flow-1 document and 0.5 on a
        /// flow-2 document in the same group sum to 1.5. Quarter is the ceiling of the month
        /// divided by three. The GROUP BY also uses EntityKeyId, which is not selected, so one item
        /// and month can yield several rows, one per entity.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The base WhereClause admits only document types with DocumentType 0 and a non-zero
            // CashierFlow. ReportQuery.WHERE_CLAUSE sits in Sql between the joins and GROUP BY.
            // The LEFT JOIN to ItemsGroups keeps lines with no family, whose FamilyId and
            // FamilyDescription come back NULL.
            return new ReportQuery()
            {
                Sql = "SELECT DocBodys.ItemKeyId AS ItemKeyId,        DocBodys.ItemDescription AS ItemDescription,        family.Id As FamilyId,        family.Description As FamilyDescription,        year(DocBodys.closeDate) AS year,        ceiling(Month(closeDate)/3) AS quarter,        month(DocBodys.closeDate) AS month,        Sum( CASE              WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.Quantity,3) )              WHEN Doctype.CashierFlow = 2 THEN( ( -1 )  * Round( DocBodys.Quantity,3)  )              ELSE 0        END )  AS Quantity,        Sum( CASE              WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalAmount,2) )              WHEN Doctype.CashierFlow = 2 THEN( ( -1 )  * Round(DocBodys.TotalAmount,2)  )              ELSE 0        END )  AS Total,        Sum( CASE              WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalNetAmount,2) )              WHEN Doctype.CashierFlow = 2 THEN( ( -1 )  * Round(DocBodys.TotalNetAmount,2)  )              ELSE 0        END )  AS TotalNetAmount,        Sum( CASE              WHEN Doctype.CashierFlow = 1 THEN( Round(DocBodys.TotalTaxAmount,2) )              WHEN Doctype.CashierFlow = 2 THEN( ( -1 )  * Round(DocBodys.TotalTaxAmount,2)  )              ELSE 0        END )  AS TotalTaxAmount FROM DocumentsBodys AS DocBodys    LEFT JOIN ItemsGroups AS family        ON family.Id = DocBodys.ItemGroupId    LEFT JOIN xconfigdocumentstypes AS docType        ON DocBodys.documenttypeid = doctype.id " + ReportQuery.WHERE_CLAUSE +
                "GROUP BY EntityKeyId, ItemKeyId, FamilyId, FamilyDescription, year(DocBodys.closeDate), ceiling(Month(closeDate)/3), month(DocBodys.closeDate);",
                WhereClause = "WHERE docType.DocumentType=0 AND Doctype.CashierFlow<>0 ",
                DataTableName = "ItemGroupSalesByMonth"
            };
        }

        /// <summary>
        /// Reads columns by position, so indexes 0 to 10 must follow the SELECT list: item key,
        /// description, family id, family description, year, quarter, month, quantity, total, net,
        /// tax. A NULL cell leaves the property at its default.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var result = new List<ItemGroupSalesByMonthData>(data.Rows.Count);

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];
                    var temp = new ItemGroupSalesByMonthData();
                    if (!row.IsNull(0))
                    {
                        temp.ItemKeyId = (string)row[0];
                    }

                    if (!row.IsNull(1))
                    {
                        temp.ItemDescription = (string)row[1];
                    }

                    // These direct casts need the provider to box each column as exactly int,
                    // string or decimal. Any other type throws InvalidCastException, which ends
                    // the whole conversion.
                    if (!row.IsNull(2))
                    {
                        temp.FamilyId = (int)row[2];
                    }

                    if (!row.IsNull(3))
                    {
                        temp.FamilyDescription = (string)row[3];
                    }

                    if (!row.IsNull(4))
                    {
                        temp.Year = (int)row[4];
                    }

                    if (!row.IsNull(5))
                    {
                        temp.Quarter = (int)row[5];
                    }

                    if (!row.IsNull(6))
                    {
                        temp.Month = (int)row[6];
                    }

                    // Quantity goes through its text and float.TryParse, so any numeric column
                    // type is accepted. Text that does not parse leaves 0.
                    if (!row.IsNull(7))
                    {
                        float tempValue;
                        if (float.TryParse(row[7].ToString(), out tempValue))
                        {
                            temp.Quantity = tempValue;
                        }
                    }

                    if (!row.IsNull(8))
                    {
                        temp.Total = (decimal)row[8];
                    }

                    if (!row.IsNull(9))
                    {
                        temp.TotalNetAmount = (decimal)row[9];
                    }

                    if (!row.IsNull(10))
                    {
                        temp.TotalTaxAmount = (decimal)row[10];
                    }

                    result.Add(temp);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and thrown again, so no partial list reaches Refresh.
                Log.Write(e);
                throw e;
            }

            return result;
        }

        /// <summary>
        /// values must be a List&lt;ItemGroupSalesByMonthData&gt;, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemGroupSalesByMonthData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                return "F85B41F2-DB25-4B47-B1BF-9278E9E84345";
            }
        }
    }
}
