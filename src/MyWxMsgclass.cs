namespace SYDARIX
{
    /// <summary>
    /// 收到的微信消息
    /// </summary>
    public class MyWxMsgclass
    {
        /// <summary>
        /// 消息类型（1文字 49链接 37好友请求 10000系统消息）
        /// </summary>
        public int type { get; set; }
        public string sender { get; set; }
        public string recver { get; set; }
        public string roomchat { get; set; }
        public string src { get; set; }
    }
}
