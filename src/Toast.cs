/*
 * A toast that shows its text, waits 2 seconds, fades its image and text out over 1 second, then
 * runs the callback and destroys itself.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class Toast : MonoBehaviour
{
    public Image image;
    public Text text;
    public void InitToast(string str, Action callback)
    {
        text.text = str;
        FadeOut(callback);
    }
    public void FadeOut(Action callback)
    {
        image.DOFade(0, 1f).SetDelay(2.0f).OnComplete(() => { callback(); Destroy(gameObject); });
        text.DOFade(0, 1f).SetDelay(2.0f);
    }
    public void Move(float speed, int targetPos)
    {
        // The target y is the row index times the image height plus 60: index 2 with an 80-pixel
        // image moves to 220.
        transform.DOLocalMoveY(targetPos * image.rectTransform.sizeDelta.y + 60, speed);
    }
}
