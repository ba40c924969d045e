using UnityEngine;
using UnityEngine.UI;
public class PolygonClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Pixels with alpha below 0.1 ignore clicks; the sprite texture has to be readable for
		// this to work.
		GetComponent<Image> ().alphaHitTestMinimumThreshold = 0.1f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
