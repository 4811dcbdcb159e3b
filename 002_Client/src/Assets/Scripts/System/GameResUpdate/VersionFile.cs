/*
 * Holds the fields of a version file: its full source text, the server addresses for the MD5 check
 * file and increment packs, the version, and the force-update URL.
 */
using System.Xml.XPath;

namespace GameResUpdate
{
    class VersionFile
    {
        public string mText;                            //完整 版本文件 源文件
        public string mServerVersionFileIP;             //客户端通过这个ip下载服务端的md5检验文件
        public string mServerIncrementPackIP;           //客户端需要更新到的增量压缩包的server ip
        public string mVersion;			                //资源版本文件对应版本信息
        public string mIOSFake;                         //会否开启ios审核模式
        public string mForceUpdateURL;                  //客户端强制更新地址
    }
}
