using UnityEngine;

/// <summary>
/// 限制拖拽的范围
/// </summary>
public class PosRange : MonoBehaviour
{
    public GameObject rangeObj;
    /// <summary>
    /// Keeps this rect inside rangeObj's rect, measured from the local origin. For example, a range
    /// 800 wide holding an item 200 wide limits x to the range -300 to 300.
    /// </summary>
    private void Update()
    {
        float width1 = rangeObj.GetComponent<RectTransform>().rect.width / 2;
        float height1 = rangeObj.GetComponent<RectTransform>().rect.height / 2;

        float width2 = GetComponent<RectTransform>().rect.width / 2;
        float height2 = GetComponent<RectTransform>().rect.height / 2;

        Vector3 pos = transform.localPosition;
        // If the item is wider than the range, this first test wins and holds it to the left edge.
        if (pos.x - width2 < -width1)
        {
            pos.x = width2 - width1;
        }
        else if (pos.x + width2 > width1)
        {
            pos.x = width1 - width2;
        }

        if (pos.y - height2 < - height1)
        {
            pos.y = height2 - height1;
        }
        else if (pos.y + height2 > height1)
        {
            pos.y = height1 - height2;
        }
        transform.localPosition = pos;
    }
}
