/*
 * Holds the chat login details, opens the server connection, and turns each received text message
 * into calls on the chat UI. Login sends a request built from Phone and Session once the socket
 * connects. Every outgoing object is serialized to JSON and ended with a semicolon, the same
 * terminator the socket layer splits incoming text on. SocketCallBack receives the socket
 * manager's message list, and MsgTranslate parses each new entry, shows a prompt when it carries
 * message text, and dispatches on its numeric "type" to the matching manager. Stored chat messages
 * addressed to or from the current user are acknowledged to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using TeltaBex;
using LitJson;

public class ChatMsgMgr : MonoBehaviour
{
    public ChatScoketMgr chatSocketMgr;
    public string Phone;
    public string Session;
    /// <summary>
    /// Stores identity only and makes no connection, so Login must be called afterwards for Phone
    /// and Session to be sent.
    /// </summary>
    public void InitInfo(int userid, string img, string phone, string session)
    {
        HWChatTool.HWChatMain.UserID = userid;
        HWChatTool.HWChatMain.Img = img;
        Phone = phone;
        Session = session;
    }
    
    public void InitInfoAndLogin(int userid, string img, string phone, string session,string ip,int port)
    {
        HWChatTool.HWChatMain.UserID = userid;
        HWChatTool.HWChatMain.Img = img;
        Phone = phone;
        Session = session;
        // The address must be set before Login, because LinkServer connects to the static IP and
        // PORT.
        chatSocketMgr.setIP(ip, port);
        Login();
    }
    
    public void Login()
    {
        try
        {
            // LinkServer connects synchronously and throws on failure. The catch logs and returns,
            // so no login request is attempted without a connection.
            chatSocketMgr.LinkServer();
        }
        catch
        {
            Debug.Log("HWChat连接失败！");
            return;
        }
        Debug.Log("HWChat连接成功！");
        var data = new
        {
            type = ChatDataConfig.MSG_REQ_TYPE.login,
            phone = Phone,
            seesion = Session,
            
        };
        
        // The trailing semicolon ends the message; incoming text is split on the same character.
        string dataJson = JsonMapper.ToJson(data) + ";";
        chatSocketMgr.SendMsg(dataJson);
    }
    
    public void SendMsg(object data)
    {
        string SendJson = JsonMapper.ToJson(data) + ";";
        chatSocketMgr.SendMsg(SendJson);
        Debug.Log("Chat-->Send:\n" + SendJson);
    }

    public void DisConnect()
    {
        // The socket manager calls this when the link drops. It reconnects by running Login again,
        // which replaces the socket.
        Login();
    }

    public bool IsConnected()
    {
        return chatSocketMgr.Connected();
    }
    
    /// <summary>
    /// 消息回调信息接收翻译处理
    /// </summary>
    /// <param name="msg"></param>
    public void MsgTranslate(string msg)
    {
        //解析成对象
        JsonData data = JsonMapper.ToObject(msg);
        if (data != null)
        {
            #region 是否需要显示弹窗

            // Only a message with a "msg" key shows a prompt. An "autoDel" anywhere in the text picks
            // the gray prompt.
            if (data.ContainsKey("msg") && data["msg"].ToString().Length > 0)
            {
                if (msg.IndexOf("autoDel") != -1)
                {
                    HWChatTool.HWChatMain.ShowGrayPrompt(data["msg"].ToString());
                }
                else
                {
                    HWChatTool.HWChatMain.ShowPrompt(data["msg"].ToString());
                }
            }

            #endregion

            // The cast needs "type" to be a JSON integer. Several known types only log.
            switch ((int) data["type"])
            {
                    //命令执行失败
                case (int) ChatDataConfig.MSG_RSP_TYPE.error:
                    Debug.Log("Chat-->Error");
                    Debug.Log(msg);
                    break;
                    //连接后登陆聊天服务器成功
                case (int) ChatDataConfig.MSG_RSP_TYPE.login:
                    Debug.Log("Chat-->login");
                    Debug.Log(msg);
                    break;
                    //登陆成功之后或者房间数据发生变化时会受到一条新的房间数据
                case (int) ChatDataConfig.MSG_RSP_TYPE.room_info:
                    Debug.Log("Chat-->room_info");
                    Debug.Log(msg);
                    break;
                    //玩家进入房间消息
                case (int) ChatDataConfig.MSG_RSP_TYPE.player_in:
                    Debug.Log("Chat-->player_in");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.PlayerIn(data);
                    break;
                    //玩家离开房间
                case (int) ChatDataConfig.MSG_RSP_TYPE.player_out:
                    Debug.Log("Chat-->player_out");
                    Debug.Log(msg);
                    break;
                    //搜索新玩家响应消息
                case (int) ChatDataConfig.MSG_RSP_TYPE.search:
                    Debug.Log("Chat-->search");
                    Debug.Log(msg);
                    // A search reply whose flag parses to 1 goes to the new-friend search and
                    // stops there. Any other or missing flag falls through to the general search
                    // handler. A non-numeric flag makes int.Parse throw.
                    if (data.ContainsKey("flag") && data["flag"] != null && ((string) data["flag"]).Length > 0)
                    {
                        if (int.Parse((string) data["flag"]) == 1)
                        {
                            HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewSearchCallBack(data);
                            break;
                        }
                    }
                    HWChatTool.HWChatMain.Search(data);
                    break;
                    //聊天消息接收并推送
                case (int) ChatDataConfig.MSG_RSP_TYPE.chat:
                    Debug.Log("Chat-->chat");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.HWRecent.SetRecentByMsg(data);
                    // Gift tips count as saved. Other chat messages report whether MsgBoxMgr kept
                    // them.
                    bool isSave = true;
                    if ((int) data["mtype"] == (int) ChatDataConfig.CHAT_MSG_TYPE.gift_tip)
                    {
                        HWChatTool.HWChatMain.MsgBoxMgr.BuyChatCallBack(data);
                    }
                    else
                    {
                        isSave = HWChatTool.HWChatMain.MsgBoxMgr.GetChatMsg(data);
                    }
                    
                    // Only messages to or from the current user are acknowledged, and only
                    // incoming ones raise the unread flag. With UserID 9, a message from 5 to 9
                    // does both; one from 9 to 5 is only acknowledged; one between two other users
                    // does neither.
                    if ((int) data["to"] == HWChatTool.HWChatMain.UserID || (int) data["from"] == HWChatTool.HWChatMain.UserID)
                    {
                        if ((int) data["to"] == HWChatTool.HWChatMain.UserID)
                        {
                            HWChatTool.HWChatMain.ChatPanelMgr.HasNewMsg();
                        }

                        if (isSave)
                        {
                            Debug.Log("消息存储成功,通知服务端确认.");
                            var chatDataGet = new
                            {
                                type = ChatDataConfig.MSG_REQ_TYPE.receive,
                                id = (int) data["chatIndex"]
                            };
                            // Acknowledges by sending back the chatIndex of the stored message.
                            HWChatTool.HWChatMain.SendMsg(chatDataGet);
                        }
                    }

                    break;
                    //聊天记录接收并推送
                case (int) ChatDataConfig.MSG_RSP_TYPE.history:
                    Debug.Log("Chat-->history");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.MsgBoxMgr.CheckRecordCallBack(data);
                    break;
                    //聊天详情接收并推送
                case (int) ChatDataConfig.MSG_RSP_TYPE.history_detail:
                    Debug.Log("Chat-->history_detail");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.MsgBoxMgr.RecordCallBack(data);
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.buy_diamond:
                    Debug.Log("Chat-->buy_diamond");
                    Debug.Log(msg);
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.update_gold:
                    Debug.Log("Chat-->update_gold");
                    Debug.Log(msg);
                    // Parsed as long from the value's text, so gold beyond int range is kept.
                    HWChatTool.HWChatMain.MsgBoxMgr.UpdateGold(long.Parse(data["gold"].ToString()));
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.help_gold:
                    Debug.Log("Chat-->help_gold");
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.gift_seed:
                    Debug.Log("Chat-->gift_seed");
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.gift_gold:
                    Debug.Log("Chat-->gift_gold");
                    Debug.Log(msg);
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.accept_gift:
                    Debug.Log("Chat-->accept_gift");
                    Debug.Log(msg);
                    // The accept_gift reply reuses UpdateGold with its "diamond" field.
                    HWChatTool.HWChatMain.MsgBoxMgr.UpdateGold(long.Parse(data["diamond"].ToString()));
                    break;
                    //搜索新玩家响应消息
                case (int) ChatDataConfig.MSG_RSP_TYPE.search_new:
                    Debug.Log("Chat-->search_new");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewListCallBack(data);
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.send_invite:
                    Debug.Log("Chat-->send_invite");
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.receive_invite:
                    Debug.Log("Chat-->receive_invite");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.HWInvites.ReceiveInvite(data);
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.search_invite:
                    Debug.Log("Chat-->search_invite");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.HWInvites.InviteListBack(data);
                    break;
                case (int) ChatDataConfig.MSG_RSP_TYPE.accept_invite:
                    Debug.Log("Chat-->accept_invite");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.HWInvites.AcceptInvite(data);
                    break;
                    //获取聊天设置返回
                case (int) ChatDataConfig.MSG_RSP_TYPE.get_chatset:
                    Debug.Log("Chat-->get_chatset");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.ChatSetStart.MainOpenSet(data);
                    break;
                    //修改聊天设置返回
                case (int) ChatDataConfig.MSG_RSP_TYPE.set_chatset:
                    Debug.Log("Chat-->set_chatset");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.ChatSetStart.MainChatSet(data);
                    break;
                    //新邮件提示
                case (int) ChatDataConfig.MSG_RSP_TYPE.new_mail:
                    Debug.Log("Chat-->new_mail");
                    Debug.Log(msg);
                    HWChatTool.HWChatMain.MsgBoxMgr.GetNewMailPrompt();
                    break;
                default:
                    Debug.Log("Chat-->未知类型");
                    Debug.Log(msg);
                    break;
            }
        }
    }

    /// <summary>
    /// socket消息返回
    /// </summary>
    /// <param name="index"></param>
    /// <param name="msgList"></param>
    public void SocketCallBack(int index, List<string> msgList)
    {
        Debug.Log("Chat-->接收到一条socket消息");

        // index is how many entries earlier calls already handled. The list keeps growing, so only
        // entries from index onward are new: index 3 with 5 entries translates entries 3 and 4.
        int count = msgList.Count;
        for (int i = index; i < count; i++)
        {
            MsgTranslate(msgList[i]);
        }
    }
}
