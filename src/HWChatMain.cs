/*
 * Central chat controller. Other scripts reach it through the static HWChatTool.HWChatMain, which
 * Awake sets. Start opens the local SQLite file and creates the rec_chats message table and the
 * rec_read per-contact table, and OnDestroy closes that connection. Update shows or hides the chat
 * button and panel each frame. The other methods handle server payloads given as LitJson objects:
 * PlayerIn starts the recent list, and the Save methods refresh the in-memory SaveJsonData cache
 * keyed by user ID, with SaveRecentData also inserting or updating the contact in rec_read.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Mono.Data.SqliteClient;
using System.Data;

public class HWChatMain : MonoBehaviour
{
    public ChatMsgMgr chatMsgMgr;
    public HWRecent HWRecent;
    public GameObject PanelChat;
    public GameObject MsgBox;

    public MsgBoxMgr MsgBoxMgr;

    public ChatPanelMgr ChatPanelMgr;

    public HWInvites HWInvites;

    public ChatSetStart ChatSetStart;
    public SQLite db;

    public GameObject BtnChat;
    public GameObject HWChatPromptPre;
    public GameObject HWChatGrayPromptPre;
    public GameObject HWChatLoginNewFriendPromptPre;
    /// <summary>
    /// The logged-in user's ID, used as Receiver in rec_read queries.
    /// </summary>
    public int UserID = 0;

    public bool IsChatOpen = true;

    public string Img = string.Empty;
    /// <summary>
    /// Contact cache keyed by the user ID string. Each entry holds UserID, Name and Img, and
    /// FriendBtnEvent reads it.
    /// </summary>
    public JsonData SaveJsonData = new JsonData();

    void Awake()
    {
        // Set in Awake so that scripts reaching HWChatTool.HWChatMain in their Start find it
        // already assigned.
        HWChatTool.HWChatMain = this;
    }

    void Start()
    {
        //创建数据库
        string conn = "URI=file:" + API.AssetRoot + "gd.db";
        db = new SQLite(conn);
        
        //创建聊天记录表
        try
        {
            // CreateTable throws when the table already exists; the catch absorbs that, so an
            // existing database is reused.
            db.CreateTable("rec_chats", new string[] { "ChatIndex", "Sender", "Receiver", "Msg", "MsgTime", "MsgType" },
                                         new string[] { "bigint PRIMARY KEY", "int", "int", "nvarchar(255)", "datetime", "int" });
        }
        catch
        {
            Debug.Log("创建表失败,表已存在");
	    }
        finally
        {
            //创建已读表
            try
            {
                db.CreateTable("rec_read", new string[] { "Receiver", "Sender","NotReadCount", "LastChatIndex",
                                                    "SenderImg","SenderNickname" },
                                         new string[] { "int", "int", "int", "bigint ",
                                                    "nvarchar(255)","nvarchar(255)"});
            }
            catch
            {
	        }
        }
    }

    void Update ()
    {
        // && binds tighter than ||, so the chat is hidden when neither a Platform nor a FarmGame
        // object exists, or whenever IsChatOpen is false.
        if (GameObject.Find("Platform") == null && GameObject.Find("FarmGame")==null || !IsChatOpen)
        {
            BtnChat.SetActive(false);
            PanelChat.SetActive(false);
            return;
        }
        // The button is restored only while the panel is closed, so this Update never brings the
        // button back over an open panel.
        if (!PanelChat.activeInHierarchy && !BtnChat.activeInHierarchy)
        {
            BtnChat.SetActive(true);
        }
	}

    //显示添加新好友提示框
    public void ShowNewFriendPrompt( int cnt)
    {
        GameObject go = GameObject.Instantiate(HWChatLoginNewFriendPromptPre);
        HWChatTool.SetText(go, "Frame/Text_Tip", "您有" + cnt + "条未处理的好友请求!");
        
        GameObject BtnCheck = HWChatTool.FindGo(go, "Frame/Btn_Check");
        // The check button reuses the main panel's new-apply button by invoking its onClick, then
        // opens the chat panel.
        GestureEvent.Get(BtnCheck).onClick = (temp) =>
        {
            UnityEngine.UI.Button btn = HWChatTool.FindGo(gameObject,
                "Panel_Chat/MainPanel/Btn_MainGetNewApply").GetComponent<UnityEngine.UI.Button>();
            btn.onClick.Invoke();
            ChatPanelMgr.ShowOrHideThisPanel(true);

            //加载好友邀请框
        };
    }



    /// <summary>
    /// 显示公告弹出框
    /// </summary>
    /// <param name="str"></param>
    public void ShowPrompt(string str)
    {
        GameObject go = GameObject.Instantiate(HWChatPromptPre);
        HWChatTool.SetText(go, "Bg/Frame/Text", str);
    }

    /// <summary>
    /// 显示公告弹出框
    /// </summary>
    /// <param name="str"></param>
    public void ShowGrayPrompt(string str)
    {
        GameObject go = GameObject.Instantiate(HWChatGrayPromptPre);
        HWChatTool.SetText(go, "Frame/Text", str);
    }
    void OnDestroy()
    {
        // db is assigned in Start, and the connection opened there is released here.
        db.CloseSqlConnection();
    }

    public void PlayerIn(JsonData jsonObj)
    {
        // jsonObj must hold friends and mail values that parse as ints; a mail value of 1 triggers
        // the new-mail prompt.
        MsgBoxMgr.FriendsCnt = int.Parse(jsonObj["friends"].ToString());

        //有新邮件时提示
        if (int.Parse(jsonObj["mail"].ToString()) == 1)
        {
            HWChatTool.HWChatMain.MsgBoxMgr.GetNewMailPrompt();

        }
        HWRecent.StartRecent();
    }

    /// <summary>
    /// 单纯保存数据
    /// </summary>
    /// <param name="data"></param>
    public void SaveRecentUserData(JsonData data)
    {
        
        if (API.ChatDataMgr.HasKey("RecentInfo"))
        {
            // Stored RecentInfo, when present, replaces the whole in-memory cache, so entries that
            // exist only in memory are lost at this point.
            SaveJsonData = JsonMapper.ToObject(API.ChatDataMgr.GetValue("RecentInfo"));
        }

        // The explicit string cast needs UserID to be a JSON string; LitJson throws
        // InvalidCastException for a number. Assigning a fresh JsonData replaces any older entry
        // for that ID.
        SaveJsonData[(string)data["UserID"]] = new JsonData();

        SaveJsonData[(string)data["UserID"]]["UserID"] = data["UserID"];
        SaveJsonData[(string)data["UserID"]]["Name"] = data["Name"];
        SaveJsonData[(string)data["UserID"]]["Img"] = data["Img"];
    }

    /// <summary>
    /// 存储最近玩家聊天数据
    /// </summary>
    /// <param name="data"></param>
    public void SaveRecentUserDataByMsg(JsonData data)
    {
        if (API.ChatDataMgr.HasKey("RecentInfo"))
        {
            SaveJsonData = JsonMapper.ToObject(API.ChatDataMgr.GetValue("RecentInfo"));
        }

        // Keys come from ToString, so the from field may be a number or a string. A message
        // payload names its fields from, fromName and fromImg.
        SaveJsonData[data["from"].ToString()] = new JsonData();

        SaveJsonData[data["from"].ToString()]["UserID"] = data["from"];
        SaveJsonData[data["from"].ToString()]["Name"] = data["fromName"];
        SaveJsonData[data["from"].ToString()]["Img"] = data["fromImg"];
    }

    /// <summary>
    /// 存储最近玩家聊天数据并存至数据库
    /// </summary>
    /// <param name="data"></param>
    public void SaveRecentData(JsonData data)
    {

        if (API.ChatDataMgr.HasKey("RecentInfo"))
        {
            SaveJsonData = JsonMapper.ToObject(API.ChatDataMgr.GetValue("RecentInfo"));
        }

        SaveJsonData[(string)data["UserID"]] = new JsonData();

        SaveJsonData[(string)data["UserID"]]["UserID"] = data["UserID"];
        SaveJsonData[(string)data["UserID"]]["Name"] = data["Name"];
        SaveJsonData[(string)data["UserID"]]["Img"] = data["Img"];

        try
        {
            // int.Parse keeps the sender ID numeric in the SQL text and throws FormatException for
            // an ID that is not a number.
            string queryStr = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}", int.Parse(data["UserID"].ToString()), HWChatTool.HWChatMain.UserID);
            SqliteDataReader reader = HWChatTool.HWChatMain.db.SelectWithStr(queryStr);
            bool has = false;
            // Only whether a matching row exists matters; the loop just records whether Read
            // returned any row.
            while (reader.Read())
            {
                has = true;
            }
            // The reader is closed before the UPDATE or INSERT runs on the same connection.
            reader.Close();
            if (has)
            {
                // Doubling single quotes keeps a value that contains ' inside its SQL string
                // literal, so it's becomes it''s.
                queryStr = string.Format("UPDATE rec_read SET SenderImg = '{0}',SenderNickname = '{1}' WHERE Sender = {2} AND Receiver  = {3}", data["Img"].ToString().Replace("'", "''"),
                                                                                                        data["Name"].ToString().Replace("'", "''"),
                                                                                                        int.Parse(data["UserID"].ToString()),
                                                                                                        HWChatTool.HWChatMain.UserID);
            }
            else
            {

                // A new contact starts with NotReadCount 0 and LastChatIndex 0.
                queryStr = string.Format("INSERT INTO rec_read  (Sender, Receiver, NotReadCount,LastChatIndex,SenderImg,SenderNickname) VALUES({0}, {1},0,0,'{2}','{3}')", int.Parse(data["UserID"].ToString()),
                                                                                                        HWChatTool.HWChatMain.UserID, data["Img"].ToString().Replace("'", "''"), data["Name"].ToString().Replace("'", "''"));
            }
            HWChatTool.HWChatMain.db.ExecuteQuery(queryStr);
        }
        finally
        {
            
        }
    }

    /// <summary>
    /// 输入玩家ID搜索获取玩家信息
    /// </summary>
    /// <param name="jsonObj"></param>
    public void Search(JsonData jsonObj)
    {
        // The cache and rec_read are updated before HWRecent.SetRecent receives the same payload.
        SaveRecentData(jsonObj);
        HWRecent.SetRecent(jsonObj);
    }

    public void SendMsg(object data)
    {
        chatMsgMgr.SendMsg(data);
    }

    /// <summary>
    /// 控制主界面是否显示
    /// </summary>
    public void ShowPanelChat(bool show)
    {
        PanelChat.SetActive(show);
    }
}
