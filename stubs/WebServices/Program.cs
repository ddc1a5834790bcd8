// Stand-in web services for this project's SOAP proxies, for machines where the real servers can't be
// had: a small HTTP (and HTTPS) server on 127.0.0.1 that parses each SOAP 1.1 request with System.Xml
// and hands it to the connector-hub stand-in (ConnectorHub.cs) or the Central stand-in (Central.cs).
// It is not the real services; every answer is computed from the request and the stand-in's state.
//
//   dotnet bin/WebServicesStandIn.dll --version 1.0.0.0 [--version-file <file>] --log <calls.log>
//       --orders <orders.json> [--http-port 80] [--https-port 443 --cert <server.crt> --key <server.key>]
//
// The proxies keep their own URLs: setup-hosts.sh maps their host names to 127.0.0.1 and makes Mono
// trust the certificate it generates.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace WebServicesStandIn;

/// <summary>
/// Serves SOAP 1.1 calls over plain TCP on the loopback address. Main reads --name value pairs,
/// builds the two shared service objects and starts one accept loop per enabled port, then returns
/// 1 as soon as any loop ends. Each accepted connection runs Serve on its own task, which unwraps
/// TLS when a certificate is set, reads the request head and body by hand, and passes the body to
/// Dispatch. Dispatch picks the service by the namespace of the body's first element, checks that
/// the path belongs to that service, and turns every error into a SOAP fault sent with status 500.
/// </summary>
static class Program
{
    static ConnectorHub hub;
    static Central central;

    static int Main(string[] args)
    {
        var opt = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (!args[i].StartsWith("--")) return Usage($"unexpected argument {args[i]}");
            opt[args[i][2..]] = args[i + 1];
        }
        if (args.Length % 2 != 0) return Usage($"missing value for {args[^1]}");
        foreach (var need in new[] { "version", "log", "orders" })
            if (!opt.ContainsKey(need)) return Usage($"--{need} is required");
        if (!File.Exists(opt["orders"])) return Usage($"orders file not found: {opt["orders"]}");

        hub = new ConnectorHub(opt["version"], opt.GetValueOrDefault("version-file"), opt["log"]);
        central = new Central(opt["orders"]);
        int httpPort = int.Parse(opt.GetValueOrDefault("http-port", "80"));
        int httpsPort = int.Parse(opt.GetValueOrDefault("https-port", "443"));
        X509Certificate2 cert = null;
        if (httpsPort != 0 && opt.ContainsKey("cert"))
            cert = X509Certificate2.CreateFromPemFile(opt["cert"], opt.GetValueOrDefault("key"));
        else if (httpsPort != 0)
        {
            Console.Error.WriteLine("no --cert given: https is off");
            httpsPort = 0;
        }

        var loops = new List<Task>();
        if (httpPort != 0) loops.Add(Listen(httpPort, null));
        if (httpsPort != 0) loops.Add(Listen(httpsPort, cert));
        if (loops.Count == 0) return Usage("both ports are 0");
        Task.WaitAny(loops.ToArray());
        foreach (var t in loops) if (t.IsFaulted) Console.Error.WriteLine(t.Exception.InnerException.Message);
        return 1;
    }

    static int Usage(string why)
    {
        Console.Error.WriteLine(why);
        Console.Error.WriteLine("usage: WebServicesStandIn --version <v> [--version-file <file>] --log <file> --orders <file.json> " +
                                "[--http-port 80] [--https-port 443 --cert <pem> --key <pem>]");
        return 2;
    }

    static async Task Listen(int port, X509Certificate2 cert)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port} ({(cert == null ? "http" : "https")})");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client, cert));
        }
    }

    // One request per connection: the answer says "Connection: close".
    static async Task Serve(TcpClient client, X509Certificate2 cert)
    {
        using (client)
        {
            try
            {
                Stream s = client.GetStream();
                s.ReadTimeout = s.WriteTimeout = 30000;
                if (cert != null)
                {
                    var ssl = new SslStream(s, false);
                    await ssl.AuthenticateAsServerAsync(cert, false, false);
                    s = ssl;
                }
                using (s)
                {
                    var (method, target, headers) = ReadHead(s);
                    if (method == null) return;
                    string path = target.Split('?')[0];
                    // Any method other than POST gets 405 here, unlike an ASP.NET .asmx service,
                    // which answers a GET with its service help page.
                    if (method != "POST")
                    {
                        Write(s, 405, "text/plain", $"{path}: SOAP requests only (POST)\n");
                        return;
                    }
                    if (headers.TryGetValue("expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        s.Write(cont, 0, cont.Length);
                    }
                    byte[] body = ReadBody(s, headers);
                    string action = headers.GetValueOrDefault("soapaction", "").Trim().Trim('"');
                    var (status, xml, summary) = Dispatch(path, action, body);
                    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {method} {path} {summary} -> {status}");
                    Write(s, status, "text/xml; charset=utf-8", xml);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"connection error: {e.GetType().Name}: {e.Message}");
            }
        }
    }

    static (int, string, string) Dispatch(string path, string action, byte[] body)
    {
        string op = "?";
        try
        {
            var doc = new XmlDocument { XmlResolver = null };
            using (var r = XmlReader.Create(new MemoryStream(body), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                doc.Load(r);
            var env = doc.DocumentElement;
            // Only SOAP 1.1 envelopes are accepted here, whereas an ASP.NET .asmx service also
            // takes SOAP 1.2 requests by default.
            if (env == null || env.LocalName != "Envelope" || env.NamespaceURI != Soap.Envelope11)
                throw new SoapFault("Client", "not a SOAP 1.1 envelope");
            var bodyEl = Soap.Child(env, "Body", Soap.Envelope11) ?? throw new SoapFault("Client", "no soap:Body");
            var request = bodyEl.ChildNodes.OfType<XmlElement>().FirstOrDefault()
                          ?? throw new SoapFault("Client", "empty soap:Body");
            op = request.LocalName;
            string ns = request.NamespaceURI;
            if (action.Length > 0 && action != ns + "/" + op)
                throw new SoapFault("Client", $"SOAPAction '{action}' does not match the body element {{{ns}}}{op}");

            if (ConnectorHub.Namespaces.Contains(ns))
            {
                if (!path.Equals(ConnectorHub.Path, StringComparison.OrdinalIgnoreCase))
                    throw new SoapFault("Client", $"the connector hub answers at {ConnectorHub.Path}, not {path}");
                return (200, Soap.Response(ns, op, hub.Answer(request)), op);
            }
            if (ns == Central.Namespace)
            {
                if (!path.Equals(Central.Path, StringComparison.OrdinalIgnoreCase))
                    throw new SoapFault("Client", $"Central answers at {Central.Path}, not {path}");
                return (200, Soap.Response(ns, op, central.Answer(request)), op);
            }
            throw new SoapFault("Client", $"no service here for namespace '{ns}'");
        }
        catch (XmlException e)
        {
            return (500, Soap.Fault("Client", "bad XML: " + e.Message), op);
        }
        catch (SoapFault f)
        {
            return (500, Soap.Fault(f.Code, f.Message), $"{op} fault: {f.Message}");
        }
        catch (Exception e)
        {
            return (500, Soap.Fault("Server", e.Message), $"{op} error: {e.Message}");
        }
    }

    static (string, string, Dictionary<string, string>) ReadHead(Stream s)
    {
        var head = new MemoryStream();
        int b, matched = 0;
        while (matched < 4 && (b = s.ReadByte()) >= 0)
        {
            head.WriteByte((byte)b);
            matched = (b == (matched % 2 == 0 ? '\r' : '\n')) ? matched + 1 : (b == '\r' ? 1 : 0);
            if (head.Length > 65536) throw new IOException("request head too long");
        }
        if (matched < 4) return (null, null, null);
        var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
        var first = lines[0].Split(' ');
        if (first.Length < 3) throw new IOException("bad request line");
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var line in lines.Skip(1))
        {
            int colon = line.IndexOf(':');
            if (colon > 0) headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
        }
        return (first[0], first[1], headers);
    }

    static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
    {
        var body = new MemoryStream();
        if (headers.TryGetValue("transfer-encoding", out var te) && te.Contains("chunked", StringComparison.OrdinalIgnoreCase))
        {
            while (true)
            {
                string sizeLine = ReadLine(s);
                int size = Convert.ToInt32(sizeLine.Split(';')[0].Trim(), 16);
                if (size == 0) { while (ReadLine(s).Length > 0) { } break; }
                Copy(s, body, size);
                ReadLine(s);
            }
        }
        else if (headers.TryGetValue("content-length", out var cl))
            Copy(s, body, int.Parse(cl));
        return body.ToArray();
    }

    static string ReadLine(Stream s)
    {
        var sb = new StringBuilder();
        int b;
        while ((b = s.ReadByte()) >= 0 && b != '\n') if (b != '\r') sb.Append((char)b);
        if (b < 0) throw new EndOfStreamException();
        return sb.ToString();
    }

    static void Copy(Stream s, Stream to, int count)
    {
        var buf = new byte[8192];
        while (count > 0)
        {
            int n = s.Read(buf, 0, Math.Min(buf.Length, count));
            if (n <= 0) throw new EndOfStreamException();
            to.Write(buf, 0, n);
            count -= n;
        }
    }

    static void Write(Stream s, int status, string type, string text)
    {
        byte[] body = Encoding.UTF8.GetBytes(text);
        string reason = status switch { 200 => "OK", 405 => "Method Not Allowed", _ => "Internal Server Error" };
        byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {reason}\r\nContent-Type: {type}\r\n" +
                                              $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n");
        s.Write(head, 0, head.Length);
        s.Write(body, 0, body.Length);
        s.Flush();
    }
}

/// <summary>A SOAP fault to send back (faultcode Client or Server).</summary>
sealed class SoapFault(string code, string message) : Exception(message)
{
    public string Code { get; } = code;
}

/// <summary>Document/literal, wrapped SOAP 1.1 messages as the proxies expect them.</summary>
static class Soap
{
    public const string Envelope11 = "http://schemas.xmlsoap.org/soap/envelope/";

    public static XmlElement Child(XmlElement parent, string name, string ns) =>
        parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name && e.NamespaceURI == ns);

    public static string Text(XmlElement parent, string name) => Child(parent, name, parent.NamespaceURI)?.InnerText;

    /// <summary>
    /// The answer to operation op: {ns}opResponse holding {ns}opResult, whose content is a text
    /// value (string, bool, enum) or, for a class, a list of (field, value) pairs written in order.
    /// </summary>
    public static string Response(string ns, string op, object result) => Build(w =>
    {
        w.WriteStartElement(op + "Response", ns);
        w.WriteStartElement(op + "Result", ns);
        if (result is IEnumerable<(string, string)> fields)
            foreach (var (name, value) in fields)
                if (value != null) w.WriteElementString(name, ns, value);
        if (result is string text) w.WriteString(text);
        w.WriteEndElement();
        w.WriteEndElement();
    });

    public static string Fault(string code, string message) => Build(w =>
    {
        w.WriteStartElement("soap", "Fault", Envelope11);
        w.WriteStartElement("faultcode", "");
        w.WriteQualifiedName(code, Envelope11);
        w.WriteEndElement();
        w.WriteElementString("faultstring", "", message);
        w.WriteElementString("detail", "", "");   // without it the client reports a header fault
        w.WriteEndElement();
    });

    static string Build(Action<XmlWriter> body)
    {
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = false, Encoding = Encoding.UTF8 }))
        {
            w.WriteStartElement("soap", "Envelope", Envelope11);
            w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            w.WriteStartElement("soap", "Body", Envelope11);
            body(w);
            w.WriteEndElement();
            w.WriteEndElement();
        }
        return sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\"");
    }
}
