/*
 * Runs the chat scene against a loopback ChatServer to check login and reconnect, the routing of
 * server messages, prompts, panel visibility and picture caching. The constructor clears the
 * captured Debug lines, records every request the server receives, and builds the scene. It also
 * swaps the mail and gold callbacks for LuaFunctions that append to lua, so tests see what reached
 * them. Each test logs in when it needs to, then polls with Until on request text, log lines or UI
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The chat scene of example/ (ChatScene) with the server stand-in on loopback: login, server messages and prompts, the chat panel and button, pictures.</summary>
public class ChatSceneTests : SceneTest, IDisposable
{
    readonly ChatServer server = new ChatServer(0);
    readonly List<string> received = new List<string>();
    /// <summary>
    /// Holds "mail" for each mail check and the first argument of each gold update, in call order.
    /// </summary>
    readonly List<object> lua = new List<object>();
    GameObject chat;
    HWChatMain main;

    public ChatSceneTests()
    {
        // Debug.lines is locked here as in Logged, since log lines are read while the client runs.
        lock (Debug.lines) Debug.lines.Clear();
        server.Received += text => { lock (received) received.Add(text); };
        chat = ChatScene.Build();
        main = chat.GetComponent<HWChatMain>();
        main.MsgBoxMgr.CheckMailCallBack = new LuaFunction(a => lua.Add("mail"));
        main.MsgBoxMgr.UpdateGoldCallBack = new LuaFunction(a => lua.Add(a[0]));
        // One frame runs before any test step.
        Host.Frame();
    }

    public void Dispose() { server.Dispose(); }

    void Login(int port)
    {
        chat.GetComponent<ChatMsgMgr>().InitInfoAndLogin(1001, "", "138", "s1", "127.0.0.1", port);
    }

    string Received() { lock (received) return string.Concat(received); }

    bool Logged(string line) { lock (Debug.lines) return Debug.lines.Contains(line); }

    static string TextAt(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void LoginReachesServerMakesDatabaseAndLogsInAgainAfterDrop()
    {
        Login(server.Port);
        const string login = "{\"type\":2,\"phone\":\"138\",\"seesion\":\"s1\"};";
        Until(() => Received() == login);
        // Login creates the database file under API.AssetRoot.
        Assert.True(File.Exists(API.AssetRoot + "gd.db"));
        // These two SELECTs name every column of rec_chats and rec_read that the chat tests use.
        main.db.ExecuteQuery("SELECT ChatIndex, Sender, Receiver, Msg, MsgTime, MsgType FROM rec_chats");
        main.db.ExecuteQuery("SELECT Receiver, Sender, NotReadCount, LastChatIndex, SenderImg, SenderNickname FROM rec_read");

        // After the server drops its clients, the client logs in again by itself. Until gets 10
        // here to allow for the reconnect.
        server.DropClients();
        Until(() => Received() == login + login, 10);
        Assert.True(main.chatMsgMgr.IsConnected());
    }

    [Fact]
    public void ConnectFailureLogsAndSendsNothing()
    {
        // FreePort gives a port with no listener, so the connection must fail.
        Login(FreePort());
        Host.Run(0.5f);
        // The failure log line is present and the success line absent.
        Assert.True(Logged("HWChat连接失败！"));
        Assert.False(Logged("HWChat连接成功！"));
        Assert.False(main.chatMsgMgr.IsConnected());
    }

    [Fact]
    public void PlayerInSetsFriendsFillsRecentsAndShowsMailPromptOnlyForMail1()
    {
        Login(server.Port);
        // Inserted before player-in so the recent list is filled from this row.
        main.db.ExecuteQuery("INSERT INTO rec_read (Sender, Receiver, NotReadCount, LastChatIndex, SenderNickname) VALUES(2002, 1001, 2, 0, 'Bob')");
        server.Send("{\"type\":4,\"friends\":\"3\",\"mail\":\"0\"};");
        Until(() => main.MsgBoxMgr.FriendsCnt == 3);
        // mail "0" shows no mail prompt.
        Assert.Null(GameObject.Find("HWChat_NewMailPrompt(Clone)"));
        Transform row = main.HWRecent.FriendListContent.transform.Find("2002");
        Assert.Equal("Bob", row.Find("Text_NickName").GetComponent<Text>().text);
        Assert.Equal("2", row.Find("Image_HaveMsg/Text").GetComponent<Text>().text);
        Assert.True(row.Find("Image_HaveMsg").gameObject.activeSelf);

        server.Send("{\"type\":4,\"friends\":\"4\",\"mail\":\"1\"};");
        Until(() => GameObject.Find("HWChat_NewMailPrompt(Clone)") != null);
        Assert.Equal(4, main.MsgBoxMgr.FriendsCnt);
        // The second player-in adds no duplicate row.
        Assert.Equal(1, main.HWRecent.FriendListContent.transform.childCount);
        Host.Click(GameObject.Find("HWChat_NewMailPrompt(Clone)/Frame/Btn_Check"));
        Host.Frame();
        // Btn_Check calls the mail callback exactly once.
        Assert.Equal(new object[] { "mail" }, lua);
        Assert.Null(GameObject.Find("HWChat_NewMailPrompt(Clone)"));
    }

    [Fact]
    public void MessageSplitAcrossTwoReadsArrivesWhole()
    {
        Login(server.Port);
        Until(() => server.ClientCount == 1 && Received().Length > 0);
        // The first half is sent alone, and the sleep and frame let the client read it as an
        // incomplete piece.
        server.Send("{\"type\":12,\"go");
        Thread.Sleep(200);
        Host.Frame();
        server.Send("ld\":\"500\"};");
        Until(() => lua.Count > 0);
        Host.Run(0.2f);
        // Once the rest arrives, the whole message reaches the gold callback exactly once, with
        // 500 as a long.
        Assert.Equal(new object[] { 500L }, lua);
    }

    [Fact]
    public void MsgShowsPromptOrFadingGrayPrompt_TextSayingMsgAndSearchWithoutFlagRouted_UnknownTypeOnlyLogged()
    {
        Login(server.Port);
        Until(() => server.ClientCount == 1);
        // One write holds five messages: a prompt, a gray prompt with autoDel, a gold update, an
        // info reply without flag, and an unknown type.
        server.Send("{\"type\":3,\"msg\":\"hello\"};{\"type\":1,\"msg\":\"bye\",\"autoDel\":1};{\"type\":12,\"gold\":\"7\",\"note\":\"msg\"};" +
            "{\"type\":6,\"UserID\":\"3005\",\"Name\":\"Eve\",\"Img\":\"\"};{\"type\":99};");
        // The unknown type comes last, so seeing it logged means the earlier four were handled.
        Until(() => Logged("{\"type\":99}"));
        Assert.True(Logged("Chat-->未知类型"));
        Assert.Equal(new object[] { 7L }, lua);
        Assert.Equal("Eve", main.HWRecent.FriendListContent.transform.Find("3005/Text_NickName").GetComponent<Text>().text);
        Assert.Equal("hello", TextAt("HWChatPrompt(Clone)/Bg/Frame/Text"));
        Assert.Equal("bye", TextAt("HWChatGrayPrompt(Clone)/Frame/Text"));

        // After 3.5 s the gray prompt is gone and the plain prompt stays. These five are then the
        // only root objects.
        Host.Run(3.5f);
        Assert.Null(GameObject.Find("HWChatGrayPrompt(Clone)"));
        Assert.Equal(new[] { "Main Camera", "Platform", "Prefabs", "HWChat", "HWChatPrompt(Clone)" },
            Host.AllObjects().Where(g => g.transform.parent == null).Select(g => g.name));
    }

    [Fact]
    public void ChatButtonOpensPanelCloseButtonShowsItAgainNewFriendPromptOpensApplications()
    {
        Login(server.Port);
        GameObject btnChat = GameObject.Find("HWChat/Btn_Chat");
        Host.Click(btnChat);
        Host.Frame();
        Assert.True(main.PanelChat.activeSelf);
        Assert.False(btnChat.activeSelf);
        Host.Click(GameObject.Find("HWChat/Panel_Chat/MainPanel/Btn_Close"));
        Host.Frame();
        Assert.False(main.PanelChat.activeSelf);
        Assert.True(btnChat.activeSelf);

        main.ShowNewFriendPrompt(2);
        // The prompt shows the count passed in.
        Assert.Equal("您有2条未处理的好友请求!", TextAt("HWChatLoginNewFriendPrompt(Clone)/Frame/Text_Tip"));
        Host.Click(GameObject.Find("HWChatLoginNewFriendPrompt(Clone)/Frame/Btn_Check"));
        Host.Frame();
        Assert.True(main.PanelChat.activeSelf);
        Assert.False(btnChat.activeSelf);
        Assert.NotNull(GameObject.Find("HWChat/Panel_Chat/MainPanel/ApplyList"));
        // Checking the prompt opens the panel on its apply list and sends {"Type":20}.
        Until(() => Received().EndsWith("{\"Type\":20};"));
    }

    [Fact]
    public void UpdateHidesChatWithoutPlatformOrFarmGameOrWhenChatIsOff()
    {
        GameObject btnChat = main.BtnChat;
        // Without Platform, the chat button and panel hide.
        UnityEngine.Object.Destroy(GameObject.Find("Platform"));
        Host.Run(0.1f);
        Assert.False(btnChat.activeSelf);
        Assert.False(main.PanelChat.activeSelf);

        // A FarmGame object brings the button back, and the panel can open again.
        GameObject farm = new GameObject("FarmGame");
        Host.Frame();
        Assert.True(btnChat.activeSelf);
        main.ShowPanelChat(true);
        Host.Frame();
        Assert.True(main.PanelChat.activeSelf);

        // Turning IsChatOpen off hides both the button and the panel.
        main.IsChatOpen = false;
        Host.Frame();
        Assert.False(btnChat.activeSelf);
        Assert.False(main.PanelChat.activeSelf);
    }

    [Fact]
    public void PicturesDownloadIntoCacheThenLoadFromDiskWithoutNetwork()
    {
        int requests = 0;
        // A 2 by 3 PNG; a loaded height of 3 shows the served image was used.
        byte[] png = new Texture2D(2, 3).EncodeToPNG();
        // Every request gets the same PNG and is counted; web is the listener's base address.
        HttpListener http = Listen((path, body) => { Interlocked.Increment(ref requests); return png; }, out string web);
        string head = web + "Uploads/Head/h1";
        string picture = web + "Uploads/Download/mini_p1.jpg";

        Image[] shown = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            // The listener stops before the third load, so loads 2 and 3 must come from the disk
            // cache.
            if (i == 2) http.Stop();
            GameObject item = UnityEngine.Object.Instantiate(main.MsgBoxMgr.ItemChatFromImg);
            // Even turns load the head image and odd turns the chat picture, each twice.
            shown[i] = item.transform.Find(i % 2 == 0 ? "Img_HeadMask/Img_Head" : "Img_Chat/Image").GetComponent<Image>();
            if (i % 2 == 0) HWChatTool.SetHeadImd(item, "Img_HeadMask/Img_Head", head);
            else new GameObject("LoadHead").AddComponent<ImageDownload>().ImgLoad(shown[i].gameObject,
                item.transform.Find("Img_Chat/Image_Loading").gameObject, picture);
            Until(() => shown[i].sprite != null);
            Assert.Equal(3, shown[i].sprite.texture.height);
        }
        // Only the first load of each picture used the network.
        Assert.Equal(2, requests);
        Assert.True(File.Exists(API.AssetRoot + "/HeadImg/h1.png"));
        Assert.True(File.Exists(API.AssetRoot + "/ChatImg/mini_p1.jpg"));
        Host.Frame();
        // The LoadHead object is gone one frame after the last load.
        Assert.Null(GameObject.Find("LoadHead"));
    }
}
