/*
 * Periodically pulls affiliate order and refund reports for one logged-in account, stores the
 * merged orders in the local database and uploads them to a server. StartUpdate runs ThreadFun on
 * a background thread. ThreadFun calls tongbu in a loop and then waits User_OrderSynchroTime
 * minutes between runs. A routine run covers the last 14 days; a manual request or the optional 4
 * o'clock run covers 59 days. tongbu downloads each report with exceldownload using the account's
 * cookie, parses it with readOrderfile or readRefundfile, marks refunded settled orders with
 * checkRefundOrder, writes and uploads them with writefile, then deletes the run's temporary
 * files. The loop ends when MainForm.Stop is set or the account's AliIsLogin turns false.
 */
using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace SYDARIX
{
    class MyAliClass
    {
        /// <summary>
        /// 开始同步订单
        /// </summary>
        /// <param name="index">淘宝序号，1开始</param>
        public void StartUpdate(int index)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(ThreadFun));
            // A background thread does not keep the process alive when the form closes.
            thread.IsBackground = true;
            thread.Start(index);
        }

        private void ThreadFun(object objindex)
        {
            int index;
            try
            {
                // A non-int argument throws here, so the thread logs the error and ends without
                // syncing.
                index = (int)objindex;
            }
            catch (Exception ex)
            {
                MainForm._DisLog("参数异常(ThreadFun),异常信息：" + ex.Message);
                return;
            }
            MyAliInfoClass myAliInfo;
            // Index 1 selects AliUser1; any other value, not only 2, selects AliUser2.
            if (index == 1)
            {
                myAliInfo = MainForm.AliUser1;
            }
            else
            {
                myAliInfo = MainForm.AliUser2;
            }
            if (index == 2)
            {
                // Only account 2 waits, so the two accounts' first syncs start 5 seconds apart.
                Thread.Sleep(5000);
            }
            // Days to go back from today: -14 for a routine run, -59 for a manual or 4 o'clock
            // run.
            int day = -14;
            // ExecuteFlg starts true, so a thread running during the 4 o'clock hour with the
            // setting on triggers the long run on its first wait.
            bool ExecuteFlg = true;  //是否执行4点的订单同步标识符
            while (!MainForm.Stop)
            {
                Thread.Sleep(100);
                // Checked before every sync, so a logout ends the thread without calling tongbu
                // again.
                if (myAliInfo.AliIsLogin == false)
                {
                    break;
                }
                try
                {
                    // Exceptions escaping tongbu are logged, and the loop still waits and retries,
                    // so one bad run does not end the thread.
                    tongbu(day, myAliInfo);
                }
                catch (Exception ex)
                {
                    MainForm._DisLog("淘宝订单同步异常(ThreadFun" + index + "), 异常信息：" + ex.Message);
                }
                // Cleared after any 59-day run, including one started by the 4 o'clock rule while
                // a manual request was pending.
                if (day == -59 && myAliInfo.manual)
                {
                    myAliInfo.manual = false;
                }
                // Wait length in ms. For example, User_OrderSynchroTime 5 gives 300000 ms, used up
                // in 200 ms steps, so the flags below are checked about 1500 times.
                int mytime = MyUserSettings.User_OrderSynchroTime * 60000;
                while (mytime > 0)
                {
                    // Reset on every tick, so an earlier -59 is dropped unless a check below sets
                    // it again and ends the wait.
                    day = -14;
                    Thread.Sleep(200);
                    mytime = mytime - 200;
                    if (myAliInfo.manual)
                    {
                        day = -59;
                        // -1 ends the wait at once, so the 59-day sync starts within about 200 ms
                        // of the request.
                        mytime = -1;
                    }

                    // 5点 订单同步执行标识符  执行标识符为true时代表可以执行四点的订单同步
                    if (DateTime.Now.Hour == 5)
                    {
                        // A tick during the 5 o'clock hour re-arms the 4 o'clock run for the next
                        // day.
                        ExecuteFlg = true;
                    }

                    // 判断是否需要执行4点的订单同步   执行过后ExecuteFlg标识符置为false ，防止在这个小时内多次执行。
                    if ( MyUserSettings.User_AM4OrderFor60Days && DateTime.Now.Hour == 4 && ExecuteFlg)
                    {
                        // Disarming limits the long run to once per 4 o'clock hour; otherwise
                        // every wait in that hour would start another 59-day sync.
                        day = -59;
                        ExecuteFlg = false;
                        mytime = -1;
                    }

                    // Leaves the wait early. The outer loop then exits on Stop or breaks at the
                    // login check.
                    if (MainForm.Stop || myAliInfo.AliIsLogin == false)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 执行订单同步
        /// </summary>
        /// <param name="day">天数</param>
        /// <param name="AliUser">淘宝账号信息</param>
        /// <returns></returns>
        bool tongbu(int day, MyAliInfoClass AliUser)
        {
            //1,获取时间
            String EndTime = DateTime.Now.ToString("yyyy-MM-dd");
            // For example, with day -14 the range runs from 14 days before today to today, both as
            // yyyy-MM-dd.
            String StartTime = DateTime.Now.AddDays(day).ToString("yyyy-MM-dd");
            // Both sides are reduced to dates without a time, so only the day decides. A start
            // earlier than User_SynchroFromDay is raised to that day; a later start is kept.
            if (Convert.ToDateTime(StartTime).CompareTo(Convert.ToDateTime(MyUserSettings.User_SynchroFromDay.ToString("yyyy-MM-dd"))) < 0)
            {
                StartTime = MyUserSettings.User_SynchroFromDay.ToString("yyyy-MM-dd");
            }
            //2,淘客订单明细处理
            //2.1创建List
            List<MyTableRefund> tableRefundList = new List<MyTableRefund>();
            List<MyOrder> listMyOrder = new List<MyOrder>();
            // The timestamp to the second plus MemberID keeps names distinct between runs and
            // between accounts.
            String str_orderExcelFileName = MainForm.downloadpath + "\\TaokeDetail" + DateTime.Now.ToString("yyyyMMddHHmmss") + AliUser.MemberID + ".xls";
            String str_refundExcelFileName = "";
            //2.2 根据URI生成对应的excel表单(只能一次生成一个表单)
            String Url = "https://pub.alimama.com/report/getTbkPaymentDetails.json?queryType=1&payStatus=&DownloadID=DOWNLOAD_REPORT_INCOME_NEW&startTime=" + StartTime + "&endTime=" + EndTime;

            if (exceldownload(Url, str_orderExcelFileName, AliUser.AliCookie.CookieStr))
            {
                // remarksFlg is true only for this report, so only these orders can receive the
                // 95% remark in readOrderfile.
                listMyOrder = readOrderfile(str_orderExcelFileName, AliUser.MemberID, true);
            }
            else
            {
                // With a null list the refund download below is skipped, and only third-party
                // orders, if any, are stored and uploaded.
                listMyOrder = null;
                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]订单明细下载失败(taokeDetail)！请等待下次同步");
            }

            //2.3处理掉创建时间大于结算时间15天的退款标识
            if (listMyOrder != null && listMyOrder.Count != 0)
            {
                List<RefundOrder> refundorderList = new List<RefundOrder>();
                // The refund report is fetched only when there are orders for it to mark.
                str_refundExcelFileName = MainForm.downloadpath + "\\TaokeRefundDetailReport" + DateTime.Now.ToString("yyyyMMddHHmmss") + AliUser.MemberID + ".xls";
                string refundUrl = "https://pub.alimama.com/report/getNewTbkRefundPaymentDetails.json?refundType=1&searchType=1&DownloadID=DOWNLOAD_EXPORT_CPSPAYMENT_REFUND_OVERVIEW&startTime=" + StartTime + "&endTime=" + EndTime;
                if (exceldownload(refundUrl, str_refundExcelFileName, AliUser.AliCookie.CookieStr))
                {
                    // readRefundfile appends every refund row to tableRefundList through ref,
                    // apart from the list it returns for marking.
                    refundorderList = readRefundfile(str_refundExcelFileName, AliUser.AliNic ,ref tableRefundList );
                }
                else {
                    // A null refund list makes checkRefundOrder return without changing any order.
                    refundorderList = null;
                }

                checkRefundOrder(ref listMyOrder, refundorderList);
            }
            //3， 淘客三方订单明细处理
            //3.1创建List
            List<MyOrder> listMyOrder_taokeTK3 = new List<MyOrder>();

            String str_orderExcelFileName_taokeTK3 = MainForm.downloadpath + "\\TaokeIsvDetail" + DateTime.Now.ToString("yyyyMMddHHmmss") + AliUser.MemberID + ".xls";
            String str_refundExcelFileName_taokeTK3 = "";
            //3.2 根据URI生成对应的excel表单(只能一次生成一个表单)
            String Url_taokeTK3 = "https://pub.alimama.com/report/getTbkThirdPaymentDetails.json?queryType=2&payStatus=&DownloadID=DOWNLOAD_REPORT_TK3_PUB&startTime=" + StartTime + "&endTime=" + EndTime;
            // Same flow as the first report, but remarksFlg is false.
            if (exceldownload(Url_taokeTK3, str_orderExcelFileName_taokeTK3, AliUser.AliCookie.CookieStr))
            {
                listMyOrder_taokeTK3 = readOrderfile(str_orderExcelFileName_taokeTK3, AliUser.MemberID, false);
            }
            else
            {
                listMyOrder_taokeTK3 = null;
                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]订单明细下载失败(taokeIsvDetail)！请等待下次同步");
            }

            //3.3处理掉创建时间大于结算时间15天的退款标识
            if (listMyOrder_taokeTK3 != null && listMyOrder_taokeTK3.Count != 0)
            {
                List<RefundOrder> refundorderList_taokeTK3 = new List<RefundOrder>();
                str_refundExcelFileName_taokeTK3 = MainForm.downloadpath + "\\TaokeIsvRefundDetailReport" + DateTime.Now.ToString("yyyyMMddHHmmss") + AliUser.MemberID + ".xls";
                string refundUrl_taokeTK3 = "https://pub.alimama.com/report/getNewTbkRefundPaymentDetails.json?refundType=2&searchType=1&DownloadID=DOWNLOAD_EXPORT_CPSPAYMENT_REFUND_OVERVIEW&startTime=" + StartTime + "&endTime=" + EndTime;
                if (exceldownload(refundUrl_taokeTK3, str_refundExcelFileName_taokeTK3, AliUser.AliCookie.CookieStr)) {
                    // Both refund reports append to the same tableRefundList, so it holds rows for
                    // the first and the third-party report.
                    refundorderList_taokeTK3 = readRefundfile(str_refundExcelFileName_taokeTK3, AliUser.AliNic, ref tableRefundList);
                }
                else
                {
                    refundorderList_taokeTK3 = null;
                }

                // Marking happens before the merge, so each report's orders are matched only
                // against their own refund report.
                checkRefundOrder(ref listMyOrder_taokeTK3, refundorderList_taokeTK3);

                //3.4和淘客订单合并
                if (listMyOrder == null)
                {
                    // Needed when the first download or parse left listMyOrder null.
                    listMyOrder = new List<MyOrder>();
                }
                listMyOrder.AddRange(listMyOrder_taokeTK3);
            }

            //订单退款信息添加到退款表中
            try
            {
                if (listMyOrder != null)
                {
                    // A database failure here is only logged; the upload step below still runs.
                    MySQLiteHelper.tableUpdForList(listMyOrder, AliUser.AliNic);
                }
                if (tableRefundList != null)
                {
                    // Holds every refund row read, including rows whose status never leads to an
                    // order being marked.
                    MySQLiteHelper.tableUpdForList(tableRefundList);
                }
                if (MyUserSettings.User_BindQueueTimeOut != 0)
                {
                    // Runs on every sync, but only while User_BindQueueTimeOut is nonzero.
                    MySQLiteHelper.bindRecordDelete();
                }
            }
            catch (Exception ex)
            {
                MainForm._DisLog("同步订单异常（DB）：" + ex.Message);
            }

            //4, 上传到服务器
            String datafile = MainForm.folder + "\\Order" + DateTime.Now.ToString("yyyyMMddHHmmss") + MyUserSettings.User_Account + AliUser.AliGuid + ".data";
            // Only a non-empty list is written and uploaded. A failure is logged and not retried,
            // because the data file is deleted below; the next run fetches an overlapping date
            // window again.
            if (listMyOrder != null && listMyOrder.Count != 0)
            {
                if (!writefile(datafile, listMyOrder))
                {
                    MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]---[阿里订单]=>同步【--失败--】");
                }
            }
            //5.1删除淘宝免费版得订单同步文件
            if (File.Exists(str_orderExcelFileName))
                File.Delete(str_orderExcelFileName);
            // Cleanup runs whether the earlier steps succeeded or not, so report files from this
            // run do not stay in the download folder.
            if (File.Exists(str_refundExcelFileName))
                File.Delete(str_refundExcelFileName);
            //5.2删除淘宝导购版的订单同步文件
            if (File.Exists(str_orderExcelFileName_taokeTK3))
                File.Delete(str_orderExcelFileName_taokeTK3);
            if (File.Exists(str_refundExcelFileName_taokeTK3))
                File.Delete(str_refundExcelFileName_taokeTK3);
            //5.3删除订单同步文件
            if (File.Exists(datafile))
                File.Delete(datafile);
            // The .end file made by writefile is removed together with the data file.
            if (File.Exists(Path.ChangeExtension(datafile, ".end")))
                File.Delete(Path.ChangeExtension(datafile, ".end"));
            // Returns true whenever it gets this far; failures are reported only through the log.
            return true;
        }

        /// <summary>
        /// 下载excel表
        /// </summary>
        /// <param name="url"></param>
        /// <param name="strFileName"></param>
        /// <param name="CookieStr"></param>
        /// <returns></returns>
        private bool exceldownload(String url, string strFileName, string CookieStr)
        {
            // Starts true and is cleared when the file is not Excel or when any exception occurs.
            bool downloaded = true;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                // The request carries the account's cookie string as its Cookie header and sets no
                // other headers.
                req.Headers["Cookie"] = CookieStr;
                using (Stream strm = req.GetResponse().GetResponseStream())
                {
                    // FileMode.Create overwrites any existing file of the same name.
                    using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // The body is copied in 10240-byte chunks until Read returns 0.
                        byte[] buffer = new byte[10240];
                        int read;
                        while ((read = strm.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fs.Write(buffer, 0, read);
                        }
                    }
                }
                // A response that was saved but is not recognised as Excel still counts as a
                // failed download. Its file stays on disk until tongbu deletes it.
                if (!NPOIExcelHelper.fileIsExcel(strFileName))
                {
                    downloaded = false;
                }
            }
            catch (Exception ex)
            {
                downloaded = false;
                MainForm._DisLog("同步订单异常（download）：" + ex.Message);
            }
            return downloaded;
        }

        /// <summary>
        /// 解析excel表到订单列表
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="memberID"></param>
        /// <param name="remarksFlg"></param>
        /// <returns></returns>
        private List<MyOrder> readOrderfile(string strFileName, string memberID, Boolean remarksFlg = false)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            List<MyOrder> orderList = new List<MyOrder>();
            MyOrder myorder;
            try
            {
                // A parse failure is logged, and the method then returns null as for a missing
                // file.
                ds = NPOIExcelHelper.ExcelToDataSet(strFileName, false);
            }
            catch (Exception ex)
            {
                ds = null;
                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]同步订单异常（Order_NPOI）：" + ex.Message);
            }
            if (ds != null)
            {
                try
                {
                    // Row 0 must be the header row, and each listed column must carry the expected
                    // title. Otherwise the whole file is rejected with null, so a changed layout
                    // never maps the wrong columns into orders. Columns 6, 10 and 11 are read
                    // without a header check.
                    if (ds.Tables[0].Rows[0][0].ToString() != "创建时间") 
                        return null;
                    if (ds.Tables[0].Rows[0][2].ToString() != "商品信息") 
                        return null;
                    if (ds.Tables[0].Rows[0][3].ToString() != "商品ID") 
                        return null;
                        if (ds.Tables[0].Rows[0][8].ToString() != "订单状态") 
                        return null;
                        if (ds.Tables[0].Rows[0][12].ToString() != "付款金额") 
                        return null;
                        if (ds.Tables[0].Rows[0][13].ToString() != "效果预估") 
                        return null;
                        if (ds.Tables[0].Rows[0][16].ToString() != "结算时间") 
                        return null;
                        if (ds.Tables[0].Rows[0][24].ToString() != "订单编号") 
                        return null;
                        if (ds.Tables[0].Rows[0][26].ToString() != "来源媒体ID") 
                        return null;
                        if (ds.Tables[0].Rows[0][28].ToString() != "广告位ID") 
                        return null;
                    if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                    {
                        String checkOrderid = "";
                        // counter holds how often the current goods ID has appeared in the current
                        // order.
                        int counter = 1;
                        List<subGoods> list_subGoods = new List<subGoods>();

                        for (int i = 1; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Rows with an empty first cell are skipped and do not update
                            // checkOrderid.
                            if (ds.Tables[0].Rows[i][0] != DBNull.Value)
                            {
                                myorder = new MyOrder();
                                // For example, memberID 123 with column 26 "45" and column 28
                                // "678" gives "mm_123_45_678".
                                myorder.pid = "mm_" + memberID + "_" + ds.Tables[0].Rows[i][26] + "_" + ds.Tables[0].Rows[i][28];
                                myorder.ordertime = Convert.ToDateTime(ds.Tables[0].Rows[i][0].ToString());
                                myorder.goods = ds.Tables[0].Rows[i][2].ToString().Trim();
                                myorder.orderid = ds.Tables[0].Rows[i][24].ToString().Trim();

                                // Any conversion failure in a row throws to the outer catch, which
                                // discards the whole list, not just that row.
                                myorder.goodscount = Convert.ToInt32(ds.Tables[0].Rows[i][6].ToString().Trim());
                                myorder.pay = Convert.ToDecimal(ds.Tables[0].Rows[i][12]);

                                // Trim('%') strips only percent signs at the ends, so "20%"
                                // becomes 20.
                                myorder.commrate = Convert.ToDecimal(ds.Tables[0].Rows[i][10].ToString().Trim('%'));
                                myorder.comm = Convert.ToDecimal(ds.Tables[0].Rows[i][13]);
                                // The four statuses map to 1 to 4; any other text leaves payStatus
                                // at its default of 0.
                                switch (ds.Tables[0].Rows[i][8].ToString())
                                {
                                    case "订单付款":
                                        myorder.payStatus = 1;
                                        break;
                                    case "订单成功":
                                        myorder.payStatus = 2;
                                        break;
                                    case "订单结算":
                                        myorder.payStatus = 3;
                                        break;
                                    case "订单失效":
                                        myorder.payStatus = 4;
                                        break;
                                }

                                // A blank settlement cell gives null, which MyOrder.ToString
                                // writes as an empty field.
                                if (ds.Tables[0].Rows[i][16].ToString().Trim() == "")
                                {
                                    myorder.earningtime = null;
                                }
                                else
                                {
                                    myorder.earningtime = Convert.ToDateTime(ds.Tables[0].Rows[i][16].ToString().Trim());
                                }
                                //子订单号设置
                                String sub_id = ds.Tables[0].Rows[i][3].ToString().Trim();
                                // Rows of one order that follow each other are numbered by goods
                                // ID. For example, IDs 111, 222, 111 give suborderids 111, 222,
                                // 111_2, and a third 111 gives 111_3. If the same order reappears
                                // after another order, the list resets and numbering starts again.
                                if (ds.Tables[0].Rows[i][24].ToString().Trim().Equals(checkOrderid))  // 父订单与前一条订单相同
                                {
                                    bool isFind = false;
                                    for (int j = 0; j < list_subGoods.Count; j++)
                                    {
                                        if (list_subGoods[j].subOrderid.Equals(sub_id))
                                        {
                                            list_subGoods[j].ordercount++;
                                            counter = list_subGoods[j].ordercount;
                                            isFind = true;
                                            break;
                                        }
                                    }

                                    if (isFind)
                                    {
                                        myorder.suborderid = ds.Tables[0].Rows[i][3].ToString() + "_" + counter;
                                    }
                                    else
                                    {
                                        list_subGoods.Add(new subGoods() { subOrderid = sub_id, ordercount = 1 });
                                        myorder.suborderid = sub_id;
                                    }
                                }
                                else//父订单与前一条订单不相同
                                {
                                    counter = 1;
                                    // Cleared so that counts from the previous order never carry
                                    // over.
                                    list_subGoods.Clear();
                                    list_subGoods.Add(new subGoods() { subOrderid = sub_id, ordercount = 1 });
                                    myorder.suborderid = sub_id;
                                }

                                //获取分成比例和备注
                                try
                                {
                                    // Failures inside this try are swallowed. divisionRate then
                                    // stays 0 and remarks stays unset, and the row is still kept.
                                    myorder.divisionRate = Convert.ToDecimal(ds.Tables[0].Rows[i][11].ToString().Trim('%'));

                                    // Applies only to the first report (remarksFlg true), and only
                                    // when column 11 equals exactly 95 after the '%' is stripped.
                                    if (remarksFlg && Convert.ToDecimal(ds.Tables[0].Rows[i][11].ToString().Trim('%')) == 95)
                                    {
                                        myorder.remarks = "鹊桥";
                                    }
                                }
                                catch { }
                                myorder.unionFlag = 0;
                                //初始化本次父订单
                                checkOrderid = ds.Tables[0].Rows[i][24].ToString().Trim();
                                orderList.Add(myorder);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MainForm._DisLog("同步订单异常（readOrd）：" + ex.Message);
                    return null;
                }
            }
            else
            {
                return null;
            }
            return orderList;
        }

        /// <summary>
        /// 解析excel表到维权订单列表
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="AliNic"></param>
        /// <param name="refundList"></param>
        /// <returns></returns>
        private List<RefundOrder> readRefundfile(string strFileName,string AliNic, ref List<MyTableRefund> refundList)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            List<RefundOrder> orderList = new List<RefundOrder>();
            RefundOrder refundOrder;
            try
            {
                ds = NPOIExcelHelper.ExcelToDataSet(strFileName, false);
            }
            catch (Exception ex)
            {
                ds = null;
                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]同步订单异常（Refund_NPOI）：" + ex.Message);
            }
            try
            {
                // Null here covers a failed parse. tongbu then passes null to checkRefundOrder,
                // which leaves the orders unmarked.
                if (ds == null)
                {
                    return null;
                }

                // Same header check as readOrderfile, on columns 0, 2, 5, 6 and 7; columns 1, 3, 4
                // and 8 are not checked.
                if (ds.Tables[0].Rows[0][0].ToString() != "淘宝订单编号")
                {
                    return null;
                }
                if (ds.Tables[0].Rows[0][2].ToString() != "商品名称")
                {
                    return null;
                }
                if (ds.Tables[0].Rows[0][5].ToString() != "维权状态")
                {
                    return null;
                }
                if (ds.Tables[0].Rows[0][6].ToString() != "订单结算时间")
                {
                    return null;
                }
                if (ds.Tables[0].Rows[0][7].ToString() != "维权创建时间")
                {
                    return null;
                }

                if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                {
                    for (int i = 1; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Every data row goes into the caller's refundList whatever its status. A
                        // blank ReturnAmount becomes 0 and blank time cells become null. If a
                        // later row throws, rows already added stay in refundList even though null
                        // is returned.
                        refundList.Add(new MyTableRefund()
                        {
                            AliNic = AliNic,
                            TradeParentId = ds.Tables[0].Rows[i][0].ToString().Trim(),
                            TradeSubId = ds.Tables[0].Rows[i][1].ToString().Trim(),
                            AuctionTitle = ds.Tables[0].Rows[i][2].ToString().Trim(),
                            RefundAmount = Convert.ToDecimal(ds.Tables[0].Rows[i][3].ToString().Trim()),
                            ReturnAmount = ds.Tables[0].Rows[i][4].ToString().Trim() == string.Empty ? 0 : Convert.ToDecimal(ds.Tables[0].Rows[i][4].ToString().Trim()),
                            RightsStatus = ds.Tables[0].Rows[i][5].ToString().Trim(),
                            EarningTime = ds.Tables[0].Rows[i][6].ToString().Trim() == string.Empty ? default(DateTime?) : Convert.ToDateTime(ds.Tables[0].Rows[i][6].ToString().Trim()),
                            CreateTime = ds.Tables[0].Rows[i][7].ToString().Trim() == string.Empty ? default(DateTime?) : Convert.ToDateTime(ds.Tables[0].Rows[i][7].ToString().Trim()),
                            Completetime = ds.Tables[0].Rows[i][8].ToString().Trim() == string.Empty ? default(DateTime?) : Convert.ToDateTime(ds.Tables[0].Rows[i][8].ToString().Trim())
                        });

                        // Only these four statuses produce a RefundOrder. Rows with other statuses
                        // are stored but never change an order.
                        if (ds.Tables[0].Rows[i][5].ToString().Trim() == "维权成功" ||
                            ds.Tables[0].Rows[i][5].ToString().Trim() == "维权创建" ||
                            ds.Tables[0].Rows[i][5].ToString().Trim() == "维权失败" ||
                            ds.Tables[0].Rows[i][5].ToString().Trim() == "等待处理")
                        {
                            refundOrder = new RefundOrder();
                            refundOrder.orderid = ds.Tables[0].Rows[i][0].ToString().Trim();
                            refundOrder.goods = ds.Tables[0].Rows[i][2].ToString().Trim();
                            // Counts whole days from settlement (column 6) to rights creation
                            // (column 7). For example, settled on day 1 and created on day 20
                            // gives 19, which is over 15, so the flag is false; exactly 15 gives
                            // true. A blank in either cell throws, and the whole list becomes
                            // null.
                            if (Convert.ToDateTime(ds.Tables[0].Rows[i][7].ToString().Trim()).Subtract(Convert.ToDateTime(ds.Tables[0].Rows[i][6].ToString().Trim())).Days > 15)
                            {
                                refundOrder.isNotExceed15day = false;
                            }
                            else
                            {
                                refundOrder.isNotExceed15day = true;
                            }

                            orderList.Add(refundOrder);
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                MainForm._DisLog("同步订单异常（readRef）：" + ex.Message);
                return null;
            }
            return orderList;
        }

        /// <summary>
        /// Reads the sheet through OLE DB rather than NPOI: the Jet provider for .xls, the ACE
        /// provider for other extensions, and null when there is no extension. HDR=NO keeps the
        /// header as row 0, the layout the parsers above expect, and IMEX=1 reads mixed-type
        /// columns as text.
        /// </summary>
        private DataSet readfile(String strFileName)
        {
            String strCon = "";
            String ext = System.IO.Path.GetExtension(strFileName);
            if (string.IsNullOrEmpty(ext))
            {
                return null;
            }
            if (ext == ".xls")
            {
                strCon = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + strFileName +
                                             ";Extended Properties=\"Excel 8.0;HDR=NO;IMEX=1;\"";
            }
            else
            {
                strCon = "Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source=" + strFileName +
                                             ";Extended Properties=\"Excel 12.0;HDR=NO;IMEX=1\"";
            }

            System.Data.OleDb.OleDbConnection conn = null;
            System.Data.OleDb.OleDbDataAdapter odda = null;
            DataSet ds = new DataSet();
            try
            {
                conn = new System.Data.OleDb.OleDbConnection(strCon);
                conn.Open();
                // The sheet must be named Page1; any other name makes Fill throw, which is logged
                // and gives null.
                odda = new System.Data.OleDb.OleDbDataAdapter("SELECT * FROM [Page1$]", conn);
                odda.Fill(ds);
            }
            catch (Exception ex)
            {
                MainForm._DisLog("同步订单异常（read）：" + ex.Message);
                return null;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    odda.Dispose();
                    conn.Dispose();
                }
            }
            return ds;
        }

        /// <summary>
        /// 订单退款状态校验设置
        /// </summary>
        /// <param name="listMyOrder"></param>
        /// <param name="refundOrderList"></param>
        private void checkRefundOrder(ref List<MyOrder> listMyOrder, List<RefundOrder> refundOrderList)
        {
            // If either list is null, every order keeps its status.
            if (listMyOrder == null || refundOrderList == null) return;
            for (int i = 0; i < listMyOrder.Count; i++)
            {
                // Only settled orders (status 3) are checked. Paid, succeeded or invalid orders
                // keep their status even when a matching refund exists.
                if (listMyOrder[i].payStatus == 3)
                {
                    for (int j = 0; j < refundOrderList.Count; j++)
                    {
                        // A match needs both the order number and the goods text to be equal. The
                        // order becomes 5 when the refund was created within 15 days of
                        // settlement, and 6 otherwise.
                        if (refundOrderList[j].orderid.Equals(listMyOrder[i].orderid) && refundOrderList[j].goods.Equals(listMyOrder[i].goods))
                        {
                            if (refundOrderList[j].isNotExceed15day)
                            {
                                listMyOrder[i].payStatus = 5;
                            }
                            else
                            {
                                listMyOrder[i].payStatus = 6;
                            }
                            // Removing the matched refund lets each refund row mark at most one
                            // order. For example, two settled rows with the same order and goods
                            // and one refund row leave only the first as 5 or 6. The caller's list
                            // is changed too.
                            refundOrderList.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将订单写入文件并上传服务器
        /// </summary>
        /// <param name="datafile"></param>
        /// <param name="listMyOrder"></param>
        /// <returns></returns>
        private bool writefile(string datafile, List<MyOrder> listMyOrder)
        {
            bool uploaded = false;
            try
            {
                var fs = new FileStream(datafile, FileMode.Create);
                var sw = new StreamWriter(fs);
                // The file has User_Account on its first line, then one MyOrder.ToString line per
                // order.
                sw.WriteLine(MyUserSettings.User_Account);
                foreach (var order in listMyOrder)
                {
                    sw.WriteLine(order.ToString());
                    sw.Flush();
                }
                sw.Close();
                fs.Close();
                // The empty .end file is created only after the data file is closed, and it is
                // uploaded after the data file.
                new FileStream(Path.ChangeExtension(datafile, ".end"), FileMode.Create).Close();
                MyFtpWeb myftp = new MyFtpWeb("203.0.113.10", "in", "ftpuser", "FTP_PASSWORD_PLACEHOLDER");
                // A failure to connect or in either upload goes to the catch, is logged and
                // returns false. tongbu still deletes both files afterwards.
                myftp.Upload(datafile);
                myftp.Upload(Path.ChangeExtension(datafile, ".end"));
                // Set only when both uploads finished without an exception.
                uploaded= true;
            }

            catch (Exception ex)
            {
                MainForm._DisLog("同步订单异常（write）：" + ex.Message);
                return uploaded;
            }
            return uploaded;
             
        }

    }
}
