/*
 * On each click, sends a coarse timestamp, the button label and the click position to the Lua
 * callback that Start takes from API.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class FoolDefenseProgram : MonoBehaviour, IPointerClickHandler {
  public SLua.LuaFunction ClickCallFunc;
  public string BtnName;

  void Start() {
    ClickCallFunc = API.FoolDefenseProgramCall;
    BtnName = "未知";
  }

  public void OnPointerClick(PointerEventData eventData) {
    Camera cam = Camera.allCameras[0];
    DateTime now = DateTime.UtcNow;
    // ToFileTime counts 100-nanosecond ticks, so dividing by 1,000,000 gives units of 0.1 seconds.
    long timedata = now.ToFileTime() / 1000000;
    string timeStr = timedata.ToString();
    if (ClickCallFunc != null) {
      Debug.Log(timedata + "       " + BtnName + "        " + eventData.position + "         isClick");
      ClickCallFunc.call(timeStr, BtnName, eventData.position);
    }
  }
}
