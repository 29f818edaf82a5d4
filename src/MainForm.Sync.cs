/*
 * Adds a button that sets the manual flag on every logged-in Alimama account and on the JD account
 * when it is logged in.
 */
using System;

namespace SYDARIX
{
    public partial class MainForm
    {
        /// <summary>
        /// 同步60天订单按钮：已登录的淘宝联盟、京东联盟账号在下次轮询时执行60天订单同步
        /// </summary>
        public static void AddSyncButtons(MainForm f)
        {
            f.AddButton("同步60天订单", (s, e) => RequestManualSync());
        }

        /// <summary>
        /// 给已登录的账号设置手动同步标识
        /// </summary>
        public static void RequestManualSync()
        {
            bool any = false;
            foreach (MyAliInfoClass user in new[] { AliUser1, AliUser2 })
            {
                if (user.AliIsLogin)
                {
                    user.manual = true;
                    any = true;
                }
            }
            if (JdUser.JdIsLogin)
            {
                JdUser.manual = true;
                any = true;
            }
            // If no account is logged in, nothing is flagged and the user is told to log in first.
            _showMsg(any ? "已请求同步60天订单" : "请先登录淘宝联盟或京东联盟");
        }
    }
}
