/*
 * Keeps one message-dispatch object alive across scene loads; it clears Messenger whenever it is
 * disabled and destroys itself on quit.
 */
using UnityEngine;

/// <summary>
/// 常驻的消息分发辅助对象，禁用时清理Messenger
/// </summary>
[SLua.CustomLuaClassAttribute]
public sealed class MessengerHelper : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }

    public void OnApplicationQuit()
    {
        Destroy(gameObject);
    }
}
