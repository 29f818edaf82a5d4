/*
 * Holds the JD union login state shared through MainForm.JdUser, which MyJdLogin fills in.
 */
namespace SYDARIX
{
    /// <summary>
    /// 京东联盟登录信息
    /// </summary>
    public class MyJdInfoClass
    {
        public bool JdIsLogin = false;
        public string unick = string.Empty;
        public string unionId = string.Empty;
        public string defaultPid = string.Empty;
        /// <summary>
        /// Login replaces this with a new cookie object rather than editing it.
        /// </summary>
        public MyHttpCookie JdCookie = new MyHttpCookie();
        public bool manual = false;//手动触发
    }
}
