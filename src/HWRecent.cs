/*
 * Keeps the recent-conversation list: one row per peer user ID in _recents, backed by rec_read
 * entries in HWChatMain.db keyed by Sender and Receiver, where Receiver is the current user.
 * StartRecent builds a row for each stored sender through SetRecent, which then calls
 * SetUserLastChat to fill the row's last message from rec_chats. SetRecentByMsg creates or
 * refreshes a row from an incoming message and inserts or updates its rec_read entry. Unread
 * counts read from rec_read are shown through SetNotRead and hidden by HasRead. Rows whose last
 * message is set move to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;



public class HWRecent : MonoBehaviour {
	public GameObject FriendListContent;
	public GameObject ItemRecent;
	public InputField SearchInputField;
	public ScrollRect FriendListScrollRect;
	public ChatGetNewFriendStart ChatGetNewFriendStart;
	
	public AudioClip ClickClip;

	/// <summary>
	/// Maps a peer user ID to its row object. Most methods index it directly and throw
	/// KeyNotFoundException when the ID has no row.
	/// </summary>
	Dictionary<int,GameObject> _recents = new Dictionary<int,GameObject>();//会话列表对象
	Dictionary<int,string> _recentsName = new Dictionary<int,string>();//会话列表对象
	/// <summary>
	/// Child paths inside a row prefab.
	/// </summary>
	private string ImgHeadPath = "Img_HeadMask/Img_Head";
	private string TextNickNamePath = "Text_NickName";
	private string TextChatPath = "Text_Chat";
	private string TextTimePath = "Text_Time";
	private string ImgHasMsgPath= "Image_HaveMsg";
	private string TextHasMsgPath = "Image_HaveMsg/Text";

	public void StartRecent()
	{
		try 
		{
			// Reads every rec_read entry where the current user is the receiver, and each one
			// becomes a row.
			string srecent = string.Format("SELECT * FROM rec_read WHERE Receiver  = {0}", HWChatTool.HWChatMain.UserID);
			Mono.Data.SqliteClient.SqliteDataReader dr = HWChatTool.HWChatMain.db.SelectWithStr(srecent);
			while(dr.Read())
			{
				LitJson.JsonData user =new LitJson.JsonData();
				// Sender is stored as a string because SetRecent parses UserID from a string.
				user["UserID"] = dr.GetInt32(dr.GetOrdinal("Sender")).ToString();
				user["Img"]   = dr.GetString(dr.GetOrdinal("SenderImg"));
				user["Name"]  = dr.GetString(dr.GetOrdinal("SenderNickname"));
				HWChatTool.HWChatMain.SaveRecentUserData(user);
				SetRecent(user);
			}
			dr.Close();
		}finally
		{
		}
	}


	//删除会话列表成员
	public void DelRecent(int UserID)
	{
		// Throws if no row exists. The rec_read entry stays in the database, so StartRecent would
		// build the row again.
		Destroy(_recents[UserID]);
		_recents.Remove(UserID);
	}

	//添加会话列表成员
	public void SetRecentByMsg(LitJson.JsonData data)
	{
		//被好友删除 对方发来的对话
		if(int.Parse(data["to"].ToString())!=HWChatTool.HWChatMain.UserID)
		{
			// Messages addressed to another user are ignored: they are neither shown nor stored.
			return;
		}
		// A row is created only for a new sender. An existing row keeps its place, and only its
		// texts are replaced below.
		if(!_recents.ContainsKey(int.Parse(data["from"].ToString())))
		{
			HWChatTool.HWChatMain.SaveRecentUserDataByMsg(data);
			_recents[int.Parse(data["from"].ToString())]= Instantiate(ItemRecent);
			_recents[int.Parse(data["from"].ToString())].name =int.Parse(data["from"].ToString()).ToString();
			_recents[int.Parse(data["from"].ToString())].transform.parent = FriendListContent.transform;
			_recents[int.Parse(data["from"].ToString())].transform.localScale = new Vector3(1,1,1);
			_recents[int.Parse(data["from"].ToString())].transform.SetSiblingIndex(-1);
		}

		HWChatTool.SetText(_recents[int.Parse(data["from"].ToString())],TextNickNamePath,(string)data["fromName"]);
		HWChatTool.SetHeadImd(_recents[int.Parse(data["from"].ToString())],ImgHeadPath,(string)data["fromImg"]);
		HWChatTool.SetText(_recents[int.Parse(data["from"].ToString())],TextChatPath,(string)data["str"]);
		// Element 1 of the converted time is shown in full here, while SetUserLastChatOnline trims
		// its last three characters.
		List<string>	listimeStr= HWChatTool.DwTimeToStrDateAndTime(long.Parse(data["time"].ToString()));
		HWChatTool.SetText(_recents[int.Parse(data["from"].ToString())],TextTimePath,listimeStr[1]);
		//查询数据库有无这个表 有后修改数据
		try 
		{
			// If several entries matched, the last one read would supply the count.
			string sUpdate = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}",int.Parse(data["from"].ToString()), HWChatTool.HWChatMain.UserID);
			Mono.Data.SqliteClient.SqliteDataReader dr = HWChatTool.HWChatMain.db.SelectWithStr(sUpdate);
			bool hasRow =false;//是否有表
			int notreadcount =0;//表内原数
			//读表信息
			while(dr.Read())
			{
				hasRow = true;
				notreadcount = dr.GetInt32(dr.GetOrdinal("NotReadCount"));
			}
			dr.Close();
			// Single quotes are doubled because the image and name go inside SQL string literals.
			// The IDs pass through int.Parse before formatting.
			string senderImg = data["fromImg"].ToString().Replace("'", "''");
			string senderName = data["fromName"].ToString().Replace("'", "''");
			if(hasRow)//表存在
			{
				// A count above zero shows the badge. A zero count does not hide a badge that is
				// already shown.
				if(notreadcount>0)//不同界面消息数量逻辑
				{
					SetNotRead(int.Parse(data["from"].ToString()),notreadcount);
				}
				// An existing entry only has its image and name refreshed. NotReadCount and
				// LastChatIndex are not changed here.
				sUpdate = string.Format("UPDATE rec_read SET SenderImg = '{0}',SenderNickname = '{1}' WHERE Sender = {2} AND Receiver  = {3}", senderImg,senderName,int.Parse(data["from"].ToString()), HWChatTool.HWChatMain.UserID);
			}
			else
			{
				// A new entry starts with zero unread and LastChatIndex 0, which SetUserLastChat
				// treats as having no last message.
				sUpdate = string.Format("INSERT INTO rec_read  (Sender, Receiver, NotReadCount,LastChatIndex,SenderImg,SenderNickname) VALUES({0}, {1},0,0,'{2}','{3}')",
				                        int.Parse(data["from"].ToString()), HWChatTool.HWChatMain.UserID,senderImg,senderName);
			}
			HWChatTool.HWChatMain.db.ExecuteQuery(sUpdate);
		}
		finally
		{

		}
	}

	//设置会话列表
	public void SetRecent(LitJson.JsonData data)
	{
		//加载列表成员
		if(!_recents.ContainsKey(int.Parse((string)data["UserID"])))
		{
			_recents[int.Parse((string)data["UserID"])]= Instantiate(ItemRecent);
			_recents[int.Parse((string)data["UserID"])].name =int.Parse((string)data["UserID"]).ToString();
			_recents[int.Parse((string)data["UserID"])].transform.parent = FriendListContent.transform;
			_recents[int.Parse((string)data["UserID"])].transform.localScale = new Vector3(1,1,1);
			_recents[int.Parse((string)data["UserID"])].transform.SetSiblingIndex(-1);
		}
		//显示好友名
		HWChatTool.SetText(_recents[int.Parse((string)data["UserID"])],TextNickNamePath,(string)data["Name"]);
		HWChatTool.SetHeadImd(_recents[int.Parse((string)data["UserID"])],ImgHeadPath,(string)data["Img"]);
		// The chat text and time are placeholders until SetUserLastChat, in the finally block,
		// fills them from rec_chats.
		HWChatTool.SetText(_recents[int.Parse((string)data["UserID"])],TextChatPath,string.Empty);
		HWChatTool.SetText(_recents[int.Parse((string)data["UserID"])],TextTimePath,"00:00");
		//查询数据库有无这个表 有后修改数据
		try 
		{
			string sUpdate = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}",int.Parse((string)data["UserID"]), HWChatTool.HWChatMain.UserID);
			Mono.Data.SqliteClient.SqliteDataReader dr = HWChatTool.HWChatMain.db.SelectWithStr(sUpdate);
			bool hasRow =false;//是否有表
			int notreadcount =0;//表内原数
			while(dr.Read())
			{
				hasRow = true;
				notreadcount = dr.GetInt32(dr.GetOrdinal("NotReadCount"));
			}
			dr.Close();
			//读表信息
			if(hasRow)//表存在
			{
				if(notreadcount>0)//不同界面消息数量逻辑
				{
					SetNotRead(int.Parse((string)data["UserID"]),notreadcount);
				}
			}
		}
		finally
		{
			// Because this runs in finally, the last chat is filled even when the query above
			// throws. An exception thrown here would replace the earlier one.
			SetUserLastChat(int.Parse((string)data["UserID"]));
		}
	}

	public void SetTop(int userID)
	{
		// Throws when userID has no row. Index 0 is the top of the list.
		_recents[userID].transform.SetSiblingIndex(0);
	}

	public void SetUserLastChatOnline(int userID,int chatType,string chatStr,long chatTime)
	{
		// A known row is updated in place. For an unknown or destroyed row, a search request for
		// the user is sent and nothing is shown yet.
		if(_recents.ContainsKey(userID) && _recents[userID]!=null)
		{
			string timeStr =HWChatTool.DwTimeToStrDateAndTime(chatTime)[1];
			// Drops the last three characters of the time text, so "12:34:56" would become
			// "12:34". A text shorter than three characters throws.
			timeStr = timeStr.Substring(0,timeStr.Length-3);
			// Non-text types show a bracketed label instead of their content. Emotion puts the
			// content inside its label, and unlisted types show the raw string.
			switch(chatType)
			{
				case (int)ChatDataConfig.CHATMSG_STR_TYPE.text:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,chatStr);
				}break;
				case (int)ChatDataConfig.CHATMSG_STR_TYPE.image:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,"[图片]");
				}break;
				case (int)ChatDataConfig.CHATMSG_STR_TYPE.emotion:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,"[表情"+chatStr+"]");
				}break;
				case (int)ChatDataConfig.CHATMSG_STR_TYPE.seedEnvelope:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,"[种子红包]");
				}break;
				case (int)ChatDataConfig.CHATMSG_STR_TYPE.coinEnvelope:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,"[金币红包]");
				}break;
				case (int)ChatDataConfig.CHATMSG_STR_TYPE.gift:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,"[礼物消息]");
				}break;
				default:
				{
					HWChatTool.SetText(_recents[userID],TextChatPath,chatStr);
				}break;
			}
			HWChatTool.SetText(_recents[userID],TextTimePath,timeStr);
			 // The updated row moves to the top.
			 _recents[userID].transform.SetSiblingIndex(0);
		}
		else
		{
			var contract = new { Type =ChatDataConfig.MSG_REQ_TYPE.search, UserID =userID};
			HWChatTool.HWChatMain.SendMsg(contract);
		}
	}

	public void SetUserLastChat(int userID)
	{
		string selects = string.Format("SELECT * FROM rec_read WHERE Sender = {0} AND Receiver  = {1}",userID, HWChatTool.HWChatMain.UserID);
		Mono.Data.SqliteClient.SqliteDataReader dr = HWChatTool.HWChatMain.db.SelectWithStr(selects);
		long LastChatIndex=0;

		while(dr.Read())
		{
			LastChatIndex = dr.GetInt64(dr.GetOrdinal("LastChatIndex"));
		}
		dr.Close();
		// A LastChatIndex of 0, which is also the value when no rec_read entry exists, leaves
		// SetRecent's placeholder text and time.
		if(LastChatIndex==0)
		{
			return ;
		}
		selects = string.Format("SELECT * FROM rec_chats WHERE ChatIndex = {0}",LastChatIndex);
		dr = HWChatTool.HWChatMain.db.SelectWithStr(selects);
		string msg = string.Empty;
		// If no rec_chats row matches, an empty message at time 0 is still formatted, shown and
		// moved to the top.
		int msgtype = 1;
		long msgtime = 0;
		
		while(dr.Read())
		{
			msg = dr.GetString(dr.GetOrdinal("Msg"));
			msgtype = dr.GetInt32(dr.GetOrdinal("MsgType"));
			msgtime =HWChatTool.GetCurrentTime(dr.GetDateTime(dr.GetOrdinal("MsgTime")));

		}
		dr.Close();

		string timeStr =HWChatTool.DwTimeToStrDateAndTime(msgtime)[1];
		timeStr = timeStr.Substring(0,timeStr.Length-3);
		// Uses the same labels as SetUserLastChatOnline.
		switch(msgtype)
		{
		case (int)ChatDataConfig.CHATMSG_STR_TYPE.text:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,msg);
		}break;
		case (int)ChatDataConfig.CHATMSG_STR_TYPE.image:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,"[图片]");
		}break;
		case (int)ChatDataConfig.CHATMSG_STR_TYPE.emotion:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,"[表情"+msg+"]");
		}break;
		case (int)ChatDataConfig.CHATMSG_STR_TYPE.seedEnvelope:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,"[种子红包]");
		}break;
		case (int)ChatDataConfig.CHATMSG_STR_TYPE.coinEnvelope:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,"[金币红包]");
		}break;
		case (int)ChatDataConfig.CHATMSG_STR_TYPE.gift:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,"[礼物消息]");
		}break;
		default:
		{
			HWChatTool.SetText(_recents[userID],TextChatPath,msg);
		}break;
		}
		HWChatTool.SetText(_recents[userID],TextTimePath,timeStr);
		_recents[userID].transform.SetSiblingIndex(0);
	}

	//设置好友列表目标聊天
	public void SearchID()
	{
		HWChatTool.SoundMgr.PlayEffect(ClickClip);
		int searchId;
		// Letters or a number too large for an int search nothing.
		if(SearchInputField.text!=null&&SearchInputField.text != string.Empty&&int.TryParse(SearchInputField.text, out searchId))
		{
			// A known ID is moved to the top, the list is scrolled to its top (normalized 1) and
			// the chat opens. An unknown ID is passed to SearchStart.
			if(_recents.ContainsKey(searchId))
			{
				SetTop(searchId);
				FriendListScrollRect.verticalNormalizedPosition =1;//列表
				HWChatTool.HWChatMain.MsgBox.SetActive(true);//会话框
				HWChatTool.HWChatMain.MsgBoxMgr.StartChat(searchId);//开始聊天
			}
			else
			{
				this.ChatGetNewFriendStart.SearchStart(searchId);
			}
		}
	}

	//设置未读消息数量
	public void SetNotRead(int userID,int hasMsgCount)
	{
		string hasMsgCString = hasMsgCount.ToString();
		// Counts of 99 or more show "99+", so 98 shows "98" and 150 shows "99+".
		if(hasMsgCount >=99)
		{
			hasMsgCString = "99+";
		}
		HWChatTool.SetText(_recents[userID],TextHasMsgPath,hasMsgCString);
		GameObject go = HWChatTool.FindGo(_recents[userID],ImgHasMsgPath);
		go.SetActive(true);
	}


	//目标消息已读
	public void HasRead(int userID)
	{
		Debug.Log("UserID"+userID);
		try
		{
			// Any exception, including a missing row for userID, is swallowed, so an unknown ID
			// does nothing.
			GameObject go = HWChatTool.FindGo(_recents[userID],ImgHasMsgPath);
			go.SetActive(false);
		}catch
		{
			
		}
	}

}
