/*
 * Talks to a local WeChat helper service over HTTP with JSON bodies. Login fetches the own account
 * and the contacts, marks WeChat as logged in, then starts ReceiveLoop. ReceiveLoop polls for
 * messages and hands each one to OnMessage on its own thread. SendMsg, SendUrl and Select each go
 * through Call, which returns the parsed reply or null on any error. LoadContacts replaces the
 * friend and group lists wholesale, and Select updates group members in place.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 微信助手客户端（本机HTTP+JSON接口，地址取自配置 wxHelperUrl）
    /// </summary>
    public class MyWxHelper
    {
        /// <summary>
        /// Set to a copy of myFriends on each contact load; the two lists hold the same objects.
        /// </summary>
        public List<MyWxInfoclass> myWxInfoList = new List<MyWxInfoclass>();
        public List<MyWxInfoclass> myFriends = new List<MyWxInfoclass>();
        /// <summary>
        /// Group list whose member lists Select updates after a successful lookup.
        /// </summary>
        public List<MyRoomChatclass> myRoomChatlist = new List<MyRoomChatclass>();

        /// <summary>
        /// 收到消息时的处理（默认交给 MyAnalysisMsgClass）
        /// </summary>
        public Action<MyWxMsgclass> OnMessage = msg => new MyAnalysisMsgClass().AnalysisMsg(msg);

        /// <summary>
        /// Read from the application config on each access, so a changed setting takes effect on
        /// the next call.
        /// </summary>
        public string BaseUrl
        {
            get
            {
                string url = ConfigurationManager.AppSettings["wxHelperUrl"];
                // All trailing slashes are trimmed and one is added, so a value ending in two
                // slashes yields one and paths such as send join cleanly. A missing or empty
                // setting falls back to the loopback default.
                return string.IsNullOrEmpty(url) ? "http://127.0.0.1:18889/" : url.TrimEnd('/') + "/";
            }
        }

        /// <summary>
        /// 登录微信助手：取自己的账号、好友、群和群成员，开始接收消息
        /// </summary>
        public bool Login()
        {
            // GET request; the reply must carry a non-empty wxid for the login to count.
            JObject me = Call("login", null);
            if (me == null || string.IsNullOrEmpty((string)me["wxid"]))
            {
                MainForm._DisLog("微信助手登录失败");
                return false;
            }
            MainForm.MyWxInfo = new MyWxInfoclass { wxid = (string)me["wxid"], wxid2 = (string)me["wxid2"], name = (string)me["name"], headurl = (string)me["headurl"] };
            // Contacts load before MyWxIsLogin turns true, and the receive thread starts last,
            // because ReceiveLoop exits at once while that flag is false.
            LoadContacts();
            MainForm.MyWxIsLogin = true;
            MainForm._DisLog("微信登录成功：" + MainForm.MyWxInfo.name + "，好友" + myFriends.Count + "个，群" + myRoomChatlist.Count + "个");

            // Background thread, so it does not hold the process open.
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>
        /// 读取好友、群和群成员
        /// </summary>
        public void LoadContacts()
        {
            JObject contacts = Call("contacts", null);
            // When the request fails, the previous lists stay as they were.
            if (contacts == null)
            {
                return;
            }
            // New list instances replace the old ones rather than changing them.
            myFriends = contacts["friends"].ToObject<List<MyWxInfoclass>>();
            myRoomChatlist = contacts["rooms"].ToObject<List<MyRoomChatclass>>();
            myWxInfoList = new List<MyWxInfoclass>(myFriends);
        }

        /// <summary>
        /// 接收消息循环（MainForm.Stop 或注销时结束）
        /// </summary>
        private void ReceiveLoop()
        {
            // Ends when the app stops or when MyWxIsLogin is set to false elsewhere.
            while (!MainForm.Stop && MainForm.MyWxIsLogin)
            {
                // A failed call, or a reply without msgs, waits one second before polling again.
                JObject ret = Call("poll?wait=1", null);
                if (ret == null || ret["msgs"] == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                foreach (MyWxMsgclass msg in ret["msgs"].ToObject<List<MyWxMsgclass>>())
                {
                    // Each message gets its own background thread, so handlers run concurrently
                    // and may finish out of order. msg is a fresh variable on each iteration, so
                    // each thread sees its own message.
                    new Thread(() =>
                    {
                        try
                        {
                            OnMessage(msg);
                        }
                        catch (Exception ex)
                        {
                            // An unhandled exception on a thread would end the process; here it is
                            // logged and only that message's handling stops.
                            MainForm._DisLog("AnalysisMsg:" + ex.Message);
                        }
                    }) { IsBackground = true }.Start();
                }
            }
        }

        /// <summary>
        /// 发送文字消息
        /// </summary>
        public bool SendMsg(string to, string text)
        {
            // An empty recipient or text returns false without contacting the helper.
            if (string.IsNullOrEmpty(to) || string.IsNullOrEmpty(text))
            {
                return false;
            }
            JObject ret = Call("send", new JObject { ["to"] = to, ["text"] = text });
            // Success needs ok to be true; a missing ok counts as failure.
            return ret != null && (bool?)ret["ok"] == true;
        }

        /// <summary>
        /// 发送链接卡片
        /// </summary>
        public bool SendUrl(string to, string title, string desc, string url, string img)
        {
            // Only the recipient is required; a null title, description, link or image is sent as
            // JSON null.
            if (string.IsNullOrEmpty(to))
            {
                return false;
            }
            JObject ret = Call("sendurl", new JObject { ["to"] = to, ["title"] = title, ["desc"] = desc, ["url"] = url, ["img"] = img });
            return ret != null && (bool?)ret["ok"] == true;
        }

        /// <summary>
        /// 按昵称查找群成员（找到时更新本地群成员列表）
        /// </summary>
        public bool Select(string roomchat, string name, out MyRoomChatMemberclass member)
        {
            member = null;
            // Up to five attempts one second apart, cut short by MainForm.Stop; a member that
            // never appears costs about five seconds.
            for (int i = 0; i < 5 && !MainForm.Stop; i++)
            {
                // Both values are escaped for the query string; null is sent as empty.
                JObject ret = Call("member?room=" + Uri.EscapeDataString(roomchat ?? "") + "&name=" + Uri.EscapeDataString(name ?? ""), null);
                if (ret != null && (bool)ret["found"])
                {
                    MyRoomChatMemberclass found = new MyRoomChatMemberclass { id = (string)ret["id"], name = (string)ret["name"] };
                    // Only the cached copy of the room is updated; if the room is not cached, the
                    // member is still returned.
                    MyRoomChatclass room = myRoomChatlist.Find(r => r.roomID.Equals(roomchat));
                    if (room != null)
                    {
                        // Entries known only by name, without an id, give way to the found member;
                        // an entry with the same id is not added twice.
                        room.members.RemoveAll(m => string.IsNullOrEmpty(m.id) && m.name == name);
                        if (!room.members.Exists(m => m.id == found.id))
                        {
                            room.members.Add(found);
                        }
                    }
                    member = found;
                    return true;
                }
                Thread.Sleep(1000);
            }
            return false;
        }

        /// <summary>
        /// 调用微信助手接口，post 为空时用GET
        /// </summary>
        private JObject Call(string path, JObject post)
        {
            try
            {
                // A new request per call; BaseUrl is read again each time.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
                // No proxy, so system proxy settings are not used for the local connection.
                req.Proxy = null;
                // Ten-second limit on getting the request stream and the response.
                req.Timeout = 10000;
                // Without a body the request stays a GET.
                if (post != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(post.ToString(Formatting.None));
                    req.Method = "POST";
                    req.ContentType = "application/json; charset=utf-8";
                    // The length is the UTF-8 byte count, not the character count.
                    req.ContentLength = data.Length;
                    using (Stream s = req.GetRequestStream())
                    {
                        s.Write(data, 0, data.Length);
                    }
                }
                using (WebResponse res = req.GetResponse())
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                {
                    // The reply must be a JSON object; an array or plain text throws and ends as
                    // null below.
                    return JObject.Parse(sr.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including HTTP error statuses and timeouts, is logged with the full
                // address and returned as null, which callers treat as failure.
                MainForm._DisLog("微信助手:" + BaseUrl + path + " " + ex.Message);
                return null;
            }
        }
    }
}
