/*
 * Counts a Text's number up from a start value to FinalNumber over about JumpTime seconds, between
 * the before and after strings. SetNumber or SetNumberWithCurrentNumber arms it. Each frame,
 * Update adds a step and reports the value, plus whether counting finished, to JumpCallFunc.
 */
using UnityEngine;
using UnityEngine.UI;
using SLua;

[CustomLuaClass]
public class JumpNumber : MonoBehaviour {
	Text _textCo;
	string beforeNumStr = string.Empty;
	string afterNumStr = string.Empty;
	public long StartNumber;
	public long FinalNumber;
	bool beginJump = false;
	//jump to the target number in Time seconds
	public float JumpTime = 5.0f;
	public LuaFunction JumpCallFunc;
	long currentNumber = 0;
	void Awake () 
	{
		_textCo = gameObject.GetComponent<Text> ();
		if (_textCo == null) {
			Debug.LogError ("_textCo is null");
		}
	}

	public void PauseJump(){
		beginJump = false;
	}
	public void ResumeJump(){
		beginJump = true;
	}

	public void SetNumberWithCurrentNumber(long startNumber ,long number,float time = 5.0f,LuaFunction callfunc = null){
		// A non-positive target or time returns before any state changes.
		if (_textCo == null || number <= 0 || time <= 0)
			return;
		JumpCallFunc = callfunc;
		JumpTime = time;
		StartNumber = startNumber;
		currentNumber = startNumber;
		_textCo.text = beforeNumStr + startNumber.ToString () + afterNumStr;
		FinalNumber = number;
		beginJump = true;
	}

	public void SetAfterNumStr(string str){
		afterNumStr = str;
	}
	public void SetBeforeNumStr(string str){
		beforeNumStr = str;
	}

	public void SetNumber(long number,float time = 5.0f,LuaFunction callfunc = null){
		if (_textCo == null || number <= 0 || time <= 0)
			return;
		JumpCallFunc = callfunc;
		JumpTime = time;
		StartNumber = 0;
		currentNumber = 0;
		_textCo.text = beforeNumStr + "0" + afterNumStr;
		FinalNumber = number;
		beginJump = true;
	}
	
	void Update () 
	{
		if (beginJump == false || _textCo == null ||  FinalNumber <=0)
			return;
		
		float deltaTime = Time.deltaTime;
		// The step is recomputed every frame from that frame's deltaTime and is at least 1.
		// Example: counting 0 to 1000 over 5 seconds with 0.02-second frames gives 250 frames of
		// 4.
		int totalFrame = Mathf.Max((int)(JumpTime / deltaTime), 1);
		//add average number every frame
		long addNum = (long)Mathf.Max(((FinalNumber-StartNumber) / totalFrame), 1);
		currentNumber += addNum;
		// Clamps the last step so the count never overshoots. The callback's second argument is
		// true only on this frame.
		if (currentNumber >= FinalNumber) {
			currentNumber = FinalNumber;
			beginJump = false;
		}
		if (JumpCallFunc != null) {
			JumpCallFunc.call(currentNumber,!beginJump);
		}
		
		_textCo.text = beforeNumStr + currentNumber.ToString () + afterNumStr;
	}
}
