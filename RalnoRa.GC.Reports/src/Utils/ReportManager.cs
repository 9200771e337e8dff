/*
 * Finds report data types by reflection over a static list of probe assemblies. Each lookup first
 * collects entity types, meaning the types that own a property tagged with an EntityType attribute
 * matching the requested type or field name. It then returns the non-abstract types whose
 * ReportDataType attribute names one of those entity types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Utils
{
    public class ReportManager
    {
        /// <summary>
        /// All lookups share this list. It is filled when the class is first used, so if either
        /// assembly fails to load, the type initializer throws and the class becomes unusable.
        /// </summary>
        private static List<Assembly> _probeAssemblies = new List<Assembly>() 
            {
                Assembly.Load("RalnoRa.GC.Reports"),
                Assembly.Load("RalnoRa.NET")
            };

        /// <summary>
        /// Assemblies added here take part in every later lookup. No duplicate check is made, so
        /// adding one twice repeats its matches.
        /// </summary>
        public static void AddReportAssembly(Assembly assembly)
        {
            _probeAssemblies.Add(assembly);
        }

        public static List<Type> GetReports(Type type)
        {
            return FindReports(true, type);
        }

        public static List<Type> GetReports(string field)
        {
            return FindReports(true, field);
        }

        /// <summary>
        /// Results are not de-duplicated, so a report appears once per matching entity type. The
        /// entityTypes query is lazy, so the full reflection scan runs again for every probe
        /// assembly.
        /// </summary>
        private static List<Type> FindReports(bool inherit, string field)
        {
            var entityTypes = FindEntityTypes(true, field);
            var ret = new List<Type>();

            foreach (var _assembly in _probeAssemblies)
            {
                foreach (var t in entityTypes)
                {
                    // Inherited ReportDataType attributes count, so a non-abstract subclass of a
                    // tagged report is returned too.
                    var customAttributes = _assembly.GetTypes().Where(typ => !typ.IsAbstract)
                        .SelectMany(typ => typ.GetCustomAttributes(typeof(ReportDataType), true).Cast<ReportDataType>(), (type, x) => new { typ = type, x = x })
                        .Where(a => a.x.Type.Equals(t))
                        .Select(a => a.typ);

                    ret.AddRange(customAttributes);
                }       
            }

            return ret;
        }

        private static List<Type> FindReports(bool inherit, Type type)
        {
            var entityTypes = FindEntityTypes(true, type);
            var ret = new List<Type>();

            foreach (var _assembly in _probeAssemblies)
            {
                foreach(var t in entityTypes)
                {
                    // Unlike the field lookup, an attribute that names an abstract entity type is
                    // skipped.
                    var customAttributes = _assembly.GetTypes().Where(typ => !typ.IsAbstract)
                        .SelectMany(typ => typ.GetCustomAttributes(typeof(ReportDataType), true).Cast<ReportDataType>(), (typ, x) => new { typ = typ, x = x })
                        .Where(a => a.x.Type.Equals(t) && !a.x.Type.IsAbstract)
                        .Select(a => a.typ);

                    ret.AddRange(customAttributes);
                }
                
            }

            // Types tagged with a matching ParameterEntityType are appended after the reports,
            // without removing overlaps.
            ret.AddRange(FindParamTypes(inherit, type));

            return ret;
        }

        /// <summary>
        /// A type is yielded once per matching attribute, so a type with two tagged properties
        /// appears twice.
        /// </summary>
        private static IEnumerable<Type> FindEntityTypes(bool inherit, Type type)
        {
            var entityTp = _probeAssemblies
                .SelectMany(_assembly => _assembly.GetTypes())
                .SelectMany(t => t.GetProperties(), (t, p) => new { t, p })
                .SelectMany(a => a.p.GetCustomAttributes(typeof(EntityType), inherit).Cast<EntityType>(), (a, x) => new { a, x })
                .Where(a => a.x.Type.Equals(type))
                .Select(a => a.a.t);

            return entityTp;
        }

        private static IEnumerable<Type> FindParamTypes(bool inherit, Type type)
        {
            var entityTp = _probeAssemblies
                .SelectMany(_assembly => _assembly.GetTypes())
                .SelectMany(t => t.GetCustomAttributes(typeof(ParameterEntityType), inherit).Cast<ParameterEntityType>(), (t, x) => new { t, x })
                .Where(a => a.x.Type.Equals(type))
                .Select(a => a.t);

            return entityTp;
        }

        /// <summary>
        /// Matches on the attribute's Field name instead of its Type.
        /// </summary>
        private static IEnumerable<Type> FindEntityTypes(bool inherit, string field)
        {
            var entityTp = _probeAssemblies
                .SelectMany(_assembly => _assembly.GetTypes())
                .SelectMany(t => t.GetProperties(), (t, p) => new { t, p })
                .SelectMany(a => a.p.GetCustomAttributes(typeof(EntityType), inherit).Cast<EntityType>(), (a, x) => new { a, x })
                .Where(a => a.x.Field.Equals(field))
                .Select(a => a.a.t);

            return entityTp;
        }
    }
}
