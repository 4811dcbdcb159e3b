// Unity 替身 (stand-in): 时间, 平台, 设备, 日志与输入. 没有播放器, 浏览器, JVM 与键盘: 宿主读写这里的值.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static Stopwatch sClock = Stopwatch.StartNew();

        public static float unscaledDeltaTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)sClock.Elapsed.TotalSeconds; }
        }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
        public static int width
        {
            get { return 960; }
        }

        public static int height
        {
            get { return 640; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
    }

    public static class Application
    {
        // 宿主读取: Quit 次数与 OpenURL 打开过的地址
        public static int quitCount;
        public static List<string> openedURLs = new List<string>();

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer here, unlike Unity, which reports the platform actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string persistentDataPath { get; set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only logs and counts the call, unlike a Unity player, which closes the application.
            quitCount++;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
            openedURLs.Add(url);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        // 设备一方: 宿主按 Java 字段或方法名登记的回答
        public static Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();

        public T GetStatic<T>(string fieldName)
        {
            return Call<T>(fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)answers[methodName](args);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public enum KeyCode
    {
        Alpha1 = 49,
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            // Always false, unlike Unity, which reports whether the key went down this frame.
            return false;
        }
    }
}
