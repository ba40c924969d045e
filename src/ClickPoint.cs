/*
 * While the left mouse button is held, sends the pointer's screen position to the Lua callback
 * every frame.
 */
using UnityEngine;

public class ClickPoint : MonoBehaviour {
  public SLua.LuaFunction ClickCallFunc;
  private void Update() {
    if (Input.GetMouseButton(0)) {
      Vector3 clickPoint = Input.mousePosition;
      if (ClickCallFunc != null) {
        ClickCallFunc.call(clickPoint);
      }
    }
  }
}
