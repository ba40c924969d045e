/*
 * Makes an object follow the pointer while it is dragged, keeping the grab offset so the object
 * does not jump to the cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 处理拖拽
/// </summary>
public class GestureDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	//偏移
	private Vector3 setoff;
	private Vector3 originPos;
    private bool isDrag = false;
    // 开始拖拽
    public void OnBeginDrag (PointerEventData eventData)
	{
		//记录初始位置,和手指的偏移值
		originPos = transform.position;
		// Example: with the mouse at (100,100) and the object at (80,90), the offset is (20,10).
		// Moving the mouse to (150,120) puts the object at (130,110). Input.mousePosition is in
		// screen pixels and goes straight into transform.position.
		setoff = Input.mousePosition - originPos;
	}
	//拖拽ing
	public void OnDrag (PointerEventData eventData)
	{
        isDrag = true;
        if (eventData!=null)
        {
            transform.position = Input.mousePosition - setoff;
        }
		
	}
	// 结束拖拽
	public void OnEndDrag (PointerEventData eventData)
	{
    }
}
