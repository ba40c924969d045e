/*
 * Drives a one-to-one chat window. It records incoming and outgoing messages in the rec_read and
 * rec_chats tables, draws each message as a prefab instance under Content, and sends chat, gift,
 * search and history requests through HWChatMain.SendMsg. StartChat resets the per-conversation
 * state, clears Content and shows the newest 30 local rows. Scrolling up calls DragCheckRecord,
 * which asks the server for a range of indices; CheckRecordCallBack shows the indices found
 * locally and requests the rest, which arrive through RecordCallBack. Every message passes through
 * ShowMsg, which keeps only the current pair, then through an AddItem method that skips
 * already-shown indices and places the item by time with ItemSort.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Mono.Data.SqliteClient;
using static HWChatTool;
using LitJson;
using SLua;

public class MsgBoxMgr : MonoBehaviour
{
    // The chat root, HWChatTool.HWChatMain: the type's own name would hide the static field.
    private static HWChatMain HWChatMain { get { return HWChatTool.HWChatMain; } }
    public Text TextChatNickName;

    public AudioClip EffectClick;

    public GameObject Content;
    public InputField inputField;

    /// <summary>
    /// User ID of the peer in the open conversation, 0 until StartChat sets it. ShowMsg and
    /// ChatRecord compare each message's from and to against this and HWChatMain.UserID, and every
    /// send method addresses it.
    /// </summary>
    public int ChatUserID = 0;

    public ScrollRect ScrollRect;

    /// <summary>
    /// True while older history is being loaded. Update reads it to scroll to the top instead of
    /// the bottom. DragCheckRecord sets it; FirstRecord and both StartChat overloads clear it.
    /// </summary>
    private bool isDragCheck = false;

    /// <summary>
    /// Countdown in seconds before the list scrolls; -1 means no scroll is pending. Each rendered
    /// item with needRect sets it back to 0.3, so a burst of messages scrolls once, 0.3 s after the
    /// last one.
    /// </summary>
    private float rectTime = -1;

    /// <summary>
    /// Chat indices already handled in this conversation. Every AddItem method returns at once on
    /// an index listed here, so a message that arrives from local rows, a history reply and a live
    /// push is drawn only once. StartChat replaces the list.
    /// </summary>
    private List<int> hasChatIndex = new List<int>();

    public int FriendsCnt = 0;

    /// <summary>
    /// Smallest chatIndex seen by ShowMsg since the conversation opened, or -1 before the first
    /// message. CheckRecord uses it as the exclusive upper bound for the next older page.
    /// </summary>
    private int tableCheckIndex = -1;

    /// <summary>
    /// Rows from the last CheckRecord query as column-name to string maps, newest first.
    /// CheckRecordCallBack matches server indices against it. LoadFirstRecord replaces it with an
    /// empty list and never fills it, so a history reply after a first load finds no local rows.
    /// </summary>
    private List<Dictionary<string, string>> readData;

    /// <summary>
    /// Its ShowTip(false) is called when the delayed scroll in Update fires.
    /// </summary>
    public RefreshEvent refreshEvent;

    /// <summary>
    /// Lua callbacks. Every call site checks for null first, so an unset callback just skips that
    /// action.
    /// </summary>
    public LuaFunction ShowPromptCallBack;

    public LuaFunction GiftChatCallBack;

    public LuaFunction UpdateGoldCallBack;

    public LuaFunction CheckMailCallBack;

    /// <summary>
    /// Receives search and new-list results; both callbacks do nothing while it is null.
    /// </summary>
    public ChatGetNewFriendMgr ChatGetNewFriendMgr;

    /// <summary>
    /// 预设目录
    /// </summary>
    public GameObject ItemChatFrom;
    /// <summary>
    /// The To prefabs draw the local user's own messages with HWChatMain.Img as the head. The From
    /// prefabs draw the peer's messages with the Img stored in HWChatMain.SaveJsonData.
    /// </summary>
    public GameObject ItemChatTo;
    public GameObject ItemChatFromImg;
    public GameObject ItemChatToImg;
    /// <summary>
    /// Timestamp separator created by AddItemTime and placed by ItemSort like a message.
    /// </summary>
    public GameObject ItemChatTime;
    public GameObject ItemChatFaceFrom;
    public GameObject ItemChatFaceTo;
    public GameObject ItemChatGiftTo;
    public GameObject ItemChatGiftFrom;
    /// <summary>
    /// Used only for gift tips the local user receives; AddItemChatGiftTip never draws outgoing
    /// tips.
    /// </summary>
    public GameObject ItemChatGiftTip;
    /// <summary>
    /// Popup with copy and open-link buttons, shown by HoldUrl on a long press.
    /// </summary>
    public GameObject HWChat_HoldUrl;
    public GameObject HWChat_NewMailPrompt;

    /// <summary>
    /// 通用路径
    /// </summary>
    public string ImgHeadPath = "Img_HeadMask/Img_Head";
    /// <summary>
    /// TextChatPath is both the target for the bubble text and the object that gets the hold and
    /// click handlers in AddItemChat.
    /// </summary>
    public string TextChatPath = "Img_Chat/Text";
    public string TextTimePath = "Img_Time/Text";
    public string ImgChatImgPath = "Img_Chat/Image";
    /// <summary>
    /// Passed with ImgChatImgPath to ImageDownload.ImgLoad as the placeholder shown while the
    /// picture loads.
    /// </summary>
    public string ImgChatImgLoadingPath = "Img_Chat/Image_Loading";
    /// <summary>
    /// Relative to an ItemChatGiftTip instance, not to the chat bubble prefabs.
    /// </summary>
    public string Text_GiftTipPath = "Text";

    #region 刷新
    /// <summary>
    /// Runs the pending scroll. Resetting rectTime to -1 before scrolling makes it fire once. For
    /// example, with rectTime 0.3 and frames of about 0.016 s, the scroll lands on roughly the 19th
    /// frame.
    /// </summary>
    void Update()
    {
        if (rectTime != -1)
        {
            rectTime -= Time.deltaTime;
            if (rectTime <= 0)
            {
                rectTime = -1;
                if (isDragCheck)//列表上拉
                {
                    // A normalized position of 1 is the top of the ScrollRect, where the older
                    // page just loaded appears; 0 is the bottom, where the newest message sits.
                    ScrollRect.verticalNormalizedPosition = 1;
                }
                else
                {
                    ScrollRect.verticalNormalizedPosition = 0;
                }
                refreshEvent.ShowTip(false);
            }
        }
    }
    #endregion

    #region 加载聊天
    //开始聊天
    public void StartChat(int userID)
    {
        // The peer is set first because HasRead and both queries below read ChatUserID.
        this.ChatUserID = userID;
        HWChatMain.HWRecent.HasRead(ChatUserID);
        // The finally block resets the window and loads history even if the rec_read read or write
        // throws, so the conversation still opens.
        try
        {
            string query = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}", ChatUserID, HWChatMain.UserID);
            SqliteDataReader reader = HWChatMain.db.SelectWithStr(query);
            bool hasUser = false;
            int NotReadCount = 0;
            // Only whether a row exists matters here; NotReadCount is read but not used afterward.
            while (reader.Read())
            {
                hasUser = true;
                NotReadCount = reader.GetInt32(reader.GetOrdinal("NotReadCount"));
            }
            // An existing row has its unread count zeroed. A missing row is created with zero
            // unread and LastChatIndex 0, so later ChatRecord calls find it and update it.
            if (hasUser)
            {
                query = string.Format("UPDATE rec_read SET NotReadCount = 0 WHERE Sender = {0} AND Receiver  = {1}", ChatUserID, HWChatMain.UserID);
            }
            else
            {
                query = string.Format("INSERT INTO rec_read  (Sender, Receiver, NotReadCount,LastChatIndex) VALUES({0}, {1}, 0,0)", ChatUserID, HWChatMain.UserID);
            }
            HWChatMain.db.ExecuteQuery(query);
        }
        finally
        {
            isDragCheck = false;
            tableCheckIndex = -1;
            hasChatIndex = new List<int>();
            // The title is the saved Name plus the ID, for example "Name(ID:42)" for user 42. It
            // needs an entry for userID in HWChatMain.SaveJsonData.
            TextChatNickName.text = HWChatMain.SaveJsonData[userID.ToString()]["Name"] + "(ID:" + userID.ToString() + ")";
            // Unity delays Destroy to the end of the frame, so childCount stays the same during
            // this loop and every child is visited.
            for (int i = 0; i < Content.transform.childCount; i++)
            {
                UnityEngine.GameObject.Destroy(Content.transform.GetChild(i).gameObject);
            }
            FirstRecord();
        }
    }

    public void GetNewMailPrompt()
    {
        // The prompt is not destroyed here; the Check button only forwards to CheckMailCallBack
        // when it is set.
        GameObject MailPrompt = Instantiate(HWChat_NewMailPrompt);
        GameObject Btn_Check = FindGo(MailPrompt, "Frame/Btn_Check");
        GestureEvent.Get(Btn_Check).onClick = delegate (GameObject go)
        {
            if (CheckMailCallBack != null)
            {
                CheckMailCallBack.call();
            }
        };
    }
    //开始聊天
    public void StartChatWithUserDataFromLua(int userID,string userName, string imgurl)
    {
        // Builds the user entry with UserID as a string. It is saved and set as recent before
        // StartChat, which reads this user's Name from HWChatMain.SaveJsonData.
        JsonData data = new JsonData();
        data["UserID"] = userID.ToString();
        data["Name"] = userName;
        data["Img"] = imgurl;
        HWChatMain.SaveRecentData(data);
        HWChatMain.HWRecent.SetRecent(data);
        // The panel and message box are activated before StartChat because ShowMsg and ChatRecord
        // treat received messages differently while this object is inactive.
        HWChatMain.ChatPanelMgr.ShowOrHideThisPanel(true);
        HWChatMain.MsgBox.SetActive(true);
        StartChat(userID);
    }
    //开始聊天
    public void StartChat(int userID,JsonData data)
    {
        // Gift-flow variant. It stores the sender's fromImg and fromName in rec_read instead of
        // zeroing the unread count, and at the end shows only the given message through GetChatMsg
        // instead of loading local history.
        this.ChatUserID = userID;
        HWChatMain.HWRecent.HasRead(ChatUserID);
        try
        {
            string query = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}", ChatUserID, HWChatMain.UserID);
            SqliteDataReader reader = HWChatMain.db.SelectWithStr(query);
            bool hasUser = false;
            int NotReadCount = 0;
            while (reader.Read())
            {
                hasUser = true;
                NotReadCount = reader.GetInt32(reader.GetOrdinal("NotReadCount"));
            }
            if (hasUser)
            {
                // Doubling single quotes keeps a nickname or URL that contains ' inside its SQL
                // string literal.
                query = string.Format("UPDATE rec_read SET SenderImg = '{0}',SenderNickname = '{1}' WHERE Sender = {2} AND Receiver  = {3}", data["fromImg"].ToString().Replace("'", "''"), data["fromName"].ToString().Replace("'", "''"), ChatUserID, HWChatMain.UserID);
            }
            else
            {
                query = string.Format("INSERT INTO rec_read  (Sender, Receiver, NotReadCount,LastChatIndex,SenderImg,SenderNickname) VALUES({0}, {1},0,0,'{2}','{3}')", ChatUserID, HWChatMain.UserID, data["fromImg"].ToString().Replace("'", "''"), data["fromName"].ToString().Replace("'", "''"));
            }
            HWChatMain.db.ExecuteQuery(query);
        }
        finally
        {
            isDragCheck = false;
            tableCheckIndex = -1;
            hasChatIndex = new List<int>();
            // Unlike StartChat(int), the title here is the bare Name with no ID suffix.
            TextChatNickName.text = (string)HWChatMain.SaveJsonData[userID.ToString()]["Name"];
            for (int i = 0; i < Content.transform.childCount; i++)
            {
                UnityEngine.GameObject.Destroy(Content.transform.GetChild(i).gameObject);
            }
            GetChatMsg(data);
        }
    }

    //赠送信息回调
    public void BuyChatCallBack(JsonData data)
    {
        // The peer is the "to" side unless that is the local user, in which case it is "from". For
        // example, from 7 to 42 with local user 42 gives peer 7.
        int userid = (int)data["to"];
        if ((int)data["to"] == HWChatMain.UserID)
        {
            userid = (int)data["from"];
        }
        // The panel and MsgBox are shown first so the message passed to StartChat is treated as
        // read and drawn, not counted as unread.
        HWChatMain.ShowPanelChat(true);
        HWChatMain.MsgBox.SetActive(true);
        StartChat(userid, data);
    }

    public void UpdateGold(long gold)
    {
        // Negative amounts are not forwarded to Lua.
        if (UpdateGoldCallBack != null && gold >= 0)
        {
            UpdateGoldCallBack.call(gold);
        }
    }

    public void ShowPrompt(string msg)
    {
        // Null or empty messages are dropped; the others are logged and then forwarded.
        if (ShowPromptCallBack != null && msg != null && msg != string.Empty)
        {
            Debug.Log("显示消息:" + msg);
            ShowPromptCallBack.call(msg);
        }
    }
    #endregion

    public void SendBuy(int userID, string chatStr)
    {
        // When the SaveJsonData lookup returns an entry, only the gift_tip chat is sent. When the
        // lookup throws, the catch first sends a user search and then the same chat request.
        try
        {
            if (HWChatMain.SaveJsonData[userID.ToString()] != null)
            {
                HWChat_ARG_ReqSend sendData = new HWChat_ARG_ReqSend(ChatDataConfig.MSG_REQ_TYPE.chat, userID, (int)ChatDataConfig.CHAT_MSG_TYPE.gift_tip, chatStr);
                HWChatMain.SendMsg(sendData);
            }
        }
        catch
        {
            //请求用户信息
            HWChat_ARG_UserSearch SearchData = new HWChat_ARG_UserSearch(ChatDataConfig.MSG_REQ_TYPE.search, userID);
            HWChatMain.SendMsg(SearchData);
            //请求聊天
            HWChat_ARG_ReqSend sendData = new HWChat_ARG_ReqSend(ChatDataConfig.MSG_REQ_TYPE.chat, userID, (int)ChatDataConfig.CHAT_MSG_TYPE.gift_tip, chatStr);
            HWChatMain.SendMsg(sendData);
        }
    }

    #region 添加好友
    public void GetNewFriendGetNewSearchCallBack(JsonData data)
    {
        if (ChatGetNewFriendMgr != null)
        {
            ChatGetNewFriendMgr.SearchBack(data);
        }
    }
    public void GetNewFriendGetNewSearch(int userID)
    {
        // Passes a third argument of 1, which the search requests in SendBuy and ShowMsg leave
        // out.
        HWChat_ARG_UserSearch sendData = new HWChat_ARG_UserSearch(ChatDataConfig.MSG_REQ_TYPE.search, userID, 1);
        HWChatMain.SendMsg(sendData);
    }

    public void GetNewFriendGetNewListCallBack(JsonData data)
    {
        if (ChatGetNewFriendMgr != null)
        {
            ChatGetNewFriendMgr.ListBack(data);
        }
    }

    public void GetNewFriendGetNewList()
    {
        HWChat_ARG_NewListReq sendData = new HWChat_ARG_NewListReq(ChatDataConfig.MSG_REQ_TYPE.search_new);
        HWChatMain.SendMsg(sendData);
    }

    public void SendNewFriendInvite(string userStr, string str)
    {
        // userStr and str go into the invite request unchanged.
        HWChat_ARG_SendInvite sendData = new HWChat_ARG_SendInvite(ChatDataConfig.MSG_REQ_TYPE.send_invite, userStr, str);
        HWChatMain.SendMsg(sendData);
    }
    #endregion

    #region 快捷操作
    public void SendChatMsg()
    {
        // Sends the input text as a text message to ChatUserID and then clears the field. Nothing
        // is drawn here.
        HWChatTool.SoundMgr.PlayEffect(EffectClick);
        HWChat_ARG_ReqSend sendData = new HWChat_ARG_ReqSend(ChatDataConfig.MSG_REQ_TYPE.chat, ChatUserID, (int)ChatDataConfig.CHAT_MSG_TYPE.text, inputField.text);
        HWChatMain.SendMsg(sendData);
        inputField.text = string.Empty;
    }

    public void SendChatImg(string url)
    {
        // Like the other send methods, this targets ChatUserID, so StartChat must run first. None
        // of them add anything to Content.
        HWChat_ARG_ReqSend sendData = new HWChat_ARG_ReqSend(ChatDataConfig.MSG_REQ_TYPE.chat, ChatUserID, (int)ChatDataConfig.CHAT_MSG_TYPE.img, url);
        HWChatMain.SendMsg(sendData);
    }

    public void SendChatSendSeed(int seedID, int seedCnt)
    {
        HWChat_ARG_GiftSeedReqSend sendData = new HWChat_ARG_GiftSeedReqSend(ChatDataConfig.MSG_REQ_TYPE.gift_seed, seedID, seedCnt, ChatUserID);
        HWChatMain.SendMsg(sendData);
    }

    public void SendChatSendGold(long gold)
    {
        HWChat_ARG_GiftGoldReqSend sendData = new HWChat_ARG_GiftGoldReqSend(ChatDataConfig.MSG_REQ_TYPE.gift_gold, gold, ChatUserID);
        HWChatMain.SendMsg(sendData);
    }

    public void SendChatAcceptGift(long giftID)
    {
        // Accepting a gift carries only the gift ID, not the peer.
        HWChat_ARG_RecvGiftReqSend sendData = new HWChat_ARG_RecvGiftReqSend(ChatDataConfig.MSG_REQ_TYPE.accept_gift, giftID);
        HWChatMain.SendMsg(sendData);
    }

    public void SendChatFace(string faceID)
    {
        HWChat_ARG_ReqSend sendData = new HWChat_ARG_ReqSend(ChatDataConfig.MSG_REQ_TYPE.chat, ChatUserID, (int)ChatDataConfig.CHAT_MSG_TYPE.emoji, faceID);
        HWChatMain.SendMsg(sendData);
    }
    #endregion

    public bool GetChatMsg(JsonData data)
    {
        // The message is written to the database before it is drawn. It is drawn even when
        // recording fails, and the result is true only when both database steps succeeded.
        bool isRecord = ChatRecord(data);
        ShowMsg(data);
        return isRecord;
    }

    public void ShowMsg(JsonData data)
    {
        // Keeps the minimum index. For example, messages 120, 118 and 125 leave 118. This runs
        // before the pair filter, so a message from another conversation can also lower it.
        if (tableCheckIndex == -1)
        {
            tableCheckIndex = (int)data["chatIndex"];
        }
        else
        {
            if (tableCheckIndex > (int)data["chatIndex"])
            {
                tableCheckIndex = (int)data["chatIndex"];
            }
        }
        // Outgoing messages to the current peer are always drawn. Incoming messages from the peer
        // are drawn only while this object is active in the hierarchy. Anything else is not drawn.
        bool isFrom = false;
        bool hasPush = false;
        if ((int)data["from"] == HWChatMain.UserID && (int)data["to"] == ChatUserID)
        {
            hasPush = true;
            isFrom = true;
        }
        else if ((int)data["to"] == HWChatMain.UserID && (int)data["from"] == ChatUserID && this.gameObject.activeInHierarchy)
        {
            hasPush = true;
            isFrom = false;
        }
        // Any sender other than the local user whose ID is not a key in API.ChatDataMgr triggers a
        // user search, even when its message is not drawn.
        if ((int)data["from"] != HWChatMain.UserID)
        {
            if (!API.ChatDataMgr.HasKey(((int)data["from"]).ToString()))
            {
                //请求用户信息
                HWChat_ARG_UserSearch SearchData = new HWChat_ARG_UserSearch(ChatDataConfig.MSG_REQ_TYPE.search, (int)data["from"]);
                HWChatMain.SendMsg(SearchData);
            }
        }

        if (hasPush)
        {
            // Types are dispatched by mtype, and an unknown type falls back to a text bubble.
            // needRect is always true from here, so every drawn message schedules a scroll.
            switch ((int)data["mtype"])
            {
                case (int)ChatDataConfig.CHAT_MSG_TYPE.text:
                    AddItemChat(isFrom, true, data);
                    break;
                case (int)ChatDataConfig.CHAT_MSG_TYPE.img:
                    AddItemChatImg(isFrom, true, data);
                    break;
                case (int)ChatDataConfig.CHAT_MSG_TYPE.emoji:
                    AddItemChatFace(isFrom, true, data);
                    break;
                case (int)ChatDataConfig.CHAT_MSG_TYPE.gift_seed:
                    AddItemChatSendSeed(isFrom, true, data);
                    break;
                case (int)ChatDataConfig.CHAT_MSG_TYPE.gift_gold:
                    AddItemChatSendGold(isFrom, true, data);
                    break;
                case (int)ChatDataConfig.CHAT_MSG_TYPE.gift_tip:
                    AddItemChatGiftTip(isFrom, true, data);
                    break;
                default:
                    AddItemChat(isFrom, true, data);
                    break;
            }
        }
    }

    #region 记录消息
    public bool ChatRecord(JsonData data)
    {
        // Two independent try blocks each add to successCnt. The empty catch swallows rec_read
        // errors so the rec_chats insert still runs, and only a count of 2 returns true.
        int successCnt = 0;
        try
        {
            //已读记录
            //判断跟谁聊天
            string query = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}", (int)data["from"], HWChatMain.UserID);
            SqliteDataReader reader = HWChatMain.db.SelectWithStr(query);
            bool hasUser = false;
            int NotReadCount = 0;
            while (reader.Read())
            {
                hasUser = true;
                NotReadCount = reader.GetInt32(reader.GetOrdinal("NotReadCount"));
            }
            if (hasUser)
            {
                // A message from someone other than the open peer, or any message while the window
                // is inactive, adds one unread. The new total is old plus one, for example 3
                // becomes 4, and is also pushed to HWRecent.
                if (((int)data["from"] != ChatUserID && (int)data["to"] == HWChatMain.UserID) || !this.gameObject.activeInHierarchy)
                {
                    query = string.Format("UPDATE rec_read SET NotReadCount = NotReadCount + 1 ,LastChatIndex = {0} WHERE Sender = {1} AND Receiver  = {2}", (int)data["chatIndex"], (int)data["from"], HWChatMain.UserID);
                    HWChatMain.HWRecent.SetNotRead((int)data["from"], 1 + NotReadCount);
                }
                else if (((int)data["from"] == ChatUserID && (int)data["to"] == HWChatMain.UserID) && this.gameObject.activeInHierarchy)
                {
                    query = string.Format("UPDATE rec_read SET NotReadCount = 0 ,LastChatIndex = {0} WHERE Sender = {1} AND Receiver  = {2}", (int)data["chatIndex"], (int)data["from"], HWChatMain.UserID);
                }
            }
            else
            {
                // The same two conditions as above, but for a sender with no row yet: the row
                // starts at 1 unread or 0 unread.
                if (((int)data["from"] != ChatUserID && (int)data["to"] == HWChatMain.UserID) || !this.gameObject.activeInHierarchy)
                {
                    query = string.Format("INSERT INTO rec_read (Sender, Receiver, NotReadCount,LastChatIndex) VALUES({0}, {1}, 1,{2})", (int)data["from"], HWChatMain.UserID, (int)data["chatIndex"]);
                    HWChatMain.HWRecent.SetNotRead((int)data["from"], 1);
                }
                else if (((int)data["from"] == ChatUserID && (int)data["to"] == HWChatMain.UserID) && this.gameObject.activeInHierarchy)
                {
                    query = string.Format("INSERT INTO rec_read (Sender, Receiver, NotReadCount,LastChatIndex) VALUES({0}, {1}, 0,{2})", (int)data["from"], HWChatMain.UserID, (int)data["chatIndex"]);
                }
            }
            HWChatMain.db.ExecuteQuery(query);
            // Outgoing messages move the receiver to the top of the recent list. Incoming messages
            // to the local user update that sender's last-message preview with the type, text and
            // time.
            if ((int)data["from"] == HWChatMain.UserID)
            {
                HWChatMain.HWRecent.SetTop((int)data["to"]);
            }
            else
            {
                if ((int)data["to"] == HWChatMain.UserID)
                {
                    HWChatMain.HWRecent.SetUserLastChatOnline((int)data["from"], (int)data["mtype"], (string)data["str"], long.Parse(data["time"].ToString()));
                }
            }
            successCnt++;
        }
        catch
        {
        }
        try
        {
            //聊天数据库记录
            string queryChat = string.Format("INSERT INTO rec_chats VALUES({0}, {1}, {2}, '{3}', '{4}', {5})",
                data["chatIndex"], data["from"], data["to"], data["str"].ToString().Replace("'", "''"), GetDateTime((int)data["time"]), data["mtype"]);
            HWChatMain.db.ExecuteQuery(queryChat);
            successCnt++;
        }
        catch
        {
            Debug.Log("Insert Fail!");
        }
        return successCnt == 2;
    }

    //加载
    public void DragCheckRecord()
    {
        // History mode makes the scroll after the new items land at the top.
        isDragCheck = true;
        CheckRecord();
    }

    //第一次
    public void FirstRecord()
    {
        // First-page mode makes the scroll land on the newest message at the bottom.
        isDragCheck = false;
        LoadFirstRecord();
    }

    //显示第一次
    public void LoadFirstRecord()
    {
        // Takes the newest 30 rows where both sender and receiver are in the pair, highest index
        // first. Each row is drawn directly; no server request is made.
        string query = string.Format("SELECT  * FROM rec_chats WHERE Sender in ({0},{1}) AND Receiver  in ({0},{1})  ORDER BY ChatIndex DESC Limit 30",
            HWChatMain.UserID, ChatUserID);
        SqliteDataReader reader = HWChatMain.db.SelectWithStr(query);
        readData = new List<Dictionary<string, string>>();
        while (reader.Read())
        {
            JsonData dataRecord = new JsonData();
            dataRecord["chatIndex"] = (int)reader.GetInt64(reader.GetOrdinal("ChatIndex"));
            dataRecord["from"] = reader.GetInt32(reader.GetOrdinal("Sender"));
            dataRecord["to"] = reader.GetInt32(reader.GetOrdinal("Receiver"));
            dataRecord["str"] = reader.GetString(reader.GetOrdinal("Msg"));
            // MsgTime is turned back into the numeric time with GetCurrentTime and stored as a
            // string; the AddItem methods parse it with long.Parse(ToString()).
            dataRecord["time"] = GetCurrentTime(reader.GetDateTime(reader.GetOrdinal("MsgTime"))).ToString();
            dataRecord["mtype"] = reader.GetInt32(reader.GetOrdinal("MsgType"));

            ShowMsg(dataRecord);
        }
    }

    public void CheckRecord()
    {
        // Builds the index range for the history request from the local page.
        string minIndex = "0";
        string maxIndex = "0";
        string query = string.Format("SELECT  * FROM rec_chats WHERE Sender in ({0},{1}) AND Receiver  in ({0},{1})  ORDER BY ChatIndex DESC Limit 30",
            HWChatMain.UserID, ChatUserID);
        // After the first message, only rows older than the smallest shown index are read.
        if (tableCheckIndex != -1)
        {
            query = string.Format("SELECT * FROM rec_chats WHERE Sender in ({0},{1}) AND Receiver  in ({0},{1})  AND ChatIndex < {2} ORDER BY ChatIndex DESC Limit 30",
            HWChatMain.UserID, ChatUserID, tableCheckIndex);
        }
        SqliteDataReader reader = HWChatMain.db.SelectWithStr(query);
        readData = new List<Dictionary<string, string>>();
        while (reader.Read())
        {
            Dictionary<string, string> dataRecord = new Dictionary<string, string>();
            dataRecord["ChatIndex"] = reader.GetInt64(reader.GetOrdinal("ChatIndex")).ToString();
            dataRecord["Sender"] = reader.GetInt32(reader.GetOrdinal("Sender")).ToString();
            dataRecord["Receiver"] = reader.GetInt32(reader.GetOrdinal("Receiver")).ToString();
            dataRecord["Msg"] = reader.GetString(reader.GetOrdinal("Msg"));
            dataRecord["MsgTime"] = GetCurrentTime(reader.GetDateTime(reader.GetOrdinal("MsgTime"))).ToString();
            dataRecord["MsgType"] = reader.GetInt32(reader.GetOrdinal("MsgType")).ToString();
            readData.Add(dataRecord);
        }
        if (readData.Count != 0)
        {
            // Rows are in descending order, so the last row holds the smallest index. For example,
            // with tableCheckIndex 100 and rows 99 down to 70, the range is 70 to 100.
            minIndex = readData[readData.Count - 1]["ChatIndex"];
            if (tableCheckIndex != -1)
            {
                maxIndex = tableCheckIndex.ToString();
            }
            else
            {
                maxIndex = readData[0]["ChatIndex"];
            }
        }
        else
        {
            // With no local rows, the range runs from 0 up to the smallest shown index, or 0 to 0
            // before anything has been shown.
            minIndex = "0";
            if (tableCheckIndex != -1)
            {
                maxIndex = tableCheckIndex.ToString();
            }
            else
            {
                maxIndex = "0";
            }
        }
        // With 20 or fewer local rows, the lower bound drops to 0. For example, 15 rows from 85 to
        // 99 under 100 request 0 to 100.
        if (readData.Count <= 20)
        {//本地记录少于20条
            minIndex = "0";
        }
        HWChat_ARG_ReqHistory history = new HWChat_ARG_ReqHistory(ChatDataConfig.MSG_REQ_TYPE.history, ChatUserID, minIndex, maxIndex);
        HWChatMain.SendMsg(history);
    }
    #endregion

    #region  聊天记录服务端回调
    /// <summary>
    /// 记录处理
    /// </summary>
    /// <param name="data"></param>
    public void CheckRecordCallBack(JsonData data)
    {
        string notRecord = string.Empty;
        // Each of the cnt indices in indexList is matched by linear search against readData from
        // the last CheckRecord. Matches are drawn without being recorded again. Misses are
        // gathered into a comma list, for example [70,71,72] with 70 and 72 local gives "71,".
        for (int i = 0; i < (int)data["cnt"]; i++)
        {
            bool hasRecord = false;
            for (int p = 0; p < readData.Count; p++)
            {
                ///有数据
                if (readData[p]["ChatIndex"] == ((int)data["indexList"][i]).ToString())
                {
                    JsonData dataRecord = new JsonData();
                    dataRecord["chatIndex"] = int.Parse(readData[p]["ChatIndex"]);
                    dataRecord["from"] = int.Parse(readData[p]["Sender"]);
                    dataRecord["to"] = int.Parse(readData[p]["Receiver"]);
                    dataRecord["str"] = readData[p]["Msg"];
                    // Here time is a long, while LoadFirstRecord stores a string; the AddItem
                    // methods accept both because they parse time.ToString().
                    dataRecord["time"] = long.Parse(readData[p]["MsgTime"]);
                    dataRecord["mtype"] = int.Parse(readData[p]["MsgType"]);

                    ShowMsg(dataRecord);
                    hasRecord = true;
                    break;
                }
            }
            if (!hasRecord)
            {
                //没数据
                notRecord = notRecord +( (int)data["indexList"][i]).ToString() + ",";
            }
            Debug.Log("Check" + (int)data["indexList"][i] + "Complete");
        }
        // When every index was found locally, no detail request is sent.
        if (notRecord == null || notRecord == string.Empty)
        {
            return;
        }
        // Drops the trailing comma, so "71,72," becomes "71,72" before it is sent.
        notRecord = notRecord.Substring(0, notRecord.Length - 1);
        HWChat_ARG_ReqHistoryDetail history = new HWChat_ARG_ReqHistoryDetail(ChatDataConfig.MSG_REQ_TYPE.history_detail, notRecord);
        HWChatMain.SendMsg(history);
    }

    public void RecordCallBack(JsonData data)
    {
        // Walks chatList from the last entry to the first. Each message goes through GetChatMsg,
        // so it is both recorded and drawn; ItemSort places it by time whatever the order.
        for (int i = (int)data["cnt"] - 1; i >= 0; i--)
        {
            GetChatMsg(data["chatList"][i]);
        }
    }
    #endregion

    #region 渲染UI
    public void AddItemChatGiftTip(bool isFrom, bool needRect, JsonData data)
    {
        // The index is marked as handled before the direction check, so an outgoing tip is never
        // drawn later either.
        if (hasChatIndex.Contains((int)data["chatIndex"]))
        {
            return;
        }
        hasChatIndex.Add((int)data["chatIndex"]);
        if (!isFrom)
        {
            GameObject ChatGiftTip = Instantiate(ItemChatGiftTip);
            ChatGiftTip.name = ((int)data["chatIndex"]).ToString();
            SetText(ChatGiftTip, Text_GiftTipPath, (string)data["str"]);
            ChatGiftTip.transform.parent = Content.transform;
            ChatGiftTip.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatGiftTip, time, (int)data["chatIndex"]);
            if (needRect)
            {
                // Only a drawn tip schedules the scroll.
                rectTime = 0.3f;
            }
        }
    }

    public void AddItemChatSendGold(bool isFrom, bool needRect, JsonData data)
    {
        if (hasChatIndex.Contains((int)data["chatIndex"]))
        {
            return;
        }
        hasChatIndex.Add((int)data["chatIndex"]);
        // The text is a comma list. The sending side skips drawing when field 3 is "0" and the
        // receiving side when field 4 is "0", and the index stays marked as handled. The string
        // needs at least four fields on the sending side and five on the receiving side.
        string[] str = data["str"].ToString().Split(',');
        if (isFrom)
        {
            if (str[3] == "0")
            {
                return;
            }
            GameObject ChatGiftTo = Instantiate(ItemChatGiftTo);
            ChatGiftTo.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatGiftTo, ImgHeadPath, HWChatMain.Img);
            // The own side is labelled with the fixed "我". The peer side uses the saved Name.
            // GiftChatCallBack receives the item, the label, the full text and whether it is
            // outgoing, and fills in the content.
            string userName = "我";
            if (GiftChatCallBack != null)
            {
                GiftChatCallBack.call(ChatGiftTo, userName, (string)data["str"], true);
            }
            ChatGiftTo.transform.parent = Content.transform;
            ChatGiftTo.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatGiftTo, time, (int)data["chatIndex"]);
        }
        else
        {
            if (str[4] == "0")
            {
                return;
            }
            GameObject ChatGiftFrom = Instantiate(ItemChatGiftFrom);
            ChatGiftFrom.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatGiftFrom, ImgHeadPath, (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Img"]);
            string userName = (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Name"];
            if (GiftChatCallBack != null)
            {
                GiftChatCallBack.call(ChatGiftFrom, userName, (string)data["str"], false);
            }
            ChatGiftFrom.transform.parent = Content.transform;
            ChatGiftFrom.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatGiftFrom, time, (int)data["chatIndex"]);
        }
        // Early returns above skip this, so a hidden gift does not schedule a scroll.
        if (needRect)
        {
            rectTime = 0.3f;
        }
    }

    /// <summary>
    /// Same layout, prefabs and field checks as AddItemChatSendGold; only the message type that
    /// routes here differs.
    /// </summary>
    public void AddItemChatSendSeed(bool isFrom, bool needRect, JsonData data)
    {
        if (hasChatIndex.Contains((int)data["chatIndex"]))
        {
            return;
        }
        hasChatIndex.Add((int)data["chatIndex"]);
        string[] str = data["str"].ToString().Split(',');
        if (isFrom)
        {
            if (str[3] == "0")
            {
                return;
            }
            GameObject ChatGiftTo = Instantiate(ItemChatGiftTo);
            ChatGiftTo.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatGiftTo, ImgHeadPath, HWChatMain.Img);
            string userName = "我";
            if (GiftChatCallBack != null)
            {
                GiftChatCallBack.call(ChatGiftTo, userName, (string)data["str"], true);
            }
            ChatGiftTo.transform.parent = Content.transform;
            ChatGiftTo.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatGiftTo, time, (int)data["chatIndex"]);
        }
        else
        {
            if (str[4] == "0")
            {
                return;
            }
            GameObject ChatGiftFrom = Instantiate(ItemChatGiftFrom);
            ChatGiftFrom.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatGiftFrom, ImgHeadPath, (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Img"]);
            string userName = (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Name"];
            if (GiftChatCallBack != null)
            {
                GiftChatCallBack.call(ChatGiftFrom, userName, (string)data["str"], false);
            }
            ChatGiftFrom.transform.parent = Content.transform;
            ChatGiftFrom.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatGiftFrom, time, (int)data["chatIndex"]);
        }
        if (needRect)
        {
            rectTime = 0.3f;
        }
    }

    /// <summary>
    /// The face ID in str is parsed with int.Parse and given to ChatFaces_GetSprite on the image
    /// child. A non-numeric str throws a FormatException after the index is already marked as
    /// handled.
    /// </summary>
    public void AddItemChatFace(bool isFrom, bool needRect, JsonData data)
    {
        if (hasChatIndex.Contains((int)data["chatIndex"]))
        {
            return;
        }
        hasChatIndex.Add((int)data["chatIndex"]);
        if (isFrom)
        {
            GameObject ChatFaceTo = Instantiate(ItemChatFaceTo);
            ChatFaceTo.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatFaceTo, ImgHeadPath, HWChatMain.Img);
            ChatFaces_GetSprite ChatFaces_GetSprite = (ChatFaces_GetSprite)FindCo(ChatFaceTo, ImgChatImgPath, "ChatFaces_GetSprite");
            ChatFaces_GetSprite.SetFace(int.Parse((string)data["str"]));
            ChatFaceTo.transform.parent = Content.transform;
            ChatFaceTo.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatFaceTo, time, (int)data["chatIndex"]);
        }
        else
        {
            GameObject ChatFaceFrom = Instantiate(ItemChatFaceFrom);
            ChatFaceFrom.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatFaceFrom, ImgHeadPath, (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Img"]);
            ChatFaces_GetSprite ChatFaces_GetSprite = (ChatFaces_GetSprite)FindCo(ChatFaceFrom, ImgChatImgPath, "ChatFaces_GetSprite");
            ChatFaces_GetSprite.SetFace(int.Parse((string)data["str"]));
            ChatFaceFrom.transform.parent = Content.transform;
            ChatFaceFrom.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatFaceFrom, time, (int)data["chatIndex"]);
        }
        if (needRect)
        {
            rectTime = 0.3f;
        }
    }

    /// <summary>
    /// A separate "LoadHead" object carries the ImageDownload that fills the image and toggles the
    /// loading placeholder. ShowBigImg gets the URL with "mini_" removed, for example
    /// ".../mini_a.jpg" becomes ".../a.jpg".
    /// </summary>
    public void AddItemChatImg(bool isFrom, bool needRect, JsonData data)
    {
        if (hasChatIndex.Contains((int)data["chatIndex"]))
        {
            return;
        }
        hasChatIndex.Add((int)data["chatIndex"]);
        if (isFrom)
        {
            GameObject ChatImgTo = Instantiate(ItemChatToImg);
            ChatImgTo.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatImgTo, ImgHeadPath, HWChatMain.Img);
            GameObject DownLoadImg = new GameObject("LoadHead");
            ImageDownload DownLoadImgScript = DownLoadImg.AddComponent<ImageDownload>();
            DownLoadImgScript.ImgLoad(FindGo(ChatImgTo, ImgChatImgPath), FindGo(ChatImgTo, ImgChatImgLoadingPath), (string)data["str"]);
            ShowBigImg showBigImg = (ShowBigImg)FindCo(ChatImgTo, ImgChatImgPath, "ShowBigImg");
            showBigImg.ImgUrl = ((string)data["str"]).Replace("mini_", string.Empty);
            ChatImgTo.transform.parent = Content.transform;
            ChatImgTo.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatImgTo, time, (int)data["chatIndex"]);
        }
        else
        {
            GameObject ChatImgFrom = Instantiate(ItemChatFromImg);
            ChatImgFrom.name = ((int)data["chatIndex"]).ToString();
            SetHeadImd(ChatImgFrom, ImgHeadPath, (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Img"]);
            GameObject DownLoadImg = new GameObject("LoadHead");
            ImageDownload DownLoadImgScript = DownLoadImg.AddComponent<ImageDownload>();
            DownLoadImgScript.ImgLoad(FindGo(ChatImgFrom, ImgChatImgPath), FindGo(ChatImgFrom, ImgChatImgLoadingPath), (string)data["str"]);
            ShowBigImg showBigImg = (ShowBigImg)FindCo(ChatImgFrom, ImgChatImgPath, "ShowBigImg");
            showBigImg.ImgUrl = ((string)data["str"]).Replace("mini_", string.Empty);
            ChatImgFrom.transform.parent = Content.transform;
            ChatImgFrom.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            ItemSort(ChatImgFrom, time, (int)data["chatIndex"]);
        }
        if (needRect)
        {
            rectTime = 0.3f;
        }
    }

    /// <summary>
    /// Text bubbles are not renamed to their chat index, unlike the other item types.
    /// </summary>
    public void AddItemChat(bool isFrom, bool needRect, JsonData data)
    {
        if (hasChatIndex.Contains((int)data["chatIndex"]))
        {
            return;
        }
        hasChatIndex.Add((int)data["chatIndex"]);
        if (isFrom)
        {
            GameObject ChatTo = Instantiate(ItemChatTo);
            SetText(ChatTo, TextChatPath, (string)data["str"]);
            SetHeadImd(ChatTo, ImgHeadPath, HWChatMain.Img);
            ChatTo.transform.parent = Content.transform;
            ChatTo.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            GameObject Chat_Text = FindGo(ChatTo, TextChatPath);
            GestureEvent.Get(Chat_Text).onHold = HoldUrl;
            if (((string)data["str"]).Length > 12 && ((string)data["str"]).Substring(0, 4) == "http")
            {
                Chat_Text.GetComponent<Text>().color = Color.blue;
                GestureEvent.Get(Chat_Text).onClick = OpenTextUrl;
            }
            ItemSort(ChatTo, time, (int)data["chatIndex"]);
        }
        else
        {
            GameObject ChatFrom = Instantiate(ItemChatFrom);
            SetText(ChatFrom, TextChatPath, (string)data["str"]);
            SetHeadImd(ChatFrom, ImgHeadPath, (string)HWChatMain.SaveJsonData[((int)data["from"]).ToString()]["Img"]);
            ChatFrom.transform.parent = Content.transform;
            ChatFrom.transform.localScale = new Vector3(1f, 1f, 1f);
            long time = long.Parse(data["time"].ToString());
            GameObject Chat_Text = FindGo(ChatFrom, TextChatPath);
            GestureEvent.Get(Chat_Text).onHold = HoldUrl;
            if (((string)data["str"]).Length > 12 && ((string)data["str"]).Substring(0, 4) == "http")
            {
                Chat_Text.GetComponent<Text>().color = Color.blue;
                GestureEvent.Get(Chat_Text).onClick = OpenTextUrl;
            }
            ItemSort(ChatFrom, time, (int)data["chatIndex"]);
        }
        if (needRect)
        {
            rectTime = 0.3f;
        }
    }

    public void HoldUrl(GameObject go)
    {
        // The popup's Frame moves to the pressed text. The URL is read from the Text at press time
        // and captured by both button handlers.
        GameObject holdUrlpre = Instantiate(HWChat_HoldUrl);

        GameObject Frame = FindGo(holdUrlpre, "Bg/Frame");
        Frame.transform.position = go.transform.position;
        GameObject Btn_Copy = FindGo(holdUrlpre, "Bg/Frame/Btn_Copy");
        GameObject Btn_OpenUrl = FindGo(holdUrlpre, "Bg/Frame/Btn_OpenUrl");
        string url = go.GetComponent<Text>().text;
        // Same link test as AddItemChat. For non-link text the open button is hidden and only
        // copying is offered.
        if (url.Length > 12 && url.Substring(0, 4) == "http")
        {
            Btn_OpenUrl.SetActive(true);
            GestureEvent.Get(Btn_OpenUrl).onClick = delegate (GameObject btn)
            {
                SoundMgr.PlayEffect(EffectClick);
                API.OpenUrl(url);
                Destroy(holdUrlpre);
            };
        }
        else
        {
            Btn_OpenUrl.SetActive(false);
        }
        // Both buttons play the click sound and destroy the popup after acting; Copy also shows a
        // gray prompt.
        GestureEvent.Get(Btn_Copy).onClick = delegate (GameObject btn)
        {
            SoundMgr.PlayEffect(EffectClick);
            API.SetClipboardContent(url);
            HWChatTool.HWChatMain.ShowGrayPrompt("复制成功！");
            Destroy(holdUrlpre);
        };
    }

    public void OpenTextUrl(GameObject go)
    {
        SoundMgr.PlayEffect(EffectClick);
        Text txt = go.GetComponent<Text>();
        // The whole text of the tapped Text component is opened as the URL.
        string url = txt.text;
        API.OpenUrl(url);
    }

    public void AddItemTime(long time, bool showDate)
    {
        // Element 0 of the list is the date and element 1 is the time; showDate picks "date time"
        // or the time alone.
        List<string> strDateTime = DwTimeToStrDateAndTime(time);
        GameObject ChatTime = Instantiate(ItemChatTime);
        if (showDate)
        {
            SetText(ChatTime, TextTimePath, strDateTime[0] + " " + strDateTime[1]);
        }
        else
        {
            SetText(ChatTime, TextTimePath, strDateTime[1]);
        }
        ChatTime.transform.parent = Content.transform;
        ChatTime.transform.localScale = new Vector3(1f, 1f, 1f);
        // Index -1 marks the item as a separator, so ItemSort places it before the message with
        // the same time and does not add more separators.
        ItemSort(ChatTime, time, -1);
    }
    #endregion

    #region 聊天记录排序
    /// <summary>
    /// Stores the index and time on the item's HWChatItemInfo, then walks Content from the last
    /// child back. Each newer child pushes the item one place earlier, and the first child with an
    /// equal or older time stops the walk.
    /// </summary>
    private void ItemSort(GameObject go, long time, int index)
    {
        HWChatItemInfo nowHWItem = go.GetComponent<HWChatItemInfo>();
        nowHWItem.ChatIndex = index;
        nowHWItem.ChatTIme = time;
        if (Content.transform.childCount > 0)
        {
            for (int i = Content.transform.childCount - 1; i >= 0; i--)
            {
                GameObject goChild = Content.transform.GetChild(i).gameObject;
                // When a message ends up in the first two positions, a time-only separator is
                // added for it.
                if (goChild == go && index != -1 && i <= 1)
                {
                    AddItemTime(nowHWItem.ChatTIme, false);
                    continue;
                }
                HWChatItemInfo ChildHWItem = goChild.GetComponent<HWChatItemInfo>();
                // For example, with children at times 100 and 200 and a new message at 150, the
                // walk moves it before 200 and then stops at 100 with the message at index 1. The
                // gap of 50 adds no separator.
                if (nowHWItem.ChatTIme >= ChildHWItem.ChatTIme && goChild != go)
                {
                    if (index == -1)
                    {
                        // A separator takes the older child's own position, so with equal times it
                        // lands just before its message.
                        go.transform.SetSiblingIndex(i);
                    }
                    else
                    {
                        go.transform.SetSiblingIndex(i + 1);
                    }
                    // A gap of 300 or more from the previous item adds a separator, with the date
                    // shown when DateSame reports different days.
                    if (nowHWItem.ChatTIme - ChildHWItem.ChatTIme >= 300 && index != -1)
                    {
                        AddItemTime(nowHWItem.ChatTIme, !DateSame(nowHWItem.ChatTIme, ChildHWItem.ChatTIme));
                    }
                    break;
                }
                go.transform.SetSiblingIndex(i);
            }
        }
    }
    #endregion
}
