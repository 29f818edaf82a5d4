/*
 * Withdrawal states 1 to 3; each name is the text the program shows.
 */
namespace SYDARIX
{
    /// <summary>
    /// 提现状态（名称即程序显示的文字）
    /// </summary>
    public enum WithStatus
    {
        正在提现 = 1,
        提现成功 = 2,
        提现失败 = 3
    }
}
