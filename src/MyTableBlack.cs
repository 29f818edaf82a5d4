/*
 * Holds one black-list row: the owner wxid, the listed contact's nick and wxid, a type, the time
 * it was added and a note. The class is plain auto-properties with no logic.
 */
using System;

namespace SYDARIX
{
    public class MyTableBlack
    {
        public string wxid
        {
            get;
            set;
        }

        public string black_nick
        {
            get;
            set;
        }

        public string black_wxid
        {
            get;
            set;
        }

        public string black_type
        {
            get;
            set;
        }

        public DateTime black_addtime
        {
            get;
            set;
        }

        public string black_note
        {
            get;
            set;
        }
    }
}
