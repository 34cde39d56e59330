/*
 * Provides a shared base for screen views. A toast manager, a message callback, the view's enum
 * name and a dialog callback are assigned through public properties. The lifecycle hooks only log,
 * and a back press asks for this view to be closed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class BaseViewController : MonoBehaviour, IViewController {
	private ToastManager mToastManager;
	private Action<string, object> mMessager;
	private MainSceneController.ViewEnum mName;
	private Action<string, UnityAction<bool>> mShowDialog;

	public ToastManager toastManager{
		get{ return mToastManager; }
		set{ mToastManager = value; }
	}

	public Action<string, object> SendMsg{
		get{ return mMessager; }
		set{ mMessager = value; }
	}

	public MainSceneController.ViewEnum viewName{
		get{ return mName; }
		set{ mName = value; }
	}

	public Action<string, UnityAction<bool>> ShowDialog{
		get{ return mShowDialog; }
		set{ mShowDialog = value; }
	}

	public virtual void OnClosed(){
		ChickenUtils.LogInfo ("------View " + viewName + " Closed--------------");
	}

	public virtual void OnHiden(){
		ChickenUtils.LogInfo ("------View " + viewName + " Hiden--------------");
	}

	public virtual void OnShown(){
		ChickenUtils.LogInfo ("------View " + viewName + " Shown--------------");
	}

	public virtual void OnOpen(){
		ChickenUtils.LogInfo ("------View " + viewName + " Open--------------");
	}

	/// <summary>
	/// Count is ignored here. SendMsg must be assigned before a back press, or Invoke throws a
	/// NullReferenceException.
	/// </summary>
	public virtual void OnBackPressed(int Count){
		SendMsg.Invoke (Constants.EVENT_CLOSE_VIEW, viewName);
	}
}
