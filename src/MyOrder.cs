using System;

namespace SYDARIX
{
    /// <summary>
    /// One order line from either report. payStatus is 1 paid, 2 success, 3 settled, 4 invalid, 5
    /// settled with a refund within 15 days, 6 settled with a later refund, or 0 for unrecognised
    /// text.
    /// </summary>
    public class MyOrder
    {
        /// <summary>
        /// 联合推广
        /// </summary>
        public int unionFlag { get; set; }
        /// <summary>
        /// 推广位
        /// </summary>
        public string pid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime ordertime { get; set; }
        /// <summary>
        /// 商品信息
        /// </summary>
        public string goods { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string orderid { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public int goodscount { get; set; }
        /// <summary>
        /// 付款金额
        /// </summary>
        public decimal pay { get; set; }
        /// <summary>
        /// 佣金比例
        /// </summary>
        public decimal commrate { get; set; }
        /// <summary>
        /// 补贴比例
        /// </summary>
        public decimal divisionRate { get; set; }
        /// <summary>
        /// 效果预估
        /// </summary>
        public decimal comm { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public int payStatus { get; set; }
        /// <summary>
        /// 结算时间
        /// </summary>
        public DateTime? earningtime { get; set; }
        /// <summary>
        /// 子订单号
        /// </summary>
        public string suborderid { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remarks { get; set; }

        /// <summary>
        /// 实际售价
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// 估计收入
        /// </summary>
        public decimal estimateFee { get; set; }

        /// <summary>
        /// Ten comma-separated fields in the upload file. Line breaks are removed from goods so
        /// each order stays on one line, and its commas become full-width so the fields stay ten.
        /// unionFlag, divisionRate, remarks, price and estimateFee are not written. "#0.##" gives
        /// 12.50 as "12.5" and 0 as "0".
        /// </summary>
        public override string ToString()
        {
            return pid + "," + //0推广位
                   ordertime.ToString("yyyy-MM-dd HH:mm:ss") + "," + //1创建时间
                   goods.Replace("\n","").Replace("\r","").Replace(",", "，") + "," + //2商品信息
                   orderid + "," + //3订单编号
                   pay.ToString("#0.##") + "," + //4付款
                   commrate.ToString("#0.##") + "," + //5佣金比例
                   comm.ToString("#0.##") + "," + //6效果预估
                   payStatus + "," + //7订单状态
                   (earningtime.HasValue ? earningtime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "") + "," + //8结算时间
                   suborderid; //9子订单号
        }
    }
    /// <summary>
    /// A refund row used to mark settled orders in checkRefundOrder.
    /// </summary>
    public class RefundOrder
    {
        public string orderid { get; set; }
        public string goods { get; set; }
        public bool isNotExceed15day { get; set; }
        
    }

    /// <summary>
    /// Per-goods occurrence count within one parent order, used to suffix repeated sub-order IDs.
    /// </summary>
    public class subGoods
    {
        public string subOrderid { get; set; }
        public int ordercount { get; set; }
    }



}
