using System;

namespace RalnoRa.Framework
{

    /// <summary>
    ///  Classe di base per gli entry point per addins
    /// </summary>
    public abstract class GCAccountingEntryPoint
    {
        /// <summary>
        /// Icona a 16x16 per Addin
        /// </summary>
        public abstract Uri Icon16 { get; }

        /// <summary>
        /// Icona a 32x32 per Addin
        /// </summary>
        public abstract Uri Icon32 { get; }

        /// <summary>
        /// Titolo per Addin
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Id entry Point
        /// </summary>
        private Guid _entryPointId = Guid.NewGuid();
        /// <summary>
        /// A new Guid is made for each instance, so the id differs on every run and cannot be
        /// persisted as a lookup key.
        /// </summary>
        public Guid EntryPointId
        {
            get { return _entryPointId; }
        }

        public abstract IView<AccountingViewModel> GetView();
    }
}
