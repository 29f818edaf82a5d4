/*
 * Turns a JD product link in a chat message into a promotion reply. It extracts the sku and
 * fetches goods info with the JD login cookie. It drops a coupon the price cannot use, then
 * requests a custom promotion link for the pid's position. It computes the commission on the
 * post-coupon price, records tracking and fills template 27. Every outcome sends a message, to the
 * group when roomchat is set and otherwise to the sender.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 京东转链：商品链接 -> sku -> 商品、佣金、自定义推广链接 -> 回复
    /// </summary>
    public class MyJdCouponGoods
    {
        private const string JdUnionUrl = "https://union.jd.com";

        public void getCouponGoods(string sender, string name, string roomchat, string text, string pid)
        {
            string to = string.IsNullOrEmpty(roomchat) ? sender : roomchat;
            // Accepts links such as item.jd.com/100012345.html or jd.com/product/12345.html,
            // capturing a 5- to 15-digit sku.
            Match m = Regex.Match(text, @"jd\.com/(?:product/)?(\d{5,15})\.html");
            if (!m.Success)
            {
                MainForm.wxHelper.SendMsg(to, "不支持转换，请发送正确的商品链接");
                return;
            }
            string sku = m.Groups[1].Value;

            //商品信息
            MyHttpRequest hr = new MyHttpRequest();
            hr.TimeOut = 10000;
            JToken goods = null;
            try
            {
                // A failed request returns an empty body, so Parse throws, goods stays null and
                // the reply uses template 20.
                JArray list = JObject.Parse(hr.HttpRequest(JdUnionUrl + "/api/goods/info?skuIds=" + sku, MainForm.JdUser.JdCookie))["data"] as JArray;
                if (list != null && list.Count > 0)
                {
                    goods = list[0];
                }
            }
            catch (Exception ex)
            {
                MainForm._DisLog("京东商品查询异常：" + ex.Message);
            }
            if (goods == null)
            {
                MainForm._DisLog("会员" + name + "[" + sender + "]查看的京东商品没有参加推广");
                // Template 20 gets the nickname filled in and CRLF turned into LF for the chat.
                MainForm.wxHelper.SendMsg(to, MyUserSettings.User_CMDTishiyu.Find(x => x.id == 20).prompt.Replace("[昵称]", name).Replace("\r\n", "\n"));
                return;
            }

            double price = (double?)goods["price"] ?? 0;
            double rate = (double?)goods["commissionRate"] ?? 0;
            double coupon = (double?)goods["couponAmount"] ?? 0;
            string couponLink = (string)goods["couponLink"] ?? string.Empty;
            //不满足使用门槛的优惠券不用
            if (coupon <= 0 || price < ((double?)goods["couponQuota"] ?? 0))
            {
                coupon = 0;
                couponLink = string.Empty;
            }
            // For example, price 59.9 with a 10 coupon gives 49.9.
            double lastPrice = Math.Round(price - coupon, 2);

            //自定义推广链接（推广位取pid最后一段）
            string[] pidParts = pid.Split('_');
            hr.SetDefault();
            hr.TimeOut = 10000;
            hr.Method = "POST";
            hr.PostData = Encoding.UTF8.GetBytes("skuId=" + sku + "&positionId=" + pidParts[pidParts.Length - 1] + "&couponLink=" + HttpUtility.UrlEncode(couponLink, Encoding.UTF8));
            bool succ = false;
            CustomCodeJson.CustomCode code = JsonFormat.Str_To_Class<CustomCodeJson.CustomCode>(hr.HttpRequest(JdUnionUrl + "/api/promotion/customCode", MainForm.JdUser.JdCookie), out succ);
            if (!succ || code.RspCode != "200" || code.Data == null)
            {
                MainForm._DisLog("京东转链失败：" + (succ ? code.ShowMsg : ""));
                MainForm.wxHelper.SendMsg(to, "此商品转换失败，请稍后重试！");
                return;
            }
            // The coupon link form is used only when a coupon was kept and the server returned
            // one; otherwise the plain long URL is used.
            string link = !string.IsNullOrEmpty(couponLink) && !string.IsNullOrEmpty(code.Data.LongCouponUrl) ? code.Data.LongCouponUrl : code.Data.LongUrl;

            // rate is a percentage; for example, 49.9 at 20 gives 9.98, rounded to cents away from
            // zero.
            decimal Comm = Convert.ToDecimal(Math.Round(lastPrice * rate / 100, 2, MidpointRounding.AwayFromZero));
            MainForm._DisLog("会员" + name + "[" + sender + "]查看京东商品的佣金：" + Comm + "元，佣金比例：" + rate + "%");

            //记录订单
            MySQLiteHelper.trackInsert(sku, sender, pid, roomchat);

            string msg = MyUserSettings.User_CMDTishiyu.Find(x => x.id == 27).prompt.Replace("[昵称]", name).Replace("[商品标题]", (string)goods["skuName"])
                .Replace("[商品价格]", price + "").Replace("[优惠券金额]", coupon + "").Replace("[券后价格]", lastPrice + "")
                .Replace("[返利金额]", MyConvertClass.mTOi(MyConvertClass.getBindcomm(Comm), -1) + "").Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "\n");
            // A short link is requested only when the template contains its placeholder.
            if (msg.Contains("[下单短链]"))
            {
                msg = msg.Replace("[下单短链]", MyConvertClass.GetShortUrlForAll(link));
            }
            MainForm.wxHelper.SendMsg(to, msg);
        }
    }
}
