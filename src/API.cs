using System;
using System.IO;
using SLua;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scripts' common entry point: the data folder, the managers that register themselves in
/// their Start, scene lookups and image and bundle loading.
/// </summary>
[CustomLuaClass]
public static class API
{
    /// <summary>
    /// 可写数据目录, ending in '/': gd.db, FormData.abt, HeadImg/, ChatImg/ and the bundles live here.
    /// </summary>
    public static string AssetRoot
    {
        get
        {
            string root = Application.persistentDataPath + "/";
            Directory.CreateDirectory(root);
            return root;
        }
    }

    /// <summary>
    /// 聊天数据管理, the one UserDataMgr of HWChatTool.
    /// </summary>
    public static UserDataMgr ChatDataMgr { get { return HWChatTool.ChatDataMgr; } }

    public static LuaFunction FoolDefenseProgramCall;

    public static TeltaBex.ChatClientMgr chatMgr;
    public static TeltaBex.ChatScoketMgr chatSocketMgr;
    public static TeltaBex.GameClientMgr gameClientMgr;
    public static SoundManager soundMgr;
    public static ShareSDKManager sharesdkMgr;
    public static TweenManager tweenMgr;

    /// <summary>
    /// 查找子节点; go 可空, then the path starts at a root object of the scene. Null when not found.
    /// </summary>
    public static Transform Find(GameObject go, string path)
    {
        if (go != null)
        {
            return go.transform.Find(path);
        }
        GameObject found = GameObject.Find("/" + path);
        return found != null ? found.transform : null;
    }

    public static GameObject FindGo(GameObject go, string path)
    {
        Transform tran = Find(go, path);
        return tran != null ? tran.gameObject : null;
    }

    /// <summary>
    /// 屏幕右边缘的世界坐标x
    /// </summary>
    public static float GetScreenX()
    {
        return Camera.allCameras[0].ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
    }

    public static void SetImageWithAssetBundle(AssetBundle ab, string name, GameObject go)
    {
        SetImageWithAssetBundle(ab.LoadAsset<Sprite>(name), go);
    }

    public static void SetImageWithAssetBundle(Sprite sprite, GameObject go)
    {
        go.GetComponent<Image>().sprite = sprite;
    }

    /// <summary>
    /// 从图片文件创建Sprite
    /// </summary>
    public static Sprite LoadSprite(string path)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 加载AssetRoot下的资源包, then calls back with it.
    /// </summary>
    public static void LoadBundle(string name, Action<string, AssetBundle, object> callback, object obj)
    {
        AssetBundle ab = AssetBundle.LoadFromFile(AssetRoot + name);
        callback(name, ab, obj);
    }

    public static void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    public static void SetClipboardContent(string text)
    {
        GUIUtility.systemCopyBuffer = text;
    }
}
