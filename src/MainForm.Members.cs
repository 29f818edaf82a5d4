/*
 * Builds the member tab: a read-only grid of all rows from sydarix_member, a refresh button, and
 * three numeric inputs that feed the integral-change button. Both edit actions take the account
 * from the selected row and do nothing when none is selected. They call a database or conversion
 * helper, report success or failure, and reload the whole grid afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口：会员管理页
    /// </summary>
    public partial class MainForm
    {
        internal DataGridView dgvMember;
        /// <summary>
        /// These inputs hold the total integral and the two divide amounts, read when the change
        /// button is clicked.
        /// </summary>
        private NumericUpDown numTotalIntegral, numFirstDivide, numSecondDivide;

        private void InitMemberTab(TabPage page)
        {
            dgvMember = NewGrid(page, "dgv8_账号", "dgv8_昵称", "dgv8_上级账号", "dgv8_群ID", "dgv8_剩余积分", "dgv8_冻结积分", "dgv8_已提现",
                "dgv8_总积分", "dgv8_一级提成", "dgv8_二级提成", "dgv8_会员等级", "dgv8_积分汇率", "dgv8_收款账号", "dgv8_加入时间");
            FlowLayoutPanel bar = NewBar(page);
            NewButton(bar, "刷新", (s, e) => RefreshMembers());
            numTotalIntegral = NewNumber(bar, "总积分");
            numFirstDivide = NewNumber(bar, "一级提成");
            numSecondDivide = NewNumber(bar, "二级提成");
            NewButton(bar, "修改积分", (s, e) => ChangeMemberIntegral(CurrentMember(), numTotalIntegral.Value, numFirstDivide.Value, numSecondDivide.Value));
            NewButton(bar, "积分汇率更新", (s, e) => InitMemberIntegralRate(CurrentMember()));
        }

        private static NumericUpDown NewNumber(FlowLayoutPanel bar, string text)
        {
            bar.Controls.Add(new Label { Text = text, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            // Allows two decimal places from minus one million to one million, so negative values
            // are accepted.
            NumericUpDown num = new NumericUpDown { Width = 80, DecimalPlaces = 2, Minimum = -1000000, Maximum = 1000000 };
            bar.Controls.Add(num);
            return num;
        }

        private static List<MyTableMember> MemberList()
        {
            DataSet ds = MySQLiteHelper.tableSelectAll("sydarix_member");
            // A query that returns no table gives an empty list instead of failing.
            return ds.Tables.Count == 0 ? new List<MyTableMember>() : MySQLiteHelper.TableToEntity<MyTableMember>(ds.Tables[0]);
        }

        /// <summary>
        /// 刷新会员列表
        /// </summary>
        internal void RefreshMembers()
        {
            dgvMember.Rows.Clear();
            foreach (MyTableMember m in MemberList())
            {
                // Cell order must match the column list in InitMemberTab; only AddTime goes
                // through CellText.
                dgvMember.Rows.Add(m.Account, m.NickName, m.SuperAccount, m.RoomID, m.ResidualIntegral, m.Freeze, m.Historical, m.TotalIntegral,
                    m.FirstDivide, m.SecondDivide, m.UserGroup, m.IntegralRate, m.CollectionAccount, CellText(m.AddTime));
            }
        }

        private string CurrentMember()
        {
            // Reads the account by column name and returns null when no row is current.
            return dgvMember.CurrentRow == null ? null : dgvMember.CurrentRow.Cells["dgv8_账号"].Value.ToString();
        }

        /// <summary>
        /// 修改会员总积分，及其一级、二级上级的提成
        /// </summary>
        internal bool ChangeMemberIntegral(string account, decimal totalIntegral, decimal firstDivide, decimal secondDivide)
        {
            if (string.IsNullOrEmpty(account))
            {
                return false;
            }
            bool ok = MySQLiteHelper.onlyTotalIntegralChange(account, totalIntegral, firstDivide, secondDivide);
            _showMsg((ok ? "修改积分完成：" : "修改积分失败：") + account);
            // The grid reloads even on failure, so it shows what the database now holds.
            RefreshMembers();
            return ok;
        }

        /// <summary>
        /// 按当前积分汇率换算会员的积分
        /// </summary>
        internal bool InitMemberIntegralRate(string account)
        {
            if (string.IsNullOrEmpty(account))
            {
                return false;
            }
            bool ok = MyConvertClass.IntegralRateInit(account);
            _showMsg((ok ? "积分汇率更新完成：" : "积分汇率更新失败：") + account);
            RefreshMembers();
            return ok;
        }
    }
}
