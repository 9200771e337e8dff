using System;
using System.ComponentModel.Composition;
using System.Windows;
using RalnoRa.Framework;

namespace RalnoRa.PosDevices
{
	/// <summary>
	/// MEF exports every implementer. Both request methods return a request id rather than a
	/// result. Terminal answers arrive through ResponseReceived, and requests from the terminal to
	/// the register arrive through CashRegisterOperationReceived. Startup, shutdown, cancellation
	/// and configuration are exposed as BasicCommand properties.
	/// </summary>
	[InheritedExport(typeof(ICashMachine))]
	public interface ICashMachine
	{

        /// <summary>
        /// Descrição do driver
        /// </summary>
        string DriverDescription { get; }

		#region Operation Commands

		/// <summary>
		/// Operação que mostra a pasta de configuraçao do driver
		/// </summary>
		BasicCommand ShowConfigOperation { get; }

		/// <summary>
		/// Operação que cancela o pedido atual ao multibanco
		/// </summary>
		BasicCommand CancellationOperation { get; }

		/// <summary>
		/// Operação que realiza a inicialização do multibanco
		/// </summary>
		BasicCommand StartupOperation { get; }

        /// <summary>
        /// Operação que realiza o encerramento do multibanco
        /// </summary>
        BasicCommand ShutdownOperation { get; }

		#endregion Operation Commands

		#region Social Functions

		/// <summary>
		/// Pede uma venda multibanco
		/// </summary>
		/// <param name="amount">Valor da venda</param>
		/// <returns>Id do pedido</returns>
		string RequestSaleWithValue(decimal amount);

		/// <summary>
		/// Pede um pagamento multibanco
		/// </summary>
		/// <param name="amount">Valor do pagamento</param>
		/// <returns>Id do pedido</returns>
		string RequestPaymentWithValue(decimal amount);

		/// <summary>
		/// Evento que informa das respostas do multibanco
		/// </summary>
		event EventHandler<ResponseArgs> ResponseReceived;

		/// <summary>
		/// Evento que informa dos pedidos de CrOperation que o Multibanco faz à caixa registadora
		/// </summary>
		event EventHandler<CROperationArgs> CashRegisterOperationReceived;
		#endregion

    }
}
