/*
 * Gives the row shape of a member: account and type, integral balances and dividends, upline
 * account, group, collection (payout) details, frozen and historical amounts, room ids, and
 * sign-in counters. It holds plain auto-properties only.
 */
using System;

namespace SYDARIX
{
    class MyTableMember
    {
        public string Account
        {
            get;
            set;
        }
        public string AccountType
        {
            get;
            set;
        }
        public int IntegralRate
        {
            get;
            set;
        }
        public decimal ResidualIntegral//小于0时，是账户负收益
        {
            get;
            set;
        }
        /// <summary>
        /// FirstDivide and SecondDivide hold the member's share from the two levels below; the
        /// settings use matching FirstRate and SecondRate values.
        /// </summary>
        public decimal FirstDivide
        {
            get;
            set;
        }
        public decimal SecondDivide
        {
            get;
            set;
        }
        public decimal TotalIntegral
        {
            get;
            set;
        }
        /// <summary>
        /// SuperAccount holds the account one level up.
        /// </summary>
        public string SuperAccount
        {
            get;
            set;
        }
        public string NickName
        {
            get;
            set;
        }
        public string UserGroup
        {
            get;
            set;
        }
        public string Remarks
        {
            get;
            set;
        }
        public string CollectionName
        {
            get;
            set;
        }
        public string CollectionAccount
        {
            get;
            set;
        }
        public string CollectionType { get; set; }
        public decimal Historical
        {
            get;
            set;
        }
        /// <summary>
        /// Refusing a withdrawal moves the amount out of Freeze and back into ResidualIntegral.
        /// That update runs only when Freeze is at least the amount.
        /// </summary>
        public decimal Freeze
        {
            get;
            set;
        }

        public string InvitationRoomID
        {
            get;
            set;
        }

        public string RoomID
        {
            get;
            set;
        }
        public DateTime AddTime
        {
            get;
            set;
        }
        /// <summary>
        /// SignTime, SignCount, SignTotal and SignNum are the sign-in counters, updated together by
        /// the sign-in feature.
        /// </summary>
        public DateTime SignTime
        {
            get;
            set;
        }
        public int SignCount
        {
            get;
            set;
        }
        public decimal SignTotal
        {
            get;
            set;
        }
        public int SignNum
        {
            get;
            set;
        }
    }
}
