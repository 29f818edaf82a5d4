/*
 * Shows a dialog for a new version and, on request, replaces the program through a batch script.
 * The constructor fills in the version line and the change log. The button runs doUpdate on the UI
 * thread, which downloads the new executable next to the current one. It then writes update.bat
 * from one of two templates, with the file names added as variables, and launches it through cmd.
 * doUpdate returns true only once the script has started, and the dialog then closes; on failure
 * the reason stays in lblMsg, which Message exposes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using SYDARIX.Properties;

namespace SYDARIX
{
    /// <summary>
    /// 软件更新窗口：下载新版程序，写入并启动更新脚本
    /// </summary>
    public class Update : Form
    {
        /// <summary>
        /// 更新脚本已启动（程序随后退出）
        /// </summary>
        public bool updateStarted = false;

        /// <summary>
        /// 程序所在目录（新程序和更新脚本放在这里）
        /// </summary>
        public static string appPath = Application.StartupPath;

        /// <summary>
        /// Download address given to the constructor and used by doUpdate.
        /// </summary>
        private string url;
        private Label lblVer;
        private TextBox txtLog;
        private Label lblMsg;
        private Button btnUpdate;

        public Update(string ver, string log, string url)
        {
            this.url = url;
            InitializeComponent();
            // ver must not be null, since it is trimmed here.
            lblVer.Text = "发现新版本：" + ver.Trim() + "（当前版本：" + MyDefaultData.Def_Version + "）";
            // Line endings are normalized for the TextBox: "a\nb\r\nc" first becomes "a\nb\nc",
            // then "a\r\nb\r\nc". A null log shows as empty.
            txtLog.Text = (log ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        private void InitializeComponent()
        {
            this.Text = "软件更新";
            this.Icon = Resources.logo;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(400, 300);

            lblVer = new Label { Location = new Point(12, 12), Size = new Size(376, 20) };
            txtLog = new TextBox { Location = new Point(12, 38), Size = new Size(376, 180), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            lblMsg = new Label { Location = new Point(12, 224), Size = new Size(376, 30), ForeColor = Color.Red };
            btnUpdate = new Button { Text = "立即更新", Location = new Point(150, 258), Size = new Size(100, 32) };
            btnUpdate.Click += btnUpdate_Click;

            this.Controls.Add(lblVer);
            this.Controls.Add(txtLog);
            this.Controls.Add(lblMsg);
            this.Controls.Add(btnUpdate);
            this.AcceptButton = btnUpdate;
            this.ActiveControl = btnUpdate;
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message
        {
            get { return lblMsg.Text; }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Disabled during the download, so a second click cannot start another update.
            btnUpdate.Enabled = false;
            lblMsg.Text = "正在下载新版本...";
            // Lets the label repaint before the blocking download starts.
            Application.DoEvents();
            if (doUpdate())
            {
                this.Close();
                return;
            }
            // Re-enabled only on failure, so the user can retry after reading lblMsg.
            btnUpdate.Enabled = true;
        }

        /// <summary>
        /// 下载新程序，按配置文件情况写入更新脚本并启动（true 脚本已启动）
        /// </summary>
        public bool doUpdate()
        {
            string oldFile = MyDefaultData.Def_SoftName + ".exe";
            // A different name is used because Windows locks the running executable against
            // overwriting.
            string newFile = MyDefaultData.Def_SoftName + "_new.exe";
            string batFile = Path.Combine(appPath, "update.bat");

            //下载新版本到程序旁边
            try
            {
                using (WebClient wc = new WebClient())
                {
                    // Runs synchronously on the calling thread; an existing file of that name is
                    // overwritten.
                    wc.DownloadFile(url, Path.Combine(appPath, newFile));
                }
            }
            catch (Exception ex)
            {
                lblMsg.Text = "下载失败：" + ex.Message;
                return false;
            }

            //配置文件缺少程序集重定向时，一并替换配置文件
            string bat;
            // These lines go in after the template's first CRLF. Example: a template starting
            // "@echo off\r\n" has its first CRLF at index 9, so the variables are inserted at
            // index 11, the start of the second line.
            string vars = "set OldFile=" + oldFile + "\r\nset NewFile=" + newFile + "\r\n";
            // writeConfig runs only when the config lacks the HtmlAgilityPack entry; if writing
            // fails, the plain template is used. The HAP template also gets the old and new config
            // file names.
            if (!MyAddConfig.checkConfig("HtmlAgilityPack") && MyAddConfig.writeConfig())
            {
                bat = MyDefaultData.Def_SoftUpdate_HAP;
                vars += "set oldConfig=" + oldFile + ".config\r\nset newConfig=" + oldFile + ".config.update\r\n";
            }
            else
            {
                bat = MyDefaultData.Def_SoftUpdate;
            }
            //变量写在 @echo off 之后
            bat = bat.Insert(bat.IndexOf("\r\n") + 2, vars);

            try
            {
                //不带BOM，cmd 才能认出第一行
                File.WriteAllBytes(batFile, Encoding.Default.GetBytes(bat));
            }
            catch (Exception ex)
            {
                lblMsg.Text = "更新脚本写入失败：" + ex.Message;
                return false;
            }

            //启动更新脚本（需要 Windows 的 cmd）
            try
            {
                // The script path is quoted, so a program folder with spaces still works.
                ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", "/c \"" + batFile + "\"");
                psi.WorkingDirectory = appPath;
                psi.UseShellExecute = false;
                // With shell execution off and no window, the script runs hidden.
                psi.CreateNoWindow = true;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                lblMsg.Text = "更新脚本无法启动（需要 Windows），脚本已写入 update.bat";
                MainForm._DisLog("更新脚本无法启动：" + ex.Message);
                return false;
            }

            // Set only after Process.Start has returned without an error.
            updateStarted = true;
            return true;
        }
    }
}
