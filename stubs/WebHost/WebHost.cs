// Stand-in for Mono's xsp4, the ASP.NET web server (Debian's xsp4 4.2 does not start on Mono 6.8: the
// TLS types it binds to are gone from Mono.Security). Serves one ASP.NET application folder over HTTP
// on 127.0.0.1: an HttpListener takes each request and hands it to System.Web's own runtime
// (ApplicationHost, HttpRuntime.ProcessRequest) in the application's domain, which compiles and runs
// the pages and serves static files.
// Usage: mono WebHost.exe <application folder> <port>; the folder's bin/ must hold WebHost.exe and the
// assemblies its pages use. Stops on Ctrl+C or when killed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: WebHost <application folder> <port>");
				return 2;
			}
			string root = Path.GetFullPath(args[0]);
			Application application = (Application)ApplicationHost.CreateApplicationHost(typeof(Application), "/", root);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
			listener.Start();
			Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", root, args[1]);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(delegate { Serve(application, context); });
			}
		}

		private static void Serve(Application application, HttpListenerContext context)
		{
			try
			{
				HttpListenerRequest request = context.Request;
				List<string> headers = new List<string>();
				foreach (string name in request.Headers.AllKeys)
				{
					headers.Add(name);
					headers.Add(request.Headers[name]);
				}
				byte[] body = new byte[0];
				if (request.HasEntityBody)
				{
					MemoryStream buffer = new MemoryStream();
					request.InputStream.CopyTo(buffer);
					body = buffer.ToArray();
				}
				string query = request.Url.Query.Length > 0 ? request.Url.Query.Substring(1) : "";
				Reply reply = application.Process(request.HttpMethod, request.Url.AbsolutePath, query,
					headers.ToArray(), body, request.RemoteEndPoint.Address.ToString(), request.Url.Port);
				context.Response.StatusCode = reply.Status;
				for (int i = 0; i < reply.Headers.Length; i += 2)
				{
					if (string.Equals(reply.Headers[i], "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
					if (string.Equals(reply.Headers[i], "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)) continue;
					context.Response.Headers.Add(reply.Headers[i], reply.Headers[i + 1]);
				}
				context.Response.ContentLength64 = reply.Body.Length;
				context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				context.Response.Abort();
			}
		}
	}

	/// <summary>A response, carried back from the application's domain.</summary>
	[Serializable]
	public class Reply
	{
		public int Status = 200;
		public string[] Headers;
		public byte[] Body;
	}

	/// <summary>Lives in the application's domain and runs each request there.</summary>
	public class Application : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public Reply Process(string verb, string path, string query, string[] headers, byte[] body, string remoteAddress, int port)
		{
			Request request = new Request(verb, path, query, headers, body, remoteAddress, port);
			HttpRuntime.ProcessRequest(request);
			request.Done.WaitOne();
			return request.Reply();
		}
	}

	/// <summary>One request as the ASP.NET runtime reads it, and its response as the runtime writes it.</summary>
	public class Request : SimpleWorkerRequest
	{
		private readonly string _verb, _path, _query, _remoteAddress;
		private readonly string[] _headers;
		private readonly byte[] _body;
		private readonly int _port;
		private int _status = 200;
		private readonly List<string> _responseHeaders = new List<string>();
		private readonly MemoryStream _responseBody = new MemoryStream();
		public readonly ManualResetEvent Done = new ManualResetEvent(false);

		public Request(string verb, string path, string query, string[] headers, byte[] body, string remoteAddress, int port)
			: base(path.TrimStart('/'), query, TextWriter.Null)
		{
			_verb = verb;
			_path = path;
			_query = query;
			_headers = headers;
			_body = body;
			_remoteAddress = remoteAddress;
			_port = port;
		}

		public Reply Reply()
		{
			Reply reply = new Reply();
			reply.Status = _status;
			reply.Headers = _responseHeaders.ToArray();
			reply.Body = _responseBody.ToArray();
			return reply;
		}

		public override string GetHttpVerbName() { return _verb; }
		public override string GetUriPath() { return _path; }
		public override string GetFilePath() { return _path; }
		public override string GetPathInfo() { return ""; }
		public override string GetRawUrl() { return _query.Length > 0 ? _path + "?" + _query : _path; }
		public override string GetRemoteAddress() { return _remoteAddress; }
		public override string GetLocalAddress() { return "127.0.0.1"; }
		public override string GetServerName() { return "127.0.0.1"; }
		public override int GetLocalPort() { return _port; }
		public override byte[] GetPreloadedEntityBody() { return _body; }
		public override int GetPreloadedEntityBodyLength() { return _body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }

		public override string GetKnownRequestHeader(int index)
		{
			return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
		}

		public override string GetUnknownRequestHeader(string name)
		{
			for (int i = 0; i < _headers.Length; i += 2)
				if (string.Equals(_headers[i], name, StringComparison.OrdinalIgnoreCase))
					return _headers[i + 1];
			return null;
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			List<string[]> unknown = new List<string[]>();
			for (int i = 0; i < _headers.Length; i += 2)
				if (GetKnownRequestHeaderIndex(_headers[i]) < 0)
					unknown.Add(new string[] { _headers[i], _headers[i + 1] });
			return unknown.ToArray();
		}

		public override void SendStatus(int statusCode, string statusDescription) { _status = statusCode; }

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			_responseHeaders.Add(name);
			_responseHeaders.Add(value);
		}

		public override void SendResponseFromMemory(byte[] data, int length) { _responseBody.Write(data, 0, length); }

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
			{
				if (length < 0) length = file.Length - offset;
				byte[] data = new byte[length];
				file.Position = offset;
				file.Read(data, 0, data.Length);
				_responseBody.Write(data, 0, data.Length);
			}
		}

		public override void SendResponseFromFile(IntPtr handle, long offset, long length)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Flushes are ignored, so the whole response is held in memory and sent only after
		/// EndOfRequest; xsp4 sends flushed output as it comes.
		/// </summary>
		public override void FlushResponse(bool finalFlush) { }
		public override void EndOfRequest() { Done.Set(); }
	}
}
