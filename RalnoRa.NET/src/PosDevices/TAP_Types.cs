/*
 * Event-argument types and lookup tables for talking to a payment terminal. Intermediate events
 * carry a single progress message. Final events carry a success flag, a message, an optional
 * static message and flags that ask for operation verification or a merchant receipt print.
 * Receipt events take their text through TPAIngenicoPrinter.ReplaceTPASpecialChars when they are
 * built. The static dictionaries map raw control bytes to their ASCII names and three-digit
 * response codes to Portuguese display text.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices
{
	/// <summary>
	/// Carries one progress message during a terminal exchange. The parameterless constructor
	/// leaves Message null until it is set.
	/// </summary>
	public class TAPIngenicoIntermediateCommunicationEventArgs: EventArgs
	{
		#region ATTRIBUTES

		private String _message;

		#endregion ATTRIBUTES

		#region CONSTRUCTORS
		public TAPIngenicoIntermediateCommunicationEventArgs ( )
		{
		}

		public TAPIngenicoIntermediateCommunicationEventArgs ( String message )
		{
			this._message = message;
		}

		#endregion CONSTRUCTORS

		public String Message
		{
			get
			{
				return this._message;
			}

			set
			{
				this._message = value;
			}
		}
	}

	/// <summary>
	/// Result of a finished terminal exchange. Every field can be set after construction, and the
	/// constructors only fill the success, message and static-message parts.
	/// </summary>
	public class TAPIngenicoFinalCommunicationEventArgs: EventArgs
	{
		#region ATTRIBUTES

		private bool _successfully;

		private bool _showStaticMessage;

		private String _message;

		private String _staticMessage;

		private bool _askVerifyOperation;

		/// <summary>
		/// This is the only field with a non-default start value, so a final event asks for a
		/// merchant receipt print unless a handler clears it. AskVerifyOperation starts false.
		/// </summary>
		private bool _askPrintMerchantReceipt = true;

		#endregion ATTRIBUTES

		#region CONSTRUCTORS
		public TAPIngenicoFinalCommunicationEventArgs ( )
		{
		}

		/// <summary>
		/// ShowStaticMessage stays false and StaticMessage stays null with this constructor.
		/// </summary>
		public TAPIngenicoFinalCommunicationEventArgs ( bool successfully , String message )
		{
			this._successfully = successfully;
			this._message = message;
		}

		public TAPIngenicoFinalCommunicationEventArgs ( bool successfully , String message , bool showStaticMessage , String staticMessage )
		{
			this._successfully = successfully;
			this._showStaticMessage = showStaticMessage;
			this._message = message;
			this._staticMessage = staticMessage;
		}

		#endregion CONSTRUCTORS

		public bool Successfully
		{
			get
			{
				return this._successfully;
			}

			set
			{
				this._successfully = value;
			}
		}

		public bool ShowStaticMessage
		{
			get
			{
				return this._showStaticMessage;
			}

			set
			{
				this._showStaticMessage = value;
			}
		}

		public String Message
		{
			get
			{
				return this._message;
			}

			set
			{
				this._message = value;
			}
		}

		public String StaticMessage
		{
			get
			{
				return this._staticMessage;
			}

			set
			{
				this._staticMessage = value;
			}
		}

		public bool AskPrintMerchantReceipt
		{
			get
			{
				return _askPrintMerchantReceipt;
			}
			set
			{
				_askPrintMerchantReceipt = value;
			}
		}

		public bool AskVerifyOperation
		{
			get
			{
				return _askVerifyOperation;
			}
			set
			{
				this._askVerifyOperation = value;
			}
		}
	}

	/// <summary>
	/// Read-only once built: both values are fixed in the constructor and have no setters.
	/// </summary>
	public class TAPIngenicoReceiptCommunicationEventArgs: EventArgs
	{
		#region ATTRIBUTES

		private TPAReceiptType _type;

		private String _receipt;

		#endregion ATTRIBUTES

		#region CONSTRUCTORS
		public TAPIngenicoReceiptCommunicationEventArgs ( TPAReceiptType type, String receipt )
		{
			_type = type;
			// The receipt is stored only after special characters are replaced, so handlers never
			// see the raw terminal text.
			_receipt = TPAIngenicoPrinter.ReplaceTPASpecialChars(receipt);
		}
		#endregion CONSTRUCTORS

		public String Receipt
		{
			get
			{
				return this._receipt;
			}
		}
		public TPAReceiptType Type
		{
			get
			{
				return this._type;
			}
		}
	}

	public static class TPAIngenicoVARS
	{
		/// <summary>
		/// Keyed by byte value, for example to turn a received control byte into a readable name; a
		/// byte outside these entries has no key, and the indexer throws KeyNotFoundException for
		/// it.
		/// </summary>
		public static Dictionary<byte, string> DicASCII = new Dictionary<byte, string>() {
					{ 0x01, "EOS" },
					{ 0x02, "STX" },
					{ 0x03, "ETX" },
					{ 0x04, "EOT" },
					{ 0x05, "ENQ" },
					{ 0x06, "ACK" },
					{ 0x07, "BEL" },
					{ 0x10, "DLE" },
					{ 0x11, "DC1" },
					{ 0x12, "DC2" },
					{ 0x13, "DC3" },
					{ 0x14, "DC4" },
					{ 0x15, "NAK" },
					{ 0x16, "SYN" },
					{ 0x17, "ETB" },
					{ 0x18, "CAN" },
					{ 0x19, "EM" }
				};

		/// <summary>
		/// Keys are three-digit strings from 900 to 910; codes 900 and 901 map to the same text.
		/// </summary>
		public static Dictionary<string, string> MessageCommandM001 = new Dictionary<string, string> { { "900", "Cartão inserido" },
																								   { "901", "Cartão inserido" },
																								   { "902", "Confirmação de valor" },
																								   { "903", "A obter PIN" },
																								   { "904", "Comunicação" },
																								   { "905", "Não foi possível conectar ao servidor" },
																								   { "906", "Remover cartão em espera" },
																								   { "907", "Leitura cartão em espera" },
																								   { "908", "Anomalia" },
																								   { "909", "A operação foi cancelada" },
																								   { "910", "Erro ao aguardar mensagem" } };

		/// <summary>
		/// Error codes for this command, as three-digit strings with leading zeros, so a caller
		/// must look them up in that padded form.
		/// </summary>
		public static Dictionary<string, string> MessageCommandM00E = new Dictionary<string, string> { { "001", "Comprimento Inválido" },
																								   { "002", "Comando Inválido" },
																								   { "003", "Versão Inválida" },
																								   { "004", "Ação Inválida" },
																								   { "009", "Não Disponível" } };
	}
}
