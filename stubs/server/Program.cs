// The server stand-in's console: `dotnet run --project stubs/server -- PORT`. It prints what each
// client sends and sends each line typed on its input to the connected clients.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
        using (ChatServer server = new ChatServer(port))
        {
            server.Connected += who => Console.WriteLine("connected: " + who);
            server.Received += text => Console.WriteLine("received: " + text);
            Console.WriteLine("listening on 127.0.0.1:" + server.Port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                server.Send(line);
            }
        }
    }
}
