/*
 * Makes three remote calls used for promotion links. CheckLogin posts account details to a remote
 * endpoint. On a success code, it refreshes the token and expiry on the passed MyAliInfoClass and
 * marks it logged in. The six-argument getSharePassword creates a share password through the Top
 * SDK. An error code "7" switches off the static AllowCall_getSharePassword flag, and nothing in
 * this class sets it back. The three-argument overload posts the link to another endpoint and
 * accepts only a short reply.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 淘宝API
    /// </summary>
    public class MyTBAPIClass
    {
        /// <summary>
        /// 是否允许调用高佣接口生成淘口令
        /// </summary>
        public static bool AllowCall_getSharePassword = true;

        /// <summary>
        /// This is the gateway address handed to DefaultTopClient in the SDK-based
        /// getSharePassword.
        /// </summary>
        private const string APIURL = "http://gw.api.taobao.com/router/rest";

        #region 优惠券API
        #region 高佣接口-更新超级高佣token
        /// <summary>
        /// 高佣接口-更新超级高佣token
        /// </summary>
        /// <returns></returns>
        public static bool CheckLogin(MyAliInfoClass AliUser)
        {
            bool loggedIn = false;
            string returnData = string.Empty;
            MyHttpRequest http = new MyHttpRequest();
            // The password field is the 32-character md5 of the nick followed by a fixed suffix.
            // The nick and member id are joined into the body as they are.
            string postdata = "username=" + AliUser.AliNic + "&memberid=" + AliUser.MemberID + "&password=" + MyConvertClass.md5(AliUser.AliNic + "SALT_PLACEHOLDER", 32);
            http.Method = "POST";
            http.PostData = System.Text.Encoding.UTF8.GetBytes(postdata);
            string url = "http://api.00o.cn/user.php";
            returnData = http.HttpRequest(url, null);
            // Only a reply containing code 1002 counts as success. Any other reply returns false
            // and leaves AliUser untouched.
            if (returnData.Contains("\"code\":\"1002\""))
            {
                //更新token
                string Token = MyConvertClass.SubString(returnData, "\"token\":\"", "\"");
                // The expiry is re-read only when the token changed or none was stored. If the
                // same token comes back, the earlier APITime is kept.
                if (AliUser.HighAPIToken != Token || string.IsNullOrEmpty(AliUser.HighAPIToken))
                {
                    AliUser.HighAPIToken = Token;
                    string timeStr = MyConvertClass.SubString(returnData, "\"expire_time\":\"", "\"");
                    // A non-numeric expire_time makes Convert.ToInt64 throw out of this method.
                    AliUser.APITime = MyConvertClass.ConvertLongDateTime10(Convert.ToInt64(timeStr));
                }
                //检查并更新用户登陆状态
                if (AliUser.APITime > DateTime.Now)
                {
                    loggedIn = true;
                    AliUser.HighAPIIsLogin = true;
                    MainForm._DisLog("更新高佣接口成功");
                }
            }
            return loggedIn;
        }
        #endregion

        #region 淘口令API
        /// <summary>
        /// 淘口令API
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="url">跳转链接目标地址，可以直接传商品详情”http://item.taobao.com/item.htm?id=12345” 商品列表页、活动页等都可以，只需将该页面链接放在此参数中</param>
        /// <param name="title">口令弹框内容，14个汉字以内</param>
        /// <param name="logoUrl"> 口令弹框logoURL，assets.alicdn.com开头</param>
        /// <param name="AppKey">联盟AppKey</param>
        /// <param name="AppSecret">联盟AppSecret</param>
        /// <returns>淘口令对象</returns>
        public static Top.Api.Response.WirelessShareTpwdCreateResponse getSharePassword(long userId, string url, string title, string logoUrl, string AppKey, string AppSecret)
        {

            // If the key or secret is empty, a blank response is returned without making any
            // request. A null value is not equal to string.Empty, so it goes on to the client.
            if (AppKey == string.Empty || AppSecret == string.Empty)
            {
                return new Top.Api.Response.WirelessShareTpwdCreateResponse();
            }
            Top.Api.ITopClient client = new Top.Api.DefaultTopClient(APIURL, AppKey, AppSecret);
            Top.Api.Request.WirelessShareTpwdCreateRequest req = new Top.Api.Request.WirelessShareTpwdCreateRequest();
            Top.Api.Request.WirelessShareTpwdCreateRequest.IsvTpwdInfoDomain tpwdInfo = new Top.Api.Request.WirelessShareTpwdCreateRequest.IsvTpwdInfoDomain();
            tpwdInfo.Ext = "{\"xx\":\"xx\"}";
            tpwdInfo.Logo = logoUrl;
            tpwdInfo.Text = title;
            tpwdInfo.Url = url;
            tpwdInfo.UserId = userId;
            req.TpwdParam_ = tpwdInfo;
            Top.Api.Response.WirelessShareTpwdCreateResponse response = client.Execute(req);
            // Error code "7" clears the shared flag so callers stop using this path. The failing
            // response is still returned to the caller.
            if (response != null && !string.IsNullOrEmpty(response.ErrCode) && response.ErrCode.Equals("7"))
            {
                AllowCall_getSharePassword = false;
            }
            return response;
        }
        #endregion

        #region 转链API
        /// <summary>
        /// 转链API
        /// </summary>
        /// <param name="url">商品详情页链接地址（以// 开头的，去掉http:）</param>
        /// <param name="logo">物料图片</param>
        /// <param name="title">确认下单浮层的文案</param>
        /// <returns></returns>
        public static string getSharePassword(string url, string logo, string title)
        {
            MyHttpRequest http = new MyHttpRequest();
            http.Method = "POST";
            // A leading '@' is trimmed from the title, and every field is URL-encoded as UTF-8. A
            // null title throws at TrimStart.
            string postdata = "url=" + HttpUtility.UrlEncode(url, Encoding.UTF8) + "&logo=" + HttpUtility.UrlEncode(logo, Encoding.UTF8) + "&title=" + HttpUtility.UrlEncode(title.TrimStart('@'), Encoding.UTF8);
            http.PostData = System.Text.Encoding.UTF8.GetBytes(postdata);
            string url_api = "http://kl.00o.cn/index.php";
            string returnData = http.HttpRequest(url_api, null);
            // Only a non-empty reply of at most 30 characters is taken as the password. A longer
            // reply, such as an error page, yields an empty string.
            if (!string.IsNullOrEmpty(returnData) && returnData.Length <= 30)
            {
                return returnData;
            }
            return string.Empty;
        }
        #endregion
        #endregion
    }
}
