/*
 * Flips a card once. DoFlip squashes the front image's y scale to zero over half of ScaleDtTime,
 * swaps in the back image, and scales the back to y -1 over the other half. It then calls the Lua
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class Flip : MonoBehaviour {
  public Image ImgF;
  public Image ImgB;
  private bool isBack = false;
  private bool isFliping = false;
  public SLua.LuaFunction EndCallFunc;
  public float ScaleDtTime = 0.5f;

  private Vector3 scaleStart = new Vector3(1, 0, 1);
  private Vector3 scaleEnd = new Vector3(1, -1, 1);

  void Start() {

  }

  /// <summary>
  /// The callback is stored before the guards, so a call made during a flip replaces the one that
  /// will fire. After the first flip isBack stays true, and later calls only store the callback.
  /// </summary>
  public void DoFlip(SLua.LuaFunction endFun) {
    EndCallFunc = endFun;
    if (isFliping == true) {
      return;
    }
    if (isBack == true) {
      return;
    }
    isFliping = true;
    isBack = true;

    flipStart();
  }

  private void flipStart() {
    if (ImgF == null || ImgB == null) {
      return;
    }

    Tweener tweener = ImgF.gameObject.transform.DOScale(scaleStart, ScaleDtTime / 2).SetUpdate(true);
    tweener = tweener.SetEase(Ease.Linear);
    tweener.onComplete = () => {
      ImgF.gameObject.SetActive(false);
      ImgB.gameObject.SetActive(true);
      isBack = true;
      flipEnd();
    };
  }

  private void flipEnd() {
    // Ending at y -1 mirrors the back image vertically.
    Tweener tweener = ImgB.gameObject.transform.DOScale(scaleEnd, ScaleDtTime / 2).SetUpdate(true);
    tweener = tweener.SetEase(Ease.Linear);
    tweener.onComplete = () => {
      isFliping = false;
      Debug.Log("翻转完成!");
      if (EndCallFunc!=null) {
        EndCallFunc.call();
      }
    };
  }
}
