using System;
using System.Collections.Generic;
using RalnoRa.Utils.Printing;

namespace RalnoRa.Data
{
    /// <summary>
    /// The layouts the program holds in memory besides those of the EntityLayouts table, and the
    /// entity types that layouts may name beyond those the loader finds by itself (types of
    /// plug-ins or of the data layer), registered by their full stored type name.
    /// </summary>
    public static class LayoutProvider
    {
        private static readonly List<Layout> _baseLayoutList = new List<Layout>();
        private static readonly Dictionary<string, Type> _customTypes = new Dictionary<string, Type>();

        /// <summary>
        /// The base layouts; the layout search resolves its hits against this list.
        /// </summary>
        public static List<Layout> BaseLayoutList
        {
            get { return _baseLayoutList; }
        }

        /// <summary>
        /// Entity types by the type name a stored layout gives, read by LayoutSerializer when the
        /// name resolves nowhere else.
        /// </summary>
        public static Dictionary<string, Type> CustomTypes
        {
            get { return _customTypes; }
        }
    }
}
