// Stand-in for the vendor's connector-hub web service (services.asmx), a server that can't be had
// here; not the real service. It answers the operations of the two connector-hub proxies (005
// Platform, 001 POS connector), each in the XML namespace its proxy uses:
//   ConnectorVersion  -> the version in the --version-file when it holds one (read on each call,
//                        so a run can change it), else the version given with --version
//   ConnectorAccessed, ConnectorRegister, RegisterProduct -> append one line with the received
//                        fields to the --log file, answer true
//   ConnectorActivate -> the licence server: always refuses (ConnectorRegStatus.Failure)
using System.Text;
using System.Xml;

namespace WebServicesStandIn;

sealed class ConnectorHub(string version, string versionFile, string logPath)
{
    public const string Path = "/services.asmx";

    public static readonly string[] Namespaces =
    {
        "http://www.connectorhub.example/Services",
        "http://www.connector-services.example/Services",
    };

    readonly object logGate = new();

    /// <summary>The content of the operation's Result element.</summary>
    public object Answer(XmlElement request)
    {
        switch (request.LocalName)
        {
            case "ConnectorVersion":
                string offered = versionFile != null && File.Exists(versionFile) ? File.ReadAllText(versionFile).Trim() : "";
                return offered.Length > 0 ? offered : version;
            case "ConnectorActivate":
                Console.WriteLine($"  ConnectorActivate refused: {Fields(request)}");
                return "Failure";
            case "ConnectorAccessed":
            case "ConnectorRegister":
            case "RegisterProduct":
                string line = $"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ}\t{request.LocalName}\t{Fields(request)}";
                lock (logGate) File.AppendAllText(logPath, line + "\n");
                return "true";
            default:
                throw new SoapFault("Client", $"the connector hub has no operation {request.LocalName}");
        }
    }

    /// <summary>
    /// The request's parameters as Name=value pairs separated by tabs; a class parameter's fields as
    /// Param.Field=value. Parameters the proxy left out (null) do not appear.
    /// </summary>
    static string Fields(XmlElement request)
    {
        var pairs = new List<string>();
        foreach (var p in request.ChildNodes.OfType<XmlElement>())
        {
            var fields = p.ChildNodes.OfType<XmlElement>().ToList();
            if (fields.Count == 0) pairs.Add($"{p.LocalName}={Escape(p.InnerText)}");
            foreach (var f in fields) pairs.Add($"{p.LocalName}.{f.LocalName}={Escape(f.InnerText)}");
        }
        return string.Join("\t", pairs);
    }

    static string Escape(string v) =>
        new StringBuilder(v).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n").ToString();
}
