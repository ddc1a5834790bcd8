using System;
using System.IO;
using System.Reflection;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// AssemblyUtils provide basic routines to load DLLs, get classes, and create objects.
	/// </summary>
	public class AssemblyUtils
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AssemblyUtils()
		{
		}

		/// <summary>
		/// Load .NET Assemby i.e. System.Web, System.Web.Security
		/// </summary>
		/// <param name="name">name of assembly to load</param>
		/// <returns>Assembly loaded</returns>
		public static Assembly LoadAssembly(string name)
		{
			// Every failure is rethrown as a plain Exception carrying only the original message,
			// so callers cannot catch by the original exception type.
			string strError  = null;
			Assembly assembly = null;

			try 
			{
				assembly = System.Reflection.Assembly.Load(name);
			}
			catch (Exception e) 
			{
				strError = string.Format("Unable to load Assembly - {0}  Error={1}",
					name, e.Message);
				Logger.LogError(Logger.Logs.Utility, "LoadAssembly()", null, null, strError);
				throw new Exception(strError);
			}	

			return assembly;
		}

		/// <summary>
		/// Load .NET Assemby from File Path i.e. C:\VSF\GARLAVEX.Platform.DAL.dll
		/// </summary>
		/// <param name="filePath">filePath of assembly to load</param>
		/// <returns>Assembly loaded</returns>
		public static Assembly LoadAssemblyFromFile(string filePath)
		{
			string strError  = null;
			Assembly assembly = null;

			try 
			{
				// The full path is the machine's own (Mono, MONO_IOMAP): there Mono finds the assembly's references.
				assembly = System.Reflection.Assembly.LoadFrom(Path.GetFullPath(filePath));
			}
			catch (Exception e) 
			{
				strError = string.Format("Unable to load Assembly - {0}  Error={1}",
					filePath, e.Message);
				Logger.LogError(Logger.Logs.Utility, "LoadAssembly()", null, null, strError);
				throw new Exception(strError);
			}	

			return assembly;
		}

		//Find AppDomain DLL i.e. GARLAVEX.Platform.DAL.dll
		public static Assembly FindAssembly(string dllName) 
		{
			// Find and match the ItemType with the Entity
			Assembly[] aAssy = AppDomain.CurrentDomain.GetAssemblies();
			dllName = Path.GetFileNameWithoutExtension(dllName);
			dllName = dllName.ToLower();
			foreach (Assembly assy in aAssy) 
			{
				String aName = assy.GetName().Name.ToLower();
				if (aName == dllName) 
					return assy;
			}
			return null;
		}

		/// <summary>
		/// Returns null, never throws, for empty names, an unknown type or a failed instance. When
		/// the assembly is not loaded it also returns null, and nothing is logged. The full type
		/// name is nameSpace + "." + objName.
		/// </summary>
		public static object CreateAssemblyObject(string dllName, string nameSpace, string objName) 
		{
			object obj = null;

			// Verify the Name Parameters
			string strError;
			if (dllName == null || dllName.Length < 1)
			{
				strError = string.Format("Invalid DLL Name so Object Create Failed!");
				Logger.LogError(Logger.Logs.Entity, "EntityFactory.CreateAssemblyObject()", null, null, strError);
				return null;
			}

			if (nameSpace == null || nameSpace.Length < 1)
			{
				strError = string.Format("Invalid Name Space so Object Create Failed!");
				Logger.LogError(Logger.Logs.Entity, "EntityFactory.CreateAssemblyObject()", null, null, strError);
				return null;
			}

			if (objName == null || objName.Length < 1)
			{
				strError = string.Format("Invalid Entity Name so Object Create Failed!");
				Logger.LogError(Logger.Logs.Entity, "EntityFactory.CreateAssemblyObject()", null, null, strError);
				return null;
			}

			// Find and match the ItemType with the Entity
			Assembly assy = AssemblyUtils.FindAssembly(dllName);
			if (assy != null) 
			{
				// Use Reflection to create entity
				String eType = nameSpace + "." + objName;
				Type type = assy.GetType(eType);
				if (type == null)
				{
					string strMsg = string.Format("Failed to Get Class Type {0} in {1} so Entity {2} Create Failed!", eType, dllName, objName);
					Logger.LogError(Logger.Logs.Entity, "EntityFactory.CreateAssemblyObject()", null, null, strMsg);
					return null;
				}

				// Needs a public parameterless constructor; otherwise Activator throws, and this
				// method does not catch it.
				obj = Activator.CreateInstance(type);
				if (obj == null)
				{
					string strMsg = string.Format("Failed to Create Instance of Class Object of Type {0} in {1} so Entity {2} Create Failed!", eType, dllName, objName);
					Logger.LogError(Logger.Logs.Entity, "EntityFactory.CreateAssemblyObject()", null, null, strMsg);
					return null;
				}
			}
			return obj;
		}
	}
}
