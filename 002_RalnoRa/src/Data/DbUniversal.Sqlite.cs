namespace RalnoRa.Data
{
    public partial class DbUniversal
    {
        static partial void CreateSqliteDA(string database, string extraOptions, ref ISqlDA result)
        {
            result = new SqliteDA(database, extraOptions);
        }
    }
}
