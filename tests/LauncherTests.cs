/*
 * Drives the launcher scene that LauncherScene.Build creates against a local UpdateServer, which
 * serves files from a temp folder owned by each test, and steps frames until the manager reports
 * it has finished or a message box appears. The constructor points the static persistent paths
 * into that folder and stubs the Android SDK answers, and Dispose removes the scene, the server
 * and the folder. Each test writes its server content and persistent data before calling
 * StartServer and StartScene, because the first test shows that stale data is cleared during Build
 * itself. The helpers build the zip bundles and MD5 list XML that the update code reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using GameResUpdate;
using MobileGameDemo;
using UnityEngine;
using Xunit;

// 启动器: 经由示例搭建的场景与 GameResUpdateMng, 每个测试有自己的服务器内容与持久化目录
public class LauncherTests : IDisposable
{
    /// <summary>
    /// The port must match the one passed in StartServer, and this address is written into
    /// Version.bytes.
    /// </summary>
    const string Server = "http://127.0.0.1:8765";
    /// <summary>
    /// Relative path used both under the persistent ABs folder and under a version folder on the
    /// server.
    /// </summary>
    const string MD5Path = "Client/GameRes/Resources/MD5File.txt.bytes";

    /// <summary>
    /// xUnit creates one instance per test, so each test gets its own folder.
    /// </summary>
    string mDir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
    string mServerDir;
    string mABs;
    UpdateServer mServer;
    GameResUpdateMng mMng;
    /// <summary>
    /// Counts calls to mHandleFinish, so a test can catch a second completion as well as a missing
    /// one.
    /// </summary>
    int mFinished;

    public LauncherTests()
    {
        // These are static, so every test must set them again before it builds a scene.
        Application.persistentDataPath = mDir;
        mABs = PublicInfo.ClientABsPersistentDataPath = mDir + "/MHSY/ABs";
        PublicInfo.ClientUserPersistentDataPath = mDir + "/MHSY/User";
        mServerDir = Directory.CreateDirectory(mDir + "/server").FullName;
        // Cleared so that the URL assertion sees only the URLs this test opened.
        Application.openedURLs.Clear();
        AndroidJavaObject.answers["currentActivity"] = args => new AndroidJavaClass("com.unity3d.player.UnityPlayerActivity");
        // The "SdkName=NONE" value is the key that ForceUpdate.txt is searched by.
        AndroidJavaObject.answers["GetSdkInfo"] = args => "SdkName=NONE|Channel=1";
    }

    public void Dispose()
    {
        // The scene must be gone before the folder is deleted, because it holds files under that
        // folder.
        StopScene();
        if (mServer != null)
        {
            mServer.Dispose();
        }
        Directory.Delete(mDir, true);
    }

    /// <summary>
    /// Zips one entry; ToArray still works after the archive is disposed and closes the stream, and
    /// disposing is needed because the zip directory is written then.
    /// </summary>
    static byte[] Bundle(string name, byte[] data)
    {
        MemoryStream ms = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            using (Stream s = zip.CreateEntry(name).Open())
            {
                s.Write(data, 0, data.Length);
            }
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Takes triples of path, md5 and size, one File element each; a length that is not a multiple
    /// of three throws IndexOutOfRangeException.
    /// </summary>
    static byte[] MD5List(params string[] fileMd5Size)
    {
        StringBuilder xml = new StringBuilder("<MD5File>");
        for (int i = 0; i < fileMd5Size.Length; i += 3)
        {
            xml.AppendFormat("<File fpath=\"{0}\" md5=\"{1}\" size=\"{2}\" />", fileMd5Size[i], fileMd5Size[i + 1], fileMd5Size[i + 2]);
        }
        return Bundle("MD5File.txt", Encoding.UTF8.GetBytes(xml.Append("</MD5File>").ToString()));
    }

    static string Str(uint key)
    {
        return FontTextPropertyMgr.GetStr(key);
    }

    static string Label(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    static string Msg(GameObject box)
    {
        return box.transform.FindChild("Msg").GetComponent<UILabel>().text;
    }

    static void Write(string path, byte[] data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    void ServerFile(string path, byte[] data)
    {
        Write(Path.Combine(mServerDir, path), data);
    }

    string ServerVersion(string version)
    {
        string text = string.Format("{0}|{0}|{1}|0||{0}/ForceUpdate.txt", Server, version);
        ServerFile("Version.bytes", Encoding.UTF8.GetBytes(text));
        return text;
    }

    void StartServer()
    {
        mServer = new UpdateServer(mServerDir, 8765);
    }

    // 这一版本的持久化数据: 不被清除
    void KeepPersistentData()
    {
        // This matches the bundled UniqueCode, so the launcher does not treat the data as stale;
        // the first test shows that a different value gets cleared.
        Write(mABs + "/UniqueCode.bytes", (Resources.Load("UniqueCode") as TextAsset).bytes);
    }

    void StartScene()
    {
        // Reset so that only completions of this scene are counted.
        mFinished = 0;
        mMng = LauncherScene.Build();
        mMng.mHandleFinish = () => mFinished++;
    }

    void StopScene()
    {
        // Find returns null when no scene was built, which also guards mMng.
        GameObject root = GameObject.Find("UI Root");
        if (root != null)
        {
            UnityEngine.Object.Destroy(root);
            UnityEngine.Object.Destroy(mMng.gameObject);
        }
    }

    // 按帧运行直到条件成立 (下载在后台进行)
    static void RunUntil(Func<bool> condition)
    {
        // At most 2000 frames of 0.02 s; the 5 ms sleep gives background downloads time, and the
        // final assert fails the test on timeout.
        for (int i = 0; i < 2000 && !condition(); i++)
        {
            MonoBehaviour.RunFrame(0.02f);
            Thread.Sleep(5);
        }
        Assert.True(condition());
    }

    static GameObject RunUntilBox()
    {
        RunUntil(() => LauncherScene.ShownBox() != null);
        return LauncherScene.ShownBox();
    }

    [Fact]
    public void FirstStartClearsStaleDataAndFindsNothingToUpdate()
    {
        // "OLD" differs from the bundled code, so the launcher clears this folder.
        Write(mABs + "/UniqueCode.bytes", Encoding.UTF8.GetBytes("OLD"));
        Write(mABs + "/Old/stale.bytes", new byte[] { 1 });
        ServerVersion("1.0.0.0");
        StartServer();
        StartScene();

        // Checked before any frame has run.
        Assert.False(Directory.Exists(mABs + "/Old"));
        Assert.False(File.Exists(mABs + "/UniqueCode.bytes"));
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Transform root = GameObject.Find("UI Root").transform;
        Assert.False(root.FindChild("Progress").gameObject.activeInHierarchy);
        Assert.Equal(Str(4500001), root.FindChild("BadConnect").GetComponent<UILabel>().text);
        // Children that carry a UIPanel are the message boxes.
        List<Transform> boxes = new List<Transform>();
        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i).GetComponent<UIPanel>() != null)
            {
                boxes.Add(root.GetChild(i));
            }
        }
        Assert.Equal(2, boxes.Count);
        Assert.All(boxes, box => Assert.False(box.gameObject.activeInHierarchy));
        Assert.Equal(Str(4500002), boxes[0].FindChild("Title").GetComponent<UILabel>().text);
        Assert.Equal(Str(4500003), boxes[0].FindChild("Button3/Background/Label/Shadow").GetComponent<UILabel>().text);

        RunUntil(() => mFinished > 0);
        // Extra frames show that completion is not reported a second time.
        for (int i = 0; i < 10; i++)
        {
            MonoBehaviour.RunFrame(0.02f);
        }
        Assert.Equal(1, mFinished);
        Assert.Equal("MHSY-20260801-0001", File.ReadAllText(mABs + "/UniqueCode.bytes"));
        Assert.True(File.Exists(mABs + "/DecompressSuccess"));
        Assert.Equal(Str(4500016) + "1.0.0.0", Label("BanBen/ZuiXing"));
        Assert.Equal(Str(4500006) + "1.0.0.0", Label("BanBen/DanQian/Shadow"));
        Assert.Equal(Str(4500007), Label("TiShi"));
        Assert.Equal(100, mMng.Prograss);
        Assert.Null(LauncherScene.ShownBox());
    }

    [Fact]
    public void AssetUpdateDownloadsOnlyNewAndChangedFiles()
    {
        KeepPersistentData();
        Write(mABs + "/" + MD5Path, MD5List("Data/A.bytes", "a1", "100", "Data/B.bytes", "b1", "100"));
        string version = ServerVersion("1.0.1.0");
        // A is unchanged, B has a new md5 and size 1024, and C is new with size 2048, so only 1024
        // + 2048 = 3072 bytes are fetched, shown as "3KB" and "3KB/3KB".
        byte[] serverList = MD5List("Data/A.bytes", "a1", "100", "Data/B.bytes", "b2", "1024", "Data/C.bytes", "c1", "2048");
        // The server copies are wrapped in a zip entry named LZAMCompressed.
        ServerFile("1.0.1.0/" + MD5Path, Bundle("LZAMCompressed", serverList));
        ServerFile("1.0.1.0/Data/B.bytes", Bundle("LZAMCompressed", Encoding.UTF8.GetBytes("new B")));
        ServerFile("1.0.1.0/Data/C.bytes", Bundle("LZAMCompressed", Encoding.UTF8.GetBytes("new C")));
        StartServer();
        StartScene();

        GameObject box = RunUntilBox();
        Assert.Equal(string.Format(Str(4500017), "1.0.1.0", "3KB"), Msg(box));
        LauncherScene.Click(box);
        RunUntil(() => mFinished > 0);
        // A was never local and is unchanged, so it is not downloaded.
        Assert.False(File.Exists(mABs + "/Data/A.bytes"));
        Assert.Equal("new B", File.ReadAllText(mABs + "/Data/B.bytes"));
        Assert.Equal("new C", File.ReadAllText(mABs + "/Data/C.bytes"));
        // The stored list is the unwrapped server list, not the zip bytes.
        Assert.Equal(serverList, File.ReadAllBytes(mABs + "/" + MD5Path));
        Assert.Equal(version, File.ReadAllText(mABs + "/Version.bytes"));
        Assert.Equal(100, mMng.Prograss);
        Assert.Equal("3KB/3KB", mMng.ProgressStr);
        Assert.Equal(Str(4500006) + "1.0.1.0", Label("BanBen/DanQian"));
        Assert.Equal(Str(4500007), Label("TiShi"));

        // A rebuild over the same persistent data finds the versions equal.
        StopScene();
        StartScene();
        RunUntil(() => mFinished > 0);
        Assert.Equal(EUpdateFlag.eNotNeedUpdate, mMng.mflag);
    }

    [Fact]
    public void ApkUpdateOpensTheSdksUrlOnceOrSaysThereIsNone()
    {
        ServerVersion("2.0.0.0");
        // Only the "# NAME url" lines are entries, and the invalid line in between does not stop
        // OTHER being read.
        ServerFile("ForceUpdate.txt", Encoding.UTF8.GetBytes("# NONE " + Server + "/game.apk\nnot an address\n# OTHER " + Server + "/other.apk\n"));
        StartServer();
        StartScene();

        GameObject box = RunUntilBox();
        Assert.Equal(Str(4500023), Msg(box));
        // The first click changes the message and the second opens the URL of the NONE entry,
        // exactly once.
        LauncherScene.Click(box);
        Assert.Equal(Str(4500025), Msg(box));
        LauncherScene.Click(box);
        Assert.Equal(new[] { Server + "/game.apk" }, Application.openedURLs);

        StopScene();
        // An SdkName with no entry in ForceUpdate.txt leads to a different message.
        AndroidJavaObject.answers["GetSdkInfo"] = args => "SdkName=MISSING|Channel=1";
        StartScene();
        Assert.Equal(Str(4500024), Msg(RunUntilBox()));
    }

    [Fact]
    public void FailedDownloadsRetryShowBadConnectAndGoOnOnceTheServerAnswers()
    {
        // No server is running yet, so downloads fail and the BadConnect label appears; once the
        // server starts, retries succeed and the label goes away.
        ServerVersion("1.0.0.0");
        StartScene();
        RunUntil(() => GameObject.Find("UI Root/BadConnect") != null);

        StartServer();
        RunUntil(() => mFinished > 0);
        Assert.Null(GameObject.Find("UI Root/BadConnect"));
    }

    [Fact]
    public void UnreadableVersionAndUnwritableStorageOpenBoxesThatQuit()
    {
        KeepPersistentData();
        // A version with no '|' fields cannot be read, which gives a box of depth 40 that quits on
        // click.
        Write(mABs + "/Version.bytes", Encoding.UTF8.GetBytes("1.0.0.0"));
        StartScene();
        GameObject box = RunUntilBox();
        Assert.Equal(40, box.GetComponent<UIPanel>().depth);
        Assert.Equal(Str(4500021), Msg(box));
        int quits = Application.quitCount;
        LauncherScene.Click(box);
        Assert.Equal(quits + 1, Application.quitCount);

        StopScene();
        // Placing the ABs path under a file makes directory creation fail, which gives a box of
        // depth 20.
        File.WriteAllText(mDir + "/file", "not a folder");
        PublicInfo.ClientABsPersistentDataPath = mDir + "/file/ABs";
        StartScene();
        box = RunUntilBox();
        Assert.Equal(20, box.GetComponent<UIPanel>().depth);
        Assert.Equal(Str(4500020), Msg(box));
        LauncherScene.Click(box);
        Assert.Equal(quits + 2, Application.quitCount);
    }

    static void ForgetLanguage()
    {
        // Resets private static caches by name, so the next GetLauStr reads user.cfg again; this
        // breaks if the fields are renamed.
        typeof(FontTextPropertyMgr).GetField("mCheckUserCfg", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(FontTextPropertyMgr).GetField("propertyCfgList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void FontTextReadsTheLanguageFromUserCfgElseLanguageSet()
    {
        // The language is taken from the twelfth line, index 11.
        string[] lines = new string[12];
        for (int i = 0; i < 11; i++)
        {
            lines[i] = "line" + i;
        }
        lines[11] = "EN";
        Directory.CreateDirectory(PublicInfo.ClientUserPersistentDataPath);
        File.WriteAllLines(PublicInfo.ClientUserPersistentDataPath + "/user.cfg", lines);
        ForgetLanguage();
        Assert.Equal("EN", FontTextPropertyMgr.GetLauStr());
        // 只有键没有文字的一行不中断读取, 其后各行照读
        byte[] text = Encoding.UTF8.GetBytes("1\tone\n2\n3\tthree\n");
        // Puts an EN FontText bundle into Resources; key 2 has no text and gives null, yet key 3
        // after it is still read.
        Resources.Put("EN/FontText", AssetBundle.CreateFromMemoryImmediate(Bundle("FontText", text)).Load("FontText"));
        Assert.Null(Str(2));
        Assert.Equal("three", Str(3));

        File.Delete(PublicInfo.ClientUserPersistentDataPath + "/user.cfg");
        ForgetLanguage();
        // Without user.cfg the language falls back to CN.
        Assert.Equal("CN", FontTextPropertyMgr.GetLauStr());
        Assert.Equal("提示", Str(4500002));
        // Escaped "\n" sequences in the text become real newlines.
        Assert.Contains("\n", Str(4500017));
        Assert.DoesNotContain("\\n", Str(4500017));
        Assert.Null(Str(4500022));
    }

    [Fact]
    public void ForceUpdateAddressesAndSdkInfoAreRead()
    {
        // Entries start with '#' followed by a space or a tab; the line without '#' does not
        // override NONE, and blank lines are skipped.
        byte[] text = Encoding.UTF8.GetBytes("# NONE http://a/n.apk\nNONE http://b\n\n#\tOTHER http://a/o.apk\n");
        AndroidForceUpdateAddressPropertyMgr addresses = new AndroidForceUpdateAddressPropertyMgr(new MemoryStream(text));
        Assert.Equal("http://a/n.apk", addresses.GetURL("NONE"));
        Assert.Equal("http://a/o.apk", addresses.GetURL("OTHER"));
        Assert.Null(addresses.GetURL("MISSING"));

        // Splits on '|' and then on the first '='; "broken" has no '=' and is dropped, and
        // "Url=a=b" keeps "a=b".
        Dictionary<string, string> info = Launcher.SplitStringToDic("SdkName=NONE|broken|Url=a=b");
        Assert.Equal(2, info.Count);
        Assert.Equal("NONE", info["SdkName"]);
        Assert.Equal("a=b", info["Url"]);
    }

    [Fact]
    public void PathHelpersAndBundleLoadingFollowTheirRules()
    {
        // Both separators are accepted, and false strips the extension; the call throws when the
        // path has no separator, or has no extension while false is passed.
        Assert.Equal("c", GameResUpdateMng.getFileName("a\\b/c.txt", false));
        Assert.Equal("c.txt", GameResUpdateMng.getFileName("a/b/c.txt", true));
        Assert.Throws<Exception>(() => GameResUpdateMng.getFileName("c.txt", true));
        Assert.Throws<Exception>(() => GameResUpdateMng.getFileName("a/c", false));
        // Backslashes become '/', and the part before the last separator is returned.
        Assert.Equal("a/b", GameResUpdateMng.getPath("a\\b/c.txt"));
        Assert.Throws<Exception>(() => GameResUpdateMng.getPath("c.txt"));

        Assert.Equal("<MD5File />", GameResUpdateMng.OpenTextWithAssetBundle("Client/GameRes/Resources/MD5File.txt").text);
        Assert.Null(GameResUpdateMng.OpenTextWithAssetBundle("Client/GameRes/Resources/Missing.txt"));
        // Returns null for a bundle whose only entry is not named LZAMCompressed.
        Assert.Null(GameResUpdateMng.UnCompressTextAssetFile(Bundle("Other", new byte[] { 1 })));
    }
}
