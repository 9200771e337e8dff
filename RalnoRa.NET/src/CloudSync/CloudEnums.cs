using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Implicit values from zero; inserting a member shifts every later value that may already be
    /// persisted.
    /// </summary>
    public enum CloudSyncServiceCategory
    {
        [EnumDisplayName(37204)]// Todos:Entidades
        Entities,
        [EnumDisplayName(46391)]//Processamentos:Saldos Acumulados
        Accumulated,
        [EnumDisplayName(46392)]//Processamentos:Login
        Login,
        [EnumDisplayName(46393)]//Processamentos:Envio de SAFT
        UploadSaft,
        /// <summary>
        /// One category covers several recalculation processes, which share this single display
        /// label.
        /// </summary>
        [EnumDisplayName(46409)]//Processamentos:Feriados--Processamentos:Recálculo de Custo de Stock--Processamentos:Crédito acumulado
        Recalculation,
        [EnumDisplayName(43608)] // Todos: Sincronização
        Synchronization,
        [EnumDisplayName(46410)]//Processamentos:Configuração de Tabelas
        TableConfiguration,
    };
    /// <summary>
    /// Synchronization reuses the same display label as the category of the same name.
    /// </summary>
    public enum CloudSyncServiceNotificationKind
    {
        [EnumDisplayName(43608)] // Todos: Sincronização
        Synchronization,
        [EnumDisplayName(43609)] // Todos:Notificação
        Information,
        [EnumDisplayName(43610)] // Todos:Alerta
        Warning,
        [EnumDisplayName(43611)] // Todos:Erro
        Error,
    };
}
