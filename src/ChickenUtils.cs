/*
 * Static helpers for Unity UI code: logging that forwards to Unity's console, format checks for
 * phone numbers and six-character codes, button cooldowns and pixel-width measurement of text. The
 * cooldowns run as coroutines on the caller's MonoBehaviour. If that behaviour is destroyed or its
 * GameObject is deactivated before the wait ends, the coroutine stops and the button stays
 * non-interactable.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ChickenUtils
{
    public static void LogInfo(string logStr)
    {
        LogInfo(logStr, null);
    }
    public static void LogInfo(string logStr, Object context)
    {
        Debug.Log(logStr, context);
    }

    public static void LogError(string logStr)
    {
        LogError(logStr, null);
    }
    public static void LogError(string logStr, Object context)
    {
        Debug.LogError(logStr, context);
    }

    /// <summary>
    /// 电话号码格式校验
    /// </summary>
    /// <param name="phoneNumber"></param>
    /// <returns></returns>
    public static bool validatePhoneNumber(string phoneNumber)
    {
        // Accepts exactly 11 digits that start with 1 and then 3, 4, 5, 7 or 8. For example,
        // 13812345678 passes, while 16812345678 and 1381234567 fail. A null argument makes IsMatch
        // throw.
        return (new Regex(@"^1[34578]\d{9}$").IsMatch(phoneNumber) && phoneNumber.Length == 11);
    }

    /// <summary>
    /// 校验验证码
    /// </summary>
    /// <param name="verifyCode"></param>
    /// <returns></returns>
    public static bool validateVerifyCode(string verifyCode)
    {
        // Only the length is checked, so any six characters pass, digits or not; null returns
        // false instead of throwing.
        return (verifyCode != null && verifyCode.Length == 6);
    }

    /// <summary>
    /// 按钮点击冷却，单位为秒
    /// </summary>
    /// <param name="mb">按钮的父脚本</param>
    /// <param name="button">按钮</param>
    /// <param name="cd">冷却持续时间</param>
    public static void SetButtonCooldown(MonoBehaviour mb, Button button, float cd = 0.15f)
    {
        mb.StartCoroutine(CooldownLoop(button, cd));
    }

    private static IEnumerator CooldownLoop(Button button, float cd = 0.15f)
    {
        // A negative duration becomes 0.1 seconds, while zero is kept as it is.
        cd = (cd < 0 ? 0.1f : cd);
        button.interactable = false;
        yield return new WaitForSeconds(cd);
        button.interactable = true;
    }

    /// <summary>
    /// 带倒计时显示的按钮冷却，单位为秒
    /// </summary>
    /// <param name="mb">按钮的父脚本</param>
    /// <param name="button">按钮</param>
    /// <param name="cd">冷却持续时间, 整数</param>
    /// <param name="showCD">是否显示剩余时间，制作完成后默认修改了自身的text属性</param>
    public static void SetButtonCooldownBySeconds(MonoBehaviour mb, Button button, int cd = 1, bool showCD = false)
    {
        mb.StartCoroutine(CooldownLoopBySeconds(button, cd, showCD));
    }
    private static IEnumerator CooldownLoopBySeconds(Button button, int cd = 1, bool showCD = false)
    {
        // The button needs a child Text; without one, reading its text throws before the button is
        // disabled.
        Text buttonText = button.GetComponentInChildren<Text>();
        string rawText = buttonText.text;
        button.interactable = false;
        // Counts down in whole seconds. With cd = 3 the label shows 3秒, 2秒 and 1秒 for one second
        // each, so the button stays disabled for about 3 seconds. A cd of 0 or less skips the loop
        // and re-enables the button at once.
        while (cd > 0)
        {
            if (showCD)
            {
                buttonText.text = (cd + "秒");
            }
            yield return new WaitForSeconds(1);
            cd--;
        }
        button.interactable = true;
        if(showCD)
        {
            // Puts back the label captured before the countdown.
            buttonText.text = rawText;
        }
    }
    /// <summary>
    /// 获取字符串在UI的Text组件中显示的长度
    /// </summary>
    /// <param name="str"></param>
    /// <param name="fontSize"></param>
    /// <returns></returns>
    public static int GetFontlen(string str, int fontSize)
    {
        int lenth = 0;
        // Builds a dynamic font at the requested size from the system's Arial and rasterizes the
        // glyphs of str. It then sums each character's advance into a width in pixels; for
        // example, advances of 8, 9 and 8 give 25. The font is destroyed before returning.
        Font font = Font.CreateDynamicFontFromOSFont("Arial", fontSize);
        font.RequestCharactersInTexture(str);//设置要获得长度的文本  
        for (int j = 0; j < str.Length; j++)
        {
            CharacterInfo character;
            font.GetCharacterInfo(str[j], out character);
            lenth += character.advance;
        }
        Object.Destroy(font);
        return lenth;
    }
}
