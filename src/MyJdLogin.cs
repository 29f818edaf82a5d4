/*
 * Completes a JD union login from a browser cookie string. It reads the user info, then the site
 * list, picking the site flagged default or else the first one. Only when both succeed does it
 * write the shared JdUser and show success. Order sync starts only when the account was not logged
 * in before.
 */
using System;
using System.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 京东联盟登录（浏览器登录之后的部分：Cookie -> 账号信息、默认推广位，开始订单同步）
    /// </summary>
    public class MyJdLogin
    {
        private const string JdUnionUrl = "https://union.jd.com";

        /// <summary>
        /// 用浏览器得到的Cookie登录京东联盟
        /// </summary>
        /// <param name="cookie">Cookie字符串（名=值; 名=值）</param>
        public static bool LoginWithCookie(string cookie)
        {
            MyJdInfoClass JdUser = MainForm.JdUser;
            // Captured before any change so that a re-login does not start another sync.
            bool wasLogin = JdUser.JdIsLogin;
            MyHttpCookie jdCookie = new MyHttpCookie { CookieStr = cookie };

            //账号信息
            MyHttpRequest hr = new MyHttpRequest();
            hr.TimeOut = 10000;
            bool succ = false;
            JdUserJson.JdUser user = JsonFormat.Str_To_Class<JdUserJson.JdUser>(hr.HttpRequest(JdUnionUrl + "/api/user/getUserInfo", jdCookie), out succ);
            // Requires a parsed reply with code 200 and a user object.
            if (!succ || user.Code != 200 || user.Content == null || user.Content.User == null)
            {
                MainForm._DisLog("京东联盟登录失败：未取得账号信息");
                return false;
            }

            //推广位
            hr.SetDefault();
            // SetDefault put the timeout back to 30000, so it is set again.
            hr.TimeOut = 10000;
            promotionJson.promotion sites = JsonFormat.Str_To_Class<promotionJson.promotion>(hr.HttpRequest(JdUnionUrl + "/api/promotion/siteList", jdCookie), out succ);
            if (!succ || sites.PromotionSite == null || sites.PromotionSite.Length == 0)
            {
                MainForm._DisLog("京东联盟登录失败：没有推广位，请先在联盟后台创建");
                return false;
            }
            // Takes the site with IsDefault equal to 1, or else the first site.
            promotionJson.PromotionSite2 site = sites.PromotionSite.FirstOrDefault(s => s.IsDefault == 1) ?? sites.PromotionSite[0];

            // State is written only after both requests succeed, so a failed attempt keeps the
            // previous login.
            JdUser.JdCookie = jdCookie;
            JdUser.unick = user.Content.User.Pin;
            JdUser.unionId = user.Content.User.Pk.ToString();
            // Without a site pid, one is built from ids; for example, unionId 100, SiteId 200 and
            // Id 300 give "100_200_300".
            JdUser.defaultPid = site.Pid != null ? site.Pid.ToString() : JdUser.unionId + "_" + site.SiteId + "_" + site.Id;
            JdUser.JdIsLogin = true;
            MainForm._showMsg("京东联盟登录成功：" + JdUser.unick + "，默认推广位：" + JdUser.defaultPid);

            //开始同步京东订单（已登录时同步线程还在）
            if (!wasLogin)
            {
                // StartUpdate is called directly here, whereas the Alimama login wraps its sync
                // start in a new thread.
                new MyJdOrderSync().StartUpdate();
            }
            return true;
        }
    }
}
