namespace RalnoRa.Entities
{
    /// <summary>
    /// A variable the user can write as [NAME] in message texts: Value is the text itself
    /// (Static), the SQL whose first value replaces it (SqlQuery), or what the Type names.
    /// </summary>
    public class UserVarsBE
    {
        public string Name { get; set; }
        public UserVarType Type { get; set; }
        public string Value { get; set; }
    }
}
