// Stand-in for the game's chat and game server: not the real server. It listens on a loopback
// port, hands on what each client sends as it arrives, and sends each line it is given to every
// connected client. ChatScoketMgr, ChatClientMgr, GameClientMgr and ClientSocket all reach it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class ChatServer : IDisposable
{
    readonly TcpListener listener;
    readonly List<TcpClient> clients = new List<TcpClient>();
    /// <summary>What a client sent, as it arrived (one read).</summary>
    public event Action<string> Received;
    public event Action<string> Connected;

    public ChatServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public int ClientCount { get { lock (clients) return clients.Count; } }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                lock (clients) clients.Add(client);
                Connected?.Invoke(client.Client.RemoteEndPoint.ToString());
                new Thread(() => Read(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    void Read(TcpClient client)
    {
        byte[] buffer = new byte[8192];
        try
        {
            NetworkStream stream = client.GetStream();
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                Received?.Invoke(Encoding.UTF8.GetString(buffer, 0, n));
        }
        catch (Exception) { }
        lock (clients) clients.Remove(client);
        client.Close();
    }

    /// <summary>Sends the text, as UTF-8, to every connected client.</summary>
    public void Send(string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        lock (clients)
            foreach (TcpClient client in clients.ToArray())
            {
                try { client.GetStream().Write(data, 0, data.Length); }
                catch (Exception) { clients.Remove(client); }
            }
    }

    /// <summary>Closes every client connection; the server keeps listening.</summary>
    public void DropClients()
    {
        lock (clients)
        {
            foreach (TcpClient client in clients) client.Close();
            clients.Clear();
        }
    }

    public void Dispose()
    {
        listener.Stop();
        DropClients();
    }
}
