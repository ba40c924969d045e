using UnityEngine;
using DG.Tweening;
public class SendCard : MonoBehaviour {
	public GameObject[] Card = new GameObject[5];
	public GameObject[] Pos =new GameObject[5] ;
	public float dt = 1.5f;
	// Use this for initialization
	void Start () {
		SendCards ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SendCards(){
		// Exactly 5 cards are sent, so both arrays need at least 5 entries; each card arrives 0.1
		// s after the one before it.
		for (int i = 0; i < 5; i++) {
			Tween tween = Card [i].transform.DOMove (Pos [i].transform.position, dt+0.1f*i, false);
			tween.SetUpdate (true);
			tween.SetEase (Ease.Linear);
		}

	}
}
