/*
 * Shows candidate users for friend invites, lets the player pick some, and sends one invite to all
 * of them. The instance registers itself with MsgBoxMgr in Start and clears that registration on
 * destroy. ListBack and SearchBack each destroy the old rows and reset the selection, then build
 * new rows named by user ID. Clicks and the select-all button keep choseUser and the row check
 * marks in step. OnBtnSure joins the chosen IDs into one invite and then asks for the list again.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChatGetNewFriendMgr : MonoBehaviour
{
    private bool isStart;
    /// <summary>
    /// Rows keyed by user ID, which is also the row's GameObject name. Its Count is the number of
    /// selectable rows that the select-all label and button compare against.
    /// </summary>
    private Dictionary<string, GameObject> itemListDic = new Dictionary<string, GameObject>();

    //账号搜索输入
    public InputField SearchInputField;
    //内容输入
    public InputField ChatInputField;
    //父类
    public GameObject Content;
    //对象创建
    public CreateObj CreateObj;

    public Text TextChoseAll;

    public GameObjectKillChild ContentKillChild;

    public GameObject ChatInputPanel;

    private void OnDestroy()
    {
        HWChatTool.HWChatMain.MsgBoxMgr.ChatGetNewFriendMgr = null;
    }

    private void Start()
    {
        HWChatTool.HWChatMain.MsgBoxMgr.ChatGetNewFriendMgr = this;
    }

    /// <summary>
    /// IDs of the selected rows in click order. Each ID appears at most once, because a click on a
    /// selected row removes it.
    /// </summary>
    private List<string> choseUser = new List<string>();
    
    public void CommonStart()
    {
        HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewList();
    }
    
    public void SearchStart(int userID)
    {
        HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewSearch(userID);
    }

    //ImgHead	头像
    //TextNickName	姓名
    //TextID	账号
    //ImgChose	选中UI

    public string ImgHeadPath = "Img_Head";
    public string TextNickNamePath = "Text_NickName";
    public string TextIDPath = "Text_ID";
    public string ImgChosePath = "Img_Chose";

    /// <summary>
    /// Rebuilds from the reply's "users" array. Every row starts unselected and the label resets,
    /// because the old selection referred to rows that were just destroyed.
    /// </summary>
    public void ListBack(JsonData data)
    {
        ContentKillChild.KillAllChild();
        itemListDic.Clear();
        choseUser.Clear();
        TextChoseAll.text = "全选";
        foreach (JsonData itemData in data["users"])
        {
            GameObject item = CreateObj.InstantiatePrefab(0);
            if (item != null)
            {
                item.name = itemData["UserID"].ToString();
                itemListDic[item.name] = item;
                HWChatTool.SetHeadImd(item, ImgHeadPath, itemData["ImgUrl"].ToString());
                HWChatTool.SetText(item, TextNickNamePath, itemData["NickName"].ToString());
                HWChatTool.SetText(item, TextIDPath, itemData["UserID"].ToString());
                HWChatTool.SetVisable(item, ImgChosePath, false);
                item.transform.parent = Content.transform;
                item.transform.localScale = new Vector3(1, 1, 1);

                GestureEvent.Get(item).onClick = OnUserItemClick;
            }
        }
    }
    
    public void SearchBack(JsonData data)
    {
        ContentKillChild.KillAllChild();
        itemListDic.Clear();
        choseUser.Clear();
        TextChoseAll.text = "全选";
        // A search reply carries a single user at the top level, under Img and Name rather than
        // ImgUrl and NickName, so it yields at most one row.
        GameObject item = CreateObj.InstantiatePrefab(0);
        if (item != null)
        {
            item.name = data["UserID"].ToString();
            itemListDic[item.name] = item;
            HWChatTool.SetHeadImd(item, ImgHeadPath, data["Img"].ToString());
            HWChatTool.SetText(item, TextNickNamePath, data["Name"].ToString());
            HWChatTool.SetText(item, TextIDPath, data["UserID"].ToString());
            HWChatTool.SetVisable(item, ImgChosePath, false);
            item.transform.parent = Content.transform;
            item.transform.localScale = new Vector3(1, 1, 1);

            GestureEvent.Get(item).onClick = OnUserItemClick;
        }
    }

    public void OnUserItemClick(GameObject go)
    {
        // Toggles membership: a selected row is removed and its mark hidden, otherwise it is added
        // and shown. Selecting the last unselected row (3 of 3, say) switches the label to the
        // cancel-all text.
        int index = choseUser.IndexOf(go.name);
        if (index != -1)
        {
            choseUser.RemoveAt(index);
            HWChatTool.SetVisable(go, ImgChosePath, false);
        }
        else
        {
            choseUser.Add(go.name);
            HWChatTool.SetVisable(go, ImgChosePath, true);
        }

        if (choseUser.Count == itemListDic.Count)
        {
            TextChoseAll.text = "取消全选";
        }
        else
        {
            TextChoseAll.text = "全选";
        }
    }

    public void OnBtnAll()
    {
        // When every row is selected, all marks are cleared. Otherwise the list is cleared and
        // every row re-added, so no ID is added twice.
        if (choseUser.Count == itemListDic.Count)
        {
            foreach (string userID in choseUser)
            {
                HWChatTool.SetVisable(itemListDic[userID], ImgChosePath, false);
            }
            choseUser.Clear();
        }
        else
        {
            choseUser.Clear();
            foreach (var item in itemListDic)
            {
                HWChatTool.SetVisable(item.Value, ImgChosePath, true);
                choseUser.Add(item.Value.name);
            }
        }
        
        if (choseUser.Count == itemListDic.Count)
        {
            TextChoseAll.text = "取消全选";
        }
        else
        {
            TextChoseAll.text = "全选";
        }
    }
    
    public void OnBtnSearch()
    {
        if (SearchInputField != null)
        {
            int userid;
            // Letters or a number too large for an int search nothing.
            if (SearchInputField.text != string.Empty && int.TryParse(SearchInputField.text, out userid))
            {
                ChatInputField.text = string.Empty;
                HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewSearch(userid);
            }    
        }
    }

    public void OnBtnAdd()
    {
        // The message panel opens only when at least one user is selected; pressing with none
        // hides it.
        if (choseUser.Count > 0)
        {
            ChatInputPanel.SetActive(true);    
        }
        else
        {
            ChatInputPanel.SetActive(false);
        }
    }

    public void OnBtnCancel()
    {
        ChatInputPanel.SetActive(false);
    }

    public void OnBtnSure()
    {
        ChatInputPanel.SetActive(false);
        // A list reply may have cleared the selection while the panel was open: nobody to invite.
        if (choseUser.Count == 0)
        {
            return;
        }
        string content = ChatInputField.text;
        string userIDs = string.Empty;
        foreach (string userID in choseUser)
        {
            userIDs += userID + ",";
        }
        // Drops the trailing comma, so "12,34," becomes "12,34".
        userIDs = userIDs.Substring(0,userIDs.Length-1);
        
        HWChatTool.HWChatMain.MsgBoxMgr.SendNewFriendInvite(userIDs, content);
        HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewList();
    }

    public void OnBtnRefresh()
    {
        HWChatTool.HWChatMain.MsgBoxMgr.GetNewFriendGetNewList();    
    }
}
