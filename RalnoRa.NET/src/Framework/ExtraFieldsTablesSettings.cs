/*
 * Holds one settable list of ExtraFieldsTable items and nothing else; the list stays null until
 * assigned.
 */
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class ExtraFieldsTablesSettings
    {
        List<ExtraFieldsTable> _extraTables;
        public List<ExtraFieldsTable> ExtraTables
        {
            get { return _extraTables; }
            set { _extraTables = value; }
        }
    }
}
