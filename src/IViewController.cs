using System;
using UnityEngine.Events;

/// <summary>
/// What the screen controller sets on every screen and the lifecycle hooks it calls.
/// </summary>
public interface IViewController
{
    ToastManager toastManager { get; set; }
    Action<string, object> SendMsg { get; set; }
    MainSceneController.ViewEnum viewName { get; set; }
    Action<string, UnityAction<bool>> ShowDialog { get; set; }
    void OnOpen();
    void OnClosed();
    void OnHiden();
    void OnShown();
    void OnBackPressed(int Count);
}
