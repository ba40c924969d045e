/*
 * Drives the chat scene end to end against a local ChatServer. Each test clicks UI objects found
 * by scene path, waits for the exact request text to reach the server through its Received event,
 * then feeds JSON replies through server.Send and checks the GameObjects they produce. The
 * constructor builds the scene, hooks the gift callback, logs in, and waits for the login exchange
 * before clearing the captured text, so every test counts requests from zero. Received text
 * accumulates in one StringBuilder written from the server's threads and guarded by its own lock.
 * Dispose clears COMDLG32_FILE, which the picture tests set before clicking, and closes both
 * servers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The chat scene of example/ logged in to the server stand-in: invitations, new friends, settings, emoji, image and gift messages, image upload.</summary>
public class ChatSocialTests : SceneTest, IDisposable
{
    /// <summary>
    /// Built with port 0; the login below reads server.Port, so it connects to whatever port the
    /// server reports.
    /// </summary>
    readonly ChatServer server = new ChatServer(0);
    /// <summary>
    /// Everything the server has received since the constructor's clear, appended from the Received
    /// handler under a lock on this builder; reads go through Sent.
    /// </summary>
    readonly StringBuilder received = new StringBuilder();
    /// <summary>
    /// The argument array of each GiftChatCallBack call, in call order; the gift tests compare
    /// gifts[0] and gifts[1] element by element.
    /// </summary>
    readonly List<object[]> gifts = new List<object[]>();
    readonly GameObject chat;
    readonly HWChatMain main;
    readonly MsgBoxMgr box;
    /// <summary>
    /// Set only by Http, so Dispose closes it only when a test opened one; a second Http call in
    /// one test would overwrite the first listener.
    /// </summary>
    HttpListener http;

    /// <summary>
    /// Native libc calls change the process environment directly; an overwrite argument of 1
    /// replaces any existing value.
    /// </summary>
    [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc")] static extern int unsetenv(string name);

    public ChatSocialTests()
    {
        // Debug.lines outlives a single test, so it is cleared first to let Logged see only this
        // test's lines.
        lock (Debug.lines) Debug.lines.Clear();
        // Subscribed before login so the login exchange itself is captured and the wait below can
        // see it end.
        server.Received += text => { lock (received) received.Append(text); };
        chat = ChatScene.Build();
        main = chat.GetComponent<HWChatMain>();
        box = main.MsgBoxMgr;
        // Installed before any message can arrive, so every gift message the tests send is
        // recorded.
        box.GiftChatCallBack = new LuaFunction(a => gifts.Add(a));
        // One frame runs before login so the components built by ChatScene.Build have been through
        // a frame.
        Host.Frame();
        // Logs in as user 1001; the tests treat 1001 as the local user, whose gift messages are
        // shown as sent by "我".
        chat.GetComponent<ChatMsgMgr>().InitInfoAndLogin(1001, "", "138", "s1", "127.0.0.1", server.Port);
        // Login counts as done once the received text ends with a request terminator; the clear
        // that follows makes later counts start at zero.
        Until(() => Sent().EndsWith("};"));
        lock (received) received.Clear();
    }

    public void Dispose()
    {
        unsetenv("COMDLG32_FILE");
        server.Dispose();
        if (http != null) http.Close();
    }

    string Sent() { lock (received) return received.ToString(); }

    /// <summary>Waits until the request has reached the server so many times (each send has its own thread: no order).</summary>
    void Sends(string request, int times = 1)
    {
        // Splitting on the request yields one more piece than it has occurrences, e.g. "x;x;"
        // split on "x;" gives three pieces, meaning two sends. The count must match exactly, so a
        // count above times never ends the wait.
        Until(() => Sent().Split(new[] { request }, StringSplitOptions.None).Length - 1 == times);
    }

    /// <summary>Runs frames for a while and checks that nothing more reached the server.</summary>
    void SendsNothing(Action act)
    {
        // Snapshot taken before the action, so only what the action and the following frames
        // trigger is compared.
        string before = Sent();
        act();
        // Thirty frames with 10 ms sleeps give the send threads about 300 ms to deliver anything
        // late.
        for (int i = 0; i < 30; i++) { Host.Frame(); Thread.Sleep(10); }
        Assert.Equal(before, Sent());
    }

    static bool Logged(string line) { lock (Debug.lines) return Debug.lines.Contains(line); }

    void Reply(string json, Func<bool> seen)
    {
        // Replies end with ';' like requests; the gift tests join several messages with ';' in one
        // call.
        server.Send(json + ";");
        // Returns only once seen holds, so the client has processed the reply before the caller
        // asserts.
        Until(seen);
    }

    static GameObject Go(string path) { return GameObject.Find(path); }

    static void Click(string path) { Click(Go(path)); }

    static void Click(GameObject go)
    {
        Host.Click(go);
        Host.Frame();
    }

    static string Text(GameObject go, string path) { return go.transform.Find(path).GetComponent<Text>().text; }

    /// <summary>
    /// Reads activeSelf, so a child that is active under a hidden parent still counts as shown.
    /// </summary>
    static bool Shown(GameObject go, string path) { return go.transform.Find(path).gameObject.activeSelf; }

    static GameObject[] Children(GameObject go)
    {
        // Children in sibling order; the invitation test relies on this order to check how rows
        // are sorted.
        return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToArray();
    }

    static string Chat(int from, int to, int mtype, string str, int index)
    {
        // Builds a type 7 chat message; fromName is always "N" followed by the sender ID, e.g.
        // 3003 gives N3003, which the gift-tip test reads back as the nickname. str goes in
        // unescaped, so it must hold no quotes.
        return "{\"type\":7,\"from\":" + from + ",\"to\":" + to + ",\"mtype\":" + mtype + ",\"str\":\"" + str +
            "\",\"chatIndex\":" + index + ",\"time\":1700000000,\"fromName\":\"N" + from + "\",\"fromImg\":\"\"}";
    }

    static string Invite(string ciid, string by, string name, string isRead)
    {
        // One invitation entry; IsRead travels as a string, and the tests send "1" or "0".
        return "{\"CIID\":\"" + ciid + "\",\"ByInvite\":\"" + by + "\",\"ImgUrl\":\"\",\"NickName\":\"" + name +
            "\",\"InviteMsg\":\"from " + name + "\",\"IsRead\":\"" + isRead + "\"}";
    }

    /// <summary>A loopback HTTP server (closed with the test): answer gives the reply to each request's path and body.</summary>
    string Http(Func<string, byte[], byte[]> answer)
    {
        // Listen returns the base URL through url; callers append paths such as File/chatupload to
        // it directly.
        http = Listen(answer, out string url);
        return url;
    }

    /// <summary>The dialog's two buttons, both renamed to the inviter's ID: reject, then apply.</summary>
    static GameObject[] ApplyButtons(string by)
    {
        // Filters the dialog frame's children by name, so index 0 is reject and index 1 is apply
        // only while that sibling order holds.
        return Children(Go("HWChat_ApplyFriend(Clone)/Bg/Frame")).Where(g => g.name == by).ToArray();
    }

    [Fact]
    public void InvitationListPromptApplyDialogAndAcceptAddsContact()
    {
        Click("HWChat/Btn_Chat");
        Click("HWChat/Panel_Chat/MainPanel/Btn_MainGetNewApply");
        // Opening the invitation list requests type 20.
        Sends("{\"Type\":20};");
        // A single invitation with IsRead "1" yields one row, and its Text_HasRead is shown.
        Reply("{\"type\":20,\"users\":[" + Invite("71", "3002", "Bob", "1") + "]}", () => main.HWInvites.InviteContent.transform.childCount == 1);
        GameObject row = main.HWInvites.InviteContent.transform.GetChild(0).gameObject;
        Assert.Equal(new[] { "Bob", "from Bob" }, new[] { Text(row, "Text_Nickname"), Text(row, "Text_Chat") });
        Assert.True(Shown(row, "Text_HasRead"));

        // A type 19 push opens the invite prompt with its InviteMsg, and the client asks for the
        // invitation list again, hence the second type 20.
        Reply("{\"type\":19,\"ByInvite\":\"3004\",\"ImgUrl\":null,\"NickName\":\"Cat\",\"InviteMsg\":\"add me\"}", () => Go("HWChat_InvitePrompt(Clone)") != null);
        Sends("{\"Type\":20};", 2);
        GameObject prompt = Go("HWChat_InvitePrompt(Clone)");
        Assert.Equal("add me", Text(prompt, "Frame/Text_Tip"));
        // After 1.1 s the prompt's frame has slid to local position zero.
        Host.Run(1.1f);
        Assert.Equal(Vector3.zero, prompt.transform.Find("Frame").localPosition);
        Click("HWChat_InvitePrompt(Clone)/Frame/Btn_Check");
        // The apply dialog's heading embeds the nickname and ID taken from the type 19 push.
        Assert.Equal("来自<color=#FF2A00>Cat</color><color=#FF8300>(3004)</color>的验证消息：", Text(Go("HWChat_ApplyFriend(Clone)"), "Bg/Frame/Text_Top"));
        Click(ApplyButtons("3004")[1]);
        // Oper 1 accepts; the reject path sends -1 instead.
        Sends("{\"Type\":21,\"Oper\":1,\"ByInvite\":\"3004\"};");
        Assert.Null(Go("HWChat_ApplyFriend(Clone)"));
        // Accepting closes the dialog at once, but the prompt is gone only after a further 1.1 s.
        Host.Run(1.1f);
        Assert.Null(Go("HWChat_InvitePrompt(Clone)"));

        // An accept reply with oper "1" adds a row named by UserID to the recent friend list and
        // triggers a third list request.
        Reply("{\"type\":21,\"oper\":\"1\",\"UserID\":\"3004\",\"Name\":\"Cat\",\"Img\":\"\"}", () => main.HWRecent.FriendListContent.transform.Find("3004") != null);
        Assert.Equal("Cat", Text(main.HWRecent.FriendListContent, "3004/Text_NickName"));
        Sends("{\"Type\":20};", 3);
    }

    [Fact]
    public void UnreadFirst_AcceptReplyOtherThanOneIgnored_RejectMarksRowRead()
    {
        Click("HWChat/Btn_Chat");
        Click("HWChat/Panel_Chat/MainPanel/Btn_MainGetNewApply");
        // Four invitations: 3001 and 3003 read, 3002 and 3004 unread. Every empty string in D's
        // entry (its ImgUrl) becomes null, so a null field must not stop the list from building.
        Reply("{\"type\":20,\"users\":[" + Invite("71", "3001", "A", "1") + "," + Invite("72", "3002", "B", "0") + "," +
            Invite("73", "3003", "C", "1") + "," + Invite("74", "3004", "D", "0").Replace("\"\"", "null") + "]}", () => main.HWInvites.InviteContent.transform.childCount == 4);
        GameObject[] rows = Children(main.HWInvites.InviteContent);
        // The expected order puts unread rows first, later arrival first (D before B), and then
        // read rows in arrival order (A before C).
        Assert.Equal("D B A C", string.Join(" ", rows.Select(r => Text(r, "Text_Nickname"))));
        Assert.Equal(new[] { false, false, true, true }, rows.Select(r => Shown(r, "Text_HasRead")));

        // An accept reply with oper -1 is logged but adds no contact and sends nothing; the wait
        // ends on the log line because there is no UI change to watch.
        SendsNothing(() => Reply("{\"type\":21,\"oper\":\"-1\",\"UserID\":\"3009\",\"Name\":\"X\",\"Img\":\"\"}", () => Logged("Chat-->accept_invite")));
        Assert.Equal(0, main.HWRecent.FriendListContent.transform.childCount);

        // Clicking the unread row for 3002 opens its apply dialog.
        Click(rows[1]);
        Click(ApplyButtons("3002")[0]);
        Sends("{\"Type\":21,\"Oper\":-1,\"ByInvite\":\"3002\"};");
        // Rejecting marks the clicked row as read and closes the dialog.
        Assert.True(Shown(rows[1], "Text_HasRead"));
        Assert.Null(Go("HWChat_ApplyFriend(Clone)"));
    }

    static string Users(params string[] ids)
    {
        // A type 17 reply; each NickName is "N" followed by the ID.
        return "{\"type\":17,\"users\":[" + string.Join(",", ids.Select(id => "{\"UserID\":\"" + id + "\",\"ImgUrl\":\"\",\"NickName\":\"N" + id + "\"}")) + "]}";
    }

    /// <summary>Opens the new-friend panel from the chat panel and answers its list.</summary>
    GameObject NewFriends(params string[] ids)
    {
        Click("HWChat/Btn_Chat");
        Click("HWChat/Panel_Chat/MainPanel/Btn_GetNewFriend");
        Sends("{\"type\":17};");
        // Waits until the list holds one row per ID.
        Reply(Users(ids), () => Go("HWChat_GetNewFriend(Clone)/Bg/Frame/List/Content").transform.childCount == ids.Length);
        return Go("HWChat_GetNewFriend(Clone)/Bg/Frame");
    }

    [Fact]
    public void NewFriendListSelectionInviteAndSearch()
    {
        GameObject frame = NewFriends("3001", "3002");
        GameObject row = frame.transform.Find("List/Content/3002").gameObject;
        // Rows are named by user ID and show the nickname and the ID.
        Assert.Equal(new[] { "N3002", "3002" }, new[] { Text(row, "Text_NickName"), Text(row, "Text_ID") });
        Click(row);
        Assert.True(Shown(row, "Img_Chose"));
        // Selecting one row leaves the other row unselected.
        Assert.False(Shown(frame, "List/Content/3001/Img_Chose"));
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/Btn_Add");
        Assert.True(Shown(frame, "ChatInputPanel"));
        frame.transform.Find("ChatInputPanel/InputField").GetComponent<InputField>().text = "hello";
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/ChatInputPanel/Btn_Sure");
        // The invite carries the selected ID and the typed text, and the client then requests the
        // list again.
        Sends("{\"type\":18,\"users\":\"3002\",\"msg\":\"hello\"};");
        Sends("{\"type\":17};", 2);
        Assert.False(Shown(frame, "ChatInputPanel"));

        frame.transform.Find("InputField_Search").GetComponent<InputField>().text = "4004";
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/Btn_Search");
        // Search sends the typed ID as a number with flag "1".
        Sends("{\"type\":6,\"UserID\":4004,\"flag\":\"1\"};");
        // The search reply replaces the list: the wait ends once row 3001 is gone, and only the
        // found user's row remains.
        Reply("{\"type\":6,\"flag\":\"1\",\"UserID\":\"4004\",\"Img\":\"\",\"Name\":\"Dan\"}", () => frame.transform.Find("List/Content/3001") == null);
        Assert.Equal("Dan", Text(frame, "List/Content/4004/Text_NickName"));
        Assert.Equal(1, frame.transform.Find("List/Content").childCount);
    }

    [Fact]
    public void SelectAllLabelAndClear_AddNeedsSelection_EmptySearchSendsNothing()
    {
        GameObject frame = NewFriends("3001", "3002");
        Text all = frame.transform.Find("Btn_All/Text").GetComponent<Text>();
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/List/Content/3001");
        // With one of two rows selected, the Btn_All label keeps its first text; selecting both
        // switches it, and clicking Btn_All then clears every selection and switches it back.
        Assert.Equal("全选", all.text);
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/List/Content/3002");
        Assert.Equal("取消全选", all.text);
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/Btn_All");
        Assert.Equal("全选", all.text);
        Assert.False(Shown(frame, "List/Content/3001/Img_Chose") || Shown(frame, "List/Content/3002/Img_Chose"));

        // With nothing selected, Btn_Add leaves the input panel hidden.
        Click("HWChat_GetNewFriend(Clone)/Bg/Frame/Btn_Add");
        Assert.False(Shown(frame, "ChatInputPanel"));
        // An empty search field sends nothing.
        SendsNothing(() => Click("HWChat_GetNewFriend(Clone)/Bg/Frame/Btn_Search"));
    }

    GameObject Settings(int revAuto, string autoMsg)
    {
        // Answers the type 22 request; the wait ends once the settings panel exists.
        Reply("{\"type\":22,\"revAuto\":" + revAuto + ",\"autoMsg\":\"" + autoMsg + "\"}", () => Go("HWChat_Set(Clone)") != null);
        return Go("HWChat_Set(Clone)/Bg/Frame");
    }

    [Fact]
    public void SettingsOpenWithServerValuesSaveAndUpdate()
    {
        Click("HWChat/Btn_Chat");
        Click("HWChat/Panel_Chat/MainPanel/Btn_Set");
        Sends("{\"type\":22};");
        GameObject frame = Settings(1, "busy");
        Toggle toggle = frame.transform.Find("Toggle").GetComponent<Toggle>();
        InputField field = frame.transform.Find("InputField").GetComponent<InputField>();
        Assert.True(toggle.isOn);
        Assert.Equal("busy", field.text);
        toggle.isOn = false;
        field.text = "later";
        Click("HWChat_Set(Clone)/Bg/Frame/Btn_Save");
        // Save sends the field text and the toggle as revAuto 0 or 1.
        Sends("{\"type\":23,\"autoMsg\":\"later\",\"revAuto\":0};");
        // The type 23 reply overwrites both controls with the server's values, so the toggle turns
        // back on.
        Reply("{\"type\":23,\"revAuto\":1,\"autoMsg\":\"saved\"}", () => field.text == "saved");
        Assert.True(toggle.isOn);
    }

    [Fact]
    public void SecondStartWithinCooldownSendsNothing_OverlongTextSavesLastSaved()
    {
        Click("HWChat/Btn_Chat");
        GameObject btn = Go("HWChat/Panel_Chat/MainPanel/Btn_Set");
        // Four clicks, at 0, 0, 0.2 and 0.35 s, produce exactly two type 22 requests; the clicks
        // inside the cooldown send nothing, and SendsNothing confirms no late third request.
        Host.Click(btn);
        Host.Click(btn);
        Host.Run(0.2f);
        Host.Click(btn);
        Host.Run(0.15f);
        Host.Click(btn);
        Sends("{\"type\":22};", 2);
        SendsNothing(() => { });

        GameObject frame = Settings(0, "busy");
        // A type 23 reply sets ChatSetStart.autoStr, the last saved text.
        Reply("{\"type\":23,\"revAuto\":0,\"autoMsg\":\"later\"}", () => main.ChatSetStart.autoStr == "later");
        InputField field = frame.transform.Find("InputField").GetComponent<InputField>();
        // With 601 characters, Save sends the last saved text instead and resets the field to it.
        field.text = new string('a', 601);
        Click("HWChat_Set(Clone)/Bg/Frame/Btn_Save");
        Sends("{\"type\":23,\"autoMsg\":\"later\",\"revAuto\":0};");
        Assert.Equal("later", field.text);
    }

    [Fact]
    public void EmojiImageAndGiftMessagesSendAndShow()
    {
        // Every path gets a PNG that is 2 pixels wide when it contains mini_ and 4 otherwise, so a
        // sprite's width tells which URL was loaded.
        string web = Http((path, body) => new Texture2D(path.Contains("mini_") ? 2 : 4, 3).EncodeToPNG());
        string img = web + "Uploads/Download/mini_p1.png";
        box.StartChatWithUserDataFromLua(2002, "Bob", "");
        Click("HWChat/Panel_Chat/MsgBox/Btn_Face");
        Click("HWChat_SendFace(Clone)/Bg/Frame/Face3");
        Assert.Null(Go("HWChat_SendFace(Clone)"));
        box.SendChatImg(img);
        box.SendChatSendSeed(7, 2);
        box.SendChatSendGold(500);
        box.SendChatAcceptGift(9);
        box.SendBuy(2002, "gift");
        // mtype 4 carries the face ID, 2 the image URL and 3 the SendBuy text; seeds, gold and
        // gift acceptance use request types 14, 15 and 16.
        foreach (string request in new[] { "{\"type\":7,\"to\":2002,\"mtype\":4,\"str\":\"3\"};",
            "{\"type\":7,\"to\":2002,\"mtype\":2,\"str\":\"" + img + "\"};", "{\"type\":14,\"seedID\":7,\"seedCnt\":2,\"to\":2002};",
            "{\"type\":15,\"gold\":500,\"to\":2002};", "{\"type\":16,\"giftID\":9};", "{\"type\":7,\"to\":2002,\"mtype\":3,\"str\":\"gift\"};" })
            Sends(request);

        Transform content = box.Content.transform;
        // Four messages in one Send: the user's own face, image and seed gift (mtype 5), then
        // Bob's gold gift (mtype 6); each chatIndex names a content child.
        Reply(Chat(1001, 2002, 4, "3", 1) + ";" + Chat(1001, 2002, 2, img, 2) + ";" + Chat(1001, 2002, 5, "7,2,0,1,0", 3) + ";" +
            Chat(2002, 1001, 6, "500,0,0,0,1", 4), () => content.Find("4") != null);
        Assert.Equal("face3", content.Find("1/Img_Chat/Image").GetComponent<Image>().sprite.name);
        Image picture = content.Find("2/Img_Chat/Image").GetComponent<Image>();
        Until(() => picture.sprite != null);
        // Width 2 shows that the inline picture loaded the mini_ URL.
        Assert.Equal(2, picture.sprite.texture.width);
        Click(picture.gameObject);
        Image big = Go("HWChat_BigImg(Clone)/Bg/Image").GetComponent<Image>();
        Until(() => big.sprite != null);
        // Width 4 shows that the enlarged view loaded a path without mini_.
        Assert.Equal(4, big.sprite.texture.width);
        // Gift callbacks receive the message object, the sender's shown name, the gift string, and
        // true for the user's own messages.
        Assert.Equal(new object[] { content.Find("3").gameObject, "我", "7,2,0,1,0", true }, gifts[0]);
        Assert.Equal(new object[] { content.Find("4").gameObject, "Bob", "500,0,0,0,1", false }, gifts[1]);
    }

    [Fact]
    public void FaceMinusOneSendsNothing_GiftFlagZeroAddsNoItem_GiftTipOpensChatWithOtherParty()
    {
        box.StartChatWithUserDataFromLua(2002, "Bob", "");
        Click("HWChat/Panel_Chat/MsgBox/Btn_Face");
        // The face ID is set to -1 before the click; the picker still closes but sends nothing.
        Go("HWChat_SendFace(Clone)/Bg/Frame/Face3").GetComponent<ChatSendFace>().faceID = -1;
        SendsNothing(() => Click("HWChat_SendFace(Clone)/Bg/Frame/Face3"));
        Assert.Null(Go("HWChat_SendFace(Clone)"));

        Transform content = box.Content.transform;
        // With these gift strings, neither message adds a row or a gift callback; the wait ends
        // when the client sends type 8 with id 2, after the second message.
        Reply(Chat(1001, 2002, 5, "7,2,0,0,1", 1) + ";" + Chat(2002, 1001, 6, "500,0,0,1,0", 2), () => Sent().Contains("{\"type\":8,\"id\":2}"));
        Assert.Null(content.Find("1"));
        Assert.Null(content.Find("2"));
        Assert.Empty(gifts);

        // With the chat panel and message box hidden, a type 3 message from 3003 reopens both and
        // switches the conversation to that sender.
        main.ShowPanelChat(false);
        main.MsgBox.SetActive(false);
        Reply(Chat(3003, 1001, 3, "tip", 3), () => main.MsgBox.activeSelf);
        Assert.True(main.PanelChat.activeSelf);
        Assert.Equal(new object[] { 3003, "N3003", "tip" }, new object[] { box.ChatUserID, box.TextChatNickName.text, Text(content.gameObject, "3/Text") });
        // A message the local user sent to 2002 switches the box back to 2002.
        Reply(Chat(1001, 2002, 3, "mine", 4), () => box.ChatUserID == 2002);
        Assert.Equal("Bob", box.TextChatNickName.text);
    }

    /// <summary>The message box open with a contact, its picture button's upload pointed at a loopback server.</summary>
    string PictureButton(Func<string, byte[], byte[]> answer)
    {
        box.StartChatWithUserDataFromLua(2002, "Bob", "");
        // Uploads go to the loopback server's File/chatupload path.
        Go("HWChat/Panel_Chat/MsgBox/Btn_Img").GetComponent<OpenFileDialog>().UploadUrl = Http(answer) + "File/chatupload";
        return "HWChat/Panel_Chat/MsgBox/Btn_Img";
    }

    [Fact]
    public void ChosenPictureUploadsAsJpgAndGoesToChatAsImage()
    {
        byte[] upload = null;
        // The server answers with " 123.jpg" plus a newline; the chat request then carries
        // mini_123.jpg with the surrounding whitespace gone.
        string button = PictureButton((path, body) => { upload = body; return Encoding.UTF8.GetBytes(" 123.jpg\n"); });
        string file = Path.Combine(Host.DataFolder, "pick.png");
        File.WriteAllBytes(file, new Texture2D(5, 7).EncodeToPNG());
        // Set before the click; the picture button then uploads this 5×7 PNG.
        setenv("COMDLG32_FILE", file, 1);
        Click(button);
        Sends("{\"type\":7,\"to\":2002,\"mtype\":2,\"str\":\"http://chat.example/Uploads/Download/mini_123.jpg\"};");

        // Latin1 maps each byte to one char, so string indexes equal byte offsets when slicing the
        // raw body.
        string form = Encoding.Latin1.GetString(upload);
        Assert.Contains("name=myFile", form);
        // The file bytes run from the first blank line after the part headers to the CRLF before
        // the final boundary.
        int start = form.IndexOf("\r\n\r\n") + 4;
        byte[] jpg = upload.Skip(start).Take(form.LastIndexOf("\r\n--") - start).ToArray();
        // FF D8 is the JPEG start-of-image marker, so the PNG was re-encoded as JPEG.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2));
        Texture2D sent = new Texture2D(1, 1);
        Assert.True(sent.LoadImage(jpg));
        // Re-encoding kept the picked picture's 5×7 size.
        Assert.Equal(new[] { 5, 7 }, new[] { sent.width, sent.height });
    }

    [Fact]
    public void CancelledDialogOrFailedUploadSendsNothing()
    {
        int uploads = 0;
        string button = PictureButton((path, body) => { uploads++; return new byte[0]; });
        // COMDLG32_FILE is unset here, so the click makes no upload and sends no message.
        SendsNothing(() => Click(button));
        Assert.Equal(0, uploads);
        // Neither the cancelled dialog nor the failed upload logs an exception line.
        lock (Debug.lines) Assert.DoesNotContain(Debug.lines, line => line.StartsWith("Exception"));

        string file = Path.Combine(Host.DataFolder, "pick.png");
        File.WriteAllBytes(file, new Texture2D(5, 7).EncodeToPNG());
        setenv("COMDLG32_FILE", file, 1);
        // A free port with nothing listening makes the upload fail, and no chat message may
        // follow.
        Go(button).GetComponent<OpenFileDialog>().UploadUrl = "http://127.0.0.1:" + FreePort() + "/File/chatupload";
        SendsNothing(() => Click(button));
    }
}
