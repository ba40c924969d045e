/*
 * Flips a UI card between back and front with a two-stage DOTween rotation. The card turns to 90
 * degrees on Y, where it is edge-on, then the sprite and CardType visibility are swapped, and it
 * turns back to 0. isBack records the target face as soon as a flip starts. isFliping blocks new
 * flips until the second tween completes. SetToBack changes the face at once without animating.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardClass : MonoBehaviour {
    public Image image;
    public Sprite CardF;
    public Sprite CardB;
    public GameObject CardType;
    public float RotateDtTime = 0.5f;
    private bool isFliping;
    private bool isBack=true;
    private Vector3 startRotate = new Vector3(0, 90, 0);
    private Vector3 endRotate = new Vector3(0, 0, 0);
    void Awake()
    {
        image = GetComponent<Image>();
    }

    void Update()
    {

    }

    public void ToBack()
    {
        if (isBack || isFliping)
            return;
        isFliping = true;
        isBack = true;
        rotateStart(CardB);
    }

    public void SetToBack()
    {
        isBack = true;
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        image.sprite = CardB;
    }

    public void ToFront()
    {
        if (!isBack || isFliping)
            return;
        isFliping = true;
        isBack = false;
        rotateStart(CardF);
    }

    public void Flip()
    {
        if (isFliping)
            return;
        isFliping = true;
        if (isBack)
        {
            isBack = false;
            
            rotateStart(CardF);
        }
        else
        {          
            isBack = true;
            rotateStart(CardB);
        }
    }

    private void rotateStart(Sprite toSprite) {
        // SetUpdate(true) runs the tween on unscaled time, so flips still play while
        // Time.timeScale is zero. Each half takes RotateDtTime / 2, which is 0.25 s by default.
        Tweener t = transform.DORotate(startRotate, RotateDtTime / 2).SetUpdate(true).SetEase(Ease.Linear);
        t.onComplete = delegate {
            // CardType is visible only when the front sprite is shown.
            if (toSprite == CardF)
                CardType.SetActive(true);
            else
                CardType.SetActive(false);

            if (image == null)
            {
                image = GetComponent<Image>();
            }
            image.sprite = toSprite;

            rotateEnd();
        };
    }

    private void rotateEnd() {
        Tweener t = transform.DORotate(endRotate, RotateDtTime/2).SetUpdate(true).SetEase(Ease.Linear);
        t.onComplete = delegate {
            // Clearing the flag only after the second half finishes keeps a new flip from starting
            // mid-turn.
            isFliping = false;
            Debug.Log("翻转完成!");
        };
    }
}
