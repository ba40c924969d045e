/*
 * Plays a sprite sequence on the attached Image, showing one frame each time EachDeltaTime seconds
 * of frame time build up. Frames start at index and wrap to zero while looping. Looping stops
 * after loopTime extra passes, but a loopTime of zero repeats forever. When playback stops, the
 * object can be deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoImgAnimation : MonoBehaviour
{
    public Sprite[] sprite;
    public float EachDeltaTime = 0.05f;
    public bool isLoop = true;
    private Image image;
    float haspassTime = 0;
    bool isEnd = false;
    int hasLoopTime;

    public int index = 0;

    public bool setVisableWhenEnd;

    public int loopTime;


    void Awake()
    {
        image = GetComponent<Image>();
    }


    void Update()
    {
        if (isEnd)
            return;
        haspassTime += Time.deltaTime;
        if (haspassTime < EachDeltaTime)
            return;
        // Resetting to zero instead of subtracting drops any extra time, so the pace depends on
        // frame rate: with 0.05 and 0.03 s frames, the sprite changes every 0.06 s.
        haspassTime = 0;
        image.sprite = sprite[index];
        index++;
        if (index >= sprite.Length)
        {
            if (isLoop)
            {
                // With loopTime 2 the sequence plays three times: two wraps raise hasLoopTime to
                // 2, and the third end sets isEnd.
                if (hasLoopTime < loopTime||loopTime==0)
                {
                    hasLoopTime++;
                    index = 0;
                }
                else
                {
                    isEnd = true;
                    if (setVisableWhenEnd)
                        gameObject.SetActive(false);
                }
            }
            else
            {
                isEnd = true;
                if (setVisableWhenEnd)
                    gameObject.SetActive(false);
            }
        }
    }

}
