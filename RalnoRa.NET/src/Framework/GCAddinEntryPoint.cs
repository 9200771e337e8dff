using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    /// <summary>
    ///  Classe di base per gli entry point per addins
    /// </summary>
    public abstract class GCAddinEntryPoint
    {
        /// <summary>
        /// Icona a 16x16 per Addin
        /// </summary>
        public virtual Uri Icon16 { get; set; }

        /// <summary>
        /// Command run when the add-in is activated. It is null unless set.
        /// </summary>
        public virtual DelegateCommand<CommandParameter> ExecuteCommand { get; set; }

        /// <summary>
        /// Icona a 32x32 per Addin
        /// </summary>
        public abstract Uri Icon32 { get; }

        /// <summary>
        /// Titolo per Addin
        /// </summary>
        public abstract string Title { get; }

        public virtual Type ViewModelType { get; set; }

        public abstract void RegisterViews(IViewManager manager);

        /// <summary>
        /// Returns null by default. Override it to give the add-in an identifier.
        /// </summary>
        public virtual string Id
        {
            get { return null; }
        }

        public virtual bool UseMenuGroup { get; set; }

        public virtual List<MenuGroup> RibbonMenus { get; set; }
    }
}
