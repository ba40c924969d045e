/*
 * Attaches a free-form store of string keys and values to a GameObject.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameObjectInfo : MonoBehaviour {
    public Dictionary<string, string> GoInfo = new Dictionary<string, string>();

    public string GetGoInfo(string key)
    {
        // A missing key yields string.Empty rather than throwing, so a caller cannot tell a
        // missing key from an empty value.
        if (GoInfo.ContainsKey(key))
        {
            return GoInfo[key];
        }

        return string.Empty;
    }
    public void SetGoInfo(string key, string info)
    {
        // Indexer assignment adds or overwrites, so a repeated key keeps the last value.
        GoInfo[key] = info;
        Debug.Log("Set Key = "+key+",Value = "+info+" is Succeed");
    }
}
