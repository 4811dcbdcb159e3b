/*
 * Holds process-wide settings: the on-device directories for asset bundles and user data, a hook
 * for fallback launcher strings, and an iOS flag. Both directories are fixed from
 * persistenDataPath when the class is first used.
 */
using UnityEngine;

namespace MobileGameDemo
{
    public class PublicInfo
    {
        // 客户端的AB生成目录对应 的 手机中目录
        // 在其他项目中的apk和它们不同，主要跟 apk 文件夹名称 有关系
        public static string ClientABsPersistentDataPath = persistenDataPath() + "/MHSY/ABs";


        public static string ClientUserPersistentDataPath = persistenDataPath() + "/MHSY/User";

        // 如果没有在服务器取到某个keyvaule，则使用本文件中 获取的字符串
        public delegate string GetLauncherStr(uint key);
        public static GetLauncherStr GetLauncherStrHandle = null;

        // IOS 版本技术中，假装没有连接成功
        public static bool mIOSFake = false;

        static string _persistentDataPath = null;
        /// <summary>
        /// Computed once and cached; on Android it asks the current activity for getFilesDir
        /// through JNI, and elsewhere it uses Application.persistentDataPath.
        /// </summary>
        public static string persistenDataPath()
        {
            if (_persistentDataPath == null)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        _persistentDataPath = jc.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
                    }
                }
                else
                {
                    _persistentDataPath = Application.persistentDataPath;
                }
            }
            return _persistentDataPath;
        }
    }
}
