/*
 * Static helpers and shared references for the chat UI. The static fields hold the current
 * HWChatMain, a data manager and the sound manager, so any script can reach them without looking
 * through the scene. The lookup helpers resolve a path under a parent object through API.Find and
 * API.FindGo and return null when nothing matches. The Set helpers build on these lookups and skip
 * silently on a miss, except SetVisable. The time helpers convert Unix seconds to local-time
 * strings and back.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;
using  UnityEngine.UI;

public class HWChatTool : MonoBehaviour
{
    public static HWChatTool instance;

    /// <summary>
    /// 数据管理
    /// </summary>
    public static UserDataMgr ChatDataMgr = new UserDataMgr();

    /// <summary>
    /// Assigned by HWChatMain.Awake; null until then.
    /// </summary>
    public static  HWChatMain HWChatMain = null;

    public static SoundManager SoundMgr;



    void Awake()
    {
        instance = this;
    }
   
    /// <summary>
    /// 查找一个GameObject
    /// </summary>
    /// <param name="go">父节点  可空</param>
    /// <param name="path">子路径</param>
    /// <returns></returns>
    public static GameObject FindGo(GameObject go, string path)
    {
        Transform tran = API.Find(go, path);
        if (tran != null)
        {
            return tran.gameObject;
        }

        return null;
    }

    /// <summary>
    /// 查找UI上的组件
    /// </summary>
    /// <param name="go">父节点  可空</param>
    /// <param name="path">子路径</param>
    /// <param name="type">组件</param>
    public static Component FindCo(GameObject go, string path, string type)
    {
        // type is a component type name such as "Text"; an empty or null name returns null before
        // any lookup.
        if (string.IsNullOrEmpty(type))
        {
            return null;
        }

        GameObject obj = API.FindGo(go, path);
        if (obj != null)
        {
            // GetComponent by name returns null when the object has no such component, and the Set
            // helpers rely on that.
            return obj.GetComponent(type);
        }

        return null;
    }


    /// <summary>
    /// 设置一个Image的头像
    /// </summary>
    /// <param name="go"></param>
    /// <param name="imgurl"></param>
    public static void SetHeadImd(GameObject go, string imgurl)
    {
        // Skips when the target is null or the URL is null or empty.
        if (go != null && imgurl != null && imgurl != string.Empty)
        {
            // Each call makes a separate LoadHead object carrying a HeadImgSet, which is handed
            // the target and the URL to load.
            GameObject obj = new GameObject("LoadHead");
            HeadImgSet head = obj.AddComponent<HeadImgSet>();
            head.HeadImgLoad(go, imgurl);
        }
    }

    /// <summary>
    /// 设置一个Image的头像
    /// </summary>
    /// <param name="go"></param>
    /// <param name="imgurl"></param>
    public static void SetHeadImd(GameObject go, string path, string imgurl)
    {
        GameObject findgo = HWChatTool.FindGo(go, path);
        if (findgo != null && imgurl != null && imgurl != string.Empty)
        {
            GameObject obj = new GameObject("LoadHead");
            HeadImgSet head = obj.AddComponent<HeadImgSet>();
            head.HeadImgLoad(findgo, imgurl);
        }
    }

    /// <summary>
    /// 设置Text
    /// </summary>
    /// <param name="go"></param>
    /// <param name="text"></param>
    public static void SetText(GameObject go, string path,string text)
    {
        // Casting a null Component to Text yields null, so a missing object or component leaves
        // the text unchanged.
        Text textCo = (Text)HWChatTool.FindCo(go, path, "Text");
        if (textCo != null)
        {
            textCo.text = text;
        }
    }

    /// <summary>
    /// 设置Text
    /// </summary>
    /// <param name="go"></param>
    /// <param name="text"></param>
    public static void SetInputText(GameObject go, string path, string text)
    {
        InputField inputField = (InputField)HWChatTool.FindCo(go, path, "InputField");
        if (inputField != null)
        {
            inputField.text = text;
        }
    }

    /// <summary>
    /// 设置Toggle的状态
    /// </summary>
    /// <param name="go"></param>
    /// <param name="isTrue"></param>
    public static void SetToggle(GameObject go,string path, bool isTrue)
    {
        UnityEngine.UI.Toggle toggle = (Toggle)HWChatTool.FindCo(go, path, "Toggle");
        if (toggle != null)
        {
            toggle.isOn = isTrue;
        }
    }

    /// <summary>
    /// 根据路径查找物体  根据false true 来设置脚本是否启动
    /// </summary>
    /// <param name="go"></param>
    /// <param name="path"></param>
    /// <param name="isActive"></param>
    public static void SetVisable(GameObject go, string path, bool isActive)
    {
        // FindGo returns null for a wrong path and obj is used without a check, so the path must
        // exist.
        GameObject obj = FindGo(go, path);
        if (isActive)
        {
            obj.SetActive(true);
        }
        else
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// 通过从1970年过去的秒数时间转换为 00/00/00 00:00:00的时间
    /// </summary>
    /// <param name="dwTime"></param>
    public static List<string> DwTimeToStrDateAndTime(long dwTime)
    {
        List<string> returnStr = new List<string>();
        // The Unix epoch shifted into the current zone's local time; adding seconds to it gives a
        // local time.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Example in a UTC zone: 90061 seconds is one day, one hour, one minute and one second,
        // which gives "1970/1/2" and "1:01:01".
        long lTime = dwTime * TimeSpan.TicksPerSecond;
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime time = startTime.Add(toNow);

        // M, d and H are not zero-padded, unlike the MM, dd and HH in GetDateTime.
        string date = time.ToString("yyyy/M/d");
        string datetime = time.ToString("H:mm:ss");
        returnStr.Add(date);
        returnStr.Add(datetime);
        return returnStr;
    }

    /// <summary>
    /// 获得2010年格式的时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static string GetDateTime(int timeStamp)
    {
        // Zero-padded 24-hour form; in a UTC zone, 0 gives 1970/01/01 00:00:00.
        return TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(timeStamp).ToString("yyyy/MM/dd HH:mm:ss");
    }

    /// <summary>
    /// 返回两个时间是否是同一天
    /// </summary>
    public static bool DateSame(long dwTime, long lastTime)
    {

        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = dwTime * TimeSpan.TicksPerSecond;
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime time = startTime.Add(toNow);

        long llastTime = lastTime * TimeSpan.TicksPerSecond;
        TimeSpan tolastNow = new TimeSpan(llastTime);
        DateTime timelast = startTime.Add(tolastNow);

        bool isSame = false;
        // Two stamps match when their local calendar dates are equal, so 23:59 and 00:01 on the
        // next day count as different days although they are two minutes apart.
        if (time.ToString("yyyy/M/d") == timelast.ToString("yyyy/M/d"))
        {
            isSame = true;
        }
        return isSame;
    }

    /// <summary>
    /// 获得当前的时间戳
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static long GetCurrentTime(DateTime dt)
    {
        // The number of ticks from 0001-01-01 to 1970-01-01 UTC, which is the Unix epoch expressed
        // in DateTime ticks.
        long epoch = 621355968000000000;
        // Dividing by TicksPerSecond truncates, dropping any fraction of a second. ToUniversalTime
        // treats a dt of Unspecified kind as local time.
        long secondsSinceEpoch = (dt.ToUniversalTime().Ticks - epoch) / TimeSpan.TicksPerSecond;

        return secondsSinceEpoch;
    }
}
