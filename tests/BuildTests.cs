/*
 * Two checks on the running game: a toast made through the main scene's toast manager is still
 * fading at 2.5 seconds and destroyed by 3.5, and the phone and verification-code checks accept
 * and reject the sample inputs shown.
 */
using UnityEngine.UI;
using Xunit;

public class BuildTests : GameTest
{
    [Fact]
    public void ToastFadesOutAndIsDestroyed()
    {
        Start();
        MainSceneController.Instance.toastManager.CreatToast("你好");
        var toast = Find<Toast>("ToastManager/Toast(Clone)");
        Assert.Contains("ToastManager/Toast(Clone)/text: 你好", Screen);
        Run(2.5f);
        // An alpha strictly between 0.01 and 0.99 shows the fade has started but not finished.
        Assert.InRange(toast.text.color.a, 0.01f, 0.99f);
        Run(1);
        // A destroyed object converts to false, so this checks that the toast was destroyed and
        // not just hidden.
        Assert.False(toast);
        Assert.DoesNotContain("你好", Screen);
    }

    [Fact]
    public void PhoneAndCodeChecks()
    {
        Assert.True(ChickenUtils.validatePhoneNumber("13812345678"));
        Assert.False(ChickenUtils.validatePhoneNumber("12812345678"));
        Assert.False(ChickenUtils.validatePhoneNumber("1381234567"));
        Assert.False(ChickenUtils.validatePhoneNumber("138123456789"));
        Assert.True(ChickenUtils.validateVerifyCode("123456"));
        Assert.False(ChickenUtils.validateVerifyCode("12345"));
        Assert.False(ChickenUtils.validateVerifyCode(null));
    }
}
