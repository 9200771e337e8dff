/*
 * Names a terminal by id, description and shop id. The parameterless constructor leaves all three
 * at their defaults, and the other constructor sets all three.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class TerminalIdentification : ExtendableObject
    {
        public string Description { get; set; }
        public int Id { get; set; }
        public int IdShop { get; set; }

        /// <summary>
        /// TerminalBE declares no constructor, so its implicit one relies on this parameterless
        /// constructor.
        /// </summary>
        public TerminalIdentification()
        {
        }

        public TerminalIdentification(int id, string description, int idShop)
        {
            this.Id = id;
            this.Description = description;
            this.IdShop = idShop;
        }
    }
}
