/*
 * Queries an internal coupon service over HTTP for goods data, either by a code word or by goods
 * ID, and for a count of goods matching a title. JSON replies are mapped through
 * JsonFormat.Str_To_Class. Each method reports success through its bool return, and the out values
 * keep their defaults on failure.
 */
using System;


namespace SYDARIX
{
    class MyInsideCoupon
    {
        /// <summary>
        /// 内置优惠券机器人（根据密令获取）
        /// </summary>
        /// <param name="robotId"></param>
        /// <param name="aliGoodsInfo"></param>
        /// <param name="robotActivityId"></param>
        /// <returns></returns>
        public static bool getGoodsForRobotId(string robotId, out AliGoodsInfo aliGoodsInfo, out string robotActivityId)
        {
            bool result = false;
            aliGoodsInfo = new AliGoodsInfo();
            robotActivityId = "";
            string url = "http://203.0.113.10:8080/taoKL/a/goodsInfo/getRobotPassword?RobotPassword=" + robotId;
            MyHttpHelper http = new MyHttpHelper();
            string res = http.httpRequest(url, 0);
            bool parsed;
            InsideGoodsJson _insideJson = JsonFormat.Str_To_Class<InsideGoodsJson>(res, out parsed);
            // Fields are copied only after a successful parse and only
            // when an object came back.
            if (parsed && _insideJson != null)
            {
                aliGoodsInfo.GoodsID = _insideJson.GoodsId;
                aliGoodsInfo.GoodsImgUrl = _insideJson.GoodsPic;
                aliGoodsInfo.GoodsTitle = _insideJson.GoodsTitle;
                aliGoodsInfo.GoodsPrice = _insideJson.GoodsPrice;
                aliGoodsInfo.QuanPrice = _insideJson.CouponPrice;
                // LastPrice is the goods price minus the coupon amount, and Dtk is true only when
                // TerraceType is the text 2.
                aliGoodsInfo.LastPrice = _insideJson.GoodsPrice - _insideJson.CouponPrice;
                aliGoodsInfo.Sellnum30 = _insideJson.GoodsSales.ToString();
                aliGoodsInfo.Tkl = "";
                aliGoodsInfo.Qq = false;
                aliGoodsInfo.Ty = false;
                aliGoodsInfo.Dtk = _insideJson.TerraceType.Equals("2");
                robotActivityId = _insideJson.CouponId;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 内置优惠券机器人（根据商品链接获取）
        /// </summary>
        /// <param name="goodsId"></param>
        /// <param name="insidePrice"></param>
        /// <param name="robotActivityId"></param>
        /// <returns></returns>
        public static bool getGoodsForGoodsId(string goodsId, out double insidePrice, out string robotActivityId)
        {
            bool result = false;
            insidePrice = 0;
            robotActivityId = "";
            string url = "http://203.0.113.10:8080/taoKL/a/goodsInfo/getGoodsInfo?goodsId=" + goodsId;
            MyHttpHelper http = new MyHttpHelper();
            string res = http.httpRequest(url, 0);
            bool parsed;

            InsideGoodsJson _insideJson = JsonFormat.Str_To_Class<InsideGoodsJson>(res, out parsed);
            if (parsed && _insideJson != null)
            {
                DateTime startTime = new DateTime(1990, 1, 1);
                DateTime endTime = new DateTime(1990, 1, 1);
                try
                {
                    // Only the first ten characters, the yyyy-MM-dd part, are parsed. A missing,
                    // short or differently formatted value throws and falls back to the fixed
                    // early date. That makes the end check fail, so no coupon is reported.
                    startTime = DateTime.ParseExact(_insideJson.CouponStartTime.Substring(0, 10), "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
                    endTime = DateTime.ParseExact(_insideJson.CouponEndTime.Substring(0, 10), "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    startTime = new DateTime(1990, 1, 1);
                    endTime = new DateTime(1990, 1, 1);
                }
                //  优惠券价格或在有效期不为0,则判断是有优惠券，需要更新
                //  优惠券开始时间：临界值，比当前时间小或者吻合当前时间返回True
                //  优惠券结束时间：临界值，比当前时间大或者吻合当前时间返回True
                DateTime dtNow = DateTime.Now;
                // The start is compared with the current moment and the end with today's date, so
                // a coupon whose end date is today still passes at any hour. A zero coupon amount
                // is never reported.
                if (_insideJson.CouponPrice != 0 && (dtNow >= startTime) && (dtNow.Date <= endTime))
                {
                    insidePrice = _insideJson.CouponPrice;
                    robotActivityId = _insideJson.CouponId;
                    result = true;
                }
            }

            return result;
        }

        public static bool getGoodsNum(string title, out int num)
        {
            num = 0;
            string url = "http://203.0.113.10:8080/taoKL/a/goodsInfo/getGoodsCount?title=" + System.Web.HttpUtility.UrlEncode(title, System.Text.Encoding.UTF8);
            MyHttpHelper http = new MyHttpHelper();
            string res = http.httpRequest(url, 0);

            // Returns true only when the whole reply parses as an integer; otherwise num is 0.
            return int.TryParse(res, out num);
        }
    }
}
