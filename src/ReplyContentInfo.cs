/*
 * Pairs a keyword with its reply text; MySettingsFile saves and loads two lists of these, for
 * friends and for groups.
 */
namespace SYDARIX
{
    /// <summary>
    /// 关键字自动回复
    /// </summary>
    public class ReplyContentInfo
    {
        public string Key { get; set; }
        public string ReplyContent { get; set; }
    }
}
