/*
 * Toggles the object between two scales with a 0.2 s linear DOTween tween that ignores
 * Time.timeScale, moving it back to its local origin first.
 */
using DG.Tweening;
using UnityEngine;


public class DoubleClickScale : MonoBehaviour
{
	public Vector3 scaleTo = new Vector3(3f, 3f, 3f);
	public Vector3 scaleFrom = new Vector3(1f, 1f, 1f);

	public void DoubleScale()
	{
		// The check compares against a literal scale of 1, not scaleFrom, so any other current
		// scale, including one caught mid-tween, returns to scaleFrom.
		if (this.transform.localScale.x != 1f || this.transform.localScale.y != 1f)
		{
			this.transform.localPosition = new Vector3(0f, 0f, 0f);
            Tweener tweener = this.transform.DOScale(scaleFrom, 0.2f);
            tweener.SetUpdate(true);
            tweener.onComplete = delegate()
            {
            };
            tweener.SetEase(Ease.Linear);
		}
		else
		{
			this.transform.localPosition = new Vector3(0f, 0f, 0f);
            Tweener tweener = this.transform.DOScale(scaleTo, 0.2f);
            tweener.SetUpdate(true);
            tweener.onComplete = delegate()
            {
            };
            tweener.SetEase(Ease.Linear);
		}
	}
}
