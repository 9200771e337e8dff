namespace RalnoRa.Utils.Engines
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Threading;

    /// <summary>
    /// Builds, at run time, a class with one public read/write property per name and type given,
    /// so the layout engine can read flat data (a report header with its details, the rows of a
    /// table) through ordinary properties.
    /// </summary>
    public class DynamicObjectBuilder
    {
        private static readonly object _lock = new object();
        private static ModuleBuilder _module;
        private static int _counter;

        public DynamicObjectBuilder(List<KeyValuePair<string, Type>> properties, string typeName)
        {
            GeneratedType = BuildType(properties ?? new List<KeyValuePair<string, Type>>(), typeName);
        }

        public Type GeneratedType { get; private set; }

        public object GetNewInstance()
        {
            return Activator.CreateInstance(GeneratedType);
        }

        private static Type BuildType(List<KeyValuePair<string, Type>> properties, string typeName)
        {
            lock (_lock)
            {
                if (_module == null)
                {
                    AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(
                        new AssemblyName("RalnoRa.DynamicObjects"), AssemblyBuilderAccess.Run);
                    _module = assembly.DefineDynamicModule("RalnoRa.DynamicObjects");
                }

                // Every build gets a type name of its own, since a module cannot hold two types
                // with the same name; the given name is kept as its start.
                string name = (string.IsNullOrEmpty(typeName) ? "DynamicObject" : typeName) + "_" + Interlocked.Increment(ref _counter);
                TypeBuilder type = _module.DefineType(name, TypeAttributes.Public | TypeAttributes.Class);

                var defined = new HashSet<string>(StringComparer.Ordinal);
                foreach (KeyValuePair<string, Type> property in properties)
                {
                    if (string.IsNullOrEmpty(property.Key) || !defined.Add(property.Key))
                    {
                        continue;
                    }
                    DefineProperty(type, property.Key, property.Value ?? typeof(object));
                }
                return type.CreateType();
            }
        }

        private static void DefineProperty(TypeBuilder type, string name, Type propertyType)
        {
            FieldBuilder field = type.DefineField("_" + name, propertyType, FieldAttributes.Private);
            PropertyBuilder property = type.DefineProperty(name, System.Reflection.PropertyAttributes.None, propertyType, null);
            const MethodAttributes accessor = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

            MethodBuilder getter = type.DefineMethod("get_" + name, accessor, propertyType, Type.EmptyTypes);
            ILGenerator il = getter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);

            MethodBuilder setter = type.DefineMethod("set_" + name, accessor, null, new[] { propertyType });
            il = setter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, field);
            il.Emit(OpCodes.Ret);

            property.SetGetMethod(getter);
            property.SetSetMethod(setter);
        }
    }

    public static class DataTableExtensions
    {
        /// <summary>
        /// One object per row, of a type built with one property per column (the column's type;
        /// DBNull becomes the type's default). The built type is returned in rowType.
        /// </summary>
        public static List<object> ToList(this DataTable table, out Type rowType)
        {
            var properties = new List<KeyValuePair<string, Type>>();
            foreach (DataColumn column in table.Columns)
            {
                properties.Add(new KeyValuePair<string, Type>(column.ColumnName, column.DataType));
            }
            var builder = new DynamicObjectBuilder(properties, string.IsNullOrEmpty(table.TableName) ? "Row" : table.TableName);
            rowType = builder.GeneratedType;

            var list = new List<object>();
            foreach (DataRow row in table.Rows)
            {
                object item = builder.GetNewInstance();
                foreach (DataColumn column in table.Columns)
                {
                    if (!row.IsNull(column))
                    {
                        PropertyInfo property = rowType.GetProperty(column.ColumnName);
                        if (property != null)
                        {
                            property.SetValue(item, row[column], null);
                        }
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
