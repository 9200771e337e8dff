namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A kind of balance movement, with its short and full description.
    /// </summary>
    public class BalanceTypeBE
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string SmallDescription { get; set; }
    }
}
