using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.CashierSession
{
    /// <summary>
    /// Interface para a abertura de uma sessão de caixa
    /// </summary>
    public interface ICashierSessionInitiator
    {
        /// <summary>
        /// Inicializa a sessão de caixa
        /// </summary>
        /// <param name="openingCashierAccountOperation">Conta de caixa a usar para autenticação</param>
        /// <returns>Retorna true se a abertura for sucedida</returns>
        FunctionResponse InitiateCashierSession(CashierAccountOpeningOperation openingCashierAccountOperation);
    }
}
