/*
 * Sends one chat text to the Tuling robot's v2 API as a JSON POST and reads the intent code, the
 * text reply and any URL from the answer.
 */
using System;
using Newtonsoft.Json.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 图灵机器人
    /// </summary>
    class MyClassTuLing
    {
        private const string ApiUrl = "http://openapi.tuling123.com/openapi/api/v2";
        private const string ApiKey = "YOUR_TULING_API_KEY";

        /// <summary>
        /// 图灵聊天：key 为返回码，reply 为回复文字，url 为回复链接
        /// </summary>
        public static bool getTLChat(string text, string userid, out string key, out string reply, out string url)
        {
            // The outs are set first so every return path leaves them at least empty.
            key = string.Empty;
            reply = string.Empty;
            url = string.Empty;
            // Empty or null text returns false without a request.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            JObject req = new JObject
            {
                ["reqType"] = 0,
                ["perception"] = new JObject { ["inputText"] = new JObject { ["text"] = text } },
                ["userInfo"] = new JObject { ["apiKey"] = ApiKey, ["userId"] = MyConvertClass.md5(userid ?? "", 32) }
            };
            MyHttpRequest http = new MyHttpRequest();
            http.Method = "POST";
            http.ContentType = "application/json; charset=UTF-8";
            http.PostData = System.Text.Encoding.UTF8.GetBytes(req.ToString(Newtonsoft.Json.Formatting.None));
            try
            {
                // A null cookie sends no Cookie header. When the request fails HttpRequest returns
                // an empty body, Parse throws, and the catch logs the error and returns false.
                JObject ret = JObject.Parse(http.HttpRequest(ApiUrl, null));
                key = (string)ret["intent"]?["code"] ?? string.Empty;
                // With several text or url results, the last of each kind wins.
                foreach (JToken result in ret["results"] ?? new JArray())
                {
                    if ((string)result["resultType"] == "text")
                    {
                        reply = (string)result["values"]["text"];
                    }
                    else if ((string)result["resultType"] == "url")
                    {
                        url = (string)result["values"]["url"];
                    }
                }
            }
            catch (Exception ex)
            {
                MainForm._DisLog("图灵:" + ex.Message);
            }
            // Success depends only on a text reply, so a URL-only answer returns false even though
            // url is filled.
            return !string.IsNullOrEmpty(reply);
        }
    }
}
