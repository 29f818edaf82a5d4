/*
 * Adds a WeChat login button that starts WxLogin on a background thread. WxLogin returns at once
 * when already logged in; otherwise it reports progress through _showMsg and logs in through
 * wxHelper. It hides the WeChat window when User_WxHid is set, and a failed or throwing hide is
 * only logged and still returns true.
 */
using System;
using System.Threading;

namespace SYDARIX
{
    public partial class MainForm
    {
        partial void InitChatPart()
        {
            AddButton("微信登录", (s, e) => new Thread(() => WxLogin()) { IsBackground = true }.Start());
        }

        /// <summary>
        /// 登录微信助手（后台线程），设置了隐藏时隐藏微信窗口
        /// </summary>
        public static bool WxLogin()
        {
            if (MyWxIsLogin)
            {
                _DisLog("微信已登录：" + MyWxInfo.name);
                return true;
            }
            _showMsg("微信登录中...");
            if (!wxHelper.Login())
            {
                _showMsg("微信登录失败");
                return false;
            }
            _showMsg("微信已登录：" + MyWxInfo.name);
            if (MyUserSettings.User_WxHid)
            {
                try
                {
                    if (!MyWindowControl.hide())
                    {
                        _DisLog("没有找到微信窗口");
                    }
                }
                catch (Exception ex)
                {
                    _DisLog("隐藏微信窗口失败（仅Windows）：" + ex.Message);
                }
            }
            return true;
        }
    }
}
