/*
 * Shows a modal account and password dialog and checks the credentials with the server before the
 * caller goes on. The login button runs login synchronously on the UI thread. login rejects empty
 * input, requires a software verification code, posts the form, parses the JSON reply and checks
 * expiry against server time. Only when every check passes are account, token, permission and
 * expiry written to MyUserSettings. Any failure leaves its reason in the red label, which callers
 * can read through Message.
 */
using System;
using System.Drawing;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SYDARIX.Properties;

namespace SYDARIX
{
    /// <summary>
    /// 登录窗口：软件账号与到期校验（服务器认可后才进入主窗口）
    /// </summary>
    public class Login : Form
    {
        private TextBox txtAccount;
        private TextBox txtPassword;
        private Button btnLogin;
        private Button btnCancel;
        private Label lblMsg;

        public Login()
        {
            // setOemInfo runs before the title is built because the title reads User_SoftName.
            InitializeComponent();
            //软件名称（按代理商编号取）
            MyConvertClass.setOemInfo();
            this.Text = MyUserSettings.User_SoftName + " - 登录";
        }

        private void InitializeComponent()
        {
            this.Icon = Resources.logo;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(300, 190);

            //提示文字用标签（WatermarkTextBox 的提示在 Mono 下不显示）
            Label lblAccount = new Label { Text = "账号：", Location = new Point(30, 28), Size = new Size(50, 20) };
            Label lblPassword = new Label { Text = "密码：", Location = new Point(30, 63), Size = new Size(50, 20) };
            txtAccount = new TextBox { Location = new Point(80, 25), Size = new Size(190, 21) };
            txtPassword = new TextBox { Location = new Point(80, 60), Size = new Size(190, 21), UseSystemPasswordChar = true };
            lblMsg = new Label { Location = new Point(30, 92), Size = new Size(240, 36), ForeColor = Color.Red };
            btnLogin = new Button { Text = "登 录", Location = new Point(40, 135), Size = new Size(100, 32) };
            btnCancel = new Button { Text = "取 消", Location = new Point(160, 135), Size = new Size(100, 32) };
            btnLogin.Click += btnLogin_Click;
            btnCancel.Click += btnCancel_Click;

            this.Controls.Add(lblAccount);
            this.Controls.Add(lblPassword);
            this.Controls.Add(txtAccount);
            this.Controls.Add(txtPassword);
            this.Controls.Add(lblMsg);
            this.Controls.Add(btnLogin);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnLogin;
            this.CancelButton = btnCancel;
        }

        /// <summary>
        /// 提示信息（服务器返回的消息）
        /// </summary>
        public string Message
        {
            get { return lblMsg.Text; }
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            btnLogin.Enabled = false;
            lblMsg.Text = "正在登录...";
            // DoEvents lets the disabled button and status text repaint before the blocking
            // request starts.
            Application.DoEvents();
            if (login(txtAccount.Text.Trim(), txtPassword.Text))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            // The button is re-enabled only on failure, because on success the form is already
            // closing.
            btnLogin.Enabled = true;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// 向服务器校验账号、密码和软件校验码；成功时保存账号信息
        /// </summary>
        public bool login(string account, string password)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
            {
                lblMsg.Text = "请输入账号和密码";
                return false;
            }

            string verify = MyConvertClass.getSoftVerify();
            if (string.IsNullOrEmpty(verify))
            {
                lblMsg.Text = "无法连接服务器，请检查网络";
                return false;
            }

            MyHttpRequest request = new MyHttpRequest();
            request.Method = "POST";
            // Account and verify code are URL-encoded, and the password goes through
            // MyConvertClass.md5 with length 32 instead of being sent as typed.
            request.PostData = Encoding.UTF8.GetBytes("account=" + HttpUtility.UrlEncode(account) +
                "&password=" + MyConvertClass.md5(password, 32) +
                "&verify=" + HttpUtility.UrlEncode(verify));
            string result = request.HttpRequest(MyDefaultData.Def_BaseURL + "login", null);

            JObject ret;
            try
            {
                // A null or non-JSON reply throws here and is reported as no response.
                ret = JObject.Parse(result);
            }
            catch
            {
                lblMsg.Text = "服务器无响应，请稍后再试";
                return false;
            }

            if ((string)ret["code"] != "1" || !(ret["result"] is JObject))
            {
                lblMsg.Text = string.IsNullOrEmpty((string)ret["msg"]) ? "登录失败" : (string)ret["msg"];
                return false;
            }

            //账号到期校验（以服务器时间为准）
            bool succ;
            DateTime expired;
            DateTime now = MyConvertClass.getserverTime(out succ);
            // The login is rejected when expiredTime is missing or unparsable, when server time
            // could not be fetched, or when expiry lies before server time; for example, expiry at
            // 10:00 with server time 10:01 fails.
            if (!DateTime.TryParse((string)ret["result"]["expiredTime"], out expired) || !succ || expired < now)
            {
                lblMsg.Text = "账号已到期，请续费后登录";
                return false;
            }

            MyUserSettings.User_Account = account;
            // A missing token becomes an empty string, and a missing permission becomes 0.
            MyUserSettings.User_Token = (string)ret["result"]["token"] ?? "";
            MyUserSettings.User_Permission = (int?)ret["result"]["permission"] ?? 0;
            MyUserSettings.User_ExpiredTime = expired.ToString("yyyy-MM-dd HH:mm:ss");
            return true;
        }
    }
}
