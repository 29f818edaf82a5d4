// Stand-in for the Taobao Top SDK: a small replacement holding only the members the program
// calls. It signs a Top API call (md5) and posts it to the gateway URL, then parses the reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Top.Api
{
    public abstract class TopResponse
    {
        public string ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string Body { get; set; }
        public bool IsError { get { return !string.IsNullOrEmpty(ErrCode); } }
    }

    public interface ITopRequest<T> where T : TopResponse
    {
        string GetApiName();
        IDictionary<string, string> GetParameters();
    }

    public interface ITopClient
    {
        T Execute<T>(ITopRequest<T> request) where T : TopResponse, new();
    }

    public class DefaultTopClient : ITopClient
    {
        private readonly string serverUrl;
        private readonly string appKey;
        private readonly string appSecret;

        public DefaultTopClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public T Execute<T>(ITopRequest<T> request) where T : TopResponse, new()
        {
            var p = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var kv in request.GetParameters())
            {
                if (kv.Value != null) p[kv.Key] = kv.Value;
            }
            p["method"] = request.GetApiName();
            p["app_key"] = appKey;
            p["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            p["format"] = "json";
            p["v"] = "2.0";
            p["sign_method"] = "md5";
            p["sign"] = Sign(p, appSecret);

            string form = string.Join("&", p.Select(kv => kv.Key + "=" + HttpUtility.UrlEncode(kv.Value, Encoding.UTF8)));
            T rsp = new T();
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(serverUrl);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                byte[] data = Encoding.UTF8.GetBytes(form);
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }
                using (var res = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                {
                    rsp.Body = sr.ReadToEnd();
                }
                JObject json = JObject.Parse(rsp.Body);
                JToken err = json["error_response"];
                if (err != null)
                {
                    // Only code and msg are kept here; the Top gateway's error_response also
                    // carries sub_code and sub_msg, which the Top SDK keeps in SubErrCode and
                    // SubErrMsg and also counts toward IsError.
                    rsp.ErrCode = (string)err["code"];
                    rsp.ErrMsg = (string)err["msg"];
                    return rsp;
                }
                JToken body = json.Properties().Select(x => x.Value).FirstOrDefault();
                if (body != null)
                {
                    foreach (var prop in typeof(T).GetProperties().Where(x => x.CanWrite && x.PropertyType == typeof(string)))
                    {
                        JToken v = body[ToUnderscore(prop.Name)];
                        if (v != null) prop.SetValue(rsp, v.ToString());
                    }
                }
            }
            catch (WebException e)
            {
                rsp.ErrCode = "-1";
                rsp.ErrMsg = e.Message;
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                rsp.ErrCode = "-1";
                rsp.ErrMsg = e.Message;
            }
            return rsp;
        }

        /// <summary>md5(secret + k1v1k2v2... + secret), upper-case hex</summary>
        public static string Sign(IDictionary<string, string> parameters, string secret)
        {
            var sb = new StringBuilder(secret);
            foreach (var kv in parameters.Where(x => x.Key != "sign").OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                sb.Append(kv.Key).Append(kv.Value);
            }
            sb.Append(secret);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        private static string ToUnderscore(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && i > 0) sb.Append('_');
                sb.Append(char.ToLowerInvariant(name[i]));
            }
            return sb.ToString();
        }
    }
}

namespace Top.Api.Response
{
    public class WirelessShareTpwdCreateResponse : Top.Api.TopResponse
    {
        /// <summary>淘口令</summary>
        public string Model { get; set; }
    }
}

namespace Top.Api.Request
{
    public class WirelessShareTpwdCreateRequest : Top.Api.ITopRequest<Top.Api.Response.WirelessShareTpwdCreateResponse>
    {
        public IsvTpwdInfoDomain TpwdParam_ { get; set; }

        public string GetApiName()
        {
            return "taobao.wireless.share.tpwd.create";
        }

        public IDictionary<string, string> GetParameters()
        {
            var p = new Dictionary<string, string>();
            if (TpwdParam_ != null)
            {
                var o = new JObject();
                o["ext"] = TpwdParam_.Ext;
                o["logo"] = TpwdParam_.Logo;
                o["text"] = TpwdParam_.Text;
                o["url"] = TpwdParam_.Url;
                o["user_id"] = TpwdParam_.UserId;
                p["tpwd_param"] = o.ToString(Newtonsoft.Json.Formatting.None);
            }
            return p;
        }

        public class IsvTpwdInfoDomain
        {
            public string Ext { get; set; }
            public string Logo { get; set; }
            public string Text { get; set; }
            public string Url { get; set; }
            public long? UserId { get; set; }
        }
    }
}
