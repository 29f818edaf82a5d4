/*
 * Computes earning statistics from sydarix_order for a set of accounts. getAliNic builds a quoted
 * SQL IN list from the two nick arguments plus the logged-in MainForm.JdUser nick. Every day or
 * month query uses that list, and each returns zero when the list is empty. Income sums comm for
 * payStatus 3 by earningtime. Paid-out sums bindcomm, firstcomm and secondcomm for ended orders by
 * endtime. getLordCommission reads three summary figures from a remote count endpoint.
 */
using System;
using System.Linq;

namespace SYDARIX
{
    class MyTongjiFenxi
    {
        /// <summary>
        /// 根据时间获取佣收益统计
        /// </summary>
        /// <param name="i">关于今天的天数</param>
        /// <param name="AliNic1">默认淘宝昵称</param>
        /// <param name="AliNic2">辅助淘宝昵称</param>
        /// <returns></returns>
        public static double tianyugushouyi(int i, string AliNic1, string AliNic2)
        {
            DateTime _DateTime = DateTime.Now;
            // i is an offset from today, so -1 means yesterday. The yyyy-MM-dd text matches the
            // output of SQLite date().
            _DateTime = _DateTime.AddDays(i);
            string riqi = _DateTime.ToString("yyyy-MM-dd");
            string AliNic = getAliNic(AliNic1, AliNic2);
            // With no account at all, no query runs and the result is 0.
            if (string.IsNullOrEmpty(AliNic))
            {
                return 0;
            }
            return MySQLiteHelper.sumColumn("select sum(comm) from sydarix_order where AliNic in(" + AliNic + ") and payStatus = 3 and date(earningtime)='" + riqi + "'");
        }

        public static EndRecord tianEndRecord(int i, string AliNic1, string AliNic2)
        {
            EndRecord info = new EndRecord();
            DateTime _DateTime = DateTime.Now;
            _DateTime = _DateTime.AddDays(i);
            info.riqi = _DateTime.ToString("yyyy-MM-dd");
            string AliNic = getAliNic(AliNic1, AliNic2);
            if (string.IsNullOrEmpty(AliNic))
            {
                // Only riqi is filled, so comm and count keep their default values.
                return info;
            }
            string sqltext = "select sum(comm),count(*) from sydarix_order where AliNic in (" + AliNic + ") and payStatus = 3 and date(earningtime)='" + info.riqi + "'";
            // One query returns both the sum and the row count, with the count coming back through
            // the out field.
            info.comm = MySQLiteHelper.sumColumn(sqltext, out info.count);
            return info;
        }

        /// <summary>
        /// 根据月份获取佣收益统计
        /// </summary>
        /// <param name="i">关于本月的月数</param>
        /// <param name="AliNic1">默认淘宝昵称</param>
        /// <param name="AliNic2">辅助淘宝昵称</param>
        /// <returns></returns>
        public static double yueyugushouyi(int i, string AliNic1, string AliNic2)
        {
            DateTime _DateTime = DateTime.Now;
            // i counts months from the current one. AddMonths clamps the day, so a month-end date
            // never lands in the wrong month.
            _DateTime = _DateTime.AddMonths(i);
            string riqi = _DateTime.ToString("yyyy-MM");
            string AliNic = getAliNic(AliNic1, AliNic2);
            if (string.IsNullOrEmpty(AliNic))
            {
                return 0;
            }
            // The first seven characters of date(earningtime) give yyyy-MM, which is compared with
            // riqi.
            return MySQLiteHelper.sumColumn("select sum(comm) from sydarix_order where AliNic in (" + AliNic + ") and payStatus = 3 and substr(date(earningtime),1,7)='" + riqi + "'");
        }

        /// <summary>
        /// 根据时间获取分出利润统计
        /// </summary>
        /// <param name="i">关于今天的天数</param>
        /// <param name="AliNic1">默认淘宝昵称</param>
        /// <param name="AliNic2">辅助淘宝昵称</param>
        /// <returns></returns>
        public static double tianduojifenchu(int i, string AliNic1, string AliNic2)
        {
            DateTime _DateTime = DateTime.Now;
            _DateTime = _DateTime.AddDays(i);
            string riqi = _DateTime.ToString("yyyy-MM-dd");
            string AliNic = getAliNic(AliNic1, AliNic2);
            if (string.IsNullOrEmpty(AliNic))
            {
                return 0;
            }
            // The paid-out total adds the binder's share and the two level shares, and counts only
            // orders with IsEnd = 1.
            return MySQLiteHelper.sumColumn("select sum(bindcomm)+sum(firstcomm)+sum(secondcomm) from sydarix_order where AliNic in (" + AliNic + ") and IsEnd = 1 and date(endtime)='" + riqi + "'");
        }

        /// <summary>
        /// 根据月份获取分出利润统计
        /// </summary>
        /// <param name="i">关于本月的月数</param>
        /// <param name="AliNic1">默认淘宝昵称</param>
        /// <param name="AliNic2">辅助淘宝昵称</param>
        /// <returns></returns>
        public static double yueduojifenchu(int i, string AliNic1, string AliNic2)
        {
            DateTime _DateTime = DateTime.Now;
            _DateTime = _DateTime.AddMonths(i);
            string riqi = _DateTime.ToString("yyyy-MM");
            string AliNic = getAliNic(AliNic1, AliNic2);
            if (string.IsNullOrEmpty(AliNic))
            {
                return 0;
            }
            return MySQLiteHelper.sumColumn("select sum(bindcomm)+sum(firstcomm)+sum(secondcomm) from sydarix_order where AliNic in (" + AliNic + ") and IsEnd = 1 and substr(date(endtime),1,7)='" + riqi + "'");
        }

        private static string getAliNic(string AliNic1, string AliNic2)
        {
            string AliNic = string.Empty;
            if (!string.IsNullOrEmpty(AliNic1))
            {
                // Each nick is wrapped in quotes with its inner quotes doubled. For example, a'b
                // and c give 'a''b','c'.
                AliNic = "'" + AliNic1.Replace("'", "''") + "'";
            }
            if (!string.IsNullOrEmpty(AliNic2))
            {
                if (!string.IsNullOrEmpty(AliNic))
                {
                   AliNic+=",";
                }
                AliNic = AliNic + "'" + AliNic2.Replace("'", "''") + "'";
            }
            // The JdUser nick joins the list only while JdIsLogin is true and the nick is
            // non-empty. The list can therefore hold up to three names.
            if (MainForm.JdUser.JdIsLogin && !string.IsNullOrEmpty(MainForm.JdUser.unick))
            {
                if (!string.IsNullOrEmpty(AliNic))
                {
                    AliNic += ",";
                }
                AliNic = AliNic + "'" + MainForm.JdUser.unick.Replace("'", "''") + "'";
            }
            return AliNic;
        }
        #region 大总管接口数据获取
        public static Lord_commission getLordCommission(string headname)
        {
            bool parsed = false;
            Lord_commission commission = new Lord_commission();
            // The three figures start at "0", so a failed fetch or parse still returns a usable
            // object.
            commission.yesterdaySeparate="0";commission.lastMonthSeparate="0"; commission.thisMonthSeparate="0";
            string indexURL = MyDefaultData.Def_BaseURL + "query/count?headAccount=" + headname;
            MyHttpRequest http = new MyHttpRequest();
            HeadCount.CountData countdata = JsonFormat.Str_To_Class<HeadCount.CountData>(http.HttpRequest(indexURL, null), out parsed);
            // When parsed is false, the zeros set above are kept.
            if (parsed)
            {
                commission.yesterdaySeparate = countdata.Data.YesterdaySeparate;
                commission.lastMonthSeparate = countdata.Data.LastMonthSeparate;
                commission.thisMonthSeparate = countdata.Data.ThisMonthSeparate;
            }
            return commission;
        }
        #endregion
    }
}
