/*
 * Turns an XML file into the AuditFile object graph and back with XmlSerializer. ReadSaft works in
 * two passes: it first opens the file only to read the XML declaration's encoding, then reopens it
 * with that encoding and deserializes. Errors are logged; ReadSaft returns null unless asked to
 * rethrow, and SaveSaft swallows them after logging.
 */
using RalnoRa.Utils;

namespace RalnoRa.Business.SAFT
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using RalnoRa.Entities.SAFT.SAFTPT103_01;

    public class SaftManager
    {
        public SaftManager()
        {
        }

        public AuditFile ReadSaft(string filePath, bool throwError = false)
        {
            try
            {
                // Stays UTF-8 when the file has no XML declaration.
                Encoding ianaEncoding = Encoding.UTF8;

                using (var reader = new XmlTextReader(filePath))
                {
                    // With DTDs prohibited and no resolver, no external entities are fetched, and
                    // a DOCTYPE makes Read throw, which the catch below handles.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    reader.Read();

                    // The encoding is taken only when the first node is the declaration, so a file
                    // opening with a comment or element is read as UTF-8.
                    if (reader.NodeType == XmlNodeType.XmlDeclaration)
                        ianaEncoding = reader.Encoding;

                    reader.Close();
                }

                var deserializer = new XmlSerializer(typeof(AuditFile));

                var readerSettings = new XmlReaderSettings();
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;

                // The StreamReader decodes with the declared encoding, though a byte order mark in
                // the file still takes precedence.
                using (var reader = new StreamReader(filePath, ianaEncoding))
                using (var xmlReader = XmlReader.Create(reader, readerSettings))
                    return (AuditFile)deserializer.Deserialize(xmlReader);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Callers that pass false must check for null, since every failure ends up here.
                if (throwError)
                    throw ex;
                return null;
            }
        }

        public void SaveSaft(AuditFile auditFile, string filePath)
        {
            try
            {
                AuditFile _auditFile = auditFile;
                XmlSerializer ser = new XmlSerializer(typeof(AuditFile));

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.Indent = true;
                // Lines end in CRLF whatever the platform.
                settings.NewLineChars = "\r\n";

                using (XmlWriter w = XmlWriter.Create(filePath, settings))
                {
                    ser.Serialize(w, _auditFile);
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, so the caller cannot tell the save failed, and a
                // partly written file may be left behind.
                Log.Write(ex);
            }
        }

        public bool SaftStructValidate()
        {
            return true;
        }
    }
}
