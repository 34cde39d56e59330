/*
 * Creates the ad SDK's shared loader once, on the first splash-ad request; later calls reuse it.
 */
using UnityEngine;
using ByteDance.Union;


public class AdsHelper : MonoBehaviour
{
    private static AdNative adNative;

    void Start()
    {
    }

    void Update()
    {

    }


    /// <summary>
    /// 加载开屏广告
    /// </summary>
    public static void LoadSplashAd()
    {
        if (adNative == null)
        {
            adNative = SDK.CreateAdNative();
        }

    }
}
