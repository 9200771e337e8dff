namespace RalnoRa.Utils
{
    /// <summary>
    /// How a tree view finds the children of a row: Selfreference links rows of one flat list by
    /// KeyFieldName/ParentFieldName (ParentLinked is the same mode), ParentChild takes each row's
    /// children from the row itself.
    /// </summary>
    public enum TreeDerivationMode
    {
        Selfreference = 0,
        ParentChild = 1,
        ParentLinked = Selfreference,
    }
}
