/*
 * Resolves a Taobao share code into a product address by posting it to one of two web services.
 * get and getChannel1 differ only in the endpoint; both go through query. query sends the code as
 * a URL-encoded form field, reads a JSON reply and returns its url only when code equals 1. Any
 * other reply, or a failure to parse, yields an empty string.
 */
using System;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 淘口令解析：淘口令 -> 商品地址
    /// </summary>
    public class MyQueryPassword
    {
        /// <summary>
        /// 渠道二（密令页）解析淘口令，失败返回空
        /// </summary>
        public static string get(string tkl)
        {
            return query("http://api.00o.cn/tkl.php", tkl);
        }

        /// <summary>
        /// 渠道一（详情页）解析淘口令，https为true时走https，失败返回空
        /// </summary>
        public static string getChannel1(string tkl, bool https)
        {
            return query((https ? "https" : "http") + "://kl.00o.cn/query.php", tkl);
        }

        private static string query(string url, string tkl)
        {
            MyHttpRequest hr = new MyHttpRequest();
            hr.Method = "POST";
            hr.TimeOut = 10000;
            // UrlEncode keeps characters such as + and & in the code from breaking the form body.
            hr.PostData = Encoding.UTF8.GetBytes("tkl=" + HttpUtility.UrlEncode(tkl, Encoding.UTF8));
            string ret = hr.HttpRequest(url, null);
            try
            {
                JObject json = JObject.Parse(ret);
                // A missing or non-1 code falls through to the empty result without logging.
                if ((int?)json["code"] == 1)
                {
                    return (string)json["url"] ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                MainForm._DisLog("淘口令解析失败：" + ex.Message);
            }
            return string.Empty;
        }
    }
}
