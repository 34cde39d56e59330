/*
 * Collects an invite code and submits it. Each code change enables the commit button only once the
 * code fills every code slot. A commit first checks the code, and only if that succeeds submits
 * it. Any non-empty "message" string in the JSON reply of either failure or the final success is
 * shown as a toast.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteCodeViewController : BaseViewController {

    public CodeInput  codeInput;
    public  Button buttonCommit;
    public Button buttonBack;
    private string inviteCode;

    void  Awake(){
		codeInput.SetOnCodeChangedListener(OnInviteCodeChanged);
        buttonCommit.onClick.AddListener(OnButtonCommitClicked);
        buttonBack.onClick.AddListener(OnButtonBackClicked);
    }
	private void OnButtonBackClicked(){
        SendMsg(Constants.EVENT_CLOSE_VIEW, viewName);
        ChickenUtils.SetButtonCooldown(this, buttonBack, 0.15f);
	}
	//接受邀请按钮
	void OnButtonCommitClicked(){	
        ChickenUtils.LogError(inviteCode);
		// The put request is nested in the check's success callback, so it runs only after the
		// check passes. All three callbacks read their reply the same way.
		NetInterface.getCheckInvite(inviteCode,(sucMsg)=>{
			NetInterface.getPutInviteMaster(inviteCode,(successMsg)=>{
                var json = new JSONObject(successMsg);
                if (json != null)
                {
                    var message = json.GetField("message");
                    if (message != null && message.IsString && !string.IsNullOrEmpty(message.str))
                    {
                        toastManager.CreatToast(message.str);
                    }
                }
            }, (falidMsg)=>{
                var json = new JSONObject(falidMsg);
                if (json != null)
                {
                    var message = json.GetField("message");
                    if (message != null && message.IsString && !string.IsNullOrEmpty(message.str))
                    {
                        toastManager.CreatToast(message.str);
                    }
                }
            });
		},(falidMsg)=>{
            var json = new JSONObject(falidMsg);
            if (json != null)
            {
                var message = json.GetField("message");
                if (message != null && message.IsString && !string.IsNullOrEmpty(message.str))
                {
                    toastManager.CreatToast(message.str);
                }
            }
        });
        // The cooldown starts as soon as the request is sent, not when a reply arrives.
        ChickenUtils.SetButtonCooldown(this, buttonCommit, 0.15f);
	}

	private void OnInviteCodeChanged(string code)
    {
        // With six code slots, a five-character code keeps the button disabled and a six-character
        // code enables it.
        buttonCommit.interactable = code.Length >= codeInput.codeTexts.Count;
		inviteCode = code;
	}
}
