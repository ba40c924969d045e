/*
 * Handles the buttons on a friend entry: one opens a chat with that friend, the other shows a
 * recent-contact card whose delete button removes the pair's rec_read row and the recent entry.
 * The GameObject's name is the friend's numeric user ID, so it is parsed with int.Parse and used
 * as the key into HWChatMain.SaveJsonData.
 */
using UnityEngine;
using LitJson;

public class FriendBtnEvent : MonoBehaviour
{
    public AudioClip EffectClick;

    public GameObject RecentInfoPre;
    public string ImgHeadPath = "Bg/Frame/Img_Head";
    public string TextNicknamePath = "Bg/Frame/Text_NickName";
    public string TextUserIDPath = "Bg/Frame/Text_UserID";
    public string BtnDelRecentPath = "Bg/Frame/Btn_DeleteRecent";
    public void ChatWithThisFriend()
    {
        HWChatTool.SoundMgr.PlayEffect(EffectClick);
        HWChatTool.HWChatMain.MsgBox.SetActive(true);
        HWChatTool.HWChatMain.MsgBoxMgr.StartChat(int.Parse(gameObject.name));
    }

    public void ShowRecentInfo()
    {
        HWChatTool.HWChatMain.ChatPanelMgr.ShowOrHideMsgBox(false);
        GameObject go = Instantiate(RecentInfoPre);
        // The name must already be a key in SaveJsonData with Img and Name fields, so one of
        // HWChatMain's Save methods must have stored this friend first.
        HWChatTool.SetHeadImd(go, ImgHeadPath, HWChatTool.HWChatMain.SaveJsonData[gameObject.name]["Img"].ToString());
        HWChatTool.SetText(go, TextNicknamePath, HWChatTool.HWChatMain.SaveJsonData[gameObject.name]["Name"].ToString());
        HWChatTool.SetText(go, TextUserIDPath, "ID:" + gameObject.name);

        GameObject BtnDel = HWChatTool.FindGo(go, BtnDelRecentPath);
        GestureEvent.Get(BtnDel).onClick = (temp) =>
        {
            HWChatTool.SoundMgr.PlayEffect(EffectClick);
            // Both IDs are ints, so the query text holds only numbers. The closure reads the
            // object's name when the button is clicked, not when the handler is wired.
            string queryStr = string.Format("DELETE FROM rec_read WHERE Receiver = {0} AND Sender = {1}", HWChatTool.HWChatMain.UserID, int.Parse(this.gameObject.name));
            HWChatTool.HWChatMain.db.ExecuteQuery(queryStr);

            GameObject.Destroy(go);
            HWChatTool.HWChatMain.HWRecent.DelRecent(int.Parse(this.gameObject.name));
        };
    }
}
