using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    /// <summary>
    /// The advanced discount templates on hand: every concrete IDiscountObjectTemplate in the
    /// loaded assemblies, plug-ins loaded through MEF included.
    /// </summary>
    public static class AdvancedDiscountManager
    {
        /// <summary>
        /// Looked up on each call, so templates of an assembly loaded later are found too.
        /// </summary>
        public static IEnumerable<Type> DiscountTemplates
        {
            get
            {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .SelectMany(GetLoadableTypes)
                    .Where(t => t.IsClass && !t.IsAbstract && typeof(IDiscountObjectTemplate).IsAssignableFrom(t))
                    .ToList();
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // An assembly with a missing dependency still gives the types that did load.
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
