/*
 * Copies the typed text into ShowText every frame, and shows the typed text and InputImgGo only
 * while the field has focus.
 */
using UnityEngine;
using UnityEngine.UI;
public class InputFieldFly : MonoBehaviour {
	public InputField InputField;
	public Text InputText;
	public Text ShowText;
	public GameObject InputImgGo;


	// Use this for initialization
	void Start () {
		// Assigning parent this way keeps the text's world position.
		InputText.gameObject.transform.parent = 
			InputField.transform;
	}
	
	// Update is called once per frame
	void Update () {
		ShowText.text = InputText.text;
		if (InputField.isFocused) {

			InputText.gameObject.SetActive (true);
			InputImgGo.SetActive(true);
		} else {
			InputText.gameObject.SetActive (false);
			InputImgGo.SetActive(false);
		}
	}
}
