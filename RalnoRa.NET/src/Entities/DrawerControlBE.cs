/*
 * One drawer record of a terminal and user, keyed by Id, keeping the SessionDate alongside the
 * OsDate.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DrawerControlBE
    {
        public int Id { get; set; }
        public DateTime OsDate { get; set; }
        public DateTime SessionDate { get; set; }
        public int TerminalId { get; set; }
        public int UserId { get; set; }
    }
}
