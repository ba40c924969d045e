using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 用于跑马灯效果
/// </summary>
public class TextScroll : MonoBehaviour
{
    public float scrollspeed =0.1f;
    private ScrollRect rect;
    // Use this for initialization
    void Start()
    {
        rect  = GetComponent<ScrollRect>();
    }

    // Update is called once per frame
    void Update()
    {
        ScrollValue();
    }

    void ScrollValue()
    {
        // scrollspeed is in normalized units per second, so 0.1 crosses the whole width in 10
        // seconds; past the end the position wraps back to the start.
        rect.horizontalNormalizedPosition = (rect.horizontalNormalizedPosition + scrollspeed * Time.deltaTime) % 1f;
    }
}
