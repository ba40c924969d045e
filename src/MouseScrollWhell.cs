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
		Vector3 v3 = transform.localScale;
		// There is no lower limit, so repeated zooming out can drive the scale to zero or below.
		Vector3 vector = new Vector3(v3.x+scale,v3.y+scale,v3.z+scale);
		//给当前对象赋值
		transform.localScale = vector;
	}
}
