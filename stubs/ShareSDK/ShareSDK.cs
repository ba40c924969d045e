// Plain stand-in for the ShareSDK share and sign-in service (cn.sharesdk.unity3d), written from its
// caller ShareSDKManager. It signs nobody in and shares nothing: each call is answered at once through
// the matching handler with the outcome a test set (Cancel by default) and that test's data.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace cn.sharesdk.unity3d;

public enum PlatformType { WeChat = 22, WeChatMoments = 23 }

public enum ResponseState { Begin = 0, Success = 1, Fail = 2, Cancel = 3 }

public class ShareSDK : MonoBehaviour
{
    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public EventHandler shareHandler, authHandler, showUserHandler;

    // The outcome of the next calls of each kind, and the data they carry (null gives an empty table).
    public ResponseState shareState = ResponseState.Cancel, authState = ResponseState.Cancel, userInfoState = ResponseState.Cancel;
    public Hashtable shareData, authData, userInfoData;

    private int reqID;

    public int ShowShareContentEditor(PlatformType platform, ShareContent content) => Answer(shareHandler, shareState, platform, shareData);

    public int Authorize(PlatformType platform) => Answer(authHandler, authState, platform, authData);

    /// <summary>
    /// Only hands out a request id: no handler is called and nothing is cleared, unlike ShareSDK,
    /// which drops the platform's stored authorization.
    /// </summary>
    public int CancelAuthorize(PlatformType platform) => ++reqID;

    public int GetUserInfo(PlatformType platform) => Answer(showUserHandler, userInfoState, platform, userInfoData);

    private int Answer(EventHandler handler, ResponseState state, PlatformType platform, Hashtable data)
    {
        int id = ++reqID;
        handler?.Invoke(id, state, platform, data ?? new Hashtable());
        return id;
    }
}

public class ShareContent
{
    // The content's fields under ShareSDK's own keys.
    public readonly Hashtable shareParams = new Hashtable();

    public void SetText(string text) => shareParams["text"] = text;
    public void SetImageUrl(string imageUrl) => shareParams["imageUrl"] = imageUrl;
    public void SetTitle(string title) => shareParams["title"] = title;
    public void SetSite(string site) => shareParams["site"] = site;
    public void SetSiteUrl(string siteUrl) => shareParams["siteUrl"] = siteUrl;
    public void SetUrl(string url) => shareParams["url"] = url;
    public void SetShareType(int type) => shareParams["type"] = type;
}

public static class MiniJSON
{
    public static string jsonEncode(object json) { var sb = new StringBuilder(); Write(sb, json); return sb.ToString(); }

    private static void Write(StringBuilder sb, object v)
    {
        switch (v)
        {
            case null: sb.Append("null"); break;
            case bool b: sb.Append(b ? "true" : "false"); break;
            case string s: WriteString(sb, s); break;
            case IDictionary d:
                sb.Append('{');
                int n = 0;
                foreach (DictionaryEntry e in d)
                {
                    if (n++ > 0) sb.Append(',');
                    WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    sb.Append(':'); Write(sb, e.Value);
                }
                sb.Append('}');
                break;
            case IList l:
                sb.Append('[');
                for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); Write(sb, l[i]); }
                sb.Append(']');
                break;
            case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
            case double x: sb.Append(x.ToString("R", CultureInfo.InvariantCulture)); break;
            case Enum: WriteString(sb, v.ToString()); break;
            case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal:
                sb.Append(c.ToString(CultureInfo.InvariantCulture)); break;
            default: WriteString(sb, v.ToString()); break;
        }
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            int k = "\"\\\b\f\n\r\t".IndexOf(c);
            if (k >= 0) sb.Append('\\').Append("\"\\bfnrt"[k]);
            else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        sb.Append('"');
    }
}
