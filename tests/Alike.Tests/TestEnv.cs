using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYDARIX.Tests
{
    /// <summary>
    /// Shared test set-up: a fresh database behind the licence (as Program.Main creates it after a
    /// good login), and the chat and control interfaces of the stand-ins (stubs/server.py).
    /// </summary>
    public static class TestEnv
    {
        private static readonly object gate = new object();
        private static bool configured;

        public static string WxUrl
        {
            get { return "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WX_PORT") ?? "18889") + "/"; }
        }

        /// <summary>
        /// Points the appSettings at this run's stand-in ports and makes a new empty database.
        /// </summary>
        public static void FreshDb()
        {
            lock (gate)
            {
                if (!configured)
                {
                    var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
                    Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                    SetSetting(config, "wxHelperUrl", WxUrl);
                    SetSetting(config, "ftpHost", "127.0.0.1:" + (Environment.GetEnvironmentVariable("FTP_PORT") ?? "2121"));
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                    // Mono: RefreshSection keeps the cached file (xunit read it first), and System.Web puts in its
                    // own config system on first use of HttpUtility, which under the test host has no appSettings.
                    // Use System.Web once, then put in a new client config system (it reads the saved file).
                    FieldInfo sys = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
                    Type client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
                    if (sys != null && client != null)
                    {
                        MyConvertClass.UrlEncoding("a b", Encoding.UTF8);
                        sys.SetValue(null, Activator.CreateInstance(client, true));
                    }
                    // every request of the program goes to the stand-in proxy, whatever the environment says
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("STUB_PORT") ?? "18888") + "/");
                    configured = true;
                }
                string dir = Path.Combine(Path.GetTempPath(), "alike-tests");
                Directory.CreateDirectory(dir);
                MySQLiteHelper.filepath = Path.Combine(dir, "data" + Guid.NewGuid().ToString("N") + ".DB");
                MySQLiteHelper.CreateDB();
                MyTableCreate.CreateBindRecord();
            }
        }

        private static void SetSetting(Configuration config, string key, string value)
        {
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
        }

        /// <summary>Reloads the chat stand-in's contacts and clears its queues; logs the robot into it.</summary>
        public static void ResetChat()
        {
            Call("reset", new JObject());
            MainForm.MyWxIsLogin = false;
            MainForm.wxHelper = new MyWxHelper();
            MainForm.wxHelper.OnMessage = m => { };
        }

        /// <summary>Everything the robot sent since sent-counter n.</summary>
        public static List<JObject> Sent(int since = 0)
        {
            var list = new List<JObject>();
            foreach (JToken t in (JArray)Call("sent?since=" + since, null)["sent"])
            {
                list.Add((JObject)t);
            }
            return list;
        }

        /// <summary>All text the robot sent to `to` since the last reset, joined by newlines.</summary>
        public static string SentTextTo(string to)
        {
            var sb = new StringBuilder();
            foreach (JObject o in Sent())
            {
                if ((string)o["to"] == to)
                {
                    sb.Append((string)o["text"] ?? (string)o["title"] + " " + (string)o["desc"]).Append('\n');
                }
            }
            return sb.ToString();
        }

        /// <summary>Waits until the robot has sent something to `to` (or the time is up).</summary>
        public static string WaitSentTo(string to, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            string text;
            while ((text = SentTextTo(to)).Length == 0 && DateTime.Now < end)
            {
                Thread.Sleep(200);
            }
            return text;
        }

        /// <summary>Queues a message in the chat stand-in as if a member had sent it.</summary>
        public static void Post(int type, string sender, string roomchat, string src)
        {
            Call("post", new JObject { ["type"] = type, ["sender"] = sender, ["roomchat"] = roomchat ?? "", ["src"] = src });
        }

        /// <summary>Sets a stand-in control value (e.g. version, fail) through the proxy.</summary>
        public static string Control(string key, string value)
        {
            var wc = new WebClient { Encoding = Encoding.UTF8 };
            return wc.UploadString("http://stub.control/set?key=" + Uri.EscapeDataString(key) + "&value=" + Uri.EscapeDataString(value), "");
        }

        public static JObject Call(string path, JObject post)
        {
            var req = (HttpWebRequest)WebRequest.Create(WxUrl + path);
            req.Proxy = null;
            if (post != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(post.ToString());
                req.Method = "POST";
                req.ContentType = "application/json";
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }
            }
            using (WebResponse res = req.GetResponse())
            using (var sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                return JObject.Parse(sr.ReadToEnd());
            }
        }
    }
}
