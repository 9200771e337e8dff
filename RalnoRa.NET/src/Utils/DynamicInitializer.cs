using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Creates objects of types known only at run time (reports, widgets, network messages) and
    /// finds types by name in the assemblies registered with AddAssembly (this one always).
    /// </summary>
    public static class DynamicInitializer
    {
        private static readonly object _lock = new object();
        private static readonly List<Assembly> _assemblies = new List<Assembly> { typeof(DynamicInitializer).Assembly };
        private static readonly Dictionary<Type, ConstructorInfo> _constructors = new Dictionary<Type, ConstructorInfo>();

        public static void AddAssembly(Assembly assembly)
        {
            if (assembly == null)
            {
                return;
            }
            lock (_lock)
            {
                if (!_assemblies.Contains(assembly))
                {
                    _assemblies.Add(assembly);
                }
            }
        }

        /// <summary>
        /// A new object made with the type's parameterless constructor; with nonPublic the
        /// constructor may also be private or protected. A type without one throws
        /// MissingMethodException.
        /// </summary>
        public static object NewInstance(Type type, bool nonPublic)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            ConstructorInfo constructor;
            lock (_lock)
            {
                if (!_constructors.TryGetValue(type, out constructor))
                {
                    constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    _constructors[type] = constructor;
                }
            }

            if (constructor == null || (!nonPublic && !constructor.IsPublic) || type.IsAbstract)
            {
                throw new MissingMethodException("No parameterless constructor for " + type.FullName);
            }
            return constructor.Invoke(null);
        }

        public static T NewInstance<T>(bool nonPublic = false)
        {
            return (T)NewInstance(typeof(T), nonPublic);
        }

        /// <summary>
        /// The type with this full name (or, failing that, this simple name) in the registered
        /// assemblies; null when none has it.
        /// </summary>
        public static Type GetType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            List<Assembly> assemblies;
            lock (_lock)
            {
                assemblies = _assemblies.ToList();
            }
            foreach (Assembly assembly in assemblies)
            {
                Type type = assembly.GetType(typeName, false);
                if (type != null)
                {
                    return type;
                }
            }
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                Type type = types.FirstOrDefault(t => t.Name == typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
