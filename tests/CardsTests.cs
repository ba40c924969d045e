/*
 * Checks card components inside a SceneTest host: dealing cards to their places, turning card
 * faces, dragging cards between tagged frames, and the card guide's animation loop. Each test
 * builds its GameObjects directly, advances time with Host.Frame or Host.Run, then checks
 * positions, sprites and active flags. The dragging tests share the canvas and the hand frame
 * built in the constructor. Each CardDrag end callback appends to settled, so that list records
 * drops in the order they finished.
 */
using System.Collections.Generic;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CardsTests : SceneTest
{
    /// <summary>
    /// Builds a point on the z = 0 plane, the plane every position in these tests lies on.
    /// </summary>
    static Vector3 V(float x, float y) { return new Vector3(x, y, 0); }
    /// <summary>
    /// Allows a 0.001 difference so small float drift in tweened positions does not fail a test;
    /// the message shows both vectors.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

    /// <summary>
    /// The new card starts on its back sprite with CardType hidden, which Face reports as
    /// "backFalse".
    /// </summary>
    static CardClass NewCard(string name)
    {
        GameObject go = new GameObject(name, typeof(Image));
        CardClass card = go.AddComponent<CardClass>();
        card.CardF = Blank("front");
        card.CardB = Blank("back");
        card.image.sprite = card.CardB;
        card.CardType = new GameObject("Type");
        card.CardType.SetActive(false);
        return card;
    }

    /// <summary>
    /// Joins the sprite name and CardType's active flag, so a turned card reads "frontTrue".
    /// </summary>
    static string Face(CardClass c) { return c.image.sprite.name + c.CardType.activeSelf; }

    [Fact]
    public void SendCardDealsFiveCardsToTheirPlacesAndOneTurnsFront()
    {
        SendCard deal = new GameObject("Deal").AddComponent<SendCard>();
        for (int i = 0; i < 5; i++)
        {
            deal.Card[i] = NewCard("Card" + i).gameObject;
            deal.Pos[i] = new GameObject("Pos" + i);
            // The slots are 100 apart on y = 300, so card i belongs at (100 * i, 300).
            deal.Pos[i].transform.position = V(100 * i, 300);
        }
        // Cards arrive one after another: after 1.5 s the first is in place but the fifth is not,
        // and after 0.4 s more all five are.
        Host.Frame(1.5f);
        Near(V(0, 300), deal.Card[0].transform.position);
        Assert.NotEqual(V(400, 300), deal.Card[4].transform.position);
        Host.Frame(0.4f);
        for (int i = 0; i < 5; i++) Near(V(100 * i, 300), deal.Card[i].transform.position);

        CardClass card = deal.Card[2].GetComponent<CardClass>();
        card.ToFront();
        // Runs 0.5 s in 0.125 s steps; the turn ends on the front face with CardType shown and the
        // rotation back at identity.
        Host.Run(0.5f, 0.125f);
        Assert.Equal("frontTrue", Face(card));
        Assert.True(Quaternion.identity == card.transform.rotation);
    }

    [Fact]
    public void CardClassIgnoresFlipsWhileTurningAndSwapsFaceAtHalfTurn()
    {
        CardClass card = NewCard("Card");
        card.Flip();
        Host.Frame(0.125f);
        // Partway through the turn, at 45 degrees around y, the card still shows its back.
        Assert.Equal(45f, card.transform.rotation.eulerAngles.y, 2);
        Assert.Equal("backFalse", Face(card));
        // Flip and ToBack arrive while the card is turning and are ignored.
        card.Flip();
        card.ToBack();
        Host.Frame(0.125f);
        // By 0.25 s the card has passed its half turn and shows the front. Running 1 s more leaves
        // it there, which shows the two calls made mid-turn did nothing.
        Assert.Equal("frontTrue", Face(card));
        Host.Run(1f, 0.125f);
        Assert.Equal("frontTrue", Face(card));

        // ToBack is taken once the card is idle, and 0.25 s later the back shows again.
        card.ToBack();
        Host.Frame(0.25f);
        Assert.Equal("backFalse", Face(card));
    }

    [Fact]
    public void FlipTurnsToTheBackOnceAndCallsItsEndCallbackOnce()
    {
        Flip flip = new GameObject("Flip").AddComponent<Flip>();
        flip.ImgF = new GameObject("F", typeof(Image)).GetComponent<Image>();
        flip.ImgB = new GameObject("B", typeof(Image)).GetComponent<Image>();
        // Starts with the front image shown and the back image hidden.
        flip.ImgB.gameObject.SetActive(false);
        int ends = 0;
        // Counts end callbacks, so a second call would be seen.
        LuaFunction end = new LuaFunction(a => { ends++; });
        flip.DoFlip(end);
        Host.Frame(0.25f);
        Assert.False(flip.ImgF.gameObject.activeSelf);
        Assert.True(flip.ImgB.gameObject.activeSelf);
        // This second DoFlip comes mid-turn. After it, the back has local scale (1, -1, 1) and the
        // callback has run exactly once.
        flip.DoFlip(end);
        Host.Frame(0.25f);
        Near(new Vector3(1, -1, 1), flip.ImgB.transform.localScale);
        Assert.Equal(1, ends);
        // A DoFlip after the turn has ended neither turns again nor calls back.
        flip.DoFlip(end);
        Host.Run(1f, 0.25f);
        Assert.Equal(1, ends);
    }

    // ---- dragging ----
    readonly List<string> settled = new List<string>();
    /// <summary>
    /// Each test gets a new instance under xUnit, so canvas, hand and settled start fresh every
    /// time.
    /// </summary>
    readonly GameObject canvas, hand;

    public CardsTests()
    {
        canvas = new GameObject("Canvas");
        // The home frame, tagged HandFrame, sits at (100, 0).
        hand = Frame("Hand", "HandFrame", V(100, 0));
    }

    GameObject Frame(string name, string tag, Vector3 pos)
    {
        // The BoxCollider2D lets the frame be passed as the collider in the trigger messages that
        // Drop sends.
        GameObject go = new GameObject(name, typeof(BoxCollider2D)) { tag = tag };
        go.transform.SetParent(canvas.transform);
        go.transform.position = pos;
        return go;
    }

    /// <summary>Where a card lies: name>parent(position)(scale).</summary>
    static string At(Component c) { return c.name + ">" + c.transform.parent.name + c.transform.position + c.transform.localScale; }

    CardDrag Card(string name, GameObject frame, float scale)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(frame.transform, false);
        go.transform.localScale = Vector3.one * scale;
        CardDrag card = go.AddComponent<CardDrag>();
        card.canvas = canvas.transform;
        card.SelectionFrame = new GameObject("Sel");
        // Records the card's parent, position and scale when the drag end fires, not afterwards.
        card.CardDragEndCallFunc = new LuaFunction(a => settled.Add(At(card)));
        return card;
    }

    /// <summary>Drags the card, held 5,5 off its corner, to `to` over the frames entered (and left).</summary>
    static void Drop(CardDrag card, Vector3 to, GameObject enter = null, GameObject exit = null)
    {
        GameObject go = card.gameObject;
        // The pointer stays 5,5 off the card at both ends, so the drag delta equals to minus the
        // start position.
        Input.mousePosition = go.transform.position + V(5, 5);
        Host.BeginDrag(go, Input.mousePosition);
        Input.mousePosition = to + V(5, 5);
        Host.DragTo(go, Input.mousePosition, to - go.transform.position);
        if (enter) Host.SendPhysics(go, "OnTriggerEnter2D", enter.GetComponent<Collider2D>());
        if (exit) Host.SendPhysics(go, "OnTriggerExit2D", exit.GetComponent<Collider2D>());
        // While dragging, the selection frame is on and the card sits under Canvas at `to` with
        // scale 1.5, whatever its starting scale was.
        Assert.True(card.SelectionFrame.activeSelf);
        Assert.Equal("Canvas" + to + Vector3.one * 1.5f, At(card).Split('>')[1]);
        // One frame passes before EndDrag.
        Host.Frame();
        Host.EndDrag(go, Input.mousePosition);
        Assert.False(card.SelectionFrame.activeSelf);
    }

    [Fact]
    public void CardDraggedIntoAnEmptyFrameSettlesThereThenCallsBack()
    {
        CardDrag card = Card("A", hand, 1.5f);
        // (390, 190) lands beside the frame at (400, 200); the card snaps to the frame's position
        // at scale 1.
        Drop(card, V(390, 190), Frame("Empty", "CardFrame", V(400, 200)));
        Assert.Equal(new[] { "A>Empty" + V(400, 200) + Vector3.one }, settled);
    }

    [Fact]
    public void CardOnAnOccupiedFrameSwapsWithTheOccupant()
    {
        CardDrag a = Card("A", hand, 1.5f);
        GameObject full = Frame("Full", "CardFrame", V(400, 200));
        CardDrag b = Card("B", full, 1f);
        // A takes the occupied frame, and B moves to A's old place in the hand at the hand's scale
        // of 1.5.
        Drop(a, V(410, 210), full);
        Assert.Equal(new[] { "A>Full" + V(400, 200) + Vector3.one }, settled);
        Assert.Equal("B>Hand" + V(100, 0) + Vector3.one * 1.5f, At(b));
    }

    [Fact]
    public void CardDroppedElsewhereGoesHomeWithHandScaleOnlyInAHand()
    {
        CardDrag a = Card("A", hand, 1.5f);
        GameObject frame = Frame("Frame", "CardFrame", V(400, 200));
        CardDrag b = Card("B", frame, 1f);
        // A HandFrame other than A's own is not a target, so A goes home to Hand.
        Drop(a, V(600, 0), Frame("Hand2", "HandFrame", V(600, 0)));
        // Entering and then leaving the frame leaves no target, so A goes home again.
        Drop(a, V(400, 200), frame, frame);
        // B touches no frame and returns to its own frame, where the scale is 1; the 1.5 applies
        // only in a hand.
        Drop(b, V(250, 50));
        string home = "A>Hand" + V(100, 0) + Vector3.one * 1.5f;
        Assert.Equal(new[] { home, home, "B>Frame" + V(400, 200) + Vector3.one }, settled);
    }

    // ---- card guide ----
    [Fact]
    public void CardGuideLoopsIdlePressDragWithTheSliderFillingAndRelease()
    {
        NN_SliderAutoAddWithTime fill = new GameObject("Slider", typeof(Slider)).AddComponent<NN_SliderAutoAddWithTime>();
        fill.slider = fill.GetComponent<Slider>();
        fill.slider.maxValue = 100;
        NN_SetCardGuide guide = new GameObject("Guide", typeof(Image)).AddComponent<NN_SetCardGuide>();
        guide.HandFree = Blank("free");
        guide.HandHode = Blank("hold");
        guide.PosStart = new GameObject("Start");
        guide.PosEnd = new GameObject("End");
        guide.PosEnd.transform.position = V(300, 0);
        guide.GuideLine = new GameObject("Line");
        guide.sliderGuide = fill;
        List<string> seen = new List<string>();
        // Cumulative sample times are 0.25, 0.75, 1.75, 2.75, 3.0, 4.0 and 4.5 s.
        foreach (float t in new[] { 0.25f, 0.5f, 1f, 1f, 0.25f, 1f, 0.5f })
        {
            Host.Run(t, 0.25f);
            // Each sample holds the hand sprite, the line's visibility, the position and the
            // slider value rounded to a whole number.
            seen.Add(guide.GetComponent<Image>().sprite.name + guide.GuideLine.activeSelf + guide.transform.position + fill.slider.value.ToString("F0"));
        }
        string idle = "freeFalse" + V(0, 0) + "0", press = "holdTrue" + V(0, 0) + "0";
        // The loop goes idle, then press, then halfway at (150, 0) with the slider at 33, then
        // released at the end with 100. The line hides at 3.0 s and the cycle restarts idle at 4.0
        // s and pressed at 4.5 s.
        Assert.Equal(new[] { idle, press, "holdTrue" + V(150, 0) + "33", "freeTrue" + V(300, 0) + "100",
            "freeFalse" + V(300, 0) + "100", idle, press }, seen);
    }
}
