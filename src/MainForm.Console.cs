/*
 * Builds the withdrawal, order, member and statistics tabs, adds the restore-defaults button, and
 * reloads each tab's data whenever that tab becomes selected. Also supplies the small factories
 * the other tab parts share: a top toolbar, a button added to it, a read-only grid, and CellText
 * for formatting database values.
 */
using System;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口：提现、订单、会员、统计页和恢复默认设置
    /// </summary>
    public partial class MainForm
    {
        private TabPage pageWithdraw;
        private TabPage pageOrder;
        private TabPage pageMember;
        private TabPage pageStat;

        partial void InitConsoleTabs()
        {
            // Each page field is assigned before SelectedIndexChanged is wired, since the handler
            // compares SelectedTab against these fields.
            pageWithdraw = AddTab("提现管理");
            InitWithdrawTab(pageWithdraw);
            pageOrder = AddTab("订单管理");
            InitOrderTab(pageOrder);
            pageMember = AddTab("会员管理");
            InitMemberTab(pageMember);
            pageStat = AddTab("数据统计");
            InitStatTab(pageStat);

            AddButton("恢复默认设置", (s, e) =>
            {
                if (MessageBox.Show("确定恢复全部默认设置？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    RestoreDefaults();
                }
            });

            //切换到页时刷新
            tabMain.SelectedIndexChanged += (s, e) =>
            {
                if (tabMain.SelectedTab == pageWithdraw)
                {
                    RefreshWithdraw();
                }
                else if (tabMain.SelectedTab == pageOrder)
                {
                    // The order tab reopens on the last viewed page held in orderPage.
                    RefreshOrders(orderPage);
                }
                else if (tabMain.SelectedTab == pageMember)
                {
                    RefreshMembers();
                }
                else if (tabMain.SelectedTab == pageStat)
                {
                    RefreshStatistics();
                }
            };
        }

        /// <summary>
        /// 恢复默认设置并保存，重启后仍是默认值
        /// </summary>
        internal void RestoreDefaults()
        {
            // Defaults are set in memory first and then saved, so the file on disk matches the
            // restored values.
            MySettingsInit.InitSet();
            MySettingsFile.Save();
            _showMsg("已恢复默认设置");
        }

        /// <summary>
        /// 页顶部的操作栏
        /// </summary>
        private static FlowLayoutPanel NewBar(TabPage page)
        {
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            page.Controls.Add(bar);
            return bar;
        }

        private static Button NewButton(FlowLayoutPanel bar, string text, EventHandler click)
        {
            Button btn = new Button { Text = text, AutoSize = true };
            btn.Click += click;
            bar.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// 只读表格，列名为 前缀_标题
        /// </summary>
        private static DataGridView NewGrid(Control parent, params string[] columns)
        {
            DataGridView dgv = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersVisible = false
            };
            foreach (string name in columns)
            {
                // Header text is everything after the first underscore, so dgv8_账号 shows 账号; a
                // name without an underscore gives IndexOf -1 and keeps the whole name.
                dgv.Columns.Add(name, name.Substring(name.IndexOf('_') + 1));
            }
            parent.Controls.Add(dgv);
            return dgv;
        }

        /// <summary>
        /// 数据库值的显示文字
        /// </summary>
        private static string CellText(object value)
        {
            // Both null and DBNull show as empty, DateTime is formatted to seconds, and other
            // values become trimmed text.
            if (value == null || Convert.IsDBNull(value))
            {
                return "";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            }
            return value.ToString().Trim();
        }
    }
}
