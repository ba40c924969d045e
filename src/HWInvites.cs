/*
 * Shows incoming invites. GetInviteList clears the map and sends a search_invite request.
 * InviteListBack rebuilds the rows from the reply's "users" array and stores each invite's fields
 * on the row's GameObjectInfo. ReceiveInvite refreshes the list and shows a prompt whose check
 * button carries the same fields. Clicking a row or that button calls OpenApplyInvite, which names
 * both panel buttons after the ByInvite value so BtnApplyEvent and BtnRejectEvent can send
 * accept_invite with Oper 1 or -1.
 */
using UnityEngine;
using System.Collections.Generic;



public class HWInvites : MonoBehaviour {

	public GameObject InviteContent;
	/// <summary>
	/// Maps a ByInvite value to its row object. It is emptied when a request is sent and refilled
	/// only by InviteListBack.
	/// </summary>
	public Dictionary<string,GameObject> InviteListDic =new Dictionary<string, GameObject>();
	public CreateObj CreateObj;
	public GameObjectKillChild KillChild;

	/// <summary>
	/// Child paths inside a list row (prefab index 0), passed to HWChatTool to find each part.
	/// </summary>
	public string ImgHeadPath = "Img_Head";
	public string TextNickNamePath = "Text_Nickname";
	public string TextChatPath = "Text_Chat";
	public string TextHasReadPath = "Text_HasRead";

	/// <summary>
	/// Child paths inside the prompt prefab (index 1).
	/// </summary>
	public string PromptImgHeadPath = "Frame/Img_HeadMask/Img_Head";
	public string PromptTextTipPath = "Frame/Text_Tip";
	public string PromptBtnCheckPath = "Frame/Btn_Check";

	/// <summary>
	/// Child paths inside the invite panel (prefab index 2) that OpenApplyInvite fills.
	/// </summary>
	public string ApplyImgHeadPath = "Bg/Frame/Img_Head";
	public string ApplyTextTopPath = "Bg/Frame/Text_Top";
	public string ApplyTextChatPath = "Bg/Frame/Text_Chat";
	public string ApplyTextIsReadPath = "Bg/Frame/Text_IsRead";
	public string ApplyBtnRejectPath = "Bg/Frame/Btn_Reject";
	public string ApplyBtnApplyPath = "Bg/Frame/Btn_Apply";

	/// <summary>
	/// The map is cleared but the old row objects stay on screen, so until the list is rebuilt
	/// BtnRejectEvent finds no row to mark.
	/// </summary>
	public void GetInviteList()
	{
		InviteListDic.Clear();
		var contract = new { Type = ChatDataConfig.MSG_REQ_TYPE.search_invite };
		HWChatTool.HWChatMain.SendMsg(contract);
	}

	//得到邀请列表返回值
	public void InviteListBack(LitJson.JsonData data)
	{
		//销毁原有子对象
		KillChild.KillAllChild();
		// Keys are ByInvite values, and Add throws on a duplicate key, so the map must be empty before
		// each rebuild.
		InviteListDic.Clear();
		foreach(LitJson.JsonData node in data["users"])
		{
			// A null prefab result skips that user, and no key is added for it.
			GameObject GO = CreateObj.InstantiatePrefab(0);
			if(GO!=null)
			{
				// Keyed by ByInvite, the button name that BtnRejectEvent looks it up by.
				InviteListDic.Add(node["ByInvite"].ToString(), GO);
				// ImgUrl may be missing: the prefab's head image is then left as it is, and an
				// empty string is stored for the panel.
				if(node["ImgUrl"]!=null)
					HWChatTool.SetHeadImd(GO, ImgHeadPath, node["ImgUrl"].ToString());
				HWChatTool.SetText(GO, TextNickNamePath, node["NickName"].ToString());
				HWChatTool.SetText(GO, TextChatPath, node["InviteMsg"].ToString());
				GameObjectInfo GOI = GO.GetComponent<GameObjectInfo>();
				GOI.SetGoInfo("ByInvite", node["ByInvite"].ToString());
				GOI.SetGoInfo("ImgUrl", node["ImgUrl"]!=null ? node["ImgUrl"].ToString() : string.Empty);
				GOI.SetGoInfo("NickName", node["NickName"].ToString());
				GOI.SetGoInfo("InviteMsg", node["InviteMsg"].ToString());
				GOI.SetGoInfo("IsRead", node["IsRead"].ToString());
				// Each row opens the invite panel with its own stored fields.
				GestureEvent.Get(GO).onClick = OpenApplyInvite;
				// Assigning parent keeps world scale, so local scale is reset to 1 on the next
				// line.
				GO.transform.parent = InviteContent.transform;
				GO.transform.localScale= new Vector3(1,1,1);
				// Any IsRead other than "0" shows the read mark. Unread rows move to the top, so
				// unread A and then unread B end with B above A.
				if(node["IsRead"].ToString()!="0")
				{
					HWChatTool.SetVisable(GO, TextHasReadPath, true);
				}
				else
				{
					HWChatTool.SetVisable(GO, TextHasReadPath, false);
					GO.transform.SetSiblingIndex(0);
				}
			}
		}
	}

	//收到一个邀请
	public void ReceiveInvite(LitJson.JsonData user)
	{
		Debug.Log("收到一条好友请求！");
		// The list is refreshed so the new invite also shows up as a row.
		GetInviteList();
		GameObject PromptGo = CreateObj.InstantiatePrefab(1);
		if(PromptGo!=null)
		{
			if(user["ImgUrl"]!=null)
				HWChatTool.SetHeadImd(PromptGo, PromptImgHeadPath, user["ImgUrl"].ToString());
			HWChatTool.SetText(PromptGo, PromptTextTipPath, user["InviteMsg"].ToString());
			// The fields go on the check button rather than the prompt root, because
			// OpenApplyInvite reads GameObjectInfo from the clicked object. IsRead is set to "0"
			// because the invite is new.
			GameObject BtnCheck = HWChatTool.FindGo(PromptGo, "Frame/Btn_Check");
			GestureEvent.Get(BtnCheck).onClick = OpenApplyInvite;
			GameObjectInfo GOI = BtnCheck.GetComponent<GameObjectInfo>();
			GOI.SetGoInfo("ByInvite", user["ByInvite"].ToString());
			GOI.SetGoInfo("ImgUrl", user["ImgUrl"]!=null ? user["ImgUrl"].ToString() : string.Empty);
			GOI.SetGoInfo("NickName", user["NickName"].ToString());
			GOI.SetGoInfo("InviteMsg", user["InviteMsg"].ToString());
			GOI.SetGoInfo("IsRead", "0");
		}
	}

	//打开邀请函
	public void OpenApplyInvite(GameObject go) 
	{
		// Each click builds a new panel. go may be a list row or a prompt button, and both carry
		// the same keys.
		GameObject ApplyFriendGo = CreateObj.InstantiatePrefab(2);
		GameObjectInfo GOI = go.GetComponent<GameObjectInfo>();
		HWChatTool.SetHeadImd(ApplyFriendGo, ApplyImgHeadPath, GOI.GetGoInfo("ImgUrl"));
		HWChatTool.SetText(ApplyFriendGo, ApplyTextTopPath, "来自<color=#FF2A00>"+GOI.GetGoInfo("NickName")+"</color><color=#FF8300>("+GOI.GetGoInfo("ByInvite")+")</color>的验证消息：");
		HWChatTool.SetText(ApplyFriendGo, ApplyTextChatPath,GOI.GetGoInfo("InviteMsg"));
		HWChatTool.SetVisable(ApplyFriendGo, ApplyBtnApplyPath, true);
		HWChatTool.SetVisable(ApplyFriendGo, ApplyBtnRejectPath, true);

		GameObject BtnApply = HWChatTool.FindGo(ApplyFriendGo, ApplyBtnApplyPath);
		// The button name carries the ByInvite value, and the click handlers send it as the invite
		// id.
		BtnApply.name = GOI.GetGoInfo("ByInvite");
		GestureEvent.Get(BtnApply).onClick = BtnApplyEvent;
		GameObject BtnReject = HWChatTool.FindGo(ApplyFriendGo, ApplyBtnRejectPath);
		BtnReject.name = GOI.GetGoInfo("ByInvite");
		GestureEvent.Get(BtnReject).onClick = BtnRejectEvent;

	}


	public void AcceptInvite(LitJson.JsonData data)
	{	
		// Only oper "1" acts. Any other value leaves the list unchanged.
		if(data["oper"].ToString()=="1")
		{
			HWChatTool.HWChatMain.Search(data);
			GetInviteList();
		}
	}

	//按下同意按钮
	public void BtnApplyEvent(GameObject go)
	{
		var contract = new { Type = ChatDataConfig.MSG_REQ_TYPE.accept_invite, Oper =1,ByInvite =go.name};
		HWChatTool.HWChatMain.SendMsg(contract);
		// The panel root is three parents above the button, matching the Bg/Frame/Btn_ depth of
		// the button paths.
		Destroy(go.transform.parent.parent.parent.gameObject);
	}
	//按下拒绝按钮
	public void BtnRejectEvent(GameObject go)
	{
		var contract = new { Type = ChatDataConfig.MSG_REQ_TYPE.accept_invite, Oper =-1,ByInvite =go.name};
		HWChatTool.HWChatMain.SendMsg(contract);
		Destroy(go.transform.parent.parent.parent.gameObject);
		// The name is not a key in InviteListDic while a refresh is awaiting its reply; the rebuilt
		// list then shows the row as the server has it.
		GameObject GO;
		if(InviteListDic.TryGetValue(go.name, out GO))
		{
			GameObjectInfo GOI = GO.GetComponent<GameObjectInfo>();
			// The row is marked read in place and keeps its position in the list.
			GOI.SetGoInfo("IsRead", "1");
			HWChatTool.SetVisable(GO, TextHasReadPath, true);
		}
	}
}
