/*
 * Loads and edits the chat auto-reply settings. SetStart requests them at most once per 0.3 s, and
 * MainOpenSet builds a new settings window from the reply. Save sends the toggle and text back,
 * and MainChatSet stores the returned text and refreshes the window held in ChatSet.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChatSetStart : MonoBehaviour
{

    public GameObject HWChat_Set;

    /// <summary>
    /// Cooldown in seconds, counted down every frame by Update. It keeps falling below zero while
    /// idle, and any value at or below 0 allows a request.
    /// </summary>
    private float canClickTime;
    private GameObject ChatSet;

    public string TogglePath = "Bg/Frame/Toggle";
    public string InputFieldPath = "Bg/Frame/InputField";
    public string BtnSavePath = "Bg/Frame/Btn_Save";

    public bool isAutoOpen;
    public string autoStr;

    private void Update()
    {
        canClickTime -= Time.deltaTime;
    }

    public void SetStart()
    {
        if (canClickTime <= 0f)
        {
            canClickTime = 0.3f;
            var sendData = new
            {
                type = ChatDataConfig.MSG_REQ_TYPE.get_chatset
            };
            HWChatTool.HWChatMain.SendMsg(sendData);    
        }
    }

    public void MainOpenSet(JsonData data)
    {
        // Each call creates another window; ChatSet keeps only the newest one.
        ChatSet = Instantiate(HWChat_Set);
        InputField inputField = HWChatTool.FindGo(ChatSet, InputFieldPath).GetComponent<InputField>();
        Toggle toggle = HWChatTool.FindGo(ChatSet, TogglePath).GetComponent<Toggle>();
        GameObject btnSave = HWChatTool.FindGo(ChatSet, BtnSavePath);
            
        if ((int) data["revAuto"] == 1)
        {
            isAutoOpen = true;
            toggle.isOn = true;
        }
        else
        {
            isAutoOpen = false;
            toggle.isOn = false;
        }
        autoStr = data["autoMsg"].ToString();
        inputField.text = autoStr;
        // Text longer than 600 characters reverts to the last stored auto-reply.
        inputField.onEndEdit.AddListener((str) =>
        {
            if (inputField.text.Length < 0 || inputField.text.Length > 600)
            {
                inputField.text = autoStr;
            }
        });
        
        // Save repeats the length check, so over-long text is replaced before sending. revAuto is
        // sent as 1 or 0 from the toggle.
        GestureEvent.Get(btnSave).onClick = (btn) =>
        {
            string s = inputField.text;
            if (inputField.text.Length < 0 || inputField.text.Length > 600)
            {
                inputField.text = autoStr;
                s = autoStr;
            }
            var sendData = new
            {
                type = ChatDataConfig.MSG_REQ_TYPE.set_chatset,
                autoMsg = s,
                revAuto = toggle.isOn?1:0
                
            };
            HWChatTool.HWChatMain.SendMsg(sendData);
        };

    }

    public void MainChatSet(JsonData data)
    {
        autoStr = data["autoMsg"].ToString();
        if (ChatSet != null)
        {
            Toggle toggle = HWChatTool.FindGo(ChatSet, TogglePath).GetComponent<Toggle>();
            toggle.isOn = (int) data["revAuto"] == 1;
            InputField inputField = HWChatTool.FindGo(ChatSet, InputFieldPath).GetComponent<InputField>();
            inputField.text = autoStr;
        }
    }
    
    
}
