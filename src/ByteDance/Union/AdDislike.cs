using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>
    /// Thin wrapper over the Android "dislike" object; every call goes through JNI, so it only
    /// works on Android.
    /// </summary>
    public sealed class AdDislike
    {
        /// <summary>
        /// AdDislike Java 对象
        /// </summary>
        readonly AndroidJavaObject ad;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="ad"></param>
        internal AdDislike(AndroidJavaObject ad)
        {
            this.ad = ad;
        }

        /// <summary>
        /// 加载不喜欢弹窗
        /// </summary>
        public void ShowDislikeDialog()
        {
            ad.Call("showDislikeDialog");
        }

        /// <summary>
        /// 设置回调监听
        /// </summary>
        /// <param name="listener"></param>
        public void SetDislikeInteractionCallback(IDislikeInteractionListener listener)
        {
            // The listener is wrapped in a Java-side callback proxy before being handed to the
            // Android object.
            var callback = new DislikeInteractionCallback(listener);
            ad.Call("setDislikeInteractionCallback", callback);
        }
    }
}
