/*
 * Replaces the assigned Text component's contents with the given string.
 */
using UnityEngine;
using UnityEngine.UI;
public class test : MonoBehaviour
{
    public Text text;
    public void setText(string str)
    {
        text.text = str;
    }
}
