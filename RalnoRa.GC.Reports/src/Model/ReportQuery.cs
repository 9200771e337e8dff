/*
 * Builds SQL text from a template by replacing the " @WHERE " and " @OTHERS " markers with
 * WhereClause and OtherClauses; FinalQuery runs that replacement on each read.
 */
using System;

namespace RalnoRa.GC.Reports.Model
{
    [Serializable()]
    public class ReportQuery : ICloneable
    {
        public static String WHERE_CLAUSE      = " @WHERE ";
        public static String OTHER_CLAUSES     = " @OTHERS ";

        private String _sql;
        private String _finalQuery;
        private String _whereClause;
        private String _otherClauses;
        private String _dataTableName;

        public ReportQuery()
        {
            this._dataTableName = "table";
            this._sql = "";
            this._whereClause = "";
            this._otherClauses = "";
        }

        #region QUERY Properties
        public String Sql
        {
            get { return _sql; }
            set { _sql = value; }
        }

        /// <summary>
        /// Rebuilt on every read, so a value put in through the setter is lost on the next get.
        /// </summary>
        public String FinalQuery
        {
            get
            {
                _finalQuery = GetFinalQuery();
                return _finalQuery;
            }
            set
            {
                _finalQuery = value;
            }
        }

        public String WhereClause
        {
            get { return _whereClause; }
            set { _whereClause = value; }
        }

        public String OtherClauses
        {
            get
            {
                return _otherClauses;
            }
            set
            {
                _otherClauses = value;
            }
        }

        public String DataTableName
        {
            get { return _dataTableName; }
            set { _dataTableName = value; }
        }
        #endregion

        #region QUERY Methods
        private String GetFinalQuery()
        {
            // Null parts are reset to empty in the fields themselves, so a null template yields an
            // empty query.
            if (_sql == null)
                _sql = String.Empty;
            if (_whereClause == null) _whereClause = String.Empty;
            if (_otherClauses == null) _otherClauses = String.Empty;

            String query = _sql;

            // Every occurrence is replaced; an empty clause leaves just the two padding spaces.
            if (query.Contains(WHERE_CLAUSE))
                query = query.Replace(WHERE_CLAUSE, " " + _whereClause + " ");
            if (query.Contains(OTHER_CLAUSES))
                query = query.Replace(OTHER_CLAUSES, " " + _otherClauses + " ");

            return query;
        }
        #endregion
        #region ICloneable Members

        public object Clone()
        {
            // Shallow copy; the fields are immutable strings, so changing one copy does not touch
            // the other.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
