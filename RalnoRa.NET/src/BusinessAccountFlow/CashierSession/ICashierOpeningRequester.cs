using RalnoRa.BusinessAccountFlow.Operation;

namespace RalnoRa.BusinessAccountFlow.CashierSession
{
    /// <summary>
    /// Interface para o pedido de uma operação de abertura (win the EntryOpening)
    /// </summary>
    public interface ICashierOpeningRequester
    {
        /// <summary>
        /// Pede uma abertura de caixa
        /// </summary>
        /// <param name="cashierOperationRequester">Operação de origem</param>
        /// <returns>Retorna true se a autenticação for sucedida</returns>
        bool RequestOpening(CashierAccountOperation cashierOperationRequester);
    }
}
