using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
/// <summary>
/// Slides to MovePos, and with autoBack waits 3 s, returns, then calls MoveEnd.
/// </summary>
public class HWInvitePromptMove : MonoBehaviour {


    //弹出停留的坐标
    public Transform MovePos;
    //移动目标的停留坐标
    Vector3 vec1;
    //移动目标的初始坐标
    Vector3 vec2;

    //是否自动回位
    public bool autoBack;

    Sequence seq;

    //移动结束执行方法
    [SerializeField]
    private UnityEvent MoveEnd = new UnityEvent();
    void Start()
    {
        // Positions are captured in Start, so MovePos must not move later.
        vec1 = MovePos.localPosition;
        vec2 = transform.localPosition;

        seq = DOTween.Sequence();
        if (autoBack)
        {
            seq.Append(transform.DOLocalMove(vec1, 1.0f).SetEase(Ease.Linear)).AppendInterval(3.0f).
                Append(transform.DOLocalMove(vec2, 1.0f)).AppendCallback(() =>
                {
                    MoveEnd.Invoke();
                });
        }
        else
        {
            seq.Append(transform.DOLocalMove(vec1, 1.0f).SetEase(Ease.Linear));
        }
    }

    public void MoveBackAndClose()
    {
        // Kills without completing, so the object returns from wherever it is now.
        seq.Kill(false);
        seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMove(vec2, 1.0f).SetEase(Ease.Linear)).AppendCallback(() =>
                {
                    MoveEnd.Invoke();                    
                });

    }
}
