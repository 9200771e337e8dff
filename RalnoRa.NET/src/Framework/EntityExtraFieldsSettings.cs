/*
 * Holds one settable list of EntityExtraField items and nothing else; the list stays null until
 * assigned.
 */
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class EntityExtraFieldsSettings
    {
        List<EntityExtraField> _extraFields;
        public List<EntityExtraField> ExtraFields
        {
            get { return _extraFields; }
            set { _extraFields = value; }
        }
    }
}
