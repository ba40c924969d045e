/*
 * Handles dragging and dropping a UI card between card slots. OnBeginDrag enlarges the card, saves
 * its parent and position, and moves it under canvas so it draws above the others. While the card
 * moves, trigger callbacks keep the last CardFrame or HandFrame it overlaps in lastColliderGo.
 * OnEndDrag then places the card. Dropping on an empty CardFrame puts the card there, and dropping
 * on an occupied one swaps the two cards. Any other outcome returns it to its start. The Lua
 * callback runs after every drag.
 */
using SLua;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class CardDrag : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform canvas;

    public GameObject SelectionFrame;
    public int CardNum;
    public string CardKind;
    public int CardIdx;
    public LuaFunction CardDragEndCallFunc;
    private Vector3 originPos;
    private Transform originParent;
    private Vector3 setoff;
    public GameObject lastColliderGo;
    public bool dragScale=true;
    private Vector3 startScaleSize = new Vector3(1f, 1f, 1f);
    private Vector3 DragScaleSize = new Vector3(1.5f,1.5f,1.5f);

    public void OnBeginDrag(PointerEventData eventData)
    {
        SelectionFrame.SetActive(true);
        //放大物体
        DragScale(DragScaleSize);
        //置底物体
        transform.SetAsLastSibling();

        //把被拖物体坐标赋给缓存
        originPos = transform.position;
        //把被拖物体的父物体赋给缓存
        originParent = transform.parent;

        // The offset between the pointer and the card keeps the card from jumping to the pointer.
        // With the card at (100,100) and the press at (110,120), the card follows at pointer minus
        // (10,20).
        setoff = Input.mousePosition - originPos;
        //脱离父物体
        transform.SetParent(canvas);
        // Clearing here means only frames touched during this drag count.
        lastColliderGo = null;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            //将物体坐标设为鼠标坐标
            transform.position = Input.mousePosition - setoff;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        //缩小物体
        DragScale(startScaleSize);
        SelectionFrame.SetActive(false);
        if (lastColliderGo == null)
        {
            //没有拖到可容器中，将本物体返回原父物体
            transform.SetParent(originParent);
            //没有拖到可容器中，将本物体返回原坐标
            transform.position = originPos;
            // Cards that came from a HandFrame go back to the enlarged size, so cards resting in
            // the hand stay 1.5x.
            if (originParent.tag == "HandFrame")
            {
                DragScale(DragScaleSize);
            }
        }
        else
        {
            // A HandFrame as the last overlap falls to the else branch, so the card returns to its
            // start instead of entering the hand.
            if (lastColliderGo.tag == "CardFrame")
            {
                if (lastColliderGo.transform.childCount == 0)
                {
                    //目标容器下没有卡牌 
                    SetParentAndPosition(transform, lastColliderGo.transform, lastColliderGo.transform.position);
                }
                else
                {
                    //若从手牌拖出，目标容器下卡牌变大
                    if (originParent.tag == "HandFrame")
                    {
                        // The card leaving the slot takes the dragged card's old place, so when
                        // that place is a HandFrame it gets the hand size.
                        lastColliderGo.transform.GetChild(0).localScale = DragScaleSize;
                    }

                    //目标容器下有卡牌  移动该卡牌到拖动物体父ScrollView中，被拖动物体到目标容器中
                    SetParentAndPosition(lastColliderGo.transform.GetChild(0), originParent.transform, originPos);
                    SetParentAndPosition(transform, lastColliderGo.transform, lastColliderGo.transform.position);
                }
            }
            else
            {
                //拖到不可容器中，将本物体返回原坐标
                transform.SetParent(originParent);
                transform.position = originPos;
                if (originParent.tag == "HandFrame")
                {
                    DragScale(DragScaleSize);
                }
            }
        }
        lastColliderGo = null;
        
        if (CardDragEndCallFunc != null)
        {
            CardDragEndCallFunc.call();
        }
    }


    private void OnTriggerEnter2D(Collider2D colliderInfo)
    {
        if (colliderInfo.transform.gameObject.tag == "CardFrame" || colliderInfo.transform.gameObject.tag == "HandFrame")
        {
            lastColliderGo = colliderInfo.transform.gameObject;
        }
    }
    /// <summary>
    /// Stay sets the frame again on every physics step, so after the card leaves one of two
    /// overlapping frames it still reports the other.
    /// </summary>
    private void OnTriggerStay2D(Collider2D colliderInfo)
    {
        if (colliderInfo.transform.gameObject.tag == "CardFrame" || colliderInfo.transform.gameObject.tag == "HandFrame")
        {
            lastColliderGo = colliderInfo.transform.gameObject;
        }
    }
    private void OnTriggerExit2D(Collider2D colliderInfo)
    {
        // Only the remembered frame is cleared; leaving any other frame changes nothing.
        if (colliderInfo.transform.gameObject == lastColliderGo)
            lastColliderGo = null;
    }

    private void DragScale(Vector3 toScale)
    {
        // With dragScale false, every scale change is skipped, including the hand size.
        if (dragScale)
            transform.localScale = toScale;
    }
    private void SetParentAndPosition(Transform child, Transform parent, Vector3 pos)
    {
        child.SetParent(parent);
        child.position = pos;
    }
}
