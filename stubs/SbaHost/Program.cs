// Host example for the SBA add-in, doing the host's part as Small Business Accounting would (the
// host can't run here): loads the add-in assembly, asks its registration factory for its drivers,
// loads the UI add-in driver, registers the add-in with the ledger, shows the add-in's menu in a
// window and calls DoAction with the stand-in ledger when an item is clicked.
// Usage: mono SbaHost.exe <ledger file> [add-in assembly, default BrileNex.dll beside this program]
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.ActionSupport;

namespace SbaHost
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: SbaHost <ledger file> [add-in assembly]");
				return 2;
			}
			string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			Assembly addIn = Assembly.LoadFrom(args.Length > 1 ? args[1] : Path.Combine(here, "BrileNex.dll"));

			SmallBusinessInstance ledger = new SmallBusinessInstance();
			ledger.LogOn(Path.GetFullPath(args[0]), "");

			IUIAddInDriver driver = null;
			foreach (Type type in addIn.GetExportedTypes())
			{
				if (typeof(IDriverRegistrationFactory).IsAssignableFrom(type))
				{
					IDriverRegistrationFactory factory = (IDriverRegistrationFactory)Activator.CreateInstance(type);
					foreach (IDriverInfo info in factory.GetDriverInfos(ledger))
					{
						if (info.DriverType == DriverType.UIAddInDriver)
							driver = ((IDriverFactory)factory).LoadUIAddInDriver(info.DriverGuid);
					}
				}
				MethodInfo register = type.GetMethod("RegisterWithSBA");
				if (register != null)
					register.Invoke(Activator.CreateInstance(type), new object[] { ledger });
			}
			if (driver == null)
			{
				Console.Error.WriteLine("The assembly holds no UI add-in driver.");
				return 1;
			}

			Form window = new Form();
			window.Text = "Add-in host example";
			FlowLayoutPanel menu = new FlowLayoutPanel();
			menu.Dock = DockStyle.Fill;
			menu.FlowDirection = FlowDirection.TopDown;
			window.Controls.Add(menu);
			XmlDocument ui = new XmlDocument();
			ui.LoadXml(driver.GetXMLUIInfo());
			foreach (XmlElement action in ui.SelectNodes("//Action"))
			{
				Button item = new Button();
				item.Text = action.GetAttribute("Text");
				item.Name = action.GetAttribute("ID");
				item.AutoSize = true;
				item.Click += delegate { driver.DoAction(item.Name, null, ledger, null, window); };
				menu.Controls.Add(item);
				Console.WriteLine("menu item {0}: {1}", item.Name, item.Text);
			}
			Application.Run(window);
			return 0;
		}
	}
}
