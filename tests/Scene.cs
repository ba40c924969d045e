using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in holds one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh scene and data folder for each test.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset();
        Host.DataFolder = Path.Combine(Path.GetTempPath(), "client-tests", GetType().Name);
        if (Directory.Exists(Host.DataFolder)) Directory.Delete(Host.DataFolder, true);
        Directory.CreateDirectory(Host.DataFolder);
    }

    /// <summary>Runs frames in real time until the condition holds (sockets answer on their own threads).</summary>
    protected static void Until(Func<bool> condition, float seconds = 10)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end; Thread.Sleep(5)) Host.Frame();
        Assert.True(condition());
    }

    protected static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A loopback HTTP server at url: answer gives the reply to each request's path and body.</summary>
    protected static HttpListener Listen(Func<string, byte[], byte[]> answer, out string url)
    {
        url = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    MemoryStream body = new MemoryStream();
                    c.Request.InputStream.CopyTo(body);
                    byte[] reply = answer(c.Request.Url.AbsolutePath, body.ToArray());
                    c.Response.OutputStream.Write(reply, 0, reply.Length);
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return http;
    }

    protected static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        s.name = name;
        return s;
    }
}
