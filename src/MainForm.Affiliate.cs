/*
 * Adds buttons that open an embedded browser on an affiliate login page and pass the captured
 * cookie string to a login routine. ShowLoginWindow watches page loads, and the first load on the
 * doneHost host triggers cookie capture. It then closes the window and starts the login callback
 * on a background thread. GetBrowserCookie tries the WinINet cookie store, which can include
 * HttpOnly cookies, and falls back to the page's script-visible cookies. The two Alimama buttons
 * reuse each account's own browser, while the JD browser is created once and kept in a static
 * field.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口：阿里妈妈、京东联盟登录
    /// </summary>
    public partial class MainForm
    {
        private const string AliLoginUrl = "https://login.taobao.com/member/login.jhtml?style=mini&from=alimama&redirectURL=http%3A%2F%2Fpub.alimama.com%2F";
        private const string JdLoginUrl = "https://passport.jd.com/common/loginPage?from=media&ReturnUrl=https%3A%2F%2Funion.jd.com%2Foverview";
        /// <summary>
        /// WinINet flag that asks InternetGetCookieEx to include HttpOnly cookies.
        /// </summary>
        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        private static WebBrowser jdWebBrowser;

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        partial void InitAffiliatePart()
        {
            AddButton("阿里妈妈登录（主）", (s, e) => ShowLoginWindow("阿里妈妈登录（主）", AliUser1.MyWebBrowser, AliLoginUrl, "pub.alimama.com", cookie => MyAliLogin.LoginWithCookie(1, cookie)));
            AddButton("阿里妈妈登录（辅）", (s, e) => ShowLoginWindow("阿里妈妈登录（辅）", AliUser2.MyWebBrowser, AliLoginUrl, "pub.alimama.com", cookie => MyAliLogin.LoginWithCookie(2, cookie)));
            AddButton("京东联盟登录", (s, e) =>
            {
                try
                {
                    // The JD browser is created on first use; if creation throws, the click is
                    // logged and no window opens.
                    if (jdWebBrowser == null)
                    {
                        jdWebBrowser = new WebBrowser();
                    }
                }
                catch (Exception ex)
                {
                    _DisLog("京东联盟登录：浏览器不可用，" + ex.Message);
                    return;
                }
                ShowLoginWindow("京东联盟登录", jdWebBrowser, JdLoginUrl, "union.jd.com", cookie => MyJdLogin.LoginWithCookie(cookie));
            });
        }

        /// <summary>
        /// 登录窗口：浏览器打开登录页，登录后回到联盟页时取Cookie，交给login（后台线程）
        /// </summary>
        private void ShowLoginWindow(string title, WebBrowser browser, string url, string doneHost, Func<string, bool> login)
        {
            Form form = new Form { Text = title, Size = new Size(900, 640), StartPosition = FormStartPosition.CenterParent };
            bool done = false;
            WebBrowserDocumentCompletedEventHandler completed = (s, e) =>
            {
                // Redirects and intermediate pages also raise DocumentCompleted. Only the first
                // load on the target host counts, and done keeps later loads on that host from
                // starting another login.
                if (done || e.Url == null || !e.Url.Host.Equals(doneHost, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                done = true;
                // The cookie is read before Close, because closing detaches this handler and
                // removes the browser from the form.
                string cookie = GetBrowserCookie(browser, e.Url);
                form.Close();
                // The login callback may do network work, so it runs on a background thread and
                // its bool result is discarded.
                new Thread(() => login(cookie)) { IsBackground = true }.Start();
            };
            form.FormClosing += (s, e) =>
            {
                //浏览器属于账号，关窗时不随窗口销毁
                browser.DocumentCompleted -= completed;
                form.Controls.Remove(browser);
            };
            try
            {
                browser.Dock = DockStyle.Fill;
                browser.ScriptErrorsSuppressed = true;
                browser.DocumentCompleted += completed;
                form.Controls.Add(browser);
                browser.Navigate(url);
            }
            catch (Exception ex)
            {
                _DisLog(title + "：浏览器不可用，" + ex.Message);
            }
            form.Show(this);
        }

        /// <summary>
        /// 浏览器的Cookie（含HttpOnly；没有wininet时只取页面可见的部分）
        /// </summary>
        private static string GetBrowserCookie(WebBrowser browser, Uri url)
        {
            try
            {
                int size = 16384;
                StringBuilder data = new StringBuilder(size);
                // Queries the root of the finished page's scheme and host with a 16384-character
                // buffer. If the call returns false or throws, the document's own cookie string is
                // used instead.
                if (InternetGetCookieEx(url.GetLeftPart(UriPartial.Authority) + "/", null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                {
                    return data.ToString();
                }
            }
            catch (Exception)
            {
            }
            try
            {
                return browser.Document != null ? browser.Document.Cookie : string.Empty;
            }
            catch (Exception ex)
            {
                _DisLog("取Cookie失败：" + ex.Message);
                return string.Empty;
            }
        }
    }
}
