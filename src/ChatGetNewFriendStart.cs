using UnityEngine;

/// <summary>
/// Spawns the new-friend panel and triggers its first request.
/// </summary>
public class ChatGetNewFriendStart : MonoBehaviour
{

    public GameObject HWChat_GetNewFriendPre;

    public void CommonStart()
    {
        GameObject chat_GetNewFriend = Instantiate(HWChat_GetNewFriendPre);
        // This calls CommonStart on the prefab asset's component, not on the new instance.
        HWChat_GetNewFriendPre.GetComponent<ChatGetNewFriendMgr>().CommonStart();
    }
    
    public void SearchStart(int userID)
    {
        GameObject chat_GetNewFriend = Instantiate(HWChat_GetNewFriendPre);
        HWChat_GetNewFriendPre.GetComponent<ChatGetNewFriendMgr>().SearchStart(userID);
    }
}
