namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A table (board) of the restaurant layout.
    /// </summary>
    public class XBoardsBD
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
