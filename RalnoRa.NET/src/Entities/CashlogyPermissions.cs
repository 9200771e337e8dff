namespace RalnoRa.Entities
{
    /// <summary>
    /// Which options the cash machine's back office shows to the user who opens it.
    /// </summary>
    public class CashlogyPermissions
    {
        public bool ShowStatus { get; set; }
        public bool ShowAddChange { get; set; }
        public bool ShowAddChange1Cent { get; set; }
        public bool ShowWithdrawCash { get; set; }
        public bool ShowCollectStacker { get; set; }
        public bool ShowCompleteEmpty { get; set; }
        public bool ShowGiveChange { get; set; }
        public bool ShowCloseTill { get; set; }
        public bool ShowLog { get; set; }
        public bool ShowSetToZero { get; set; }
        public bool ShowStatistics { get; set; }
        public bool ShowMaintenance { get; set; }
    }
}
