/*
 * Runs the withdrawal tab. WithdrawSql joins every withdrawal with its member, and RefreshWithdraw
 * lays the 14 query columns into the 16-column grid, adding a row number and a computed money
 * column. Approve and refuse both require the selected row to show the pending status. Approval
 * updates the database first and only then notifies the member through WeChat.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口：提现管理页
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// 提现记录连会员资料。列序与 MyExcelInteract 一致：6 提现积分，9 提现状态，13 积分汇率；
        /// 导出时前面加序号、6 后加金额，正好落在表格的列标题下
        /// </summary>
        private const string WithdrawSql = "select w.WithdrawNumber, w.Account, m.NickName, w.RoomID, m.CollectionName, m.CollectionAccount, w.Amount, " +
            "m.CollectionType, w.AddTime, w.Status, w.HandleTime, w.Remarks, m.ResidualIntegral, w.IntegralRate " +
            "from sydarix_withdraw w left join sydarix_member m on w.Account = m.Account order by w.WithdrawNumber desc";

        internal DataGridView dgvWithdraw;

        private void InitWithdrawTab(TabPage page)
        {
            dgvWithdraw = NewGrid(page, "dgv6_序号", "dgv6_编号", "dgv6_账号", "dgv6_昵称", "dgv6_群ID", "dgv6_收款姓名", "dgv6_收款账号", "dgv6_提现金额",
                "dgv6_金额(元)", "dgv6_收款方式", "dgv6_申请时间", "dgv6_提现状态", "dgv6_处理时间", "dgv6_备注", "dgv6_剩余积分", "dgv6_积分汇率");
            FlowLayoutPanel bar = NewBar(page);
            NewButton(bar, "刷新", (s, e) => RefreshWithdraw());
            NewButton(bar, "通过提现", (s, e) =>
            {
                if (IsPendingWithdraw() && MessageBox.Show("确定通过该提现？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ApproveWithdraw();
                }
            });
            NewButton(bar, "拒绝提现", (s, e) => RefuseWithdraw());
            NewButton(bar, "导出列表", (s, e) => MyExcelInteract.DataGridViewToExcel(dgvWithdraw));
            NewButton(bar, "导出全部", (s, e) => ExportWithdrawAll());
        }

        private static DataTable WithdrawTable()
        {
            DataSet ds = MySQLiteHelper.tableSqlSelect(WithdrawSql);
            return ds.Tables.Count == 0 ? new DataTable() : ds.Tables[0];
        }

        /// <summary>
        /// 刷新提现列表
        /// </summary>
        internal void RefreshWithdraw()
        {
            dgvWithdraw.Rows.Clear();
            int no = 1;
            foreach (DataRow dr in WithdrawTable().Rows)
            {
                // The array is sized from the grid, so cell 0 takes the row number and cell 8 the
                // money amount.
                object[] cells = new object[dgvWithdraw.ColumnCount];
                cells[0] = no++;
                for (int g = 0; g < 14; g++)
                {
                    // Query columns 0 to 6 shift by one and 7 to 13 by two, so Amount (6) lands in
                    // 7 and Status (9) in 11; the status number is shown as its WithStatus name.
                    cells[g < 7 ? g + 1 : g + 2] = g == 9 ? ((WithStatus)Convert.ToInt32(dr[g])).ToString() : CellText(dr[g]);
                }
                // The money amount comes from Amount (6) and IntegralRate (13) through iTOm.
                cells[8] = MyConvertClass.iTOm(Convert.ToDecimal(dr[6]), Convert.ToInt32(dr[13])).ToString();
                dgvWithdraw.Rows.Add(cells);
            }
        }

        private bool IsPendingWithdraw()
        {
            // Compares text because the status cell holds the enum name written by
            // RefreshWithdraw; with no selected row, nothing counts as pending.
            return dgvWithdraw.CurrentRow != null && WithStatus.正在提现.ToString().Equals(dgvWithdraw.CurrentRow.Cells["dgv6_提现状态"].Value);
        }

        /// <summary>
        /// 通过选中的提现申请，并通知会员
        /// </summary>
        internal bool ApproveWithdraw()
        {
            if (!IsPendingWithdraw())
            {
                return false;
            }
            DataGridViewRow row = dgvWithdraw.CurrentRow;
            // The local time is used for both the database record and the message text.
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // If the update fails, no message is sent.
            if (!MySQLiteHelper.withdrawSuccess(Convert.ToInt32(row.Cells["dgv6_编号"].Value), time))
            {
                _showMsg("通过提现失败，请刷新后确认提现状态");
                return false;
            }
            // Fills prompt 10 with the nickname, money, time and first word of the personal-info
            // command, then converts CRLF to LF.
            string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 10).prompt.Replace("[昵称]", row.Cells["dgv6_昵称"].Value.ToString()).Replace("[提现金额]", row.Cells["dgv6_金额(元)"].Value.ToString()).Replace("[处理时间]", time).Replace("[个人信息指令]", MyUserSettings.User_Cmd_Geren.Split(new char[] { '|' })[0]).Replace("\r\n", "\n");
            string room = row.Cells["dgv6_群ID"].Value.ToString();
            // The message goes to the group when the row has a group ID, otherwise to the member
            // account.
            wxHelper.SendMsg(string.IsNullOrEmpty(room) ? row.Cells["dgv6_账号"].Value.ToString() : room, msg);
            RefreshWithdraw();
            return true;
        }

        /// <summary>
        /// 拒绝选中的提现申请（填写理由）
        /// </summary>
        internal bool RefuseWithdraw()
        {
            if (!IsPendingWithdraw())
            {
                return false;
            }
            using (MyWithdrawChange dialog = new MyWithdrawChange(dgvWithdraw))
            {
                // The dialog receives the grid itself, and the list reloads only when it returns
                // OK.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
            }
            RefreshWithdraw();
            return true;
        }

        /// <summary>
        /// 从数据库导出全部提现记录
        /// </summary>
        internal void ExportWithdrawAll()
        {
            // Exports rows queried fresh from the database rather than the grid contents.
            MyExcelInteract.DataGridViewToExcel(dgvWithdraw, WithdrawTable().Rows, true);
        }
    }
}
