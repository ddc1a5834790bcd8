// Host example for the processes, doing the process manager's part (the manager is not in this
// repo): makes the named BusinessProcess of VSFProcesses, asks IsProcessReady and, when ready, runs
// Execute in the form the process provides: Execute(out exceptions) for the club processes (given
// the club, order group and selected membership ids), Execute(selected orders, file) for the FedEx
// and UPS exports, Execute(file) for each in-queue file named with the process's FilePrefix when it
// has no Execute() of its own, else Execute(). OrderProcess, which is no BusinessProcess, is run as
// the program that receives Central's orders runs it: on each order of a Central sales orders
// document (CentralSalesOrdersDTO), CreateOrderPurchaser and CreateOrderReceiver, then the order
// is saved as a store order.
// Usage: mono ProcessHost.exe <process class> [<int> ...] [--members <membership id> ...]
//            [--orders <order id> ...] [--file <export file, or Central's orders for OrderProcess>]
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GARLAVEX.DTOs;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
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
				Console.Error.WriteLine("usage: ProcessHost <process class> [<int> ...] [--members <membership id> ...] [--orders <order id> ...] [--file <path>]");
				return 2;
			}
			ArrayList parameters = new ArrayList();
			Hashtable members = null;
			Hashtable orders = null;
			Hashtable selection = null;
			string file = null;
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == "--members")
					selection = members = new Hashtable();
				else if (args[i] == "--orders")
					selection = orders = new Hashtable();
				else if (args[i] == "--file" && i + 1 < args.Length)
					file = args[++i];
				else if (selection != null)
					selection[int.Parse(args[i])] = selection == orders ? new EntitySelection(int.Parse(args[i]), null) : null;
				else
					parameters.Add(int.Parse(args[i]));
			}
			if (members != null)
				parameters.Add(members);
			Type type = typeof(BackupProcess).Assembly.GetType("GARLAVEX.Processes." + args[0], true);
			try
			{
				if (type == typeof(OrderProcess))
					return ReceiveCentralOrders(file);
				return Run(args[0], type, (BusinessProcess)Activator.CreateInstance(type, parameters.ToArray()), orders, file);
			}
			catch (BusinessException e)
			{
				Console.WriteLine("{0} refused: {1}", args[0], Describe(e));
				return 1;
			}
		}

		static int Run(string name, Type type, BusinessProcess process, Hashtable orders, string file)
		{
			if (!process.IsProcessReady())
			{
				Console.WriteLine("{0} is not ready", name);
				return 0;
			}
			if (type.GetMethod("Execute", new Type[] { typeof(ArrayList).MakeByRefType() }).DeclaringType == type)
			{
				ArrayList exceptions;
				Console.WriteLine("{0} done: {1}", name, process.Execute(out exceptions));
				foreach (Exception e in exceptions)
					Console.WriteLine("  {0}", Describe(e));
				return 0;
			}
			MethodInfo export = type.GetMethod("Execute", new Type[] { typeof(Hashtable), typeof(string) });
			if (export != null)
			{
				if (file == null)
				{
					Console.Error.WriteLine("{0} needs --orders <order id> ... --file <path>", name);
					return 2;
				}
				Console.WriteLine("{0} {1}: {2}", name, file, export.Invoke(process, new object[] { orders, file }));
				return 0;
			}
			FieldInfo prefix = type.GetField("FilePrefix");
			MethodInfo fileExecute = type.GetMethod("Execute", new Type[] { typeof(string) });
			if (prefix != null && fileExecute != null && type.GetMethod("Execute", Type.EmptyTypes).DeclaringType != type)
			{
				string[] inFiles = Directory.GetFiles(GlobalRegistry.MachineConfig.InQueue, prefix.GetValue(null) + "*.*");
				foreach (string inFile in inFiles)
					Console.WriteLine("{0} {1}: {2}", name, Path.GetFileName(inFile), fileExecute.Invoke(process, new object[] { inFile }));
				if (inFiles.Length == 0)
					Console.WriteLine("{0}: no {1}* file in {2}", name, prefix.GetValue(null), GlobalRegistry.MachineConfig.InQueue);
				return 0;
			}
			process.Execute();
			Console.WriteLine("{0} done", name);
			return 0;
		}

		static int ReceiveCentralOrders(string file)
		{
			if (file == null)
			{
				Console.Error.WriteLine("OrderProcess needs --file <Central sales orders document>");
				return 2;
			}
			OrderProcess process = new OrderProcess();
			CentralSalesOrdersDTO dto = new CentralSalesOrdersDTO();
			using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
			{
				dto.BeginDeserialization(stream);
				SalesOrder order;
				while ((order = (SalesOrder)dto.DeserializeNextObject()) != null)
				{
					process.CreateOrderPurchaser(order);
					process.CreateOrderReceiver(order);
					order.Save();
					Console.WriteLine("OrderProcess: Central order {0} is store order {1} (customer {2}, ship-to {3})",
						BusinessId.DisplayId(order.GarlavexId), BusinessId.DisplayId(order.Id),
						order.Purchaser == null ? "none" : BusinessId.DisplayId(order.Purchaser.Id), BusinessId.DisplayId(order.ShipToId));
				}
				dto.EndDeserialization();
			}
			return 0;
		}

		// BusinessException leaves Message unset: its reason, and the entity it is about, say what was refused.
		static string Describe(Exception e)
		{
			BusinessException refusal = e as BusinessException;
			if (refusal == null)
				return e.Message;
			return refusal.EntityInfo == null ? refusal.Reason : refusal.EntityInfo + ": " + refusal.Reason;
		}
	}
}
