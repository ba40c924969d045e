/*
 * Each frame, sizes the RectTransform to the Image's preferred size, shrunk with its aspect ratio
 * kept where it reaches MaxSize.
 */
using UnityEngine;
using UnityEngine.UI;
public class ImageFitter : MonoBehaviour {
	/// <summary>
	/// -1 on an axis means no limit on that axis.
	/// </summary>
	public Vector2 MaxSize = new Vector2(-1,-1);//宽度与高度限制
	public bool _widthFitter = true,_heightFitter=true;
	public bool _startFitter;

	// Update is called once per frame
	void Update () {

		float width = this.GetComponent<Image> ().preferredWidth;
		float height = this.GetComponent<Image> ().preferredHeight;
		// Width is capped first, then height from the new height, so both caps hold: 400x200 with
		// MaxSize 300x100 becomes 300x150, then 200x100.
		float rate = width / height;
		//宽度超出部分
		if (width >= MaxSize.x && MaxSize.x != -1 && _widthFitter) {
			width = MaxSize.x;
			height = width/rate ;
		}
		//高度超出部分
		if(height >= MaxSize.y && MaxSize.y != -1 && _heightFitter)
		{
			height = MaxSize.y;
			width = height * rate ;
		}
		this.GetComponent<RectTransform> ().sizeDelta = new Vector2(width, height);
	}
}
