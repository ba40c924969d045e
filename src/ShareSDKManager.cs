/*
 * Connects the ShareSDK component on the same GameObject to Lua-driven WeChat sharing and login.
 * Start registers the instance in API and routes the SDK's share, authorization and user-info
 * results to three handlers. Login runs as a chain: WeChatLogin asks for authorization, a
 * successful AuthResultHandle requests user info, and GetUserInfoResultHandle reports the outcome
 * to the Lua function stored by SetLuaCallBack, so that function has to be set before logging in.
 * Share results are only logged.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using SLua;

public class ShareSDKManager : MonoBehaviour
{
    /// <summary>
    /// Fetched in Start, and every share and login call goes through it, so none of the public
    /// methods work before Start has run.
    /// </summary>
    private ShareSDK ssdk;

    /// <summary>
    /// One-shot receiver of the user-info outcome: it is cleared right after
    /// GetUserInfoResultHandle calls it, so it must be set again before each login.
    /// </summary>
    private LuaFunction luacallback;

    // Use this for initialization
    void Start ()
	{
        DontDestroyOnLoad(this);
        // Stored in API so other code can reach this instance.
        API.sharesdkMgr = this;

        ssdk = GetComponent<ShareSDK>();
        ssdk.shareHandler = ShareResultHandle;
        ssdk.authHandler = AuthResultHandle;
        ssdk.showUserHandler = GetUserInfoResultHandle;
    }


    public void SetLuaCallBack(LuaFunction call)
    { 
        this.luacallback = call;
    }


    public void OnClickedToShare()
    {
        ShareContent content = new ShareContent();
        content.SetText("帅哥进来玩啊~~~");

        content.SetImageUrl("https://timgsa.baidu.com/timg?image&quality=80&size=b9999_10000&sec=1530867021423&di=1ae9cf1da95bab2f2517c87d52d06a23&imgtype=0&src=http%3A%2F%2Fs9.rr.itc.cn%2Fr%2FwapChange%2F201611_18_16%2Fa3cy9u7109294904855.jpeg");
        content.SetTitle("开心一下");
        content.SetSite("Mob-ShareSdk");
        content.SetSiteUrl("http://www.mob.com");
        content.SetUrl("https://www.gamesite.example/");
        // The share type is fixed at 4 here and in ShareToWeChat, whatever content is passed.
        content.SetShareType(4);
        ssdk.ShowShareContentEditor(PlatformType.WeChat,content);
    }


    public void ShareToWeChat(string text, string imgurl, string title, string url, int type)
    {
        ShareContent content = new ShareContent();
        content.SetText(text);

        content.SetImageUrl(imgurl);
        content.SetTitle(title);
        content.SetSite("Mob-ShareSdk");
        content.SetSiteUrl("http://www.mob.com");
        content.SetUrl(url);
        content.SetShareType(4);

        // Only 1 selects the chat target; any other value, including 0, goes to moments.
        if (type == 1) //发送给朋友
        {
            ssdk.ShowShareContentEditor(PlatformType.WeChat, content);
        }else//发送到朋友圈
        {
            ssdk.ShowShareContentEditor(PlatformType.WeChatMoments, content);
        }

    }
    void ShareResultHandle(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        if (state == ResponseState.Success)
        {
            Debug.Log(MiniJSON.jsonEncode(data));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail!throwable stack = " + data["stack"] + ";error msg=" + data["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel!!!");
        }
    } 
    #region auth api


    public void WeChatLoginCancel()
    {
        ssdk.CancelAuthorize(PlatformType.WeChat);
    }


    public void WeChatLogin()
    {
        ssdk.Authorize(PlatformType.WeChat);
    }


    void AuthResultHandle(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        print("AuthResultHandle----------->"+data.ToString());

        if (state == ResponseState.Success)
        {
            print("授权登录成功");
            // A successful authorization leads straight into a user-info request for the same
            // platform, whose answer arrives in GetUserInfoResultHandle.
            ssdk.GetUserInfo(type);

        }
        else if (state == ResponseState.Fail)
        {
            print("fail!throwable stack = " + data["stack"] + ";error msg=" + data["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel!!!");
        }
    }    
    

    void GetUserInfoResultHandle(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        if (state == ResponseState.Success)
        {
            Debug.Log("GetUserInfoResultHandle");
            // A success for any other platform returns here without calling or clearing
            // luacallback, so it stays set for the next result.
            if (type != PlatformType.WeChat) //微信平台
                return;
            print(MiniJSON.jsonEncode(data));

            if (this.luacallback != null)
            {
                // The Lua side gets the user data as a JSON string on success, or the plain
                // strings "fail" or "cancel" in the branches below.
                this.luacallback.call(MiniJSON.jsonEncode(data));
                this.luacallback = null;
            }
        }
        else if (state == ResponseState.Fail)
        {
            if (this.luacallback != null)
            {
                this.luacallback.call("fail");
                this.luacallback = null;
            }
            

            print("fail!throwable stack = " + data["stack"] + ";error msg=" + data["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {

            if (this.luacallback != null)
            {
                this.luacallback.call("cancel");
                this.luacallback = null;
            }

            print("cancel!!!");
        }
    }
    #endregion


}
