/*
 * Sets this object's Image to a preset colour chosen by index, which throws if out of range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageColorSet : MonoBehaviour {

	public Color[] color;
	public void ColorSet(int index) 
	{
		GetComponent<Image> ().color = color [index];
	}
}
