using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Which serial numbers a document line moved (table ItemSerialNumberDetail: DocumentGuid,
    /// DetailGuid, SerialNumberGuid, SerialNumberType).
    /// </summary>
    public class ItemSerialNumberDetailProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemSerialNumberDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemSerialNumberDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Links a serial number to a document line; a link already there is written again.
        /// </summary>
        public void Save(Guid documentGuid, Guid detailGuid, Guid serialNumberGuid, int serialNumberType)
        {
            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", detailGuid.ToString()),
                _currentDb.CreateParameter("@p_serialNumberGuid", serialNumberGuid.ToString()),
                _currentDb.CreateParameter("@p_serialNumberType", serialNumberType)
            };

            _currentDb.ExecuteCommand(@"REPLACE INTO ItemSerialNumberDetail (DocumentGuid, DetailGuid, SerialNumberGuid, SerialNumberType)
                                        VALUES (@p_documentGuid, @p_detailGuid, @p_serialNumberGuid, @p_serialNumberType);", parameters);
        }

        /// <summary>
        /// The serial numbers linked to a document line.
        /// </summary>
        public List<Guid> GetSerialNumberGuids(Guid detailGuid)
        {
            List<Guid> guids = new List<Guid>();
            DataTable dt = _currentDb.GetDataTable("SELECT SerialNumberGuid FROM ItemSerialNumberDetail WHERE DetailGuid = @p_detailGuid;",
                _currentDb.CreateParameter("@p_detailGuid", detailGuid.ToString()));

            foreach (DataRow row in dt.Rows)
            {
                Guid guid;
                if (Guid.TryParse(row["SerialNumberGuid"].ToString(), out guid))
                    guids.Add(guid);
            }

            return guids;
        }

        /// <summary>
        /// Removes every link of the document's lines.
        /// </summary>
        public int DeleteFromDocument(Guid documentGuid)
        {
            return _currentDb.ExecuteCommand("DELETE FROM ItemSerialNumberDetail WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }
    }
}
