/*
 * Plays a frame animation on an Image. Every EachDeltaTime seconds, Update shows the next sprite,
 * plays the clip at the same index, and, if Play took an ObjColorManager from the attacking
 * object, sets that manager's colour. Play and play rewind and activate the object. At the last
 * frame the animation either loops or finishes: it calls PlayCompleteCallFunc and destroys the
 * object if destoryWhenEnd is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SLua;


[CustomLuaClass]
public class ImgAnimationWithEffect : MonoBehaviour {

	public Sprite[] sprite;
	public AudioClip[] clip;
	public float  EachDeltaTime =0.05f;
	public bool destoryWhenEnd = true;
	float haspassTime = 0 ;
	bool isEnd = true;
	Image image;
	public SoundManager soundManager ;
	public LuaFunction PlayCompleteCallFunc;
	public Color[] color;
	public ObjColorManager objColorManager;
	// Use this for initialization
	void Awake () {
		soundManager = GameObject.Find ("SoundManager").GetComponent<SoundManager>();
		image = GetComponent<Image> ();
	}
		
	public void Play(LuaFunction call ,GameObject attackGameObject){
		if (soundManager == null) {
			soundManager = GameObject.Find ("SoundManager").GetComponent<SoundManager>();
		}
		if (image == null) {
			image = GetComponent<Image> ();
		}
		if (attackGameObject != null) {
			objColorManager = attackGameObject.GetComponent<ObjColorManager> ();
		}
		
		PlayCompleteCallFunc = call;
		gameObject.SetActive(true);
		index = 0;
		hasLoopTime = 0;
		isEnd = false;
	}

	public void play(){
		gameObject.SetActive(true);
		index = 0;
		hasLoopTime = 0;
		isEnd = false;
	}


	public int index = 0;
	public bool isLoop = false;
	public int loopTime;
	private int hasLoopTime = 0;

	/// <summary>
	/// Being disabled mid-play finishes the animation like reaching its end. isEnd is set first so
	/// the callback runs only once.
	/// </summary>
	void OnDisable(){
		if (isEnd) {
			return;
		}
		isEnd = true;
		if (PlayCompleteCallFunc != null) {
			PlayCompleteCallFunc.call ();
		}
		if(destoryWhenEnd){
			Destroy (gameObject);
		}
	}
	// Update is called once per frame
	void Update () {
		if (isEnd) {
			return;
		}
		if (!gameObject.activeSelf) {
			if (PlayCompleteCallFunc != null) {
				PlayCompleteCallFunc.call ();
			}
			if(destoryWhenEnd){
				Destroy (gameObject);
			}
			return;
		}
		haspassTime += Time.deltaTime;
		if (haspassTime < EachDeltaTime) {
			return;
		}
		haspassTime = 0;
		if(objColorManager != null){
			objColorManager.ManagerColor = color [index];
		}
		// clip and color are indexed like sprite, so they need at least sprite.Length entries.
		if(clip[index] != null){
			soundManager.PlayEffect (clip [index]);
	}
		image.sprite = sprite [index];
		index ++ ;
		if(index >= sprite.Length){
			if (isLoop) {
				// loopTime counts extra passes: loopTime 2 plays the sprites three times, and 0
				// loops without end.
				if ((hasLoopTime < loopTime) || loopTime == 0) {
					hasLoopTime++;
					index = 0;
				} else {
					isEnd = true;
					if (PlayCompleteCallFunc != null) {
						PlayCompleteCallFunc.call ();
					}
					if(destoryWhenEnd){
						Destroy (gameObject);
					}
				}
			} else {
				isEnd = true;
				if (PlayCompleteCallFunc != null) {
					PlayCompleteCallFunc.call ();
				}
				if(destoryWhenEnd){
					Destroy (gameObject);
				}
			}
		}
	}
}
