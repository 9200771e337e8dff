/*
 * Reports a caller-chosen Encoding from a StringWriter, whose base property otherwise reports
 * UTF-16.
 */
using System.Text;
using System.IO;

namespace RalnoRa.Utils
{
    public sealed class StringWriterWithEncoding : StringWriter
    {
        public override System.Text.Encoding Encoding { get; }

        public StringWriterWithEncoding(Encoding encoding)
        {
            this.Encoding = encoding;
        }
    }
}
