/*
 * Returns the first address that DNS resolution gives for the local host name, as text; on failure
 * it logs to the Net log and returns "{NullIPAddress}".
 */
using System;
using System.Net;

namespace GARLAVEX.Platform
{
	public class NetUtils
	{
		public static string GetIPAddress()
		{
			IPAddress ipLocalHost;
			try
			{
				IPHostEntry iphleLocalHost = Dns.Resolve(Dns.GetHostName());
				ipLocalHost = iphleLocalHost.AddressList[0];
			}
			catch (Exception e)
			{
				Logger.LogError(Logger.Logs.Net, "NetUtils.GetIPAddress()", "{DnsResolveFailed}", null, e);
				ipLocalHost = null;
			}
			return ((ipLocalHost != null) ? ipLocalHost.ToString() : "{NullIPAddress}");
		}
	}
}
