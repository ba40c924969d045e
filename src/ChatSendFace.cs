/*
 * Plays the click sound if one is set, sends the face ID as text unless it is still the -1
 * default, then destroys the face picker canvas.
 */
using UnityEngine;

public class ChatSendFace : MonoBehaviour
{

    public AudioClip EffectClick;
    public int faceID = -1;

    public GameObject CanvasSendFace;
    
    public void SendFace()
    {
        if (EffectClick != null)
        {
            HWChatTool.SoundMgr.PlayEffect(EffectClick);
        }
        
        if (faceID != -1)
        {
            HWChatTool.HWChatMain.MsgBoxMgr.SendChatFace(faceID.ToString());
        }

        if (CanvasSendFace != null)
        {
            Destroy(CanvasSendFace);
        }
        
    }
        
    
}
