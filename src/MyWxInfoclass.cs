/*
 * Holds one WeChat account as the helper returns it, used for the own account and for each friend.
 */
namespace SYDARIX
{
    /// <summary>
    /// 微信好友信息
    /// </summary>
    public class MyWxInfoclass
    {
        public string wxid { get; set; }
        /// <summary>
        /// 微信号
        /// </summary>
        public string wxid2 { get; set; }
        public string name { get; set; }
        public string v1 { get; set; }
        public string headurl { get; set; }
    }
}
