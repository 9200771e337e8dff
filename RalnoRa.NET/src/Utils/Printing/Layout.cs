/*
 * Holds one print layout as a serializable entity: its identity, the raw layout bytes in Content,
 * an optional Thumbnail stream, printer settings, and the attributes a property grid uses to
 * label, group or hide each property. Instances come from the public constructors, from
 * NewResourceLayout, which marks them as not loaded from the database, or from LayoutSerializer,
 * which fills the settable properties from JSON. The stream properties hold state that property
 * reads change: the Content getter may swap a read-only stream for a writable copy, and the
 * Thumbnail getter rewinds its stream. ToString renders text for SMS and Dok layouts, and
 * VisualPath maps the stored path to a display form.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Collections.Generic;


using System.ComponentModel.DataAnnotations;

using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Data;

namespace RalnoRa.Utils.Printing
{
    /// <summary>
    /// Layout Entity Class
    /// </summary>
	[Serializable]
    [ClassTranslation("Layouts", "Layout")]
	public class Layout 
	{
        /// <summary>
        /// Stays at the enum's default value unless the LayoutTypes constructor or the setter
        /// assigns it; ToString checks it for SMS.
        /// </summary>
        private LayoutTypes _layoutType;
        // Private variables
		#region PrivateVariables
        private Guid _guid;
		private string _name;
		/// <summary>
		/// Backs EntityType. LayoutSerializer stores this type's assembly-qualified name and
		/// resolves it again on load, so serializing needs it to be non-null.
		/// </summary>
		Type entityDataProvider = null;	
        private string _path;
        /// <summary>
        /// Raw layout bytes. Serialization copies them into JSON as Base64, and the Content getter
        /// may replace this stream with a writable copy.
        /// </summary>
        private Stream _content;
        private Stream _printerSettings;
        private PrinterSettings _printerSetting;
        /// <summary>
        /// Defaults to List; only the LayoutTypes constructor switches it to Card.
        /// </summary>
        private LayoutProjectType _contentType = LayoutProjectType.List;
        private bool _internal;
        private DateTime _creationDate;
        private DateTime _lastChange;
        private UserBE _creationUserId;
        private string _hashCode;
        private Stream _thumbnail;
        /// <summary>
        /// Starts as an empty list, so MetaData is non-null until the setter assigns something
        /// else.
        /// </summary>
        List<LayoutMetaData> _metaData = new List<LayoutMetaData>();
        private bool _fixedLayout;
        /// <summary>
        /// Both public constructors leave this true; only NewResourceLayout, through the private
        /// constructor, clears it.
        /// </summary>
        bool _loadedFromDb = true;
        /// <summary>
        /// Nullable so the Inactive setter can tell whether a value has ever been assigned: null
        /// means never.
        /// </summary>
        private bool? _inactive;
        private bool _defaultInactive;
        private bool _multipleJobPrinting;

		#endregion PrivateVariables

        /// <summary>
        /// This is the only way to get a layout with LoadedFromDb false, because the constructor
        /// that takes the flag is private.
        /// </summary>
        public static Layout NewResourceLayout()
        {
            return new Layout(false);
        }
		#region Constructors
        private Layout(bool loadedFromDb)
        {
            _loadedFromDb = loadedFromDb;
            _printerSetting = new PrinterSettings();
        }

		public Layout()
		{
            _printerSetting = new PrinterSettings();
		}

        /// <summary>
        /// A layout built for a given LayoutTypes value starts with Card content, unlike the
        /// parameterless constructor, which keeps List.
        /// </summary>
        public Layout(LayoutTypes layoutType)
        {
            _layoutType = layoutType;
            _contentType = LayoutProjectType.Card;
            _printerSetting = new PrinterSettings();
        }
        #endregion Constructors

        /// <summary>
        /// Indica o valor default de Inactive
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool DefaultInactive
        {
            get { return _defaultInactive; }
        }

        /// <summary>
        /// Layout type
        /// </summary>
        [ReadOnly(true)]
        [PropertyGridDisplayNameLocalized(36502)]
        public LayoutTypes LayoutType
        {
            get
            {
                return _layoutType;
            }
            set
            {
                _layoutType = value;
            }
        }

        /// <summary>
        /// LayoutType description
        /// </summary>
        [Browsable(false)]
        public string LayoutTypeHolder
        {
            get { return (new EnumTypeConverter(typeof(LayoutTypes)).GetDisplayName(_layoutType)); }
        }
        
		/// <summary>
		/// Guid.
		/// </summary>
        [System.ComponentModel.Browsable(false)]
		public Guid Guid 
		{
			get 
			{
				return _guid;
			}
			set 
			{
				_guid = value;
			}
		}
		/// <summary>
		/// Name.
		/// </summary>
		[DisplayNameLocalized(36326)]
        [PropertyGridDisplayNameLocalized(36326)]
        [ReadOnly(false)]
        [CategoryLocalized(36327)]
		public string Name 
		{
			get 
			{
				return _name;
			}
			set 
			{
				_name = value;
			}
		}



		/// <summary>
		/// DataProvider
		/// </summary>
        [System.ComponentModel.Browsable(false)]
		public System.Type EntityType 
		{
			get 
			{
				return entityDataProvider;
			}
			set 
			{
				entityDataProvider = value;
			}
		}
		
		/// <summary>
		/// Path.
		/// </summary>
        [System.ComponentModel.Browsable(false)]
		public string Path 
		{
			get 
			{
				return _path;
			}
			set 
			{
				_path = value;
			}
		}

        /// <summary>
        /// Visual path.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string VisualPath
        {
            get
            {
                return GetVisualPath(_path);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Stream Content
        {
            get
            {
                // Only a stream that can be read but not written is swapped. Null, writable or
                // unreadable streams are returned unchanged. The copy starts at the source
                // stream's current position, and the new MemoryStream is left positioned at its
                // end, which is why SaveToFile and LayoutSerialization set Position to 0 before
                // reading.
                if (_content != null && !_content.CanWrite && _content.CanRead)
                {
                    // The bytes are copied as they are, so text and binary content stay unchanged.
                    var copy = new MemoryStream();
                    _content.CopyTo(copy);
                    var bytes = copy.ToArray();
                    if (bytes != null)
                    {
                        _content = new MemoryStream();
                        _content.Write(bytes, 0, bytes.Length);
                    }
                }
                return _content;
            }
            set
            {
                _content = value;
            }
        }

		/// <summary>
		/// CreationDate.
		/// </summary>
        [DisplayNameLocalized(36328)]
        [PropertyGridDisplayNameLocalized(36328)]
        [CategoryLocalized(36327)]
        [ReadOnly(true)]
		public DateTime CreationDate 
		{
			get 
			{
				return _creationDate;
			}
			set 
			{
				_creationDate = value;
			}
		}
		
		/// <summary>
		/// LastChange.
		/// </summary>
        [DisplayNameLocalized(36329)]
        [PropertyGridDisplayNameLocalized(36329)]
        [CategoryLocalized(36327)]
        [ReadOnly(true)]
		public DateTime LastChange 
		{
			get 
			{
				return _lastChange;
			}
			set 
			{
				_lastChange = value;
			}
		}
		
		/// <summary>
		/// UserBE.
		/// </summary>
        [DisplayNameLocalized(36330)]
        [PropertyGridDisplayNameLocalized(36330)]
        [CategoryLocalized(36327)]
        [ReadOnly(true)]
		public UserBE CreationUser 
		{
			get 
			{
				return _creationUserId;
			}
			set 
			{
				_creationUserId = value;
			}
		}
		
		/// <summary>
        /// Content Type
		/// </summary>
        [DisplayNameLocalized(36331)]
        [PropertyGridDisplayNameLocalized(36331)]
        [CategoryLocalized(36327)]
        [ReadOnly(true)]
		public LayoutProjectType ContentType 
		{
			get 
			{
				return _contentType;
			}
			set 
			{
				_contentType = value;
			}
		}
		
		/// <summary>
		/// Internal.
		/// </summary>
        [DisplayNameLocalized(36332)]
        [PropertyGridDisplayNameLocalized(36332)]
        [CategoryLocalized(36327)]
        [ReadOnly(true)]
		public bool Internal 
		{
			get 
			{
				return _internal;
			}
			set 
			{
				_internal = value;
			}
		}

        [System.ComponentModel.Browsable(false)]
        public Stream Thumbnail
        {
            get
            {
                if (_thumbnail != null)
                {
                    // Rewinds on every read so each consumer, such as LayoutSerialization's Base64
                    // copy, starts from the first byte.
                    _thumbnail.Position = 0;
                }
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
            }
        }

        [Browsable(false)]
        public string HashCode
        {
            get
            {
                return _hashCode;
            }
            set
            {
                _hashCode = value;
            }
        }

        /// <summary>
        /// Set this layout as default layout
        /// </summary>
        [DisplayNameLocalized(36333)]
        [PropertyGridDisplayNameLocalized(36333)]
        [ReadOnly(false)]
        [Browsable(true)]
        public bool IsDefault
        {
            get;
            set;
        }

        [Browsable(false)]
        public List<LayoutMetaData> MetaData
        {
            get
            {
                return _metaData;
            }
            set
            {
                _metaData = value;
            }
        }

        /// <summary>
        /// Tag used by browser
        /// </summary>
        [DisplayNameLocalized(36334)]
        [PropertyGridDisplayNameLocalized(36334)]
        public string HashTag
        {
            get;
            set;
        }

        /// <summary>
        /// File Path in layout Resource File string
        /// </summary>
        [Browsable(false)]
        public string ResourceFilePath
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool Closed
        {
            get
            {
                return _fixedLayout;
            }
            set
            {
                _fixedLayout = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool LoadedFromDb
        {
            get
            {
                return _loadedFromDb;
            }
        }

        /// <summary>
        /// Se é um layout antigo que deve ser ignorado para carregar a versão mais nova
        /// </summary>
        [DisplayNameLocalized(30975)]
        [PropertyGridDisplayNameLocalized(30975)]
        [ReadOnly(false)]
        public bool Inactive
        {
            get { return _inactive.GetValueOrDefault(); }
            set
            {
                // The first assignment fixes DefaultInactive, and later ones change only Inactive.
                // Example: setting true, then false, leaves Inactive false and DefaultInactive
                // true. Before any assignment both read false.
                if (!_inactive.HasValue)
                {
                    _defaultInactive = value;
                }
                _inactive = value;
            }
        }

        /// <summary>
        /// Permite imprimir multiplos ficheiros num único job de impressão
        /// </summary>
        [ReadOnly(false)]
        [DisplayNameLocalized(38394)]
        [PropertyGridDisplayNameLocalized(38394)]
        public bool MultipleJobPrinting
        {
            get
            {
                return _multipleJobPrinting;
            }
            set
            {
                _multipleJobPrinting = value;
            }
        }

        /// <summary>
        /// Every constructor creates a PrinterSettings instance, so this is non-null until the
        /// setter assigns null. LayoutSerializer does not carry it.
        /// </summary>
        public PrinterSettings PrinterSetting
        {
            get
            {
                return _printerSetting;
            }
            set
            {
                _printerSetting = value;
            }
        }

		#region Methods

        /// <summary>
        /// MemberwiseClone copies references, so the clone shares the Content and Thumbnail
        /// streams, the MetaData list and the PrinterSettings instance with this layout.
        /// </summary>
        public Layout Clone()
        {
            return (Layout)this.MemberwiseClone();
        }

        public override string ToString()
        {
            // Any exception raised while rendering turns into the text "ERROR" rather than
            // propagating.
            try
            {
                if (_layoutType == LayoutTypes.SMS)
                {
                    string tmp = string.Empty;
                    // With no content, an SMS layout renders as an empty string.
                    if (_content != null)
                    {
                        // TextLayout is filled from this layout. Its content is copied from the
                        // start into a MemoryStream whose buffer is sized to the stream length,
                        // then decoded as UTF-8. l.Content is rewound afterwards so its position
                        // is back at zero.
                        TextLayout l = new TextLayout();
                        l.FromStream(this);
                        l.Content.Seek(0, SeekOrigin.Begin);
                        MemoryStream s = new MemoryStream();
                        s.SetLength(l.Content.Length);
                        l.Content.Read(s.GetBuffer(), 0, (int)l.Content.Length);
                        s.Seek(0, SeekOrigin.Begin);
                        l.Content.Position = 0;
                        using (StreamReader tr = new StreamReader(s, Encoding.UTF8))
                        {
                            tmp = tr.ReadToEnd();
                        }
                    }
                    return tmp;
                }
                else if (_contentType == LayoutProjectType.Dok)
                {
                    // Wraps the _content field directly rather than the Content getter, so no copy
                    // of a read-only stream is made here.
                    TextLayout l = new TextLayout() { Content = _content };
                    return l.GetContentString();
                }
                // For every other layout type, object.ToString yields the full type name.
                return base.ToString();
            }
            catch
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// A null path gives an empty string. Otherwise the replacements run in the order written,
        /// and that order matters. Example: "Receipts.Invoice" becomes
        /// "Documents.CheckingAccount.Invoice" only because the "CheckingAccount." replacement has
        /// already run. Run in the other order, the result would be
        /// "Documents.Documents.CheckingAccount.Invoice".
        /// </summary>
        private string GetVisualPath(string path)
        {
            if (path == null)
            {
                return "";
            }
            if (path.Contains("AgentComm"))
            {
                Console.WriteLine();
            }
            return path
                .Replace("Purchase.PurchaseDocument", "Documents.PurchaseDocument")
                .Replace("Stock.", "Documents.")
                .Replace("CheckingAccount.", "Documents.CheckingAccount.")
                .Replace("Receipts.", "Documents.CheckingAccount.")
                .Replace("PointsDiscount.", "Documents.SalesDocument.")
                .Replace("BankReceipt.", "Documents.BankMovements.")
                .Replace("BankRemittance.", "Documents.BankMovements.")
                .Replace("ServiceOrders.", "Documents.SAT.")
                .Replace("ProductioOrder.", "Documents.StockDocument.");
        }
		#endregion Methods
	}
}
