using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    public enum CashierMovementType
    {
        /// <summary>
        /// NotDefined = 0 has no display name and is the default value.
        /// </summary>
        NotDefined = 0,
        [EnumDisplayName(10155)]
        Opening = 1,

        [EnumDisplayName(10156)]
        Inlet = 2,

        [EnumDisplayName(10157)]
        Outlet = 3,

        [EnumDisplayName(10158)]
        Depletion = 4,

        [EnumDisplayName(10167)]
        sales = 5,

        [EnumDisplayName(10168)]
        Closing = 6,

        /// <summary>

        /// Other names used by the report library; the movements that match none above take numbers of their own.

        /// </summary>

        OpenState = Opening,

        OpenTerminal = Opening,

        CloseState = Closing,

        CloseTerminal = Closing,

        Entries = Inlet,

        Income = Inlet,

        Supply = Inlet,

        Withdrawal = Outlet,

        Removal = Outlet,

        Expense = Outlet,

        Sales = sales,

        ManualMovement = 7,

        Declared = 8,

        Commission = 9,

        UninterestedMoment = 10,

    }
}
