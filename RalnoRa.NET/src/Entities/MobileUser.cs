using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// An employee as the handheld sees it; Image is the picture as base64 JPEG.
    /// </summary>
    public class MobileUser
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public bool IsSupervisor { get; set; }
        public bool CanCloseAccount { get; set; }
        public bool CanMakeDiscounts { get; set; }
        public bool CanTransfer { get; set; }
        public bool CanMakePartialPayments { get; set; }
        public string Image { get; set; }
    }
}
