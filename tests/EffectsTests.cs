/*
 * Checks the animation and tween components frame by frame through Host.Frame and Host.Run,
 * comparing positions and scales as one-decimal Vector3 strings and colours with tolerances.
 * Helpers build Image objects at a position, record Lua callback arguments, and read private
 * serialized UnityEvents by reflection. TweenManager tests must call Tweens first so that
 * API.tweenMgr exists; time is mostly stepped in 0.25 s frames so that halfway points fall on
 * whole frames.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using SLua;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : SceneTest
{
    /// <summary>A Lua callback that records each call's arguments.</summary>
    internal static LuaFunction Rec(List<object[]> calls) { return new LuaFunction(a => calls.Add(a)); }
    /// <summary>A private [SerializeField] event, as the Inspector wires it.</summary>
    internal static UnityEvent Ev(object o, string field) { return (UnityEvent)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }
    /// <summary>
    /// The Image gives tweens a colour and material to change.
    /// </summary>
    internal static GameObject At(float x, float y) { GameObject go = new GameObject("Go", typeof(Image)); go.transform.position = new Vector3(x, y, 0); return go; }
    /// <summary>
    /// Vector3.ToString rounds to one decimal, so comparing these strings absorbs small tween
    /// error.
    /// </summary>
    internal static string P(GameObject go) { return go.transform.position.ToString(); }
    /// <summary>TweenManager started by the host, as the Lua side finds it (API.tweenMgr).</summary>
    static void Tweens() { new GameObject("Tweens").AddComponent<TweenManager>(); Host.Frame(0.25f); }

    [Fact]
    public void AutoImgAnimationPlaysLoopTimePlusOnePassesThenHides()
    {
        GameObject go = new GameObject("Anim", typeof(Image));
        AutoImgAnimation anim = go.AddComponent<AutoImgAnimation>();
        anim.sprite = new[] { Blank("a"), Blank("b"), Blank("c") };
        anim.EachDeltaTime = 0.1f;
        // Three sprites at 0.1 s each with loopTime 1: six 0.1 s frames show a, b, c twice, and
        // the object is inactive after the sixth.
        anim.loopTime = 1;
        anim.setVisableWhenEnd = true;

        List<string> shown = new List<string>();
        for (int i = 0; i < 6; i++)
        {
            // The object stays active through every frame until the last pass ends.
            Assert.True(go.activeSelf);
            Host.Frame(0.1f);
            shown.Add(go.GetComponent<Image>().sprite.name);
        }
        Assert.Equal(new[] { "a", "b", "c", "a", "b", "c" }, shown);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void TweenManagerMovesReachTargetsAndCallFunOnce()
    {
        Tweens();
        var calls = new List<object[]>();
        GameObject a = At(0, 0), b = At(1, 2), c = At(0, 1), d = At(0, 0), e = At(0, 0), f = At(0, 0);
        // Every tween lasts 1 s; at 0.5 s the linear move of 10 has covered 5.
        API.tweenMgr.MoveTo(a, new Vector3(10, 0, 0), 1, Rec(calls));
        API.tweenMgr.MoveBy(b, new Vector3(0, 3, 0), 1, Rec(calls));
        API.tweenMgr.MoveByWithMoveType(c, new Vector3(4, 0, 0), 1, 3, Rec(calls));
        API.tweenMgr.MoveToWithMoveType(d, new Vector3(0, 8, 0), 1, 5, Rec(calls));
        API.tweenMgr.Scale(e, new Vector3(2, 2, 2), 1, Rec(calls));
        API.tweenMgr.MoveByWithMoveType(f, new Vector3(10, 0, 0), 1, 2, null);
        Host.Run(0.5f, 0.25f);
        Assert.Equal("(5.0, 0.0, 0.0)", P(a));
        // InSine at half time covers 1 − cos(π/4) ≈ 0.293 of the way, so 10 × 0.293 rounds to 2.9.
        Assert.Equal("(2.9, 0.0, 0.0)", P(f)); // type 2 is InSine, not linear
        Assert.Empty(calls);
        Host.Run(2, 0.25f);
        Assert.Equal("(10.0, 0.0, 0.0)", P(a));
        // The By variants are relative: b moves from (1, 2) up by 3, and c from (0, 1) right by 4.
        Assert.Equal("(1.0, 5.0, 0.0)", P(b));
        Assert.Equal("(4.0, 1.0, 0.0)", P(c));
        Assert.Equal("(0.0, 8.0, 0.0)", P(d));
        Assert.Equal("(2.0, 2.0, 2.0)", e.transform.localScale.ToString());
        // f has no callback, so the other five tweens make five calls.
        Assert.Equal(5, calls.Count);
        // MoveTo and MoveBy pass the moved object; the third call has no arguments and the
        // fourth's first argument is null.
        Assert.Equal(new object[] { a, b, null, null }, calls.Take(4).Select(x => x.FirstOrDefault()));
        Assert.Empty(calls[2]);
        // Scale passes its Tweener.
        Assert.IsAssignableFrom<Tweener>(calls[4].Single());
    }

    [Fact]
    public void TweenManagerEndlessLoopsNeverCallFun()
    {
        Tweens();
        var calls = new List<object[]>();
        GameObject a = At(0, 0), b = At(0, 0), c = At(1, 0), s = At(0, 0), once = At(0, 0);
        API.tweenMgr.MoveToWithLoop(a, new Vector3(10, 0, 0), 1, 0);
        API.tweenMgr.MoveToWithLoop(b, new Vector3(10, 0, 0), 1, 1);
        API.tweenMgr.MoveByWithLoop(c, new Vector3(2, 0, 0), 1, 2);
        API.tweenMgr.ScaleWithLoop(s, new Vector3(3, 3, 3), 1, 1, Rec(calls));
        API.tweenMgr.ScaleWithLoop(once, new Vector3(3, 3, 3), 1, 4, Rec(calls));
        Host.Run(1.75f, 0.25f);
        // At 1.75 s, a has restarted from 0 and is at 7.5, b is on its way back from 10 to 2.5,
        // and c went on from where its first pass ended: 1 + 2 + 1.5 = 4.5.
        Assert.Equal("(7.5, 0.0, 0.0)", P(a));
        Assert.Equal("(2.5, 0.0, 0.0)", P(b));
        Assert.Equal("(4.5, 0.0, 0.0)", P(c));
        // s is on its way back from 3 toward 1: 3 − 0.75 × 2 = 1.5; once has finished at 3.
        Assert.Equal("(1.5, 1.5, 1.5)", s.transform.localScale.ToString());
        Assert.Equal("(3.0, 3.0, 3.0)", once.transform.localScale.ToString());
        Host.Run(5, 0.25f);
        // Only the ScaleWithLoop given 4 completes, calling back once with its Tweener; the
        // looping tweens never call back.
        Assert.IsAssignableFrom<Tweener>(Assert.Single(calls).Single());
    }

    [Fact]
    public void FadeWithCallHidesAfterItsCallback()
    {
        Tweens();
        GameObject go = At(0, 0), other = At(0, 0);
        var seen = new List<bool>();
        // The callback records whether the object was still active when it ran.
        API.tweenMgr.FadeWithCall(go, 0.2f, 1, new LuaFunction(a => seen.Add(((GameObject)a[0]).activeSelf)));
        Material m = go.GetComponent<Image>().material;
        Host.Run(0.5f, 0.25f);
        Assert.InRange(m.color.a, 0.21f, 0.99f);
        // The second image's material stays white, so the fade changes only the faded image's
        // material.
        Assert.Equal(Color.white, other.GetComponent<Image>().material.color);
        Assert.True(go.activeSelf);
        Host.Run(1, 0.25f);
        // The callback ran once while the object was active; the object is hidden afterwards and
        // its material colour is back to white.
        Assert.Equal(new[] { true }, seen);
        Assert.False(go.activeSelf);
        Assert.Equal(Color.white, m.color);
    }

    [Fact]
    public void LocalJumpEndsAtItsLocalTarget()
    {
        Tweens();
        GameObject parent = At(100, 0), go = At(0, 0);
        go.transform.SetParent(parent.transform, false);
        var calls = new List<object[]>();
        API.tweenMgr.LocalJump(go, new Vector3(10, 0, 0), 5, 1, 1, false, Rec(calls));
        Host.Run(0.5f, 0.25f);
        // At 0.5 s, x is halfway to 10 and y is at the jump height of 5.
        Assert.Equal("(5.0, 5.0, 0.0)", go.transform.localPosition.ToString());
        Host.Run(1, 0.25f);
        // The world position is the parent's 100 plus the local target of 10.
        Assert.Equal("(110.0, 0.0, 0.0)", P(go));
        Assert.Equal(new object[] { go }, Assert.Single(calls));
    }

    [Fact]
    public void DoTweenMoveByMovesFromItsStart()
    {
        GameObject once = At(500, 0), loop = At(0, 0);
        DoTween_MoveBy m = once.AddComponent<DoTween_MoveBy>(), l = loop.AddComponent<DoTween_MoveBy>();
        l.type = 2; l.time = 1; l.movePos = new Vector3(0, 10, 0);
        int done = 0;
        Ev(m, "CompleteEvent").AddListener(() => done++);
        Ev(l, "CompleteEvent").AddListener(() => done += 100);
        Host.Run(1.5f, 0.25f);
        // Using the component's own settings, once moves from 500 toward 200, reaching 350 at 1.5
        // s.
        Assert.Equal("(350.0, 0.0, 0.0)", P(once));
        // With type 2, loop is back at 5 at 1.5 s after reaching 10 at 1 s.
        Assert.Equal("(0.0, 5.0, 0.0)", P(loop));
        Host.Run(4, 0.25f);
        Assert.Equal("(200.0, 0.0, 0.0)", P(once));
        // Only the one-shot move fires its event; done would reach 101 if the looping one fired
        // too.
        Assert.Equal(1, done);
    }

    [Fact]
    public void DoubleClickScaleZoomsInThenBack()
    {
        GameObject go = At(30, 40);
        DoubleClickScale z = go.AddComponent<DoubleClickScale>();
        z.DoubleScale();
        // The first call snaps the object to local position zero before zooming.
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        Host.Run(0.25f, 0.25f);
        Assert.Equal("(3.0, 3.0, 3.0)", go.transform.localScale.ToString());
        z.DoubleScale();
        Host.Run(0.25f, 0.25f);
        // The second call scales back from 3 to 1 in 0.25 s.
        Assert.Equal("(1.0, 1.0, 1.0)", go.transform.localScale.ToString());
    }

    [Fact]
    public void ImageSeaWaveLoops()
    {
        GameObject go = At(0, 0);
        ImageSeaWave w = go.AddComponent<ImageSeaWave>();
        w.time = 2; w.movePos = new Vector3(-100, 0, 0); w.fade = new Color(1, 1, 1, 0);
        Image img = go.GetComponent<Image>();
        Host.Run(1, 0.25f);
        // After 1 s of the 2 s pass, x is at −100 × 1/2 = −50.
        Assert.Equal("(-50.0, 0.0, 0.0)", P(go));
        Assert.Equal("(0.9, 0.9, 0.9)", go.transform.localScale.ToString());
        Assert.Equal(0f, img.color.a, 3);
        Host.Run(1.5f, 0.25f);
        // At 2.5 s the second pass is 0.5 s in: −100 × 0.5 / 2 = −25.
        Assert.Equal("(-25.0, 0.0, 0.0)", P(go));
        Assert.Equal(0.5f, img.color.a, 3);
    }

    [Fact]
    public void RedBagShakeShakesThenRests()
    {
        GameObject go = At(0, 0);
        go.AddComponent<RedBagShake>();
        // Runs 0.05 s frames and returns the largest rotation away from identity seen during them.
        float Max(float seconds) { float m = 0; for (int i = 0; i < seconds * 20; i++) { Host.Frame(0.05f); m = Mathf.Max(m, Quaternion.Angle(go.transform.rotation, Quaternion.identity)); } return m; }
        // The shake runs during the first 0.9 s, rests for a full second after a 0.1 s gap, then
        // shakes again.
        Assert.True(Max(0.9f) > 1);
        Max(0.1f);
        Assert.Equal(0f, Max(1), 3);
        Assert.True(Max(0.9f) > 1);
    }

    [Fact]
    public void HWImgRollTurnsEachFrame()
    {
        GameObject go = At(0, 0);
        go.AddComponent<HWImgRoll>();
        for (int i = 0; i < 10; i++) Host.Frame();
        // Ten frames leave z at 350, ten degrees short of a full turn.
        Assert.Equal(350f, go.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void JumpNumberCountsPausesAndIgnoresBadCalls()
    {
        GameObject go = new GameObject("Num", typeof(Text));
        Text text = go.GetComponent<Text>();
        JumpNumber j = go.AddComponent<JumpNumber>();
        var calls = new List<object[]>();
        j.SetBeforeNumStr("x");
        j.SetAfterNumStr(" gold");
        j.SetNumber(100, 1, Rec(calls));
        // The prefix and suffix wrap the number, which starts from 0.
        Assert.Equal("x0 gold", text.text);
        Host.Frame(0.25f);
        // A zero target and a zero duration are both ignored; the first jump goes on to 50 after
        // two 0.25 s frames.
        j.SetNumber(0, 1, null);
        j.SetNumber(50, 0, null);
        Host.Frame(0.25f);
        Assert.Equal("x50 gold", text.text);
        j.PauseJump();
        // While paused the text stays at 50 however much time passes.
        Host.Run(1, 0.25f);
        Assert.Equal("x50 gold", text.text);
        j.ResumeJump();
        Host.Run(1, 0.25f);
        Assert.Equal("x100 gold", text.text);
        // One callback per 0.25 s step of the 1 s jump, with the value and whether it has
        // finished.
        Assert.Equal(new[] { "25False", "50False", "75False", "100True" }, calls.Select(c => "" + c[0] + c[1]));
        j.SetNumberWithCurrentNumber(100, 300, 1, null);
        Assert.Equal("x100 gold", text.text);
        // From 100 to 300 in 1 s, one 0.25 s frame gives 100 + 200 × 0.25 = 150.
        Host.Frame(0.25f);
        Assert.Equal("x150 gold", text.text);
    }

    [Fact]
    public void ImageBreathBreathesWhileOpen()
    {
        GameObject go = At(0, 0);
        Image img = go.GetComponent<Image>();
        img.color = Color.red;
        ImageBreath b = go.AddComponent<ImageBreath>();
        b.endAlpha = 0.5f;
        Host.Frame();
        // The first frame applies endAlpha and keeps the red.
        Assert.Equal(new Color(1, 0, 0, 0.5f), img.color);
        b.StartBreath();
        var alphas = new List<float>();
        // Breathing changes only alpha, never the colour channels.
        for (int i = 0; i < 40; i++) { Host.Frame(); alphas.Add(img.color.a); Assert.Equal(Color.red, new Color(img.color.r, img.color.g, img.color.b)); }
        Assert.InRange(alphas.Min(), 0.05f - 1e-4f, 0.1f);
        Assert.InRange(alphas.Skip(20).Max(), 0.9f, 0.95f + 1e-4f);
        b.StopBreath();
        Host.Frame();
        // Stopping restores endAlpha.
        Assert.Equal(0.5f, img.color.a);
    }

    [Fact]
    public void ImageColorSetPicksByIndex()
    {
        GameObject go = At(0, 0);
        ImageColorSet s = go.AddComponent<ImageColorSet>();
        s.color = new[] { Color.red, Color.green };
        // The index picks from the color array.
        s.ColorSet(1);
        Assert.Equal(Color.green, go.GetComponent<Image>().color);
    }
}
