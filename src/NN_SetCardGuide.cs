/*
 * Loops a drag hint as four steps. Update counts down waitTime, and when it runs out calls the
 * step named by guideIndex; that step sets the next step and delay. The open hand is placed at
 * PosStart, grips, moves to PosEnd over 1.5 seconds while the slider fills, then reopens, and the
 * slider is set to 100 before the loop restarts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class NN_SetCardGuide : MonoBehaviour {
	public GameObject PosStart;
	public GameObject PosEnd;
	public Sprite HandHode;
	public Sprite HandFree;
	public Image handImg;
	public GameObject GuideLine;
	public NN_SliderAutoAddWithTime sliderGuide;
	public bool needMove = true;
	/// <summary>
	/// -100 means no step is pending. Guide_2 leaves waitTime at -100 while the move tween runs, so
	/// the tween's onComplete schedules step 3.
	/// </summary>
	float waitTime = -100;
	int guideIndex = 0;
	// Use this for initialization
	void Start () {
		if (handImg == null) {
			handImg = GetComponent<Image> ();
		}
		handImg.sprite = HandFree;
		guideIndex = 0;
		waitTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (waitTime == -100) {
			return;
		}
		waitTime -= Time.deltaTime;
		if (waitTime > 0) {
			return;
		}
		waitTime = -100;
		switch (guideIndex) {
		case 0:
			Guide_0 ();
			break;
		case 1:
			Guide_1 ();
			break;
		case 2:
			Guide_2 ();
			break;
		case 3:
			Guide_3 ();
			break;
		}

	}

	void Guide_0(){
		handImg.sprite = HandFree;
		waitTime = 0.5f;
		guideIndex = 1;

		if (PosStart != null) {
			transform.position = PosStart.transform.position;
		}
		if (GuideLine != null) {
			GuideLine.SetActive (false);
		}
		if(sliderGuide != null){
			sliderGuide.setValue (0);
		}
	}
	void Guide_1(){
		handImg.sprite = HandHode;
		waitTime = 0.5f;
		guideIndex = 2;

		if (GuideLine != null) {
			GuideLine.SetActive (true);
		}
		if(sliderGuide != null){
			sliderGuide.setValue (0);
		}
	}
	void Guide_2(){
		
		if (sliderGuide != null) {
			sliderGuide.play (1.5f);
		}
		if (needMove) {
			Tween tween = transform.DOMove (PosEnd.transform.position, 1.5f, false);
			tween.SetUpdate (true);
			tween.onComplete = delegate {
				waitTime = 0.5f;
				guideIndex = 3;
				handImg.sprite = HandFree;
			};
			tween.SetEase (Ease.Linear);
		} else {
			waitTime = 2f;
			guideIndex = 3;
		}
	}

	void Guide_3(){
		waitTime = 1f;
		guideIndex = 0;
		if (GuideLine != null) {
			GuideLine.SetActive (false);
		}
		if (sliderGuide != null) {
			sliderGuide.setValue (100);
		}
	}
}
