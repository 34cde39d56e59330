/*
 * Shows a scrolling message. The background grows from 84 to 580 units wide in 0.35 s, then the
 * text slides linearly from x 580 to the negative of its measured width over 55 s. After that,
 * Hide hides the text and shrinks the background back.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoopMessager : MonoBehaviour
{
    public Image background;
    public Text content;

    private float width;
    private Vector2 startVector;
    private Vector2 expandedVector;

    void Awake()
    {
        width = 580;
        startVector = new Vector2(84, 84);
        expandedVector = new Vector2(width, 84);
        background.rectTransform.sizeDelta = startVector;
        content.gameObject.SetActive(false);
    }

    public void Show(string strContent)
    {
        content.text = strContent;

        // This is the width returned by ChickenUtils.GetFontlen for size 24; it is the distance
        // past the left edge where the scroll stops.
        var textWidth = ChickenUtils.GetFontlen(strContent, 24);
        background.rectTransform.DOSizeDelta(expandedVector, 0.35f).OnComplete(() =>
        {
            content.gameObject.SetActive(true);
            var localPosition = content.rectTransform.localPosition;
            localPosition.x = width;
            content.rectTransform.localPosition = localPosition;
            content.rectTransform.DOLocalMoveX(-textWidth, 55).SetEase(Ease.Linear).OnComplete(() => { Hide(); });
        });
    }

    private void Hide()
    {
        content.gameObject.SetActive(false);
        background.rectTransform.DOSizeDelta(startVector, 0.35f);
    }
}
