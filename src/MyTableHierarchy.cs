/*
 * Pairs a user group name with an integral value and the time it was added.
 */
using System;

namespace SYDARIX
{
    class MyTableHierarchy
    {
        public string UserGroupName { get; set; }

        public int Integral { get; set; }

        public DateTime AddTime { get; set; }
    }
}
