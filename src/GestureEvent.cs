/*
 * Turns pointer events on a UI object into three callbacks. onClick fires for a short press,
 * onHold fires once when a press has lasted more than intervalTime seconds, and onHoldUp fires on
 * release after such a long press. Down and up set and clear isDown, enter and exit track isEnter,
 * and Update polls the elapsed time to fire onHold. Callbacks fire only while the pointer is over
 * the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// Marks the class for SLua binding so Lua code can use it.
/// </summary>
[SLua.CustomLuaClass]
public class GestureEvent : MonoBehaviour,
 IEventSystemHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler {
    /// <summary>
    /// The on click.
    /// </summary>
    public VoidDelegate onClick;
    /// <summary>
    /// The on hold event.
    /// </summary>
    public VoidDelegate onHold;
    /// <summary>
    /// The on hold up event.
    /// </summary>
    public VoidDelegate onHoldUp;

    /// <summary>
    /// The down time.
    /// </summary>
    private long downTime;

    /// <summary>
    /// Is pointer enter.
    /// </summary>
    private bool isEnter = false;
    /// <summary>
    /// Is pointer press.
    /// </summary>
    private bool isDown = false;

    /// <summary>
    /// Is event hold.
    /// </summary>
    private bool isHold = false;

    public delegate void VoidDelegate(GameObject go);

    /// <summary>
    /// Deleagte BaseEventData transfer.
    /// </summary>
    public delegate void BaseEventDelegate(BaseEventData eventData);

    /// <summary>
    /// Returns the object's existing GestureEvent or adds one. Callers assign onClick with =, so
    /// each assignment replaces any handler set earlier instead of adding to it.
    /// </summary>
    public static GestureEvent Get(GameObject go)
    {
        GestureEvent listen = go.GetComponent<GestureEvent>();
        if (listen == null)
        {
            listen = go.AddComponent<GestureEvent>();
        }
        return listen;
    }
    //长按间隔
    private float intervalTime = 0.7f;
    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        isHold = false;
        // ToFileTime counts in 100-nanosecond units, the same unit as TimeSpan ticks. Differences
        // can therefore be compared directly with intervalTime * TicksPerSecond, which is
        // 7,000,000 for 0.7 s.
        downTime = System.DateTime.UtcNow.ToFileTime();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isEnter = false;
    }

    void Update()
    {
        if (isEnter && isDown && !isHold)
        {
            if (System.DateTime.UtcNow.ToFileTime() - downTime > intervalTime * System.TimeSpan.TicksPerSecond)
            {
                // isHold keeps onHold from firing again on later frames of the same press;
                // OnPointerDown clears it.
                isHold = true;
                if (onHold != null)
                {
                    onHold(gameObject);
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("OnPointerUp");
        // A release counts only if the pointer is still over the object; a release after the
        // pointer has left fires nothing.
        if (isEnter && isDown)
        {
            isDown = false;
            if (System.DateTime.UtcNow.ToFileTime() - downTime > intervalTime * System.TimeSpan.TicksPerSecond)
            {
                if (onHoldUp != null)
                {
                    onHoldUp(gameObject);
                }
            }
            else
            {
                if (onClick != null)
                {
                    onClick(gameObject);
                }
            }
        }
    }
}
