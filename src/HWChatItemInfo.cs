/*
 * Tags a chat row object with its chat record index and time; both default to -1.
 */
using UnityEngine;

public class HWChatItemInfo : MonoBehaviour {
    //聊天记录的Index
    public int ChatIndex = -1;
    public long ChatTIme = -1;
}
