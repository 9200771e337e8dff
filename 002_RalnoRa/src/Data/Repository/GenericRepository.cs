using System.Data;
using System.Linq;
using Dapper;

namespace RalnoRa.Data.Repository
{
    /// <summary>
    /// Base of the providers that map a table to a class with Dapper: the table is named after T
    /// and keyed by Id, unless the subclass says otherwise.
    /// </summary>
    public abstract class GenericRepository<T, K>
    {
        protected GenericRepository(ISqlDA connection)
        {
            InternalSqlDA = connection;
        }

        protected ISqlDA InternalSqlDA { get; private set; }

        protected virtual string TableName
        {
            get { return typeof(T).Name; }
        }

        protected virtual string KeyField
        {
            get { return "Id"; }
        }

        /// <summary>
        /// The row with this key, or the default of T when there is none.
        /// </summary>
        public virtual T Get(K id)
        {
            string sql = "SELECT * FROM " + TableName + " WHERE " + KeyField + " = @Id";
            // Inside a transaction the shared connection must stay open.
            if (InternalSqlDA.HasActiveTransactions())
            {
                return InternalSqlDA.CurrentConnection().Query<T>(sql, new { Id = id }).FirstOrDefault();
            }
            using (IDbConnection connection = InternalSqlDA.CurrentConnection())
            {
                return connection.Query<T>(sql, new { Id = id }).FirstOrDefault();
            }
        }
    }
}
