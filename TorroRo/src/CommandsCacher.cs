/*
 * Pools command and handler objects by type, so that sending and receiving reuse instances instead
 * of allocating new ones. Each type has a list and a count of instances handed out: the first
 * count entries are in use and the rest are free, and Get and Return keep that split by swapping
 * entries. The static constructor fills the pools from the types CommandsHandler found, with one
 * instance per command type and one per handler type, and a pool grows by one whenever every
 * instance is out. Descs and handlers use separate locks.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using WelmeTix;

namespace TorroRo
{
	public static class CommandsCacher
	{
		/// <summary>
		/// Empty: calling it only makes the static constructor run.
		/// </summary>
		public static void Init()
		{
		}

		public static T GetDesc<T>() where T : CmdDesc
		{
			return (T)GetDesc(typeof(T));
		}
		
		public static CmdDesc GetDesc(Type cmdDescType)
		{
			lock (s_cmdDescSync)
			{
				Int32 index = s_cmdDescIndex[cmdDescType];

				Assert.TestStrong(s_cmdDescs.ContainsKey(cmdDescType), "Unknown cmd desc type '" + cmdDescType + "'");
				
				// All instances of this type are out, so one more is created and kept in the pool.
				if (index == s_cmdDescs[cmdDescType].Count)
				{
					Logger.LogWarning("Creating new instance of type '" + cmdDescType + "'");
					CmdDesc newCmdDesc = (CmdDesc)Activator.CreateInstance(cmdDescType);
					s_cmdDescs[cmdDescType].Add(newCmdDesc);
				}
				s_cmdDescIndex[cmdDescType] = index + 1;
				
				CmdDesc cmdDesc = s_cmdDescs[cmdDescType][index];
				// Each handed-out desc is reset, so no field value survives from its previous use.
				cmdDesc.Reset();
				return cmdDesc;
			}
		}
		
		public static void ReturnDesc(CmdDesc cmdDesc)
		{
			lock (s_cmdDescSync)
			{
				// Clears the keep flag so the next user of this instance starts without it.
				cmdDesc.DoesNotReturn = false;
				Type cmdDescType = cmdDesc.GetType();
				Int32 index = s_cmdDescIndex[cmdDescType];
				
				Assert.TestStrong(index > 0, "Try to return cmd desc but index already 0");
				Assert.TestStrong(s_cmdDescs.ContainsKey(cmdDescType), "Unknown cmd desc type '" + cmdDescType + "'");
				
				List<CmdDesc> cmdDescsList = s_cmdDescs[cmdDescType];
				Int32 actualIndex = cmdDescsList.IndexOf(cmdDesc);
				Assert.TestStrong(actualIndex >= 0, "Pool dont contains returning object");

				// Example: with [A, B, C] all out (count 3), returning A lowers the count to 2 and
				// swaps A with C, giving [C, B, A], so A is the first free entry.
				s_cmdDescIndex[cmdDescType] = --index;
				
				if (index == actualIndex)
					return;
				
				cmdDescsList[actualIndex] = cmdDescsList[index];
				cmdDescsList[index] = cmdDesc;
			}
		}
		
		public static CmdHandlerBase GetHandler(Type cmdHandlerType)
		{
			lock (s_cmdHandlerSync)
			{
				Assert.TestStrong(s_cmdHandlers.ContainsKey(cmdHandlerType), "Unknown cmd handler type '" + cmdHandlerType + "'");
				Int32 index = s_cmdHandlerIndex[cmdHandlerType];
				
				// Handler types get pools only when a desc maps to them, so only those can be
				// requested here.
				if (index == s_cmdHandlers[cmdHandlerType].Count)
				{
					Logger.LogWarning("Creating new instance of type '" + cmdHandlerType + "'");
					CmdHandlerBase newHandler = (CmdHandlerBase)Activator.CreateInstance(cmdHandlerType);
					s_cmdHandlers[cmdHandlerType].Add(newHandler);
				}
				s_cmdHandlerIndex[cmdHandlerType] = index + 1;
				return s_cmdHandlers[cmdHandlerType][index];
			}
		}
		
		public static void ReturnHandler(CmdHandlerBase cmdHandler)
		{
			lock (s_cmdHandlerSync)
			{
				Type cmdHandlerType = cmdHandler.GetType();
				Int32 index = s_cmdHandlerIndex[cmdHandlerType];
				
				Assert.TestStrong(index > 0, "Try to return cmd handler but index already 0");
				Assert.TestStrong(s_cmdHandlers.ContainsKey(cmdHandlerType), "Unknown cmd handler type '" + cmdHandlerType + "'");
				
				List<CmdHandlerBase> cmdHandlersList = s_cmdHandlers[cmdHandlerType];
				Int32 actualIndex = cmdHandlersList.IndexOf(cmdHandler);
				
				Assert.TestStrong(actualIndex >= 0, "Pool dont contains returning object");
				s_cmdHandlerIndex[cmdHandlerType] = --index;
				
				if (index == actualIndex)
					return;

				cmdHandlersList[actualIndex] = cmdHandlersList[index];
				cmdHandlersList[index] = cmdHandler;
			}
		}
		
		#region Private Fields

		const Int32 DefaultDescInstanceCount = 1;
		const Int32 DefaultHandlerInstanceCount = 1;
		
		static readonly object s_cmdDescSync = new object();
		static readonly object s_cmdHandlerSync = new object();
		static readonly Dictionary<Type, Int32> s_cmdDescIndex = new Dictionary<Type, Int32>();
		static readonly Dictionary<Type, Int32> s_cmdHandlerIndex = new Dictionary<Type, Int32>();
		static readonly Dictionary<Type, List<CmdDesc>> s_cmdDescs = new Dictionary<Type, List<CmdDesc>>();
		static readonly Dictionary<Type, List<CmdHandlerBase>> s_cmdHandlers = new Dictionary<Type, List<CmdHandlerBase>>();
		#endregion
		
		static CommandsCacher()
		{
			try
			{
				// Runs CommandsHandler's static constructor first, so its type lists are filled
				// before the loop reads them.
				CommandsHandler.Init();

				foreach (Type descType in CommandsHandler.CmdDescs)
				{
					#region Desc
					List<CmdDesc> descs = new List<CmdDesc>(DefaultDescInstanceCount);
					for (Int32 i = 0; i < DefaultDescInstanceCount; ++i)
					{
						CmdDesc desc = (CmdDesc)Activator.CreateInstance(descType);
						descs.Add(desc);
					}
					s_cmdDescs.Add(descType, descs);
					s_cmdDescIndex.Add(descType, 0);
					#endregion
					
					#region Handle
					List<CmdHandlerBase> handlers = new List<CmdHandlerBase>(DefaultHandlerInstanceCount);
					
					// Desc types with no handler get a desc pool but no handler pool.
					Type handlerType = CommandsHandler.GetCmdHandlerByCmdDescTry(descType);
					if (handlerType != null)
					{
						for (Int32 i = 0; i < DefaultHandlerInstanceCount; ++i)
						{
							CmdHandlerBase handler = (CmdHandlerBase)Activator.CreateInstance(handlerType);
							handlers.Add(handler);
						}
						s_cmdHandlers.Add(handlerType, handlers);
						s_cmdHandlerIndex.Add(handlerType, 0);
					}
					#endregion
				}
			}
			catch(Exception ex)
			{
				// A failure is wrapped and rethrown from a delegate passed to MainThread.Call
				// instead of escaping the static constructor.
				MainThread.Call(() => { throw new Exception(string.Empty, ex); });
			}
		}
	}
}
