/*
 * Checks the column list that the GetColumns extension builds by reflection from a row type's
 * property attributes: caption, width, cell template, alignment, sort mode, visibility, read-only
 * state and index. Row has one property for each combination of attributes. The two GetColumns
 * calls show which properties are taken with no flags and which with ExportOnly. A last test
 * checks that enum values which are aliases of one another all resolve to the same label.
 */
using System.ComponentModel;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    public class UtilsColumnsTests
    {
        private class Row
        {
            /// <summary>
            /// The test expects right alignment, a null CellTemplate and the attribute itself kept
            /// in CellTemplateAttribute.
            /// </summary>
            [DisplayNameLocalized("Valor")]
            [ColumnWidth(120)]
            [AmountCellTemplate]
            [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
            public decimal Amount { get; set; }

            /// <summary>
            /// Getter-only, so the column comes out read-only; DefaultNotVisible hides it while
            /// InLists keeps it in the default list.
            /// </summary>
            [DisplayNameLocalized("Código")]
            [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.DefaultNotVisible)]
            [ColumnVisibleIndex(7)]
            public string Code { get { return "A"; } }

            /// <summary>
            /// Browsable(false) keeps it out of both lists built here.
            /// </summary>
            [Browsable(false)]
            public int Hidden { get; set; }

            /// <summary>
            /// IgnoreInList drops it from the default columns, and it is the only property carrying
            /// ExportOnly, so it alone is returned when that flag is asked for.
            /// </summary>
            [BrowsableFlags(BrowsableFlagTypes.IgnoreInList | BrowsableFlagTypes.ExportOnly)]
            public string ExportedOnly { get; set; }

            /// <summary>
            /// With no caption attribute the property name is used, and TextCellTemplate yields the
            /// template key cell_text.
            /// </summary>
            [PhoneNumber]
            [TextCellTemplate(20)]
            public string Plain { get; set; }
        }

        [Fact]
        public void GetColumnsBuildsColumnsFromTheRowAttributes()
        {
            var columns = typeof(Row).GetColumns();

            // The expected order is Row's declaration order, minus Hidden and ExportedOnly.
            Assert.Equal(new[] { "Amount", "Code", "Plain" }, columns.Select(c => c.FieldName).ToArray());

            Column amount = columns[0];
            Assert.Equal("Valor", amount.FieldCaption);
            Assert.Equal(120d, amount.Width);
            Assert.IsType<AmountCellTemplateAttribute>(amount.CellTemplateAttribute);
            Assert.Null(amount.CellTemplate);
            Assert.Equal(ColumnHorizontalContentAlignment.Right, amount.HorizontalContentAlignment);
            Assert.Equal(ColumnCustomSort.ColumnCustomSortMode.Numeric, amount.CustomSortMode);
            Assert.True(amount.Visible);
            Assert.False(amount.ReadOnly);

            Column code = columns[1];
            Assert.Equal("Código", code.FieldCaption);
            Assert.False(code.Visible);
            Assert.True(code.ReadOnly);
            Assert.Equal(7, code.VisibleIndex);

            Assert.Equal("Plain", columns[2].FieldCaption);
            Assert.True(columns[2].IsPhoneNumber);
            Assert.Equal("cell_text", columns[2].CellTemplate);
            Assert.False(amount.IsPhoneNumber);
        }

        [Fact]
        public void GetColumnsWithFlagsTakesOnlyThePropertiesThatHaveThem()
        {
            var columns = typeof(Row).GetColumns(BrowsableFlagTypes.ExportOnly);

            Assert.Equal(new[] { "ExportedOnly" }, columns.Select(c => c.FieldName).ToArray());
        }

        [Fact]
        public void EnumLabelsSurviveTheOtherNamesOfAValue()
        {
            // Opening has other names (OpenState, OpenTerminal); its label is still its own.
            Assert.Equal(new EnumTypeConverter(typeof(CashierMovementType)).GetDisplayName(CashierMovementType.Opening),
                CashierMovementType.OpenTerminal.GetEnumDisplayName());
            Assert.Equal(RalnoRa.Utils.Localization.Language.Translate(10155), CashierMovementType.OpenState.GetEnumDisplayName());
        }
    }
}
