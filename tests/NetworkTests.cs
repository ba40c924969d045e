/*
 * Runs the socket clients used from Lua against a loopback ChatServer, checking what crosses the
 * wire and what reaches their Lua callbacks. Each test gets a fresh server, whose port is written
 * into the clients' static IP and port fields; the server is disposed at the end. Server input is
 * gathered into one string, and each callback is recorded as a tag plus its arguments in a shared
 * list; both are read under locks. Until polls these, with or without frames, and Link starts a
 * manager, connects it and waits until the server counts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SLua;
using TeltaBex;
using UnityEngine;
using Xunit;

/// <summary>The socket clients for Lua against the server stand-in on loopback.</summary>
public class NetworkTests : SceneTest, IDisposable
{
    /// <summary>
    /// Constructed with 0; the tests always read the listening port back from server.Port.
    /// </summary>
    readonly ChatServer server = new ChatServer(0);
    /// <summary>
    /// Appended from the server's Received handler and read by Got, both under a lock on itself.
    /// </summary>
    readonly StringBuilder got = new StringBuilder();
    readonly List<string> calls = new List<string>();
    /// <summary>
    /// How many managers Link has connected, so each Link can wait for the server's count to reach
    /// the new total.
    /// </summary>
    int linked;

    public NetworkTests()
    {
        server.Received += s => { lock (got) got.Append(s); };
        // These fields are static, so each test's constructor rewrites them to point at its own
        // server.
        GameClientMgr.IP = ChatClientMgr.IP = ChatScoketMgr.IP = ClientSocket.IP = "127.0.0.1";
        GameClientMgr.PORT = ChatClientMgr.PORT = ChatScoketMgr.PORT = ClientSocket.Port = server.Port;
    }

    public void Dispose() { server.Dispose(); }

    /// <summary>All that the server received so far.</summary>
    string Got { get { lock (got) return got.ToString(); } }

    /// <summary>The Lua callbacks made so far, as "tag" + their arguments.</summary>
    string[] Calls { get { lock (calls) return calls.ToArray(); } }

    /// <summary>A Lua function that records its call: a list as a|b, bytes as text.</summary>
    LuaFunction Rec(string tag)
    {
        return new LuaFunction(a =>
        {
            // For example, tag "msg " with arguments 0 and a list of a and b records "msg 0,a|b".
            string s = tag + string.Join(",", a.Select(x => x is List<string> l ? string.Join("|", l)
                : x is byte[] b ? Encoding.UTF8.GetString(b) : x.ToString()));
            lock (calls) calls.Add(s);
        });
    }

    /// <summary>Runs frames (or only waits) until done, for about 5 s at most.</summary>
    static bool Until(Func<bool> done, bool frames = true)
    {
        Stopwatch w = Stopwatch.StartNew();
        // Polls every 20 ms; without frames it only waits, for work done off the frame loop, such
        // as connecting.
        while (!done() && w.Elapsed.TotalSeconds < 5)
        {
            if (frames) Host.Frame();
            Thread.Sleep(20);
        }
        // done is checked once more, so a condition met during the last sleep still counts.
        return done();
    }

    /// <summary>A started manager with recording callbacks, linked, after its first frame.</summary>
    T Link<T>() where T : MonoBehaviour
    {
        T m = new GameObject(typeof(T).Name).AddComponent<T>();
        Host.Frame();
        // dynamic lets one helper set the same-named members on each manager type.
        dynamic d = m;
        d.luaCallBack = Rec("msg ");
        d.disconnectCallBack = Rec("lost");
        d.LinkServer();
        linked++;
        // Waits without frames for the server to count one more client, then runs one more frame.
        Assert.True(Until(() => server.ClientCount == linked, false));
        Host.Frame();
        return m;
    }

    [Fact]
    public void GameClientSendsSplitsAtSemicolonsAndReportsALostConnection()
    {
        GameClientMgr m = new GameObject("game").AddComponent<GameClientMgr>();
        Host.Frame();
        // setIP is used here instead of Link, with the same address and port.
        m.setIP("127.0.0.1", server.Port);
        m.luaCallBack = Rec("msg ");
        m.disconnectCallBack = Rec("lost");
        m.LinkServer();
        m.SendMsg("{\"type\":1};");
        // Waits with frames until the server holds the exact text, semicolon included.
        Assert.True(Until(() => Got.Contains("{\"type\":1};")));
        Assert.True(m.Connected());

        server.Send("a;b;c");
        Assert.True(Until(() => Calls.Length == 1));
        // Of a;b;c only a and b end in a semicolon and are passed on, without it; c is held back.
        // The first argument, 0, is where the new messages start in the list.
        Assert.Equal("msg 0,a|b", Calls[0]);

        server.DropClients();
        Assert.True(Until(() => Calls.Length == 2));
        // Dropping the server side is expected to reach disconnectCallBack, recorded as lost.
        Assert.Equal("lost", Calls[1]);
    }

    [Fact]
    public void ChatClientHandsOnEachReadAndReportsALostConnection()
    {
        ChatClientMgr m = Link<ChatClientMgr>();
        m.SendMsg("hello");
        Assert.True(Until(() => Got.Contains("hello")));

        server.Send("a;b");
        Assert.True(Until(() => Calls.Length == 1));
        server.Send("c");
        Assert.True(Until(() => Calls.Length == 2));
        // This client does not split: each read arrives whole, semicolon kept, and the list grows
        // by one per read, with 1 as the index of the new entry.
        Assert.Equal(new[] { "msg 0,a;b", "msg 1,a;b|c" }, Calls);

        server.DropClients();
        Assert.True(Until(() => Calls.Length == 3));
        Assert.Equal("lost", Calls[2]);
    }

    [Fact]
    public void ClientSocketReportsConnectDataAndLossThroughItsLuaFunctions()
    {
        ClientSocket s = new ClientSocket();
        s.SetSocketCall(Rec("up"), Rec("data "), Rec("lost"));
        s.Connect();
        // Connecting reports through the first function without any frames.
        Assert.True(Until(() => Calls.Length == 1 && server.ClientCount == 1, false));
        Assert.True(s.IsConnected());

        server.Send("hello");
        // Incoming bytes reach the data function and are recorded as UTF-8 text.
        Assert.True(Until(() => Calls.Length == 2, false));
        server.DropClients();
        Assert.True(Until(() => Calls.Length == 3, false));
        Assert.Equal(new[] { "up", "data hello", "lost" }, Calls);
        // After the loss the client holds no socket, yet Connect can be called again.
        Assert.False(s.HasCSocket());

        s.Connect();
        Assert.True(Until(() => Calls.Length == 4 && server.ClientCount == 1, false));
        s.Dispose();
        Assert.True(Until(() => server.ClientCount == 0, false));
        Thread.Sleep(100);
        // Dispose closes the connection without calling the lost function; the 100 ms wait gives a
        // late call time to show.
        Assert.Equal(new[] { "up", "data hello", "lost", "up" }, Calls);
    }

    [Fact]
    public void LuaDrivesAGameClientExchangeThroughTheBinding()
    {
        const string T = "TeltaBex.GameClientMgr";
        LuaState lua = LuaState.main;
        Lua_TeltaBex_GameClientMgr.reg(lua.L);
        GameClientMgr m = new GameObject("game").AddComponent<GameClientMgr>();
        Host.Frame();

        // Each binding call answers true first, then any return values. setIP gets port 1 here,
        // and the static PORT is then set to the server's port with null as the instance.
        Assert.Equal(new object[] { true }, lua.Call(T, "setIP", m, "127.0.0.1", 1));
        Assert.Equal(new object[] { true }, lua.Set(T, "PORT", null, server.Port));
        Assert.Equal(new object[] { true, "127.0.0.1" }, lua.Get(T, "IP"));
        Assert.Equal(new object[] { true, server.Port }, lua.Get(T, "PORT"));
        Assert.Equal(new object[] { true }, lua.Set(T, "luaCallBack", m, Rec("msg ")));
        Assert.Equal(new object[] { true }, lua.Call(T, "LinkServer", m));
        Assert.Equal(new object[] { true }, lua.Call(T, "SendMsg", m, "{\"type\":1};"));
        Assert.True(Until(() => Got.Contains("{\"type\":1};")));

        server.Send("ok;");
        Assert.True(Until(() => Calls.Length == 1));
        Assert.Equal("msg 0,ok", Calls[0]);
        // MsgCount read through the binding is 1 after the single ok message.
        Assert.Equal(new object[] { true, 1 }, lua.Get(T, "MsgCount", m));
    }

    [Fact]
    public void EachBindingRegistersItsMembersAndAnswersTrueOrFalseAndTheError()
    {
        LuaState lua = LuaState.main;
        Lua_TeltaBex_GameClientMgr.reg(lua.L);
        Lua_TeltaBex_ChatClientMgr.reg(lua.L);
        Lua_TeltaBex_ChatScoketMgr.reg(lua.L);
        Lua_TeltaBex_ClientSocket.reg(lua.L);
        GameObject go = new GameObject("mgrs");
        object[] made = lua.New("TeltaBex.ClientSocket");
        Assert.True((bool)made[0]);
        object[] selves = { go.AddComponent<GameClientMgr>(), go.AddComponent<ChatClientMgr>(), go.AddComponent<ChatScoketMgr>(), made[1] };
        foreach (object self in selves)
        {
            Type type = self.GetType();
            // Every member name the binding registers must exist on the C# type.
            Assert.All(lua.Members(type.FullName), name => Assert.NotEmpty(type.GetMember(name)));
        }
        foreach (MonoBehaviour m in selves.Take(3))
        {
            string t = m.GetType().FullName;
            Assert.Equal(new object[] { true, false }, lua.Call(t, "Connected", m));
            // GetMsgList through the binding hands back the same list object the manager returns.
            Assert.Same(((dynamic)m).GetMsgList(), lua.Call(t, "GetMsgList", m)[1]);
            // Never linked: SendMsg meets no socket and throws.
            object[] r = lua.Call(t, "SendMsg", m, "x");
            Assert.Equal(2, r.Length);
            Assert.Equal(false, r[0]);
            // The second value is the exception's message.
            Assert.Contains("Object reference", (string)r[1]);
        }
        Assert.Equal(new object[] { true, false }, lua.Call("TeltaBex.ClientSocket", "IsConnected", made[1]));
        object[] e = lua.Call("TeltaBex.ClientSocket", "ConnectCallback", made[1], null);
        Assert.Equal(false, e[0]);
        // The failure comes back as false and a message, as for SendMsg.
        Assert.Contains("ar", (string)e[1]);
    }

    [Fact]
    public void GetIpTypeGivesIPv4OrIPv6WhenNeedIPV6IsSet()
    {
        const string T = "TeltaBex.ClientSocket";
        LuaState lua = LuaState.main;
        Lua_TeltaBex_ClientSocket.reg(lua.L);
        object s = lua.New(T)[1];
        Assert.Equal(new object[] { true, "127.0.0.1", AddressFamily.InterNetwork }, lua.Call(T, "GetIpType", s, "127.0.0.1", "80"));
        lua.Set(T, "NeedIPV6", s, true);
        // NeedIPV6 leaves an IPv4 address as InterNetwork; only an IPv6 address such as ::1 comes
        // back as InterNetworkV6.
        Assert.Equal(new object[] { true, "127.0.0.1", AddressFamily.InterNetwork }, lua.Call(T, "GetIpType", s, "127.0.0.1", "80"));
        Assert.Equal(new object[] { true, "::1", AddressFamily.InterNetworkV6 }, lua.Call(T, "GetIpType", s, "::1", "80"));
    }

    [Fact]
    public void Type4MessagesWaitForTheNextSendOrTheNextFrame()
    {
        GameClientMgr m = Link<GameClientMgr>();
        Thread.Sleep(200); // the first frame's heartbeat (nothing sent yet) has gone
        m.SendMsg("{\"type\":4,\"n\":1};");
        Thread.Sleep(300);
        // 300 ms without frames does not send a type 4 message on its own.
        Assert.DoesNotContain("\"n\":1", Got);
        m.SendMsg("{\"type\":2};");
        // The next send carries the held type 4 message right after its own text.
        Assert.True(Until(() => Got.Contains("{\"type\":2};{\"type\":4,\"n\":1};"), false));

        m.SendMsg("{\"type\":4,\"n\":2};");
        Thread.Sleep(300);
        Assert.DoesNotContain("\"n\":2", Got);
        // With frames running, the held message goes out on its own and ends the server's text.
        Assert.True(Until(() => Got.EndsWith("{\"type\":4,\"n\":2};")));
    }

    [Fact]
    public void GameClientJoinsAMessageSplitAcrossReadsAndKeepsAPartialTail()
    {
        Link<GameClientMgr>();
        server.Send("{\"a\":");
        Thread.Sleep(200);
        Host.Frame();
        // A message without its closing semicolon is not passed on, even after a frame.
        Assert.Empty(Calls);
        server.Send("1};{\"b\"");
        // The second read completes {"a":1}; the {"b" after the semicolon is kept for the next
        // read.
        Assert.True(Until(() => Calls.Length == 1));
        server.Send(":2};");
        Assert.True(Until(() => Calls.Length == 2));
        // Both calls list every message so far, and the second starts its new messages at index 1.
        Assert.Equal(new[] { "msg 0,{\"a\":1}", "msg 1,{\"a\":1}|{\"b\":2}" }, Calls);
    }

    [Fact]
    public void RelinkHandsTheNewConnectionsMessagesFromIndexZero()
    {
        GameClientMgr m = Link<GameClientMgr>();
        server.Send("a;b;");
        Assert.True(Until(() => Calls.Length == 1));
        server.DropClients();
        // Waits without frames until the manager sees that the connection is gone.
        Assert.True(Until(() => !m.Connected(), false));
        m.LinkServer();
        Assert.True(Until(() => server.ClientCount == 1, false));
        server.Send("c;");
        Assert.True(Until(() => Calls.Length == 2));
        // After relinking the list starts over: the only message is c, at index 0.
        Assert.Equal("msg 0,c", Calls[1]);
    }

    [Fact]
    public void RelinkWhileConnectedKeepsTheNewConnectionAndCountsItsMessagesAfresh()
    {
        GameClientMgr game = Link<GameClientMgr>();
        ChatScoketMgr chat = Link<ChatScoketMgr>();
        ChatClientMgr client = Link<ChatClientMgr>();
        server.Send("a;");
        Assert.True(Until(() => Calls.Length == 3));
        // The old sockets' reads are still pending when LinkServer closes them.
        game.LinkServer();
        chat.LinkServer();
        client.LinkServer();
        Thread.Sleep(300);
        // Relinking replaced each connection with a live one.
        Assert.True(game.Connected() && chat.Connected() && client.Connected());
        server.Send("b;");
        // b; goes to each connected client, giving three more calls in no fixed order, hence the
        // sort.
        Assert.True(Until(() => Calls.Length == 6));
        // The game and socket managers start again at index 0; the chat client keeps a; from
        // before and adds b; at index 1.
        Assert.Equal(new[] { "msg 0,b", "msg 0,b", "msg 1,a;|b;" }, Calls.Skip(3).OrderBy(c => c));
    }

    [Fact]
    public void ACharacterOrSpacesOnAReadBoundaryArriveAsSent()
    {
        GameClientMgr game = Link<GameClientMgr>();
        ChatScoketMgr chat = Link<ChatScoketMgr>();
        ChatClientMgr client = Link<ChatClientMgr>();
        // Reads take 1024 bytes: 你 spans bytes 1023-1025, the spaces are bytes 2047 and 2048.
        string text = "{\"m\":\"" + new string('x', 1017) + "你" + new string('y', 1021) + "  z\"}";
        server.Send(text + ";");
        Assert.True(Until(() => game.GetMsgList().Count == 1 && chat.GetMsgList().Count == 1
            && string.Concat(client.GetMsgList()).EndsWith(";")));
        // The splitting managers rebuild the whole message without its semicolon, so neither the
        // three-byte character nor the spaces are cut or lost; the chat client's pieces join back
        // into the sent text.
        Assert.Equal(text, game.GetMsgList()[0]);
        Assert.Equal(text, chat.GetMsgList()[0]);
        Assert.Equal(text + ";", string.Concat(client.GetMsgList()));
    }

    [Fact]
    public void SendMsgAfterTheServerClosedCallsDisconnectCallBack()
    {
        GameClientMgr game = Link<GameClientMgr>();
        ChatClientMgr chat = Link<ChatClientMgr>();
        server.DropClients();
        Assert.True(Until(() => !game.Connected() && !chat.Connected(), false));
        game.SendMsg("x;");
        chat.SendMsg("x");
        // Both lost entries are expected by the time these two sends return, with no frame run
        // after the drop.
        Assert.Equal(new[] { "lost", "lost" }, Calls);
    }

    [Fact]
    public void CloseEmptiesTheListAndCallsNoCallback()
    {
        GameClientMgr game = Link<GameClientMgr>();
        ChatClientMgr chat = Link<ChatClientMgr>();
        ChatScoketMgr socket = Link<ChatScoketMgr>();
        server.Send("a;");
        Assert.True(Until(() => Calls.Length == 3));
        int logged = UnityEngine.Debug.lines.Count;
        game.Close();
        chat.Close();
        socket.Close();
        Assert.Empty(game.GetMsgList());
        Assert.Empty(chat.GetMsgList());
        Assert.Empty(socket.GetMsgList());
        // Close also resets MsgCount on each manager.
        Assert.Equal(0, game.MsgCount + chat.MsgCount + socket.MsgCount);
        Assert.True(Until(() => server.ClientCount == 0));
        Thread.Sleep(200);
        // Half a second of frames after the server lost its clients must add no callback.
        Host.Run(0.5f);
        Assert.Equal(3, Calls.Length);
        // The reads that Close ended report no exception.
        lock (UnityEngine.Debug.lines) Assert.DoesNotContain(UnityEngine.Debug.lines.Skip(logged), l => l.StartsWith("Exception"));
    }
}
