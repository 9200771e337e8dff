/*
 * Stores a layout under a Guid with a description and its serialized form as a string; this class
 * neither produces nor parses Serialization.
 */
using System;

namespace RalnoRa.Entities
{
    public class LayoutBase
    {
        private Guid _guid;
        private string _description;
        private string _serialization;

        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Serialization
        {
            get { return _serialization; }
            set { _serialization = value; }
        }
    }
}
