// SQL Server stand-in for this project: a plain stand-in (not the real server) that speaks the part of
// TDS used by Mono's System.Data.SqlClient and runs the statements on SQLite, one file per database.
// Usage: dotnet run --project stubs/SqlServer -- --port 14330 --data <dir> --user sa --password <pw>
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn;

var cfg = new ServerConfig();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i].TrimStart('-').ToLowerInvariant())
    {
        case "port": cfg.Port = int.Parse(args[i + 1]); break;
        case "data": cfg.DataDir = args[i + 1]; break;
        case "user": cfg.User = args[i + 1]; break;
        case "password": cfg.Password = args[i + 1]; break;
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
    }
}
Directory.CreateDirectory(cfg.DataDir);
var listener = new TcpListener(IPAddress.Loopback, cfg.Port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{cfg.Port}, data in {Path.GetFullPath(cfg.DataDir)}");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(new TdsConnection(client, cfg).Run) { IsBackground = true }.Start();
}
