using UnityEngine;

public class MouseScrollWhell : MonoBehaviour {
	public float scaleOffset = 0.1f;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		//开始放大或者缩小操作
		float scale = 0f;
		//缩小
		if(Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			// Each scroll tick changes all three axes by scaleOffset.
			scale = -scaleOffset;
		}
		//放大
		if(Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			scale = scaleOffset;
		}
		//得到缩放值
		Vector3 oldScale = transform.localScale;
		// Zooming out stops at the last step above zero (half a step leaves room for rounding), as
		// zero or below would hide or mirror the object.
		if (Mathf.Min(oldScale.x, oldScale.y, oldScale.z) + scale < scaleOffset / 2) {
			return;
		}
		Vector3 newScale = new Vector3(oldScale.x+scale,oldScale.y+scale,oldScale.z+scale);
		//给当前对象赋值
		transform.localScale = newScale;
	}
}
