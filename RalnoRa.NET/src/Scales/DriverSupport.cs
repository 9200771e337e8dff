using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Scales
{
    /// <summary>
    /// Function = 0 is the default value, and Reset = 3 is the last.
    /// </summary>
    public enum ExecutionType
    {
        Function = 0,
        ReadTickets = 1,
        ReadWeight = 2,
        Reset     = 3
    }

    /// <summary>
    /// An IScaleFunction that also carries a name and description for listing.
    /// </summary>
    public interface IListableScaleFunction : IScaleFunction
    {
        string Name { get; }
        string Description { get; }
    }

    /// <summary>
    /// Implementado pelo devvice-driver
    /// </summary>
    public interface IScaleDriver
    {
        string Description { get; }

        /// <summary>
        /// Se true, obriga a usar a callback ExecuteFunction. Se false utiliza a execução normal de ScaleFunctions.
        /// </summary>
        bool UseExternalExecution { get; }

        /// <summary>
        /// Lê as tickets da balança
        /// </summary>
        /// <param name="scaleGuid"></param>
        /// <returns></returns>
        List<ScaleTicket> ReadAllTickets(Guid scaleGuid);

        /// <summary>
        /// Analisa a barcode contra o modelo no driver e retorna as informações nele contidas.
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        FunctionResponse<ScaleTicketId> ParseBarcode(Guid scaleGuid, string barcode);

        /// <summary>
        /// Configuração do drvier
        /// </summary>
        /// <returns></returns>
        FunctionResponse Config(Guid scaleGuid);

        /// <summary>
        /// When UseExternalExecution is false, these functions run through their own Execute
        /// method.
        /// </summary>
        List<IScaleFunction> ScaleFunctions { get; }

        void InitDriver();
    }

    /// <summary>
    /// Execute takes the scale Guid, so a single function object can be called for any scale.
    /// </summary>
    public interface IScaleFunction
    {
        string Id { get; }

        /// <summary>
        /// ExtraData is settable, unlike Id.
        /// </summary>
        string ExtraData { get; set; }

        /// <summary>
        /// Executa a função.
        /// </summary>
        /// <returns></returns>
        FunctionResponse<ScaleResponse> Execute(Guid scaleGuid);

    }

    /// <summary>
    /// Kept apart from IScaleDriver. The weight comes back as a string inside FunctionResponse.
    /// </summary>
    public interface IScaleReadWeightDriver
    {
        /// <summary>
        /// Lê o peso da balança
        /// </summary>
        /// <param name="scaleGuid"></param>
        /// <returns></returns>
        FunctionResponse<string> ReadWeight(Guid scaleGuid);
    }

    /// <summary>
    /// Kept apart from IScaleDriver, so reset is a capability of its own.
    /// </summary>
    public interface IScaleResetDriver
    {
        /// <summary>
        /// Faz reset da balança
        /// </summary>
        /// <param name="scaleGuid"></param>
        /// <returns></returns>
        FunctionResponse Reset(Guid scaleGuid);
    }
}
