/*
 * Drives order status handling through MySQLiteHelper.tableUpdForList, the private report readers
 * of MyAliClass reached by reflection, and whole sync runs of MyAliClass and MyJdOrderSync. Each
 * test starts from a fresh database and chat log, with a three-level member chain made by the chat
 * code's private newMember. Dispose logs every account out and restores the changed settings. The
 * status tests bind an order to Buyer and feed changed copies of it through later syncs. They then
 * read the rows back with raw SQL and check the texts sent to the members. The sync runs are
 * polled with RunUntil and ended through the static MainForm.Stop flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Linq;
using System.Reflection;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// J26 Alimama and J28 JD order sync: status changes through tableUpdForList with the member
    /// notices, the report readers, and sync runs against the stand-ins.
    /// </summary>
    public class OrderSyncTests : IDisposable
    {
        /// <summary>
        /// Buyer's super account is Up1, whose super account is Up2. Payouts and refunds reach
        /// these three.
        /// </summary>
        private const string Buyer = "wxid_zhangsan", Up1 = "wxid_lisi", Up2 = "wxid_wangwu";
        /// <summary>
        /// Both settings are static and shared across tests, so they are read before the
        /// constructor changes them, and Dispose writes them back.
        /// </summary>
        private readonly decimal frozenComm = MyUserSettings.User_FrozenComm;
        private readonly DateTime fromDay = MyUserSettings.User_SynchroFromDay;

        public OrderSyncTests()
        {
            TestEnv.FreshDb();
            TestEnv.ResetChat();
            MainForm.wxHelper.LoadContacts();   // logged in without the receive loop: only what is sent counts here
            MainForm.MyWxIsLogin = true;
            MyUserSettings.User_FrozenComm = 0;   // every bound order is frozen User_FrozenDays (7)
            // members through the chat code's own path: 王五 <- 李四 <- 张三
            NewMember(Up2, "王五", "");
            NewMember(Up1, "李四", Up2);
            NewMember(Buyer, "张三", Up1);
        }

        public void Dispose()
        {
            MainForm.MyWxIsLogin = false;
            MainForm.AliUser1.AliIsLogin = MainForm.AliUser2.AliIsLogin = false;   // a sync thread still waiting ends on the logout
            MainForm.JdUser.JdIsLogin = false;
            // Stop is cleared so the next test's sync threads are not ended from the start.
            MainForm.Stop = false;
            MyUserSettings.User_FrozenComm = frozenComm;
            MyUserSettings.User_SynchroFromDay = fromDay;
        }

        /// <summary>
        /// newMember is a private instance method, so it is reached by reflection on a new
        /// MyAliClass-free MyAnalysisMsgClass. The first, second and fifth arguments are the wxid,
        /// the nick and the super account. Its return value is ignored here.
        /// </summary>
        private static void NewMember(string wxid, string name, string super)
        {
            object[] args = { wxid, name, "", null, super, "" };
            typeof(MyAnalysisMsgClass).GetMethod("newMember", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MyAnalysisMsgClass(), args);
        }

        /// <summary>
        /// Defaults: the order time is ten days back, pay is 100 at 20% with 20 commission, and the
        /// suborderid is the goods id that the tracked test registers.
        /// </summary>
        private static MyOrder Order(string orderid, int status, DateTime? earning = null, DateTime? ordertime = null)
        {
            return new MyOrder
            {
                pid = "mm_123456789_20000001_30000001", ordertime = ordertime ?? DateTime.Now.AddDays(-10), goods = "无线蓝牙耳机",
                orderid = orderid, goodscount = 1, pay = 100m, commrate = 20m, comm = 20m, payStatus = status,
                earningtime = earning, suborderid = "560000000102"
            };
        }

        /// <summary>
        /// The one-order list is synced under the account nick "测试淘客", and a false result fails the
        /// test at once.
        /// </summary>
        private static void Sync(MyOrder order)
        {
            Assert.True(MySQLiteHelper.tableUpdForList(new List<MyOrder> { order }, "测试淘客"));
        }

        /// <summary>
        /// Returns null when no row matches, so a test can assert that an order was deleted.
        /// </summary>
        private static DataRow Row(string sql)
        {
            DataTable t = MySQLiteHelper.tableSqlSelect(sql).Tables[0];
            return t.Rows.Count == 0 ? null : t.Rows[0];
        }

        /// <summary>
        /// A member without a row makes Row return null, and the indexer then throws.
        /// </summary>
        private static decimal Integral(string wxid)
        {
            return Convert.ToDecimal(Row("select ResidualIntegral from sydarix_member where Account = '" + wxid + "'")[0]);
        }

        /// <summary>A paid order bound through the member's queued order number.</summary>
        private static DataRow PaidBound(string orderid)
        {
            int flg;
            // This queues the order number for Buyer. The flg out value is not checked here.
            Assert.True(MySQLiteHelper.bindRecordInsert(orderid, Buyer, "", out flg));
            // The first sync at status 1 finds the queued number and binds the order.
            Sync(Order(orderid, 1));
            return Row("select * from sydarix_order where orderid = '" + orderid + "'");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PaidOrderIsBoundByTrackedGoodsOrQueuedNumberAndMemberTold(bool tracked)
        {
            DataRow row;
            if (tracked)
            {
                // This registers for Buyer the same goods id that Order puts in suborderid, with
                // the same pid.
                Assert.True(MySQLiteHelper.trackInsert("560000000102", Buyer, "mm_123456789_20000001_30000001", ""));
                // The order time is one minute ahead, so the order comes after the tracking
                // record.
                Sync(Order("2001", 1, null, DateTime.Now.AddMinutes(1)));
                row = Row("select * from sydarix_order where orderid = '2001'");
            }
            else
            {
                row = PaidBound("2001");
                // The queue record's Status reads 1 once the order has been bound through it.
                Assert.Equal(1, Convert.ToInt32(Row("select Status from sydarix_BindRecord where Orderid = '2001'")[0]));
            }
            Assert.Equal(Buyer, row["bindid"]);
            Assert.Equal(1, Convert.ToInt32(row["payStatus"]));
            // The two paths send different texts: 自动跟单成功 for tracking and 订单绑定成功 for a queued
            // number. Both texts carry the order number.
            string told = TestEnv.WaitSentTo(Buyer);
            Assert.Contains(tracked ? "自动跟单成功" : "订单绑定成功", told);
            Assert.Contains("2001", told);
        }

        [Fact]
        public void SettledOrderIsFrozenThenPaidOutToMemberAndUplinesAfterFrozenDays()
        {
            DataRow paid = PaidBound("2002");
            Assert.Equal(7, Convert.ToInt32(paid["FrozenDays"]));
            // Settled three days ago, the order is still inside the 7 frozen days. It gets a
            // frozen notice, no integral is paid, and IsEnd stays 0.
            Sync(Order("2002", 3, DateTime.Now.AddDays(-3)));
            Assert.Contains("订单冻结提醒", TestEnv.SentTextTo(Buyer));
            Assert.Equal(0m, Integral(Buyer));
            Assert.Equal(0, Convert.ToInt32(Row("select IsEnd from sydarix_order where orderid = '2002'")[0]));

            // the clock moves past the 7 frozen days; the next sync pays out
            MySQLiteHelper.tableUpd("update sydarix_order set earningtime = '" + DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd HH:mm:ss") + "' where orderid = '2002'");
            Sync(Order("2002", 3, DateTime.Now.AddDays(-8)));
            DataRow row = Row("select * from sydarix_order where orderid = '2002'");
            Assert.Equal(1, Convert.ToInt32(row["IsEnd"]));
            // The three split columns go to the three levels: bindcomm to Buyer, firstcomm to Up1
            // and secondcomm to Up2.
            Assert.Equal(Convert.ToDecimal(row["bindcomm"]), Integral(Buyer));
            Assert.Equal(Convert.ToDecimal(row["firstcomm"]), Integral(Up1));
            Assert.Equal(Convert.ToDecimal(row["secondcomm"]), Integral(Up2));
            Assert.Contains("订单结算提醒", TestEnv.SentTextTo(Buyer));
            Assert.Contains("一级下线", TestEnv.SentTextTo(Up1));
            Assert.Contains("二级下线", TestEnv.SentTextTo(Up2));
            // Each of the three payouts writes one fund change row.
            Assert.Equal(3L, Convert.ToInt64(Row("select count(*) from sydarix_fundchange")[0]));
        }

        [Theory]
        [InlineData(5)]
        [InlineData(6)]
        public void RefundAfterPayoutTakesTheIntegralsBackAndTellsTheMember(int status)
        {
            PaidBound("2003");
            // Settled eight days ago on the first settled sync, the order is paid out at once, so
            // Buyer's integral is above zero before the refund.
            Sync(Order("2003", 3, DateTime.Now.AddDays(-8)));
            Assert.True(Integral(Buyer) > 0);
            // Refund status 5 or 6 after a payout sets IsEnd to 2 and takes the integrals back
            // from Buyer and Up1.
            Sync(Order("2003", status, DateTime.Now.AddDays(-8)));
            DataRow row = Row("select * from sydarix_order where orderid = '2003'");
            Assert.Equal(status, Convert.ToInt32(row["payStatus"]));
            Assert.Equal(2, Convert.ToInt32(row["IsEnd"]));
            Assert.Equal(0m, Integral(Buyer));
            Assert.Equal(0m, Integral(Up1));
            Assert.Contains("订单维权提醒", TestEnv.SentTextTo(Buyer));
        }

        [Fact]
        public void InvalidOrderIsDeletedAndMemberTold()
        {
            PaidBound("2004");
            // Status 4 removes the order row instead of updating it.
            Sync(Order("2004", 4));
            Assert.Null(Row("select * from sydarix_order where orderid = '2004'"));
            Assert.Contains("订单失效提醒", TestEnv.SentTextTo(Buyer));
        }

        // ---- report readers (.xls made here with NPOI, the columns readOrderfile/readRefundfile check)

        private static readonly string[] OrderHeader = { "创建时间", "点击时间", "商品信息", "商品ID", "掌柜旺旺", "所属店铺", "商品数", "商品单价",
            "订单状态", "订单类型", "收入比率", "分成比率", "付款金额", "效果预估", "结算金额", "预估收入", "结算时间", "佣金比率", "佣金金额",
            "补贴比率", "补贴金额", "补贴类型", "成交平台", "第三方服务来源", "订单编号", "类目名称", "来源媒体ID", "来源媒体名称", "广告位ID", "广告位名称" };
        /// <summary>
        /// These are the nine refund report columns that readRefundfile checks.
        /// </summary>
        private static readonly string[] RefundHeader = { "淘宝订单编号", "淘宝子订单编号", "商品名称", "维权退款金额", "应返还佣金", "维权状态", "订单结算时间", "维权创建时间", "维权完成时间" };

        /// <summary>
        /// The header row is written first, then the data rows. Every cell is written as a string,
        /// so the readers must parse numbers and times from text.
        /// </summary>
        private static string Xls(string[] header, params string[][] rows)
        {
            string path = Path.Combine(Path.GetTempPath(), "alike-tests", Guid.NewGuid().ToString("N") + ".xls");
            var book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Page1");
            int r = 0;
            foreach (string[] cells in new[] { header }.Concat(rows))
            {
                IRow row = sheet.CreateRow(r++);
                for (int c = 0; c < cells.Length; c++)
                {
                    row.CreateCell(c).SetCellValue(cells[c]);
                }
            }
            using (var fs = File.Create(path))
            {
                book.Write(fs);
            }
            return path;
        }

        /// <summary>
        /// The indexes follow OrderHeader: 3 is the goods id, 8 the status, 11 the division rate,
        /// 12 the paid amount, 16 the settle time (set only for 订单结算), 24 the order number, 26 the
        /// media ID and 28 the ad slot ID.
        /// </summary>
        private static string[] OrderRow(string parent, string goodsId, string status, string division = "100.00%")
        {
            var c = new string[30];
            c[0] = "2026-01-02 10:00:00"; c[2] = "商品" + goodsId; c[3] = goodsId; c[6] = "1"; c[8] = status; c[10] = "20.00%"; c[11] = division;
            c[12] = "99.00"; c[13] = "19.80"; c[16] = status == "订单结算" ? "2026-01-09 10:00:00" : ""; c[24] = parent; c[26] = "20000001"; c[28] = "30000001";
            return c;
        }

        /// <summary>
        /// Each call builds a new MyAliClass and invokes the named private instance method.
        /// </summary>
        private static object Ali(string method, params object[] args)
        {
            return typeof(MyAliClass).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MyAliClass(), args);
        }

        [Fact]
        public void OrderReportReaderChecksTheHeaderAndSuffixesRepeatedGoodsOfOneParent()
        {
            // Order P1 holds goods 101 three times and 102 once. P2 holds 101 once.
            string good = Xls(OrderHeader, OrderRow("P1", "101", "订单付款"), OrderRow("P1", "101", "订单结算"), OrderRow("P1", "102", "订单失效", "95.00%"),
                OrderRow("P1", "101", "订单成功"), OrderRow("P2", "101", "订单付款"));
            var orders = (List<MyOrder>)Ali("readOrderfile", good, "123456789", true);
            // Repeats of one goods id within one parent get _2, _3 in reading order. P2's 101
            // starts again without a suffix, because the count is per parent.
            Assert.Equal(new[] { "101", "101_2", "102", "101_3", "101" }, orders.Select(o => o.suborderid));
            // The status texts map to numbers: 付款 (paid) to 1, 结算 (settled) to 3, 失效 (invalid) to
            // 4 and 成功 (success) to 2.
            Assert.Equal(new[] { 1, 3, 4, 2, 1 }, orders.Select(o => o.payStatus));
            // The pid is "mm_", the member id passed in, the media ID (column 26) and the ad slot
            // ID (column 28), joined by underscores.
            Assert.Equal("mm_123456789_20000001_30000001", orders[0].pid);
            Assert.Equal(new DateTime(2026, 1, 9, 10, 0, 0), orders[1].earningtime);
            // The row with a 95% division rate, not 100%, is marked 鹊桥 in remarks.
            Assert.Equal("鹊桥", orders[2].remarks);
            Assert.Equal(99m, orders[0].pay);

            string[] header = (string[])OrderHeader.Clone();
            header[24] = "父订单编号";
            // Renaming column 24 makes the header check fail, and the reader then returns null
            // instead of a list.
            Assert.Null(Ali("readOrderfile", Xls(header, OrderRow("P1", "101", "订单付款")), "123456789", true));
        }

        [Theory]
        [InlineData(15, 23, true)]
        [InlineData(16, 0, false)]
        public void RefundReportReaderTellsRefundsWithin15DaysOfSettlement(int days, int hours, bool within)
        {
            // With a refund created 15 days 23 hours after settlement the order is within the
            // limit, and at 16 days it is not. The cut-off lies between these two cases.
            DateTime settled = new DateTime(2026, 1, 9, 10, 0, 0);
            string file = Xls(RefundHeader, new[] { "P1", "S1", "商品101", "99.00", "19.80", "维权创建", settled.ToString("yyyy-MM-dd HH:mm:ss"),
                settled.AddDays(days).AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss"), "" }, new[] { "P2", "S2", "商品102", "9.00", "", "维权关闭", "", "", "" });
            object[] args = { file, "测试淘客", new List<MyTableRefund>() };
            var refunds = (List<RefundOrder>)Ali("readRefundfile", args);
            RefundOrder r = Assert.Single(refunds);
            Assert.Equal("P1", r.orderid);
            Assert.Equal(within, r.isNotExceed15day);
            // The reader fills args[2] in place, and that list keeps the rows of both refunds.
            Assert.Equal(new[] { "S1", "S2" }, ((List<MyTableRefund>)args[2]).Select(t => t.TradeSubId));
        }

        [Fact]
        public void RefundMarksOneSettledOrderPerRefundRow()
        {
            var orders = new List<MyOrder> { Order("P1", 3), Order("P1", 3), Order("P2", 1), Order("P3", 3) };
            var refunds = new List<RefundOrder>
            {
                new RefundOrder { orderid = "P1", goods = "无线蓝牙耳机", isNotExceed15day = true },
                new RefundOrder { orderid = "P2", goods = "无线蓝牙耳机", isNotExceed15day = true },
                new RefundOrder { orderid = "P3", goods = "无线蓝牙耳机", isNotExceed15day = false }
            };
            Ali("checkRefundOrder", orders, refunds);
            // P1 has two settled orders and one refund row, so only the first becomes 5. P2 is not
            // settled and stays 1. P3's refund is past 15 days, so it becomes 6.
            Assert.Equal(new[] { 5, 3, 1, 6 }, orders.Select(o => o.payStatus));
        }

        // ---- sync runs against the stand-ins

        private static void RunUntil(Func<bool> done, int seconds = 60, bool stop = true)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Thread.Sleep(200);
            }
            MainForm.Stop = stop;
            Assert.True(done());
        }

        [Fact]
        public void JdSyncStoresTheOrderDetailsUnderTheJdNick()
        {
            // Sixty days back covers the span of the manual run.
            MyUserSettings.User_SynchroFromDay = DateTime.Now.AddDays(-60);
            // The replaced static account is the one MyJdOrderSync reads, and it is already marked
            // logged in.
            MainForm.JdUser = new MyJdInfoClass { JdIsLogin = true, unick = "测试京东联盟", unionId = "1000123456" };
            MainForm.JdUser.JdCookie.CookieStr = "thor=T0KEN; pin=jd_test_union";
            MainForm.RequestManualSync();   // the 60-day button
            MainForm.Stop = false;
            new MyJdOrderSync().StartUpdate();
            RunUntil(() => !MainForm.JdUser.manual);   // the 14-day run, then the asked 60-day run

            DataTable t = MySQLiteHelper.tableSqlSelect("select * from sydarix_order where AliNic = '测试京东联盟' order by orderid, suborderid").Tables[0];
            // Rows are sorted by orderid, so the four JD orders come in this order, with statuses
            // paid, 2, 2 and settled.
            Assert.Equal(new[] { "80000000001", "80000000003", "80000000004", "80000000005" }, t.Rows.Cast<DataRow>().Select(r => (string)r["orderid"]));
            Assert.Equal(new[] { 1, 2, 2, 3 }, t.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["payStatus"])));
            DataRow paid = t.Rows[0], settled = t.Rows[3];
            Assert.Equal(1, Convert.ToInt32(paid["UnionFlag"]));
            Assert.Equal("100012345601", paid["suborderid"]);
            // The pid starts with the account's unionId.
            Assert.Equal("1000123456_0_300001", paid["pid"]);
            Assert.Equal(69m, Convert.ToDecimal(paid["pay"]));          // actual price 0 until done: the estimate is kept
            Assert.True(Convert.ToDecimal(paid["comm"]) > 0);
            Assert.Equal(138m, Convert.ToDecimal(settled["pay"]));
            // The settled order's earning time is the start of yesterday.
            Assert.Equal(DateTime.Today.AddDays(-1), Convert.ToDateTime(settled["earningtime"]));
        }

        /// <summary>
        /// Talks to a local FTP server under its /in/ folder, on FTP_PORT or 2121, with no proxy.
        /// It returns the whole response text, for a listing or a download.
        /// </summary>
        private static string Ftp(string path, string method)
        {
            var req = (FtpWebRequest)WebRequest.Create("ftp://127.0.0.1:" + (Environment.GetEnvironmentVariable("FTP_PORT") ?? "2121") + "/in/" + path);
            req.Proxy = null;
            req.Credentials = new NetworkCredential("ftpuser", "x");
            req.Method = method;
            using (WebResponse res = req.GetResponse())
            using (var sr = new StreamReader(res.GetResponseStream()))
            {
                return sr.ReadToEnd();
            }
        }

        [Fact]
        public void AlimamaSyncStoresOrdersAndRefundsAndUploadsTheDataFile()
        {
            MyUserSettings.User_SynchroFromDay = DateTime.Now.AddDays(-60);
            string guid = Guid.NewGuid().ToString("N");
            // A MainForm exists during the run and is disposed before the rows are read.
            using (new MainForm())
            {
                MainForm.AliUser1 = new MyAliInfoClass { AliIsLogin = true, MemberID = "123456789", AliNic = "测试淘客", AliGuid = guid };
                MainForm.AliUser1.AliCookie.CookieStr = "_tb_token_=T0KEN; unb=2200000001";
                MainForm.RequestManualSync();
                // The argument 1 selects AliUser1.
                new MyAliClass().StartUpdate(1);
                RunUntil(() => !MainForm.AliUser1.manual);
            }

            DataTable t = MySQLiteHelper.tableSqlSelect("select * from sydarix_order where AliNic = '测试淘客' order by orderid, suborderid").Tables[0];
            // Each pair is orderid:payStatus. Order ...0002 appears twice because it has two
            // sub-orders, one settled and one refunded.
            Assert.Equal(new[] { "1000000000000001:1", "1000000000000002:3", "1000000000000002:5", "1000000000000005:2", "1000000000000007:1", "1000000000000008:6", "1000000000000009:3" },
                t.Rows.Cast<DataRow>().Select(r => r["orderid"] + ":" + r["payStatus"]));
            Assert.Equal("鹊桥", t.Rows[3]["Remarks"]);
            Assert.Equal(2L, Convert.ToInt64(Row("select count(*) from sydarix_refund")[0]));

            // Only names with this run's guid are kept, so uploads from other runs in the shared
            // folder are ignored. Ordering by name lets Last pick the newest .data file.
            string[] files = Ftp("", WebRequestMethods.Ftp.ListDirectory).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(f => f.Contains(guid)).OrderBy(f => f).ToArray();
            string data = files.Last(f => f.EndsWith(".data"));
            // A .end file of the same name must sit beside the data file.
            Assert.Contains(Path.ChangeExtension(data, ".end"), files);
            string[] lines = Ftp(data, WebRequestMethods.Ftp.DownloadFile).Replace("\r", "").Split('\n');
            // The data file starts with the user's account. Later lines are order lines in the
            // MyOrder.ToString layout, with the pid first and the orderid fourth.
            Assert.Equal(MyUserSettings.User_Account, lines[0]);
            Assert.Contains(lines, l => l.StartsWith("mm_123456789_20000001_30000001,") && l.Contains(",1000000000000009,"));
        }

        // two logged-in accounts: 60-day presses start both syncs at once; each keeps its own third-party report
        [Fact]
        public void TwoAccountsSyncTheirThirdPartyOrdersApart()
        {
            MyUserSettings.User_SynchroFromDay = DateTime.Now.AddDays(-60);
            using (var form = new MainForm())
            {
                MainForm.AliUser1 = new MyAliInfoClass { AliIsLogin = true, MemberID = "123456789", AliNic = "测试淘客", AliGuid = Guid.NewGuid().ToString("N") };
                MainForm.AliUser1.AliCookie.CookieStr = "_tb_token_=T0KEN; unb=2200000001";
                MainForm.AliUser2 = new MyAliInfoClass { AliIsLogin = true, MemberID = "987654321", AliNic = "测试淘客二", AliGuid = Guid.NewGuid().ToString("N") };
                MainForm.AliUser2.AliCookie.CookieStr = "_tb_token_=T0KEN; unb=2200000002";
                new MyAliClass().StartUpdate(1);
                new MyAliClass().StartUpdate(2);
                // This waits until the second account's order is stored. Stop stays false so that
                // both sync threads keep running.
                RunUntil(() => Row("select * from sydarix_order where orderid = '2000000000000002'") != null, stop: false);   // both first runs are over
                // Eight manual presses in a row. Each waits until both manual flags clear, and
                // only the last one stops the threads.
                for (int i = 0; i < 8; i++)
                {
                    MainForm.RequestManualSync();
                    RunUntil(() => !MainForm.AliUser1.manual && !MainForm.AliUser2.manual, stop: i == 7);
                }
                // The log text must not mention taokeIsvDetail.
                Assert.DoesNotContain("taokeIsvDetail", form.LogText);
            }
            // Each order id must stay under the nick of the account that synced it, whatever order
            // the two runs ran in.
            DataTable t = MySQLiteHelper.tableSqlSelect("select orderid, AliNic from sydarix_order where orderid in ('1000000000000007','1000000000000008','2000000000000002','2000000000000003') order by orderid").Tables[0];
            Assert.Equal(new[] { "1000000000000007:测试淘客", "1000000000000008:测试淘客", "2000000000000002:测试淘客二", "2000000000000003:测试淘客二" },
                t.Rows.Cast<DataRow>().Select(r => r["orderid"] + ":" + r["AliNic"]));
        }
    }
}
