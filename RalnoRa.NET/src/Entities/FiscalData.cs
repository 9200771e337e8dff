/*
 * Plain data holders for exports. DocumentExportation identifies a document by number, type and
 * series and records the local time at construction. EntityExportation holds string keys and
 * starts AccountType as an empty string rather than null.
 */
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class DocumentExportation
    {
        public int Number { get; set; }
        public int DocumentTypeId { get; set; }
        public int SeriesId { get; set; }
        public System.DateTime ExportationDate { get; set; }

        public DocumentExportation()
        {
            ExportationDate = System.DateTime.Now;
        }
    }

    public class EntityExportation
    {
        public string Type { get; set; }
        public string AccountType { get; set; }
        public string XDKey { get; set; }
        public string ExportKey { get; set; }

        public EntityExportation()
        {
            AccountType = "";
        }
    }
}
