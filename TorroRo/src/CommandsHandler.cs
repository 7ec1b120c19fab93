/*
 * Finds every command and handler type by reflection once, when the class is first used, and gives
 * each command type a stable index that the connection sends as its one-byte wire id. The static
 * constructor scans the assembly named Assembly-CSharp, or the entry assembly if that one is not
 * loaded, plus the assemblies it references. It then sorts the command types and maps each command
 * type to the handler whose CmdHandlerAttribute names it. The lookups read these lists, and the
 * index of a command type is its position in the sorted list.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using WelmeTix;

namespace TorroRo
{
	public static class CommandsHandler
	{
		/// <summary>
		/// Has no body; a call only triggers the static constructor.
		/// </summary>
		public static void Init()
		{
		}

		public static Type TryGetCmdDescByIndex(Int32 index)
		{
			// Out-of-range indexes give null rather than throwing, which OnDataRecieved treats as
			// bad data.
			if (index < 0 || index >= s_cmdDescs.Count)
				return null;
			
			return s_cmdDescs[index];
		}
		
		public static Int32 GetCmdDescIndex(Type cmdDesc)
		{
			Assert.TestStrong(s_cmdDescs.Contains(cmdDesc), "Unknown cmd desc '" + cmdDesc + "'");
			// This is the byte CmdToBuffer writes; both ends get the same value only if they
			// register the same command types.
			return s_cmdDescs.IndexOf(cmdDesc);
		}
		
		#region Handler
		public static Type GetCmdHandlerByCmdDescTry(Type cmdDesc)
		{
			Type result;
			if (s_descHandlers.TryGetValue(cmdDesc, out result))
				return result;

			return null;
		}
		
		public static Type GetCmdHandlerByCmdDesc(Type cmdDesc)
		{
			Assert.TestStrong(s_descHandlers.ContainsKey(cmdDesc), "No handler for cmd desc '" + cmdDesc + "'");
			return s_descHandlers[cmdDesc];
		}
		
		/// <summary>
		/// Same lookup as GetCmdHandlerByCmdDescTry: null when the desc has no handler.
		/// </summary>
		public static Type TryGetCmdHandlerByCmdDesc(Type cmdDesc)
		{
			Type result;
			s_descHandlers.TryGetValue(cmdDesc, out result);
			return result;
		}
		#endregion
		
		internal static List<Type> CmdDescs
		{
			get
			{
				return s_cmdDescs;
			}
		}
		
		internal static List<Type> CmdHandlers
		{
			get
			{
				return s_cmdHandlers;
			}
		}

		/// <summary>
		/// Assemblies with these exact names are not scanned, nor are those whose names start with
		/// System.
		/// </summary>
		readonly static String[] IgnoredAssemblies = new String[]{ "mscorlib", "System", "UnityEngine", "UnityEditor" };
		static readonly List<Type> s_cmdDescs = new List<Type>();
		static readonly List<Type> s_cmdHandlers = new List<Type>();
		static readonly Dictionary<Type, Type> s_descHandlers = new Dictionary<Type, Type>();
		
		static void GetCmdDescsAndHandlers(List<AssemblyName> checkedAssemblies, Assembly checkAssembly)
		{
			Type[] types = checkAssembly.GetTypes();
			foreach(Type type in types)
			{
				if (!type.IsClass)
					continue;
				
				// As a result, a command declared inside another class never gets an index.
				if (type.IsNested)//Проверка на вложенный в другой класс
					continue;

				if (type.IsAbstract)
					continue;

				if (type.IsSubclassOf(typeof(CmdDesc)))
				{
					s_cmdDescs.Add(type);
					continue;
				}

				if (!type.IsSubclassOf(typeof(CmdHandlerBase)))
					continue;

				Type baseHandlerType = null;
				bool hasDerivedHandler = false;
				for (Int32 i = 0; i < s_cmdHandlers.Count; ++i)
				{
					Type cmdHandler = s_cmdHandlers[i];
					Assert.TestStrong(cmdHandler != type, "Handler list already contains this type");
					
					// A handler derived from one already found replaces it, and a base of one
					// already found is skipped, so only the most derived handler stays.
					if (type.IsSubclassOf(cmdHandler))
					{
						baseHandlerType = cmdHandler;
						break;
					}
					if (cmdHandler.IsSubclassOf(type))
					{
						hasDerivedHandler = true;
						break;
					}
				}
				if (hasDerivedHandler)
					continue;
				if (baseHandlerType != null)
					s_cmdHandlers.Remove(baseHandlerType);
				
				s_cmdHandlers.Add(type);
			}
			// Recording the name stops the recursion from scanning this assembly again through
			// another reference.
			checkedAssemblies.Add(checkAssembly.GetName());
		}
		
		static void GetCmdDescsAndHandlersRecursivly(List<AssemblyName> checkedAssemblies, Assembly checkAssembly)
		{
			GetCmdDescsAndHandlers(checkedAssemblies, checkAssembly);
			AssemblyName[] assemblies = checkAssembly.GetReferencedAssemblies();
			foreach (AssemblyName assemblyName in assemblies)
			{
				if (assemblyName.Name.StartsWith("System."))
					continue;
				
				if (IgnoredAssemblies.Contains(assemblyName.Name))
					continue;

				// Names are compared by full name, so a different version of the same assembly is
				// still scanned.
				if (checkedAssemblies.Any(t => t.FullName.Equals(assemblyName.FullName)))
					continue;
				
				try
				{
					Assembly newAssembly = Assembly.Load(assemblyName);
					GetCmdDescsAndHandlersRecursivly(checkedAssemblies, newAssembly);
				}
				catch(Exception)
				{
					Logger.Log(assemblyName.Name);
					// The failing assembly's name is logged, then the load error propagates.
					throw;
				}
			}
		}
		
		static Type GetHandlerDescByAttribute(Type cmdHandler)
		{
			// With inherit true, a handler without its own attribute uses the one on its base
			// class.
			Object[] attributes = cmdHandler.GetCustomAttributes(typeof(CmdHandlerAttribute), true);
			if (attributes.Length == 0)
				return null;
			
			Assert.TestStrong(attributes.Length == 1, "More than one attributes found for type '" + cmdHandler + "'");
			CmdHandlerAttribute attribute = (CmdHandlerAttribute)attributes[0];
			return attribute.DescType;
		}

		[Conditional("DEBUG_COMMANDS_HANDLER")]
		static void Log(String msg)
		{
			Logger.Log("CommandsHandler: " + msg);
		}

		static CommandsHandler()
		{
			try
			{
				List<AssemblyName> assemblies = new List<AssemblyName>();
                Assembly[] assembliess = AppDomain.CurrentDomain.GetAssemblies();
                Assembly currentAssembly = assembliess.FirstOrDefault(assembly => assembly.GetName().Name == "Assembly-CSharp");
                if (currentAssembly == null)
                {
                    currentAssembly = Assembly.GetEntryAssembly();
                }
				GetCmdDescsAndHandlersRecursivly(assemblies, currentAssembly);
				
				// Each handler must serve a distinct command, so there cannot be more handlers
				// than commands.
				Assert.TestStrong(s_cmdDescs.Count >= s_cmdHandlers.Count, "Cmd descs not equals to cmd handlers");
				// The count must fit in the single index byte used on the wire.
				Assert.TestStrong(() => {
					Int32 maxSize = Mathi.Pow(256, 1) - 1;
					return s_cmdDescs.Count <= maxSize;
				}, "Application containt more commands '" + s_cmdDescs.Count + "' than command index size");

				// Sorting by full name (ordinal, so no culture changes the order) makes the indexes
				// independent of load order, as long as both ends have the same types.
				s_cmdDescs = s_cmdDescs.OrderBy(t => t.FullName, StringComparer.Ordinal).ToList();
				
				foreach (Type handler in s_cmdHandlers)
				{
					Type desc = GetHandlerDescByAttribute(handler);
					Assert.TestStrong(desc != null, "Handler '" + handler + "' has no CmdHandlerAttribute attribute");
					Assert.TestStrong(!s_descHandlers.ContainsKey(desc)
								, () => "Handler '" + handler + "' implement desc '" + desc + "' that already implemented by '" 
								+ s_descHandlers[desc] + "'");

					s_descHandlers.Add(desc, handler);
				}
			}
			catch(Exception ex)
			{
				// A failure is wrapped and rethrown from a delegate passed to MainThread.Call.
				MainThread.Call(() => { throw new Exception(string.Empty, ex); });
			}
		}
	}
}
