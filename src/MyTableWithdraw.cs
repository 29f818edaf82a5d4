/*
 * Holds one sydarix_withdraw row. Status 1 is the state MyWithdrawChange requires before it sets a
 * row to 3 when refusing it.
 */
using System;

namespace SYDARIX
{
    class MyTableWithdraw
    {
        public int WithdrawNumber { get; set; }
        public string Account { get; set; }
        public decimal Amount { get; set; }
        public int IntegralRate { get; set; }
        public int Status { get; set; }
        public DateTime HandleTime { get; set; }
        public string Remarks { get; set; }
        public DateTime AddTime { get; set; }
    }
}
