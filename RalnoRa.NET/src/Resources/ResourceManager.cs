/*
 * Finds embedded resources and builds WPF pack URIs for them. By default they come from a separate
 * RalnoRa.Resources.dll next to the executing assembly, which is loaded once and cached. A named
 * assembly is instead searched for among those already loaded. Report layouts and thumbnails are
 * looked up under the current language and fall back to the PT folder when missing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;

namespace RalnoRa.Resources
{
    public static class ResourceManager
    {
        static Assembly _resources;

        public static Uri GetUri(string relativepath)
        {
            
            var resourcesAssembly = GetResourcesAssembly();
            // AssemblyName's string form is the full display name, so the URI carries version,
            // culture and key token as well as the simple name.
            return new Uri("pack://application:,,,/" + resourcesAssembly.GetName() + ";component/" + relativepath, UriKind.RelativeOrAbsolute);
        }

        static Assembly GetResourcesAssembly()
        {
            // When the DLL is absent, _resources stays null and every later call checks the file
            // system again.
            if (_resources != null)
            {
                return _resources;
            }
            else            
            {
                // CodeBase is a file URI whose path is escaped, so unescaping turns sequences such
                // as %20 back into spaces before building the folder path.
                var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                var path = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)), "RalnoRa.Resources.dll");                
                if (File.Exists(path))
                    _resources = Assembly.LoadFile(path);

               return _resources;
            }
        }
       
        public static Stream GetStream(string name, string assemblyName="")
        {
            
            // An empty name means the separate resources DLL, whose resource names carry a
            // "RalnoRa.Resources." prefix.
            if (string.IsNullOrEmpty(assemblyName))
            {
                var resourcesAssembly = GetResourcesAssembly();
                if (resourcesAssembly != null)
                {
                    return resourcesAssembly.GetManifestResourceStream("RalnoRa.Resources." + name);
                }
                else
                    return null;
            }
            else
            {
                // SingleOrDefault yields null when no loaded assembly has that simple name and
                // throws when more than one does.
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(loaded => loaded.GetName().Name == assemblyName);
                if (assembly == null)
                    return null;
                return assembly.GetManifestResourceStream(assemblyName + "." + name);
            }
        }

        public static Uri GetImage(string relativepath)
        {
            if (string.IsNullOrEmpty(relativepath)) return null;

            return GetUri("Images/" + relativepath);
        }
        
        public static Stream GetReport(string reportName, string extension = ".lst")
        {
            // For language "en" and report "Sales", the lookup is
            // "RalnoRa.Resources.Layouts.EN.Sales.lst", then
            // "RalnoRa.Resources.Layouts.PT.Sales.lst".
            Stream stm= ResourceManager.GetStream("Layouts." + Utils.IniFile.Lang.ToUpper() +"."+ reportName + extension, "");
            if (stm == null) 
                stm= ResourceManager.GetStream("Layouts.PT." + reportName + extension, "");
            return stm;
        }

        public static Stream GetReportThumbnail(string reportName, string extension = ".lsv")
        {
            // Uses the same language-then-PT lookup as GetReport, with the .lsv extension by
            // default.
            Stream stm = ResourceManager.GetStream("Layouts." + Utils.IniFile.Lang.ToUpper() + "." + reportName + extension, "");
            if(stm==null) 
                stm = ResourceManager.GetStream("Layouts.PT." + reportName + extension, "");
            return stm;
        }     
    }
}
