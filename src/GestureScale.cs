/*
 * Scales this object uniformly with a two-finger pinch, comparing how far apart the fingers are
 * from one frame to the next.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GestureScale : MonoBehaviour
{
    Touch oldTouch1; //上次触摸点1(手指1)  
    Touch oldTouch2; //上次触摸点2(手指2) 
    bool isTouch = false;

    bool hasScale = false;

    private void Update()
    {
        //不足两点触摸
        if (Input.touchCount <= 1)
        {
            return;
        }
        //多点触摸, 放大缩小  
        Touch newTouch1 = Input.GetTouch(0);
        Touch newTouch2 = Input.GetTouch(1);
        //第2点刚开始接触屏幕, 只记录，不做处理  
        if (newTouch2.phase == TouchPhase.Began)
        {
            hasScale = true;
            oldTouch2 = newTouch2;
            oldTouch1 = newTouch1;
            return;
        }


        hasScale = true;
        //计算老的两点距离和新的两点间距离，变大要放大模型，变小要缩放模型    
        float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
        float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);
        //两个距离之差，为正表示放大手势， 为负表示缩小手势    
        float scale = newDistance - oldDistance;
        //放大因子， 一个不错的经验值    
        float scaleAdd = scale / 300;
        Vector3 oldScale = transform.localScale;
        Vector3 newScale = new Vector3(oldScale.x + scaleAdd, oldScale.y + scaleAdd, oldScale.z + scaleAdd);

        // A step that would take any axis below 0.5 is dropped, which sets the smallest scale;
        // there is no upper limit.
        if (newScale.x >= 0.5f && newScale.y >= 0.5f && newScale.z >= 0.5f)
        {
            transform.localScale = newScale;
        }

        //记住最新的触摸点，下次使用  
        oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
    }
}
