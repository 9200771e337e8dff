using RalnoRa.Entities;

namespace RalnoRa.Business
{
    /// <summary>
    /// Works out the loyalty points one points rule gives a document: CalculatePointsFor runs the
    /// rule with its parameters, GetPoints then returns the result. Rules written as scripts
    /// implement it too (PointSystemManager compiles them).
    /// </summary>
    public interface IDocumentToPointsAdapter
    {
        void CalculatePointsFor(ItemTransactionDocument document, bool allowDecimal, object[] parameters);

        decimal GetPoints();
    }
}
