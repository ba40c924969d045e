/*
 * Pulses the alpha of the Image or Text on the same object while open, and holds a fixed alpha
 * while closed. StartBreath and StopBreath switch between the two states.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageBreath : MonoBehaviour {
	private bool isAdd = false;
	private Color originColor = Color.white;
	public bool isClose = true;
	public float eachTimeAdd = 0.05f;
	public int GoType = 1;//1Image，2Text
	public float endAlpha = 1, targetAlpha = 0.9f , StartAlpha= 0.1f;

	// Use this for initialization
	void Start () {
		// Any GoType other than 1 or 2 keeps white as the base colour.
		if (GoType == 1){
						originColor = GetComponent<Image> ().color;
				} else if (GoType == 2) {
						originColor = GetComponent<Text> ().color;
				}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isClose)
		{
			// While closed, endAlpha is written every frame over the saved RGB. originColor keeps
			// its last alpha, so breathing resumes from that point.
			Color closeColor = new Color (originColor.r, originColor.g, originColor.b,endAlpha);
			if (GoType == 2)
				GetComponent<Text> ().color = closeColor;
			else
				GetComponent<Image> ().color = closeColor;
		}
		else
		{
			if(isAdd)
			{
				// The alpha changes by eachTimeAdd per frame, not per second, and turns once it
				// passes a bound. With the defaults, starting from 1, it falls to about 0.05, then
				// rises to about 0.95.
				originColor = new Color (originColor.r, originColor.g, originColor.b,originColor.a+eachTimeAdd);
				if(originColor.a> targetAlpha)
					isAdd = false;
			}
			else
			{
				originColor = new Color (originColor.r, originColor.g, originColor.b,originColor.a-eachTimeAdd);
				if(originColor.a < StartAlpha)
					isAdd = true;
			}
			if (GoType == 1){
				GetComponent<Image> ().color = originColor;
			} else if (GoType == 2) {
				GetComponent<Text> ().color = originColor;
			}
		}
	}

	public void StartBreath()
	{
		isClose = false;
	}
	public void StopBreath()
	{
		isClose = true;
	}
}
