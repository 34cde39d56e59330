using System.Collections.Generic;
using UnityEngine;

public class ToastManager : MonoBehaviour
{
    public GameObject toastPrefab;
    private List<Toast> toasts = new List<Toast>();

    /// <summary>
    /// Shows a toast from the prefab; the older toasts still on screen move up one place each.
    /// </summary>
    public void CreatToast(string str)
    {
        Toast toast = Instantiate(toastPrefab, transform).GetComponent<Toast>();
        toasts.Add(toast);
        toast.InitToast(str, () => { toasts.Remove(toast); });
        for (int i = 0; i < toasts.Count - 1; i++)
        {
            toasts[i].Move(0.2f, toasts.Count - 1 - i);
        }
    }
}
