// The SQL Server stand-in (see README): a small TDS server that stores its data in SQLite, so the
// program's SqlClient, Dapper and EF Core code runs here unchanged.
// Usage: dotnet run --project stubs/SqlServerStandIn -- <port> <script.sql> [<script.sql> ...]
using SqlServerStandIn;

var port = int.Parse(args[0]);
using var server = StandInServer.Start(port, args.Skip(1).ToArray());
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}");
var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.TrySetResult(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.TrySetResult();
await stopped.Task;
