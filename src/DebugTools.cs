/*
 * Draws the static log text over the screen on each GUI pass, with a small bottom-right button
 * that empties it; Awake stores this object's GameObject statically.
 */
using UnityEngine;
using SLua;


[CustomLuaClass]
public class DebugTools : MonoBehaviour
{
    public static GameObject obj;
    public static string log = string.Empty;

    void Awake()
    {
        obj = this.gameObject;
    }

    void OnGUI()
    {
        // The button sits 5 pixels from the right edge and 6 from the bottom, so it overlaps the
        // label's area.
        if (GUI.Button(new Rect(Screen.width - 45, Screen.height - 30, 40, 24), "clean"))
        {
            log = string.Empty;
        }
        GUI.Label(new Rect(5, 0, Screen.width, Screen.height), log);
    }
}
