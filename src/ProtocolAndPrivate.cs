/*
 * Drives a consent popup with three panels: a summary (panelTotal), a detail view (panelDetail)
 * and a dialog (panelDialog), plus two tabs switching between privacy and protocol content. Awake
 * wires every button and leaves the object hidden, and Show opens it on a tab. The agree callback
 * registered through OnAgreement runs when the summary's agree button closes the popup. Declining
 * on the summary moves to the dialog; declining there quits the application, while agreeing
 * returns to the summary.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProtocolAndPrivate : MonoBehaviour
{
    public Button buttonProtocol;
    public Button buttonPrivate;
    public Button buttonClose;


    public Button buttonAgreement;
    public Button buttonDisagreement;

    public Button buttonAgreementTotal;
    public Button buttonDisagreementTotal;

    public Button buttonAgreementDialog;
    public Button buttonDisagreementDialog;

    public Button buttonViewDetail;

    public GameObject panelDetail;
    public GameObject panelTotal;
    public GameObject panelDialog;

    public GameObject contentPrivate;
    public GameObject contentProtocol;

    private Text textButtonPrivate;
    private Text textButtonProtocol;

    /// <summary>
    /// Dark grey marks the selected tab label and light grey the other one.
    /// </summary>
    private Color focusColor = new Color(0.2823529f, 0.2823529f, 0.2823529f);
    private Color unfocusColor = new Color(0.7333333f, 0.7333333f, 0.7333333f);

    private bool showAgreement = true;

    private UnityAction onAgreement;
    private UnityAction onFail;
    private bool readPrivate;
    private bool readProtocol;

    private void Awake()
    {
        // Optional panels and buttons are tested with Unity's object null check, so any of them
        // can be left unassigned.
        if (panelTotal)
        {
            panelTotal.SetActive(true);
        }

        if (panelDetail)
        {
            panelDetail.SetActive(false);
        }

        if (panelDialog)
        {
            panelDialog.SetActive(false);
        }

        // The popup starts hidden until Show activates it. The tab label Texts sit on the same
        // objects as the tab buttons.
        gameObject.SetActive(false);
        textButtonPrivate = buttonPrivate.GetComponent<Text>();
        textButtonProtocol = buttonProtocol.GetComponent<Text>();
        buttonClose.onClick.AddListener(() =>
        {
            // When a detail panel exists, close only goes from the detail view back to the summary
            // and never hides the popup.
            if (panelDetail)
            {
                panelDetail.SetActive(false);
                panelTotal.SetActive(true);
                return;
            }

            gameObject.SetActive(false);
        });
        if (buttonAgreementTotal)
        {
            buttonAgreementTotal.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);

                onAgreement?.Invoke();
            });
        }

        if (buttonDisagreementTotal)
        {
            buttonDisagreementTotal.onClick.AddListener(() =>
            {
                panelDialog.SetActive(true);
                panelTotal.SetActive(false);
            });
        }

        if (buttonViewDetail)
        {
            buttonViewDetail.onClick.AddListener(() =>
            {
                panelTotal.SetActive(false);
                panelDetail.SetActive(true);
            });
        }


        if (buttonAgreementDialog)
        {
            buttonAgreementDialog.onClick.AddListener(() =>
            {
                panelDialog.SetActive(false);
                panelTotal.SetActive(true);
            });
        }

        if (buttonDisagreementDialog)
        {
            buttonDisagreementDialog.onClick.AddListener(() =>
            {
                Application.Quit();
            });
        }

        // Tab clicks reuse the agreement flag from the last Show call.
        buttonPrivate.onClick.AddListener(() => { Show(0, showAgreement); });

        buttonProtocol.onClick.AddListener(() => { Show(1, showAgreement); });
    }

    public void Show(int type = 0, bool withAgreement = true)
    {
        showAgreement = withAgreement;
        gameObject.SetActive(true);
        // Type 0 selects the privacy tab and any other value selects the protocol tab. The
        // selected tab's button is disabled so it cannot be clicked again.
        if (type == 0)
        {
            buttonPrivate.interactable = false;
            buttonProtocol.interactable = true;

            textButtonPrivate.color = focusColor;
            textButtonProtocol.color = unfocusColor;

            contentPrivate.SetActive(true);
            contentProtocol.SetActive(false);
            readPrivate = true;
        }
        else
        {
            buttonPrivate.interactable = true;
            buttonProtocol.interactable = false;
            textButtonPrivate.color = unfocusColor;
            textButtonProtocol.color = focusColor;

            contentPrivate.SetActive(false);
            contentProtocol.SetActive(true);
            readProtocol = true;
        }
    }

    public void OnAgreement(UnityAction action, UnityAction fail)
    {
        onAgreement = action;
        onFail = fail;
    }
}
