// Part of the SQL Server stand-in (see README): listens on 127.0.0.1 and runs one TdsSession for
// each client. Start it with the T-SQL scripts to run first (database/schema.sql); Port tells
// where it listens when it was started on port 0.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public sealed class StandInServer : IDisposable
{
    private readonly TcpListener _listener;
    private readonly Engine _engine;
    private readonly CancellationTokenSource _stop = new();

    public int Port { get; }

    private StandInServer(int port, IEnumerable<string> scripts)
    {
        _engine = new Engine(scripts);
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        _ = AcceptAsync();
    }

    public static StandInServer Start(int port, params string[] scripts) => new(port, scripts);

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync(_stop.Token);
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
            {
                return;
            }
            client.NoDelay = true;
            _ = Task.Run(() => new TdsSession(client, _engine).RunAsync(_stop.Token));
        }
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
        _engine.Dispose();
    }
}
