using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewrites the sibling Text every frame as fStr + value + bStr, for example "Vol " + "50" + "%".
/// </summary>
public class TextFollowSlider : MonoBehaviour
{

	public Slider slider;
	private Text text;

	public string fStr = string.Empty;
	public string bStr = string.Empty;
	// Use this for initialization
	void Start()
	{
		text = this.GetComponent<Text>();
	}

	// Update is called once per frame
	void Update()
	{
		if (this.slider != null)
		{
			this.text.text = fStr + this.slider.value.ToString() + bStr;
		}
	}
}
