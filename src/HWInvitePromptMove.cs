/*
 * Slides a popup from its starting local position to MovePos. When autoBack is set, it then holds
 * for three seconds, slides back and raises MoveEnd. MoveBackAndClose cuts the sequence short and
 * sends the popup back early, also raising MoveEnd.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
public class HWInvitePromptMove : MonoBehaviour {


    //弹出停留的坐标
    public Transform MovePos;
    //移动目标的停留坐标
    Vector3 stayPos;
    //移动目标的初始坐标
    Vector3 startPos;

    //是否自动回位
    public bool autoBack;

    Sequence seq;

    //移动结束执行方法
    [SerializeField]
    private UnityEvent MoveEnd = new UnityEvent();
    void Start()
    {
        stayPos = MovePos.localPosition;
        startPos = transform.localPosition;

        seq = DOTween.Sequence();
        if (autoBack)
        {
            seq.Append(transform.DOLocalMove(stayPos, 1.0f).SetEase(Ease.Linear)).AppendInterval(3.0f).
                Append(transform.DOLocalMove(startPos, 1.0f)).AppendCallback(() =>
                {
                    MoveEnd.Invoke();
                });
        }
        else
        {
            seq.Append(transform.DOLocalMove(stayPos, 1.0f).SetEase(Ease.Linear));
        }
    }

    /// <summary>
    /// Uses seq and startPos, which Start sets, so it must not be called before Start has run.
    /// </summary>
    public void MoveBackAndClose()
    {
        // Kill(false) stops the running sequence where it is, without jumping to its end, so the
        // old sequence's MoveEnd callback does not also run.
        seq.Kill(false);
        seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMove(startPos, 1.0f).SetEase(Ease.Linear)).AppendCallback(() =>
                {
                    MoveEnd.Invoke();                    
                });

    }
}
