/*
 * Static helpers the update launcher uses to load prefabs from Resources, reach methods on the
 * current Android activity, and turn SDK info strings into key/value maps. They keep no state, so
 * they can be called in any order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 启动器: 为资源更新提供预设加载与SDK接口
/// </summary>
public class Launcher
{
    // 通过 Resources 加载预设
    public static GameObject GetPrefab(string name)
    {
        return Resources.Load(name) as GameObject;
    }

    // 调用安卓 Activity 上的SDK接口
    public static T callSdkApi<T>(string api, params object[] args)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return jc.GetStatic<AndroidJavaObject>("currentActivity").Call<T>(api, args);
        }
    }

    // SDK信息字符串 "key=value|key=value" 转为字典, 没有 '=' 的部分跳过
    public static Dictionary<string, string> SplitStringToDic(string str)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (string item in str.Split('|'))
        {
            int index = item.IndexOf('=');
            if (index < 0)
            {
                continue;
            }
            // Only the first '=' splits an item, so "a=b=c" gives key "a" and value "b=c". A later
            // duplicate key overwrites the earlier one, and "=x" gives an empty key.
            dic[item.Substring(0, index)] = item.Substring(index + 1);
        }
        return dic;
    }
}
