/*
 * Completes an Alimama login from a browser cookie string. It reads the account context for the
 * member id and nick, then loads the ad zone list and groups it into guides. Only after both
 * succeed does it overwrite the chosen account slot. It then asks MainForm._ApiLogin to refresh
 * high-commission authorization and starts the order-sync thread on the first login only. Any
 * failure returns false and leaves the slot's earlier login untouched.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SYDARIX
{
    /// <summary>
    /// 阿里妈妈登录（浏览器登录之后的部分：Cookie -> 账号信息、推广位、默认pid，开始订单同步）
    /// </summary>
    public class MyAliLogin
    {
        /// <summary>
        /// 用浏览器得到的Cookie登录阿里妈妈账号
        /// </summary>
        /// <param name="index">淘宝序号，1开始</param>
        /// <param name="cookie">Cookie字符串（名=值; 名=值）</param>
        public static bool LoginWithCookie(int index, string cookie)
        {
            // Index 1 selects AliUser1 and every other value selects AliUser2.
            MyAliInfoClass AliUser = index == 1 ? MainForm.AliUser1 : MainForm.AliUser2;
            MyHttpCookie aliCookie = new MyHttpCookie { CookieStr = cookie };

            //账号信息
            MyHttpRequest hr = new MyHttpRequest();
            hr.TimeOut = 10000;
            string retHtml = hr.HttpRequest("http://pub.alimama.com/common/getUnionPubContextInfo.json", aliCookie);
            // Strips quotes and spaces so both a quoted and a bare number parse; for example,
            // "memberid":123, gives "123".
            string memberId = MyConvertClass.SubString(retHtml, "\"memberid\":", ",").Trim('"', ' ');
            string nick = MyConvertClass.SubString(retHtml, "\"mmNick\":\"", "\"");
            long id;
            // Fails unless the key is present, the id is a number and a nick was found.
            if (!retHtml.Contains("\"memberid\":") || !long.TryParse(memberId, out id) || string.IsNullOrEmpty(nick))
            {
                MainForm._DisLog("阿里妈妈登录失败（账号" + index + "）：未取得账号信息");
                return false;
            }

            //推广位
            hr.SetDefault();
            hr.TimeOut = 10000;
            bool succ = false;
            AliAdzone.AdzoneManage adzone = JsonFormat.Str_To_Class<AliAdzone.AdzoneManage>(hr.HttpRequest("http://pub.alimama.com/common/adzone/adzoneManage.json?tab=3&toPage=1&perPageSize=100&gcid=8", aliCookie), out succ);
            List<UserGuide> guides = new List<UserGuide>();
            if (succ && adzone.Data != null && adzone.Data.Pagelist != null)
            {
                foreach (AliAdzone.Pagelist item in adzone.Data.Pagelist)
                {
                    string guideId = item.Siteid.ToString();
                    // Groups ad zones by site id, making one guide per site in first-seen order.
                    UserGuide guide = guides.Find(g => g.GuideID == guideId);
                    if (guide == null)
                    {
                        guide = new UserGuide { Name = item.Sitename, GuideID = guideId };
                        guides.Add(guide);
                    }
                    guide.Adzones.Add(new UserAdzone
                    {
                        Name = item.Name,
                        Adzoneid = item.Adzoneid.ToString(),
                        Pid = string.IsNullOrEmpty(item.AdzonePid) ? "mm_" + memberId + "_" + guideId + "_" + item.Adzoneid : item.AdzonePid
                    });
                }
            }
            // A guide is created only together with an adzone, so a non-empty list guarantees
            // guides[0].Adzones[0] for the default pid below.
            if (guides.Count == 0)
            {
                MainForm._DisLog("阿里妈妈登录失败（账号" + index + "）：没有推广位，请先在联盟后台创建");
                return false;
            }

            // Captured before the slot is overwritten so that a re-login does not start a second
            // sync thread.
            bool wasLogin = AliUser.AliIsLogin;
            AliUser.AliCookie = aliCookie;
            AliUser.MemberID = memberId;
            AliUser.AliNic = nick;
            // Each login gets a fresh id written as 32 hex digits without hyphens.
            AliUser.AliGuid = Guid.NewGuid().ToString("N");
            AliUser.UserGuides = guides;
            AliUser.defaultPid = guides[0].Adzones[0].Pid;
            AliUser.LoginTime = DateTime.Now;
            AliUser.AliIsLogin = true;
            MainForm._showMsg("阿里妈妈登录成功（账号" + index + "）：" + nick + "，默认推广位：" + AliUser.defaultPid);

            //高佣接口授权
            MainForm._ApiLogin();

            //开始同步订单（已登录时同步线程还在）
            if (!wasLogin)
            {
                new Thread(() => new MyAliClass().StartUpdate(index)) { IsBackground = true }.Start();
            }
            return true;
        }
    }
}
