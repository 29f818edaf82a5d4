/*
 * Uses the same endpoint, success check and text extraction as MyClassHDK. It returns the coupon
 * ID only when its amount strictly exceeds Coupon, and raises Coupon to that amount. Because
 * Coupon is a ref value, passing one variable through several lookups keeps the largest amount. A
 * failed success check, an unparsable amount or any exception gives an empty string and leaves
 * Coupon as it was.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace SYDARIX
{
    class MyClassQTK
    {
        static string QtkUrl = "http://openapi.qingtaoke.com/search?s_type=2&app_key=YOUR_QTK_APPKEY&v=1.0&is_ali=0&key_word=";

        /// <summary>
      /// 查询淘礼金（青淘客获取优惠券方法） V2 2016-1-12 11:13:38
      /// </summary>
      /// <param name="goodsId">商品ID</param>
      /// <param name="Coupon">优惠券金额</param>
      /// <returns>成功返回优惠券ID，失败返回空白字符串""</returns>
        public static string getCouponForGoodsID(string goodsId, ref decimal Coupon)
        {
            string couponKey = string.Empty;

            try
            {
                WebRequest myReq = WebRequest.Create(QtkUrl + goodsId);
                string strRes;
                using (WebResponse myResp = myReq.GetResponse())
                using (StreamReader sr = new StreamReader(myResp.GetResponseStream(), Encoding.UTF8))
                {
                    strRes = sr.ReadToEnd();
                }

                if (!strRes.StartsWith("{\"er_code\":10000,\"er_msg\":\"请求成功\""))
                {
                    return string.Empty;
                }

                string KeyStr = MyConvertClass.SubString(strRes, "coupon_id\":\"", "\",");
                decimal price;
                // The amount is cut out as text and then parsed; a missing or non-numeric amount
                // returns at once, even if an ID was found.
                if (!decimal.TryParse(MyConvertClass.SubString(strRes, "coupon_price\":\"", "\","), out price))
                {
                    return string.Empty;
                }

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
