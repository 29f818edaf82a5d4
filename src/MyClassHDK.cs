/*
 * Looks up a goods ID's coupon through a keyword search on a coupon API over HTTP. It returns the
 * coupon ID only when that coupon's amount beats the Coupon passed in, and raises Coupon to match.
 * A reply without the exact success prefix, an amount that won't parse, or any exception gives an
 * empty string and leaves Coupon unchanged.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace SYDARIX
{
    class MyClassHDK
    {
        static string HdkUrl = "http://openapi.qingtaoke.com/search?s_type=2&app_key=YOUR_QTK_APPKEY&v=1.0&is_ali=0&key_word=";
        /// <summary>
        /// 查询淘礼金
        /// </summary>
        /// <param name="goodsId">商品ID</param>
        /// <param name="Coupon">优惠券金额</param>
        /// <returns>成功返回优惠券ID，失败返回空白字符串""</returns>
        public static string getCouponForGoodsID(string goodsId, ref decimal Coupon)
        {
            string couponKey = string.Empty;

            try
            {
                WebRequest myReq = WebRequest.Create(HdkUrl + goodsId);
                string strRes;
                using (WebResponse myResp = myReq.GetResponse())
                using (StreamReader sr = new StreamReader(myResp.GetResponseStream(), Encoding.UTF8))
                {
                    strRes = sr.ReadToEnd();
                }

                // This is a literal prefix match on the raw text, so the reply must begin with
                // exactly this code, message and key order.
                if (!strRes.StartsWith("{\"er_code\":10000,\"er_msg\":\"请求成功\""))
                {
                    return string.Empty;
                }

                string KeyStr = MyConvertClass.SubString(strRes, "coupon_id\":\"", "\",");
                decimal price;
                if (!decimal.TryParse(MyConvertClass.SubString(strRes, "coupon_price\":\"", "\","), out price))
                {
                    return string.Empty;
                }

                // The comparison is strict, so an equal amount doesn't replace the current best
                // and the earlier call wins ties.
                if (price > Coupon)
                {
                    couponKey = KeyStr;
                    Coupon = price;
                }
            }
            catch
            {
                couponKey = "";
            }
            return couponKey;
        }
    }
}
