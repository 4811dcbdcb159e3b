using System.Collections.Generic;
using System.Xml.XPath;

namespace GameResUpdate
{
    /// <summary>
    /// 客户端文件MD5检验文件
    /// </summary>
    public class MD5File
    {
        public string mText;          //完整 md5file 源文件
        public byte[] mBytes;         //MD5码判断请求的数据

        //relative file path--md5 md5检验文件对应的路径md5值
        public Dictionary<string, string> mPathMD5;
        public Dictionary<string, int> mSize;         //记录文件大小

        ///
        /// 构造函数
        ///
        public MD5File()
        {
            // Both maps start empty so lookups work before any md5 data is filled in.
            mPathMD5 = new Dictionary<string, string>();
            mSize = new Dictionary<string, int>();
        }
    }
}
