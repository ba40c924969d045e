/*
 * Extends ScrollRect for pull-to-refresh. During a drag it reports through pullCallback whether
 * content sits below -90, and on the first crossing it latches isNeedUpdate so later moves are
 * ignored. Ending the drag hides the tip and fires refreshCallback only if the threshold was
 * crossed.
 */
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

    public Callback<bool> pullCallback;
    public Callback refreshCallback;
    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(ScrollValueChanged);
    }

    bool isNeedUpdate = false;

    private void ScrollValueChanged(Vector2 vector)
    {
        if (isDrag == false)
            return;
        if (isNeedUpdate)
            return;

        // -90 is in content's local units, so it takes a downward pull of about 90 units past the
        // rest position.
        if (content.localPosition.y < -90)
        {
           pullCallback(true);
            isNeedUpdate = true;
        }
        else
        {
            pullCallback(false);
        }
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        isDrag = true;
        // This is cleared at each drag start so an earlier pull cannot trigger a refresh.
        isNeedUpdate = false;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // pullCallback and refreshCallback are called without null checks.
        pullCallback(false);
        isDrag = false;
        if (isNeedUpdate)
        {
            refreshCallback();
        }
    }
}
