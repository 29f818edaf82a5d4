/*
 * Pairs an address with the response text received from it.
 */
namespace SYDARIX
{
    /// <summary>
    /// 请求经过的每一跳（地址和返回内容）
    /// </summary>
    public class RefererInfo
    {
        public string Url { get; set; }
        public string ResData { get; set; }
    }
}
