/*
 * Bundles per-request HTTP settings: accept and content types, method, user agent, and a retry
 * count named maxTry.
 */
namespace SYDARIX
{
    /// <summary>
    /// HTTP请求头信息
    /// </summary>
    public class HttpHeader
    {
        public string accept { get; set; }
        public string contentType { get; set; }
        public string method { get; set; }
        public string userAgent { get; set; }
        public int maxTry { get; set; }
    }
}
