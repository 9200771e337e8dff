using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using RalnoRa.Utils;
using RalnoRa.Utils.Printing;

namespace RalnoRa.Data
{
    /// <summary>
    /// The layouts the program holds in memory besides those of the EntityLayouts table, and the
    /// entity types that layouts may name beyond those the loader finds by itself (types of
    /// plug-ins or of the data layer), registered by their full stored type name. An instance
    /// reads the layouts of the EntityLayouts table.
    /// </summary>
    public class LayoutProvider
    {
        private const string SelectColumns = "Guid, Name, EntityType, Path, ContentType, CreationDate, LastChange, HashCode, LayoutType, Internal, Inactive, MultipleJobPrinting";

        private readonly DbUniversal _currentDb;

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

        public LayoutProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public LayoutProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The stored layout with this Guid (its content read too), else the base layout with it;
        /// null when there is none.
        /// </summary>
        public Layout Get(Guid id)
        {
            DataRow row = _currentDb.GetDataRow("SELECT " + SelectColumns + " FROM EntityLayouts WHERE Guid = @p_guid",
                _currentDb.CreateParameter("@p_guid", id.ToString()));
            if (row != null)
            {
                Layout layout = FromRow(row);
                if (layout != null)
                {
                    FillContent(ref layout);
                }
                return layout;
            }
            return _baseLayoutList.FirstOrDefault(l => l.Guid == id);
        }

        /// <summary>
        /// The layouts of an entity type, without their content (FillContent reads it).
        /// includeBaseLayouts adds the base layouts of the type, includeInternal the layouts the
        /// program ships, and skipInactive leaves out the old layouts replaced by newer ones.
        /// </summary>
        public List<Layout> GetAll(Type entityType, bool includeBaseLayouts, bool includeInternal, bool skipInactive)
        {
            return Filter(ReadAll().Concat(includeBaseLayouts ? _baseLayoutList : Enumerable.Empty<Layout>()),
                l => l.EntityType == entityType, includeInternal, skipInactive);
        }

        /// <summary>
        /// The layouts stored under a path ("Module.Group"), or also under the paths below it with
        /// includeSubPaths; the other flags as in GetAll, and loadContent reads each one's content.
        /// </summary>
        public List<Layout> GetLayoutsForPath(string path, bool includeSubPaths, bool includeBaseLayouts, bool includeInternal, bool skipInactive, bool loadContent)
        {
            List<Layout> layouts = Filter(ReadAll().Concat(includeBaseLayouts ? _baseLayoutList : Enumerable.Empty<Layout>()),
                l => string.Equals(l.Path, path, StringComparison.OrdinalIgnoreCase)
                     || (includeSubPaths && l.Path != null && path != null && l.Path.StartsWith(path + ".", StringComparison.OrdinalIgnoreCase)),
                includeInternal, skipInactive);
            if (loadContent)
            {
                for (int i = 0; i < layouts.Count; i++)
                {
                    Layout layout = layouts[i];
                    FillContent(ref layout);
                }
            }
            return layouts;
        }

        /// <summary>
        /// Reads the layout's content (and thumbnail) from its row; a layout with content already,
        /// or without a row, is left as it is.
        /// </summary>
        public void FillContent(ref Layout layout)
        {
            if (layout == null || layout.Content != null)
            {
                return;
            }
            DataRow row = _currentDb.GetDataRow("SELECT Content, Thumbnail FROM EntityLayouts WHERE Guid = @p_guid",
                _currentDb.CreateParameter("@p_guid", layout.Guid.ToString()));
            if (row == null)
            {
                return;
            }
            if (!row.IsNull("Content"))
            {
                layout.Content = new MemoryStream((byte[])row["Content"]);
            }
            if (!row.IsNull("Thumbnail") && ((byte[])row["Thumbnail"]).Length > 0)
            {
                layout.Thumbnail = new MemoryStream((byte[])row["Thumbnail"]);
            }
        }

        private static List<Layout> Filter(IEnumerable<Layout> layouts, Func<Layout, bool> match, bool includeInternal, bool skipInactive)
        {
            return layouts.Where(l => match(l) && (includeInternal || !l.Internal) && (!skipInactive || !l.Inactive)).ToList();
        }

        private List<Layout> ReadAll()
        {
            var layouts = new List<Layout>();
            foreach (DataRow row in _currentDb.GetDataTable("SELECT " + SelectColumns + " FROM EntityLayouts ORDER BY Name").Rows)
            {
                Layout layout = FromRow(row);
                if (layout != null)
                {
                    layouts.Add(layout);
                }
            }
            return layouts;
        }

        /// <summary>
        /// The layout of a row, or null (logged) when its entity type resolves nowhere.
        /// </summary>
        private static Layout FromRow(DataRow row)
        {
            string typeName = row["EntityType"].ToString();
            Type entityType = Type.GetType(typeName);
            if (entityType == null && _customTypes.ContainsKey(typeName))
            {
                entityType = _customTypes[typeName];
            }
            if (entityType == null)
            {
                string fullName = typeName.Split(',')[0].Trim();
                entityType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            }
            if (entityType == null)
            {
                Log.Write("Invalid Entity type in " + row["Name"] + " Layout");
                return null;
            }

            var layout = new Layout();
            layout.Guid = new Guid(row["Guid"].ToString());
            layout.Name = row["Name"].ToString();
            layout.EntityType = entityType;
            layout.Path = row.IsNull("Path") ? null : row["Path"].ToString();
            layout.ContentType = row.IsNull("ContentType") ? LayoutProjectType.Dok : (LayoutProjectType)Convert.ToInt32(row["ContentType"]);
            if (!row.IsNull("CreationDate"))
            {
                layout.CreationDate = Convert.ToDateTime(row["CreationDate"]);
            }
            if (!row.IsNull("LastChange"))
            {
                layout.LastChange = Convert.ToDateTime(row["LastChange"]);
            }
            layout.HashCode = row.IsNull("HashCode") ? null : row["HashCode"].ToString();
            layout.LayoutType = row.IsNull("LayoutType") ? LayoutTypes.Report : (LayoutTypes)Convert.ToInt32(row["LayoutType"]);
            layout.Internal = !row.IsNull("Internal") && Convert.ToBoolean(row["Internal"]);
            layout.Inactive = !row.IsNull("Inactive") && Convert.ToBoolean(row["Inactive"]);
            layout.MultipleJobPrinting = !row.IsNull("MultipleJobPrinting") && Convert.ToBoolean(row["MultipleJobPrinting"]);
            return layout;
        }
    }
}
