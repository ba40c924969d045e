/*
 * Switches a ContentSizeFitter between two modes each frame. The element grows to its preferred
 * width until reaching MaxWidth; then the width is fixed there and the height follows the content,
 * until the height drops to MinHeight or below. The two flags make each switch fire once per
 * crossing, and -1 disables a check.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 字体的宽高一致
/// </summary>
public class TextFitter : MonoBehaviour
{
    //表示最大宽度与最小高度
    public float MaxWidth = -1;
    public float MinHeight = -1;
    bool widthFitter = true;
    bool heightFitter = false;
    void Update()
    {
        float width = GetComponent<RectTransform>().rect.width;
        float height = GetComponent<RectTransform>().rect.height;
        if (width >= MaxWidth && widthFitter && MaxWidth != -1)
        {
            Debug.Log(1);
            // Starting the height at MinHeight + 10 keeps it above the threshold, so the switch
            // back is not met at once.
            GetComponent<RectTransform>().sizeDelta = new Vector2(MaxWidth, MinHeight + 10);
            GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            widthFitter = false;
            heightFitter = true;
        }
        if (height <= MinHeight && heightFitter && MinHeight != -1)
        {
            Debug.Log(2);
            // This returns to width-driven sizing, and the next time MaxWidth is reached the first
            // branch fires again.
            GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            widthFitter = true;
            heightFitter = false;
        }
    }
}
