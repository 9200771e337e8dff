/*
 * Converts layouts to and from JSON by copying each Layout into a LayoutSerialization record whose
 * streams are Base64 strings and whose entity type is an assembly-qualified name. Serialize writes
 * the resulting JSON array to a file with null members omitted, and SerializeToString returns it
 * using default settings. Deserialize and DeserializeFromString rebuild new Layout objects through
 * ToLayout. The static layoutSerializationList is rebuilt by each serializing call and is shared
 * by all callers. SaveToFile writes a layout's raw content bytes, not JSON.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;


using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace RalnoRa.Utils.Printing
{
    public static class LayoutSerializer
    {
        private static List<LayoutSerialization> layoutSerializationList;

        /// <summary>
        /// Wraps the single layout in a list, so the file always holds a JSON array.
        /// </summary>
        public static void Serialize(Layout layouts, string filename)
        {
            Serialize(new List<Layout>() { layouts }, filename);
        }

        public static void Serialize(List<Layout> layouts, string filename)
        {
            try
            {
                layoutSerializationList = new List<LayoutSerialization>(layouts.Count);
                for (int i = 0; i < layouts.Count; i++)
                {
                    layoutSerializationList.Add(new LayoutSerialization(layouts[i]));
                }

                JsonSerializer serializer = new JsonSerializer();
                // Null members such as an unset Name, Path, HashCode or Thumbnail are left out of
                // the file, and ToLayout later sees them as null.
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (StreamWriter sw = new StreamWriter(filename))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, layoutSerializationList);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static List<Layout> Deserialize(string filename)
        {
            List<Layout> layouts = new List<Layout>();

            using (StreamReader sr = new StreamReader(filename))
            {
                // Always asks for new Guids, so every layout loaded from a file gets a fresh Guid
                // and Internal set to false.
                layouts = DeserializeFromString(sr.ReadToEnd(), true);
            }

            return layouts;
        }

        public static string SerializeToString(Layout layout)
        {
            return SerializeToString(new List<Layout>() { layout });
        }

        public static string SerializeToString(List<Layout> layouts)
        {
            string serialized;
            try
            {
                layoutSerializationList = new List<LayoutSerialization>(layouts.Count);
                for (int i = 0; i < layouts.Count; i++)
                {
                    layoutSerializationList.Add(new LayoutSerialization(layouts[i]));
                }
                // Default settings write null members as null. DeserializeFromString reads these
                // back the same as omitted members.
                serialized = JsonConvert.SerializeObject(layoutSerializationList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return serialized;
        }

        public static List<Layout> DeserializeFromString(string jsonString, bool GenerateNewGuids)
        {
            List<Layout> layouts = new List<Layout>();

            try
            {
                // This local shadows the static field of the same name, so deserializing never
                // touches the list shared by the serializing methods.
                List<LayoutSerialization> layoutSerializationList = new List<LayoutSerialization>();
                JsonConvert.PopulateObject(jsonString, layoutSerializationList);
                // An empty JSON array yields an empty result list.
                if (layoutSerializationList.Count > 0)
                {
                    for (int i = 0; i < layoutSerializationList.Count; i++)
                    {
                        layouts.Add(layoutSerializationList[i].ToLayout(GenerateNewGuids));
                    }
                }
            }
            catch (JsonSerializationException)
            {
                // Reached when populating a list throws JsonSerializationException, as for text
                // holding one object rather than an array. The text is then read as a single
                // record, and the result holds one layout.
                LayoutSerialization layoutSerialization = new LayoutSerialization();
                JsonConvert.PopulateObject(jsonString, layoutSerialization);

                layouts.Add(layoutSerialization.ToLayout(GenerateNewGuids));
            }

            return layouts;
        }

        public static void SaveToFile(Layout layout, string file)
        {
            // Requires Content to be non-null. The rewind is needed because the Content getter can
            // return a copy positioned at its end. The bytes are read with one Read call sized to
            // the stream length.
            layout.Content.Position = 0;
            byte[] Buffer = new byte[layout.Content.Length];
            layout.Content.Read(Buffer, 0, (int)layout.Content.Length);
            System.IO.File.WriteAllBytes(file, Buffer);
        }
    }

    /// <summary>
    /// Carries only Guid, Name, EntityType, Path, Content, ContentType, LayoutType, HashCode,
    /// Thumbnail, Internal and MultipleJobPrinting. Inactive, IsDefault, MetaData, PrinterSetting,
    /// dates and user are not serialized.
    /// </summary>
    [Serializable()]
    internal class LayoutSerialization
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string EntityType { get; set; }
        public string Path { get; set; }
        public string Content { get; set; }
        public LayoutProjectType ContentType { get; set; }
        public LayoutTypes LayoutType { get; set; }
        public string HashCode { get; set; }
        public string Thumbnail { get; set; }
        public bool Internal { get; set; }

        public bool MultipleJobPrinting { get; set; }

        public LayoutSerialization()
        {
        }

        public LayoutSerialization(Layout layout)
        {
            Guid = layout.Guid;
            Name = layout.Name;
            // Requires layout.EntityType to be set, since its assembly-qualified name is read
            // here.
            this.EntityType = layout.EntityType.AssemblyQualifiedName;
            Path = layout.Path;
            LayoutType = layout.LayoutType;
            MultipleJobPrinting = layout.MultipleJobPrinting;
            layout.Content.Position = 0;

            byte[] Buffer = new byte[layout.Content.Length];
            layout.Content.Read(Buffer, 0, (int)layout.Content.Length);
            // Bytes become Base64 text. Example: content bytes 1, 2, 3 give "AQID".
            Content = Convert.ToBase64String(Buffer);
            ContentType = layout.ContentType;
            HashCode = layout.HashCode;
            // A missing thumbnail leaves this property null, so Serialize omits it and ToLayout
            // skips it.
            if (layout.Thumbnail != null)
            {
                layout.Thumbnail.Position = 0;
                Buffer = new byte[layout.Thumbnail.Length];
                layout.Thumbnail.Read(Buffer, 0, (int)layout.Thumbnail.Length);
                Thumbnail = Convert.ToBase64String(Buffer);
            }
            
            Internal = layout.Internal;
        }

        public Layout ToLayout(bool newGuid)
        {
            Layout layout = new Layout();

            // The stored Guid is kept only when new Guids are not requested and it is non-empty.
            // Otherwise a fresh one is generated.
            if (newGuid || Guid == System.Guid.Empty)
            {
                layout.Guid = System.Guid.NewGuid();
            }
            else
            {
                layout.Guid = Guid;
            }

            layout.Name = Name;
            layout.Path = Path;
            layout.LayoutType = LayoutType;
            layout.MultipleJobPrinting = MultipleJobPrinting;


            // Resolution runs in order: the stored assembly-qualified name, then a plugin DLL,
            // then LayoutProvider.CustomTypes. If none succeeds, an exception naming the layout is
            // thrown. Example: "MyPlugin.Order, MyPlugin" splits into type "MyPlugin.Order" and
            // file "plugins\MyPlugin.dll".
            layout.EntityType = Type.GetType(EntityType);
            if (layout.EntityType == null)
            {
                var lname = EntityType.Split(',');
                // GetFullPath resolves the plugins folder against the process's current directory.
                // The DLL is loaded only if it exists there.
                if(IsPluginFileName(lname[1].Trim()) && File.Exists(System.IO.Path.GetFullPath("plugins\\" + lname[1].Trim() + ".dll")))
                {
                    layout.EntityType = System.Reflection.Assembly.LoadFrom(System.IO.Path.GetFullPath("plugins\\" + lname[1].Trim() + ".dll")).GetType(lname[0].Trim());
                }
                // CustomTypes is keyed by the whole stored type string, not by the split parts.
                if (layout.EntityType == null && RalnoRa.Data.LayoutProvider.CustomTypes.ContainsKey(EntityType))
                {
                    layout.EntityType = RalnoRa.Data.LayoutProvider.CustomTypes[EntityType];
                }
                if (layout.EntityType == null)
                {
                    throw new Exception("Invalid Entity type in " + layout.Name + " Layout");
                }
            }
            // The restored content stream is left positioned at its end. Example: "AQID" gives a
            // stream of Length 3 and Position 3.
            byte[] bytes = Convert.FromBase64String(Content);
            layout.Content = new MemoryStream();
            layout.Content.Write(bytes, 0, bytes.Length);
            layout.ContentType = ContentType;
            layout.HashCode = HashCode;
            if (!string.IsNullOrEmpty(Thumbnail))
            {
                bytes = Convert.FromBase64String(Thumbnail);
                layout.Thumbnail = new MemoryStream();
                layout.Thumbnail.Write(bytes, 0, bytes.Length);
            }
            
            // Imported layouts are stamped as created now, in UTC, by the current user, whatever
            // they carried before.
            layout.CreationDate = DateTime.UtcNow;
            layout.CreationUser = RalnoRa.Framework.SystemSettings.CurrentUser;
            // Internal is kept only when Guids are preserved. A layout given a new Guid is always
            // non-internal.
            if (!newGuid)
            {
                layout.Internal = Internal;
            }
            else
            {
                layout.Internal = false;
            }


            return layout;
        }

        /// <summary>
        /// Accepts only a non-empty name with no invalid file-name characters and no directory or
        /// volume separator, so it is joined under plugins as a single file name.
        /// </summary>
        private static bool IsPluginFileName(string assemblyName)
        {
            return !string.IsNullOrEmpty(assemblyName)
                && assemblyName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && assemblyName.IndexOf(System.IO.Path.DirectorySeparatorChar) < 0
                && assemblyName.IndexOf(System.IO.Path.AltDirectorySeparatorChar) < 0
                && assemblyName.IndexOf(System.IO.Path.VolumeSeparatorChar) < 0;
        }

    }
}
