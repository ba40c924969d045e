using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using UnityEngine.EventSystems;

/// <summary>
/// 下拉超过阈值并结束拖拽时触发刷新回调的 ScrollRect
/// </summary>
public class ScrollViewDragEnd : ScrollRect
{

    bool isDrag = false;

    public Callback<bool> callback1;
    public Callback callback2;
    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(ScrollValueChanged);
    }

    bool isNeedUpdate = false;

    private void ScrollValueChanged(Vector2 vector)
    {
        // Movement from inertia after release is ignored.
        if (isDrag == false)
            return;
        if (isNeedUpdate)
            return;

        // Once the content has been pulled below -90, this latches until the next drag begins. The
        // tip stays shown and a refresh follows on release.
        if (content.localPosition.y < -90)
        {
           callback1(true);
            isNeedUpdate = true;
        }
        else
        {
            callback1(false);
        }
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        isDrag = true;
        isNeedUpdate = false;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // callback1 and callback2 are called without null checks.
        callback1(false);
        isDrag = false;
        if (isNeedUpdate)
        {
            callback2();
        }
    }
}
