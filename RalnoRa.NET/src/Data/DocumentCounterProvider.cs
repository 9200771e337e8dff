/*
 * Reads and writes the counter rows kept for each document type and series pair. Every query
 * starts from SelectCounters and every row goes through FromRow, which adds the series state and
 * validation code that the mapper leaves out. Whether the ATSeriesState column exists is asked of
 * the database each time it matters, so reads, the active-series query and the state update all
 * work on schemas that lack the column. GetAll (with nextNumbers) and GetAllActivesForSerie raise
 * Counter by one, so their callers see the next number rather than the last one issued. Save
 * writes the row first and the state second, because the state update needs the Id that an insert
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Document counters per document type and series (table XConfigDocumentsCounters). The
    /// counter's checksum is kept in CheckSum (the column the boot's check of signed counters reads).
    /// </summary>
    public class DocumentCounterProvider
    {
        /// <summary>
        /// The query ends after the join with a trailing space, so callers append their WHERE or
        /// ORDER BY straight onto it. The state column is listed only when it exists, because
        /// naming a missing column would fail the whole query. A NULL CheckSum is read as an empty
        /// string.
        /// </summary>
        private string SelectCounters
        {
            get
            {
                return @"SELECT c.Id, c.DocumentId, c.SerieId, c.Counter, c.ExclusiveTerminal, c.ATCUD, " + (HasATSeriesState ? "c.ATSeriesState, " : "") +
                    @"IFNULL(c.CheckSum, '') AS CheckSum, t.KeyId AS DocumentTypeKeyId, t.Description AS DocumentShortDescriptionHolder, t.InvoiceType
                      FROM XConfigDocumentsCounters c
                      LEFT JOIN XConfigDocumentsTypes t ON t.Id = c.DocumentId ";
            }
        }

        /// <summary>
        /// The series communication state has its own column only in databases that keep it;
        /// without it every counter reads as Undefined.
        /// </summary>
        private bool HasATSeriesState
        {
            // Nothing is cached here, so each read of this property (and so each build of
            // SelectCounters) asks the database again.
            get { return _currentDb.ColumnExists("XConfigDocumentsCounters", "ATSeriesState"); }
        }

        /// <summary>
        /// Every command of this provider runs on this database. The parameterless constructor
        /// takes whatever Db.CurrentDatabase is at the moment the provider is built.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public DocumentCounterProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentCounterProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public XConfigDocumentsCountersBE Get(int id)
        {
            var row = _currentDb.GetDataRow(SelectCounters + "WHERE c.Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            // Null when no counter has this Id.
            return row == null ? null : FromRow(row);
        }

        /// <summary>
        /// The stored counters (Counter: the last number issued). With nextNumbers, as the counter
        /// checks read them, Counter is the next number to issue (stored + 1) and each document
        /// type and series that has none yet gets a counter too (Id 0).
        /// </summary>
        public List<XConfigDocumentsCountersBE> GetAll(bool nextNumbers)
        {
            var table = _currentDb.GetDataTable(SelectCounters + "ORDER BY c.DocumentId, c.SerieId;");
            var counters = table.Rows.Cast<DataRow>().Select(FromRow).ToList();
            if (nextNumbers)
            {
                // A stored Counter of 41 becomes 42. This runs before the missing pairs are added,
                // so those keep Counter 1 and are not raised to 2.
                counters.ForEach(x => x.Counter += 1);
                // These are the type and series pairs that already have a row. Tuples compare by
                // value, so the loop below adds only the pairs that are not in this set.
                var stored = new HashSet<Tuple<int, int>>(counters.Select(x => Tuple.Create(x.DocumentId, x.SerieId)));
                var types = _currentDb.GetDataTable("SELECT Id, KeyId, Description FROM XConfigDocumentsTypes ORDER BY Id;");
                var series = _currentDb.GetDataTable("SELECT Id FROM XConfigDocumentsSeries ORDER BY Id;");
                // Every type is crossed with every series. With 3 types, 2 series and one stored
                // counter, five counters are added, each with Id 0 and Counter 1. They are
                // appended after the stored rows, so the list is no longer ordered by DocumentId
                // as a whole.
                foreach (DataRow type in types.Rows)
                {
                    foreach (DataRow serie in series.Rows)
                    {
                        int typeId = Convert.ToInt32(type["Id"]), serieId = Convert.ToInt32(serie["Id"]);
                        if (stored.Contains(Tuple.Create(typeId, serieId)))
                            continue;
                        counters.Add(new XConfigDocumentsCountersBE
                        {
                            DocumentId = typeId,
                            SerieId = serieId,
                            Counter = 1,
                            DocumentTypeKeyId = type["KeyId"].ToString(),
                            DocumentShortDescriptionHolder = type["Description"].ToString(),
                            CheckSum = string.Empty
                        });
                    }
                }
            }
            return counters;
        }

        /// <summary>
        /// The counters of a series that are still communicated to the tax authority as active, with
        /// Counter the next number to issue (stored + 1), as finishing a series reads it.
        /// </summary>
        public List<XConfigDocumentsCountersBE> GetAllActivesForSerie(int serieId)
        {
            // Without the column no counter can be marked active, so an empty list is returned
            // instead of running a query that would fail.
            if (!HasATSeriesState)
                return new List<XConfigDocumentsCountersBE>();
            var table = _currentDb.GetDataTable(SelectCounters + "WHERE c.SerieId = @p_serieId AND c.ATSeriesState = @p_state;",
                _currentDb.CreateParameter("@p_serieId", serieId),
                _currentDb.CreateParameter("@p_state", ((char)SeriesCommunicationState.Active).ToString()));
            // The projection raises each counter once as the list is built; a stored 9 comes back
            // as 10.
            return table.Rows.Cast<DataRow>().Select(FromRow).Select(x => { x.Counter += 1; return x; }).ToList();
        }

        public void ATSeriesState(int counterId, SeriesCommunicationState state)
        {
            // Unlike the read methods, which fall back quietly, a state write on a schema without
            // the column throws.
            if (!HasATSeriesState)
                throw new InvalidOperationException("XConfigDocumentsCounters has no ATSeriesState column.");
            _currentDb.ExecuteCommand("UPDATE XConfigDocumentsCounters SET ATSeriesState = @p_state WHERE Id = @p_id;",
                _currentDb.CreateParameter("@p_state", ((char)state).ToString()),
                _currentDb.CreateParameter("@p_id", counterId));
        }

        public void Save(XConfigDocumentsCountersBE counter, bool isNew)
        {
            var parameters = new IDbDataParameter[]
            {
                _currentDb.CreateParameter("@p_documentId", counter.DocumentId),
                _currentDb.CreateParameter("@p_serieId", counter.SerieId),
                _currentDb.CreateParameter("@p_counter", counter.Counter),
                _currentDb.CreateParameter("@p_exclusiveTerminal", counter.ExclusiveTerminal),
                _currentDb.CreateParameter("@p_checkSum", counter.CheckSum ?? string.Empty),
                _currentDb.CreateParameter("@p_atcud", counter.DocumentSeriesId ?? string.Empty),
                _currentDb.CreateParameter("@p_id", counter.Id)
            };
            if (isNew)
            {
                // The insert leaves the state out; it is written afterwards, once the new Id is
                // known.
                _currentDb.ExecuteCommand(@"INSERT INTO XConfigDocumentsCounters (DocumentId, SerieId, Counter, ExclusiveTerminal, CheckSum, ATCUD)
                                            VALUES (@p_documentId, @p_serieId, @p_counter, @p_exclusiveTerminal, @p_checkSum, @p_atcud);", parameters);
                // The new row's Id is taken as the highest Id with this type and series, so when
                // several rows share the pair, the newest one is picked.
                counter.Id = Convert.ToInt32(_currentDb.ExecuteScalarCommand("SELECT Id FROM XConfigDocumentsCounters WHERE DocumentId = @p_documentId AND SerieId = @p_serieId ORDER BY Id DESC LIMIT 1;",
                    _currentDb.CreateParameter("@p_documentId", counter.DocumentId), _currentDb.CreateParameter("@p_serieId", counter.SerieId)));
            }
            else
            {
                // The update matches by Id, so it can move a counter to another type or series.
                _currentDb.ExecuteCommand(@"UPDATE XConfigDocumentsCounters SET DocumentId = @p_documentId, SerieId = @p_serieId, Counter = @p_counter,
                                            ExclusiveTerminal = @p_exclusiveTerminal, CheckSum = @p_checkSum, ATCUD = @p_atcud WHERE Id = @p_id;", parameters);
            }
            // the series' validation code (DocumentSeriesId) is kept in ATCUD, its communication state in ATSeriesState
            if (counter.ATSeriesState != 0 && HasATSeriesState)
                ATSeriesState(counter.Id, counter.ATSeriesState);
        }

        /// <summary>
        /// Sets the counter of a document type and series to its last number, checksum and date,
        /// adding the counter when the type and series have none.
        /// </summary>
        public void UpdateCounter(int type, int series, int number, string checkSum, DateTime date)
        {
            // Each command gets its own parameters.
            Func<IDbDataParameter[]> parameters = () => new IDbDataParameter[]
            {
                _currentDb.CreateParameter("@p_type", type),
                _currentDb.CreateParameter("@p_serie", series),
                _currentDb.CreateParameter("@p_counter", number),
                _currentDb.CreateParameter("@p_checkSum", checkSum ?? string.Empty),
                _currentDb.CreateParameter("@p_date", date.Date)
            };

            // A null or DBNull result means this type and series pair has no counter yet.
            object id = _currentDb.ExecuteScalarCommand(
                "SELECT Id FROM XConfigDocumentsCounters WHERE DocumentId = @p_type AND SerieId = @p_serie;",
                _currentDb.CreateParameter("@p_type", type),
                _currentDb.CreateParameter("@p_serie", series));

            if (id == null || id == DBNull.Value)
            {
                // A row added here gets no ExclusiveTerminal or ATCUD value. The date is stored
                // without its time, because the parameter is date.Date.
                _currentDb.ExecuteCommand(@"INSERT INTO XConfigDocumentsCounters (DocumentId, SerieId, Counter, CheckSum, LastIncrementDate)
                                          VALUES (@p_type, @p_serie, @p_counter, @p_checkSum, @p_date);", parameters());
            }
            else
            {
                // This update matches by type and series, not by Id, so every row of that pair is
                // changed if there is more than one.
                _currentDb.ExecuteCommand(@"UPDATE XConfigDocumentsCounters SET Counter = @p_counter, CheckSum = @p_checkSum, LastIncrementDate = @p_date
                                          WHERE DocumentId = @p_type AND SerieId = @p_serie;", parameters());
            }
        }

        public void Delete(XConfigDocumentsCountersBE counter)
        {
            // Only counter.Id is read from the entity; no other field affects the delete.
            _currentDb.ExecuteCommand("DELETE FROM XConfigDocumentsCounters WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", counter.Id));
        }

        private static XConfigDocumentsCountersBE FromRow(DataRow row)
        {
            var counter = DataRowMapper.Fill(new XConfigDocumentsCountersBE(), row);
            // The column checks let rows from queries without the state or ATCUD column pass
            // through. A NULL or empty state leaves the default value, and only the first
            // character of the stored text is used.
            if (row.Table.Columns.Contains("ATSeriesState") && !row.IsNull("ATSeriesState") && row["ATSeriesState"].ToString().Length > 0)
                counter.ATSeriesState = (SeriesCommunicationState)row["ATSeriesState"].ToString()[0];
            // ATCUD is read into DocumentSeriesId, which is the reverse of the mapping Save uses.
            if (row.Table.Columns.Contains("ATCUD") && !row.IsNull("ATCUD"))
                counter.DocumentSeriesId = row["ATCUD"].ToString();
            return counter;
        }
    }
}
