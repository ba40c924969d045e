/*
 * Spins the object about its z axis by speed degrees every frame.
 */
using UnityEngine;


public class HWImgRoll : MonoBehaviour {


    public float speed = -1;

	
	void Update () {
        // The step is per frame, not per second, so the spin rate follows the frame rate.
        transform.Rotate(Vector3.forward * speed);
	}
}
