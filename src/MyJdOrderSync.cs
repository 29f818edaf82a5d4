/*
 * Keeps JD affiliate orders in the local order table by polling the JD union report on a
 * background thread. StartUpdate launches ThreadFun, which calls tongbu once per cycle and then
 * waits User_OrderSynchroTime minutes in 200 ms steps. Setting jdUser.manual cuts that wait short
 * and widens the next pass from 14 to 59 days back. tongbu requests every page of order details
 * for the date range and turns each page into MyOrder rows through readOrderDetail. It writes the
 * collected rows in one call, and only after every page has been read; the loop ends when
 * MainForm.Stop is set or the JD account reports it is logged out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 京东联盟订单同步（与淘宝订单同步同样的定时方式）
    /// </summary>
    class MyJdOrderSync
    {
        public const string OrderDetailUrl = "https://union.jd.com/api/report/queryOrderDetail";
        /// <summary>
        /// Sent as pageSize on each request; whether more pages exist is decided by
        /// Pagination.Next, not by this count.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// 开始同步订单
        /// </summary>
        public void StartUpdate()
        {
            // Background thread, so it does not keep the process alive after the main form exits.
            Thread thread = new Thread(new ThreadStart(ThreadFun));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 循环同步，直到 MainForm.Stop 或京东账号退出
        /// </summary>
        private void ThreadFun()
        {
            // The account object is read once; the loop follows this instance's flags, not later
            // replacements of MainForm.JdUser.
            MyJdInfoClass jdUser = MainForm.JdUser;
            // Days back from today for the next pass: -14 for a scheduled pass, -59 after a manual
            // request.
            int day = -14;
            while (!MainForm.Stop)
            {
                Thread.Sleep(100);
                // Checked before each pass as well as during the wait, so a logout ends the thread
                // without another request.
                if (jdUser.JdIsLogin == false)
                {
                    break;
                }
                // Any exception from a pass, including a parse error raised in readOrderDetail, is
                // logged and the loop goes on to the wait.
                try
                {
                    tongbu(day, jdUser);
                }
                catch (Exception ex)
                {
                    MainForm._DisLog("京东订单同步异常(ThreadFun), 异常信息：" + ex.Message);
                }
                // A manual request is cleared only after the 59-day pass it triggered has run,
                // whether that pass succeeded or not.
                if (day == -59 && jdUser.manual)
                {
                    jdUser.manual = false;
                }
                //等待同步周期，手动触发时立即执行60天同步
                int mytime = MyUserSettings.User_OrderSynchroTime * 60000;
                // Example: User_OrderSynchroTime = 5 gives 300000 ms, up to 1500 sleeps of 200 ms.
                // A setting of 0 or less skips this loop, so passes follow each other every 100 ms
                // and day keeps its previous value.
                while (mytime > 0)
                {
                    // Reset on every tick so a scheduled cycle uses 14 days; only the tick that
                    // sees manual switches to 59.
                    day = -14;
                    Thread.Sleep(200);
                    mytime = mytime - 200;
                    if (jdUser.manual)
                    {
                        day = -59;
                        // -1 ends the wait at once, so the manual pass starts within about 200 ms
                        // of the request.
                        mytime = -1;
                    }
                    if (MainForm.Stop || jdUser.JdIsLogin == false)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 执行订单同步：按下单时间取订单明细（分页），写入订单表
        /// </summary>
        bool tongbu(int day, MyJdInfoClass jdUser)
        {
            // Dates carry no time part, so the range covers whole days; with day = -14 the start
            // is fourteen days before today.
            String EndTime = DateTime.Now.ToString("yyyy-MM-dd");
            String StartTime = DateTime.Now.AddDays(day).ToString("yyyy-MM-dd");
            // The start is never earlier than User_SynchroFromDay; both sides go through date
            // strings, so the time of day is ignored in the comparison.
            if (Convert.ToDateTime(StartTime).CompareTo(Convert.ToDateTime(MyUserSettings.User_SynchroFromDay.ToString("yyyy-MM-dd"))) < 0)
            {
                StartTime = MyUserSettings.User_SynchroFromDay.ToString("yyyy-MM-dd");
            }

            List<MyOrder> listMyOrder = new List<MyOrder>();
            int pageNum = 1;
            while (pageNum > 0)
            {
                MyHttpRequest http = new MyHttpRequest();
                http.Method = "POST";
                http.ContentType = "application/json;charset=UTF-8";
                http.RefererUrl = "https://union.jd.com/report";
                // The body is rebuilt for each page; only pageNum changes between requests.
                JObject para = new JObject { ["startDate"] = StartTime, ["endDate"] = EndTime, ["timeType"] = 1, ["pageNum"] = pageNum, ["pageSize"] = PageSize };
                http.PostData = Encoding.UTF8.GetBytes(para.ToString());
                bool parsed;
                // The JD session cookie authenticates the request; parsed tells whether the reply
                // could be turned into a JdOrderDetail.
                JdOrderDetailJson.JdOrderDetail detail = JsonFormat.Str_To_Class<JdOrderDetailJson.JdOrderDetail>(http.HttpRequest(OrderDetailUrl, jdUser.JdCookie), out parsed);
                // One bad page abandons the whole pass: rows from earlier pages are dropped,
                // nothing is written, and the next cycle retries the full range.
                if (!parsed || detail.Data == null)
                {
                    MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]京东订单明细下载失败！请等待下次同步");
                    return false;
                }
                listMyOrder.AddRange(readOrderDetail(detail));
                // Paging continues only while Next points forward. Example: on page 1 with Next 2
                // the loop asks for page 2; on page 2 with Next 2, or with no Pagination, pageNum
                // becomes 0 and paging stops.
                pageNum = detail.Pagination != null && detail.Pagination.Next > pageNum ? detail.Pagination.Next : 0;
            }

            try
            {
                // Writing is skipped for an empty result, but the bind-record cleanup below still
                // runs.
                if (listMyOrder.Count != 0)
                {
                    MySQLiteHelper.tableUpdForList(listMyOrder, jdUser.unick);
                }
                // Cleanup runs only when a bind queue timeout is configured.
                if (MyUserSettings.User_BindQueueTimeOut != 0)
                {
                    MySQLiteHelper.bindRecordDelete();
                }
            }
            catch (Exception ex)
            {
                // Database errors are logged, yet the pass still reports success.
                MainForm._DisLog("京东订单同步异常（DB）：" + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// 订单明细一页转换为订单列表（每个商品一条，子订单号为商品编号）
        /// 15待付款不记录；16已付款=1，17已完成=2，18已结算=3，其余无效=4
        /// </summary>
        public static List<MyOrder> readOrderDetail(JdOrderDetailJson.JdOrderDetail detail)
        {
            List<MyOrder> orderList = new List<MyOrder>();
            foreach (JdOrderDetailJson.Datum datum in detail.Data)
            {
                // Orders without SKU lists add no rows.
                if (datum.UnionOrderMegerDetailReportSkuVos == null)
                {
                    continue;
                }
                foreach (JdOrderDetailJson.UnionOrderMegerDetailReportSkuVo sku in datum.UnionOrderMegerDetailReportSkuVos)
                {
                    int status;
                    switch (sku.ValidCode)
                    {
                        // This continue applies to the foreach, so an unpaid SKU produces no row
                        // at all.
                        case 15:
                            continue;
                        case 16:
                            status = 1;
                            break;
                        case 17:
                            status = 2;
                            break;
                        case 18:
                            status = 3;
                            break;
                        default:
                            status = 4;
                            break;
                    }
                    MyOrder myorder = new MyOrder();
                    // 1 marks the row as JD in the UnionFlag column.
                    myorder.unionFlag = 1;
                    myorder.pid = Convert.ToString(sku.Pid);
                    // Parsed with the current culture; a malformed time throws, and that ends the
                    // whole pass in tongbu.
                    myorder.ordertime = Convert.ToDateTime(datum.OrderTimeStr);
                    myorder.goods = sku.SkuName ?? "";
                    myorder.orderid = Convert.ToString(datum.OrderId);
                    // Using the SKU id as sub-order id keeps (orderid, suborderid), the order
                    // table's primary key, distinct for each product line of one order.
                    myorder.suborderid = Convert.ToString(sku.SkuId);
                    myorder.goodscount = sku.SkuNum;
                    // Actual amounts go to pay and comm, estimated ones to price and estimateFee.
                    myorder.pay = Convert.ToDecimal(sku.ActualCosPrice);
                    myorder.comm = Convert.ToDecimal(sku.ActualFee);
                    myorder.price = Convert.ToDecimal(sku.EstimateCosPrice);
                    myorder.estimateFee = Convert.ToDecimal(sku.EstimateFee);
                    myorder.commrate = Convert.ToDecimal(sku.CommissionRate);
                    myorder.divisionRate = Convert.ToDecimal(sku.FinalRate);
                    myorder.payStatus = status;
                    //结算时间：结算月份（yyyyMMdd）
                    if (status == 3 && !string.IsNullOrEmpty(datum.PayMonthStr))
                    {
                        // ParseExact throws on any other shape, which ends the pass in tongbu;
                        // other statuses leave earningtime as MyOrder sets it.
                        myorder.earningtime = DateTime.ParseExact(datum.PayMonthStr, "yyyyMMdd", CultureInfo.InvariantCulture);
                    }
                    orderList.Add(myorder);
                }
            }
            return orderList;
        }
    }
}
