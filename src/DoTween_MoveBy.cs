/*
 * On start, tweens this transform by the offset movePos over time seconds, ignoring time scale,
 * and fires CompleteEvent when the tween finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class DoTween_MoveBy : MonoBehaviour {
  public int type = 0;
  public float time = 3f;
  public Vector3 movePos = new Vector3(-300, 0, 0);
  [SerializeField]
  private UnityEvent CompleteEvent = new UnityEvent();
  void Start() {
    doMove();
  }

  private void doMove() {
    Vector3 movePosCur = this.transform.position + movePos;
    Tweener tweener = this.transform.DOMove(movePosCur, time).SetUpdate(true);
    // Type 0 plays once. Types 1, 2 and 3 restart, ping-pong or keep adding the offset, and each
    // loops forever, so for them onComplete does not fire.
    if (type == 0) {
      tweener = tweener.SetEase(Ease.Linear);
    } else if (type == 1) {
      tweener = tweener.SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    } else if (type == 2) {
      tweener = tweener.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    } else if (type == 3) {
      tweener = tweener.SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }
    tweener.onComplete = () => {
      CompleteEvent.Invoke();
    };
  }
}
