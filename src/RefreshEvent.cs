/*
 * Connects a ScrollViewDragEnd on the same object to a pull tip and an inspector-set event.
 * Pulling shows or hides a tip instance kept first in Content, and a completed pull invokes
 * UpdateEvent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class RefreshEvent : MonoBehaviour
{
    public GameObject UpdateTipPre;
    public GameObject Content;
    private GameObject tip;

    [SerializeField]
    private UnityEvent UpdateEvent = new UnityEvent();
    void Start()
    {
        // This needs a ScrollViewDragEnd on the same GameObject; otherwise GetComponent returns
        // null and the assignment throws.
        GetComponent<ScrollViewDragEnd>().pullCallback = (state =>
        {
            ShowTip(state);
        });
        GetComponent<ScrollViewDragEnd>().refreshCallback = UpdateList;
    }

    public void ShowTip(bool state)
    {
        // The tip is created once and then reused; SetSiblingIndex(0) keeps it above the list
        // items.
        if (tip == null)
        {
            tip = Instantiate(UpdateTipPre, Content.transform, false);
            tip.transform.SetSiblingIndex(0);
        }
        if (state)
        {
            tip.SetActive(true);
            tip.transform.SetSiblingIndex(0);
        }
        else
        {
            tip.SetActive(false);
        }
    }

    private void UpdateList()
    {
        UpdateEvent.Invoke();
    }


}
