/*
 * Mirrors an InputField into a row of Text cells, one character per cell, and reports only the
 * characters that fit to the listener set with SetOnCodeChangedListener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CodeInput : MonoBehaviour
{
    public InputField inputField;
    public List<Text> codeTexts;

    private UnityAction<string> OnCodeChanged;

    public void SetOnCodeChangedListener(UnityAction<string> listener)
    {
        OnCodeChanged = listener;
    }

    private void Awake()
    {
        inputField.onValueChanged.AddListener(OnCodeValueChanged);
        foreach (var text in codeTexts)
        {
            text.text = "";
        }
    }


    /// <summary>
    /// With four cells, "123456" fills 1, 2, 3, 4 and reports "1234", while "12" leaves the last
    /// two cells empty.
    /// </summary>
    private void OnCodeValueChanged(string text)
    {
        var allCode = "";
        for (var i = 0; i < codeTexts.Count; i++)
        {
            var value = "";
            if (text.Length > i)
            {
                value += text[i];
            }

            codeTexts[i].text = value;
            allCode = allCode + value;
        }
        OnCodeChanged?.Invoke(allCode);
    }
}
