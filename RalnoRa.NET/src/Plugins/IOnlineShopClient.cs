using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    /// <summary>
    /// MEF exports every implementer. GetOrders has an unfiltered overload and a date-range
    /// overload, and CanSyncByDate reports date sync support. AcknowledgeOrder pairs an order with
    /// a document Guid.
    /// </summary>
    [InheritedExport(typeof(IOnlineShopClient))]
    public interface IOnlineShopClient {
        string ServiceId { get; }
        string Description { get; }

        /// <summary>
        /// Serviço necessita de mostrar ecrã de parametrização
        /// </summary>
        bool NeedsConfiguration { get; }

        /// <summary>
        /// Serviço suporta sincronizar encomendas por data
        /// </summary>
        bool CanSyncByDate { get; }

        /// <summary>
        /// Serviço suporta sincronizar items
        /// </summary>
        bool CanSyncItems { get; }

        /// <summary>
        /// Mostrar ecrã de configuração do serviço
        /// </summary>
        void ShowConfiguration(object parent);

        /// <summary>
        /// Retorna a lista de encomendas
        /// </summary>
        /// <returns></returns>
        List<OnlineShopOrder> GetOrders();

        /// <summary>
        /// List de encomendas por data
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        List<OnlineShopOrder> GetOrders(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Confirma leitura da encomenda
        /// </summary>
        /// <param name="order"></param>
        /// <param name="documentGuid"></param>
        void AcknowledgeOrder(OnlineShopOrder order, Guid documentGuid);

        /// <summary>
        /// Receives the items together with the integration settings. CanSyncItems reports whether
        /// the service supports item sync.
        /// </summary>
        void SyncItems(List<ItemBE> items, OnlineShopIntegrationSettings settings);
    }
}
