using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Plugins {
    /// <summary>
    /// Entity and SubEntity are the values used in the database. The three GetPayments overloads
    /// narrow step by step: all payments, then a date range, then a date range plus reference and
    /// amount. CanSyncByDate reports support for date sync, and IsValid reports whether the
    /// references are configured.
    /// </summary>
    public interface IMBReferenceService {
        string ServiceId { get; }

        string Description { get; }


        /// <summary>
        /// Entidade (usada na BD)
        /// </summary>
        string Entity { get; }

        /// <summary>
        /// Sub-Entidade usada na BD
        /// </summary>
        string SubEntity { get; }

        /// <summary>
        /// Referências estão corretamente configuradas e prontas a funcionar?
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Serviço necessita de mostrar ecrã de parametrização
        /// </summary>
        bool NeedsConfiguration { get; }

        /// <summary>
        /// Serviço gera referências de Multibanco
        /// </summary>
        bool ServiceGeneratesReferences { get; }

        /// <summary>
        /// Serviço suporta sincronizar pagamentos por data
        /// </summary>
        bool CanSyncByDate { get; }

        /// <summary>
        /// Mostrar ecrã de configuração do serviço
        /// </summary>
        void ShowConfiguration(object parent);

        /// <summary>
        /// Preenche os dados necessários para uma referência
        /// </summary>
        /// <param name="reference"></param>
        void FillReferenceData(MBReference reference, DateTime expirationDate);

        /// <summary>
        /// Retorna a lista de pagamentos
        /// </summary>
        /// <returns></returns>
        List<MBReference> GetPayments();

        /// <summary>
        /// List de pagamentos por data
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        List<MBReference> GetPayments(DateTime start, DateTime end);

        /// <summary>
        /// Lista de pagamentos filtrado
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="reference"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        List<MBReference> GetPayments(DateTime start, DateTime end, string reference, decimal amount);

        /// <summary>
        /// Confirma leitura da referência
        /// </summary>
        /// <param name="reference"></param>
        void AcknowledgeReference(MBReference reference);
    }
}
