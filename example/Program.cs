/*
 * Runs the launcher as a console program. It points persistent data at a folder beside the
 * executable, answers the two Java lookups the SDK helper makes, and serves updates locally on
 * port 8765. It then loops frames until the manager's finish callback fires or Application.Quit is
 * called. Each frame prints labels whose text changed, and while a message box is shown it waits
 * for a line of input and then clicks the box's button.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// 示例: 启动更新服务器替身, 搭建启动器画面, 按真实时间运行帧, 打印变化的文字, 回车点击消息框
/// </summary>
public static class Program
{
    public static void Main()
    {
        string baseDir = AppContext.BaseDirectory;
        Application.persistentDataPath = Path.Combine(baseDir, "PersistentData");
        // currentActivity answers with an AndroidJavaClass, so the chained Call in
        // Launcher.callSdkApi reaches the GetSdkInfo answer below.
        AndroidJavaObject.answers["currentActivity"] = args => new AndroidJavaClass("com.unity3d.player.UnityPlayerActivity");
        AndroidJavaObject.answers["GetSdkInfo"] = args => "SdkName=NONE|Channel=1";

        using (new UpdateServer(Path.Combine(baseDir, "update-server"), 8765))
        {
            bool finished = false;
            bool inputEnded = false;
            LauncherScene.Build().mHandleFinish = () => finished = true;
            Dictionary<UILabel, string> printed = new Dictionary<UILabel, string>();
            Stopwatch clock = Stopwatch.StartNew();
            while (!finished && Application.quitCount == 0)
            {
                // Covers everything since the last restart, including the 16 ms sleep and any wait
                // for input.
                float delta = (float)clock.Elapsed.TotalSeconds;
                clock.Restart();
                MonoBehaviour.RunFrame(delta);
                foreach (UILabel label in GameObject.Find("UI Root").GetComponentsInChildren<UILabel>(false))
                {
                    string last;
                    // Shadow copies are skipped. A label is printed the first time it has text and
                    // again only when that text differs from what was last printed for it.
                    if (label.name != "Shadow" && label.text != null && (!printed.TryGetValue(label, out last) || last != label.text))
                    {
                        printed[label] = label.text;
                        Console.WriteLine("[{0}] {1}", label.name, label.text);
                    }
                }
                GameObject box = LauncherScene.ShownBox();
                if (box != null)
                {
                    Console.WriteLine("(Enter: 点击按钮)");
                    if (Console.ReadLine() == null)
                    {
                        // 输入已结束: 第一次仍算回车, 再次遇到时消息框仍在, 不会再有输入, 结束示例
                        if (inputEnded)
                        {
                            break;
                        }
                        inputEnded = true;
                    }
                    LauncherScene.Click(box);
                }
                Thread.Sleep(16);
            }
        }
    }
}
