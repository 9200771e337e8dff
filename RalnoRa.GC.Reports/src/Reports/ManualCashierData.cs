/*
 * Describes one cashier movement row in a report grid, with attributes setting column captions,
 * widths and cell templates. Hidden raw fields back the displayed ones: MoveType sits behind
 * MoveTypeHolder, and UserId behind the link on UserName.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public class ManualCashierData
    {
        [DisplayNameLocalized(39896)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }

        [DisplayNameLocalized(38824)]
        public int Movement { get; set; }

        [DisplayNameLocalized(46408)]
        [BusinessAccountCellTemplate]
        public int CashierAccountId { get; set; }

        [DisplayNameLocalized(10310)]
        public int SessionId { get; set; }

        [DisplayNameLocalized(38827)]
        [DateCellTemplate]
        public DateTime MovementDate { get; set; }

        [DisplayNameLocalized(38828)]
        public string MovementHour { get; set; }

        /// <summary>
        /// Hidden from the grid but named by the link and sensitive-data templates on UserName,
        /// which use it to find the user.
        /// </summary>
        [Browsable(false)]
        public int UserId { get; set; }

        [DisplayNameLocalized(38829)]
        [ColumnWidth(250)]
        [EntityLinkCellTemplate(typeof(UserBE), "UserId")]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "UserId")]
        public string UserName { get; set; }

        /// <summary>
        /// The raw movement type, which is shown only through MoveTypeHolder.
        /// </summary>
        [Browsable(false)]
        public int MoveType { get; set; }

        /// <summary>
        /// A read-only caption computed on each read. A MoveType equal to one of the six listed
        /// CashierMovementType values gets that value's display name, and any other number gets the
        /// translated fallback text.
        /// </summary>
        [DisplayNameLocalized(38830)]
        [ColumnWidth(150)]
        public string MoveTypeHolder
        {
            get
            {
                string result;
                switch (MoveType)
                {
                    case (int)CashierMovementType.Removal: result = EnumExtensions.GetEnumDisplayName(CashierMovementType.Removal); break;
                    case (int)CashierMovementType.Supply: result = EnumExtensions.GetEnumDisplayName(CashierMovementType.Supply); break;
                    case (int)CashierMovementType.OpenState: result = EnumExtensions.GetEnumDisplayName(CashierMovementType.OpenState); break;
                    case (int)CashierMovementType.CloseState: result = EnumExtensions.GetEnumDisplayName(CashierMovementType.CloseState); break;
                    case (int)CashierMovementType.ManualMovement: result = EnumExtensions.GetEnumDisplayName(CashierMovementType.ManualMovement); break;
                    case (int)CashierMovementType.UninterestedMoment: result = EnumExtensions.GetEnumDisplayName(CashierMovementType.UninterestedMoment); break;
                    default: result = Language.Translate(38841); break;    // Outros
                }
                return result;
            }
        }

        [DisplayNameLocalized(14013)]
        [CurrencyNameCellTemplate]
        public int CurrencyId { get; set; }

        /// <summary>
        /// The amount's cell template takes its currency from CurrencyId, named through nameof so a
        /// rename keeps the two linked.
        /// </summary>
        [DisplayNameLocalized(38831)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal Value { get; set; }

        [DisplayNameLocalized(38832)]
        [ColumnWidth(250)]
        public string Observations { get; set; }
    }
}
