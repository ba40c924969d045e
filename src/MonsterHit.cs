/*
 * Flashes the image red on Hit and fades it back to white over half a second. Die sets it to
 * opaque white. Only one tween is kept, and it is killed first, so repeated hits restart the flash
 * instead of stacking.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MonsterHit : MonoBehaviour {
	Image _imgCo;
	// Use this for initialization
	void Start () 
	{
		_imgCo = gameObject.GetComponent<Image> ();
		if (_imgCo == null) {
			Debug.LogError ("_imgCo is null");
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	Tweener colorTweener;
	public void Hit(){
		if (_imgCo == null) {
			Debug.LogError ("_imgCo is null");
			return;
		}
		if (colorTweener != null) {
			colorTweener.Kill();
			colorTweener = null;
		}
		_imgCo.color = Color.red;
		colorTweener = _imgCo.DOColor (Color.white, 0.5f);
			
	}

	public void Die(){
		if (_imgCo == null) {
			Debug.LogError ("_imgCo is null");
			return;
		}
		if (colorTweener != null) {
			colorTweener.Kill();
			colorTweener = null;
		}
		_imgCo.color = new Color(1,1,1,1);
		
	}
}
