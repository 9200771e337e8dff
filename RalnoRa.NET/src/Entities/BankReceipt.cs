/*
 * Wraps a sales document as a receipt in a bank remittance and exposes its identifier, dates,
 * amount and customer through read-only "Holder" properties, which list and quick-search views
 * pick up by their attributes. Status, the optional due-date override, the bank account ids and
 * the direct-debit data are stored on the receipt itself. The other values are read live from the
 * wrapped SalesDocument each time. The constructor supplies an empty SalesDocument so these
 * getters have something to read before a real document is assigned through Document.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
	[ClassTranslation(36354)]
	public class BankReceipt
	{
		#region Variables

		private bool _isChecked;
		private SalesDocument _document;
		private Guid _remittance;
		private BankReceiptStatus _status;
		/// <summary>
		/// NewStatus and NewStatusMessage are kept beside Status as separate values, and nothing in
		/// this class copies NewStatus into Status.
		/// </summary>
		private BankReceiptStatus _newStatus;
		private int _bankAccount;
		private BankAccount _entityBankAccount;
		private string _remittanceDocumentIdentidier;
		private CustomerDirectDebit _directdebit;
		private string _directDebitId;
		/// <summary>
		/// Null means there is no override, and DueDateHolder then falls back to the document's own
		/// due date.
		/// </summary>
		private DateTime? _dueDate;
		private string _newStatusMessage;

		#endregion Variables

		#region Construtores

		public BankReceipt()
		{
			_document = new SalesDocument();
		}

		#endregion Construtores

		#region Propertyes

		[System.ComponentModel.Browsable(false)]
		public BankReceiptStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}

		[DisplayNameLocalized(30546)]
		[BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
		public string StatusHolder
		{
			get
			{
				// Builds a converter and a mapper on every read and turns the current Status into
				// its display name, then returns the mapper's Description.
				EnumTypeConverter converter = new EnumTypeConverter(typeof(BankReceiptStatus));
				EnumMapper mapper = new EnumMapper(_status, converter.GetDisplayName(_status));
				return mapper.Description;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[EnumCellTemplate(typeof(BankReceiptStatus), false, true)]
		[ColumnWidth(50)]
		[DisplayNameLocalized(36358)]
		public int StatusTemp
		{
			get
			{
				// Exposes Status as its integer value for the enum cell template, which is given
				// the enum type separately in its attribute.
				return (int)Status;
			}
		}

		/// <summary>
		/// The names "DocTypeId", "SerieId" and "Number" given to the link template match the
		/// properties at the end of this class, so rename both sides together.
		/// </summary>
		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(80)]
		[DisplayNameLocalized(36355)]
		[EntityLinkCellTemplate("DocTypeId", DocTypeField.Id, "SerieId", "Number")]
		public string DocumentIdentifierHolder
		{
			get
			{
				return _document.DocumentIdentifier;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(80)]
		[DisplayNameLocalized(36356)]
		public DateTime CreateDateHolder
		{
			get
			{
				return _document.CreateDate;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(80)]
		[DisplayNameLocalized(36357)]
		public DateTime DueDateHolder
		{
			get
			{
				// While _dueDate is null the document's DueDate is returned. Once a date is
				// assigned through the setter, that date wins even if the document's own due date
				// changes later, and the property offers no way back to null.
				if (_dueDate == null)
				{
					return _document.DueDate;
				}
				else
				{
					return _dueDate.Value;
				}
			}
			set
			{
				_dueDate = value;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(50)]
		[DisplayNameLocalized(36363)]
		[AmountWithCurrencyFieldCellTemplate("Currency")]
		public decimal TotalAmountHolder
		{
			get
			{
				return _document.TotalAmount;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(50)]
		[DisplayNameLocalized(36360)]
		[EntityLinkCellTemplate(typeof(Entity))]
		public string EntityIdHolder
		{
			get
			{
				// Returns an empty string rather than null when the document has no entity, so the
				// list cell shows blank text.
				if (_document.Entity != null)
				{
					return _document.Entity.KeyId;
				}
				else
				{
					return "";
				}
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(100)]
		[DisplayNameLocalized(36361)]
		public string EntityNameHolder
		{
			get
			{
				if (_document.Entity != null)
				{
					return _document.Entity.Name;
				}
				else
				{
					return "";
				}
			}
		}

		/// ## - Id of the emitters bank account 
		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(50)]
		[DisplayNameLocalized(36359)]
		public int BankAccount
		{
			get
			{
				return _bankAccount;
			}
			set
			{
				_bankAccount = value;
			}
		}

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
		[ColumnWidth(50)]
		[DisplayNameLocalized(36362)]
		public int EntityBankAccountHolder
		{
			get
			{
				// Reports 0 when no entity bank account is attached.
				if (_entityBankAccount != null)
				{
					return _entityBankAccount.Id;
				}
				else
				{
					return 0;
				}
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists)]
		[ColumnWidth(50)]
		[DisplayNameLocalized(33996)]
		public string RemittanceDocumentIdentidier
		{
			get { return _remittanceDocumentIdentidier; }
			set { _remittanceDocumentIdentidier = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
		public bool IsChecked
		{
			get { return _isChecked; }
			set { _isChecked = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
		public SalesDocument Document
		{
			get { return _document; }
			set { _document = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
		public BankAccount EntityBankAccount
		{
			get { return _entityBankAccount; }
			set { _entityBankAccount = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
		public String DirectDebitId
		{
			get { return _directDebitId; }
			set { _directDebitId = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public Guid Remittance
		{
			get { return _remittance; }
			set { _remittance = value; }
		}


		[System.ComponentModel.Browsable(false)]
		public BankReceiptStatus NewStatus
		{
			get { return _newStatus; }
			set { _newStatus = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public string NewStatusMessage
		{
			get { return _newStatusMessage; }
			set { _newStatusMessage = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.DefaultNotVisible)]
		public CustomerDirectDebit DirectDebit
		{
			get { return _directdebit; }
			set { _directdebit = value; }
		}

		/// <summary>
		/// Currency of the document, if doc exists.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public DocumentCurrencyBE Currency
		{
			get
			{
				// Returns null instead of reading Currency when Document has been set to null. The
				// "Currency" name in TotalAmountHolder's cell template refers to this property.
				if (Document != null)
				{
					return Document.Currency;
				}
				return null;
			}
		}

		[DisplayNameLocalized(30007)]
		[BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
		public Entity Entity
		{
			get
			{
				// Returns the shared instance from the global entity dictionary keyed by KeyId,
				// not the document's own Entity object. An entity missing from the dictionary
				// yields null.
				if (_document.Entity != null && GlobalVars.GlobalDictionaryEntities.ContainsKey(_document.Entity.KeyId))
				{
					return GlobalVars.GlobalDictionaryEntities[_document.Entity.KeyId];
				}
				else
				{
					return null;
				}
			}
		}

		[DisplayNameLocalized("RefMB")]
		[BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
		public MBReference MBReference
		{
			get
			{
				// The null-conditional operator returns null when no document is set.
				return _document?.MBReference;
			}
		}

		#region Document private id's (FK's)

		[System.ComponentModel.Browsable(false)]
		public int DocTypeId
		{
			// DocTypeId, SerieId and Number each return 0 when there is no document.
			get
			{
				if (_document != null)
				{
					return _document.Type;
				}
				return 0;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int SerieId
		{
			get
			{
				if (_document != null)
				{
					return _document.Series;
				}
				return 0;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int Number
		{
			get
			{
				if (_document != null)
				{
					return _document.Number;
				}
				return 0;
			}
		}

		#endregion

		#endregion Propertyes


	}
}
