/*
 * Holds one white-list row, with the same shape as the black-list row: owner wxid, contact nick
 * and wxid, type, add time and note.
 */
using System;

namespace SYDARIX
{
    class MyTableWhite
    {
        public string wxid
        {
            get;
            set;
        }

        public string white_nick
        {
            get;
            set;
        }

        public string white_wxid
        {
            get;
            set;
        }

        public string white_type
        {
            get;
            set;
        }

        public DateTime white_addtime
        {
            get;
            set;
        }

        public string white_note
        {
            get;
            set;
        }
    }
}
