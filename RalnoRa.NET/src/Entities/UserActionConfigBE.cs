/*
 * Holds only the numeric id of one configured action.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class UserActionConfigBE
    {
        public int ActionId { get; set; }
    }
}
