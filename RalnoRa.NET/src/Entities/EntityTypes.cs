/*
 * Represents one entity type record (code, description, numbering settings and an access level)
 * and supplies two preset records. The properties are plain accessors marked for list and
 * quick-search display. NewCustomerEntityType and NewSupplierEntityType build records with Id 0
 * and 1 and a translated description. Clone makes a shallow copy.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Tipos de Entidade
    /// </summary>
    [UniqueKeyId("Id")]
    [ClassTranslation(32153)]
    public class EntityTypes
    {
        private int _id;
        private string _description;
        private bool _useConfig;
        private string _prefix;
        private int _startingNumber;
        private int _padding;

        /// <summary>
        /// No initial value is given, so a new instance holds Bitwise's default until one is
        /// assigned.
        /// </summary>
        private Bitwise _sensitiveLevel;

        /// <summary>
        /// Código.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(32154), ColumnWidth(150)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Descrição.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(32155), ColumnWidth(350)]
        public string Description
        {
            get { return _description; }
            set { this._description = value; }
        }

        /// <summary>
        /// Usar Config.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(32156), ColumnWidth(100)]
        public bool UseConfig
        {
            get { return _useConfig; }
            // Stored only; this class does not read UseConfig to decide anything.
            set { _useConfig = value; }
        }

        /// <summary>
        /// Prefixo pré-definido.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(32157), ColumnWidth(150)]
        public string Prefix
        {
            get { return _prefix; }
            set { this._prefix = value; }
        }
        
        /// <summary>
        /// Número pré-definido.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(32158), ColumnWidth(150)]
        public int StartingNumber
        {
            get { return _startingNumber; }
            // Prefix, StartingNumber and Padding are stored values only; nothing in this class
            // combines them into a formatted number.
            set { this._startingNumber = value; }
        }
        
        /// <summary>
        /// Organização do número.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(32159), ColumnWidth(150)]
        public int Padding
        {
            get { return _padding; }
            set { this._padding = value; }
        }
        

        /// <summary>
        /// Nivel de Acesso
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(39910), ColumnWidth(50)]
        public Bitwise SensitiveLevel
        {
            get { return _sensitiveLevel; }
            set { _sensitiveLevel = value; }
        }


        public EntityTypes()
        {
        }

        public static EntityTypes NewCustomerEntityType()
        {
            // Id 0 is the customer preset. Only Id and Description are set, with the description
            // looked up through Language.Translate at call time.
            return new EntityTypes { Id = 0, Description = Language.Translate(30152) };
        }

        public static EntityTypes NewSupplierEntityType()
        {
            // Id 1 is the supplier preset; every field other than Id and Description keeps its
            // default.
            return new EntityTypes { Id = 1, Description = Language.Translate(30153) };
        }

        public EntityTypes Clone()
        {
            // Shallow copy: the strings are shared, which is harmless since they are immutable,
            // while SensitiveLevel is copied as is, so if Bitwise is a reference type both records
            // point to the same object.
            return (EntityTypes)this.MemberwiseClone();
        }

    }
}
