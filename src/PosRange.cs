/*
 * Clamps this UI element every frame so its rect stays inside rangeObj's rect. Both rects are
 * treated as centred on the same origin: localPosition plus or minus half the element's own size
 * is compared against half the range's size.
 */
using UnityEngine;

/// <summary>
/// 限制拖拽的范围
/// </summary>
public class PosRange : MonoBehaviour
{
    public GameObject rangeObj;
    private void Update()
    {
        float rangeHalfWidth = rangeObj.GetComponent<RectTransform>().rect.width / 2;
        float rangeHalfHeight = rangeObj.GetComponent<RectTransform>().rect.height / 2;

        float halfWidth = GetComponent<RectTransform>().rect.width / 2;
        float halfHeight = GetComponent<RectTransform>().rect.height / 2;

        Vector3 pos = transform.localPosition;
        // Example: with range width 400 and own width 100, x is held to -150..150, so an x of -180
        // becomes -150.
        if (pos.x - halfWidth < -rangeHalfWidth)
        {
            pos.x = halfWidth - rangeHalfWidth;
        }
        else if (pos.x + halfWidth > rangeHalfWidth)
        {
            pos.x = rangeHalfWidth - halfWidth;
        }

        if (pos.y - halfHeight < - rangeHalfHeight)
        {
            pos.y = halfHeight - rangeHalfHeight;
        }
        else if (pos.y + halfHeight > rangeHalfHeight)
        {
            pos.y = rangeHalfHeight - halfHeight;
        }
        transform.localPosition = pos;
    }
}
