/*
 * Sends one HTTP request configured through its properties and follows redirects by hand when
 * AllowAutoRedirect is true. Each hop sends the current cookies, stores returned cookies and is
 * recorded in RefererData. Properties persist between calls, and RefererData grows across calls
 * until SetDefault resets everything. Errors are logged, and the body read last is returned, empty
 * if none was read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace SYDARIX
{
    /// <summary>
    /// HTTP请求（保存Cookie，记录每次跳转）
    /// </summary>
    public class MyHttpRequest
    {
        public string Method { get; set; }
        public byte[] PostData { get; set; }
        public int TimeOut { get; set; }
        public bool AllowAutoRedirect { get; set; }
        public string RefererUrl { get; set; }
        public string ContentType { get; set; }
        public List<RefererInfo> RefererData { get; private set; }

        /// <summary>
        /// Allows up to 11 requests per call; if the last one is still a redirect, its body is
        /// returned.
        /// </summary>
        private const int MaxRedirect = 10;

        public MyHttpRequest()
        {
            SetDefault();
        }

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        public void SetDefault()
        {
            Method = "GET";
            PostData = null;
            TimeOut = 30000;
            AllowAutoRedirect = false;
            RefererUrl = string.Empty;
            ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
            RefererData = new List<RefererInfo>();
        }

        /// <summary>
        /// 发送请求，返回内容；cookie不为空时带上并保存返回的Cookie
        /// </summary>
        public string HttpRequest(string url, MyHttpCookie cookie)
        {
            // Copies the settings into locals so that redirect handling can switch to GET without
            // changing the object's properties.
            string method = Method;
            byte[] postData = PostData;
            string referer = RefererUrl;
            string body = string.Empty;
            try
            {
                for (int hop = 0; hop <= MaxRedirect; hop++)
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    req.Method = method;
                    req.Timeout = TimeOut;
                    req.ReadWriteTimeout = TimeOut;
                    // Built-in redirects stay off on every hop so cookies from each 3xx response
                    // can be captured before moving on.
                    req.AllowAutoRedirect = false;
                    req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/55.0.2883.87 Safari/537.36";
                    if (!string.IsNullOrEmpty(referer))
                    {
                        req.Referer = referer;
                    }
                    // The cookie string is rebuilt each hop, so cookies set by an earlier hop are
                    // sent on the next.
                    if (cookie != null && !string.IsNullOrEmpty(cookie.CookieStr))
                    {
                        req.Headers["Cookie"] = cookie.CookieStr;
                    }
                    // A body is written only for POST; after a redirect, method is GET and
                    // postData is null.
                    if (postData != null && method == "POST")
                    {
                        req.ContentType = ContentType;
                        req.ContentLength = postData.Length;
                        using (Stream s = req.GetRequestStream())
                        {
                            s.Write(postData, 0, postData.Length);
                        }
                    }

                    HttpWebResponse res;
                    try
                    {
                        res = (HttpWebResponse)req.GetResponse();
                    }
                    catch (WebException ex)
                    {
                        // Error statuses such as 404 or 500 still have a response, whose body and
                        // cookies are read normally. Only errors without one, such as timeouts, go
                        // to the outer catch.
                        res = ex.Response as HttpWebResponse;
                        if (res == null)
                        {
                            throw;
                        }
                    }
                    using (res)
                    {
                        if (cookie != null)
                        {
                            foreach (string setCookie in res.Headers.GetValues("Set-Cookie") ?? new string[0])
                            {
                                // Keeps only the name=value before the first ';' of each
                                // Set-Cookie, dropping attributes such as path and expiry.
                                cookie.SetCookies(setCookie.Split(';')[0]);
                            }
                        }
                        using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                        {
                            body = sr.ReadToEnd();
                        }
                        // Every hop is recorded, redirects included.
                        RefererData.Add(new RefererInfo { Url = url, ResData = body });

                        string location = res.Headers["Location"];
                        int code = (int)res.StatusCode;
                        // Stops unless redirects are enabled, the status is 3xx and a Location
                        // header exists.
                        if (!AllowAutoRedirect || code < 300 || code >= 400 || string.IsNullOrEmpty(location))
                        {
                            break;
                        }
                        referer = url;
                        url = new Uri(new Uri(url), location).AbsoluteUri;
                        method = "GET";
                        postData = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the URL that failed; the body of an earlier successful hop is still
                // returned.
                MainForm._DisLog("HttpRequest:" + url + " " + ex.Message);
            }
            return body;
        }
    }
}
