/*
 * Starts three endless linear tweens on this image: a move by movePos and a scale to sacle, both
 * restarting every time seconds, and a colour fade to fade that plays there and back in legs of
 * time/2. SetUpdate(true) makes all three run on unscaled time, ignoring Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ImageSeaWave : MonoBehaviour {

	public float time = 3f;
	public Vector3 movePos = new Vector3(-300,0,0);
	public Vector3 sacle = new Vector3(0.7f,0.7f,0.7f);
	public Color fade = new Color(1,1,1,1);
	// Use this for initialization
	void Start () {
		doMove ();
		doScale ();
		doFade ();
	}

	void doFade(){
		Tween tween = gameObject.GetComponent<Image>().DOColor (fade, time/2);
		tween.SetUpdate (true);
		tween.SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
		tween.onComplete = delegate {
		};
	}

	void doMove(){
		Vector3 endPos = transform.position + movePos;
		Tween tween = transform.DOMove (endPos, time, false);
		tween.SetUpdate (true);
		tween.SetEase (Ease.Linear).SetLoops (-1, LoopType.Restart);
		tween.onComplete = delegate {
		};
	}

	void doScale(){
		Tween tween = transform.DOScale(sacle, time);
		tween.SetUpdate (true);
		tween.SetEase (Ease.Linear).SetLoops (-1, LoopType.Restart);
		tween.onComplete = delegate {
		};
	}

	// Update is called once per frame
	void Update () {
	
	}
}
