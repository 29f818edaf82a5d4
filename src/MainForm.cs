/*
 * Main console window, which also holds the program's shared state in static fields: the chat
 * helper, both Alimama account slots, the JD account, the command and reply lists and the working
 * folders. _DisLog can be called from any thread. While no usable window exists it buffers lines
 * in pendingLog, and the constructor flushes those lines into the log box. The constructor builds
 * the log page and status bar, creates the folders, then runs the partial init steps and
 * AddSyncButtons. AddTab and AddButton let other code extend the window, and closing it sets Stop
 * for background threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SYDARIX.Properties;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口（控制台）
    /// </summary>
    public partial class MainForm : Form
    {
        #region 全局
        public static MyWxHelper wxHelper = new MyWxHelper();
        public static MyWxInfoclass MyWxInfo = new MyWxInfoclass();
        public static bool MyWxIsLogin = false;

        /// <summary>
        /// 主窗口关闭时为true，后台线程据此结束
        /// </summary>
        public static bool Stop = false;

        /// <summary>
        /// Two account slots: MyAliLogin picks AliUser1 for index 1 and AliUser2 for any other
        /// index, and _ApiLogin walks both.
        /// </summary>
        public static MyAliInfoClass AliUser1 = new MyAliInfoClass();
        public static MyAliInfoClass AliUser2 = new MyAliInfoClass();
        public static MyJdInfoClass JdUser = new MyJdInfoClass();
        /// <summary>
        /// When true, _ApiLogin renews authorization even if it is still valid; _ApiLogin clears it
        /// after checking both accounts.
        /// </summary>
        public static bool forceApplyHighApi = false;

        public static List<MyCodeClass> codeList = new List<MyCodeClass>();
        public static List<ReplyContentInfo> ReplyContentFriendsList = new List<ReplyContentInfo>();
        public static List<ReplyContentInfo> ReplyContentGroupList = new List<ReplyContentInfo>();

        /// <summary>
        /// 报表下载目录
        /// </summary>
        public static string downloadpath = Path.Combine(Application.StartupPath, "download");
        /// <summary>
        /// 订单上传文件目录
        /// </summary>
        public static string folder = Path.Combine(Application.StartupPath, "upload");

        /// <summary>
        /// The live window used by the static logging helpers; it is null until the constructor
        /// runs.
        /// </summary>
        private static MainForm instance;
        /// <summary>
        /// Holds lines logged while no usable window exists, and is also the lock object that
        /// guards it.
        /// </summary>
        private static readonly List<string> pendingLog = new List<string>();
        #endregion

        private TabControl tabMain;
        private TextBox txtLog;
        private FlowLayoutPanel panelButtons;
        private ToolStripStatusLabel lblStatus;

        public MainForm()
        {
            InitializeComponent();
            // CreateDirectory does nothing when the folder already exists, so this runs without
            // error on every start.
            Directory.CreateDirectory(downloadpath);
            Directory.CreateDirectory(folder);
            // Resets Stop so that a true value left by an earlier window closing does not end
            // threads started for this one.
            Stop = false;
            // instance is set before the flush, so later _DisLog calls write directly and only
            // lines buffered before this point are replayed here.
            instance = this;
            lock (pendingLog)
            {
                foreach (string line in pendingLog)
                {
                    txtLog.AppendText(line);
                }
                pendingLog.Clear();
            }
            InitSettingsPart();
            InitChatPart();
            InitAffiliatePart();
            InitConsoleTabs();
            AddSyncButtons(this);
        }

        partial void InitSettingsPart();
        partial void InitChatPart();
        partial void InitAffiliatePart();
        partial void InitConsoleTabs();

        /// <summary>
        /// The title joins soft name, version and account. The Fill control on each level is added
        /// before its Top or Bottom neighbour, so WinForms docks the neighbour first and the fill
        /// takes only the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = MyUserSettings.User_SoftName + " " + MyDefaultData.Def_Version + " " + MyUserSettings.User_Account;
            this.Icon = Resources.logo;
            this.Size = new Size(1000, 680);
            this.StartPosition = FormStartPosition.CenterScreen;

            tabMain = new TabControl { Dock = DockStyle.Fill };
            TabPage pageLog = new TabPage("日志");
            txtLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            panelButtons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            pageLog.Controls.Add(txtLog);
            pageLog.Controls.Add(panelButtons);
            tabMain.TabPages.Add(pageLog);

            StatusStrip status = new StatusStrip();
            lblStatus = new ToolStripStatusLabel();
            status.Items.Add(lblStatus);

            this.Controls.Add(tabMain);
            this.Controls.Add(status);
            this.FormClosing += (s, e) => { Stop = true; };
        }

        /// <summary>
        /// 加一个按钮到日志页的按钮栏
        /// </summary>
        public Button AddButton(string text, EventHandler click)
        {
            // AutoSize makes the width follow the text, and the flow panel lines buttons up in the
            // order they are added.
            Button btn = new Button { Text = text, AutoSize = true };
            btn.Click += click;
            panelButtons.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// 加一个页
        /// </summary>
        public TabPage AddTab(string text)
        {
            TabPage page = new TabPage(text);
            // New tabs are appended, so the log tab stays first.
            tabMain.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// 日志文字
        /// </summary>
        public string LogText
        {
            // Reads the text box directly; unlike _DisLog it does no thread marshalling.
            get { return txtLog.Text; }
        }

        /// <summary>
        /// 写日志（任意线程）
        /// </summary>
        public static void _DisLog(string msg)
        {
            // Prefixes the local time to the second and ends with CRLF, the line break the
            // multiline text box expects.
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + "\r\n";
            // Copies instance to a local so the check and the use see the same window.
            MainForm form = instance;
            if (form == null || form.IsDisposed)
            {
                lock (pendingLog)
                {
                    pendingLog.Add(line);
                }
                return;
            }
            // Off the UI thread the append is queued with BeginInvoke, so the caller does not wait
            // for the UI.
            if (form.txtLog.InvokeRequired)
            {
                try
                {
                    // BeginInvoke throws InvalidOperationException when the window handle is not
                    // created or already gone; the line is then dropped rather than buffered.
                    form.txtLog.BeginInvoke(new Action(() => form.txtLog.AppendText(line)));
                }
                catch (InvalidOperationException)
                {
                }
            }
            else
            {
                form.txtLog.AppendText(line);
            }
        }

        /// <summary>
        /// 高佣接口授权：已登录的阿里妈妈账号在未授权、过期或强制时更新token
        /// </summary>
        public static void _ApiLogin()
        {
            // The checks run on a background thread so the caller is not blocked, and IsBackground
            // keeps the thread from holding the process open.
            new Thread(() =>
            {
                foreach (MyAliInfoClass user in new[] { AliUser1, AliUser2 })
                {
                    // Because of short-circuiting, CheckLogin runs only for a logged-in account
                    // that is forced, unauthorized or expired. For example, an APITime earlier
                    // than now triggers renewal, and a false result logs the account nick.
                    if (user.AliIsLogin && (forceApplyHighApi || !user.HighAPIIsLogin || user.APITime <= DateTime.Now) && !MyTBAPIClass.CheckLogin(user))
                    {
                        _DisLog("高佣接口授权失败：" + user.AliNic);
                    }
                }
                // Cleared only after both accounts are checked, so one forced request covers both.
                forceApplyHighApi = false;
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 在状态栏提示（任意线程），同时写日志
        /// </summary>
        public static void _showMsg(string msg)
        {
            // Logs first, so the message is kept even when no window exists to show it.
            _DisLog(msg);
            MainForm form = instance;
            if (form == null || form.IsDisposed)
            {
                return;
            }
            // Wraps the label update in an action so it can run directly or through BeginInvoke.
            Action set = () => form.lblStatus.Text = msg;
            if (form.InvokeRequired)
            {
                try
                {
                    form.BeginInvoke(set);
                }
                catch (InvalidOperationException)
                {
                }
            }
            else
            {
                set();
            }
        }
    }
}
