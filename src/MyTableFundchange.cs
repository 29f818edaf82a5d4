/*
 * Gives the row shape of sydarix_fundchange and adds a static helper that inserts one fund-change
 * record.
 */
using System;

namespace SYDARIX
{
    class MyTableFundchange
    {
        public int FundchangeNumber { get; set; }
        public string Account { get; set; }

        public string NickName { get; set; }

        public int ChangeAmount { get; set; }

        public int IntegralRate { get; set; }
        public DateTime LogDetails { get; set; }

        public DateTime AddTime { get; set; }

        /// <summary>
        /// Quotes in the text values are doubled. A null Account or ChangeAmount becomes empty, but
        /// a null NickName or LogDetails throws. An IntegralRate below zero, including the default
        /// of -1, falls back to User_IntegralRate. The leading null lets SQLite assign the row
        /// number. The result is whatever tableUpd returns.
        /// </summary>
        public static bool add(string Account, string NickName, string ChangeAmount, string LogDetails, int IntegralRate = -1)
        {
            return MySQLiteHelper.tableUpd("insert into sydarix_fundchange values (null,'" + (Account ?? string.Empty).Replace("'", "''") + "','" + NickName.Replace("'", "''") + "','" + (ChangeAmount ?? string.Empty).Replace("'", "''") + "'," + (IntegralRate < 0 ? MyUserSettings.User_IntegralRate : IntegralRate) + ",'" + LogDetails.Replace("'", "''") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')", true);
        }
    }
}
