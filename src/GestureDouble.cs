/*
 * Tells a single tap from a double tap on one UI element, using unscaled real time. A press that
 * comes within Interval of the previous press fires doubleClick at once. Any other press starts a
 * pending single click. Update fires that click once Interval has passed, as long as the pointer
 * is up and OnPointerUp did not cancel it for being held longer than clickTime.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
//监听双击和单击同一个按钮的方法GestureDouble脚本
public class GestureDouble : MonoBehaviour, IPointerDownHandler,IPointerUpHandler {

	float firstClicked = 0F;

	float secondClicked = 0F;

	// 设置 间隔时间 和 两次点击的间隔时间  clickTime < interval

	public float clickTime = 0.2F;

	public float Interval = 0.5F;

	float onceClickTime = -1;

    //双击事件
    [SerializeField]
	private UnityEvent doubleClick = new UnityEvent();
    //单击事件
    [SerializeField]
	private UnityEvent onceClick = new UnityEvent ();

    private bool isOnceClickEvent = false;

    //按钮是否按下状态
    bool isPress = false;
	
    //按钮按下事件
	public void OnPointerDown(PointerEventData eventData)
	{
        isOnceClickEvent = true;
        isPress = true;
		secondClicked = Time.realtimeSinceStartup;
        //两次点击时间 小于  间隔时间 判断为双击事件
        if (secondClicked - firstClicked < Interval)
        {
            isOnceClickEvent = false;
            firstClicked = 0;
            doubleClick.Invoke();
        }
        else //　记录第一次点击的时间
        {
            firstClicked = secondClicked;
        }
    }
    //有两种情况取消单击事件
    //1、距离上次点击事件大于点击间隔时间，判为单击事件
    //2、在这次点击过程中系统时间已经大于了两次点击之间的间隔时间
    public void OnPointerUp(PointerEventData eventData)
    {
        // A press held longer than clickTime from its start no longer counts as a click. For
        // example, pressing at 10.0 and releasing at 10.25 cancels it.
        if(Time.realtimeSinceStartup - firstClicked > clickTime)
        {
            isOnceClickEvent = false;
            firstClicked = 0;
        }
        //有抬起事件表示按钮没有按下
        isPress = false;
    }

	void Update ()
    {
        //如果时间大于两次点击的间隔， 而且firstClick 不为0（0代表发生双击事件了）
        if (Time.realtimeSinceStartup - firstClicked > Interval && firstClicked != 0 && !isPress && isOnceClickEvent)
        {
            isOnceClickEvent = false;
            firstClicked = 0;
            onceClick.Invoke();
        }
	}
}
