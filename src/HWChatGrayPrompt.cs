/*
 * A toast that removes itself. After waitTime seconds, the frame image and the text fade to
 * transparent over dtTime seconds, and then the object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class HWChatGrayPrompt : MonoBehaviour {
    public Image Frame;
    public Text Text;

    public float dtTime = 1.5f;
    public float waitTime = 1.5f;

    void Start()
    {
    }

    void Update()
    {
        waitTime -= Time.deltaTime;
        if (waitTime < 0)
        {
            Tweener t = Frame.DOColor(new Color(1, 1, 1, 0), dtTime);
            // SetUpdate(true) makes the tween ignore Time.timeScale, so the fade still runs while
            // the game is paused.
            t.SetUpdate(true);
            t.onComplete = () =>
            {
                Destroy(gameObject);
            };
            Tweener t1 = Text.DOColor(new Color(1, 1, 1, 0), dtTime);
            t1.SetUpdate(true);
        }
    }
}
