namespace RalnoRa.Entities
{
    /// <summary>
    /// A customer's checking-account balance, split by how long it is overdue: not yet due, up to
    /// 30 days, 31 to 60, 61 to 90 and more than 90 days.
    /// </summary>
    public class EntityBalance
    {
        public decimal Unexpired { get; set; }
        public decimal Period1 { get; set; }
        public decimal Period2 { get; set; }
        public decimal Period3 { get; set; }
        public decimal Period4 { get; set; }

        public decimal Balance
        {
            get { return Unexpired + Period1 + Period2 + Period3 + Period4; }
        }
    }
}
