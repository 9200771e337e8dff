using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public partial class DbUniversal
    {
        /// <summary>The lines of a table's (board's) open document, read by the data layer of this database.</summary>
        public List<DocumentBodyBE> GetAllDocumentBody(string dataTable, int boardNumber, DocumentSelectionCriteria criteria = null)
        {
            SqliteDA sqlite = _connection as SqliteDA;
            if (sqlite != null)
                return sqlite.GetAllDocumentBody(dataTable, boardNumber, criteria);
            return ((MySqlDA)_connection).GetAllDocumentBody(dataTable, boardNumber, criteria);
        }
    }
}
