// Host example for the processes, doing the process manager's part (the manager is not in this
// repo): makes the named BusinessProcess of VSFProcesses, asks IsProcessReady and, when ready, runs
// Execute in the form the process provides: Execute(out exceptions) for the club processes (given
// the club, order group and selected membership ids), Execute(file) for each in-queue file named
// with the process's FilePrefix when it has no Execute() of its own, else Execute().
// Usage: mono ProcessHost.exe <process class> [<int> ...] [--members <membership id> ...]
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Processes;

namespace ProcessHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: ProcessHost <process class> [<int> ...] [--members <membership id> ...]");
				return 2;
			}
			ArrayList parameters = new ArrayList();
			Hashtable members = null;
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == "--members")
					members = new Hashtable();
				else if (members != null)
					members[int.Parse(args[i])] = null;
				else
					parameters.Add(int.Parse(args[i]));
			}
			if (members != null)
				parameters.Add(members);
			Type type = typeof(BackupProcess).Assembly.GetType("GARLAVEX.Processes." + args[0], true);
			BusinessProcess process = (BusinessProcess)Activator.CreateInstance(type, parameters.ToArray());

			if (!process.IsProcessReady())
			{
				Console.WriteLine("{0} is not ready", args[0]);
				return 0;
			}
			if (type.GetMethod("Execute", new Type[] { typeof(ArrayList).MakeByRefType() }).DeclaringType == type)
			{
				ArrayList exceptions;
				Console.WriteLine("{0} done: {1}", args[0], process.Execute(out exceptions));
				foreach (Exception e in exceptions)
					Console.WriteLine("  {0}", e.Message);
				return 0;
			}
			FieldInfo prefix = type.GetField("FilePrefix");
			MethodInfo fileExecute = type.GetMethod("Execute", new Type[] { typeof(string) });
			if (prefix != null && fileExecute != null && type.GetMethod("Execute", Type.EmptyTypes).DeclaringType != type)
			{
				foreach (string file in Directory.GetFiles(GlobalRegistry.MachineConfig.InQueue, prefix.GetValue(null) + "*.*"))
					Console.WriteLine("{0} {1}: {2}", args[0], Path.GetFileName(file), fileExecute.Invoke(process, new object[] { file }));
				return 0;
			}
			process.Execute();
			Console.WriteLine("{0} done", args[0]);
			return 0;
		}
	}
}
