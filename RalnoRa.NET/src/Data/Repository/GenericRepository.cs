using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dapper;

namespace RalnoRa.Data.Repository
{
    /// <summary>
    /// Base of the providers that map a table to a class with Dapper: the table is named after T
    /// and keyed by Id, unless the subclass says otherwise.
    /// </summary>
    public abstract class GenericRepository<T, K> : IEntityProvider<T, K>
    {
        /// <summary>
        /// Guids are kept as text in the tables, so Dapper reads and writes them through
        /// DapperGuidTypeHandler instead of its own Guid mapping.
        /// </summary>
        static GenericRepository()
        {
            SqlMapper.RemoveTypeMap(typeof(Guid));
            SqlMapper.RemoveTypeMap(typeof(Guid?));
            SqlMapper.AddTypeHandler(new RalnoRa.Data.Dapper.DapperGuidTypeHandler());
        }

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

        public virtual List<T> GetAll()
        {
            string sql = "SELECT * FROM " + TableName;
            if (InternalSqlDA.HasActiveTransactions())
            {
                return InternalSqlDA.CurrentConnection().Query<T>(sql).ToList();
            }
            using (IDbConnection connection = InternalSqlDA.CurrentConnection())
            {
                return connection.Query<T>(sql).ToList();
            }
        }

        /// <summary>
        /// Inserts (isNew) or updates, by KeyField, the row of the entity: every public property of
        /// T that is a column of the table is written.
        /// </summary>
        public virtual bool Save(T entity, bool isNew)
        {
            List<PropertyInfo> columns = GetColumnProperties();
            List<IDbDataParameter> parameters = columns.Select(p => (IDbDataParameter)InternalSqlDA.CreateParameter("@p_" + p.Name, ToDbValue(p.GetValue(entity)))).ToList();
            string sql;
            if (isNew)
            {
                sql = "INSERT INTO " + TableName + " (" + string.Join(", ", columns.Select(p => p.Name)) + ") VALUES ("
                    + string.Join(", ", columns.Select(p => "@p_" + p.Name)) + ")";
            }
            else
            {
                PropertyInfo key = columns.First(p => p.Name.Equals(KeyField, StringComparison.OrdinalIgnoreCase));
                sql = "UPDATE " + TableName + " SET " + string.Join(", ", columns.Where(p => p != key).Select(p => p.Name + " = @p_" + p.Name))
                    + " WHERE " + KeyField + " = @p_" + key.Name;
            }
            return InternalSqlDA.ExecuteCommand(sql, parameters.ToArray()) > 0;
        }

        public virtual bool Delete(T entity)
        {
            PropertyInfo key = typeof(T).GetProperty(KeyField);
            string sql = "DELETE FROM " + TableName + " WHERE " + KeyField + " = @p_key";
            return InternalSqlDA.ExecuteCommand(sql, new IDbDataParameter[] { InternalSqlDA.CreateParameter("@p_key", ToDbValue(key.GetValue(entity))) }) > 0;
        }

        private List<PropertyInfo> GetColumnProperties()
        {
            DataTable schema = InternalSqlDA.GetDataTable("SELECT * FROM " + TableName + " WHERE 1 = 0");
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && schema.Columns.Contains(p.Name))
                .ToList();
        }

        /// <summary>
        /// A Guid is stored as its text, an enum as its number, and an unset DateTime as NULL.
        /// </summary>
        private static object ToDbValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is Guid)
                return value.ToString();
            if (value is Enum)
                return Convert.ToInt32(value);
            if (value is DateTime && (DateTime)value == default(DateTime))
                return DBNull.Value;
            return value;
        }
    }
}
