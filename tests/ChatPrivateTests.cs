/*
 * Runs the chat scene against a loopback ChatServer to check private chat, stored history and the
 * recent-contacts list. Every request the server receives is appended to received. Launch builds
 * the scene and logs in, waiting for the type 2 login request. Tests then push server messages
 * through Serve and read results from the UI hierarchy, the request text and SQL on main.db.
 * Requests are matched as the exact JSON text the client writes, each ending with ";". Server
 * messages are sent the same way, joined by ";".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The chat scene of example/ (ChatScene) with the server stand-in on loopback: private chat, chat history and recent contacts.</summary>
public class ChatPrivateTests : SceneTest, IDisposable
{
    /// <summary>
    /// Fixed user ids, plus a base time in seconds that Chat offsets for each message.
    /// </summary>
    const int Me = 1001, Bob = 2002, Carol = 3003, T0 = 1700000000;
    /// <summary>
    /// Built with port 0; the port actually used is read from server.Port.
    /// </summary>
    readonly ChatServer server = new ChatServer(0);
    readonly List<string> received = new List<string>();
    HWChatMain main;

    public ChatPrivateTests()
    {
        // Received is raised off the test thread, so received is locked here and wherever it is
        // read.
        server.Received += text => { lock (received) received.Add(text); };
        Launch();
    }

    /// <summary>
    /// xUnit disposes each test instance, which closes its server.
    /// </summary>
    public void Dispose() { server.Dispose(); }

    /// <summary>The program's start: the scene, its first frame, the login.</summary>
    void Launch()
    {
        // Clearing lets a second Launch in the same test wait for a new login request, not an old
        // one.
        lock (received) received.Clear();
        main = ChatScene.Build().GetComponent<HWChatMain>();
        Host.Frame();
        main.chatMsgMgr.InitInfoAndLogin(Me, "", "138", "s1", "127.0.0.1", server.Port);
        Until(() => Sent().Contains("\"type\":2"));
    }

    /// <summary>
    /// Joins all requests in arrival order, so a match can span separate reads.
    /// </summary>
    string Sent() { lock (received) return string.Concat(received); }

    /// <summary>
    /// Escaping makes braces and quotes in the JSON match literally when counting occurrences.
    /// </summary>
    int Times(string request) { return Regex.Matches(Sent(), Regex.Escape(request)).Count; }

    /// <summary>The server sends the messages, then frames run until done holds.</summary>
    void Serve(Func<bool> done, params string[] messages)
    {
        // Gives each message its ";" terminator and sends them all in one write.
        server.Send(string.Concat(messages.Select(m => m + ";")));
        Until(done);
        // Runs one more frame after done holds, before the caller asserts.
        Host.Frame();
    }

    static string Chat(int from, int to, int index, int time, string str)
    {
        // fromName is "Bob" for Bob and "Carol" for every other sender.
        return "{\"type\":7,\"from\":" + from + ",\"to\":" + to + ",\"chatIndex\":" + index + ",\"time\":" + time +
            ",\"str\":\"" + str + "\",\"mtype\":1,\"fromName\":\"" + (from == Bob ? "Bob" : "Carol") + "\",\"fromImg\":\"\"}";
    }

    /// <summary>
    /// The trailing ";" makes Contains match only the whole receipt request.
    /// </summary>
    static string Receipt(int index) { return "{\"type\":8,\"id\":" + index + "};"; }

    /// <summary>The user-info request that each shown message from a peer sends.</summary>
    static string Search(int id) { return "{\"type\":6,\"UserID\":" + id + ",\"flag\":\"\"};"; }

    /// <summary>Runs frames until nothing more has reached the server for a while.</summary>
    string Settled()
    {
        string before;
        // Runs blocks of 20 frames with 10 ms sleeps until a whole block adds no request, then
        // returns the text seen.
        do { before = Sent(); for (int i = 0; i < 20; i++) { Host.Frame(); Thread.Sleep(10); } } while (before != Sent());
        return before;
    }

    /// <summary>Each receipt has reached the server (each goes on its own send thread).</summary>
    Func<bool> Acked(IEnumerable<int> indexes) { return () => indexes.All(i => Sent().Contains(Receipt(i))); }

    /// <summary>Bob's messages first, first + 1, ... (count of them, 10 s apart), stored and acknowledged.</summary>
    void Stored(int first, int count)
    {
        // For example, Stored(101, 35) sends indexes 101 to 135 at T0 + 1010 to T0 + 1350 and
        // waits for all 35 receipts.
        Serve(Acked(Enumerable.Range(first, count)),
            Enumerable.Range(first, count).Select(i => Chat(Bob, Me, i, T0 + i * 10, "m" + i)).ToArray());
    }

    /// <summary>
    /// Rows in the recent list are named by the contact's id.
    /// </summary>
    Transform Row(int id) { return main.HWRecent.FriendListContent.transform.Find(id.ToString()); }

    string RowText(int id, string path) { return Row(id).Find(path).GetComponent<Text>().text; }

    /// <summary>The chat button opens the panel (if closed), the contact's row its chat.</summary>
    void Open(int id)
    {
        // The chat button is clicked only while the panel is closed, so Open also works with the
        // panel already open.
        if (!main.PanelChat.activeSelf) Host.Click(main.BtnChat);
        Host.Click(Row(id).gameObject);
        Host.Frame();
    }

    Transform[] Shown()
    {
        // Active children of the message content in sibling order, without UpdateTip rows.
        return main.MsgBoxMgr.Content.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && !t.name.StartsWith("UpdateTip")).ToArray();
    }

    /// <summary>The message box as seen: "T" a time row, ">text" mine, "&lt;text" the peer's.</summary>
    string[] Items()
    {
        return Shown().Select(t => t.name.StartsWith("ItemChatTime") ? "T"
            : (t.name.StartsWith("ItemChatTo") ? ">" : "<") + t.Find("Img_Chat/Text").GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// Entries whose ChatIndex is -1 are dropped, so only message indexes remain.
    /// </summary>
    int[] Indexes() { return Shown().Select(t => t.GetComponent<HWChatItemInfo>().ChatIndex).Where(i => i != -1).ToArray(); }

    long Query(string sql)
    {
        var reader = main.db.SelectWithStr(sql);
        // Returns -1 when the query yields no row.
        return reader.Read() ? reader.GetInt64(0) : -1;
    }

    static GameObject Find(string path) { return GameObject.Find(path); }

    /// <summary>
    /// Drags the message scroll view by dy in 4 steps; the tests use -60 and -120.
    /// </summary>
    void Pull(float dy) { Host.Drag(Find("HWChat/Panel_Chat/MsgBox/ScrollView"), new Vector2(0, dy), 4); }

    [Fact]
    public void RowOpensChatSentTextReachesServerEchoAndReplyShowStoredAndAcknowledged()
    {
        Serve(Acked(new[] { 1 }), Chat(Bob, Me, 1, T0, "hello"));
        // Waits until the client has asked for Bob's user info before opening his chat.
        Until(() => Times(Search(Bob)) > 0);
        Open(Bob);
        Assert.Equal("Bob(ID:2002)", main.MsgBoxMgr.TextChatNickName.text);
        Assert.Equal(new[] { "T", "<hello" }, Items());

        Host.Run(0.5f); // MsgBoxMgr's refresh tip comes 0.3 s after the load
        main.MsgBoxMgr.inputField.text = "hi Bob";
        Host.Click(Find("HWChat/Panel_Chat/MsgBox/Btn_Send"));
        // The send request carries neither the sender nor an index; index 2 arrives later in the
        // server's echo.
        Until(() => Sent().Contains("{\"type\":7,\"to\":2002,\"mtype\":1,\"str\":\"hi Bob\"};"));
        Assert.Equal("", main.MsgBoxMgr.inputField.text);

        Serve(Acked(new[] { 2, 3 }), Chat(Me, Bob, 2, T0 + 100, "hi Bob"), Chat(Bob, Me, 3, T0 + 500, "bye"));
        // A time row comes before "bye", 400 s after the echo, but not before "hi Bob", 100 s
        // after "hello".
        Assert.Equal(new[] { "T", "<hello", ">hi Bob", "T", "<bye" }, Items());
        // Each index is acknowledged exactly once, including the echo of our own message.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { 1, 2, 3 }.Select(i => Times(Receipt(i))));
        Assert.Equal(3, Query("SELECT COUNT(*) FROM rec_chats WHERE 2002 IN (Sender, Receiver)"));
        // With the chat open, the messages leave Bob's unread count at 0.
        Assert.Equal(0, Query("SELECT NotReadCount FROM rec_read WHERE Sender = 2002"));
        // The row's preview shows the latest message.
        Assert.Equal("bye", RowText(Bob, "Text_Chat"));
    }

    [Fact]
    public void MessageStoredTwiceGetsNoSecondReceiptOrItem()
    {
        Stored(5, 1);
        Open(Bob);
        // Index 5 is already stored, so the repeat must neither show again nor be stored again.
        Serve(Acked(new[] { 6 }), Chat(Bob, Me, 5, T0 + 50, "m5"), Chat(Bob, Me, 6, T0 + 60, "m6"));
        // The wait gives a second receipt for 5 time to reach the server if one were sent.
        Thread.Sleep(200);
        Assert.Equal(1, Times(Receipt(5)));
        Assert.Equal(new[] { "T", "<m5", "<m6" }, Items());
        Assert.Equal(2, Query("SELECT COUNT(*) FROM rec_chats"));
    }

    [Fact]
    public void PanelClosedPeerMessageRaisesRedDotAndUnreadCount()
    {
        ChatPanelMgr panel = main.ChatPanelMgr;
        // Before any message, the red dot stays off.
        Host.Run(0.2f);
        Assert.False(panel.ImgRedPoint.activeSelf);
        Stored(1, 2);
        Assert.True(panel.ImgRedPoint.activeSelf);
        // isClose is false on the chat image's ImageBreath while unread messages wait, and true
        // once the panel opens.
        Assert.False(panel.ImgChat.GetComponent<ImageBreath>().isClose);
        Assert.True(Row(Bob).Find("Image_HaveMsg").gameObject.activeSelf);
        // The badge and rec_read both count the two messages.
        Assert.Equal("2", RowText(Bob, "Image_HaveMsg/Text"));
        Assert.Equal(2, Query("SELECT NotReadCount FROM rec_read WHERE Sender = 2002"));

        Host.Click(main.BtnChat);
        Host.Frame();
        Assert.False(panel.ImgRedPoint.activeSelf);
        Assert.True(panel.ImgChat.GetComponent<ImageBreath>().isClose);
    }

    /// <summary>Holds the pointer on go past GestureEvent's 0.7 s (real time).</summary>
    static void Hold(GameObject go)
    {
        Host.PointerEnter(go);
        Host.PointerDown(go);
        // The frame after the sleep lets the hold be seen before the pointer is released.
        Thread.Sleep(800);
        Host.Frame();
        Host.PointerUp(go);
        Host.Frame();
    }

    [Fact]
    public void HeldLinkOffersCopyAndOpenHeldPlainTextCopyOnlyClickedLinkOpens()
    {
        const string url = "http://127.0.0.1/page";
        main.MsgBoxMgr.StartChatWithUserDataFromLua(Bob, "Bob", "");
        Serve(Acked(new[] { 1, 2 }), Chat(Bob, Me, 1, T0, url), Chat(Bob, Me, 2, T0 + 1, "plain words"));
        // Skip(1) drops the leading time row, leaving the link's text and then the plain text.
        GameObject[] texts = Shown().Skip(1).Select(t => t.Find("Img_Chat/Text").gameObject).ToArray();
        // Cleared so only the opens made in this test are counted.
        Application.openedUrls.Clear();

        Hold(texts[0]);
        Assert.True(Find("HWChat_HoldUrl(Clone)/Bg/Frame/Btn_Copy").activeSelf);
        Host.Click(Find("HWChat_HoldUrl(Clone)/Bg/Frame/Btn_OpenUrl"));
        Host.Frame();
        Assert.Equal(new[] { url }, Application.openedUrls);
        // The hold dialog closes after its button is used.
        Assert.Null(Find("HWChat_HoldUrl(Clone)"));

        Hold(texts[1]);
        // Held plain text offers only Copy.
        Assert.Null(Find("HWChat_HoldUrl(Clone)/Bg/Frame/Btn_OpenUrl"));
        Host.Click(Find("HWChat_HoldUrl(Clone)/Bg/Frame/Btn_Copy"));
        Host.Frame();
        Assert.Equal("plain words", GUIUtility.systemCopyBuffer);
        Assert.Equal("复制成功！", Find("HWChatGrayPrompt(Clone)/Frame/Text").GetComponent<Text>().text);
        Assert.Null(Find("HWChat_HoldUrl(Clone)"));

        Host.Click(texts[0]);
        Host.Click(texts[1]);
        // Clicking plain text opens nothing, while clicking the link opens it a second time.
        Assert.Equal(new[] { url, url }, Application.openedUrls);
    }

    [Fact]
    public void ReopenShowsStoredPullAsksHistoryThenDetailForMissingWhichShowsAndStores()
    {
        Stored(101, 35);
        Open(Bob);
        // Of the 35 stored messages, opening shows the newest 30, indexes 106 to 135.
        Assert.Equal(Enumerable.Range(106, 30), Indexes());

        Pull(-120);
        // The history request asks below 106, the lowest shown index, starting from 0.
        Until(() => Sent().Contains("{\"type\":9,\"UserID\":2002,\"minIndex\":\"0\",\"maxIndex\":\"106\"};"));
        // Of 99, 100, 104 and 105, only 104 and 105 are stored, so they show at once. Detail (type
        // 10) is asked only for 99 and 100; 101 to 103 are not listed and stay hidden.
        Serve(() => Sent().Contains("{\"type\":10,\"indexList\":\"99,100\"};"), "{\"type\":9,\"cnt\":4,\"indexList\":[99,100,104,105]}");
        Assert.Equal(new[] { 104, 105 }.Concat(Enumerable.Range(106, 30)), Indexes());

        Serve(() => Indexes().Length == 34, "{\"type\":10,\"cnt\":2,\"chatList\":[" + Chat(Bob, Me, 99, T0 + 990, "m99") + "," + Chat(Bob, Me, 100, T0 + 1000, "m100") + "]}");
        Assert.Equal(new[] { 99, 100, 104, 105 }.Concat(Enumerable.Range(106, 30)), Indexes());
        // The two fetched messages are stored too: 35 + 2 = 37 rows.
        Assert.Equal(37, Query("SELECT COUNT(*) FROM rec_chats"));
    }

    [Fact]
    public void ShortPullSendsNothingLongPullGivesLowestStoredPastTwentyAllStoredAsksNoDetail()
    {
        Stored(101, 55);
        Open(Bob);
        // Takes a baseline once no more requests are being sent after opening.
        string before = Settled();
        Pull(-60);
        Thread.Sleep(200);
        // A -60 pull sends nothing at all.
        Assert.Equal(before, Sent());

        Pull(-120);
        // minIndex is 101, the lowest stored index; maxIndex is 126, the lowest of the 30 shown,
        // which run from 126 to 155.
        Until(() => Sent().Contains("{\"type\":9,\"UserID\":2002,\"minIndex\":\"101\",\"maxIndex\":\"126\"};"));
        string list = string.Join(",", Enumerable.Range(101, 25));
        Serve(() => Indexes().Length == 55, "{\"type\":9,\"cnt\":25,\"indexList\":[" + list + "]}");
        Thread.Sleep(200);
        // All 25 listed indexes are stored, so no detail request follows and all 55 show.
        Assert.DoesNotContain("\"type\":10", Sent());
        Assert.Equal(Enumerable.Range(101, 55), Indexes());
    }

    [Fact]
    public void NewSendersRowsOnTopWithPreviewTimeAndBadgeComeBackFromDatabaseAfterPlayerIn()
    {
        // Pass 0 gets the messages live. Pass 1 restarts the host, where the list starts empty
        // until a player-in message (type 4) rebuilds the rows from the database. Both passes must
        // show the same rows.
        for (int pass = 0; pass < 2; pass++)
        {
            if (pass == 0) Serve(Acked(new[] { 1, 2 }), Chat(Bob, Me, 1, T0, "hello"), Chat(Carol, Me, 2, T0 + 60, "hey"));
            else
            {
                Host.Reset();
                Launch();
                Assert.Equal(0, main.HWRecent.FriendListContent.transform.childCount);
                Serve(() => Row(Bob) != null, "{\"type\":4,\"friends\":\"2\",\"mail\":\"0\"}");
            }
            // Carol's newer message puts her row above Bob's.
            Assert.Equal(new[] { "3003", "2002" }, main.HWRecent.FriendListContent.transform.Cast<Transform>().Select(t => t.name));
            // The time is the message time shown in local time as H:mm, and the badge counts one
            // unread message.
            Assert.Equal(new[] { "Carol", "hey", DateTimeOffset.FromUnixTimeSeconds(T0 + 60).ToLocalTime().ToString("H:mm"), "1" },
                new[] { "Text_NickName", "Text_Chat", "Text_Time", "Image_HaveMsg/Text" }.Select(p => RowText(Carol, p)));
            Assert.Equal("hello", RowText(Bob, "Text_Chat"));
            Assert.True(Row(Bob).Find("Image_HaveMsg").gameObject.activeSelf);
        }
    }

    [Fact]
    public void UnreadPast99ShowsNinetyNinePlusAndStartChatClearsIt()
    {
        Stored(1, 1);
        // Raises the unread count directly in the database; the next player-in reload must show
        // "99+".
        main.db.ExecuteQuery("UPDATE rec_read SET NotReadCount = 120");
        Serve(() => RowText(Bob, "Image_HaveMsg/Text") == "99+", "{\"type\":4,\"friends\":\"1\",\"mail\":\"0\"}");
        Open(Bob);
        Assert.False(Row(Bob).Find("Image_HaveMsg").gameObject.activeSelf);
        Assert.Equal(0, Query("SELECT NotReadCount FROM rec_read WHERE Sender = 2002"));
    }

    [Fact]
    public void SearchIdEmptyDoesNothingKnownOpensItsChatUnknownOpensNewFriendSearch()
    {
        Stored(1, 1);
        Serve(Acked(new[] { 2 }), Chat(Carol, Me, 2, T0 + 20, "hey"));
        Host.Click(main.BtnChat);
        InputField field = main.HWRecent.SearchInputField;
        GameObject search = Find("HWChat/Panel_Chat/MainPanel/Btn_Search");
        // Takes the baseline after all receipts and info requests have finished.
        string before = Settled();
        Host.Click(search);
        Thread.Sleep(200);
        Host.Frame();
        // An empty search sends nothing and opens no chat.
        Assert.Equal(before, Sent());
        Assert.False(main.MsgBox.activeSelf);

        field.text = "2002";
        Host.Click(search);
        Host.Frame();
        // A known id puts its row first and opens its stored chat.
        Assert.Equal("2002", main.HWRecent.FriendListContent.transform.GetChild(0).name);
        Assert.True(main.MsgBox.activeSelf);
        Assert.Equal(new[] { "T", "<m1" }, Items());

        field.text = "4004";
        Host.Click(search);
        // An unknown id sends an info request with flag "1" and opens the new-friend dialog.
        Until(() => Sent().Contains("{\"type\":6,\"UserID\":4004,\"flag\":\"1\"};"));
        Assert.NotNull(Find("HWChat_GetNewFriend(Clone)"));
    }

    [Fact]
    public void InfoDialogDeleteRemovesRowAndItsReadRecord()
    {
        Stored(1, 1);
        Serve(Acked(new[] { 2 }), Chat(Carol, Me, 2, T0 + 20, "hey"));
        Host.Click(main.BtnChat);
        // Clicking a row's head image opens the contact's info dialog.
        Host.Click(Row(Bob).Find("Img_HeadMask").gameObject);
        Host.Frame();
        Assert.Equal(new[] { "Bob", "ID:2002" }, new[] { "Text_NickName", "Text_UserID" }
            .Select(p => Find("HWChat_RecentInfo(Clone)/Bg/Frame/" + p).GetComponent<Text>().text));

        Host.Click(Find("HWChat_RecentInfo(Clone)/Bg/Frame/Btn_DeleteRecent"));
        Host.Frame();
        Assert.Null(Find("HWChat_RecentInfo(Clone)"));
        Assert.Null(Row(Bob));
        Assert.NotNull(Row(Carol));
        // Deleting Bob removes his rec_read record and keeps Carol's.
        Assert.Equal(new long[] { 0, 1 }, new[] { Bob, Carol }.Select(id => Query("SELECT COUNT(*) FROM rec_read WHERE Sender = " + id)));
    }
}
