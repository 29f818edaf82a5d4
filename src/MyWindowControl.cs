/*
 * Hides and restores a top-level window found by its title 微信, through user32 calls. hide looks
 * the window up and stores its handle in the static ParenthWnd. show restores that stored handle
 * and ignores its own argument, so it does nothing until hide has found a window.
 */
using System;
using System.Runtime.InteropServices;

namespace SYDARIX
{
    class MyWindowControl
    {
        /// <summary>
        /// These are ShowWindow nCmdShow values. Only SW_HIDE and SW_RESTORE are used below.
        /// </summary>
        private const Int32 SW_HIDE = 0;
        private const Int32 SW_SHOWNORMAL = 1;
        private const Int32 SW_SHOWMINIMIZED = 2;
        private const Int32 SW_RESTORE = 9;//直接改变to original


        /// <summary>
        /// 设置指定窗口的显示状态
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="nCmdShow">显示方式</param>
        /// <returns>窗口之前可见返回非零；之前隐藏返回零。</returns>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// This handle is shared between hide and show and is overwritten on each hide call.
        /// </summary>
        static IntPtr ParenthWnd = new IntPtr(0);

        public static bool hide()
        {
            bool flg = false;
            ParenthWnd = FindWindow(null, "微信");
            // The result is true only when the window exists and ShowWindow returns non-zero,
            // which means the window was visible before.
            if (ParenthWnd != IntPtr.Zero && ShowWindow(ParenthWnd, SW_HIDE))
            {
                flg = true;
            }
            return flg;
        }

        public static void show(IntPtr WindowIntPtr)
        {
            // The stored handle is used, not WindowIntPtr, and SW_RESTORE brings a hidden or
            // minimised window back.
            if (ParenthWnd != IntPtr.Zero)
            {
                ShowWindow(ParenthWnd, SW_RESTORE);
            }
        }

    }
}
