/*
 * Each frame, resizes this RectTransform to follow SizeFitter's rect. A followed axis copies the
 * other object's size plus a fixed addend; an unfollowed axis keeps its current size. Both axes
 * are then clamped to MinSize and MaxSize.
 */
using UnityEngine;

public class ReSetSizeWithGo : MonoBehaviour
{
    /// <summary>
    /// 这个要改变的物体
    /// </summary>
    public GameObject SizeFitter;
    /// <summary>
    /// 是否改变它的Height;
    /// </summary>
    public bool HeightFitter;

    /// <summary>
    /// 是否改变它的Width;
    /// </summary>
    public bool WidthFitter;
    /// <summary>
    /// Height的增加量
    /// </summary>
    public float HeightAdd;
    /// <summary>
    /// Width的增加量
    /// </summary>
    public float WidthAdd;

    /// <summary>
    /// A component of -1 turns that bound off; any other value, 0 included, is applied.
    /// </summary>
    public Vector2 MinSize = new Vector2(-1, -1);
    public Vector2 MaxSize = new Vector2(-1,-1);
    void Update()
    {
        if (SizeFitter == null)
            return;
        Vector2 Size = new Vector2(GetComponent<RectTransform>().rect.width,GetComponent<RectTransform>().rect.height);
        if(HeightFitter)
        {
            Size.y = SizeFitter.GetComponent<RectTransform>().rect.height + HeightAdd;
        }
        if (WidthFitter)
        {
            Size.x = SizeFitter.GetComponent<RectTransform>().rect.width + WidthAdd;
        }
        // Example: a followed height of 300 with HeightAdd 20 gives 320, and a MaxSize.y of 250
        // cuts it to 250.
        if (Size.y < MinSize.y && MinSize.y != -1)
            Size.y = MinSize.y;
        if (Size.y > MaxSize.y && MaxSize.y != -1)
            Size.y = MaxSize.y;

        if (Size.x < MinSize.x && MinSize.x != -1)
            Size.x = MinSize.x;
        if (Size.x > MaxSize.x && MaxSize.x != -1)
            Size.x = MaxSize.x;

        // sizeDelta equals the rect size only when the anchors coincide; with stretched anchors it
        // is added to the anchored area.
        this.GetComponent<RectTransform>().sizeDelta = Size;
    }
}
