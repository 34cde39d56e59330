/*
 * An order row whose two buttons copy the order number or express number text to the system
 * clipboard through GUIUtility.systemCopyBuffer, then show a confirmation toast.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderItem : MonoBehaviour
{
    public Text textName;
    public Text textTime;
    public Text textAction;
    public Text textOrderNumber;
    public Text textAddress;
    public Text textExpressNumber;
    public Text textStatus;
    public Button buttonCopyOrderNumber;
    public Button buttonCopyExpressNumber;

    /// <summary>
    /// This is internal so code in the same assembly can assign it. While it is null, the copy
    /// still happens but no toast appears.
    /// </summary>
    internal ToastManager toastManager;

    private void Awake()
    {
        buttonCopyOrderNumber.onClick.AddListener(OnCopyOrderNumberToSystemBuffer);
        buttonCopyExpressNumber.onClick.AddListener(OnCopyExpressNumberToSystemBuffer);
    }

    private void OnCopyExpressNumberToSystemBuffer()
    {
        GUIUtility.systemCopyBuffer = textExpressNumber.text;
        toastManager?.CreatToast("复制快递单号成功");
    }

    private void OnCopyOrderNumberToSystemBuffer()
    {
        GUIUtility.systemCopyBuffer = textOrderNumber.text;
        toastManager?.CreatToast("复制订单号成功");
    }
}
