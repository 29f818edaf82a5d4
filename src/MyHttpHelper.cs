/*
 * Performs a plain UTF-8 GET with a 15-second timeout and repeats it on any exception, logging
 * each failure.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SYDARIX
{
    /// <summary>
    /// 简单的GET请求（失败时重试）
    /// </summary>
    public class MyHttpHelper
    {
        /// <summary>
        /// GET请求，返回内容；失败时再试 retry 次，都失败返回空
        /// </summary>
        public string httpRequest(string url, int retry)
        {
            // Runs retry + 1 attempts back to back with no delay; for example, retry 2 gives three
            // tries, and a negative value makes no request and returns empty.
            for (int i = 0; i <= retry; i++)
            {
                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    req.Timeout = 15000;
                    using (WebResponse res = req.GetResponse())
                    using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    MainForm._DisLog("httpRequest:" + url + " " + ex.Message);
                }
            }
            return string.Empty;
        }
    }
}
