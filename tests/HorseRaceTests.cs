/*
 * Builds the horse-race track and horses in code, feeds race JSON to ReceiveRaceData, and steps
 * fixed 0.125 s frames to check positions, run frames, speed images, track-piece recycling and end
 * callbacks. Build must run first: it fills track, pieces, ends and links, which the tests and
 * helpers read. Each PNG frame has its own width, so Shown reads which frame is displayed from the
 * texture width. Send builds the RaceInfo JSON with one HorseList row per phase for ranks, phase
 * times and skills.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The horse race, built as the engine loads it, started as the Lua scripts do.</summary>
public class HorseRaceTests : SceneTest
{
    /// <summary>
    /// The tests expect a horse of rank r to end a phase at x = r × EachPos, e.g. rank 5 at 444.4.
    /// </summary>
    const float Dt = 0.125f, W = 1280, EachPos = 800f / 9; // SetStart: (|-600| + |200|) / 9
    HorseRacingTrackLoop track;
    GameObject[] pieces;
    /// <summary>
    /// Number of end callbacks each horse has received.
    /// </summary>
    readonly int[] ends = new int[5];
    /// <summary>
    /// One entry per LinkCallBack call, in order.
    /// </summary>
    readonly List<string> links = new List<string>();

    /// <summary>
    /// Camera, sound manager, track (start, 3 links, end, W wide), five horses; the first frame; then HorseInit per
    /// horse (the bundle form for those named) as the Lua scripts call it: 4 run frames waiting on 2, 3 speed frames.
    /// </summary>
    void Build(params int[] fromBundle)
    {
        new GameObject("Camera", typeof(Camera));
        // EffectVolume 50 appears as an AudioSource volume of 0.5 in the first race frame.
        new GameObject("Sound", typeof(SoundManager)).GetComponent<SoundManager>().EffectVolume = 50;
        track = new GameObject("Track").AddComponent<HorseRacingTrackLoop>();
        pieces = new[] { "Start", "Link0", "Link1", "Link2", "End" }.Select(n => Child(track.gameObject, n)).ToArray();
        // Every piece is W wide, so the chain's right end is at 2 W.
        foreach (GameObject p in pieces) ((RectTransform)p.transform).sizeDelta = new Vector2(W, 720);
        track.TrackStart = pieces[0]; track.TrackLink0 = pieces[1]; track.TrackLink1 = pieces[2];
        track.TrackLink2 = pieces[3]; track.TrackEnd = pieces[4];
        // Names the piece at the chain's right end (2 W) when a piece has passed x = 0.
        track.LinkCallBack = new LuaFunction(a => links.Add(pieces.FirstOrDefault(p => p.transform.localPosition.x == 2 * W)?.name));
        track.Horse = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject h = track.Horse[i] = new GameObject("Horse" + i, typeof(Image), typeof(AudioSource));
            // Horses start at x = −600, stacked 100 apart in y.
            h.transform.position = new Vector3(-600, 100 * i, 0);
            var b = h.AddComponent<HorseRacingHorseBehaviour>();
            b.speedImg = Child(h, "Speed");
            b.nickNameText = Child(h, "Name").AddComponent<Text>();
            b.audioSource = h.GetComponent<AudioSource>();
            b.audioSource.clip = new AudioClip();
            b.audioSource.loop = true;
        }
        // The first frame runs before any HorseInit call.
        Host.Frame(Dt);
        // Widths: run frames 1 to 4 px, speed frames 11 to 13 px, bundle run frames 21 to 24 px.
        string run = Frames(Host.DataFolder, "run_", 4, 0), speed = Frames(Host.DataFolder, "speed_", 3, 10);
        string bundle = Path.Combine(Host.DataFolder, "horse.ab");
        Frames(bundle, "run_", 4, 20);
        for (int i = 0; i < 5; i++)
        {
            // A copy of i for the closure, so each callback counts for its own horse.
            int n = i;
            LuaFunction end = new LuaFunction(a => ends[n]++);
            if (fromBundle.Contains(i)) track.HorseInit(i, AssetBundle.LoadFromFile(bundle), "run_", 4, 2, "Horse " + i, speed, 3, end);
            else track.HorseInit(i, run, 4, 2, "Horse " + i, speed, 3, end);
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(Image));
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>Blank PNGs name1..count.png; frame k is width0 + k pixels wide, telling which is shown.</summary>
    static string Frames(string dir, string name, int count, int width0)
    {
        Directory.CreateDirectory(dir);
        for (int k = 1; k <= count; k++)
            File.WriteAllBytes(Path.Combine(dir, name + k + ".png"), new Texture2D(width0 + k, 1).EncodeToPNG());
        // Returns the path prefix without a frame number.
        return Path.Combine(dir, name);
    }

    static int[] Row(int v) { return Enumerable.Repeat(v, 5).ToArray(); }
    static string Rows(int[][] rows)
    {
        return "[" + string.Join(",", rows.Select(r => "{\"HorseList\":[" + string.Join(",", r) + "]}")) + "]";
    }
    void Send(int speed, int[][] ranks, int[][] times, int[][] skills = null)
    {
        // Defaults to one row of zero skills per rank row.
        skills = skills ?? ranks.Select(r => Row(0)).ToArray();
        track.ReceiveRaceData("{\"type\":1,\"msg\":\"ok\",\"data\":{\"RaceInfo\":{\"CameraSpeed\":" + speed + ",\"RaceInfo\":"
            + Rows(ranks) + ",\"PhaseInfo\":" + Rows(times) + ",\"SkillInfo\":" + Rows(skills) + "}}}");
    }

    HorseRacingHorseBehaviour H(int i) { return track.Horse[i].GetComponent<HorseRacingHorseBehaviour>(); }
    static int Shown(GameObject go) { return go.GetComponent<Image>().sprite.texture.width; }
    float X(int i) { return track.Horse[i].transform.position.x; }
    bool[] Speed() { return track.Horse.Select(h => h.transform.Find("Speed").gameObject.activeSelf).ToArray(); }

    [Fact]
    public void RaceFromJsonRunsEveryHorseToItsEndCallbackOnce()
    {
        Build();
        // Two 1000 ms phases at a camera speed of 1280.
        Send(1280, new[] { new[] { 3, 1, 5, 2, 4 }, new[] { 1, 2, 3, 4, 5 } }, new[] { Row(1000), Row(1000) });
        var frames = new List<int>();
        float[] last = Enumerable.Range(0, 5).Select(X).ToArray();
        for (int f = 0; f < 100; f++)
        {
            Host.Frame(Dt);
            frames.Add(Shown(track.Horse[0]));
            for (int i = 0; i < 5; i++)
            {
                // Update sees where the last frame's move left the horse; the finish is the screen's edge.
                Assert.Equal(last[i] >= Screen.width ? 1 : 0, ends[i]);
                last[i] = X(i);
            }
            if (f == 0) Assert.Equal(0.5f, H(0).audioSource.volume);
        }
        // Horse 0's run frames over the first six frames: 3, 4, then round again 1 to 4.
        Assert.Equal(new[] { 3, 4, 1, 2, 3, 4 }, frames.Take(6));
        Assert.All(ends, n => Assert.Equal(1, n));
        // Every horse's looping sound has stopped by the end.
        Assert.All(track.Horse, h => Assert.False(h.GetComponent<AudioSource>().isPlaying));
    }

    [Fact]
    public void EachPhaseMovesHorsesToRankTimesEachPosInThePhaseTime()
    {
        Build();
        // Phase 0: 1.5 s for horse 0 (a 1 s move), 2.5 s for the others (2 s moves); phase 1: 2.5 s.
        Send(100, new[] { new[] { 1, 2, 3, 4, 5 }, new[] { 5, 4, 3, 2, 1 }, Row(3) },
            new[] { new[] { 1500, 2500, 2500, 2500, 2500 }, Row(2500), Row(2500) });
        // At 1 s horse 0 has finished its 1 s move to rank 1, while horse 1 is halfway through its
        // 2 s move from −600 to 2 × EachPos.
        Host.Run(1, Dt);
        Assert.Equal(EachPos, X(0), 3);
        Assert.Equal((-600 + 2 * EachPos) / 2, X(1), 3);
        // At 1.375 s horse 0 still waits at rank 1.
        Host.Run(0.375f, Dt);
        Assert.Equal(EachPos, X(0), 3);
        Host.Run(1, Dt);
        // By 2.375 s horse 0 has started phase 1, and the others have reached their phase 0 ranks.
        Assert.True(X(0) > EachPos);
        for (int i = 1; i < 5; i++) Assert.Equal((i + 1) * EachPos, X(i), 3);
        Host.Run(1.5f, Dt);
        // Horse 0, a phase ahead, has reached rank 5; 0.625 s later it is moving toward its phase
        // 2 rank of 3.
        Assert.Equal(5 * EachPos, X(0), 3);
        Host.Run(0.625f, Dt);
        Assert.True(X(0) < 5 * EachPos);
        // The others have reached their phase 1 ranks.
        for (int i = 1; i < 5; i++) Assert.Equal((5 - i) * EachPos, X(i), 3);
    }

    [Fact]
    public void SkillInAPhaseShowsTheSpeedImage()
    {
        Build();
        // Skills 1 and 2 show the speed image, 0 and −1 hide it; the second row takes over after 1
        // s.
        Send(100, new[] { Row(1), Row(1) }, new[] { Row(1000), Row(1000) }, new[] { new[] { 1, 0, -1, 0, 2 }, new[] { 0, 1, 0, -1, 0 } });
        Assert.Equal(new[] { true, false, true, false, true }, Speed());
        Host.Run(1, Dt);
        Assert.Equal(new[] { false, true, false, true, false }, Speed());
    }

    [Fact]
    public void LinksRecycleThenTheEndPieceStopsTheTrackAndHandsItsSpeedToTheHorses()
    {
        Build();
        Send(1280, new[] { new[] { 1, 2, 3, 4, 5 } }, new[] { Row(1000) });
        // 160 a frame: a piece passes x = 0 every 8 frames; the end joins at stage TrackMaxStage - 3 = 3.
        Host.Run(5, Dt);
        // Five pieces have passed x = 0 by 5 s, naming the piece at the right end each time.
        Assert.Equal(new[] { "Link2", "Link0", "End", "Link2", "Link0" }, links);
        Host.Frame(Dt);
        float[] at = pieces.Select(p => p.transform.localPosition.x).ToArray();
        for (int i = 0; i < 5; i++) Assert.Equal((i + 1) * EachPos, X(i), 3);
        Host.Run(0.5f, Dt);
        // Once the end piece has stopped the track, the pieces no longer move.
        Assert.Equal(at, pieces.Select(p => p.transform.localPosition.x));
        // The horses carry on at the camera speed: 1280 × 0.5 = 640 in 0.5 s.
        for (int i = 0; i < 5; i++) Assert.Equal((i + 1) * EachPos + 1280 * 0.5f, X(i), 3);
    }

    [Fact]
    public void BothHorseInitFormsLoadTheirFrames()
    {
        Build(0);
        // Before any race data, horse 0 (bundle) shows frame 2 at 22 px and horse 1 (files) frame
        // 2 at 2 px.
        Assert.Equal(new[] { 22, 2 }, new[] { Shown(track.Horse[0]), Shown(track.Horse[1]) });
        Assert.Equal("Horse 0", H(0).nickNameText.text);
        Send(100, new[] { Row(1) }, new[] { Row(1000) });
        Host.Frame(Dt);
        // One race frame advances both run animations to frame 3 (23 and 3 px) and shows speed
        // frame 2 (12 px).
        Assert.Equal(new[] { 23, 3, 12, 12 }, new[] { Shown(track.Horse[0]), Shown(track.Horse[1]), Shown(H(0).speedImg), Shown(H(1).speedImg) });
    }
}
