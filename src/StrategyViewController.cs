using UnityEngine.Events;

public class StrategyViewController : BaseViewController
{
    /// <summary>
    /// Run when the page closes.
    /// </summary>
    public UnityAction callback;

    public override void OnClosed()
    {
        base.OnClosed();
        callback?.Invoke();
    }
}
