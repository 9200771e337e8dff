namespace RalnoRa.Entities
{
    /// <summary>
    /// A variable of a printing script: the layout's "[$NAME]" is replaced by its value.
    /// </summary>
    public class PrinterVars
    {
        public PrinterVars(string varName, string varValue)
        {
            VarName = varName;
            VarValue = varValue;
        }

        public string VarName { get; set; }
        public string VarValue { get; set; }
    }
}
