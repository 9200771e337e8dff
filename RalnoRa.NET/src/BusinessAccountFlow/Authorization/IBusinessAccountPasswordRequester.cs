using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.Authorization
{
    /// <summary>
    /// Interface para a reserva de conta de negocio, para ser usada nos pedidos de senha/ityadmin
    /// </summary>
    public interface IBusinessAccountPasswordRequester
    {
        /// <summary>
        /// Pede a senha da conta indicada
        /// </summary>
        /// <param name="businessAccount">Conta a usar para autenticação</param>
        /// <returns>Retorna true se a autenticação for sucedida</returns>
        bool RequestPassword(BusinessAccount businessAccount);
    }
}
