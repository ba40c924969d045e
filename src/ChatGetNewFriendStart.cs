/*
 * Opens the new-friend window from its prefab, then asks for either the general candidate list or
 * a search for one user ID.
 */
using UnityEngine;

public class ChatGetNewFriendStart : MonoBehaviour
{

    public GameObject HWChat_GetNewFriendPre;

    public void CommonStart()
    {
        Instantiate(HWChat_GetNewFriendPre);
        HWChat_GetNewFriendPre.GetComponent<ChatGetNewFriendMgr>().CommonStart();
    }
    
    public void SearchStart(int userID)
    {
        Instantiate(HWChat_GetNewFriendPre);
        HWChat_GetNewFriendPre.GetComponent<ChatGetNewFriendMgr>().SearchStart(userID);
    }
}
