// Stand-in for the CS-Script library (CSScriptLibrary), which is not served here. It offers only
// what the program calls: CSScript.LoadCode(code), Assembly.CreateObject(typeName) and
// TryAlignToInterface<T>(). The code is compiled in memory with the framework's C# compiler
// (CSharpCodeProvider; under Mono, its mcs), referencing every assembly loaded in the process.
// Unlike CS-Script, TryAlignToInterface does no duck typing: the object must implement the
// interface.
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;

namespace CSScriptLibrary
{
    public static class CSScript
    {
        /// <summary>
        /// Compiles the C# source into an in-memory assembly; compile errors are thrown with their
        /// line numbers.
        /// </summary>
        public static Assembly LoadCode(string scriptText)
        {
            using (var provider = new CSharpCodeProvider())
            {
                var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location) && !parameters.ReferencedAssemblies.Contains(assembly.Location))
                        parameters.ReferencedAssemblies.Add(assembly.Location);
                }
                var results = provider.CompileAssemblyFromSource(parameters, scriptText);
                if (results.Errors.HasErrors)
                {
                    var message = new StringBuilder("Script compilation failed:");
                    foreach (CompilerError error in results.Errors)
                    {
                        if (!error.IsWarning)
                            message.AppendLine().AppendFormat("({0},{1}): {2} {3}", error.Line, error.Column, error.ErrorNumber, error.ErrorText);
                    }
                    throw new ApplicationException(message.ToString());
                }
                return results.CompiledAssembly;
            }
        }
    }

    public static class CSScriptExtensions
    {
        /// <summary>
        /// An instance of the named public class of the script, or of its first public class when
        /// the name is "*".
        /// </summary>
        public static object CreateObject(this Assembly assembly, string typeName)
        {
            var type = typeName == "*"
                ? assembly.GetExportedTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract)
                : assembly.GetType(typeName) ?? assembly.GetExportedTypes().FirstOrDefault(t => t.Name == typeName);
            if (type == null)
                throw new ApplicationException("The script has no public class " + typeName + ".");
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// The object as T when it implements T; otherwise null, or an exception when
        /// throwOnError is set.
        /// </summary>
        public static T TryAlignToInterface<T>(this object obj, bool throwOnError) where T : class
        {
            var result = obj as T;
            if (result == null && throwOnError)
                throw new InvalidCastException("The script object does not implement " + typeof(T).FullName + ".");
            return result;
        }
    }
}
