/*
 * Drives the paged order tab. RefreshOrders queries one page of sydarix_order, newest order time
 * first, and keeps the page number, page count and that page's DataTable in fields before filling
 * the grid. The four navigation links compute their target at click time and all call
 * RefreshOrders, which clamps the request. Manual settlement and ending act on the DataRow behind
 * the selected grid row, write through MySQLiteHelper, and reload the current page.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SYDARIX
{
    /// <summary>
    /// 主窗口：订单管理页（分页）
    /// </summary>
    public partial class MainForm
    {
        internal DataGridView dgvOrder;
        internal LinkLabel lnkFirst, lnkPrev, lnkNext, lnkLast;
        /// <summary>
        /// Current 1-based page, set by RefreshOrders and reused by refresh, settle and end.
        /// </summary>
        internal int orderPage = 1;
        /// <summary>
        /// Page count from the last query; it is 0 when there are no orders.
        /// </summary>
        internal int orderPages = 0;
        /// <summary>
        /// Rows of the displayed page in grid order; CurrentOrder maps a grid row index straight
        /// into this table.
        /// </summary>
        private DataTable orderTable = new DataTable();
        private Label lblOrderPage;
        private TextBox txtSettleAccount;

        private void InitOrderTab(TabPage page)
        {
            dgvOrder = NewGrid(page, "dgv7_序号", "dgv7_淘宝账号", "dgv7_订单号", "dgv7_商品ID", "dgv7_商品", "dgv7_数量", "dgv7_付款金额", "dgv7_佣金比例",
                "dgv7_佣金", "dgv7_订单状态", "dgv7_下单时间", "dgv7_结算时间", "dgv7_完结时间", "dgv7_绑定账号", "dgv7_返利", "dgv7_一级提成", "dgv7_二级提成", "dgv7_备注");
            FlowLayoutPanel bar = NewBar(page);
            NewButton(bar, "刷新", (s, e) => RefreshOrders(orderPage));
            lnkFirst = NewLink(bar, "首页", () => 1);
            lnkPrev = NewLink(bar, "上一页", () => orderPage - 1);
            lnkNext = NewLink(bar, "下一页", () => orderPage + 1);
            lnkLast = NewLink(bar, "尾页", () => orderPages);
            lblOrderPage = new Label { AutoSize = true, Padding = new Padding(0, 6, 10, 0) };
            bar.Controls.Add(lblOrderPage);
            bar.Controls.Add(new Label { Text = "结算给会员账号：", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            txtSettleAccount = new TextBox { Width = 140 };
            bar.Controls.Add(txtSettleAccount);
            NewButton(bar, "人工结算", (s, e) => SettleOrder(txtSettleAccount.Text.Trim()));
            NewButton(bar, "完结订单", (s, e) => EndOrder());
        }

        private LinkLabel NewLink(FlowLayoutPanel bar, string text, Func<int> page)
        {
            // Links start disabled until RefreshOrders enables them through SetLinkLabelEnabled.
            LinkLabel link = new LinkLabel { Text = text, AutoSize = true, Enabled = false, Padding = new Padding(0, 6, 0, 0) };
            // The page function runs per click, so previous and next use the page shown at that
            // moment.
            link.LinkClicked += (s, e) => RefreshOrders(page());
            bar.Controls.Add(link);
            return link;
        }

        /// <summary>
        /// 显示第 page 页订单（超出范围时取首页或尾页）
        /// </summary>
        internal void RefreshOrders(int page)
        {
            int line = MyDefaultData.Def_PageLine;
            if (page < 1)
            {
                page = 1;
            }
            long count;
            DataSet ds = MySQLiteHelper.tableSelect("sydarix_order", "", "ordertime desc", line, (page - 1) * line, out count);
            // Ceiling division: 45 orders at 20 per page gives (45+19)/20 = 3 pages.
            int pages = (int)((count + line - 1) / line);
            // A page past the end reloads the last page, so page 5 of 3 recurses with 3. With no
            // orders, pages is 0, page stays 1 and the grid is empty.
            if (pages > 0 && page > pages)
            {
                RefreshOrders(pages);
                return;
            }
            orderPage = page;
            orderPages = pages;
            orderTable = ds.Tables.Count == 0 ? new DataTable() : ds.Tables[0];

            dgvOrder.Rows.Clear();
            // Row numbers continue across pages, so page 2 at 20 per page starts at 21.
            int no = (page - 1) * line + 1;
            foreach (DataRow dr in orderTable.Rows)
            {
                dgvOrder.Rows.Add(no++, CellText(dr["AliNic"]), CellText(dr["orderid"]), CellText(dr["suborderid"]), CellText(dr["goods"]), CellText(dr["goodscount"]),
                    CellText(dr["pay"]), CellText(dr["commrate"]), CellText(dr["comm"]), MyConvertClass.getOrderStatus(dr), CellText(dr["ordertime"]),
                    CellText(dr["earningtime"]), MyConvertClass.getOrderOverTime(dr), CellText(dr["bindid"]), CellText(dr["bindcomm"]),
                    CellText(dr["firstcomm"]), CellText(dr["secondcomm"]), CellText(dr["Remarks"]));
            }
            lblOrderPage.Text = "第" + (pages == 0 ? 0 : page) + "/" + pages + "页 共" + count + "条";
            MyConvertClass.SetLinkLabelEnabled(page, pages, lnkFirst, lnkPrev, lnkNext, lnkLast);
        }

        private DataRow CurrentOrder()
        {
            // A row index beyond the loaded table returns null instead of throwing.
            if (dgvOrder.CurrentRow == null || dgvOrder.CurrentRow.Index >= orderTable.Rows.Count)
            {
                return null;
            }
            return orderTable.Rows[dgvOrder.CurrentRow.Index];
        }

        /// <summary>
        /// 把选中的未完结订单人工结算给会员（含上级提成）
        /// </summary>
        internal bool SettleOrder(string account)
        {
            DataRow dr = CurrentOrder();
            if (dr == null)
            {
                return false;
            }
            // Only orders whose IsEnd and doStatus are both 0 may be settled by hand.
            if (Convert.ToInt32(dr["IsEnd"]) != 0 || Convert.ToInt32(dr["doStatus"]) != 0)
            {
                _showMsg("订单已完结，不能人工结算");
                return false;
            }
            // The member must exist, and its group ID is passed along, or an empty string when
            // unset.
            MyTableMember member = MemberList().Find(m => m.Account == account);
            if (member == null)
            {
                _showMsg("会员不存在：" + account);
                return false;
            }
            decimal comm = Convert.ToDecimal(dr["comm"]);
            // The three amounts come from the order's comm through getBindcomm, getFirstcomm and
            // getSecondcomm.
            bool ok = MySQLiteHelper.orderArtificial(dr["orderid"].ToString(), dr["suborderid"].ToString(), account, member.RoomID ?? "",
                MyConvertClass.getBindcomm(comm), MyConvertClass.getFirstcomm(comm), MyConvertClass.getSecondcomm(comm));
            _showMsg(ok ? "订单人工结算完成：" + dr["orderid"] : "订单人工结算失败：" + dr["orderid"]);
            RefreshOrders(orderPage);
            return ok;
        }

        /// <summary>
        /// 完结选中的订单
        /// </summary>
        internal bool EndOrder()
        {
            DataRow dr = CurrentOrder();
            // Already-ended orders are skipped; otherwise true is returned once orderUpdate has
            // been called.
            if (dr == null || Convert.ToInt32(dr["IsEnd"]) != 0)
            {
                return false;
            }
            MySQLiteHelper.orderUpdate(dr["orderid"].ToString(), dr["suborderid"].ToString());
            RefreshOrders(orderPage);
            return true;
        }
    }
}
