/*
 * Holds one group's id, name and members; the member list starts empty so it can be searched and
 * changed in place.
 */
using System.Collections.Generic;

namespace SYDARIX
{
    /// <summary>
    /// 微信群
    /// </summary>
    public class MyRoomChatclass
    {
        public string roomID { get; set; }
        public string roomname { get; set; }
        public List<MyRoomChatMemberclass> members { get; set; } = new List<MyRoomChatMemberclass>();
    }
}
