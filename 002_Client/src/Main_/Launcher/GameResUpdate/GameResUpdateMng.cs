/*
 * Drives the launcher's resource update. It reconciles the locally stored downloads with the
 * build, fetches the server's version record, and then patches individual assets, points the
 * player to a new install package, or finishes at once. Start runs UpdateResource, which resets
 * state, marks the persistent folder with the build's unique code and then runs SubUpdateResource.
 * Every network step goes through _downLoad, and each finish delegate starts the next step, so
 * downloads form a callback chain rather than a loop. Update acts as a watchdog over the one
 * shared request in mCurWWW: it restarts _downLoad with the saved parameter when the request fails
 * or stalls, and it repaints the progress labels every frame. Completion is signalled through
 * mComplete and the mHandleFinish callback, while disk or parse failures end in a blocking message
 * box that quits the application.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace GameResUpdate
{
    /// <summary>
    /// Scene singleton reached through GetSingleton. All download state lives in instance fields
    /// that ClearState resets, and requests run one at a time through mCurWWW.
    /// </summary>
    public class GameResUpdateMng : MonoBehaviour
    {
        /// <summary>
        /// Relative path of the asset list. The same path is used under the persistent data folder
        /// (with mServerFileSuffix appended) and under the versioned server folder, so a downloaded
        /// list lands where OpenTextWithAssetBundle later looks for it.
        /// </summary>
        private const string SZMD5FilePath = "Client/GameRes/Resources/MD5File.txt";
        
        /// <summary>
        /// Name of the text asset inside the server's list bundle; it matches what
        /// getFileName(SZMD5FilePath, true) yields for the local copy.
        /// </summary>
        const string SZMD5FileName = "MD5File.txt";
        private const string SZMD5TempFilePath = "Client/GameRes/Resources/MD5TempFile.txt.bytes";
        /// <summary>
        /// Pipe-separated version record. Callers strip the suffix before passing it to OpenText,
        /// so it resolves either the persisted copy or the built-in Resources asset.
        /// </summary>
        private const string SZVersionFile = "Version.bytes";
        private const string CheckNetworkConnectionsFile = "checkNetworkConnections.bytes";
        /// <summary>
        /// Built-in marker whose text identifies this build. ClearPersistentDataPath compares the
        /// persisted copy with it to decide whether earlier downloads belong to this build.
        /// </summary>
        private const string UniqueCodeFile = "UniqueCode.bytes";

        // about Version.bytesFile
        private string mServerVersionFileIP = string.Empty;
        /// <summary>
        /// Base address of the versioned asset folders, taken from the local version record and
        /// combined with mVersion by ServerRootPahtCareVersion.
        /// </summary>
        private string mServerIncrementPackIP = string.Empty;
        /// <summary>
        /// Server version string, set once the server version record parses; it selects the server
        /// folder that the asset list and the assets are fetched from.
        /// </summary>
        private string mVersion = string.Empty;

        // 静态数据
        private static GameResUpdateMng mInstance;
        private string mCurDownLoadFile;
        /// <summary>
        /// Last error text, overwritten by request failures, file read failures and queue errors;
        /// it is static so the static helpers can write it too.
        /// </summary>
        private static string mCurError;
        /// <summary>
        /// Asset lists parsed from XML, mapping each path to a hash and to a size. The server copy
        /// also keeps the raw inner bundle bytes so they can be written to disk unchanged at the
        /// end.
        /// </summary>
        private MD5File mLocalPathMD5;
        private MD5File mServerPathMD5;
        private VersionFile mLocalVersionFile;
        private VersionFile mServerVersionFile;
        /// <summary>
        /// Parallel queues: entry i of mUpdateAssets is a relative path and entry i of
        /// mUpdateAssetsSize is its byte size. downLoadAssets removes from the front of both
        /// together.
        /// </summary>
        List<string> mUpdateAssets;
        List<int> mUpdateAssetsSize;

        private int mAllNeedDownLoadCount = 0;
        private int mCurrentDownLoadCount = 0;
        /// <summary>
        /// Sum of the sizes of every queued asset, filled by CompareMD5File, and the denominator of
        /// Prograss. mCurrentDownLoadBytes counts only assets that have fully finished.
        /// </summary>
        private int mAllNeedDownLoadBytes = 0;
        private int mCurrentDownLoadBytes = 0;
        /// <summary>
        /// Set when no update is needed or when the final list and version files were written.
        /// Update then shows the finished state and fires mHandleFinish.
        /// </summary>
        private bool mComplete = false;
        // 资源的后缀
        static string mServerFileSuffix = ".bytes";
        /// <summary>
        /// When true and no retry prompt is showing, Update stops all coroutines, resets state and
        /// shows the retry message box.
        /// </summary>
        private bool mForceTermination = false;

        // 如果超过150秒这个字节数还没有发生变化，则需要重新开启下载
        private float mWaitSingleBytesDownLoadLimit = 150.0f;
        // 读取同一资源时，读取字节数一直没有发生变化
        private int mContinueDownLoadSameAssetTime = 0;
        // 当一个资源重试超过100次还没有成功时, 提示网络连接超时
        private int mContinueDownloadFailCount = 100;
        /// <summary>
        /// Raised by _downLoad or by the Update watchdog. Update consumes it by restarting the
        /// saved request and clearing the flag.
        /// </summary>
        private bool mNeedRetryDownLoad = false;
        // 网络下载超时时间
        private float mYieldReturnWWWWaitTimeDelta = 0.0f;
        /// <summary>
        /// True only while _downLoad waits on mCurWWW; the stall timer in Update advances only
        /// then.
        /// </summary>
        private bool mCountYieldReturnWWW = false;
        /// <summary>
        /// True while the retry box is up after a forced reset. The confirm button then restarts
        /// SubUpdateResource instead of the asset chain.
        /// </summary>
        private bool mRetring = false;

        /// <summary>
        /// Prefab name used for every message box this class instantiates.
        /// </summary>
        public static string mMsgBoxPrefab = "MsgBox_Laun";
        public static string mMsgBoxMsg = "Msg";
        /// <summary>
        /// Name of the text asset inside each downloaded compressed bundle, read by
        /// UnCompressTextAssetFile.
        /// </summary>
        public static string compressedKey = "LZAMCompressed";

        /// <summary>
        /// Result of CheckVersion. Update picks the status text from it, and the version finish
        /// delegate branches on it.
        /// </summary>
        public EUpdateFlag mflag;

        // 解压缩进度
        private int mAllNeedDecompressAssetCount = 0;
        /// <summary>
        /// Processed count, paired with mAllNeedDecompressAssetCount, for DecompressPrograss.
        /// </summary>
        private int mCurrentDecompressAssetCount = 0;

        /// <summary>
        /// Invoked once from Update after completion, one frame after the finished state is drawn,
        /// and then cleared.
        /// </summary>
        public HandleFinish mHandleFinish;
        /// <summary>
        /// Two-phase completion flag: on the first completed frame it is false and the final UI is
        /// drawn; afterwards it is true and mHandleFinish fires.
        /// </summary>
        private bool mFinishDelayOper = false;
        private float mDownPointTimeDelta = 0.0f;
        /// <summary>
        /// Trailing dots appended to the downloading prompt. mDownPointCount picks one of three
        /// patterns and mDownPointTimeDelta times the switch.
        /// </summary>
        private string mPointStr = ".  ";
        private int mDownPointCount = 1;

        // 此次下载的覆盖文件的当前进度
        private float mCurDownLoadAssetProgress = 0.0f;
        /// <summary>
        /// Progress value seen when the stall timer was last reset. If mCurDownLoadAssetProgress
        /// still equals it, the request counts as stalled.
        /// </summary>
        private float mLastCurDownLoadAssetProgress = 0.0f;
        // 此次下载的覆盖文件的大小
        private int mCurDownLoadAssetBytes = 0;

        // UI 组件
        private GameObject mStateObj;
        /// <summary>
        /// Progress bar root holding the slider and its KB label; it stays hidden until the player
        /// confirms the download.
        /// </summary>
        private GameObject mProgreeObj;
        private UISlider mProgressSlider;
        private UILabel mProgressLabel;
        private GameObject mMsgBoxObj;
        /// <summary>
        /// Label shown while consecutive restarts of one request exceed mContinueDownloadFailCount.
        /// </summary>
        private GameObject mBadConnectObj;
        private GameObject mForceUpdateMsgBoxObj;
        /// <summary>
        /// 1 means a store address was found, 2 means none was found, and 3 means the address was
        /// already opened. The confirm button acts only in state 1.
        /// </summary>
        private int mForceUpdateOperState;
        /// <summary>
        /// 0 means no package file request, 1 means it is downloading and the prompt shows a
        /// percentage, and 2 means it is downloaded and the prompt is cleared.
        /// </summary>
        private int mDownLoadForceUpdateFileState = 0;

        // 磁盘已满异常
        bool mDiskFullOperHandle = false;

        // 游戏发生异常
        bool mGameErrorOperHandle = false;

        /// <summary>
        /// Scene paths and child names of the launcher UI, passed to GameObject.Find or FindChild.
        /// </summary>
        private string mState = "UI Root/ZhuangTai";
        private string mNewestVersion = "UI Root/BanBen/ZuiXing";
        private string mCurVersion = "UI Root/BanBen/DanQian";
        private string mProgress = "Progress";
        private string mProgressText = "ProgressText";
        private string mProgressPrompt = "TiShi";
        private string mMsgBoxConfirmButton = "Button3/Background";
        private string mMsgBoxConfirmButtonLebel = "Button3/Background/Label";
        /// <summary>
        /// Address chosen by ForceUpdateAPK for the current SDK, opened when the player confirms.
        /// </summary>
        private string mForceUpdateAPKURL = string.Empty;

        // 重试函数以及参数
        private object mCurrentDownLoadParam = null;
        // 从服务器上读取数据
        private WWW mCurWWW = null;

        /// <summary>
        /// While mDownLoadServerMD5 is true, Update shows the list download percentage. The Finish
        /// flag then replaces it with the ready prompt until the player confirms.
        /// </summary>
        private bool mDownLoadServerMD5 = false;
        private bool mDownLoadServerMD5Finish = false;

        /// <summary>
        /// Returns the instance registered in Awake, or null before any Awake has run.
        /// </summary>
        public static GameResUpdateMng GetSingleton()
        {
            return mInstance;
        }

        private string ServerVersionFileRootPath
        {
            get
            {
                return mServerVersionFileIP;
            }
        }

        private string ServerRootPahtCareVersion
        {
            get
            {
                // 兼容架构调整，服务器地址固定
                return mServerIncrementPackIP + "/" + mVersion;
            }
        }

        /// <summary>
        /// Registers the singleton, keeps the screen awake and discards persisted data from another
        /// build. It then wires the UI: the progress bar is found and hidden, and two boxes are
        /// made from the prefab, one for the size and retry prompt and one for the package update
        /// prompt.
        /// </summary>
        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }

            // 不允许程序锁屏
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // 检查持久化数据是否是这一版本的数据
            ClearPersistentDataPath();

            // These references are found in Awake, which Unity runs before Start, so the
            // coroutines and Update can use them directly.
            mProgreeObj = GameObject.Find("UI Root").transform.FindChild(mProgress).gameObject;
            mProgressSlider = mProgreeObj.GetComponent<UISlider>();
            mProgressLabel = mProgreeObj.transform.FindChild(mProgressText).GetComponent<UILabel>();
            mProgreeObj.SetActive(false);

            // Shared prompt box. It first shows the total download size and later the retry offer,
            // and its confirm handler tells the two apart through mRetring.
            mMsgBoxObj = GameObject.Instantiate(Launcher.GetPrefab(mMsgBoxPrefab)) as GameObject;
            AddChild(GameObject.Find("UI Root"), mMsgBoxObj);
            UIEventListener uie = UIEventListener.Get(mMsgBoxObj.transform.FindChild(mMsgBoxConfirmButton).gameObject);
            uie.onClick += MsgBoxConfirmButtonOnClick;
            mMsgBoxObj.SetActive(false);

            // Separate box for the package update, so its button handler never mixes with the
            // asset prompt.
            mForceUpdateMsgBoxObj = GameObject.Instantiate(Launcher.GetPrefab(mMsgBoxPrefab)) as GameObject;
            AddChild(GameObject.Find("UI Root"), mForceUpdateMsgBoxObj);
            uie = UIEventListener.Get(mForceUpdateMsgBoxObj.transform.FindChild(mMsgBoxConfirmButton).gameObject);
            uie.onClick += ForceUpdateMsgBoxConfirmButtonOnClick;
            mForceUpdateMsgBoxObj.SetActive(false);

            mBadConnectObj = GameObject.Find("UI Root").transform.FindChild("BadConnect").gameObject;
            mBadConnectObj.GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500001);

            // Title and button text are set once here; later calls change only the message and the
            // button label.
            SetLableWhitShadow(mMsgBoxObj, "Title", "Shadow", FontTextPropertyMgr.GetStr(4500002));
            SetLableWhitShadow(mMsgBoxObj, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500003));
        }

        /// <summary>
        /// Decides whether the persistent folder belongs to this build by comparing the persisted
        /// UniqueCode text with the built-in one. A missing file or any difference counts as
        /// foreign, and then every subfolder and file is deleted. A failure on one item is ignored
        /// so the rest are still removed.
        /// </summary>
        private void ClearPersistentDataPath()
        {
            bool needClear = false;
            string readUniqueCodeFile = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientABsPersistentDataPath, UniqueCodeFile);
            if (File.Exists(readUniqueCodeFile))
            {
                FileStream fs = File.Open(readUniqueCodeFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                byte[] btArray = new byte[fs.Length];
                fs.Read(btArray, 0, (int)fs.Length);
                StreamReader sr = new StreamReader(new MemoryStream(btArray), System.Text.Encoding.Default);
                string strRead = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                // 比较唯一标识
                string writeUniqueCodeFile = (Resources.Load(UniqueCodeFile.Replace(".bytes", string.Empty)) as TextAsset).text;
                if (strRead != writeUniqueCodeFile)
                {
                    needClear = true;
                }
            }
            else
            {
                needClear = true;
            }

            // Deleting everything also removes the DecompressSuccess marker, which makes
            // DecompressAssetBundleFileFromApk write the new UniqueCode copy on this same launch.
            if (needClear && Directory.Exists(MobileGameDemo.PublicInfo.ClientABsPersistentDataPath))
            {
                string[] diractorys = Directory.GetDirectories(MobileGameDemo.PublicInfo.ClientABsPersistentDataPath);
                for (int i = 0; i < diractorys.Length; i++)
                {
                    try
                    {
                        Directory.Delete(diractorys[i], true);// 第二个bool值代表是否删除该文件夹下的所有子文件夹和文件，虽然该文件夹下本身不该有子文件夹
                    }
                    catch (System.Exception)
                    {
                    }
                }

                string[] files = Directory.GetFiles(MobileGameDemo.PublicInfo.ClientABsPersistentDataPath);
                for (int i = 0; i < files.Length; i++)
                {
                    try
                    {
                        File.Delete(files[i]);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Creates an empty DecompressSuccess marker; only its existence is checked later. An IO
        /// failure is handled as a full disk.
        /// </summary>
        private void successFileOper()
        {            
            try
            {
                string path = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientABsPersistentDataPath, "DecompressSuccess");
                FileStream fs = new FileStream(path, FileMode.Create);
                fs.Close();
            }
            catch (IOException)
            {
                DiskFullOper();
            }
        }
        /// <summary>
        /// Does work only when the marker is absent. It writes the build's UniqueCode bytes into
        /// the persistent folder and, if that succeeds, creates the marker, so later launches skip
        /// this step until ClearPersistentDataPath removes it.
        /// </summary>
        private IEnumerator DecompressAssetBundleFileFromApk()
        {
            string successFilePath = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientABsPersistentDataPath, "DecompressSuccess");
            if (File.Exists(successFilePath) == false)
            {
                bool success = ReplaceLocalRes(UniqueCodeFile, (Resources.Load(UniqueCodeFile.Replace(".bytes", string.Empty)) as TextAsset).bytes);

                if (success)
                {
                    // 标记解压成功
                    successFileOper();
                }
            }
            // The single yield makes this an iterator method; the file work above runs on its
            // first step before the caller resumes.
            yield return null;
        }

        /// <summary>
        /// Percent of all queued bytes, counting finished assets plus the current asset's size
        /// times its request progress. Example: 1000 queued bytes, 400 finished and a 200-byte
        /// asset at 0.5 give (400 + 100) / 1000 * 100 = 50. A zero total reports 0 unless the
        /// update is complete.
        /// </summary>
        public int Prograss
        {
            get
            {
                if (mComplete) {
                    return 100;
                }
                
                return mAllNeedDownLoadBytes == 0 ? 0 : (int)(((mCurrentDownLoadBytes + mCurDownLoadAssetBytes * mCurDownLoadAssetProgress) / mAllNeedDownLoadBytes) * 100);
            }
        }

        /// <summary>
        /// 取得下载功能升级的当前下载的字节数KB
        /// </summary>
        public string ProgressStr
        {
            get
            {
                if (mComplete)
                {
                    return string.Format("{0}KB/{1}KB", mAllNeedDownLoadBytes / 1024, mAllNeedDownLoadBytes / 1024);
                }
                // Same sum in whole kilobytes by integer division, so 1536 bytes reads 1KB. Once
                // complete, both sides show the total.
                return string.Format("{0}KB/{1}KB", (int)((mCurrentDownLoadBytes + mCurDownLoadAssetBytes * mCurDownLoadAssetProgress) / 1024), mAllNeedDownLoadBytes / 1024);
            }
        }

        public int DecompressPrograss
        {
            get
            {
                // Processed assets as a percentage: 3 of 4 gives 75, and an empty total gives 0
                // instead of dividing by zero.
                return (int)((mAllNeedDecompressAssetCount == 0) ? 0.0f : (((float)mCurrentDecompressAssetCount / mAllNeedDecompressAssetCount) * 100));
            }
        }

        public bool Complete
        {
            get { return mComplete; }
        }

        /// <summary>
        /// Before a reset this box is the size prompt and starts the asset chain; after a forced
        /// reset (mRetring) it restarts from the version check. Clearing mDownLoadServerMD5Finish
        /// stops Update from overwriting the new prompt with the ready text.
        /// </summary>
        private void MsgBoxConfirmButtonOnClick(GameObject obj)
        {
            // downLoadServerMD5met, dowload all new asset in this state
            mDownLoadServerMD5Finish = false;

            // 切换重新连接和开始连接两种状态
            if (mRetring == false)
            {
                mProgreeObj.SetActive(true);
                SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500004));
                downLoadAssets();
            }
            else
            {
                SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500005));
                StartCoroutine(SubUpdateResource());
                mRetring = false;
            }
            mMsgBoxObj.SetActive(false);
        }

        // Use this for initialization
        public void Start()
        {
            // Starts the whole update sequence; everything after this runs in coroutines and
            // download callbacks.
            StartCoroutine(UpdateResource());
        }

        // Update is called once per frame
        public void Update()
        {
            // Each frame it handles completion, polls the active request for errors, runs the
            // stall watchdog, restarts a failed request, shows the forced-reset prompt, and then
            // writes the status labels. Later label writes in the same frame win.
            if (mComplete)
            {
                mBadConnectObj.SetActive(false);
                // Runs only on the frame after the block below has set mFinishDelayOper, so the
                // final 100% state is drawn before the callback. Clearing the handler keeps it
                // from firing twice.
                if (mHandleFinish != null && mFinishDelayOper)
                {
                    mHandleFinish();
                    mHandleFinish = null;
                }

                if(mFinishDelayOper == false)
                {
                    mProgressLabel.text = ProgressStr;
                    mProgressSlider.value = Prograss / 100.0f;
                    // 完成时更新目前版本信息
                    if(mflag == EUpdateFlag.eUpdateAsset)
                        SetLableWhitShadow(mCurVersion, "Shadow", FontTextPropertyMgr.GetStr(4500006) + mServerVersionFile.mVersion);
                    SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500007));
                    mFinishDelayOper = true;
                }
                return;
            }

            // 本次WWW下载是否成功
            if (mCurWWW != null)
            {
                // Catches an error while the request is still in flight. The request is dropped
                // and marked for a restart, and the stall timer is stopped so it cannot schedule a
                // second restart.
                if (mCurWWW.error != null && (false == string.IsNullOrEmpty(mCurWWW.error)))
                {
                    mCurError = mCurWWW.error;
                    Debug.LogWarning(mCurError + " and the url is : " + mCurWWW.url);
                    mCurWWW.Dispose();
                    mCurWWW = null;
                    mNeedRetryDownLoad = true;
                    EndCount_yield_return_www_Time();
                }
                else
                {
                    // Progress from 0 to 1 of the current request, which feeds Prograss and the
                    // stall check below.
                    mCurDownLoadAssetProgress = mCurWWW.progress;
                }
            }

            if (false == mForceTermination && mCountYieldReturnWWW)
            {
                // Uses exact equality, so any movement in progress resets the timer and the
                // consecutive-restart count. Unscaled time keeps the watchdog running when the
                // time scale changes. Example: under the 6 s limit used during the version fetch,
                // more than six seconds without progress schedules a restart.
                if (mLastCurDownLoadAssetProgress == mCurDownLoadAssetProgress)
                {
                    mYieldReturnWWWWaitTimeDelta += Time.unscaledDeltaTime;
                    if (mYieldReturnWWWWaitTimeDelta > mWaitSingleBytesDownLoadLimit)
                    {
                        // Timing stops here; _downLoad starts it again when the new request is
                        // issued.
                        mNeedRetryDownLoad = true;
                        mYieldReturnWWWWaitTimeDelta = 0.0f;
                        mCountYieldReturnWWW = false;
                    }
                }
                else
                {
                    mLastCurDownLoadAssetProgress = mCurDownLoadAssetProgress;
                    mYieldReturnWWWWaitTimeDelta = 0.0f;
                    mContinueDownLoadSameAssetTime = 0;
                }
            }

            // 重新开启下载
            if (false == mForceTermination && mNeedRetryDownLoad)
            {
                mCurDownLoadAssetProgress = 0.0f; // 重新下载时当前文件进度归零，避免进度条先满后掉
                // Counts consecutive restarts of this request; the bad-connection label compares
                // it with mContinueDownloadFailCount.
                mContinueDownLoadSameAssetTime++;
                // The string form is needed because StopCoroutine by name stops only coroutines
                // started by name, which is how every _downLoad is launched. mCurrentDownLoadParam
                // still holds the URL and callback of the unfinished request.
                StopCoroutine("_downLoad");
                StartCoroutine("_downLoad", mCurrentDownLoadParam);
                mNeedRetryDownLoad = false;
            }

            if (mForceTermination && mRetring == false)
            {
                // 需要重新下载，此时需要把所有状态数据清零
                StopAllCoroutines();

                ClearState();

                // mRetring is set first so this block does not run again next frame and so the
                // confirm button restarts from the version check.
                mRetring = true;
                mMsgBoxObj.SetActive(true);
                mMsgBoxObj.transform.FindChild(mMsgBoxMsg).GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500008);
                SetLableWhitShadow(mMsgBoxObj, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500009));
            }

            // 资源下载状态
            switch (mflag)
            {
                case EUpdateFlag.eNone:
                    SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500010));
                    break;
                case EUpdateFlag.eUpdateAsset:
                    {
                        // Cycles the dots about once per second: count 1 gives ".  ", 2 gives "..
                        // ", 3 gives "...", and then the count wraps back to 1.
                        mDownPointTimeDelta += Time.unscaledDeltaTime;
                        if (mDownPointTimeDelta > 1.0f)
                        {
                            if (mDownPointCount == 1)
                            {
                                mPointStr = ".  ";
                            }
                            else if (mDownPointCount == 2)
                            {
                                mPointStr = ".. ";
                            }
                            else if (mDownPointCount == 3)
                            {
                                mPointStr = "...";
                            }

                            mDownPointCount++;
                            if (mDownPointCount > 3)
                            {
                                mDownPointCount = 1;
                            }

                            mDownPointTimeDelta = 0.0f;
                        }
                        SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500004) + mPointStr);
                        mProgressLabel.text = ProgressStr;
                        mProgressSlider.value = Prograss / 100.0f;
                    }
                    break;
                case EUpdateFlag.eUpdateApk:
                    SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500011));
                    break;
                case EUpdateFlag.eDecompressAsset:
                    SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500012));
                    mProgressLabel.text = DecompressPrograss.ToString() + "%";
                    mProgressSlider.value = DecompressPrograss / 100.0f;
                    break;
            }

            // These overrides come after the switch so the list-download and package-download
            // prompts replace the generic flag text.
            if (mDownLoadServerMD5)
                SetLableWhitShadow(mProgressPrompt, "Shadow", string.Format(FontTextPropertyMgr.GetStr(4500013), (mCurDownLoadAssetProgress * 100.0f).ToString("F1")));
            if (mDownLoadServerMD5Finish)
                SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500014));
            if (mDownLoadForceUpdateFileState == 1)
            {
                SetLableWhitShadow(mProgressPrompt, "Shadow", string.Format(FontTextPropertyMgr.GetStr(4500026), (mCurDownLoadAssetProgress * 100.0f).ToString("F1")));
            }
            else if (mDownLoadForceUpdateFileState == 2)
            {
                SetLableWhitShadow(mProgressPrompt, "Shadow", string.Empty);
            }

            // Example: during the version fetch the limit is 1, so the label appears on the second
            // consecutive restart (2 > 1). Under the normal limit it needs 101 restarts.
            mBadConnectObj.SetActive(mContinueDownLoadSameAssetTime > mContinueDownloadFailCount);
            // Written last so that while the retry box waits, the retry prompt and a zeroed bar
            // win over anything set above.
            if (mRetring == true)
            {
                SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500015));
                mProgressLabel.text = "0KB/0KB";
                mProgressSlider.value = 0.0f;
            }
        }

        // 设置字节的转换
        private string GetSizeStr(int size)
        {
            // Picks the largest unit strictly above 1, with at most one decimal. 3145728 gives
            // "3M", 1536 gives "1.5KB", and exactly 1024 gives "1024b" because 1.0 is not above 1.
            float showM = size / (1024.0f * 1024);
            float showkB = size / 1024.0f;
            if (showM > 1.0f)
                return string.Format("{0:0.#}M", showM);
            if (showkB > 1.0f)
                return string.Format("{0:0.#}KB", showkB);
            return size.ToString() + "b";
        }

        /// <summary>
        /// Resets the per-run download state, including fresh lists and parsed files, so
        /// SubUpdateResource can run again after a forced reset. The dialog guards and the
        /// force-update states are not touched here.
        /// </summary>
        private void ClearState()
        {
            mLocalPathMD5 = new MD5File();
            mServerPathMD5 = new MD5File();
            mLocalVersionFile = new VersionFile();
            mServerVersionFile = new VersionFile();
            mUpdateAssets = new List<string>();
            mUpdateAssetsSize = new List<int>();

            mAllNeedDownLoadCount = 0;
            mCurrentDownLoadCount = 0;
            mAllNeedDownLoadBytes = 0;
            mCurrentDownLoadBytes = 0;
            mComplete = false;
            mForceTermination = false;
            mContinueDownLoadSameAssetTime = 0;
            mNeedRetryDownLoad = false;
            mYieldReturnWWWWaitTimeDelta = 0.0f;
            mCountYieldReturnWWW = false;
            mCurrentDownLoadParam = null;

            mflag = EUpdateFlag.eNone;
            mAllNeedDecompressAssetCount = 0;
            mCurrentDecompressAssetCount = 0;
            mFinishDelayOper = false;

            mPointStr = ".  ";
            mDownPointCount = 1;
            mDownPointTimeDelta = 0.0f;
            mCurDownLoadAssetProgress = 0.0f;
            mLastCurDownLoadAssetProgress = 0.0f;
            mCurDownLoadAssetBytes = 0;

            mDownLoadServerMD5 = false;
            mDownLoadServerMD5Finish = false;

            mCurWWW = null;
        }

        /// <summary>
        /// Order matters: state must be fresh and the persistent folder marked before the version
        /// check reads local files.
        /// </summary>
        public IEnumerator UpdateResource()
        {
            ClearState();

            yield return StartCoroutine(DecompressAssetBundleFileFromApk());

            // The bar stays hidden during the version and list checks; the confirm handler shows
            // it.
            mProgreeObj.SetActive(false);

            yield return StartCoroutine(SubUpdateResource());

        }

        /// <summary>
        /// Reads the local version record, preferring a persisted copy over the built-in one. Any
        /// read or parse failure, such as null text or too few fields, ends in the fatal error box.
        /// </summary>
        private void OperLocalVersion()
        {
            try
            {
                parseVersionFile(OpenText(SZVersionFile.Replace(".bytes", string.Empty)), ref mLocalVersionFile);
            }
            catch (Exception)
            {
                GameErrorOper();
            }
        }

        /// <summary>
        /// Builds the version request and starts it. All later work happens in nested finish
        /// delegates, so this coroutine ends after one frame while the chain continues through
        /// _downLoad.
        /// </summary>
        private IEnumerator SubUpdateResource()
        {
            OperLocalVersion();

            mServerVersionFileIP = mLocalVersionFile.mServerVersionFileIP;
            mServerIncrementPackIP = mLocalVersionFile.mServerIncrementPackIP;

            // Tight limits for the small version file: restart after 6 s without progress, and
            // show the bad-connection label after more than one restart. The finish delegate
            // restores 150 s and 100.
            mWaitSingleBytesDownLoadLimit = 6.0f;
            mContinueDownloadFailCount = 1;

            // A fresh random hex query string per run keeps caches from serving an old version
            // file. Restarts reuse the same URL.
            string serverVersionFilePath = ServerVersionFileRootPath + "/Version.bytes" + "?_t=" + Guid.NewGuid().ToString().Replace("-", string.Empty);
            List<object> serverVersionParam = new List<object>();
            serverVersionParam.Add(serverVersionFilePath);
            // Runs after a successful version download and picks the path: done, asset patch or
            // package update.
            HandleFinishDownload serverVersionHandleFinishDown = delegate()
                {
                    mWaitSingleBytesDownLoadLimit = 150.0f;
                    mContinueDownloadFailCount = 100;

                    parseVersionFile(mCurWWW.text, ref mServerVersionFile);

                    // Field 3 of the server record: "1" sets the flag, any other number clears it,
                    // and non-numeric text throws.
                    MobileGameDemo.PublicInfo.mIOSFake = 1 == System.Convert.ToInt32(mServerVersionFile.mIOSFake);
                    mVersion = mServerVersionFile.mVersion;
                    mflag = CheckVersion(mLocalVersionFile, mServerVersionFile);
                    SetLableWhitShadow(mNewestVersion, "Shadow", FontTextPropertyMgr.GetStr(4500016) + mServerVersionFile.mVersion);
                    SetLableWhitShadow(mCurVersion, "Shadow", FontTextPropertyMgr.GetStr(4500006) + mLocalVersionFile.mVersion);

                    // The request must be released before the next one starts, since _downLoad
                    // overwrites mCurWWW.
                    mCurWWW.Dispose();
                    mCurWWW = null;

                    if (mflag == EUpdateFlag.eNotNeedUpdate)
                    {
                        SetLableWhitShadow(mNewestVersion, "Shadow", FontTextPropertyMgr.GetStr(4500016) + mLocalVersionFile.mVersion);
                        mComplete = true;
                    }
                    else if (mflag == EUpdateFlag.eUpdateAsset)
                    {
                        // 服务器上读取所有最新补丁的数量以及大小
                        try
                        {
                            // The local list comes from a bundle persisted by an earlier patch if
                            // one exists, and otherwise from the built-in copy. A null result
                            // fails on .text and is reported as a fatal error.
                            TextAsset localMd5File = OpenTextWithAssetBundle(SZMD5FilePath);
                            parseMD5File(localMd5File.text, ref mLocalPathMD5);
                        }
                        catch (Exception)
                        {
                            GameErrorOper();
                            // Leaves the delegate, so no list download is started.
                            return;
                        }

                        // The server list sits under the versioned folder at the same relative
                        // path plus the .bytes suffix.
                        string serverGameResMd5FilePath = ServerRootPahtCareVersion + "/Client/GameRes/Resources/MD5File.txt" + mServerFileSuffix;
                        List<object> serverGameResMd5FileParam = new List<object>();
                        serverGameResMd5FileParam.Add(serverGameResMd5FilePath);

                        mDownLoadServerMD5 = true;
                        HandleFinishDownload serverGameResMd5FileDown = delegate()
                            {
                                mDownLoadServerMD5 = false;

                                // The list arrives wrapped twice: an outer compressed bundle whose
                                // text asset bytes are themselves a bundle holding MD5File.txt.
                                // The inner bytes are kept in mServerPathMD5.mBytes so they can be
                                // written to disk after all assets are in.
                                TextAsset serverMd5_TempFile = UnCompressTextAssetFile(mCurWWW.bytes);
                                mServerPathMD5.mBytes = serverMd5_TempFile.bytes;
                                Resources.UnloadAsset(serverMd5_TempFile);
                                
                                mCurWWW.Dispose();
                                mCurWWW = null;

                                AssetBundle serverMd5AssetBundle = AssetBundle.CreateFromMemoryImmediate(mServerPathMD5.mBytes);
                                TextAsset serverMd5 = serverMd5AssetBundle.Load(SZMD5FileName) as TextAsset;
                                serverMd5AssetBundle.Unload(false);

                                if (null != serverMd5)
                                {
                                    parseMD5File(serverMd5.text, ref mServerPathMD5);
                                    // Fills the parallel queues and the byte total. The prompt
                                    // then waits for the player, and MsgBoxConfirmButtonOnClick
                                    // starts downLoadAssets.
                                    CompareMD5File(mLocalPathMD5, mServerPathMD5, mUpdateAssets, mUpdateAssetsSize, ref mAllNeedDownLoadBytes);
                                    mAllNeedDownLoadCount = mUpdateAssets.Count;
                                    mMsgBoxObj.SetActive(true);
                                    SetLableWhitShadow(mMsgBoxObj, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500003));
                                    mMsgBoxObj.transform.FindChild(mMsgBoxMsg).GetComponent<UILabel>().text = string.Format(FontTextPropertyMgr.GetStr(4500017), mServerVersionFile.mVersion, GetSizeStr(mAllNeedDownLoadBytes));

                                    mDownLoadServerMD5Finish = true;
                                }
                                else
                                {
                                    UnityEngine.Debug.LogError("服务器MD5文件读取错误");
                                }

                                Resources.UnloadAsset(serverMd5);
                            };
                        serverGameResMd5FileParam.Add(serverGameResMd5FileDown);
                        StartCoroutine("_downLoad", serverGameResMd5FileParam);
                    }
                    else if (mflag == EUpdateFlag.eUpdateApk)
                    {
                        // Package update: fetches the address file named by field 5 of the server
                        // record, with a cache-busting query.
                        string apkAbsPath = mServerVersionFile.mForceUpdateURL + "?_t=" + Guid.NewGuid().ToString().Replace("-", string.Empty);
                        List<object> apkAbsPathParam = new List<object>();
                        apkAbsPathParam.Add(apkAbsPath);
                        mDownLoadForceUpdateFileState = 1;
                        HandleFinishDownload apkDown = delegate()
                            {
                                mDownLoadForceUpdateFileState = 2;
                                // The copy is made before Dispose so the bytes stay usable after
                                // the request is released.
                                byte[] apkBytes = new byte[mCurWWW.bytes.Length];
                                mCurWWW.bytes.CopyTo(apkBytes, 0);
                                mCurWWW.Dispose();
                                mCurWWW = null;
                                ForceUpdateAPK(apkBytes);
                            };
                        apkAbsPathParam.Add(apkDown);
                        StartCoroutine("_downLoad", apkAbsPathParam);
                    }
                };
            serverVersionParam.Add(serverVersionHandleFinishDown);
            StartCoroutine("_downLoad", serverVersionParam);

            yield return null;
        }

        /// <summary>
        /// Parses the downloaded address file, asks the SDK for its info string and looks up the
        /// address for that SDK's name. The info must contain a SdkName key, or the Dictionary
        /// lookup throws. In both outcomes the package box is shown, but only a found address makes
        /// its button do anything.
        /// </summary>
        private void ForceUpdateAPK(byte[] bs)
        {
            AndroidForceUpdateAddressPropertyMgr androidForceUpdateAddressPropertyMgr = new AndroidForceUpdateAddressPropertyMgr(new MemoryStream(bs));
            string sdkName = "NONE";
            string sdkInfo = Launcher.callSdkApi<string>("GetSdkInfo");
            Dictionary<string, string> sdkInfoMap = Launcher.SplitStringToDic(sdkInfo);
            sdkName = sdkInfoMap["SdkName"];

            mForceUpdateAPKURL = androidForceUpdateAddressPropertyMgr.GetURL(sdkName);
            if (mForceUpdateAPKURL != null)
            {
                mForceUpdateOperState = 1;
                mForceUpdateMsgBoxObj.SetActive(true);
                mForceUpdateMsgBoxObj.transform.FindChild(mMsgBoxMsg).GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500023);
                SetLableWhitShadow(mForceUpdateMsgBoxObj, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500009));
            }
            else
            {
                mForceUpdateOperState = 2;
                mForceUpdateMsgBoxObj.SetActive(true);
                mForceUpdateMsgBoxObj.transform.FindChild(mMsgBoxMsg).GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500024);
                SetLableWhitShadow(mForceUpdateMsgBoxObj, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500009));
            }
        }

        // 强制更新APK
        private void ForceUpdateMsgBoxConfirmButtonOnClick(GameObject obj)
        {
            // Only state 1 acts; in state 2 the box just stays up with its message.
            if (mForceUpdateOperState == 1)
            {
                mForceUpdateMsgBoxObj.transform.FindChild(mMsgBoxMsg).GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500025);
                SetLableWhitShadow(mForceUpdateMsgBoxObj, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500009));
                Application.OpenURL(mForceUpdateAPKURL);
                mForceUpdateOperState = 3;  // 防止用户再次点击
            }
        }

        /// <summary>
        /// Splits the record on '|': field 0 is the version-file address, 1 the pack address, 2 the
        /// version, 3 the iOS flag and 5 the package address file. A record with fewer than six
        /// fields throws IndexOutOfRangeException. The raw text is kept so downLoadAssets can
        /// persist it unchanged.
        /// </summary>
        private void parseVersionFile(string text, ref VersionFile file)
        {
            file.mText = text;
            string[] arry = text.Split('|');
            file.mServerVersionFileIP = arry[0];
            file.mServerIncrementPackIP = arry[1];
            file.mVersion = arry[2];
            file.mIOSFake = arry[3];
            file.mForceUpdateURL = arry[5];
        }

        // 正确的更新序列应该为x:y:z:w,x为游戏大版本，y为资源大包体，z为资源数据包小版本，w为资源数据包修改次数。
        // eUpdateApk对应x和y，1:2:3:4 -> 2:0:0:0 或 1:3:0:0，即长久性更新，需要更新安装包，
        // eUpdateAsset对应z和w，1:2:3:4 -> 1:2:4:0 或 1:2:3:5 (z或w增大则代表资源包发生修改)
        // 其余情况为eNotNeedUpdate
        private EUpdateFlag CheckVersion(VersionFile local, VersionFile server)
        {
            string[] localVersinCode = local.mVersion.Split('.');
            string[] serverVersionCode = server.mVersion.Split('.');
            int localGame_Big = System.Convert.ToInt32(localVersinCode[0]);
            int localRes_Big = System.Convert.ToInt32(localVersinCode[1]);
            int localRes_Small = System.Convert.ToInt32(localVersinCode[2]);
            int localRes_ModifyTimes = System.Convert.ToInt32(localVersinCode[3]);
            int serverGame_Big = System.Convert.ToInt32(serverVersionCode[0]);
            int serverRes_Big = System.Convert.ToInt32(serverVersionCode[1]);
            int serverRes_Small = System.Convert.ToInt32(serverVersionCode[2]);
            int serverRes_ModifyTimes = System.Convert.ToInt32(serverVersionCode[3]);

            if (serverGame_Big > localGame_Big || (serverGame_Big == localGame_Big && serverRes_Big > localRes_Big))
                return EUpdateFlag.eUpdateApk;
            else if (serverGame_Big == localGame_Big && serverRes_Big == localRes_Big)
            {
                if (serverRes_Small > localRes_Small || (serverRes_Small == localRes_Small && serverRes_ModifyTimes > localRes_ModifyTimes))
                    return EUpdateFlag.eUpdateAsset;
                else if (serverRes_Small == localRes_Small && serverRes_ModifyTimes == localRes_ModifyTimes)
                    return EUpdateFlag.eNotNeedUpdate;
                else
                    return EUpdateFlag.eNotNeedUpdate;
            }
            else
                return EUpdateFlag.eNotNeedUpdate;
        }

        /// <summary>
        /// Handles one queued asset per call and recurses from its finish delegate, so assets
        /// download strictly one after another in queue order. When the queue is empty it writes
        /// the server list and then the version record. Because the version file is replaced only
        /// after every asset, an interrupted run leaves the old local version and the next launch
        /// compares again.
        /// </summary>
        private void downLoadAssets()
        {
            if (mUpdateAssets.Count == 0)
            {
                bool success = true;

                // 替换MD5文件
                success = success && ReplaceLocalRes(SZMD5FilePath + mServerFileSuffix, mServerPathMD5.mBytes);
                // 替换Version文件
                success = success && ReplaceLocalRes(SZVersionFile, System.Text.Encoding.Default.GetBytes(mServerVersionFile.mText));

                mComplete = success;

                if (mComplete)
                    SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500018));
                else
                    SetLableWhitShadow(mProgressPrompt, "Shadow", FontTextPropertyMgr.GetStr(4500019));
                return;
            }

            // 从列表中取数据
            string file = string.Empty;
            try
            {
                // The front of both queues is removed together to keep path and size aligned. The
                // size becomes the current asset's weight in Prograss.
                file = mUpdateAssets[0];
                mUpdateAssets.RemoveAt(0);
                mCurrentDownLoadCount++;

                mCurDownLoadAssetBytes = mUpdateAssetsSize[0];
                mUpdateAssetsSize.RemoveAt(0);
            }
            catch (System.Exception e)
            {
                mCurError = e.Message;
            }

            // Assets are fetched from the versioned root by their relative path and saved under
            // the same relative path in the persistent folder.
            string url = ServerRootPahtCareVersion + "/" + file;
            List<object> param = new List<object>();
            param.Add(url);
            HandleFinishDownload handleFinishDown = delegate()
                {
                    // 解压资源
                    TextAsset ta = UnCompressTextAssetFile(mCurWWW.bytes);
                    // 存储当前下载的更新资源
                    ReplaceLocalRes(file, ta.bytes);
                    
                    // The TextAsset survives the bundle unload in UnCompressTextAssetFile, so it
                    // is freed here after its bytes are written.
                    Resources.UnloadAsset(ta);

                    // Adds the full size of the finished asset. Progress is zeroed next so
                    // Prograss does not count the same bytes twice.
                    mCurrentDownLoadBytes += mCurDownLoadAssetBytes;

                    // 当前覆盖文件的进度必须清空
                    mCurDownLoadAssetProgress = 0.0f;

                    // 关闭当前输出
                    mCurWWW.Dispose();
                    mCurWWW = null;

                    // 载下一个资源
                    downLoadAssets();
                };
            param.Add(handleFinishDown);
            StartCoroutine("_downLoad", param);
        }

        // 资源存储
        private bool ReplaceLocalRes(string file, byte[] data)
        {
            // Writes data to the relative path under the persistent folder, creating parent
            // folders and overwriting any existing file. An IOException returns false and raises
            // the disk-full box. The stream is closed in every case.
            bool success = true;
            string aimFile = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientABsPersistentDataPath, file);
            FileStream fs = null;
            try
            {
                CheckFolder(getPath(aimFile));
                fs = new FileStream(aimFile, FileMode.Create);
                fs.Write(data, 0, data.Length);
                fs.Flush();
            }
            catch (System.IO.IOException)
            {
                success = false;
                DiskFullOper();
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return success;
        }

        /// <summary>
        /// Shown at most once because of mDiskFullOperHandle. It builds its own box at depth 20
        /// whose button quits, and stops all coroutines so the download chain halts.
        /// </summary>
        private void DiskFullOper()
        {
            if (mDiskFullOperHandle)
            {
                return;
            }

            GameObject diskFullMessageBox = GameObject.Instantiate(Launcher.GetPrefab(mMsgBoxPrefab)) as GameObject;
            diskFullMessageBox.GetComponent<UIPanel>().depth = 20;
            diskFullMessageBox.transform.FindChild("Msg").GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500020);
            SetLableWhitShadow(diskFullMessageBox, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500009));
            AddChild(GameObject.Find("UI Root"), diskFullMessageBox);
            UIEventListener uie = UIEventListener.Get(diskFullMessageBox.transform.FindChild(mMsgBoxConfirmButton).gameObject);
            uie.onClick += ExitGame;

            StopAllCoroutines();

            mDiskFullOperHandle = true;
        }

        /// <summary>
        /// Same pattern as DiskFullOper, but at depth 40 so it draws above the disk-full box if
        /// both appear.
        /// </summary>
        private void GameErrorOper()
        {
            if (mGameErrorOperHandle)
            {
                return;
            }

            GameObject gameErrMessageBox = GameObject.Instantiate(Launcher.GetPrefab(mMsgBoxPrefab)) as GameObject;
            gameErrMessageBox.GetComponent<UIPanel>().depth = 40;
            gameErrMessageBox.transform.FindChild("Msg").GetComponent<UILabel>().text = FontTextPropertyMgr.GetStr(4500021);
            SetLableWhitShadow(gameErrMessageBox, mMsgBoxConfirmButtonLebel, "Shadow", FontTextPropertyMgr.GetStr(4500009));
            AddChild(GameObject.Find("UI Root"), gameErrMessageBox);
            UIEventListener uie = UIEventListener.Get(gameErrMessageBox.transform.FindChild(mMsgBoxConfirmButton).gameObject);
            uie.onClick += ExitGame;

            StopAllCoroutines();

            mGameErrorOperHandle = true;
        }

        private void ExitGame(GameObject obj)
        {
            Application.Quit();
        }

        #region WWW下载函数体
        /// <summary>
        /// The parameter is a List&lt;object&gt; holding a URL string and a finish delegate; it is
        /// saved first so Update can restart exactly this request. On error the request is dropped
        /// and a restart flagged. On success the restart counter and saved parameter are cleared
        /// before the delegate runs, because the delegate may start the next download and save a
        /// new parameter.
        /// </summary>
        private IEnumerator _downLoad(object param)
        {
            mCurrentDownLoadParam = param;
            List<object> paramList = param as List<object>;
            string url = paramList[0] as string;
            HandleFinishDownload finishFun = paramList[1] as HandleFinishDownload;
            mCurWWW = new WWW(checkUrl(url));

            // Stall timing covers only the wait on the request.
            BeginCount_yield_return_www_Time();
            yield return mCurWWW;
            EndCount_yield_return_www_Time();

            // mCurWWW may already be null if Update caught an error during the wait.
            if (mCurWWW != null && mCurWWW.error != null && false == string.IsNullOrEmpty(mCurWWW.error))
            {
                // Deal with Exception
                mCurError = mCurWWW.error;

                mCurWWW.Dispose();
                mCurWWW = null;

                // 设置重新下载指令
                mNeedRetryDownLoad = true;
            }
            else if (mCurWWW != null)
            {
                // 那么此次下载成功需要清空重新下载次数
                mContinueDownLoadSameAssetTime = 0;

                // 那么此次下载成功，不需要当前下载参数
                mCurrentDownLoadParam = null;

                // 继续下载
                if (finishFun != null)
                    finishFun();
            }
        }
        #endregion

        // Char convert to Hex and Send to Server
        private string checkUrl(string url)
        {
            // Percent-encodes only spaces, as their UTF-8 byte in hex, so "a b" becomes "a%20b";
            // every other character is copied as is. The capacity is doubled up front to leave
            // room for the expansion.
            StringBuilder sb = new StringBuilder(url.Length * 2);

            for (int i = 0; i < url.Length; i++)
            {
                var ch = url[i];

                // Test Char, but only for windows enter: " ", may add others later
                if (' ' != ch)
                {
                    // This character is ascii.
                    sb.Append(url[i]);
                    continue;
                }

                // Convert Hex
                var buf = System.Text.UTF8Encoding.UTF8.GetBytes(ch.ToString());
                foreach (var item in buf)
                {
                    sb.AppendFormat("%{0:X2}", item);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Starts the stall timer from zero for the request just issued.
        /// </summary>
        private void BeginCount_yield_return_www_Time()
        {
            mCountYieldReturnWWW = true;
            mYieldReturnWWWWaitTimeDelta = 0.0f;
        }

        private void EndCount_yield_return_www_Time()
        {
            mCountYieldReturnWWW = false;
            mYieldReturnWWWWaitTimeDelta = 0.0f;
        }

        #region 一些基本运算函数
        /// <summary>
        /// Queues every server entry whose path is missing locally or whose hash differs, and adds
        /// its size to updateSize and to the running total. Entries present only locally are left
        /// alone. Example: local {a:h1, b:h2} against server {a:h1, b:h3, c:h4} with sizes b=10 and
        /// c=5 queues b and c and adds 15.
        /// </summary>
        public static void CompareMD5File(MD5File local, MD5File server, List<string> update, List<int> updateSize, ref int allNeedDownLoadBytes)
        {
            foreach (KeyValuePair<string, string> kvp in server.mPathMD5)
            {
                if (local.mPathMD5.ContainsKey(kvp.Key))
                {
                    if (local.mPathMD5[kvp.Key] != kvp.Value)
                    {
                        update.Add(kvp.Key);
                        allNeedDownLoadBytes += server.mSize[kvp.Key];
                        updateSize.Add(server.mSize[kvp.Key]);
                    }
                }
                else
                {
                    update.Add(kvp.Key);
                    allNeedDownLoadBytes += server.mSize[kvp.Key];
                    updateSize.Add(server.mSize[kvp.Key]);
                }
            }
        }

        /// <summary>
        /// Expects an XML root whose child elements each carry fpath, md5 and size attributes. The
        /// path is the key in both maps, and size must parse as an int.
        /// </summary>
        public static void parseMD5File(string text, ref MD5File file)
        {
            file.mText = text;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(text);
            System.Xml.XmlElement root = xmldoc.DocumentElement;
            System.Collections.IEnumerator ie = root.GetEnumerator();
            while (ie.MoveNext())
            {
                XmlElement node = ie.Current as XmlElement;
                file.mPathMD5.Add(node.GetAttribute("fpath"), node.GetAttribute("md5"));
                file.mSize.Add(node.GetAttribute("fpath"), System.Convert.ToInt32(node.GetAttribute("size")));
            }
        }

        /// <summary>
        /// Returns the last path segment after turning backslashes into slashes. With suffix false,
        /// "x/MD5File.txt" gives "MD5File"; with suffix true, it gives "MD5File.txt". A path
        /// without '/' throws, and with suffix false a name without '.' throws too.
        /// </summary>
        public static string getFileName(string filePath, bool suffix)
        {
            if (!suffix)
            {
                string str = filePath.Replace("\\", "/");
                int lastIndex0 = str.LastIndexOf("/");
                if (lastIndex0 == -1)
                {
                    throw new Exception("can not find .!!!");
                }
                int lastIndex1 = str.LastIndexOf(".");
                if (lastIndex1 == -1)
                {
                    throw new Exception("can not find /!!!");
                }
                return str.Substring(lastIndex0 + 1, lastIndex1 - lastIndex0 - 1);
            }
            else
            {
                string str = filePath.Replace("\\", "/");
                int lastIndex0 = str.LastIndexOf("/");
                if (lastIndex0 == -1)
                {
                    throw new Exception("can not find /!!!");
                }
                int lastIndex1 = str.LastIndexOf(".");
                if (lastIndex1 == -1)
                {
                    return str.Substring(lastIndex0 + 1, str.Length - lastIndex0 - 1);
                }
                else
                {
                    return str.Substring(lastIndex0 + 1, str.Length - lastIndex0 - 1);
                }

            }
        }



        /// <summary>
        /// Creates the folder, including missing parents, only if it does not exist yet.
        /// </summary>
        public static void CheckFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Returns everything before the last slash, so "a/b/c.bytes" gives "a/b"; a path without
        /// '/' throws.
        /// </summary>
        public static string getPath(string filePath)
        {
            string str = filePath.Replace("\\", "/");
            int lastIndex0 = str.LastIndexOf("/");
            if (lastIndex0 == -1)
            {
                throw new Exception("can not find /!!!");
            }
            return str.Substring(0, lastIndex0);
        }


        /// <summary>
        /// 设置Lable及其阴影的字符串
        /// </summary>
        /// <param name="path">Lable具体路径</param>
        /// <param name="text">要设置的字符串</param>
        public static void SetLableWhitShadow(GameObject parent, string path, string shadowName, string text)
        {

            // The label and its child shadow label get the same text so the shadow stays in step.
            parent.transform.FindChild(path).GetComponent<UILabel>().text = text;
            parent.transform.FindChild(path + "/" + shadowName).GetComponent<UILabel>().text = text;
        }

        public static void SetLableWhitShadow(string path, string shadowName, string text)
        {
            // Same as above, but the label is located by its full scene path through
            // GameObject.Find.
            GameObject.Find(path).GetComponent<UILabel>().text = text;
            GameObject.Find(path + "/" + shadowName).GetComponent<UILabel>().text = text;
        }


        /// <summary>
        /// 在父物体里加物体，使添加的物体应用父物体的所有变换属性
        /// </summary>
        /// <param name="parent"></param>
        public static void AddChild(GameObject parent, GameObject child)
        {
            // Puts the child at the parent's local origin at unit scale, so the prefab box appears
            // centred under the UI root.
            child.transform.parent = parent.gameObject.transform;
            child.transform.localPosition = new Vector3(0, 0, 0);
            child.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// The path is given without its suffix. A persisted copy at path + ".bytes" wins;
        /// otherwise the built-in Resources asset is used. A read failure records the message and
        /// returns null.
        /// </summary>
        private string OpenText(string path)
        {
            string text = string.Empty;

            string aimFile = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientABsPersistentDataPath, path + mServerFileSuffix);
            if (!File.Exists(aimFile))
            {
                TextAsset ta = Resources.Load(path) as TextAsset;
                text = ta.text;
            }
            else
            {
                FileStream fs = null;
                StreamReader sr = null;
                try
                {
                    fs = File.Open(aimFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    sr = new StreamReader(fs, System.Text.Encoding.Default);
                    text = sr.ReadToEnd();
                }
                catch (System.Exception e)
                {
                    mCurError = e.Message;
                    return null;
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                    if (fs != null)
                        fs.Close();
                }
            }
            return text;
        }

        /// <summary>
        /// Same preference as OpenText, but the file is a bundle. The asset is loaded by the path's
        /// file name with extension, and the bundle is unloaded with false so the returned
        /// TextAsset stays alive. Returns null if neither copy can be opened.
        /// </summary>
        public static TextAsset OpenTextWithAssetBundle(string path)
        {
            AssetBundle ab = null;
            string aimFile = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientABsPersistentDataPath, path + mServerFileSuffix);
            if (!File.Exists(aimFile))
            {
                TextAsset content = Resources.Load(path) as TextAsset;
                if ( null == content)
                {
                    mCurError = "load : " + path + " bundleFile error!!!";
                    return null;
                }
                ab = AssetBundle.CreateFromMemoryImmediate(content.bytes);
            }
            else
            {
                try
                {
                    ab = AssetBundle.CreateFromFile(aimFile);
                }
                catch (System.Exception e)
                {
                    mCurError = e.Message;
                    return null;
                }
            }

            UnityEngine.Object obj = ab.Load(getFileName(path, true));
            ab.Unload(false);
            return obj as TextAsset;
        }

        /// <summary>
        /// Downloaded payloads are bundles holding one text asset named by compressedKey. The
        /// caller must free the returned asset with Resources.UnloadAsset.
        /// </summary>
        public static TextAsset UnCompressTextAssetFile(byte[] bytes)
        {
            AssetBundle ta_ab = AssetBundle.CreateFromMemoryImmediate(bytes);
            TextAsset ta = ta_ab.Load(compressedKey) as TextAsset;
            ta_ab.Unload(false);
            return ta;
        }

        internal byte[] LoadFile(string filename, ref XmlDocument xmlheader, byte[] allData)
        {
            string[] strs = filename.Split(new char[] { '\\', '/' });
            string path = "/File[@Name=\"" + strs[strs.Length - 1] + "\"]";
            string dirs = "/AllText";
            for (int index = 0; index < strs.Length - 1; index++)
            {
                dirs += "/Directory[@Name=\"" + strs[index] + "\"]";
            }
            XmlNode node = xmlheader.SelectSingleNode(dirs + path);
            if (node == null)
            {
                return null;
            }
            int start = Convert.ToInt32(node.Attributes["StartPos"].Value);
            int length = Convert.ToInt32(node.Attributes["Length"].Value);

            if (allData.Length < start + length)
            {
                string err = string.Format("{0}, {1}-{2}, out of range", filename, start, length);
                Debug.LogError("exp");
            }

            byte[] data = new byte[length];
            Array.Copy(allData, start, data, 0, length);
            return data;
        }

        #endregion

        /// <summary>
        /// Callback type for mHandleFinish, run once after the update completes.
        /// </summary>
        public delegate void HandleFinish();
        /// <summary>
        /// Run by _downLoad after a successful request; it must read and dispose mCurWWW itself.
        /// </summary>
        private delegate void HandleFinishDownload();
    }
}
