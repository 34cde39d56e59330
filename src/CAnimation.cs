/*
 * Plays sprite-frame animations on a UI Image. Update steps through the frames of the
 * animationDatas entry whose name matches currentAnimationName, at no more than 30 frames per
 * second. After the pass count set by SetAnimation, it fires onAnimationEnd.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CAnimation : MonoBehaviour
{
    public Image image;
    public List<AnimationData> animationDatas;
    [Serializable]
    public class AnimationData
    {
        public AnimationName name;
        public List<Sprite> frames;
    }

    public enum AnimationName
    {
        Stand,
        Talk,
        MusicStart,
        MusicLoop,
        MusicEnd,
        EatStart,
        EatLoop,
        EatEnd,
        Leap,
        Loading
    }

    private const int LIMIT_FRAME = 30;
    private float frameInterval = 1.0f / LIMIT_FRAME;
    private float frameTimer;
    private int frameIndex;
    private int loopTime = 1;
    private int loopIndex = 0;
    public AnimationName currentAnimationName;
    public UnityAction<AnimationName> onAnimationEnd;

    public void SetOnAnimationEnd(UnityAction<AnimationName> callback)
    {
        onAnimationEnd = callback;
    }

    void Awake()
    {
        if (image == null)
        {
            image = GetComponentInChildren<Image>();
        }
    }

    private void Update()
    {
        // Leftover time is dropped when the timer resets, so each Update advances at most one
        // frame. At 20 fps, every 0.05 s Update passes the 1/30 s threshold, so the clip plays at
        // 20 frames per second.
        frameTimer += Time.deltaTime;
        if (frameTimer >= frameInterval)
        {
            var data = GetCurrentAnimation().frames;
            image.sprite = data[frameIndex];
            image.SetNativeSize();
            frameTimer = 0;
            frameIndex++;

            // After the last frame the index wraps to 0. With loopTime 2 and 10 frames, the
            // callback fires after the 20th frame and playback keeps looping.
            if (frameIndex >= data.Count)
            {
                frameIndex = 0;

                loopIndex++;
                if (loopIndex >= loopTime)
                {
                    loopIndex = 0;
                    //loop end
                    onAnimationEnd?.Invoke(currentAnimationName);
                }
            }
        }
    }

    public void SetAnimation(AnimationName name, int lt = 1)
    {
        currentAnimationName = name;
        frameIndex = 0;
        frameTimer = 0;
        loopTime = lt;
        loopIndex = 0;
    }

    /// <summary>
    /// This is a linear search: the first matching entry wins, and it returns null when nothing
    /// matches.
    /// </summary>
    private AnimationData GetCurrentAnimation()
    {
        foreach (var animationData in animationDatas)
        {
            if (animationData.name == currentAnimationName)
            {
                return animationData;
            }
        }

        return null;
    }
}
