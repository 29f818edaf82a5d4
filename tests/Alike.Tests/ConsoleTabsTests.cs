/*
 * Exercises the main window's console tabs (withdrawals, orders, members, statistics and default
 * settings) against a real database. Each test gets a fresh database and chat log, builds data
 * through the program's own paths, drives the form's public actions, then checks both the grids
 * and the stored rows. The constructor and Dispose set and restore static settings, because those
 * globals are shared by every test and would otherwise leak from one test into the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// The console tabs of the main window: withdrawals, orders, members, statistics, default settings.
    /// </summary>
    public class ConsoleTabsTests : IDisposable
    {
        private readonly MainForm form;

        /// <summary>
        /// Order matters: the database and chat are reset before the form exists, and settings are
        /// initialised after it is built. Show plus DoEvents lets the form's pending window
        /// messages run before any test touches its grids.
        /// </summary>
        public ConsoleTabsTests()
        {
            TestEnv.FreshDb();
            TestEnv.ResetChat();
            form = new MainForm();
            MySettingsInit.InitSet();
            MyUserSettings.User_Dengji_IsMust = false;
            form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Puts back each static value a test may change (page size, save-dialog hook, both account
        /// nicks, settings). Later tests depend on these starting values.
        /// </summary>
        public void Dispose()
        {
            form.Close();
            form.Dispose();
            MyDefaultData.Def_PageLine = 100;
            MyExcelInteract.ShowSaveDialog = d => d.ShowDialog();
            MainForm.AliUser1.AliNic = MainForm.AliUser2.AliNic = "";
            MySettingsInit.InitSet();
        }

        // ---- data made through the program's own paths

        private static object CallMsg(string method, params object[] args)
        {
            // Calls a non-public instance method by name through reflection on a new parser
            // object, so test data goes through the same code a chat message would. An unknown
            // name gives a null MethodInfo, and Invoke then throws.
            return typeof(MyAnalysisMsgClass).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new MyAnalysisMsgClass(), args);
        }

        private static void Member(string wxid, string name, string room = "", string super = "")
        {
            // Registers a member through the parser's new-member routine. The super argument names
            // the upline account, which is how the settlement and integral tests build the chain a
            // ← b ← c.
            CallMsg("newMember", wxid, name, room, null, super, "");
        }

        private static void Order(string id, decimal comm, int status, DateTime ordertime, DateTime? earning = null, string nick = "nick1")
        {
            // Pay is five times comm, so with commrate 20 the commission is 20% of pay (comm 10 →
            // pay 50). The sub-order id is always id + "_1", which the orderArtificial calls rely
            // on.
            var o = new MyOrder { pid = "mm_1_2_3", ordertime = ordertime, goods = "商品" + id, orderid = id, goodscount = 1, pay = comm * 5, commrate = 20, comm = comm,
                payStatus = status, earningtime = earning, suborderid = id + "_1", remarks = "" };
            // The nick stored with the order is what the statistics tab filters on. Orders stored
            // under any other nick stay out of both accounts' totals.
            Assert.True(MySQLiteHelper.tableUpdForList(new List<MyOrder> { o }, nick));
        }

        /// <summary>A member with a balance (a settled order) who then asks to withdraw it (the 提现 command).</summary>
        private static void Withdrawal(string wxid, string name, string room, decimal amount)
        {
            Member(wxid, name, room);
            Order("w" + wxid, 10, 1, DateTime.Now);
            // Credits the given amount to the member's balance against that order. The withdraw
            // command then moves this balance into the pending withdrawal.
            Assert.True(MySQLiteHelper.orderArtificial("w" + wxid, "w" + wxid + "_1", wxid, room, amount, 0, 0));
            CallMsg("withdraw", wxid, name, room, "", "");
        }

        private static DataRow Row(string sql)
        {
            // Returns the first row of the first table. A query that matches nothing throws rather
            // than returning null.
            return MySQLiteHelper.tableSqlSelect(sql).Tables[0].Rows[0];
        }

        private static decimal Num(string table, string column, string account)
        {
            // Reads one numeric column for an account and converts it to decimal.
            return Convert.ToDecimal(Row("select " + column + " from " + table + " where Account = '" + account + "'")[0]);
        }

        private static void Select(DataGridView grid, string column, string value)
        {
            // value.Equals compares against the cell's boxed value, so only a string cell with the
            // same text matches. First throws if no row matches.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => value.Equals(r.Cells[column].Value));
            grid.CurrentCell = row.Cells[column];
        }

        // ---- J29 withdrawals

        [Fact]
        public void ApproveAndRefuseWithdrawals()
        {
            Withdrawal("wxid_zhangsan", "张三", "", 20);
            Withdrawal("wxid_lisi", "李四", "1234567@chatroom", 15);
            // Clears the chat recorded so far. The WaitSentTo checks below then see only the
            // notices sent by approve and refuse, not the replies to the withdraw commands.
            TestEnv.ResetChat();
            form.RefreshWithdraw();
            Assert.Equal(2, form.dgvWithdraw.RowCount);

            Select(form.dgvWithdraw, "dgv6_账号", "wxid_zhangsan");
            Assert.Equal("正在提现", form.dgvWithdraw.CurrentRow.Cells["dgv6_提现状态"].Value);
            Assert.True(form.ApproveWithdraw());
            // Approval sets status 2 and moves the frozen 20 into Historical, leaving Freeze at 0.
            Assert.Equal(2, Convert.ToInt32(Row("select Status from sydarix_withdraw where Account = 'wxid_zhangsan'")[0]));
            Assert.Equal(0m, Num("sydarix_member", "Freeze", "wxid_zhangsan"));
            Assert.Equal(20m, Num("sydarix_member", "Historical", "wxid_zhangsan"));
            string notice = TestEnv.WaitSentTo("wxid_zhangsan");
            Assert.Contains("张三", notice);
            Assert.Contains("20", notice);
            Select(form.dgvWithdraw, "dgv6_账号", "wxid_zhangsan");
            Assert.Equal("提现成功", form.dgvWithdraw.CurrentRow.Cells["dgv6_提现状态"].Value);
            // A withdrawal already approved can be neither approved nor refused again.
            Assert.False(form.ApproveWithdraw());
            Assert.False(form.RefuseWithdraw());

            // refuse with a reason typed into the dialog
            Select(form.dgvWithdraw, "dgv6_账号", "wxid_lisi");
            // RefuseWithdraw opens a modal reason dialog and blocks until it closes. This WinForms
            // timer ticks on the UI thread inside that dialog's message loop, so it can fill in
            // the reason and click the first button. It stops itself first so a later tick cannot
            // act again.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.OfType<MyWithdrawChange>().FirstOrDefault();
                if (dialog != null)
                {
                    timer.Stop();
                    dialog.Controls.OfType<WatermarkTextBox>().First().Text = "账号有误";
                    dialog.Controls.OfType<Button>().First().PerformClick();
                }
            };
            timer.Start();
            Assert.True(form.RefuseWithdraw());
            DataRow w = Row("select Status, Remarks from sydarix_withdraw where Account = 'wxid_lisi'");
            // Refusal sets status 3, stores the typed reason and returns the frozen 15 to the
            // member's balance. It logs the change as "+15" and sends the reason to the member's
            // room, not to the member's own account.
            Assert.Equal(3, Convert.ToInt32(w["Status"]));
            Assert.Equal("账号有误", w["Remarks"]);
            Assert.Equal(0m, Num("sydarix_member", "Freeze", "wxid_lisi"));
            Assert.Equal(15m, Num("sydarix_member", "ResidualIntegral", "wxid_lisi"));
            Assert.Equal("+15", Row("select ChangeAmount from sydarix_fundchange where Account = 'wxid_lisi' and LogDetails = '提现失败解除冻结'")[0]);
            Assert.Contains("账号有误", TestEnv.WaitSentTo("1234567@chatroom"));
        }

        [Fact]
        public void ExportGridAndAllLineUpUnderHeaders()
        {
            Withdrawal("wxid_zhangsan", "张三", "", 20);
            Withdrawal("wxid_lisi", "李四", "1234567@chatroom", 15);
            form.RefreshWithdraw();
            Select(form.dgvWithdraw, "dgv6_账号", "wxid_zhangsan");
            Assert.True(form.ApproveWithdraw());

            // A fresh file name in a temp subfolder keeps runs apart. Both passes below write to
            // the same path.
            string path = Path.Combine(Path.GetTempPath(), "alike-tests", "withdraw" + Guid.NewGuid().ToString("N") + ".xls");
            // Replaces the save dialog with a stub that sets the file name and reports OK, so no
            // window opens during the test.
            MyExcelInteract.ShowSaveDialog = d => { d.FileName = path; return DialogResult.OK; };
            // First pass exports the grid as shown; second pass uses the full export. Both must
            // give the same tab-separated layout.
            foreach (bool all in new[] { false, true })
            {
                if (all)
                {
                    form.ExportWithdrawAll();
                }
                else
                {
                    MyExcelInteract.DataGridViewToExcel(form.dgvWithdraw);
                }
                // Reads the file with the platform's default encoding.
                string[] lines = File.ReadAllLines(path, Encoding.GetEncoding(0));
                string[] header = lines[0].Split('\t');
                Assert.Equal(form.dgvWithdraw.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText), header);
                // One header line and one line per withdrawal: 1 + 2 = 3.
                Assert.Equal(3, lines.Length);
                var rows = lines.Skip(1).Select(l => l.Split('\t')).ToList();
                // Every data line has as many fields as the header, so each value sits under its
                // own heading.
                Assert.All(rows, r => Assert.Equal(header.Length, r.Length));
                // Looks up a field by header text, so the checks do not depend on column order.
                Func<string[], string, string> at = (r, h) => r[Array.IndexOf(header, h)];
                string[] lisi = rows.Single(r => at(r, "账号") == "wxid_lisi");
                string[] zhang = rows.Single(r => at(r, "账号") == "wxid_zhangsan");
                // The first field of the first data line is 1.
                Assert.Equal("1", rows[0][0]);
                Assert.Equal("正在提现", at(lisi, "提现状态"));
                Assert.Equal("提现成功", at(zhang, "提现状态"));
                Assert.Equal(15m, decimal.Parse(at(lisi, "提现金额")));
                Assert.Equal(15m, decimal.Parse(at(lisi, "金额(元)")));
                Assert.Equal("李四", at(lisi, "昵称"));
                Assert.Equal("1234567@chatroom", at(lisi, "群ID"));
                // Both the withdrawal amount and the yuan amount are 15 because the member's
                // integral rate is 1.
                Assert.Equal("1", at(lisi, "积分汇率"));
            }
        }

        // ---- J30 orders

        [Fact]
        public void OrderPagesKeepTheLinksRight()
        {
            form.RefreshOrders(1);
            // With no orders there are zero pages and all four navigation links are disabled.
            Assert.Equal(0, form.orderPages);
            Assert.False(form.lnkFirst.Enabled || form.lnkPrev.Enabled || form.lnkNext.Enabled || form.lnkLast.Enabled);

            MyDefaultData.Def_PageLine = 2;
            for (int i = 1; i <= 5; i++)
            {
                // Five orders placed 1 to 5 hours ago: order 101 is the newest.
                Order("10" + i, 1, 1, DateTime.Now.AddHours(-i));
            }
            form.RefreshOrders(1);
            // Five orders at two per page give 3 pages. Newest first, so page 1 starts with 101
            // and page 2 with 103.
            Assert.Equal(3, form.orderPages);
            Assert.Equal(2, form.dgvOrder.RowCount);
            Assert.Equal("101", form.dgvOrder.Rows[0].Cells["dgv7_订单号"].Value);
            Assert.Equal("订单付款", form.dgvOrder.Rows[0].Cells["dgv7_订单状态"].Value);
            Assert.False(form.lnkFirst.Enabled || form.lnkPrev.Enabled);
            Assert.True(form.lnkNext.Enabled && form.lnkLast.Enabled);

            form.RefreshOrders(2);
            Assert.True(form.lnkFirst.Enabled && form.lnkPrev.Enabled && form.lnkNext.Enabled && form.lnkLast.Enabled);
            Assert.Equal("103", form.dgvOrder.Rows[0].Cells["dgv7_订单号"].Value);

            // A page past the end is clamped to the last page (3). That page holds only order 105,
            // with next and last disabled.
            form.RefreshOrders(9);
            Assert.Equal(3, form.orderPage);
            Assert.Equal(1, form.dgvOrder.RowCount);
            Assert.Equal("105", form.dgvOrder.Rows[0].Cells["dgv7_订单号"].Value);
            Assert.True(form.lnkFirst.Enabled && form.lnkPrev.Enabled);
            Assert.False(form.lnkNext.Enabled || form.lnkLast.Enabled);
        }

        [Fact]
        public void ManualSettlementPaysMemberAndUplines()
        {
            Member("wxid_a", "甲");
            Member("wxid_b", "乙", "", "wxid_a");
            Member("wxid_c", "丙", "", "wxid_b");
            Order("201", 10, 1, DateTime.Now);
            form.RefreshOrders(1);
            Select(form.dgvOrder, "dgv7_订单号", "201");
            // Settling to an account that is not a member fails.
            Assert.False(form.SettleOrder("wxid_nobody"));
            // Settlement pays the buyer and the two uplines in one step: 10 × 60% = 6, then 6 ×
            // 85% = 5.1, 6 × 10% = 0.6 and 6 × 5% = 0.3.
            Assert.True(form.SettleOrder("wxid_c"));

            // comm 10: rate 60 of it, 85% to the buyer, 10% and 5% to the uplines
            Assert.Equal(5.1m, Num("sydarix_member", "ResidualIntegral", "wxid_c"));
            Assert.Equal(0.6m, Num("sydarix_member", "ResidualIntegral", "wxid_b"));
            Assert.Equal(0.6m, Num("sydarix_member", "FirstDivide", "wxid_b"));
            Assert.Equal(0.3m, Num("sydarix_member", "SecondDivide", "wxid_a"));
            Assert.Equal("+5.1", Row("select ChangeAmount from sydarix_fundchange where Account = 'wxid_c'")[0]);
            DataRow o = Row("select doStatus, IsEnd from sydarix_order where orderid = '201'");
            // The order is marked done and ended, and the grid shows it as manually completed.
            Assert.Equal(1, Convert.ToInt32(o["doStatus"]));
            Assert.Equal(1, Convert.ToInt32(o["IsEnd"]));
            Select(form.dgvOrder, "dgv7_订单号", "201");
            Assert.Equal("人工完结", form.dgvOrder.CurrentRow.Cells["dgv7_订单状态"].Value);
            // A second settlement of an ended order fails and the buyer's balance stays 5.1.
            Assert.False(form.SettleOrder("wxid_c"));
            Assert.Equal(5.1m, Num("sydarix_member", "ResidualIntegral", "wxid_c"));
        }

        [Theory]
        [InlineData(true, 42.5)]
        [InlineData(false, 0)]
        public void EndOrderPaysOnlyWhenBoundCompletedSettles(bool settle, double paid)
        {
            // Only this setting decides whether ending a bound order pays the member: 42.5 when
            // on, nothing when off.
            MyUserSettings.User_BindCompIsSettle = settle;
            Member("wxid_m", "会员");
            int flg;
            // Binds order 301 to the member before the order is stored. The out flag is not
            // checked.
            Assert.True(MySQLiteHelper.bindRecordInsert("301", "wxid_m", "", out flg));
            Order("301", 100, 3, DateTime.Now.AddHours(-1), DateTime.Now.AddDays(-10));
            // Storing the order, even with an earning time ten days back, does not credit the
            // member by itself.
            Assert.Equal(0m, Num("sydarix_member", "ResidualIntegral", "wxid_m"));
            form.RefreshOrders(1);
            Select(form.dgvOrder, "dgv7_订单号", "301");
            Assert.Equal("wxid_m", form.dgvOrder.CurrentRow.Cells["dgv7_绑定账号"].Value);
            Assert.True(form.EndOrder());
            Assert.Equal(1, Convert.ToInt32(Row("select IsEnd from sydarix_order where orderid = '301'")[0]));
            Assert.Equal((decimal)paid, Num("sydarix_member", "ResidualIntegral", "wxid_m"));
            Select(form.dgvOrder, "dgv7_订单号", "301");
            // Ending an order that is already ended fails.
            Assert.False(form.EndOrder());
        }

        // ---- J31 members

        [Fact]
        public void IntegralChangeReachesUplinesAndRateInitConverts()
        {
            Member("wxid_a", "甲");
            Member("wxid_b", "乙", "", "wxid_a");
            Member("wxid_c", "丙", "", "wxid_b");
            form.RefreshMembers();
            Assert.Equal(3, form.dgvMember.RowCount);
            // One change adds 10 to the member and 2 and 1 to the first and second uplines.
            Assert.True(form.ChangeMemberIntegral("wxid_c", 10, 2, 1));
            Assert.Equal(10m, Num("sydarix_member", "TotalIntegral", "wxid_c"));
            Assert.Equal(2m, Num("sydarix_member", "FirstDivide", "wxid_b"));
            Assert.Equal(1m, Num("sydarix_member", "SecondDivide", "wxid_a"));
            Select(form.dgvMember, "dgv8_账号", "wxid_c");
            Assert.Equal(10m, form.dgvMember.CurrentRow.Cells["dgv8_总积分"].Value);

            MyUserSettings.User_IntegralRate = 10;
            // Re-basing to the global rate 10 converts the stored integral: 10 at rate 1 becomes
            // 100 at rate 10.
            Assert.True(form.InitMemberIntegralRate("wxid_c"));
            Assert.Equal(10m, Num("sydarix_member", "IntegralRate", "wxid_c"));
            Assert.Equal(100m, Num("sydarix_member", "TotalIntegral", "wxid_c"));
        }

        // ---- J32 statistics

        [Fact]
        public void StatisticsCountBothNicksAndTheLordCommission()
        {
            // Both account nicks are set, so orders under either count. Order 404, stored under a
            // third nick, adds to no total below.
            MainForm.AliUser1.AliNic = "nick1";
            MainForm.AliUser2.AliNic = "nick2";
            MyUserSettings.User_Account = "head1";
            DateTime now = DateTime.Now, yesterday = now.AddDays(-1), lastMonth = now.AddMonths(-1);
            Order("401", 10, 3, now, now, "nick1");
            Order("402", 5.5m, 3, yesterday, yesterday, "nick2");
            Order("403", 7, 3, lastMonth, lastMonth, "nick1");
            Order("404", 100, 3, now, now, "other");
            Member("wxid_c", "丙");
            Assert.True(MySQLiteHelper.orderArtificial("401", "401_1", "wxid_c", "", 5.1m, 0.6m, 0.3m));

            form.RefreshStatistics();
            // Reads a statistics cell as a double by row and column.
            Func<int, int, double> cell = (r, c) => Convert.ToDouble(form.dgvStat.Rows[r].Cells[c].Value);
            // Yesterday counts toward this month only when both fall in the same month. Rows 2 and
            // 3 depend on this.
            bool sameMonth = yesterday.Month == now.Month;
            // Today's row: sales 10 from order 401, paid out 6 (5.1 + 0.6 + 0.3), count 1.
            Assert.Equal(new double[] { 10, 6, 1 }, new[] { cell(0, 1), cell(0, 2), cell(0, 3) });
            Assert.Equal(new[] { 5.5, 0, 1 }, new[] { cell(1, 1), cell(1, 2), cell(1, 3) });
            // This month is 10 + 5.5 = 15.5 when yesterday is in it. Otherwise last month becomes
            // 7 + 5.5 = 12.5.
            Assert.Equal(sameMonth ? 15.5 : 10, cell(2, 1));
            Assert.Equal(6, cell(2, 2));
            Assert.Equal(sameMonth ? 7 : 12.5, cell(3, 1));
            // Maps each day's date text in column 0 to the amount in column 2.
            var days = form.dgvStatDays.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => Convert.ToDouble(r.Cells[2].Value));
            Assert.Equal(10, days[now.ToString("yyyy-MM-dd")]);
            Assert.Equal(5.5, days[yesterday.ToString("yyyy-MM-dd")]);
            Assert.Contains("昨日：16.80", form.lblLord.Text);
            // right after the statistics the database is free for a member's write
            new MyAnalysisMsgClass().AnalysisMsg(new MyWxMsgclass { type = 1, sender = "wxid_c", recver = "wxid_robot", roomchat = "", src = "签到" });
            Assert.Equal(1, Convert.ToInt32(Row("select SignCount from sydarix_member where Account = 'wxid_c'")[0]));
        }

        // ---- J33 default settings

        [Fact]
        public void RestoredDefaultsSurviveAReload()
        {
            // The custom name is set first, so the checks show that RestoreDefaults really
            // replaced it.
            MyUserSettings.User_IntegralName = "金币";
            try
            {
                form.RestoreDefaults();
                Assert.Equal(MyDefaultData.Def_IntegralName, MyUserSettings.User_IntegralName);
                // The name is changed again in memory, so only reloading a file written by
                // RestoreDefaults can bring back the default.
                MyUserSettings.User_IntegralName = "金币";
                Assert.True(MySettingsFile.Load());
                Assert.Equal(MyDefaultData.Def_IntegralName, MyUserSettings.User_IntegralName);
            }
            finally
            {
                // Deletes the saved settings file so later tests do not load it.
                File.Delete(MySettingsFile.FilePath);
            }
        }
    }
}
