// Unity 替身 (stand-in): Resources, TextAsset, AssetBundle (替身的包是 zip, 一个条目一个资源), WWW (HTTP 后台下载).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        private static Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        // 宿主: 把宿主搭好的资源 (如预设) 放到某路径下; 它从此不在场景中
        public static void Put(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if ((object)go != null)
            {
                go.SetInScene(false);
            }
            sAssets[path] = asset;
        }

        // 宿主放入的资源, 否则程序旁 Resources 目录中去掉最后扩展名后为 path 的文件
        public static Object Load(string path)
        {
            Object asset;
            if (sAssets.TryGetValue(path, out asset))
            {
                return asset;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                {
                    // Any matching file comes back as a TextAsset of its raw bytes, whatever its
                    // extension, unlike Unity, which imports each file by type.
                    return new TextAsset(File.ReadAllBytes(file));
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which frees assets no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public class TextAsset : Object
    {
        private byte[] mBytes;

        internal TextAsset(byte[] bytes)
        {
            mBytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(mBytes); }
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }
    }

    public class AssetBundle : Object
    {
        private Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>();

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = entry.Open())
                        {
                            s.CopyTo(ms);
                        }
                        bundle.mEntries[entry.FullName] = ms.ToArray();
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public static AssetBundle CreateFromFile(string path)
        {
            return CreateFromMemoryImmediate(File.ReadAllBytes(path));
        }

        public Object Load(string name)
        {
            byte[] data;
            return mEntries.TryGetValue(name, out data) ? new TextAsset(data) : null;
        }

        /// <summary>
        /// Keeps every entry, unlike Unity, which frees the bundle and, given true, the objects
        /// loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class WWW : IDisposable
    {
        private static HttpClient sClient = new HttpClient();

        private volatile bool mDone;
        private string mError;
        private byte[] mBytes = new byte[0];
        private float mProgress;
        private string mUrl;

        public WWW(string url)
        {
            mUrl = url;
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await sClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        else
                        {
                            long length = response.Content.Headers.ContentLength ?? 0;
                            MemoryStream ms = new MemoryStream();
                            Stream s = await response.Content.ReadAsStreamAsync();
                            byte[] buffer = new byte[8192];
                            int n;
                            while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                ms.Write(buffer, 0, n);
                                mProgress = length > 0 ? (float)ms.Length / length : 0;
                            }
                            mBytes = ms.ToArray();
                        }
                    }
                }
                catch (Exception e)
                {
                    mError = e.Message;
                }
                mProgress = 1;
                mDone = true;
            });
        }

        public bool isDone
        {
            get { return mDone; }
        }

        public string error
        {
            get { return mDone ? mError : null; }
        }

        public string url
        {
            get { return mUrl; }
        }

        public float progress
        {
            get { return mProgress; }
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(mBytes); }
        }

        /// <summary>
        /// Leaves an unfinished download running, unlike Unity, where Dispose aborts the request.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
