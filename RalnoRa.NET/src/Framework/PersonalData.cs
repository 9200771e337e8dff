/*
 * Holds a list of named text values and can render them as plain text, one field per line.
 */
using System.Text;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public class PersonalDataFile
    {
        public List<PersonalDataField> Fields { get; set; }

        public PersonalDataFile()
        {
            this.Fields = new List<PersonalDataField>();
        }

        public override string ToString()
        {
            if(this.Fields == null || this.Fields.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            for(int i = 0; i < this.Fields.Count; i++)
            {
                // Each field becomes "Name: Value" plus a line feed; two fields give two lines
                // with a trailing newline, and a null Name or Value prints as empty.
                sb.AppendFormat("{0}: {1}\n", this.Fields[i].Name, this.Fields[i].Value);
            }
            return sb.ToString();
        }
    }

    public class PersonalDataField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
