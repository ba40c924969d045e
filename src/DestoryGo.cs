/*
 * Plays an optional sound, then destroys its own GameObject.
 */
using UnityEngine;

public class DestoryGo : MonoBehaviour
{
    public AudioClip Effect;

    public void DestoryStart()
    {
        if (Effect != null)
        {
            HWChatTool.SoundMgr.PlayEffect(Effect);
        }
        
        Destroy(gameObject);
    }
}
