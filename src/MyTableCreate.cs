/*
 * Creates the SQLite schema for members, orders, withdrawals, point changes, refunds, user groups,
 * product tracking and order-help records. Each table is one const DDL string using create table
 * if not exists, so running the statements on an existing database leaves its tables and data as
 * they are. CreateAllTable passes all eight strings to execute and CreateBindRecord only the
 * bind-record one. execute runs them in the given order on a single connection from
 * MySQLiteHelper.
 */
using System.Data.SQLite;

namespace SYDARIX
{
    /// <summary>
    /// 创建数据表
    /// 列的顺序与各处的 insert into ... values (...) 一致；
    /// 声明类型决定读出的类型：int -> Int32，integer -> Int64，decimal -> Decimal，datetime -> DateTime
    /// </summary>
    public class MyTableCreate
    {
        //会员表
        private const string member = "create table if not exists sydarix_member (" +
            "Account varchar(100) primary key," + //微信号
            "AccountType varchar(20)," + //账号类型
            "IntegralRate int," + //积分汇率
            "ResidualIntegral decimal," + //积分余额
            "FirstDivide decimal," + //一级提成
            "SecondDivide decimal," + //二级提成
            "TotalIntegral decimal," + //累计积分
            "SuperAccount varchar(100)," + //上级账号
            "NickName varchar(200)," + //昵称
            "UserGroup varchar(100)," + //用户组
            "Remarks varchar(500)," + //备注
            "CollectionName varchar(100)," + //收款人姓名
            "CollectionAccount varchar(100)," + //收款账号
            "CollectionType varchar(20)," + //收款类型
            "Historical decimal," + //历史提现
            "Freeze decimal," + //冻结积分
            "InvitationRoomID varchar(100)," + //邀请所在群
            "RoomID varchar(100)," + //所在群
            "AddTime datetime," + //加入时间
            "SignTime datetime," + //签到时间
            "SignCount int," + //签到次数
            "SignTotal decimal," + //签到积分合计
            "SignNum int)"; //可签到次数

        //订单表
        private const string order = "create table if not exists sydarix_order (" +
            "AliNic varchar(100)," + //联盟账号
            "pid varchar(100)," + //推广位
            "ordertime datetime," + //创建时间
            "goods varchar(500)," + //商品信息
            "orderid varchar(50)," + //订单编号
            "goodscount int," + //商品数量
            "pay decimal," + //付款金额
            "commrate decimal," + //佣金比例
            "comm decimal," + //效果预估
            "payStatus int," + //订单状态
            "doStatus int," + //人工处理
            "earningtime datetime," + //结算时间
            "suborderid varchar(50)," + //子订单号
            "bindid varchar(100)," + //绑定会员
            "bindRoom varchar(100)," + //绑定群
            "bindrate decimal," + //返利比例
            "bindcomm decimal," + //返利金额
            "firstrate decimal," + //一级比例
            "firstcomm decimal," + //一级提成
            "secondrate decimal," + //二级比例
            "secondcomm decimal," + //二级提成
            "FrozenDays int," + //冻结天数
            "IsRefund int," + //维权
            "IsEnd int," + //完结（1 结算 2 维权）
            "endtime datetime," + //完结时间
            "Remarks varchar(500)," + //备注
            "UnionFlag int," + //0 淘宝 1 京东
            "divisionRate decimal," + //补贴比例
            "primary key (orderid, suborderid))";

        //提现表
        private const string withdraw = "create table if not exists sydarix_withdraw (" +
            "WithdrawNumber integer primary key autoincrement," + //编号
            "Account varchar(100)," +
            "RoomID varchar(100)," +
            "Amount decimal," + //提现积分
            "IntegralRate int," +
            "Status int," + //1 申请 2 成功 3 失败
            "HandleTime datetime," +
            "Remarks varchar(500)," +
            "AddTime datetime)";

        //积分变动表
        private const string fundchange = "create table if not exists sydarix_fundchange (" +
            "FundchangeNumber integer primary key autoincrement," +
            "Account varchar(100)," +
            "NickName varchar(200)," +
            "ChangeAmount varchar(50)," + //带符号的变动值，如 '+1.5'、'-10'
            "IntegralRate int," +
            "LogDetails varchar(500)," +
            "AddTime datetime)";

        //维权表
        private const string refund = "create table if not exists sydarix_refund (" +
            "AliNic varchar(100)," +
            "TradeParentId varchar(50)," +
            "TradeSubId varchar(50)," +
            "AuctionTitle varchar(500)," +
            "RefundAmount decimal," +
            "ReturnAmount decimal," +
            "RightsStatus varchar(50)," +
            "EarningTime datetime," +
            "CreateTime datetime," +
            "Completetime datetime," +
            "primary key (TradeParentId, TradeSubId))";

        //用户等级表
        private const string hierarchy = "create table if not exists sydarix_hierarchy (" +
            "UserGroupName varchar(100) primary key," +
            "Integral int," +
            "AddTime datetime)";

        //商品追踪表（识别订单）
        private const string track = "create table if not exists sydarix_Track (" +
            "GoodsID varchar(50)," +
            "Account varchar(100)," +
            "PID varchar(100)," +
            "RoomID varchar(100)," +
            "AddTime datetime)";

        //订单帮助记录表
        private const string bindRecord = "create table if not exists sydarix_BindRecord (" +
            "Orderid varchar(50) primary key," +
            "Account varchar(100)," +
            "RoomID varchar(100)," +
            "AddTime datetime," +
            "Status int)"; //0 帮助中 1 已领取

        /// <summary>
        /// 创建全部数据表
        /// </summary>
        public static void CreateAllTable()
        {
            // Keys decide what counts as a duplicate. Members are unique by Account, orders by
            // (orderid, suborderid), refunds by (TradeParentId, TradeSubId), user groups by name
            // and bind records by Orderid. Withdrawals and point changes get autoincrement
            // numbers, and the track table has no key, so repeated rows are allowed there.
            execute(member, order, withdraw, fundchange, refund, hierarchy, track, bindRecord);
        }

        /// <summary>
        /// 订单帮助记录表（旧库没有时补建）
        /// </summary>
        public static void CreateBindRecord()
        {
            // Touches only sydarix_BindRecord; where that table exists the statement does nothing,
            // and an existing table with other columns is not altered.
            execute(bindRecord);
        }

        /// <summary>
        /// params lets callers pass any number of statements; called with none, it only opens and
        /// closes a connection.
        /// </summary>
        private static void execute(params string[] cmdList)
        {
            // The using blocks close the command and the connection even when a statement throws.
            using (SQLiteConnection conn = MySQLiteHelper.getConnection())
            {
                conn.Open();
                // One command object is reused; only CommandText changes between statements.
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    foreach (string cmdStr in cmdList)
                    {
                        command.CommandText = cmdStr;
                        // Statements run outside a transaction: a failure stops the remaining
                        // ones, while tables already created stay.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
