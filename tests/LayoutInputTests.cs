/*
 * Drives the layout and input components through the scene host and checks the sizes, positions,
 * texts and callbacks they produce. Each test builds its own GameObjects and sets its inputs
 * directly: text, slider values, the mouse, touches, the scroll axis or pointer events. It then
 * runs one or more frames, or a timed run, before comparing. Most expected values are Unity's
 * one-decimal ToString strings, so a size or position is checked to a tenth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EffectsTests;

public class LayoutInputTests : SceneTest
{
    /// <summary>
    /// Sets the size through sizeDelta and returns the cast transform; the cast throws if the
    /// object's transform is not a RectTransform.
    /// </summary>
    static RectTransform Rt(GameObject go, float w, float h) { RectTransform rt = (RectTransform)go.transform; rt.sizeDelta = new Vector2(w, h); return rt; }

    [Fact]
    public void TextFitterCapsWidthThenFollowsHeight()
    {
        GameObject go = new GameObject("Text", typeof(Text), typeof(ContentSizeFitter));
        Text t = go.GetComponent<Text>();
        t.fontSize = 10;
        t.text = "abcdefghijklmno\nb\nc";
        go.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        TextFitter f = go.AddComponent<TextFitter>();
        f.MaxWidth = 120; f.MinHeight = 20;
        RectTransform rt = (RectTransform)go.transform;
        // Several frames run before the check, so every component has done its per-frame work.
        Host.Frame(); Host.Frame(); Host.Frame();
        // The assertions imply each character is fontSize wide and each line fontSize tall. The
        // first line's 15 characters want 150, which MaxWidth caps at 120, and three lines give a
        // height of 30.
        Assert.Equal("(120.0, 30.0)", rt.sizeDelta.ToString());
        t.text = "ab";
        Host.Frame(); Host.Frame();
        // With two characters the width 20 is under the cap and shrinks back, and the height is
        // expected to fall to one line, 10.
        Assert.Equal("(20.0, 10.0)", rt.sizeDelta.ToString());
    }

    [Fact]
    public void TextFollowSliderShowsTheValue()
    {
        Slider s = new GameObject("Slider").AddComponent<Slider>();
        s.maxValue = 100; s.value = 50;
        GameObject go = new GameObject("Label", typeof(Text));
        TextFollowSlider f = go.AddComponent<TextFollowSlider>();
        // The label is expected as fStr, then the slider's value, then bStr.
        f.slider = s; f.fStr = "Vol "; f.bStr = "%";
        Host.Frame();
        Assert.Equal("Vol 50%", go.GetComponent<Text>().text);
        s.value = 75;
        // The new value is expected in the label only after a frame has run since the slider
        // moved.
        Host.Frame();
        Assert.Equal("Vol 75%", go.GetComponent<Text>().text);
    }

    [Fact]
    public void TextScrollMovesBySpeedPerSecond()
    {
        GameObject view = new GameObject("View", typeof(ScrollRect)), content = new GameObject("Content");
        content.transform.SetParent(view.transform, false);
        ScrollRect sr = view.GetComponent<ScrollRect>();
        // Content is 1100 wide inside the ScrollRect view; TextScroll goes on the view, not the
        // content.
        sr.content = Rt(content, 1100, 100);
        view.AddComponent<TextScroll>();
        // One simulated second in 0.25 s steps is expected to move the content 100 units to the
        // left, leaving y and z at zero.
        Host.Run(1, 0.25f);
        Assert.Equal("(-100.0, 0.0, 0.0)", content.transform.localPosition.ToString());
    }

    [Fact]
    public void InputFieldFlyShowsLiveTextWhileFocused()
    {
        InputField field = new GameObject("Field").AddComponent<InputField>();
        Text live = new GameObject("Live").AddComponent<Text>(), show = new GameObject("Show").AddComponent<Text>();
        GameObject img = new GameObject("Img");
        InputFieldFly f = new GameObject("Fly").AddComponent<InputFieldFly>();
        // The live text is both the field's textComponent and the fly's InputText, so the test can
        // see where the component puts it.
        f.InputField = field; f.InputText = field.textComponent = live; f.ShowText = show; f.InputImgGo = img;
        field.text = "hi";
        Host.Frame();
        // After the first frame the live text hangs under the field. While the field lacks focus,
        // both the live text and the image stay hidden and ShowText mirrors the field's text.
        Assert.Same(field.transform, live.transform.parent);
        Assert.False(live.gameObject.activeSelf || img.activeSelf);
        Assert.Equal("hi", show.text);
        // Focusing the field is expected to show the live text and the image on the next frame.
        field.isFocused = true;
        Host.Frame();
        Assert.True(live.gameObject.activeSelf && img.activeSelf);
    }

    [Fact]
    public void PolygonClickSetsTheAlphaThreshold()
    {
        GameObject go = new GameObject("Poly", typeof(Image));
        go.AddComponent<PolygonClick>();
        Host.Frame();
        // With a threshold of 0.1, pixels whose alpha is below it no longer take clicks.
        Assert.Equal(0.1f, go.GetComponent<Image>().alphaHitTestMinimumThreshold);
    }

    [Fact]
    public void ImageFitterKeepsAspectWithinMaxSize()
    {
        GameObject go = new GameObject("Img", typeof(Image));
        // The sprite is 400 by 200, an aspect of 2 to 1.
        go.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(400, 200), new Rect(0, 0, 400, 200), Vector2.zero);
        ImageFitter f = go.AddComponent<ImageFitter>();
        // Sets MaxSize, runs a frame and returns the resulting size; -1 on an axis leaves that
        // axis unlimited, as the first case shows.
        string Fit(float x, float y) { f.MaxSize = new Vector2(x, y); Host.Frame(); return ((RectTransform)go.transform).sizeDelta.ToString(); }
        Assert.Equal("(400.0, 200.0)", Fit(-1, -1));
        // A limit larger than the image leaves it at its own size, so the fitter is not expected
        // to enlarge it.
        Assert.Equal("(400.0, 200.0)", Fit(500, 300));
        // A width cap of 200 halves the image to 200 by 100; a height cap of 50 gives 100 by 50.
        Assert.Equal("(200.0, 100.0)", Fit(200, -1));
        Assert.Equal("(100.0, 50.0)", Fit(-1, 50));
        // With both limits set, 300 wide would need 150 high, over the limit of 100, so height
        // binds and gives 200 by 100.
        Assert.Equal("(200.0, 100.0)", Fit(300, 100));
    }

    [Fact]
    public void PosRangeKeepsTheRectInside()
    {
        GameObject range = new GameObject("Range"), item = new GameObject("Item");
        Rt(range, 800, 600);
        Rt(item, 200, 100);
        item.transform.SetParent(range.transform, false);
        item.AddComponent<PosRange>().rangeObj = range;
        // Sets the item's local position, runs a frame and reads the position back.
        string Put(float x, float y) { item.transform.localPosition = new Vector3(x, y, 0); Host.Frame(); return item.transform.localPosition.ToString(); }
        // Half sizes give the bounds: 400 - 100 = 300 across and 300 - 50 = 250 up or down, so
        // (500, -400) is pulled to (300, -250).
        Assert.Equal("(300.0, -250.0, 0.0)", Put(500, -400));
        Assert.Equal("(-300.0, 250.0, 0.0)", Put(-500, 400));
        Assert.Equal("(10.0, 20.0, 0.0)", Put(10, 20));
        Rt(item, 1000, 100);
        // At 1000 wide the lower x bound, -400 + 500 = 100, lies above the upper bound, 400 - 500
        // = -100, and the item is expected at the lower one.
        Assert.Equal("(100.0, 20.0, 0.0)", Put(10, 20));
    }

    [Fact]
    public void ReSetSizeWithGoAppliesMinBeforeMax()
    {
        GameObject fit = new GameObject("Fit"), go = new GameObject("Go");
        RectTransform fr = Rt(fit, 60, 120), rt = (RectTransform)go.transform;
        ReSetSizeWithGo r = go.AddComponent<ReSetSizeWithGo>();
        // Both axes follow fit, plus 5 on width and 20 on height: 60 + 5 = 65 and 120 + 20 = 140.
        r.SizeFitter = fit; r.HeightFitter = r.WidthFitter = true; r.HeightAdd = 20; r.WidthAdd = 5;
        Host.Frame();
        Assert.Equal("(65.0, 140.0)", rt.sizeDelta.ToString());
        r.MaxSize = new Vector2(-1, 100);
        // Width 65 rises to MinSize 80 and has no maximum (-1). Height 140 rises to 150, then
        // MaxSize cuts it to 100, so the maximum is applied last.
        r.MinSize = new Vector2(80, 150);
        Host.Frame();
        Assert.Equal("(80.0, 100.0)", rt.sizeDelta.ToString());
        r.MaxSize = new Vector2(70, -1);
        // Now width 100 + 5 = 105 passes 80 and is cut to 70, while height 10 + 20 = 30 rises to
        // 150 with no height maximum.
        fr.sizeDelta = new Vector2(100, 10);
        Host.Frame();
        Assert.Equal("(70.0, 150.0)", rt.sizeDelta.ToString());
    }

    [Fact]
    public void GestureDragAndScrollWheel()
    {
        GameObject go = At(0, 0);
        go.AddComponent<GestureDrag>();
        Input.mousePosition = new Vector3(10, 10, 0);
        Host.BeginDrag(go, new Vector2(10, 10));
        Input.mousePosition = new Vector3(60, 40, 0);
        // Dragging from (10, 10) to (60, 40), a delta of (50, 30), is expected to move the object
        // by that delta.
        Host.DragTo(go, new Vector2(60, 40), new Vector2(50, 30));
        Assert.Equal("(50.0, 30.0, 0.0)", P(go));

        go.AddComponent<MouseScrollWhell>();
        // Scroll input is fed through the Mouse ScrollWheel axis; after two frames at 1 the scale
        // is expected at 1.1.
        Input.axes["Mouse ScrollWheel"] = 1;
        Host.Frame(); Host.Frame();
        Assert.Equal("(1.1, 1.1, 1.1)", go.transform.localScale.ToString());
        Input.axes["Mouse ScrollWheel"] = -0.5f;
        Host.Frame();
        Assert.Equal("(1.0, 1.0, 1.0)", go.transform.localScale.ToString());
        // Fifteen steps of -1 are expected to leave the scale at 0.1, a lower limit it does not
        // pass.
        for (int i = 0; i < 15; i++) { Input.axes["Mouse ScrollWheel"] = -1; Host.Frame(); }
        Assert.Equal("(0.1, 0.1, 0.1)", go.transform.localScale.ToString());
    }

    [Fact]
    public void GestureEventClickHoldHoldUp()
    {
        GameObject go = new GameObject("Btn");
        GestureEvent g = GestureEvent.Get(go);
        var seen = new List<string>();
        g.onClick = o => seen.Add("click"); g.onHold = o => seen.Add("hold"); g.onHoldUp = o => seen.Add("holdup");
        // A click fires onClick at once; pressing down then starts a press that must be held
        // before onHold fires.
        Host.Click(go);
        Host.PointerDown(go);
        Host.Frame();
        Assert.Equal(new[] { "click" }, seen);
        // The test waits 750 ms of real time between frames before expecting onHold; releasing
        // afterwards gives onHoldUp.
        Thread.Sleep(750);
        Host.Frame(); Host.Frame();
        Host.PointerUp(go);
        Assert.Equal(new[] { "click", "hold", "holdup" }, seen);
    }

    [Fact]
    public void GestureDoubleTellsOneFromTwo()
    {
        GameObject go = new GameObject("Btn");
        GestureDouble d = go.AddComponent<GestureDouble>();
        string log = "";
        Ev(d, "onceClick").AddListener(() => log += "1");
        Ev(d, "doubleClick").AddListener(() => log += "2");
        // A one-second warm-up in 0.125 s steps comes before the first press.
        Host.Run(1, 0.125f);
        void Press() { Host.PointerDown(go); Host.PointerUp(go); }
        Press();
        // Nothing has fired 0.375 s after a single press, but the single click has by 0.75 s, so
        // the wait for a second press ends between those times.
        Host.Run(0.375f, 0.125f);
        Assert.Equal("", log);
        Host.Run(0.375f, 0.125f);
        Assert.Equal("1", log);
        Press();
        Host.Run(0.25f, 0.125f);
        // A second press 0.25 s after the first counts as a double click, and only 2 is added,
        // with no single click for either press.
        Press();
        Host.Run(1, 0.125f);
        Assert.Equal("12", log);
    }

    [Fact]
    public void GestureScaleStopsAtHalf()
    {
        GameObject go = At(0, 0);
        go.AddComponent<GestureScale>();
        // Builds a touch at (x, 0) in the given phase.
        Touch T(float x, TouchPhase p) { return new Touch { position = new Vector2(x, 0), phase = p }; }
        // Moves the second finger to x, runs a frame and reads the scale.
        string Second(float x) { Input.touches[1] = T(x, TouchPhase.Moved); Host.Frame(); return go.transform.localScale.ToString(); }
        Input.touches.Add(T(0, TouchPhase.Began));
        Host.Frame();
        Input.touches.Add(T(400, TouchPhase.Began));
        Host.Frame();
        // The fingers start 400 apart. The expected scales fit a change of 1 per 300 units of
        // finger distance: 400 to 700 gives 2.0, and 700 to 250 gives 0.5.
        Assert.Equal("(2.0, 2.0, 2.0)", Second(700));
        Assert.Equal("(0.5, 0.5, 0.5)", Second(250));
        // Closing to 200 would go under 0.5, so the scale stays there; opening to 260 then adds 60
        // / 300 = 0.2 to the held 0.5, giving 0.7.
        Assert.Equal("(0.5, 0.5, 0.5)", Second(200));
        Assert.Equal("(0.7, 0.7, 0.7)", Second(260));
    }

    [Fact]
    public void ClickPointCallsWhileHeld()
    {
        var calls = new List<object[]>();
        new GameObject("Area").AddComponent<ClickPoint>().ClickCallFunc = Rec(calls);
        Input.mousePosition = new Vector3(5, 6, 0);
        // With the button up, this frame reports nothing.
        Host.Frame();
        Input.mouseButtons[0] = true;
        Host.Frame(); Host.Frame();
        Input.mouseButtons[0] = false;
        Host.Frame();
        // Each of the two held frames is expected to pass the mouse position once; the frame after
        // release passes nothing.
        Assert.Equal(new[] { "(5.0, 6.0, 0.0)", "(5.0, 6.0, 0.0)" }, calls.Select(c => c.Single().ToString()));
    }

    [Fact]
    public void ClickPolygonNamesTheDiamond()
    {
        const float scale = 2;
        new GameObject("Camera", typeof(Camera));
        var calls = new List<object[]>();
        // An overlay canvas at the screen's centre, scaled by its canvas scaler.
        GameObject canvas = new GameObject("Canvas");
        canvas.transform.position = new Vector3(640, 360, 0);
        canvas.transform.localScale = new Vector3(scale, scale, 1);
        GameObject board = new GameObject("Board");
        board.transform.SetParent(canvas.transform, false);
        board.AddComponent<ClickPolygon>().ClickCallFunc = Rec(calls);
        for (int i = 0; i < 9; i++)
        {
            GameObject land = new GameObject("Land" + i, typeof(Image));
            land.transform.SetParent(board.transform, false);
            Rt(land, 100, 50);
            // Places nine 100 by 50 diamonds in a three-by-three diamond grid: Land0 at (0, 0),
            // Land1 at (50, -25), Land3 at (-50, -25) and Land4 at (0, -50).
            land.transform.localPosition = new Vector3((i % 3 - i / 3) * 50, -(i % 3 + i / 3) * 25, 0);
        }
        Host.Frame();
        // Each local point becomes a screen point by doubling it for the canvas scale and adding
        // the canvas centre.
        foreach (Vector2 p in new[] { new Vector2(0, -50), new Vector2(50, -25), new Vector2(25, -12.5f), new Vector2(40, 20), new Vector2(1000, 1000) })
            Host.Click(board, new Vector2(640, 360) + p * scale);
        // (0, -50) is Land4's centre and (50, -25) is Land1's. (25, -12.5) sits on the edge Land0
        // and Land1 share and is expected to name Land0. (40, 20) and (1000, 1000) lie in no
        // diamond and add no call.
        Assert.Equal(new[] { "BtnRange4", "BtnRange1", "BtnRange0" }, calls.Select(c => (string)c.Single()));
    }

    [Fact]
    public void FoolDefenseProgramPassesTimeNameAndPosition()
    {
        new GameObject("Camera", typeof(Camera));
        var calls = new List<object[]>();
        API.FoolDefenseProgramCall = Rec(calls);
        GameObject btn = new GameObject("Btn");
        btn.AddComponent<FoolDefenseProgram>().BtnName = "Inspector";
        Host.Frame();
        // FileTime counts 100 ns ticks, so dividing by 1,000,000 gives tenths of a second; the
        // reported time must fall between the readings taken before and after the click.
        long before = DateTime.UtcNow.ToFileTime() / 1000000;
        Host.Click(btn, new Vector2(12, 34));
        long after = DateTime.UtcNow.ToFileTime() / 1000000;
        object[] c = Assert.Single(calls);
        Assert.InRange(long.Parse((string)c[0]), before, after);
        // The second argument is expected to be this fixed string, and the third the screen
        // position of the click.
        Assert.Equal("未知", c[1]);
        Assert.Equal(new Vector2(12, 34), c[2]);
    }
}
