/*
 * Repeatedly shakes this object's z rotation for one second, then pauses for one second, without
 * end.
 */
using UnityEngine;
using DG.Tweening;
public class RedBagShake : MonoBehaviour {
	Sequence seq;
	// Use this for initialization
	void Start () {
		seq = DOTween.Sequence ();
		seq.Append (transform.DOShakeRotation (1, new Vector3(0,0,10),10,90)).AppendInterval(1).SetLoops(-1,LoopType.Incremental);
	}
	
}
