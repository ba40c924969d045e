/*
 * Fills a Slider from its minimum to its maximum at a steady rate over dt seconds. Example: a 0 to
 * 1 range over 1.5 seconds adds about 0.67 per second. setValue stops any fill in progress.
 */
using UnityEngine;
using UnityEngine.UI;
public class NN_SliderAutoAddWithTime : MonoBehaviour {
	public Slider slider;
	public float dtTime = 1;
	public float endValue =1 ;
	float eachV;
	bool isEnd = true;
	// Update is called once per frame
	void Update () {
		if (isEnd) {
			return;
		}

		slider.value += eachV*Time.deltaTime;
		if (slider.value >= endValue) {
			isEnd = true;
			slider.value = endValue;
		}

	}

	public void play(float dt){
		float min = slider.minValue;
		float max = slider.maxValue;
		slider.value = min;
		eachV = (max - min)/dt;
		dtTime = dt;
		endValue = max;
		isEnd = false;
	}

	public void setValue(float v){
		isEnd = true;
		slider.value =v;
	}
}
