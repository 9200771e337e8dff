/*
 * Holds a cancellation reason as an id and a description, and reports whether they changed since
 * construction. The parameterless constructor records a hash of both fields, and HasChanges
 * recomputes that hash and compares the two. The attributes mark Id as the unique key and name
 * ReasonsCancellationSynchronizer as the type's sync provider.
 */
namespace RalnoRa.Entities
{
    using System.ComponentModel;
    using RalnoRa.Utils;
    using RalnoRa.DataSync;

    /// <summary>
    /// BackOffice Reasons Cancellation.
    /// </summary>
    [UniqueKeyId("Id")]
    [ClassTranslation(30517)]
    [DataSyncProvider(typeof(ReasonsCancellationSynchronizer))]
    public class ReasonsCancellationBE : ExtendableObject
    {

        #region Fields

        private int _initialHashCode;
        private int _id;
        private string _description;

        #endregion

        #region Construtor

        public ReasonsCancellationBE()
        {
            // Records the hash of the default id 0 and the null description as the baseline that
            // HasChanges compares against.
            _initialHashCode = ComputeStateHash();
        }

        public ReasonsCancellationBE(string description)
        {
            _description = description;
        }

        public ReasonsCancellationBE(int id, string description)
        {
            _id = id;
            _description = description;
        }
        #endregion

        #region Properties

        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when the current hash of id and description differs from the baseline taken
        /// in the constructor.
        /// </summary>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only _id and _description feed the hash, so nothing else on the object counts as a
        /// change.
        /// </summary>
        private int ComputeStateHash()
        {
            return Hash.OfValues(_id, _description);
        }

        #endregion
    }
}
