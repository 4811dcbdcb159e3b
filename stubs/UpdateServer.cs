// 游戏更新服务器替身 (stand-in): 在 127.0.0.1 的给定端口上以 HTTP 提供一个目录; 忽略查询串, 缺少的文件回 404.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class UpdateServer : IDisposable
{
    private HttpListener mListener = new HttpListener();
    private string mFolder;

    public UpdateServer(string folder, int port)
    {
        mFolder = folder;
        mListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        mListener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (mListener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await mListener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                string file = Path.Combine(mFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                if (File.Exists(file))
                {
                    byte[] data = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // 客户端已断开
            }
        }
    }

    public void Dispose()
    {
        mListener.Close();
    }
}
