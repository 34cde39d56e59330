/*
 * Runs phone-and-code sign-in, or phone binding, depending on the static loginType. Typed values
 * are kept in fields, and the login button is enabled only while both values pass validation. The
 * Interface string decides which requests the send-code and login buttons make. A successful login
 * opens the Home view, records the user id with Tracking and marks the user as logged in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginViewController : BaseViewController{

    public Text title;
	public Button loginButton;
	public Button verifyCodeButton;
	public Button backButton;
	public InputField inputPhone;
	public InputField inputCode;
    public string Interface;
	private string strVerifyCode;
	private string strPhoneNumber;
    /// <summary>
    /// Static, so one value is shared by every instance. Only "normal" gives the login title; any
    /// other value, null included, gives the phone-binding title.
    /// </summary>
    internal static string loginType;


	void Awake(){
		loginButton.onClick.AddListener (OnBtnLoginClicked);
		verifyCodeButton.onClick.AddListener (OnBtnSendVerifyCodeClicked);
		backButton.onClick.AddListener (OnBtnBackClicked);
		inputCode.onValueChanged.AddListener (OnVerifyCodeInputChanged);	
		inputPhone.onValueChanged.AddListener (OnPhoneInputChanged);
	}
	public override void OnOpen () {
		// Each open starts from empty inputs and fields, so values from an earlier showing cannot
		// enable login.
		inputCode.text = strVerifyCode = "";
		inputPhone.text = strPhoneNumber = "";
		loginButton.interactable = false;
        verifyCodeButton.interactable = true;
        verifyCodeButton.GetComponentInChildren<Text>().text = "获取验证码";
        title.text = loginType == "normal" ? "登录" :"绑定手机号";
    }

    public void OnBtnBackClicked(){
		SendMsg(Constants.EVENT_CLOSE_VIEW,viewName);
	}


	public void OnPhoneInputChanged(string phone){
        ChickenUtils.LogInfo(phone);
        strPhoneNumber = phone;
        // Both input handlers recompute the same condition, so editing either field can enable or
        // disable the login button.
        loginButton.interactable = ChickenUtils.validatePhoneNumber (strPhoneNumber)&&ChickenUtils.validateVerifyCode(strVerifyCode);
	}

	public void OnVerifyCodeInputChanged(string code){
        strVerifyCode = code;
        loginButton.interactable = ChickenUtils.validatePhoneNumber (strPhoneNumber)&&ChickenUtils.validateVerifyCode(strVerifyCode);
	}

	public void OnBtnLoginClicked(){
		// Validation runs again before any request is sent. A failing check shows a toast and
		// returns without sending.
		if (!ChickenUtils.validatePhoneNumber (strPhoneNumber)) {
			toastManager.CreatToast ("请输入正确的手机号");
			return;
		}
		if (!ChickenUtils.validateVerifyCode (strVerifyCode)) {
			toastManager.CreatToast ("请输入6位验证码");
			return;
		}

        // With this Interface value, the WeChat token from UserData is sent along with the phone
        // and code. Any other value uses the plain phone login.
        if(Interface == "/api/user/existMobile")
        {
            NetInterface.sendWechatLogin(strPhoneNumber, strVerifyCode, UserData.Instance.userWXToken, (sucMsg) => {
                SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Home);
                Tracking.Instance.register("" + UserData.Instance.userId);
                Tracking.Instance.login("" + UserData.Instance.userId);
                UserData.Instance.logged = true;
            }, (faildMsg) => {
                toastManager.CreatToast("微信登陆失败,请重试");
            });
        }
        else
        {
            NetInterface.SendLogin(strPhoneNumber, strVerifyCode, (sucMsg) => {
                SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Home);
                Tracking.Instance.register("" + UserData.Instance.userId);
                Tracking.Instance.login("" + UserData.Instance.userId);
                UserData.Instance.logged = true;
            }, (faildMsg) => {
                toastManager.CreatToast("手机号登陆失败,请重试");
            });
        }
    }

	public void OnBtnSendVerifyCodeClicked(){
		if (!ChickenUtils.validatePhoneNumber (strPhoneNumber)) {
			toastManager.CreatToast ("请输入正确的手机号");
			return;
		}
        // The button is disabled before the request. Every failure path turns it back on, while
        // success starts a 60-second cooldown instead.
        verifyCodeButton.interactable = false;
        if (Interface == "/api/user/existMobile")
        {
            // Here the code is sent only after the existence request succeeds. A failure at either
            // step shows the server error through showErrorToast.
            NetInterface.sendIsUserExsitMobile(strPhoneNumber, (sucMsg) => {
                NetInterface.SendMobileCode(strPhoneNumber, (successMsg) => {
                    toastManager.CreatToast("发送验证码请求成功");
                    ChickenUtils.SetButtonCooldownBySeconds(this, verifyCodeButton, 60, true);
                }, (faildMsg) => {
                    verifyCodeButton.interactable = true;
                    MainSceneController.showErrorToast(faildMsg);
                });
            }, (faildMsg) => {
                verifyCodeButton.interactable = true;
                MainSceneController.showErrorToast(faildMsg);
            });
        }
        else
        {
            NetInterface.SendMobileCode(strPhoneNumber, (sucMsg) => {
                toastManager.CreatToast("发送验证码请求成功");
                ChickenUtils.SetButtonCooldownBySeconds(this, verifyCodeButton, 60, true);
            }, (faildMsg) => {
                verifyCodeButton.interactable = true;
                toastManager.CreatToast("发送验证码请求失败,请重试");
            });
        }
	}
}
