/*
 * Fills the statistics tab from MyTongjiFenxi using the nicknames of both Alimama accounts. It
 * shows a summary grid with a fixed height, a daily settlement grid, and a label with the head
 * commission totals of the logged-in software account.
 */
using System;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口：数据统计页
    /// </summary>
    public partial class MainForm
    {
        internal DataGridView dgvStat;
        internal DataGridView dgvStatDays;
        internal Label lblLord;

        private void InitStatTab(TabPage page)
        {
            dgvStatDays = NewGrid(page, "dgv10_日期", "dgv10_结算订单数", "dgv10_结算佣金");
            dgvStat = NewGrid(page, "dgv9_时间", "dgv9_预估收入", "dgv9_分出利润", "dgv9_结算订单数");
            dgvStat.Dock = DockStyle.Top;
            dgvStat.Height = 120;
            FlowLayoutPanel bar = NewBar(page);
            NewButton(bar, "刷新", (s, e) => RefreshStatistics());
            lblLord = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            bar.Controls.Add(lblLord);
        }

        /// <summary>
        /// 统计两个阿里妈妈账号的收入、分出利润、近30天结算记录，及大总管分佣
        /// </summary>
        internal void RefreshStatistics()
        {
            string nic1 = AliUser1.AliNic;
            string nic2 = AliUser2.AliNic;
            dgvStat.Rows.Clear();
            // i runs 0 then -1, giving today then yesterday; the month loop below uses the same
            // offsets for this and last month and leaves the order count blank.
            for (int i = 0; i > -2; i--)
            {
                EndRecord day = MyTongjiFenxi.tianEndRecord(i, nic1, nic2);
                // Income and profit are rounded to two decimals for display.
                dgvStat.Rows.Add(i == 0 ? "今天" : "昨天", Math.Round(MyTongjiFenxi.tianyugushouyi(i, nic1, nic2), 2),
                    Math.Round(MyTongjiFenxi.tianduojifenchu(i, nic1, nic2), 2), day.count);
            }
            for (int i = 0; i > -2; i--)
            {
                dgvStat.Rows.Add(i == 0 ? "本月" : "上月", Math.Round(MyTongjiFenxi.yueyugushouyi(i, nic1, nic2), 2),
                    Math.Round(MyTongjiFenxi.yueduojifenchu(i, nic1, nic2), 2), "");
            }

            dgvStatDays.Rows.Clear();
            // Scans today and the previous 29 days and lists only days with at least one settled
            // order.
            for (int i = 0; i > -30; i--)
            {
                EndRecord day = MyTongjiFenxi.tianEndRecord(i, nic1, nic2);
                if (day.count > 0)
                {
                    dgvStatDays.Rows.Add(day.riqi, day.count, Math.Round(day.comm, 2));
                }
            }

            Lord_commission lord = MyTongjiFenxi.getLordCommission(MyUserSettings.User_Account);
            lblLord.Text = "大总管分佣  昨日：" + lord.yesterdaySeparate + "  本月：" + lord.thisMonthSeparate + "  上月：" + lord.lastMonthSeparate;
        }
    }
}
