// The chat scene, built in code as the engine would load it: the chat root "HWChat" with its
// managers wired to each other as the Inspector would, the panels, lists, fields and buttons (each
// button's onClick calls its handler), and under the inactive root "Prefabs" every prefab that the
// chat scripts instantiate, with the child paths and components they look up. A camera and a
// "Platform" object. Sprites and clips are blank placeholders.
using System.Reflection;
using TeltaBex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Assembles the whole chat hierarchy in code and returns its root. Every object is made through
/// At, which walks a slash-separated path and creates any missing link, so later calls with the
/// same path reach the same object and stack components on it. Small helpers add components there
/// and fill the fields the chat scripts read, and Listeners reaches private UnityEvent fields by
/// reflection. Both HWChat and Prefabs stay inactive while this runs. Only HWChat is switched on at
/// the end, once every reference is assigned; the templates under Prefabs are never activated here.
/// </summary>
public static class ChatScene
{
    /// <summary>Builds the scene and returns the chat root (awake, not yet started).</summary>
    public static GameObject Build()
    {
        Camera.main = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        new GameObject("Platform");
        // Templates stay under this inactive object, so none of them is active in the hierarchy.
        // Each still keeps activeSelf true, so a copy instantiated under an active parent starts
        // active.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject root = new GameObject("HWChat");
        // HWChat stays inactive while its fields are filled. Under Unity, its components get Awake
        // only from the SetActive(true) at the end of Build, when every reference is already set.
        root.SetActive(false);
        AudioClip click = new AudioClip { name = "click" };
        AudioClip close = new AudioClip { name = "close" };

        // The chat root and its managers.
        root.AddComponent<HWChatTool>();
        HWChatMain main = root.AddComponent<HWChatMain>();
        ChatMsgMgr msgMgr = root.AddComponent<ChatMsgMgr>();
        ChatScoketMgr socket = root.AddComponent<ChatScoketMgr>();
        HWRecent recent = root.AddComponent<HWRecent>();
        HWInvites invites = root.AddComponent<HWInvites>();
        ChatSetStart set = root.AddComponent<ChatSetStart>();
        ChatGetNewFriendStart newFriend = root.AddComponent<ChatGetNewFriendStart>();
        SoundManager sound = root.AddComponent<SoundManager>();
        // The message manager and the socket manager refer to each other, so both directions must
        // be assigned.
        msgMgr.chatSocketMgr = socket;
        socket.chatMsgMgr = msgMgr;
        main.chatMsgMgr = msgMgr;
        main.HWRecent = recent;
        main.HWInvites = invites;
        main.ChatSetStart = set;
        // Co makes Sound and its Music and EffectN children under the root. ettectSource holds the
        // effect sources in the order 0, 1, 2.
        sound.musicSource = Co<AudioSource>(root, "Sound/Music");
        sound.ettectSource = new[] { Co<AudioSource>(root, "Sound/Effect0"), Co<AudioSource>(root, "Sound/Effect1"), Co<AudioSource>(root, "Sound/Effect2") };

        // The chat button: ChatPanelMgr hides its own object while the panel is open.
        GameObject btnChat = At(root, "Btn_Chat");
        ChatPanelMgr panelMgr = btnChat.AddComponent<ChatPanelMgr>();
        // The panel's Btn_Close calls this same OnBtnChatEvent, so one handler both opens and
        // closes the panel.
        Btn(root, "Btn_Chat", panelMgr.OnBtnChatEvent);
        panelMgr.ImgChat = Co<Image>(root, "Btn_Chat/Img_Chat").gameObject;
        panelMgr.ImgChat.AddComponent<ImageBreath>();
        panelMgr.ImgRedPoint = Co<Image>(root, "Btn_Chat/Img_RedPoint").gameObject;
        panelMgr.ImgRedPoint.SetActive(false);
        panelMgr.SpriteOpen = Blank("chat_open");
        panelMgr.SpriteClose = Blank("chat_close");
        panelMgr.EffectClick = click;
        panelMgr.EffectClose = close;
        main.BtnChat = btnChat;
        main.ChatPanelMgr = panelMgr;

        // The chat panel: the recent list and the invitation list, switched by two tabs.
        GameObject panel = At(root, "Panel_Chat");
        panel.SetActive(false);
        main.PanelChat = panelMgr.PanelChat = panel;
        GameObject recentList = At(panel, "MainPanel/RecentList");
        GameObject applyList = At(panel, "MainPanel/ApplyList");
        // Only the recent list starts visible, which makes it the default tab. Each tab button
        // below turns one list on and the other off.
        applyList.SetActive(false);
        Btn(panel, "MainPanel/Btn_Close", panelMgr.OnBtnChatEvent);
        Btn(panel, "MainPanel/Btn_MainRecent", () => { recentList.SetActive(true); applyList.SetActive(false); });
        // Listeners run in the order given, so GetInviteList is called before the invitation list
        // is shown and the recent list hidden.
        Btn(panel, "MainPanel/Btn_MainGetNewApply", invites.GetInviteList, () => { applyList.SetActive(true); recentList.SetActive(false); });
        Btn(panel, "MainPanel/Btn_GetNewFriend", newFriend.CommonStart);
        Btn(panel, "MainPanel/Btn_Set", set.SetStart);
        recent.SearchInputField = Co<InputField>(panel, "MainPanel/InputField_Search");
        Btn(panel, "MainPanel/Btn_Search", recent.SearchID);
        recent.FriendListScrollRect = Scroll(recentList, out recent.FriendListContent);
        recent.ChatGetNewFriendStart = newFriend;
        recent.ClickClip = click;
        Scroll(applyList, out invites.InviteContent);
        invites.CreateObj = invites.InviteContent.AddComponent<CreateObj>();
        invites.KillChild = invites.InviteContent.AddComponent<GameObjectKillChild>();

        // The message box of one conversation.
        GameObject msgBox = At(panel, "MsgBox");
        msgBox.SetActive(false);
        MsgBoxMgr box = msgBox.AddComponent<MsgBoxMgr>();
        main.MsgBox = panelMgr.MsgBoxGo = msgBox;
        main.MsgBoxMgr = box;
        box.EffectClick = click;
        box.TextChatNickName = Txt(msgBox, "Text_NickName");
        // The message box is part of the scene, not a prefab copy, so its close button hides it
        // through ShowOrHideMsgBox(false) instead of a DestoryGo.
        Btn(msgBox, "Btn_Close", () => panelMgr.ShowOrHideMsgBox(false));
        // Passing true puts ScrollViewDragEnd on ScrollView in place of a plain ScrollRect. The
        // RefreshEvent added next lands on the same object, since At finds it again.
        box.ScrollRect = Scroll(At(msgBox, "ScrollView"), out box.Content, true);
        box.refreshEvent = Co<RefreshEvent>(msgBox, "ScrollView");
        box.refreshEvent.Content = box.Content;
        // UpdateEvent is a non-public UnityEvent, so it is reached by reflection to add
        // DragCheckRecord as the Inspector would.
        Listeners(box.refreshEvent, "UpdateEvent").AddListener(box.DragCheckRecord);
        box.inputField = Co<InputField>(msgBox, "InputField");
        Btn(msgBox, "Btn_Send", box.SendChatMsg);
        // OpenInterface and the Button share Btn_Face. Its Prefab, the emoji picker, is assigned
        // only after the picker is built further down.
        OpenInterface faces = Co<OpenInterface>(msgBox, "Btn_Face");
        faces.EffectClick = click;
        Btn(msgBox, "Btn_Face", faces.OpenPrefab);
        Btn(msgBox, "Btn_Img", Co<OpenFileDialog>(msgBox, "Btn_Img").OpenFile);

        // Prompts (HWChatMain, MsgBoxMgr): each closes itself through DestoryGo.
        GameObject prompt = Closable(prefabs, "HWChatPrompt", "Bg/Frame/Btn_Close");
        Txt(prompt, "Bg/Frame/Text");
        main.HWChatPromptPre = prompt;
        GameObject gray = At(prefabs, "HWChatGrayPrompt");
        HWChatGrayPrompt fade = gray.AddComponent<HWChatGrayPrompt>();
        fade.Frame = Co<Image>(gray, "Frame");
        fade.Text = Txt(gray, "Frame/Text");
        main.HWChatGrayPromptPre = gray;
        // Btn_Check gets DestoryStart as its only listener here, just like Btn_Close, so either
        // one closes the prompt.
        GameObject friendPrompt = Closable(prefabs, "HWChatLoginNewFriendPrompt", "Frame/Btn_Close", "Frame/Btn_Check");
        Txt(friendPrompt, "Frame/Text_Tip");
        main.HWChatLoginNewFriendPromptPre = friendPrompt;
        GameObject mailPrompt = Closable(prefabs, "HWChat_NewMailPrompt", "Frame/Btn_Close", "Frame/Btn_Check");
        Txt(mailPrompt, "Frame/Text_Tip", "您有新的邮件，请查收！");
        box.HWChat_NewMailPrompt = mailPrompt;
        // The close path is the Bg backdrop itself, so clicking the backdrop closes the prefab.
        // Btn_Copy and Btn_OpenUrl get Buttons without listeners.
        GameObject holdUrl = Closable(prefabs, "HWChat_HoldUrl", "Bg");
        Btn(holdUrl, "Bg/Frame/Btn_Copy");
        Btn(holdUrl, "Bg/Frame/Btn_OpenUrl");
        box.HWChat_HoldUrl = holdUrl;

        // Message rows (MsgBoxMgr), sorted by their HWChatItemInfo; the refresh tip sits among them.
        GameObject bigImg = Closable(prefabs, "HWChat_BigImg", "Bg");
        Co<Image>(bigImg, "Bg/Image");
        Co<Image>(bigImg, "Bg/Image/Image_Loading");
        // One array of ten sprites serves both the face rows and the picker, so an index means the
        // same face everywhere: picker entry Face3 gets faceID 3 and faceSprites[3].
        Sprite[] faceSprites = new Sprite[10];
        for (int i = 0; i < faceSprites.Length; i++) faceSprites[i] = Blank("face" + i);
        box.ItemChatFrom = ChatItem(prefabs, "ItemChatFrom");
        Txt(box.ItemChatFrom, "Img_Chat/Text");
        box.ItemChatTo = ChatItem(prefabs, "ItemChatTo");
        Txt(box.ItemChatTo, "Img_Chat/Text");
        box.ItemChatFromImg = ImgItem(prefabs, "ItemChatFromImg", bigImg);
        box.ItemChatToImg = ImgItem(prefabs, "ItemChatToImg", bigImg);
        box.ItemChatFaceFrom = FaceItem(prefabs, "ItemChatFaceFrom", faceSprites);
        box.ItemChatFaceTo = FaceItem(prefabs, "ItemChatFaceTo", faceSprites);
        box.ItemChatGiftFrom = ChatItem(prefabs, "ItemChatGiftFrom");
        box.ItemChatGiftTo = ChatItem(prefabs, "ItemChatGiftTo");
        // The gift tip, the time row and the update tip carry HWChatItemInfo directly, without the
        // head image that ChatItem would add.
        box.ItemChatGiftTip = At(prefabs, "ItemChatGiftTip");
        box.ItemChatGiftTip.AddComponent<HWChatItemInfo>();
        Txt(box.ItemChatGiftTip, "Text");
        box.ItemChatTime = At(prefabs, "ItemChatTime");
        box.ItemChatTime.AddComponent<HWChatItemInfo>();
        Txt(box.ItemChatTime, "Img_Time/Text");
        box.refreshEvent.UpdateTipPre = At(prefabs, "UpdateTip");
        box.refreshEvent.UpdateTipPre.AddComponent<HWChatItemInfo>();
        Txt(box.refreshEvent.UpdateTipPre, "Text", "加载中...");

        // The emoji picker (OpenInterface on Btn_Face): each face sends itself and closes the picker.
        GameObject sendFace = Closable(prefabs, "HWChat_SendFace", "Bg");
        // Each pass puts ChatSendFace, an Image and a Button on one FaceN object, because At
        // returns the object made by the first call for that path.
        for (int i = 0; i < faceSprites.Length; i++)
        {
            ChatSendFace face = Co<ChatSendFace>(sendFace, "Bg/Frame/Face" + i);
            face.faceID = i;
            face.CanvasSendFace = sendFace;
            face.EffectClick = click;
            Co<Image>(sendFace, "Bg/Frame/Face" + i).sprite = faceSprites[i];
            Btn(sendFace, "Bg/Frame/Face" + i, face.SendFace);
        }
        faces.Prefab = sendFace;

        // A recent contact row (HWRecent): a click chats, the head opens the contact's info.
        GameObject recentInfo = Closable(prefabs, "HWChat_RecentInfo", "Bg/Frame/Btn_Close");
        Co<Image>(recentInfo, "Bg/Frame/Img_Head");
        Txt(recentInfo, "Bg/Frame/Text_NickName");
        Txt(recentInfo, "Bg/Frame/Text_UserID");
        Btn(recentInfo, "Bg/Frame/Btn_DeleteRecent");
        GameObject itemRecent = At(prefabs, "ItemRecent");
        FriendBtnEvent friendBtn = itemRecent.AddComponent<FriendBtnEvent>();
        friendBtn.EffectClick = click;
        friendBtn.RecentInfoPre = recentInfo;
        // A null path puts this Button on the ItemRecent root, so clicking anywhere on the row
        // chats. Img_HeadMask carries its own Button for ShowRecentInfo.
        Btn(itemRecent, null, friendBtn.ChatWithThisFriend);
        Co<Image>(itemRecent, "Img_HeadMask/Img_Head");
        Btn(itemRecent, "Img_HeadMask", friendBtn.ShowRecentInfo);
        Txt(itemRecent, "Text_NickName");
        Txt(itemRecent, "Text_Chat");
        Txt(itemRecent, "Text_Time");
        // The unread badge starts hidden; its Text is created afterwards as a child of the hidden
        // object.
        Co<Image>(itemRecent, "Image_HaveMsg").gameObject.SetActive(false);
        Txt(itemRecent, "Image_HaveMsg/Text");
        recent.ItemRecent = itemRecent;

        // Invitations (HWInvites.CreateObj): 0 the list row, 1 the prompt that slides in, 2 the apply dialog.
        GameObject inviteRow = At(prefabs, "ItemInvite");
        inviteRow.AddComponent<GameObjectInfo>();
        Co<Image>(inviteRow, "Img_Head");
        Txt(inviteRow, "Text_Nickname");
        Txt(inviteRow, "Text_Chat");
        Txt(inviteRow, "Text_HasRead", "已读");
        GameObject invitePrompt = At(prefabs, "HWChat_InvitePrompt");
        // This prompt has no close button. DestoryStart is reached only through the MoveEnd
        // listener below, and Btn_Check calls MoveBackAndClose.
        DestoryGo closePrompt = invitePrompt.AddComponent<DestoryGo>();
        HWInvitePromptMove move = Co<HWInvitePromptMove>(invitePrompt, "Frame");
        // The mover sits on Frame, so Frame starts 200 units above the prompt root. MovePos is
        // made as a separate child at the root's local origin.
        move.transform.localPosition = new Vector3(0, 200, 0);
        move.MovePos = At(invitePrompt, "MovePos").transform;
        move.autoBack = true;
        Listeners(move, "MoveEnd").AddListener(closePrompt.DestoryStart);
        Co<Image>(invitePrompt, "Frame/Img_HeadMask/Img_Head");
        Txt(invitePrompt, "Frame/Text_Tip");
        Co<GameObjectInfo>(invitePrompt, "Frame/Btn_Check");
        Btn(invitePrompt, "Frame/Btn_Check", move.MoveBackAndClose);
        GameObject apply = Closable(prefabs, "HWChat_ApplyFriend", "Bg/Frame/Btn_Close");
        Co<Image>(apply, "Bg/Frame/Img_Head");
        Txt(apply, "Bg/Frame/Text_Top");
        Txt(apply, "Bg/Frame/Text_Chat");
        Txt(apply, "Bg/Frame/Text_IsRead");
        Btn(apply, "Bg/Frame/Btn_Reject");
        Btn(apply, "Bg/Frame/Btn_Apply");
        invites.CreateObj.Prefabs = new[] { inviteRow, invitePrompt, apply };

        // Chat settings (ChatSetStart).
        GameObject chatSet = Closable(prefabs, "HWChat_Set", "Bg/Frame/Btn_Close");
        Co<Toggle>(chatSet, "Bg/Frame/Toggle");
        Co<InputField>(chatSet, "Bg/Frame/InputField");
        Btn(chatSet, "Bg/Frame/Btn_Save");
        set.HWChat_Set = chatSet;

        // New friends (ChatGetNewFriendStart): the panel with its search, list, selection and message.
        GameObject friendRow = At(prefabs, "ItemNewFriend");
        Co<Image>(friendRow, "Img_Head");
        Txt(friendRow, "Text_NickName");
        Txt(friendRow, "Text_ID");
        Co<Image>(friendRow, "Img_Chose");
        GameObject getNew = Closable(prefabs, "HWChat_GetNewFriend", "Bg/Frame/Btn_Close");
        // Here CreateObj sits on the dialog root, not on the list content as it does for
        // invitations. Its only prefab, the friend row, is index 0.
        ChatGetNewFriendMgr mgr = getNew.AddComponent<ChatGetNewFriendMgr>();
        mgr.CreateObj = getNew.AddComponent<CreateObj>();
        mgr.CreateObj.Prefabs = new[] { friendRow };
        mgr.SearchInputField = Co<InputField>(getNew, "Bg/Frame/InputField_Search");
        Btn(getNew, "Bg/Frame/Btn_Search", mgr.OnBtnSearch);
        Btn(getNew, "Bg/Frame/Btn_Refresh", mgr.OnBtnRefresh);
        Btn(getNew, "Bg/Frame/Btn_All", mgr.OnBtnAll);
        mgr.TextChoseAll = Txt(getNew, "Bg/Frame/Btn_All/Text", "全选");
        Btn(getNew, "Bg/Frame/Btn_Add", mgr.OnBtnAdd);
        Scroll(At(getNew, "Bg/Frame/List"), out mgr.Content);
        mgr.ContentKillChild = mgr.Content.AddComponent<GameObjectKillChild>();
        mgr.ChatInputPanel = At(getNew, "Bg/Frame/ChatInputPanel");
        mgr.ChatInputPanel.SetActive(false);
        mgr.ChatInputField = Co<InputField>(getNew, "Bg/Frame/ChatInputPanel/InputField");
        Btn(getNew, "Bg/Frame/ChatInputPanel/Btn_Sure", mgr.OnBtnSure);
        Btn(getNew, "Bg/Frame/ChatInputPanel/Btn_Cancel", mgr.OnBtnCancel);
        newFriend.HWChat_GetNewFriendPre = getNew;

        root.SetActive(true);
        return root;
    }

    /// <summary>The object at path under parent, made (with its parents) when missing; null path: parent itself.</summary>
    static GameObject At(GameObject parent, string path)
    {
        // Each segment is matched by name among the current object's direct children and created
        // when absent. So At(root, "Btn_Chat/Img_Chat") makes both objects once and finds them on
        // later calls; with duplicate names, the first child Find returns wins.
        Transform t = parent.transform;
        if (path != null)
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
        return t.gameObject;
    }

    static T Co<T>(GameObject parent, string path) where T : Component
    {
        // Always adds a component and never looks one up. Build calls it at most once per type and
        // path.
        return At(parent, path).AddComponent<T>();
    }

    static Text Txt(GameObject parent, string path, string text = "")
    {
        Text t = Co<Text>(parent, path);
        t.text = text;
        return t;
    }

    static Button Btn(GameObject parent, string path, params UnityAction[] onClick)
    {
        Button b = Co<Button>(parent, path);
        // Several actions are added and later run in the given order. With none, only the Button
        // is added, as for the Save, Reject and Apply buttons.
        foreach (UnityAction call in onClick) b.onClick.AddListener(call);
        return b;
    }

    static ScrollRect Scroll(GameObject view, out GameObject content, bool pullToRefresh = false)
    {
        // For the conditional to compile, ScrollViewDragEnd must convert to ScrollRect. Either
        // way, the content is the view's child named Content.
        ScrollRect scroll = pullToRefresh ? view.AddComponent<ScrollViewDragEnd>() : view.AddComponent<ScrollRect>();
        content = At(view, "Content");
        scroll.content = (RectTransform)content.transform;
        return scroll;
    }

    /// <summary>A prefab with DestoryGo on its root, closed by the buttons at closePaths.</summary>
    static GameObject Closable(GameObject prefabs, string name, params string[] closePaths)
    {
        GameObject go = At(prefabs, name);
        DestoryGo close = go.AddComponent<DestoryGo>();
        // Each close path gets its own Button calling the one DestoryGo on the prefab root. A path
        // of Bg makes the backdrop itself a close button.
        foreach (string path in closePaths) Btn(go, path, close.DestoryStart);
        return go;
    }

    static GameObject ChatItem(GameObject prefabs, string name)
    {
        GameObject item = At(prefabs, name);
        // Every chat row, image and face rows included, gets HWChatItemInfo on its root and an
        // Image at Img_HeadMask/Img_Head.
        item.AddComponent<HWChatItemInfo>();
        Co<Image>(item, "Img_HeadMask/Img_Head");
        return item;
    }

    static GameObject ImgItem(GameObject prefabs, string name, GameObject bigImg)
    {
        GameObject item = ChatItem(prefabs, name);
        Co<Image>(item, "Img_Chat/Image");
        // Image, ShowBigImg and Button share Img_Chat/Image, so a click on the picture calls
        // ShowBig. Image_Loading is its sibling under Img_Chat.
        ShowBigImg big = Co<ShowBigImg>(item, "Img_Chat/Image");
        big.BigImgPre = bigImg;
        Btn(item, "Img_Chat/Image", big.ShowBig);
        Co<Image>(item, "Img_Chat/Image_Loading");
        return item;
    }

    static GameObject FaceItem(GameObject prefabs, string name, Sprite[] faces)
    {
        GameObject item = ChatItem(prefabs, name);
        Co<Image>(item, "Img_Chat/Image");
        Co<ChatFaces_GetSprite>(item, "Img_Chat/Image").Faces = faces;
        return item;
    }

    /// <summary>A [SerializeField] UnityEvent that the Inspector fills.</summary>
    static UnityEvent Listeners(Component c, string field)
    {
        // With Instance and NonPublic, GetField finds fields of the runtime type and inherited
        // non-private ones, but not private fields of base classes. An unknown name gives null,
        // and GetValue then throws NullReferenceException.
        return (UnityEvent)c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
    }

    static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }
}
