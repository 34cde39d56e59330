/*
 * A notice panel that Show fills with a title and text and then activates. The action button
 * appears only when active is non-empty and runs callback, while the close button hides the panel
 * and then runs closeCallback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SystemNotice : MonoBehaviour
{
    public Button buttonClose;
    public Button buttonAction;
    public Text title;
    public Text content;
    // Use this for initialization
    void Awake()
    {
        buttonClose.onClick.AddListener(() => { this.gameObject.SetActive(false); });
    }
    public void Show(string strTitle, string strContent, string active, UnityAction callback, UnityAction closeCallback)
    {
        title.text = strTitle;
        content.text = strContent;
        this.gameObject.SetActive(true);
        buttonAction.gameObject.SetActive(!string.IsNullOrEmpty(active));
        buttonAction.onClick.RemoveAllListeners();
        buttonAction.onClick.AddListener(callback);

        // Rebuilding the close listeners on each Show keeps closeCallbacks from earlier calls from
        // stacking up.
        buttonClose.onClick.RemoveAllListeners();
        buttonClose.onClick.AddListener(() => { this.gameObject.SetActive(false); });
        buttonClose.onClick.AddListener(closeCallback);

    }
}
