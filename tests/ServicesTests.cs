/*
 * Checks the audio, saved-data, sharing and small helper components against files written under
 * the host's data folder and frames run by the scene host. Wav writes minimal WAV files whose
 * length follows from their byte rate. Sound builds a SoundManager with one music source and a
 * chosen number of effect sources, and Res points Resources at the test's folder, so clips load by
 * name from files the test itself wrote. The ShareSDK tests set the SDK component's states and
 * data by hand and read the answers from the log or a Lua function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using cn.sharesdk.unity3d;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : SceneTest
{
    /// <summary>A silent WAV file of the given length (1000 bytes a second).</summary>
    static void Wav(string dir, string name, float seconds)
    {
        Directory.CreateDirectory(dir);
        // 44 header bytes, then silence; at 1000 bytes a second, 0.5 s gives 44 + 500 = 544 bytes.
        byte[] b = new byte[44 + (int)(seconds * 1000)];
        // The spaces fill the RIFF size field at bytes 4 to 7.
        Encoding.ASCII.GetBytes("RIFF    WAVE").CopyTo(b, 0);
        // Byte 28 starts the byte-rate field of a WAV header, which fixes the clip length for a
        // given data size.
        BitConverter.GetBytes(1000).CopyTo(b, 28);
        File.WriteAllBytes(Path.Combine(dir, name + ".wav"), b);
    }

    static SoundManager Sound(int effects)
    {
        GameObject go = new GameObject("Sound");
        SoundManager sm = go.AddComponent<SoundManager>();
        sm.musicSource = go.AddComponent<AudioSource>();
        // One effect source per requested slot, all on the same object as the music source.
        sm.ettectSource = Enumerable.Range(0, effects).Select(i => go.AddComponent<AudioSource>()).ToArray();
        Host.Frame();
        return sm;
    }

    /// <summary>
    /// Assigns the Resources folder and returns it, so Wav writes where clips are loaded from.
    /// </summary>
    static string Res() { return Resources.folder = Host.DataFolder + "/Resources"; }

    [Fact]
    public void SoundManagerPlaysAndStopsMusicFromResourcesAtItsVolume()
    {
        Wav(Res(), "bgm", 2);
        SoundManager sm = Sound(1);
        Assert.Same(sm, API.soundMgr);
        // Starting the manager registers it with API and HWChatTool.
        Assert.Same(sm, HWChatTool.SoundMgr);
        sm.ChangeMusicVolume(50);
        sm.PlayMusic("bgm");
        Assert.Equal("bgm", sm.musicSource.clip.name);
        // Volumes are given out of 100, so 50 becomes 0.5.
        Assert.Equal(0.5f, sm.musicSource.volume);
        Assert.True(sm.musicSource.isPlaying);
        sm.StopMusic();
        Assert.False(sm.musicSource.isPlaying);
    }

    [Fact]
    public void EffectsTakeTheFirstIdleSourceAndAreDroppedWhenAllPlay()
    {
        Wav(Res(), "a", 0.5f);
        Wav(Res(), "b", 2);
        Wav(Res(), "c", 1);
        SoundManager sm = Sound(2);
        sm.ChangeEffectVolume(30);
        Assert.All(sm.ettectSource, s => Assert.Equal(0.3f, s.volume));
        sm.PlayEffect("a");
        sm.PlayEffect("b");
        sm.PlayEffect("c");
        // With two sources, a and b take them and c is dropped while both play.
        Assert.Equal(new[] { "a", "b" }, sm.ettectSource.Select(s => s.clip.name));
        // After 0.6 s the 0.5 s clip a has finished, freeing the first source for c while b, 2 s
        // long, still plays.
        Host.Frame(0.6f);
        sm.PlayEffect("c");
        Assert.Equal(new[] { "c", "b" }, sm.ettectSource.Select(s => s.clip.name));
        Assert.True(sm.ettectSource[0].isPlaying);
    }

    [Fact]
    public void BundleClipsAreFoundOnlyAfterInitSoundAB()
    {
        const string path = "Assets/Sound/boom.wav";
        Wav(API.AssetRoot + "soundmanage_sound.ab/Assets/Sound", "boom", 1);
        SoundManager sm = Sound(1);
        // Before InitSoundAB the bundle path finds no clip.
        Assert.Null(sm.GetAudioClip(path));
        sm.InitSoundAB();
        Assert.Equal("boom", sm.GetAudioClip(path).name);
    }

    [Fact]
    public void UserDataSurvivesIntoANewMgrThroughFormData()
    {
        UserDataMgr first = new UserDataMgr();
        first.SetValue("name", "Lee");
        first.SetValue("gone", "x");
        first.RemoveKey("gone");
        Assert.True(first.SaveData());
        // SaveData writes FormData.abt under the persistent folder, and a new manager reads it
        // back without the removed key.
        Assert.True(File.Exists(Host.DataFolder + "/persistent/FormData.abt"));
        UserDataMgr next = new UserDataMgr();
        Assert.Equal("Lee", next.GetValue("name"));
        Assert.True(next.HasKey("name"));
        Assert.False(next.HasKey("gone"));
    }

    [Fact]
    public void UserDataIgnoresEmptyKeysAndValuesAndReadsNullAfterCleanMgr()
    {
        UserDataMgr mgr = new UserDataMgr();
        mgr.SetValue("", "v");
        mgr.SetValue("k", "");
        mgr.SetValue("keep", "1");
        // An empty value is not stored, so k is unknown; the empty key is likewise ignored.
        Assert.False(mgr.HasKey("k"));
        mgr.CleanMgr();
        // CleanMgr empties the manager in memory only.
        Assert.Null(mgr.GetValue("keep"));
        Assert.False(mgr.HasKey("keep"));
        Assert.DoesNotContain("\"\"", File.ReadAllText(API.AssetRoot + "FormData.abt"));
        // A fresh manager still reads keep from the file, so the file outlives CleanMgr even
        // though SaveData was never called here.
        Assert.Equal("1", new UserDataMgr().GetValue("keep"));
    }

    static ShareSDKManager Share()
    {
        GameObject go = new GameObject("ShareSDK", typeof(ShareSDK), typeof(ShareSDKManager));
        Host.Frame();
        return go.GetComponent<ShareSDKManager>();
    }

    [Fact]
    public void ShareToWeChatLogsTheServicesAnswer()
    {
        ShareSDKManager mgr = Share();
        ShareSDK sdk = mgr.GetComponent<ShareSDK>();
        Assert.Same(mgr, API.sharesdkMgr);
        mgr.ShareToWeChat("text", "img", "title", "url", 1);
        // With the SDK's states untouched, the share is reported as cancelled.
        Assert.Equal("cancel!!!", Debug.lines.Last());
        sdk.shareState = ResponseState.Success;
        sdk.shareData = new Hashtable { { "id", "7" } };
        mgr.OnClickedToShare();
        // A successful share logs its data as JSON.
        Assert.Equal("{\"id\":\"7\"}", Debug.lines.Last());
    }

    [Theory]
    [InlineData(ResponseState.Success, "{\"nickname\":\"Lee\"}")]
    [InlineData(ResponseState.Fail, "fail")]
    [InlineData(ResponseState.Cancel, "cancel")]
    public void WeChatLoginAnswersLuaOnceAfterAnAuthorisation(ResponseState info, string answer)
    {
        ShareSDKManager mgr = Share();
        ShareSDK sdk = mgr.GetComponent<ShareSDK>();
        List<object> got = new List<object>();
        mgr.SetLuaCallBack(new LuaFunction(a => got.Add(a[0])));
        mgr.WeChatLogin();
        // Without an authorisation the first call answers nothing.
        Assert.Empty(got);
        sdk.authState = ResponseState.Success;
        sdk.userInfoState = info;
        sdk.userInfoData = new Hashtable { { "nickname", "Lee" } };
        mgr.WeChatLogin();
        // Once authorised, the user-info state picks the answer: the data as JSON on success, fail
        // or cancel otherwise.
        Assert.Equal(new object[] { answer }, got);
        sdk.GetUserInfo(PlatformType.WeChat);
        // A further user-info result is not passed on, so Lua is answered once per login.
        Assert.Single(got);
    }

    [Fact]
    public void SmallToolsOpenCreateDestroyAndStore()
    {
        Wav(Res(), "click", 1);
        SoundManager sm = Sound(2);
        AudioClip click = sm.GetAudioClip("click");
        GameObject prefab = new GameObject("Panel");
        GameObject tools = new GameObject("Tools", typeof(OpenInterface), typeof(CreateObj), typeof(GameObjectInfo), typeof(test), typeof(Text));
        OpenInterface open = tools.GetComponent<OpenInterface>();
        open.EffectClick = click;
        open.Prefab = prefab;
        Assert.Equal("Panel(Clone)", open.OpenPrefabAndReturn().name);
        tools.GetComponent<CreateObj>().Prefabs = new[] { prefab, null };
        Assert.Equal("Panel(Clone)", tools.GetComponent<CreateObj>().InstantiatePrefab(0).name);
        // A null prefab slot gives null instead of a copy.
        Assert.Null(tools.GetComponent<CreateObj>().InstantiatePrefab(1));
        GameObject victim = new GameObject("Victim", typeof(DestoryGo));
        victim.GetComponent<DestoryGo>().Effect = click;
        victim.GetComponent<DestoryGo>().DestoryStart();
        Host.Frame();
        // A destroyed object compares equal to null in Unity.
        Assert.True(victim == null);
        // Both effect sources are expected to hold the click clip after the opening and the
        // destroy.
        Assert.Equal(new[] { click, click }, sm.ettectSource.Select(s => s.clip));

        GameObjectInfo info = tools.GetComponent<GameObjectInfo>();
        info.SetGoInfo("k", "v");
        Assert.Equal("v", info.GetGoInfo("k"));
        // A missing key gives an empty string, not null.
        Assert.Equal("", info.GetGoInfo("none"));
        tools.GetComponent<test>().text = tools.GetComponent<Text>();
        tools.GetComponent<test>().setText("hi");
        Assert.Equal("hi", tools.GetComponent<Text>().text);
        ByteArrayTool bytes = new ByteArrayTool();
        bytes.writeByte(1);
        bytes.writeByte(2);
        // Bytes come back in the order written.
        Assert.Equal(new byte[] { 1, 2 }, bytes.GetAllBytes());
    }

    [Fact]
    public void DebugToolsShowsTheLogAndItsCleanButtonEmptiesIt()
    {
        GameObject go = new GameObject("Debug", typeof(DebugTools));
        DebugTools.log = "hello";
        GUI.Click(Vector2.zero);
        Host.Frame();
        Assert.Same(go, DebugTools.obj);
        // obj is set to the component's object, and the log shows as a single label.
        Assert.Equal(new[] { "hello" }, GUI.labels);
        // A click at 30 by 20 in from the screen size hits the clean button, which empties both
        // the log and the label.
        GUI.Click(new Vector2(Screen.width - 30, Screen.height - 20));
        Host.Frame();
        Assert.Equal("", DebugTools.log);
        Assert.Equal(new[] { "" }, GUI.labels);
    }

    [Fact]
    public void MessengerHelperCleansWhenDisabledAndGoesOnQuit()
    {
        GameObject go = new GameObject("Helper", typeof(MessengerHelper));
        Messenger.eventTable["evt"] = (Callback)(() => { });
        go.SetActive(false);
        // Disabling the helper empties Messenger's event table.
        Assert.Empty(Messenger.eventTable);
        go.SetActive(true);
        Host.Quit();
        Host.Frame();
        // After quitting, the next frame destroys the helper's object.
        Assert.True(go == null);
    }

    [Fact]
    public void KillAllChildRemovesEveryChildAtTheFrameEnd()
    {
        GameObject list = new GameObject("List", typeof(GameObjectKillChild));
        for (int i = 0; i < 3; i++) new GameObject("Row" + i).transform.SetParent(list.transform);
        list.GetComponent<GameObjectKillChild>().KillAllChild();
        // KillAllChild does not remove the children at once; they are gone after the frame ends.
        Assert.Equal(3, list.transform.childCount);
        Host.Frame();
        Assert.Equal(0, list.transform.childCount);
    }
}
