/*
 * Order states 0 to 6; each name is the text the program shows.
 */
namespace SYDARIX
{
    /// <summary>
    /// 订单状态（名称即程序显示的文字）
    /// </summary>
    public enum payStatus
    {
        未知状态 = 0,
        订单付款 = 1,
        订单成功 = 2,
        订单结算 = 3,
        订单失效 = 4,
        结算维权 = 5,
        结算后维权 = 6
    }
}
