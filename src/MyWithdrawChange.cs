/*
 * Provides a dialog that refuses the withdrawal in the grid's current row. On confirm, the row's
 * status becomes 3 with a reason and handle time, and the grid cells are updated. The member is
 * then notified through MainForm.wxHelper. After that, the frozen amount goes back to the balance
 * and a fund-change record is written. Each later step runs only if the previous database update
 * succeeded, and every path closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SYDARIX.Properties;

namespace SYDARIX
{
    public partial class MyWithdrawChange : Form
    {
        private DataGridView dgv;
        /// <summary>
        /// Only the grid reference is kept. The click reads CurrentRow at that moment, so the
        /// intended row must still be selected.
        /// </summary>
        public MyWithdrawChange(DataGridView dgv)
        {
            InitializeComponent();
            this.Icon = Resources.logo;
            this.dgv = dgv;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string reason = "";
            // A blank or whitespace-only box falls back to the default reason.
            if (string.IsNullOrWhiteSpace(watermarkTextBox1.Text))
            {
                reason = "提现失败";
            }
            else
            {
                reason = watermarkTextBox1.Text.Trim();
            }
            string handleTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The update matches only a row whose Status is still 1, so an already-handled
            // withdrawal is not changed again.
            if (MySQLiteHelper.tableUpd("update sydarix_withdraw set Status = 3,HandleTime='" + handleTime + "',Remarks ='" + reason.Replace("'", "''") + "' where WithdrawNumber =" + dgv.CurrentRow.Cells["dgv6_编号"].Value + " and Status = 1", true))
            {
                dgv.CurrentRow.Cells["dgv6_提现状态"].Value = "提现失败";
                dgv.CurrentRow.Cells["dgv6_处理时间"].Value = handleTime;
                dgv.CurrentRow.Cells["dgv6_备注"].Value = reason;
                //通知
                string prompt = MyUserSettings.User_CMDTishiyu.Find((Tishiyu x) => { return x.id == 11; }).prompt;
                // The nickname and reason replace their placeholders, and CRLF becomes LF for the
                // chat message.
                string content_notify = prompt.Replace("[昵称]", dgv.CurrentRow.Cells["dgv6_昵称"].Value.ToString()).Replace("[失败原因]", reason).Replace("\r\n", "\n");
                // The notice goes to the group ID when the row has one, and to the member's
                // account otherwise.
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(dgv.CurrentRow.Cells["dgv6_群ID"].Value.ToString()) ? dgv.CurrentRow.Cells["dgv6_账号"].Value.ToString() : dgv.CurrentRow.Cells["dgv6_群ID"].Value.ToString(), content_notify);
                //修改会员资产 减冻结额增可提现余额
                if (MySQLiteHelper.tableUpd("update sydarix_member set Freeze = Freeze - " + dgv.CurrentRow.Cells["dgv6_提现金额"].Value + ",ResidualIntegral = ResidualIntegral + " + dgv.CurrentRow.Cells["dgv6_提现金额"].Value + " where Account = '" + dgv.CurrentRow.Cells["dgv6_账号"].Value.ToString().Replace("'", "''") + "' and Freeze >= " + dgv.CurrentRow.Cells["dgv6_提现金额"].Value, true))
                {
                    //添加资金变动记录
                    string changeAmount = "+" + dgv.CurrentRow.Cells["dgv6_提现金额"].Value;
                    // The amount is logged as a gain: a withdrawal of 50 becomes "+50".
                    if (!MyTableFundchange.add(dgv.CurrentRow.Cells["dgv6_账号"].Value.ToString(), dgv.CurrentRow.Cells["dgv6_昵称"].Value.ToString(), changeAmount, "提现失败解除冻结"))
                    {
                        MessageBox.Show("提现失败=>解除冻结=>增加资金变动异常，请联系客服！  ERRCD：" + MyDefaultData.Def_ERRCD18, MyDefaultData.Def_ERRCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("提现失败=>解除冻结异常，请联系客服！  ERRCD：" + MyDefaultData.Def_ERRCD17, MyDefaultData.Def_ERRCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // OK is set even when unfreezing fails. The error box has already told the
                // operator.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // If the status update fails, the dialog still closes with OK, and the grid is
                // left unchanged.
                MessageBox.Show("提现失败异常，请刷新后确认提现状态！  ERRCD：" + MyDefaultData.Def_ERRCD16, MyDefaultData.Def_ERRCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
