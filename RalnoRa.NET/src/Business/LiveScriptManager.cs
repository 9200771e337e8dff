/*
 * Keeps an in-memory list of LiveScript records, loaded from a ConfigProvider, and mirrors each
 * add or delete to that provider. Records are matched by interface name, entity type name and,
 * when a scriptId is given, by Id. Save and Remove replace or drop the first match. The lookup
 * methods compile a record's ScriptData with CS-Script and align the created object to interface
 * T. GenerateEmptyScript builds a class skeleton with one stub per ordinary interface method, and
 * records ReadOnlyBlock offsets for the text around each "//Code goes here" marker.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using RalnoRa.Utils;
using RalnoRa.Entities;
using CSScriptLibrary;

namespace RalnoRa.Business
{
	public class LiveScriptManager
	{
		/// <summary>
		/// The &lt;&lt;ClassName&gt;&gt; placeholder is replaced in GenerateEmptyScript, and
		/// SCRIPT_FOOTER's closing brace matches the brace this header opens.
		/// </summary>
		private const string SCRIPT_HEADER = "using System;\nusing System.ComponentModel;\nusing RalnoRa.Framework;\nusing RalnoRa.Business;\nusing RalnoRa.Utils;\nusing RalnoRa.Data;\nusing RalnoRa.Entities;\nusing System.Windows;\n\npublic class <<ClassName>> {";
		private const string SCRIPT_FOOTER = @"}";

		/// <summary>
		/// Every generated method body holds exactly one marker, and GenerateEmptyScript splits the
		/// script on it to find the read-only blocks.
		/// </summary>
		private const string BLOCK_BREAK = "\n\t\t//Code goes here\n";
		/// <summary>
		/// {0} is the C# type name and {1} is the initial value literal, for example "\n\t\tint
		/// returnValue = 0;".
		/// </summary>
		private const string RETURN_OBJECT = "\n\t\t{0} returnValue = {1};";

		private Data.ConfigProvider configProvider = new Data.ConfigProvider();
		List<LiveScript> allScripts = new List<LiveScript>();

		public LiveScriptManager()
		{
			// The list is loaded once here, and Save and Remove keep it in step with the provider
			// afterwards.
			this.allScripts = configProvider.GetAll<LiveScript>();
		}

		public void Save(string scriptId, Type interfaceType, Type entityType, LiveScript script)
		{
			LiveScript deleteScript = null;
			foreach (var loopScript in allScripts)
			{
				// The match uses the incoming script's own Interface and EntityType values, not
				// the names of the interfaceType and entityType arguments.
				if (loopScript.Interface == script.Interface && loopScript.EntityType == script.EntityType)
				{
					// An empty or whitespace scriptId lets the first record with matching names be
					// replaced, whatever its Id.
					if (!string.IsNullOrWhiteSpace(scriptId) && scriptId != loopScript.Id.ToString()) continue;
					deleteScript = loopScript;
					break;
				}
			}
			if (deleteScript != null)
			{
				allScripts.Remove(deleteScript);
				configProvider.Delete(deleteScript);
			}

			// The script is stamped with the simple type names, which are the keys the lookups
			// compare against.
			script.Interface = interfaceType.Name;
			script.EntityType = entityType.Name;
			allScripts.Add(script);
			configProvider.Save(script);
		}

		public void Remove(string scriptId, Type interfaceType, Type entityType, LiveScript script)
		{
			LiveScript deleteScript = null;
			foreach (var loopScript in allScripts)
			{
				if (loopScript.Interface == script.Interface && loopScript.EntityType == script.EntityType)
				{
					// Uses the same matching rule as Save, but only the first match is deleted and
					// nothing is added.
					if (!string.IsNullOrWhiteSpace(scriptId) && scriptId != loopScript.Id.ToString()) continue;
					deleteScript = loopScript;
					break;
				}
			}
			if (deleteScript != null)
			{
				allScripts.Remove(deleteScript);
				configProvider.Delete(deleteScript);
			}
		}

		/// <summary>
		/// T is the interface and Z the entity type, and both are compared by simple Name, so types
		/// with equal names in different namespaces match alike.
		/// </summary>
		public T GetCompiledScript<T, Z>(string scriptId = null) where T : class
		{
			foreach (var loopScript in allScripts)
			{
				if (loopScript.Interface == typeof(T).Name && loopScript.EntityType == typeof(Z).Name)
				{
					if (!string.IsNullOrWhiteSpace(scriptId) && loopScript.Id.ToString() != scriptId) continue;
					try
					{
						T returnValue = null;
						if (string.IsNullOrWhiteSpace(scriptId) || loopScript.Id.ToString() == scriptId)
						{
							// The wildcard "*" asks CS-Script for an object of a class in the
							// compiled code, which is then aligned to T.
							returnValue = CSScript.LoadCode(loopScript.ScriptData).CreateObject("*").TryAlignToInterface<T>(true);
						}
						return returnValue;
					}
					catch (Exception exc)
					{
						// A compile or alignment failure is logged and gives null, the same result
						// as having no matching record.
						Console.WriteLine(exc);
						Utils.Log.Write(exc);
						return null;
					}
				}
			}
			return null;
		}

		public LiveScript GetFullScriptObject(string scriptId, Type interfaceType, Type entityType)
		{
			foreach (var loopScript in allScripts)
			{
				if (loopScript.Interface == interfaceType.Name && loopScript.EntityType == entityType.Name)
				{
					if (!string.IsNullOrWhiteSpace(scriptId) && loopScript.Id.ToString() != scriptId) continue;
					// This returns the instance held in allScripts, so changes made to it are seen
					// by later lookups.
					return loopScript;
				}
			}
			return null;
		}

		public T CompileScript<T, Z>(LiveScript script) where T : class
		{
			try
			{
				// On a name mismatch, null is returned without compiling.
				if (script.Interface == typeof(T).Name && script.EntityType == typeof(Z).Name)
				{
					return CSScript.LoadCode(script.ScriptData).CreateObject("*").TryAlignToInterface<T>(true);
				}
				else return null;
			}
			catch (Exception exc)
			{
				Console.WriteLine(exc);
				Utils.Log.Write(exc);
				return null;
			}
		}

		public LiveScript GenerateEmptyScript(Type interfaceType, Type entityType, string className = "Script")
		{
			var scriptHeader = SCRIPT_HEADER.Replace("<<ClassName>>", className);

			StringBuilder sb = new StringBuilder();
			Microsoft.CSharp.CSharpCodeProvider c = new Microsoft.CSharp.CSharpCodeProvider();
			var iFace = interfaceType;

			sb.Append(scriptHeader);
			sb.AppendLine();
			foreach (var m in iFace.GetMembers().OfType<System.Reflection.MethodInfo>().Where(mi => !mi.IsSpecialName))
			{
				// Only ordinary methods of the interface are written out; properties, events and
				// their accessors are skipped.
				var methodReturnType = c.GetTypeOutput(new System.CodeDom.CodeTypeReference(((System.Reflection.MethodInfo)m).ReturnType));
				// For int Count(string name), this line and the parameter loop produce "\tpublic
				// int Count (string name) {".
				sb.AppendFormat("\tpublic {0} {1} (", methodReturnType, m.Name);
				var parameters = ((System.Reflection.MethodInfo)m).GetParameters();
				foreach (var p in parameters)
				{
					var paremeterType = c.GetTypeOutput(new System.CodeDom.CodeTypeReference(p.ParameterType));
					sb.AppendFormat("{0} {1}, ", paremeterType, p.Name);
				}
				if (parameters.Length > 0)
					sb.Remove(sb.Length - 2, 2);    //remove comma
				sb.Append(") {");
				if (((System.Reflection.MethodInfo)m).ReturnType != typeof(void))
				{
					if (((System.Reflection.MethodInfo)m).ReturnType.IsValueType)
					{
						// The default value's text is lower-cased, so bool yields "false" and int
						// yields "0".
						sb.AppendFormat(RETURN_OBJECT, c.GetTypeOutput(new System.CodeDom.CodeTypeReference(((System.Reflection.MethodInfo)m).ReturnType)), Activator.CreateInstance(((System.Reflection.MethodInfo)m).ReturnType).ToString().ToLower());
					}
					else
					{
						sb.AppendFormat(RETURN_OBJECT, c.GetTypeOutput(new System.CodeDom.CodeTypeReference(((System.Reflection.MethodInfo)m).ReturnType)), "null");
					}
					sb.Append(BLOCK_BREAK);
					sb.Append("\t\treturn returnValue;\n");
				}
				else sb.Append(BLOCK_BREAK);
				sb.Append("\t}");
				sb.AppendLine();
			}
			sb.AppendLine("}");

			string script = sb.ToString();

			List<ReadOnlyBlock> baseBlocks = new List<ReadOnlyBlock>();
			// n markers split the script into n + 1 blocks, which are the read-only regions.
			string[] blocks = script.Split(new string[] { BLOCK_BREAK }, StringSplitOptions.None);
			int currentOffset = 0;
			foreach (string b in blocks)
			{
				baseBlocks.Add(new ReadOnlyBlock() { StartOffset = currentOffset, Length = b.Length });
				// The marker is 20 characters long, so with a two-character NewLine the added term
				// is 20 and each StartOffset is the block's position in script.
				currentOffset += b.Length + (BLOCK_BREAK + StreamWriter.Null.NewLine).Length - 2;
			}

			return new LiveScript()
			{
				Interface = interfaceType.Name,
				EntityType = entityType.Name,
				ScriptData = script,
				BaseBlocks = baseBlocks,
				Version = ScriptInterface.CurrentVersion(interfaceType)
			};
		}

		/// <summary>
		/// Carries the interface type, entity type and script Id for handlers of script-related
		/// events.
		/// </summary>
		public class LiveScriptArgs : EventArgs
		{
			public Type InterfaceType { get; set; }
			public Type EntityType { get; set; }
			public Guid ScriptId { get; set; }
		}
	}
}
