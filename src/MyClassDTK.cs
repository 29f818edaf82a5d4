/*
 * Asks a coupon listing service over HTTP for a goods ID's coupon and returns its ID only when its
 * amount beats Coupon, raising Coupon to match. The reply isn't parsed as JSON; the ID and amount
 * are cut out as text between fixed markers. A failed parse or any exception gives an empty
 * string, with Coupon unchanged.
 */
using System.Text;
using System.Net;
using System.IO;


namespace SYDARIX
{
    class MyClassDTK
    {
        static string DtkUrl = "http://api.dataoke.com/index.php?r=port/index&appkey=YOUR_DTK_APPKEY&v=2&id=";

        /// <summary>
        /// 查询淘礼金（大淘客）
        /// </summary>
        /// <param name="goodsId">商品ID</param>
        /// <param name="Coupon">优惠券金额</param>
        /// <returns>成功返回优惠券ID，失败返回空白字符串""</returns>
        public static string getCouponForGoodsID(string goodsId, ref decimal Coupon)
        {
            string couponKey = string.Empty;
            try
            {
                WebRequest myReq = WebRequest.Create(DtkUrl + goodsId);
                string strRes;
                using (WebResponse myResp = myReq.GetResponse())
                using (StreamReader sr = new StreamReader(myResp.GetResponseStream(), Encoding.UTF8))
                {
                    strRes = sr.ReadToEnd();
                }

                string KeyStr = MyConvertClass.SubString(strRes, "Quan_id\":\"", "\",");
                decimal price;
                if (!decimal.TryParse(MyConvertClass.SubString(strRes, "Quan_price\":\"", "\","), out price))
                {
                    return string.Empty;
                }

                // Example: with Coupon at 5, an amount of 10 returns the ID and sets Coupon to 10,
                // while an amount of 5 or less returns an empty string and leaves Coupon at 5.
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
