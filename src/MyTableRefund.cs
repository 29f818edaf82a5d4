/*
 * Holds one refund row for an order. The three time fields are nullable, so a row can lack any of
 * them.
 */
using System;

namespace SYDARIX
{
    class MyTableRefund
    {
        public string AliNic { get; set; }
        public string TradeParentId { get; set; }
        public string TradeSubId { get; set; }
        public string AuctionTitle { get; set; }
        public decimal RefundAmount { get; set; }
        public decimal ReturnAmount { get; set; }
        public string RightsStatus { get; set; }
        public DateTime? EarningTime { get; set; }
        public DateTime? CreateTime { get; set; }
        public DateTime? Completetime { get; set; }
    }
}
