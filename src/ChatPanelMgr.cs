/*
 * Drives the chat toggle button and its panel. Opening the panel hides this button and clears the
 * unread state; closing it shows the button again. HasNewMsg marks unread only while the panel is
 * closed, and Update copies that flag to the red dot and the breathing icon every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatPanelMgr : MonoBehaviour
{
    public GameObject ImgChat;
    public GameObject PanelChat;
    public GameObject MsgBoxGo;
	public Sprite SpriteOpen;
	public Sprite SpriteClose;
	public AudioClip EffectClick;
    public AudioClip EffectClose;

    public bool hasNew;

    public GameObject ImgRedPoint;
	
	public void OnBtnChatEvent()
	{
		if (PanelChat.activeInHierarchy)
		{
		    HWChatTool.SoundMgr.PlayEffect(EffectClose);
            ShowOrHideThisBtn(true);
        }
		else
		{
		    
            hasNew =false;
            HWChatTool.SoundMgr.PlayEffect(EffectClick);
            ShowOrHideThisBtn(false);
            ImgChat.GetComponent<ImageBreath>().isClose = true;
            ImgRedPoint.SetActive(false);
		}
		// activeInHierarchy is read again after the branches, so the panel flips to the opposite
		// of its state at the start.
		PanelChat.SetActive(!PanelChat.activeInHierarchy);
	}

    public void HasNewMsg()
    {
        if (!PanelChat.activeInHierarchy)
        {
            hasNew = true;
        }
    }

    public void ShowOrHideThisPanel(bool show)
    {
        if(show)
        {
            hasNew = false;
            ShowOrHideThisBtn(false);
            ImgChat.GetComponent<ImageBreath>().isClose = true;
            ImgRedPoint.SetActive(false);
        }
        else
        {
            ShowOrHideThisBtn(true);
        }

        PanelChat.SetActive(show);
    }

    public void ShowOrHideMsgBox(bool show)
    {
        MsgBoxGo.SetActive(show);
    }
    
    public void ShowOrHideThisBtn(bool show)
    {
        // Hides or shows this component's own GameObject; while it is inactive, Update does not
        // run.
        gameObject.SetActive(show);
    }

    private void Update()
    {
        if (PanelChat.activeInHierarchy)
        {
            hasNew = false;
            ImgChat.GetComponent<ImageBreath>().isClose = true;
            ImgRedPoint.SetActive(false);
        }
        else
        {
            if (hasNew)
            {
                ImgChat.GetComponent<ImageBreath>().isClose = false;
                ImgRedPoint.SetActive(true);
            }
            else
            {
                ImgChat.GetComponent<ImageBreath>().isClose = true;
                ImgRedPoint.SetActive(false);
            }
            // The open sprite is reapplied every frame while the panel is closed.
            ImgChat.GetComponent<Image>().sprite = SpriteOpen;
        }        
    }
}
