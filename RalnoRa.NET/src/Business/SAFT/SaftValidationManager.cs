/*
 * Runs ten checks from SaftValidationProvider over one date range and merges their result rows
 * into a single error table. Before each check it raises SaftValidationProgress with a step number
 * and a status text, and after the last check it raises it once more with a closing message. The
 * constructors chain: the parameterless one clones the current database and builds the
 * three-column table, the next sets the dates, and the third replaces the database context.
 * SaveToFile can then dump the table as plain text.
 */
using System;
using System.Data;
using System.IO;
using RalnoRa.Data;

namespace RalnoRa.Business.SAFT
{
    public class SaftValidationManager
    {
        /// <summary>
        /// Neither the counter nor _errorList is reset, so a second RunAllValidations on the same
        /// instance reports steps 11 to 20 and appends its rows to the first run's.
        /// </summary>
        int _currentProgress = 0;
        DataTable _errorList;

        DateTime _initialdate;
        DateTime _finalDate;

        /// <summary>
        /// The constructors overwrite this initial value: first with a clone, then, in the
        /// three-argument constructor, with the supplied context.
        /// </summary>
        DbUniversal _context = Db.CurrentDatabase;

        public event SaftValidationProgressEventHandler SaftValidationProgress;
        public int TotalValidations { get { return _totalValidations; } }
        /// <summary>
        /// Must equal the number of increments in RunAllValidations, currently ten, so that
        /// listeners can use it as the progress maximum.
        /// </summary>
        private int _totalValidations = 10;
        private const string CONCLUSION_MESSAGE = "Concluído";

        public SaftValidationManager()
        {
            _context = Db.CurrentDatabase.Clone();

            _errorList = new DataTable();

            DataColumn DocumentIdentifier = new DataColumn("DocumentIdentifier", typeof(string));
            DataColumn ErrorType = new DataColumn("ErrorType", typeof(string));
            DataColumn ErrorDescription = new DataColumn("ErrorDescription", typeof(string));

            _errorList.Columns.Add(DocumentIdentifier);
            _errorList.Columns.Add(ErrorType);
            _errorList.Columns.Add(ErrorDescription);
        }

        /// <summary>
        /// Only this path sets the dates; with the parameterless constructor both stay
        /// DateTime.MinValue when handed to the provider.
        /// </summary>
        public SaftValidationManager(DateTime initialDate, DateTime finalDate)
            : this()
        {
            _initialdate = initialDate;
            _finalDate = finalDate;
        }

        public SaftValidationManager(DbUniversal context, DateTime initialDate, DateTime finalDate)
            : this(initialDate, finalDate)
        {
            // This runs after the chained constructors, so the given context replaces the clone
            // made there.
            _context = context;
        }

        /// <summary>
        /// Each step increments the counter, notifies listeners and then appends the check's rows,
        /// so the status text always describes the check about to run.
        /// </summary>
        public DataTable RunAllValidations()
        {
            SaftValidationProvider svp = new SaftValidationProvider(_context, _initialdate, _finalDate);

            _currentProgress++;
            // The null check skips the call when nobody has subscribed; invoking a null event
            // would throw NullReferenceException.
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar integridade da base de dados...");

            ImportRow(svp.IntegrityCheck());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar Cabeçalhos...");

            ImportRow(svp.HeaderWithoutLines());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar Linhas...");

            ImportRow(svp.LinesWithoutHeader());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A Artigos em falta...");

            ImportRow(svp.MissingItems());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar Artigos...");


            ImportRow(svp.LinesWithoutDescription());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar Taxas...");

            ImportRow(svp.LinesWithoutMatchTax());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar Taxas...");

            ImportRow(svp.TaxesWithoutExemptionCode());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar Contribuintes...");

            ImportRow(svp.InvalidVats());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar referências...");

            ImportRow(svp.CheckSubtotalReferences());

            _currentProgress++;
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, "A verificar referências...");

            ImportRow(svp.CheckSubtotalWithoutReference());

            // No increment here, so listeners see 10 twice: once for the last check and once with
            // the conclusion message.
            if (SaftValidationProgress != null)
                SaftValidationProgress(_currentProgress, CONCLUSION_MESSAGE);

            return _errorList;
        }

        /// <summary>
        /// An empty table adds nothing, and a null table throws before anything is added.
        /// </summary>
        private void ImportRow(DataTable dt)
        {
            for (int row = 0; row < dt.Rows.Count; row++)
            {
                _errorList.ImportRow(dt.Rows[row]);
            }
        }

        /// <summary>
        /// The file is overwritten and gets no header line. Each row becomes one line of its
        /// values, each followed by a space, so values A, B and C are written as "A B C " with a
        /// trailing space. The method returns true whenever it finishes, and I/O exceptions reach
        /// the caller.
        /// </summary>
        public bool SaveToFile(DataTable _dataTable, string filePath)
        {
            using (StreamWriter writer = new StreamWriter(filePath, false))
            {
                //Write rowvalues
                for (int rowCount = 0; rowCount < _dataTable.Rows.Count; rowCount++)
                {
                    for (int i = 0; i < _dataTable.Rows[rowCount].ItemArray.Length; i++)
                    {
                        writer.Write(_dataTable.Rows[rowCount].ItemArray[i].ToString() + " ");
                    }
                    writer.WriteLine();
                }
                writer.Close();
            }
            return true;
        }

        #region EventDeleagtes
        /// <summary>
        /// Receives the current step count, from 1 to TotalValidations, and the status text for
        /// that step.
        /// </summary>
        public delegate void SaftValidationProgressEventHandler(int currentProgress, string progressStatus);
        #endregion
    }
}
