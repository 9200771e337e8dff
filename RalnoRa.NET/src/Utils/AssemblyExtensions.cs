using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalnoRa.Utils
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Returns every type when all load; otherwise every type that did load.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
