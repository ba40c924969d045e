using UnityEngine;
using UnityEngine.UI;
using SLua;
using DG.Tweening;

/// <summary>
/// Writes ManagerColor onto every listed image each frame, overriding colors set anywhere else.
/// </summary>
public class ObjColorManager : MonoBehaviour {
	public Image[] images;
	public Color ManagerColor = new Color(0,0,0,0);
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		foreach (Image image in images) {
			image.color = ManagerColor;
		}
	}
}
