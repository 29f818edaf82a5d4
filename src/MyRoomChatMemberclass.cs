/*
 * Holds one group member's id and display name, as read from the helper's contacts or from a
 * Select lookup.
 */
namespace SYDARIX
{
    /// <summary>
    /// 微信群成员
    /// </summary>
    public class MyRoomChatMemberclass
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
