// Does installutil's part for the project's installers: Mono's installutil accepts no parameters of
// an installer's own (/NAME=value) and its InstallContext does not split them, so this host parses
// them, creates each [RunInstaller(true)] installer of the assembly with that context, and runs
// Install then Commit (Rollback if Install fails), or Uninstall with /u, as installutil does.
// Usage: mono InstallHost.exe [/u] [/NAME=value ...] <assembly>
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallHost
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			try
			{
				Run(args);
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				return 1;
			}
		}

		public static void Run(params string[] args)
		{
			bool uninstall = false;
			string path = null;
			InstallContext context = new InstallContext();
			foreach (string arg in args)
			{
				if (arg == "/u" || arg == "/uninstall")
					uninstall = true;
				else if (arg.StartsWith("/") && arg.IndexOf('=') > 0)
					context.Parameters[arg.Substring(1, arg.IndexOf('=') - 1)] = arg.Substring(arg.IndexOf('=') + 1);
				else
					path = arg;
			}
			if (path == null)
				throw new ArgumentException("usage: InstallHost [/u] [/NAME=value ...] <assembly>");
			context.Parameters["assemblypath"] = Path.GetFullPath(path);

			foreach (Type type in Assembly.LoadFrom(path).GetTypes())
			{
				RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
				if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
					continue;
				Installer installer = (Installer)Activator.CreateInstance(type);
				installer.Context = context;
				Hashtable state = new Hashtable();
				if (uninstall)
				{
					installer.Uninstall(state);
					continue;
				}
				try
				{
					installer.Install(state);
				}
				catch
				{
					installer.Rollback(state);
					throw;
				}
				installer.Commit(state);
			}
		}
	}
}
