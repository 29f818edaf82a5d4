/*
 * Writes members, fund changes, orders and refunds through the program's own helpers, then reads
 * them back with MySQLiteHelper's selects and TableToEntity. Each test resets the database itself,
 * because the class has no constructor. Members are made by the chat code's private newMember
 * through reflection, the same way OrderSyncTests makes them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// The tables made by MyTableCreate, filled and read through the program's own SQL.
    /// </summary>
    public class SchemaTests
    {
        [Fact]
        public void MemberInsertedByRobotReadsBackAsEntity()
        {
            TestEnv.FreshDb();
            // The arguments are the wxid, the nick, a room id, null, the super account and the
            // room id again.
            object[] args = { "wxid_schema", "小张", "1234567@chatroom", null, "wxid_up", "1234567@chatroom" };
            Assert.True((bool)typeof(MyAnalysisMsgClass).GetMethod("newMember", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MyAnalysisMsgClass(), args));

            DataTable dt = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='wxid_schema'").Tables[0];
            MyTableMember m = MySQLiteHelper.TableToEntity<MyTableMember>(dt)[0];
            // A new member gets the 微信 account type, the current integral rate setting and a zero
            // residual integral.
            Assert.Equal("微信", m.AccountType);
            Assert.Equal(MyUserSettings.User_IntegralRate, m.IntegralRate);
            Assert.Equal(0m, m.ResidualIntegral);
            Assert.Equal("wxid_up", m.SuperAccount);
            Assert.Equal("小张", m.NickName);
            Assert.Equal("1234567@chatroom", m.InvitationRoomID);
            Assert.Equal(DateTime.Today, m.AddTime.Date);

            // 积分变动走程序自己的 update / insert
            Assert.True(MySQLiteHelper.onlyTotalIntegralChange("wxid_schema", 12.5m, 0, 0));
            // The amount is stored as the text "+12.5", and the first fund change row is numbered
            // 1.
            Assert.True(MyTableFundchange.add("wxid_schema", "小张", "+12.5", "测试"));
            dt = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='wxid_schema'").Tables[0];
            Assert.Equal(12.5m, MySQLiteHelper.TableToEntity<MyTableMember>(dt)[0].TotalIntegral);
            dt = MySQLiteHelper.tableSqlSelect("select * from sydarix_fundchange").Tables[0];
            Assert.Equal("+12.5", dt.Rows[0]["ChangeAmount"]);
            Assert.Equal(1L, dt.Rows[0]["FundchangeNumber"]);

            // 一批更新里有一条没改到记录时，整批都不生效
            Assert.False(MySQLiteHelper.tableUpd(new List<string> { "update sydarix_member set NickName ='小李' where Account ='wxid_schema'", "update sydarix_member set NickName ='小李' where Account ='wxid_none'" }));
            // The nick is still the old one, so the first update in the batch was undone too.
            Assert.Equal("小张", MySQLiteHelper.tableSqlSelect("select NickName from sydarix_member where Account ='wxid_schema'").Tables[0].Rows[0][0]);
        }

        [Fact]
        public void OrderBoundThroughHelpQueueIsSettledToTheMember()
        {
            TestEnv.FreshDb();
            NewMember("wxid_buyer", "买家", "");
            int flg;
            Assert.True(MySQLiteHelper.bindRecordInsert("2001", "wxid_buyer", "", out flg));
            // flg is 1 for this first queue record of the order number.
            Assert.Equal(1, flg);
            var order = new MyOrder
            {
                pid = "mm_1_2_3",
                ordertime = DateTime.Now.AddDays(-1),
                goods = "测试商品",
                orderid = "2001",
                suborderid = "2001_1",
                goodscount = 1,
                pay = 99.5m,
                commrate = 20m,
                comm = 10m,
                payStatus = 1
            };
            Assert.True(MySQLiteHelper.tableUpdForList(new List<MyOrder> { order }, "nick1"));

            long count;
            // The arguments are the where clause, the ordering, a page of 10 at offset 0, and the
            // total match count returned through count.
            DataRow dr = MySQLiteHelper.tableSelect("sydarix_order", "bindid ='wxid_buyer'", "ordertime desc", 10, 0, out count).Tables[0].Rows[0];
            Assert.Equal(1L, count);
            Assert.Equal("订单付款", MyConvertClass.getOrderStatus(dr));
            Assert.Equal(10m, dr["comm"]);
            // Column 12 of the order table, read by position, holds the suborderid.
            Assert.Equal("2001_1", dr[12]);
            // A paid order is not ended yet, so endtime is still DBNull.
            Assert.Equal(0, dr["IsEnd"]);
            Assert.Equal(DBNull.Value, dr["endtime"]);

            // 结算：冻结天数为0，立即分配给会员并完结
            order.payStatus = 3;
            order.earningtime = DateTime.Now;
            Assert.True(MySQLiteHelper.tableUpdForList(new List<MyOrder> { order }, "nick1"));
            dr = MySQLiteHelper.tableSelectPk("sydarix_order", "orderid ='2001'").Tables[0].Rows[0];
            Assert.Equal("订单结算", MyConvertClass.getOrderStatus(dr));
            Assert.Equal(1, dr["IsEnd"]);
            Assert.Equal(DateTime.Today, ((DateTime)dr["endtime"]).Date);
            MyTableMember m = MySQLiteHelper.TableToEntity<MyTableMember>(MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='wxid_buyer'").Tables[0])[0];
            // The member's integral equals bindcomm converted by mTOi with -1.
            Assert.Equal(MyConvertClass.mTOi((decimal)dr["bindcomm"], -1), m.ResidualIntegral);
            Assert.True(m.ResidualIntegral > 0);

            var refund = new MyTableRefund { AliNic = "nick1", TradeParentId = "2001", TradeSubId = "2001_1", AuctionTitle = "测试商品", RefundAmount = 99.5m, ReturnAmount = 0m, RightsStatus = "维权创建", EarningTime = DateTime.Now, CreateTime = DateTime.Now };
            // The first call stores the refund with status 维权创建.
            Assert.True(MySQLiteHelper.tableUpdForList(new List<MyTableRefund> { refund }));
            refund.RightsStatus = "维权成功";
            // The same parent and sub ids are sent again. The status read back afterwards is the
            // new one.
            Assert.True(MySQLiteHelper.tableUpdForList(new List<MyTableRefund> { refund }));
            Assert.Equal("维权成功", MySQLiteHelper.tableSqlSelect("select RightsStatus from sydarix_refund").Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Unlike OrderSyncTests' copy, this one asserts that newMember returned true.
        /// </summary>
        private static void NewMember(string wxid, string name, string up)
        {
            object[] args = { wxid, name, "", null, up, "" };
            Assert.True((bool)typeof(MyAnalysisMsgClass).GetMethod("newMember", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MyAnalysisMsgClass(), args));
        }
    }
}
