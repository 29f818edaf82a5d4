/*
 * These xUnit tests cover the robot's chat commands. Each feeds a text into
 * MyAnalysisMsgClass.AnalysisMsg the way the receive loop would, then reads back what the robot
 * sent. The constructor gives every test a fresh database, chat log and contacts, a logged-in chat
 * account, default settings, empty white, black and auto-reply lists, affiliate accounts that are
 * not logged in, and a rebuilt command table. Helpers insert members and orders with raw SQL and
 * read rows back, so table and column layouts are part of what these tests pin down. Mark and
 * SentSince bracket a command so that only the texts it caused are compared. Tests that change a
 * setting the commands depend on call BuildCodeList again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// The robot's commands (J4-J24): a message handed to MyAnalysisMsgClass as the receive loop does,
    /// the reply read back from the chat stand-in.
    /// </summary>
    public class ChatTests
    {

        private const string Room = "1234567@chatroom";
        /// <summary>
        /// This is the reply conversions give while no affiliate account is logged in, which is the
        /// state the constructor sets up.
        /// </summary>
        private const string NoLogin = "系统未登陆";

        public ChatTests()
        {
            TestEnv.FreshDb();
            TestEnv.ResetChat();
            // Contacts are loaded before anything is analysed, so replies can address a sender by
            // name, such as @张三, even without a member row.
            MainForm.wxHelper.LoadContacts();
            MainForm.MyWxIsLogin = true;
            MySettingsInit.InitSet();
            MyUserSettings.User_WhiteList.Clear();
            MyUserSettings.User_BlackList.Clear();
            MainForm.ReplyContentFriendsList.Clear();
            MainForm.ReplyContentGroupList.Clear();
            // New accounts are not logged in, so every conversion answers NoLogin. BuildCodeList
            // runs last so the command table follows the settings just reset.
            MainForm.AliUser1 = new MyAliInfoClass();
            MainForm.JdUser = new MyJdInfoClass();
            MainForm.BuildCodeList();
        }

        private static int Mark()
        {
            // Asks from int.MaxValue and keeps only the next counter: the position from which
            // SentSince later reads.
            return (int)TestEnv.Call("sent?since=2147483647", null)["next"];
        }

        private static string SentSince(int mark, string to)
        {
            // Texts sent to one recipient since the mark, joined by newlines. An empty string
            // means nothing was sent to it.
            return string.Join("\n", TestEnv.Sent(mark).Where(o => (string)o["to"] == to).Select(o => (string)o["text"]));
        }

        /// <summary>`sender` says `text` (in `room`); returns what the robot sent to `to` (default: the chat).</summary>
        private static string Say(string sender, string text, string room = "", string to = null)
        {
            // The mark is taken before sending and read right after Send returns, so only replies
            // sent by then, and caused by this message, are seen.
            int mark = Mark();
            Send(sender, text, room);
            return SentSince(mark, to ?? (room == "" ? sender : room));
        }

        /// <summary>`sender` says `text` (in `room`), as the receive loop hands it on.</summary>
        private static void Send(string sender, string text, string room = "")
        {
            new MyAnalysisMsgClass().AnalysisMsg(new MyWxMsgclass { type = 1, sender = sender, recver = "wxid_robot", roomchat = room, src = text });
        }

        private static void Sql(string sql)
        {
            // A failed statement fails the test, with the SQL text as the message.
            Assert.True(MySQLiteHelper.tableUpd(sql, false), sql);
        }

        private static void AddMember(string account, string name, decimal integral = 0, string super = null, string room = null, string payee = null)
        {
            // q turns null into an SQL null and anything else into a quoted literal.
            Func<string, string> q = s => s == null ? "null" : "'" + s + "'";
            // A positional insert of 23 values, so it must follow sydarix_member's column order. A
            // payee also sets the payee name to 收款人 and the type to 支付宝; without one, all three
            // stay null. room fills two columns, the second becoming '' when there is no room.
            Sql("insert into sydarix_member values ('" + account + "','微信',1," + integral + ",0,0,0," + q(super) + ",'" + name + "','',null," + (payee == null ? "null" : "'收款人'") + "," + q(payee) + "," + (payee == null ? "null" : "'支付宝'") + ",0,0," + q(room) + ",'" + (room ?? "") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',null,0,0,0)");
        }

        private static void AddOrder(string orderid, string bindid, DateTime ordertime, int payStatus = 1)
        {
            // Every order gets the same figures: 2 goods, 99 paid, commission rate 20 and
            // commission 19.8, bind commission 1.5, and 7 frozen days. Only the id, bind id, time
            // and state vary. BindOrder's 付款：99元，商品数：2 comes from here, and state 1 is 订单付款.
            Sql("insert into sydarix_order (AliNic,pid,ordertime,goods,orderid,goodscount,pay,commrate,comm,payStatus,doStatus,suborderid,bindid,bindcomm,FrozenDays,IsRefund,IsEnd,UnionFlag) values ('nic','mm_1_2_3','"
                + ordertime.ToString("yyyy-MM-dd HH:mm:ss") + "','连衣裙','" + orderid + "',2,99,20,19.8," + payStatus + ",0,'" + orderid + "_1'," + (bindid == null ? "null" : "'" + bindid + "'") + ",1.5,7,0,0,0)");
        }

        private static DataRow Row(string table, string where)
        {
            DataSet ds = MySQLiteHelper.tableSelectPk(table, where);
            // Returns only the first match, or null when nothing matches, so tests can assert that
            // a row is absent.
            return ds.Tables[0].Rows.Count == 0 ? null : ds.Tables[0].Rows[0];
        }

        private static decimal Integral(string account, string column = "ResidualIntegral")
        {
            // Row gives null for an unknown account, so this throws NullReferenceException rather
            // than returning 0.
            return Convert.ToDecimal(Row("sydarix_member", "Account='" + account + "'")[column]);
        }

        // J4: the button logs into the chat helper on a background thread; hiding the chat window
        // is Windows only and is logged; the receive loop hands posted messages to the analysis.
        [Fact]
        public void ChatLoginButtonLogsInAndAnswersPostedMessages()
        {
            // User_WxHid makes the login try to hide the chat window. The helper is replaced and
            // the flag cleared so the button performs a real login.
            MyUserSettings.User_WxHid = true;
            MainForm.MyWxIsLogin = false;
            MainForm.wxHelper = new MyWxHelper();
            using (MainForm form = new MainForm())
            {
                form.Show();
                FindButton(form, "微信登录").PerformClick();
                DateTime end = DateTime.Now.AddSeconds(10);
                // Waits up to 10 s for either log line about hiding. Application.DoEvents lets the
                // form process queued messages while the test thread waits.
                while (!form.LogText.Contains("隐藏微信窗口") && !form.LogText.Contains("没有找到微信窗口") && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                Assert.True(MainForm.MyWxIsLogin);
                Assert.Equal("wxid_robot", MainForm.MyWxInfo.wxid);
                Assert.Equal("返利福利一群", MainForm.wxHelper.myRoomChatlist.Find(r => r.roomID == Room).roomname);
                // user32 is Windows-only: under Mono the call fails or finds no window, and says so
                Assert.Matches("隐藏微信窗口失败|没有找到微信窗口", form.LogText);

                // A private text of type 1 must pass through the receive loop into AnalysisMsg and
                // be answered with the help text.
                TestEnv.Post(1, "wxid_zhangsan", "", "帮助");
                Assert.Contains("机器人助手", TestEnv.WaitSentTo("wxid_zhangsan"));
                // Stops the same way WelcomeAfterJoin does: MyWxIsLogin is cleared, then 1.1 s
                // passes before the test ends.
                MainForm.MyWxIsLogin = false;
                Thread.Sleep(1100);
            }
        }

        private static Button FindButton(Control parent, string text)
        {
            // Depth-first: each control is checked before its children, and the first button with
            // matching text is returned, or null if there is none.
            foreach (Control c in parent.Controls)
            {
                Button b = c as Button;
                if (b != null && b.Text == text)
                {
                    return b;
                }
                b = FindButton(c, text);
                if (b != null)
                {
                    return b;
                }
            }
            return null;
        }

        // J5: 提现 refused without a registered payee and under the minimum
        [Theory]
        [InlineData(null, 50, "还不知道您账号")]
        [InlineData("13800000000", 9.5, "您剩余“9.5”积分,超过10积分才能申请")]
        [InlineData("13800000000", 0, "您剩余“0”积分")]
        public void WithdrawRefused(string payee, double integral, string expected)
        {
            // Without a payee, even 50 is refused with a request to register. 9.5 and 0 are under
            // the minimum of 10, and the reply quotes the balance. No withdrawal row may be
            // written in any case.
            AddMember("wxid_zhangsan", "张三", (decimal)integral, payee: payee);
            Assert.Contains(expected, Say("wxid_zhangsan", "提现"));
            Assert.Null(Row("sydarix_withdraw", "Account='wxid_zhangsan'"));
        }

        // J5 + J17: 提现 freezes the whole integral, tells the admin the quick commands; 通过提现N only from the admin, once
        [Fact]
        public void WithdrawThenAdminApproves()
        {
            MyUserSettings.User_AdminWxid = "wxid_admin";
            // With User_WithdrawIsInteger only whole integral is withdrawn: 25.5 freezes 25 and
            // leaves 0.5 spendable.
            MyUserSettings.User_WithdrawIsInteger = true;
            AddMember("wxid_zhangsan", "张三", 25.5m, payee: "13800000000");
            AddMember("wxid_wangwu", "王五", 20m, payee: "13900000000");
            int mark = Mark();
            // Asked in the room, so the confirmation goes to the room while the notice goes to the
            // admin privately. It names withdrawal 1, the first number in a fresh database.
            Assert.Contains("已申请兑换“25”积分", Say("wxid_zhangsan", "提现", Room));
            string notice = SentSince(mark, "wxid_admin");
            Assert.Contains("收款帐号：13800000000", notice);
            Assert.Contains("快捷指令：通过提现1、拒绝提现1", notice);
            Assert.Equal(25m, Integral("wxid_zhangsan", "Freeze"));
            Assert.Equal(0.5m, Integral("wxid_zhangsan"));

            // A non-admin gets no reply, and the withdrawal stays at status 1, 正在提现.
            Assert.Equal("", Say("wxid_lisi", "通过提现1"));
            Assert.Equal(1, Convert.ToInt32(Row("sydarix_withdraw", "WithdrawNumber=1")["Status"]));

            mark = Mark();
            // The admin gets 处理成功 even with a space before the number. The room is told the
            // amount, the status becomes 2 (提现成功), and the frozen 25 moves to Historical.
            Assert.Equal("处理成功", Say("wxid_admin", "通过提现 1"));
            Assert.Contains("提现金额:25元", SentSince(mark, Room));
            Assert.Equal(2, Convert.ToInt32(Row("sydarix_withdraw", "WithdrawNumber=1")["Status"]));
            Assert.Equal(0m, Integral("wxid_zhangsan", "Freeze"));
            Assert.Equal(25m, Integral("wxid_zhangsan", "Historical"));
            mark = Mark();
            Send("wxid_admin", "通过提现1");
            Send("wxid_wangwu", "提现");   // right after the refused repeat the database is free for a write
            // Approving number 1 again is refused, and wangwu's own request right after still goes
            // through.
            Assert.Contains("请确认指令是否有误", SentSince(mark, "wxid_admin"));
            Assert.Contains("已申请兑换", SentSince(mark, "wxid_wangwu"));
        }

        // J18: 拒绝提现N gives the frozen integral back
        [Fact]
        public void AdminRefusesWithdrawal()
        {
            MyUserSettings.User_AdminWxid = "wxid_admin";
            AddMember("wxid_zhangsan", "张三", 30m, payee: "13800000000");
            Say("wxid_zhangsan", "提现");
            int mark = Mark();
            // Refusing answers the admin 处理成功, tells the member 提现处理失败, sets status 3 (提现失败) and
            // moves the frozen 30 back to ResidualIntegral.
            Assert.Equal("处理成功", Say("wxid_admin", "拒绝提现1"));
            Assert.Contains("提现处理失败", SentSince(mark, "wxid_zhangsan"));
            Assert.Equal(3, Convert.ToInt32(Row("sydarix_withdraw", "WithdrawNumber=1")["Status"]));
            Assert.Equal(0m, Integral("wxid_zhangsan", "Freeze"));
            Assert.Equal(30m, Integral("wxid_zhangsan"));
        }

        // J6: a short keyword gets the website reply with the inside goods count, a long one needs the Alimama login
        [Theory]
        [InlineData("查 连衣裙", "", "款连衣裙,下单地址：http")]
        [InlineData("查 T恤+短裤", "", "找到1款T恤+短裤,下单地址：http")]
        [InlineData("买 连衣裙", "[昵称]搜[链接外关键词]:[链接开始]http://so.example/?q=[链接内关键词][链接结束]", "张三搜连衣裙:http")]
        [InlineData("找 夏季新款雪纺连衣裙女中长款", "", NoLogin)]
        public void KeywordSearch(string text, string websiteReply, string expected)
        {
            // With an empty website reply, a built-in text counts the goods. A template has [昵称]
            // replaced by the sender's name and [链接外关键词] by the keyword. T恤+短裤 keeps its plus
            // sign. The last keyword is long, so it needs the Alimama login and gets NoLogin.
            MyUserSettings.User_WebsiteReply = websiteReply;
            Assert.Contains(expected, Say("wxid_zhangsan", text));
        }

        // J7: 邀请 in private counts both levels, in a room the invited ones still in the room and gone
        [Fact]
        public void Invitations()
        {
            AddMember("wxid_zhangsan", "张三");
            AddMember("wxid_lisi", "李四", super: "wxid_zhangsan", room: Room);
            AddMember("wxid_gone", "走了", super: "wxid_zhangsan", room: Room);
            AddMember("wxid_wangwu", "王五", super: "wxid_lisi");
            // Privately both levels count: lisi and gone are zhangsan's direct invitees and wangwu
            // is lisi's, giving 3 in all, 2 first-level and 1 second-level.
            string reply = Say("wxid_zhangsan", "邀请查询");
            Assert.Contains("总共邀请：3", reply);
            Assert.Contains("一级代理：2", reply);
            Assert.Contains("二级代理：1", reply);
            // In the room only the 2 direct invitees count, split by the expected text into 1 who
            // left (wxid_gone) and 1 still in. The total of all levels stays 3.
            reply = Say("wxid_zhangsan", "下级明细", Room);
            Assert.Contains("总共邀请：2\n退群人数：1\n在群人数：1\n下级总数：3", reply);
        }

        // J8: 订单查询 counts the member's orders and links the order record page
        [Fact]
        public void OrderInquiry()
        {
            AddMember("wxid_zhangsan", "张三");
            // Only the first order is both today's and this member's: the second is a day old and
            // the third belongs to lisi.
            AddOrder("1000000000001", "wxid_zhangsan", DateTime.Now);
            AddOrder("1000000000002", "wxid_zhangsan", DateTime.Now.AddDays(-1));
            AddOrder("1000000000003", "wxid_lisi", DateTime.Now);
            string reply = Say("wxid_zhangsan", "我的订单");
            Assert.Contains("今日订单：1笔", reply);
            Assert.Contains("订单明细：http", reply);
        }

        // J9: 个人信息
        [Fact]
        public void PersonalInfo()
        {
            AddMember("wxid_zhangsan", "张三", 12.5m, payee: "13800000000");
            AddOrder("1000000000001", "wxid_zhangsan", DateTime.Now);
            int mark = Mark();
            // Both replies go to the same private chat after one mark, so they are read together.
            Send("wxid_zhangsan", "余额");
            Send("wxid_zhangsan", "提现");   // right after the query the database is free for a write
            string reply = SentSince(mark, "wxid_zhangsan");
            Assert.Contains("订单总数：1笔", reply);
            Assert.Contains("可以兑换：12.5积分", reply);
            Assert.Contains("收款账号：13800000000", reply);
            Assert.Contains("已申请兑换", reply);
        }

        // J10
        [Fact]
        public void Help()
        {
            Assert.Contains("机器人助手", Say("wxid_zhangsan", "怎么用"));
        }

        // J11: the first sign-in always wins, the next one inside the interval is refused
        [Fact]
        public void SignIn()
        {
            // Signing in needs no member row beforehand and credits a random 0.01 to 0.99. The
            // reply quotes the exact amount credited.
            string reply = Say("wxid_zhangsan", "签到", Room);
            Assert.Contains("恭喜您,成功抢到一个红包", reply);
            decimal red = Integral("wxid_zhangsan");
            Assert.InRange(red, 0.01m, 0.99m);
            Assert.Contains("红包金额：" + red + "积分", reply);
            // A second try within 24 hours, under another command word, is refused, and the
            // integral stays as it was.
            Assert.Contains("每24小时一次", Say("wxid_zhangsan", "抢红包", Room));
            Assert.Equal(red, Integral("wxid_zhangsan"));
        }

        // J11: sign-in needs a count when it is tied to shopping
        [Fact]
        public void SignInTiedToShoppingNeedsCount()
        {
            MyUserSettings.User_SignAndShoping = true;
            AddMember("wxid_zhangsan", "张三");
            // When sign-in is tied to shopping, SignNum counts the sign-ins left: 0 refuses, and a
            // win spends 1, dropping it to 0.
            Assert.Contains("没有次数了", Say("wxid_zhangsan", "签到"));
            Sql("update sydarix_member set SignNum = 1 where Account = 'wxid_zhangsan'");
            Assert.Contains("恭喜您", Say("wxid_zhangsan", "签到"));
            Assert.Equal(0, Convert.ToInt32(Row("sydarix_member", "Account='wxid_zhangsan'")["SignNum"]));
        }

        // J11: the band of the n-th sign-in decides the rate (1st always; < Area1, < Area2, < Area3)
        [Theory]
        [InlineData(1, 100, 0, 0, true)]
        [InlineData(2, 0, 100, 100, false)]
        [InlineData(2, 100, 0, 0, true)]
        [InlineData(3, 100, 0, 100, false)]
        [InlineData(9, 0, 100, 0, true)]
        [InlineData(10, 0, 0, 100, true)]
        [InlineData(10, 100, 100, 0, false)]
        public void SignInBands(int nth, int rate1, int rate2, int rate3, bool wins)
        {
            // A rate of 100 always wins and 0 always loses, which pins each n-th sign-in to a band
            // under the default thresholds: the 2nd falls in band 1, the 3rd and 9th in band 2,
            // and the 10th in band 3.
            MyUserSettings.User_SignArea1Rate = rate1;
            MyUserSettings.User_SignArea2Rate = rate2;
            MyUserSettings.User_SignArea3Rate = rate3;
            AddMember("wxid_zhangsan", "张三");
            // SignCount is set to n − 1 and SignTime to a long-past time, so the interval has
            // passed and this sign-in is the n-th. It is counted whether it wins or loses.
            Sql("update sydarix_member set SignCount = " + (nth - 1) + ", SignTime = '2020-01-01 00:00:00' where Account = 'wxid_zhangsan'");
            string reply = Say("wxid_zhangsan", "签到");
            Assert.Contains(wins ? "恭喜您" : "运气不好", reply);
            Assert.Equal(nth, Convert.ToInt32(Row("sydarix_member", "Account='wxid_zhangsan'")["SignCount"]));
        }

        // J12: 登记 registers the payee once with a gift; a payee account is one member's only
        [Fact]
        public void RegisterPayee()
        {
            // Registering needs no member row beforehand and gives a random 0.01 to 0.99 gift
            // along with the name, account and type 支付宝.
            string reply = Say("wxid_zhangsan", "登记 张三 13800000000");
            Assert.Contains("登记成功", reply);
            DataRow m = Row("sydarix_member", "Account='wxid_zhangsan'");
            Assert.Equal("张三|13800000000|支付宝", m["CollectionName"] + "|" + m["CollectionAccount"] + "|" + m["CollectionType"]);
            Assert.InRange(Convert.ToDecimal(m["ResidualIntegral"]), 0.01m, 0.99m);
            // A second registration by the same member is refused, and so is the same payee
            // account from someone else.
            Assert.Contains("您已绑定了支付宝", Say("wxid_zhangsan", "登记 张三 13900000000"));
            Assert.Contains("该支付宝已经被他人绑定了", Say("wxid_lisi", "登记 李四 13800000000"));
        }

        // J13: an order number binds a free order, is refused for a bound one
        [Theory]
        [InlineData(null, 0, "绑定成功，付款：99元，商品数：2")]
        [InlineData("wxid_zhangsan", 0, "已经认领过了，目前订单状态订单付款")]
        [InlineData("wxid_lisi", 0, "该订单已经被其他用户绑定")]
        [InlineData(null, 3, "超过绑定时限，请下单后3天内及时绑定")]
        public void BindOrder(string bindid, int boundOrderDays, string expected)
        {
            // The order was placed 5 days ago. A limit of 0 puts no time bound on binding, while a
            // limit of 3 refuses it.
            MyUserSettings.User_BoundOrderDays = boundOrderDays;
            AddOrder("1000000000001", bindid, DateTime.Now.AddDays(-5));
            // Spaces around the number do not stop it being read as an order number.
            Assert.Contains(expected, Say("wxid_zhangsan", " 1000000000001 "));
            if (expected.StartsWith("绑定成功"))
            {
                Assert.Equal("wxid_zhangsan", Row("sydarix_order", "orderid='1000000000001'")["bindid"].ToString());
            }
        }

        // J13: an order number not (yet) in the orders goes to the bind queue
        [Fact]
        public void BindOrderQueue()
        {
            // A number not yet in sydarix_order is queued in sydarix_BindRecord for the asker.
            // Asking again is answered as already queued, and another member is refused.
            Assert.Contains("已为您添加到后台队列,20分钟内通知您结果", Say("wxid_zhangsan", "1000000000009"));
            Assert.Contains("该订单已经在绑定队列", Say("wxid_zhangsan", "1000000000009"));
            Assert.Contains("该订单已经被其他用户绑定", Say("wxid_lisi", "1000000000009"));
            // Ageing the record past the queue timeout lets the same number be queued again.
            Sql("update sydarix_BindRecord set AddTime = '2020-01-01 00:00:00'");
            Assert.Contains("已为您添加到后台队列", Say("wxid_zhangsan", "1000000000009"));
            // With a timeout of 0, an unknown number is answered as not existing instead of being
            // queued.
            MyUserSettings.User_BindQueueTimeOut = 0;
            Assert.Contains("不存在,请检查是否付款", Say("wxid_zhangsan", "1000000000008"));
            // Turning off order recognition takes effect only after BuildCodeList; then a bare
            // number gets no reply at all.
            MyUserSettings.User_IdentificationOrder = false;
            MainForm.BuildCodeList();
            Assert.Equal("", Say("wxid_zhangsan", "1000000000008"));
        }

        // J14, J15, J19, J20: passwords and links reach their conversion, which needs the affiliate login
        [Theory]
        [InlineData("【夏季新款雪纺连衣裙】￥TbDress101￥ 打开手机淘宝")]
        [InlineData("https://item.taobao.com/item.htm?id=560000000101")]
        [InlineData("红包口令€Dress88€")]
        [InlineData("https://item.jd.com/100012043978.html")]
        public void ConversionsNeedAffiliateLogin(string text)
        {
            // A Taobao 淘口令, a Taobao link, a € robot password and a JD link all reach conversion
            // and stop at the missing login.
            Assert.Contains(NoLogin, Say("wxid_zhangsan", text, Room));
        }

        // J14, J15, J20 with the white list on: only listed chats may convert links
        [Theory]
        [InlineData("￥TbDress101￥", "wxid_other", "已关闭连接搜索")]
        [InlineData("https://item.taobao.com/item.htm?id=560000000101", "wxid_other", "已关闭连接搜索")]
        [InlineData("https://item.jd.com/100012043978.html", "wxid_other", "已关闭连接搜索")]
        [InlineData("https://item.jd.com/100012043978.html", Room, NoLogin)]
        public void WhiteListRefusesOthers(string text, string white, string expected)
        {
            // With the white list on and only wxid_other listed, link conversions in the room are
            // refused. Listing the room lets the JD link through to the login check.
            MyUserSettings.User_OpenWhite = true;
            MyUserSettings.User_WhiteList.Add(new MyTableWhite { white_wxid = white });
            Assert.Contains(expected, Say("wxid_zhangsan", text, Room));
        }

        // J16: a video link costs integral
        [Theory]
        [InlineData(0.5, "查看失败", 0.5)]
        [InlineData(5, "查看成功", 4)]
        public void Video(double integral, string expected, double left)
        {
            // With 不缩短 the reply needs no shortener. Viewing costs 1 integral, so 5 leaves 4; 0.5
            // is too little and is kept.
            MyUserSettings.User_ShortUrlPlatform = "不缩短";
            AddMember("wxid_zhangsan", "张三", (decimal)integral);
            string reply = Say("wxid_zhangsan", "https://v.qq.com/x/cover/abc.html");
            Assert.Contains(expected, reply);
            Assert.Contains("剩余" + (decimal)left + "积分", reply);
            Assert.Equal((decimal)left, Integral("wxid_zhangsan"));
        }

        // J21: keyword auto-reply by key kind, else Tuling when its prefix is used
        [Theory]
        [InlineData("你好呀", "开头")]
        [InlineData("包邮吗", "包含")]
        [InlineData("多少钱", "结尾")]
        [InlineData("12345", "数字开头")]
        [InlineData("单号是abc123", "数字结尾")]
        [InlineData("在吗", "全文")]
        [InlineData("在吗?", "")]
        [InlineData("12", "")]
        [InlineData("#今天天气", "你说的是：今天天气")]
        public void AutoReplyAndTuling(string text, string expected)
        {
            // Private auto-replies and the Tuling fallback are both on. Keys are bracket patterns
            // with a match kind (开头 starts with, 包含 contains, 结尾 ends with), digit-count ranges
            // such as [3-5,数字], or a whole text.
            MyUserSettings.User_PrivateQAFlg = true;
            MyUserSettings.User_TLPrivateQAFlg = true;
            MainForm.ReplyContentFriendsList.AddRange(new[]
            {
                new ReplyContentInfo { Key = "[你好]开头", ReplyContent = "开头" },
                new ReplyContentInfo { Key = "[邮]包含", ReplyContent = "包含" },
                new ReplyContentInfo { Key = "[钱]结尾", ReplyContent = "结尾" },
                new ReplyContentInfo { Key = "[3-5,数字]开头", ReplyContent = "数字开头" },
                new ReplyContentInfo { Key = "[3-6,数字]结尾", ReplyContent = "数字结尾" },
                new ReplyContentInfo { Key = "在吗", ReplyContent = "全文" }
            });
            // 12345 begins with 5 digits (allowed 3 to 5), and 单号是abc123 ends with 3 (allowed 3 to
            // 6). 12 has too few digits and 在吗? does not equal the whole-text key, so both get no
            // reply. A # prefix goes to Tuling, whose expected answer repeats the text after the
            // prefix.
            Assert.Equal(expected == "" ? "" : "@张三\n" + expected, Say("wxid_zhangsan", text));
        }

        // J22: a friend request shared by a member makes the newcomer that member's downline
        [Fact]
        public void FriendRequestWithInviter()
        {
            AddMember("wxid_zhangsan", "张三");
            // A friend request of type 37 whose sourceusername is a member binds the newcomer
            // under that member, tells the member, and adds the newcomer to the friend list.
            string xml = "<msg fromusername=\"wxid_new\" encryptusername=\"v1_new\" fromnickname=\"新朋友\" alias=\"\" ticket=\"v2\" bigheadimgurl=\"\" sourceusername=\"wxid_zhangsan\" sourcenickname=\"\" scene=\"14\" />";
            int mark = Mark();
            new MyAnalysisMsgClass().AnalysisMsg(new MyWxMsgclass { type = 37, sender = "fmessage", recver = "wxid_robot", roomchat = "", src = xml });
            Assert.Contains("绑定下线成员：新朋友", SentSince(mark, "wxid_zhangsan"));
            Assert.Equal("wxid_zhangsan", Row("sydarix_member", "Account='wxid_new'")["SuperAccount"].ToString());
            Assert.Contains(MainForm.wxHelper.myFriends, f => f.wxid == "wxid_new");
        }

        // J23: system messages through the receive loop: a member's invite into a room, the robot's, a new friend
        [Theory]
        [InlineData("\"张三\"邀请\"小明\"加入了群聊", Room, "小明", "欢迎“小明”加入本群", "wxid_zhangsan")]
        [InlineData("\"路人\"邀请\"小亮\"加入了群聊", Room, "小亮", "欢迎“小亮”加入本群", "")]
        [InlineData("你邀请\"小红\"加入了群聊", Room, "小红", "欢迎“小红”加入本群", "")]
        [InlineData("你已添加了小刚，现在可以开始聊天了。", "", "小刚", "好友验证通过", "")]
        public void WelcomeAfterJoin(string src, string room, string name, string expected, string super)
        {
            // A freshly logged-in helper lets the posted system message, type 10000, travel the
            // receive loop.
            AddMember("wxid_zhangsan", "张三");
            MainForm.wxHelper = new MyWxHelper();
            Assert.True(MainForm.wxHelper.Login());
            // A room join is welcomed in the room. A new friend is welcomed privately, and the
            // expected recipient for 小刚 is wxid_xiaogang.
            string to = room == "" ? "wxid_xiaogang" : room;
            TestEnv.Post(10000, room == "" ? to : room, room, src);
            Assert.Contains(expected, TestEnv.WaitSentTo(to));
            MainForm.MyWxIsLogin = false;
            Thread.Sleep(1100);
            // The newcomer's row is found by nickname. Only an invite by the member 张三 sets
            // SuperAccount; the others read "" because a null column holds DBNull, whose ToString
            // is empty.
            Assert.Equal(super, Row("sydarix_member", "NickName='" + name + "'")["SuperAccount"].ToString());
        }

        // J24: black list silences a member or a whole room
        [Theory]
        [InlineData("wxid_zhangsan", "")]
        [InlineData(Room, Room)]
        [InlineData("wxid_zhangsan", Room)]
        public void BlackListSilences(string black, string room)
        {
            // Blacklisting the member or the room silences the message entirely, so not even a
            // member row is created. Another member's private help still works.
            MyUserSettings.User_OpenBlack = true;
            MyUserSettings.User_BlackList.Add(new MyTableBlack { black_wxid = black });
            Assert.Equal("", Say("wxid_zhangsan", "帮助", room));
            Assert.Null(Row("sydarix_member", "Account='wxid_zhangsan'"));
            Assert.Contains("机器人助手", Say("wxid_lisi", "帮助"));
        }

        // Rules: commands and their parameters, spaces forgiven where the pattern has none
        [Theory]
        [InlineData(" 提现 ", "code1", "")]
        [InlineData("查 连衣裙 ", "code2", "连衣裙")]
        [InlineData("s   shoes", "code2", "shoes")]
        [InlineData("查连衣裙", "", "")]
        [InlineData("订单 查询", "code4", "")]
        [InlineData("登记 张三 13800000000", "code8", "张三,13800000000")]
        [InlineData("登记张三13800000000", "", "")]
        [InlineData("1234567890", "", "")]
        [InlineData("12345678901234567890", "code9", "12345678901234567890")]
        [InlineData("￥TbDress101￥", "code10", "￥TbDress101￥")]
        [InlineData("https://v.qq.com/x/1.html", "code12", "https://v.qq.com/x/1.html")]
        [InlineData("通过提现 7", "code13", "7")]
        [InlineData("拒绝提现7", "code14", "7")]
        [InlineData("拒绝提现七", "", "")]
        [InlineData("€abc€", "code15", "€abc€")]
        public void CommandParams(string text, string code, string parameters)
        {
            // GetCommandParams is private, so it is called by reflection, and args[1] receives its
            // out list. Where the pattern has a space it is needed: 查连衣裙 and 登记张三13800000000 give
            // no command. Extra spaces are fine. A 10-digit number is not an order number but 20
            // digits is, and a withdrawal number must be written in digits.
            MyUserSettings.User_AdminWxid = "wxid_admin";
            object[] args = { text, null };
            MethodInfo m = typeof(MyAnalysisMsgClass).GetMethod("GetCommandParams", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(code, (string)m.Invoke(new MyAnalysisMsgClass(), args));
            Assert.Equal(parameters, string.Join(",", (List<string>)args[1]));
        }

        // Rules: money <-> integral at the global rate (with unit magnitude) or a member's own rate
        [Theory]
        [InlineData(1.239, -1, 1, 1, 1.239, 1.23)]
        [InlineData(1.239, -1, 100, 10, 123.9, 0.01)]
        [InlineData(1.239, 100, 1, 1, 123.9, 0.01)]
        [InlineData(1.239, 10, 1, 1, 12.3, 0.12)]
        [InlineData(1.239, 5, 1, 1, 6.195, 0.24)]
        public void MoneyAndIntegral(double money, int rate, int globalRate, int magnitude, double integral, double moneyOfInput)
        {
            // A rate of −1 means the global rate: 1.239 gives 1.239 integral and 1.23 yuan at 1,
            // and 123.9 and 0.01 at 100. A member rate overrides it: at 5, 1.239 gives 6.195
            // integral, and 1.239 / 5 = 0.2478 gives 0.24, so iTOm cuts to cents rather than
            // rounding.
            MyUserSettings.User_IntegralRate = globalRate;
            MyUserSettings.User_IntegralUnitMagnitude = magnitude;
            Assert.Equal((decimal)integral, MyConvertClass.mTOi((decimal)money, rate));
            Assert.Equal((decimal)moneyOfInput, MyConvertClass.iTOm((decimal)money, rate));
        }

        // J3: settings kept in config\settings.json, loaded when the main window opens; the commands follow them
        [Fact]
        public void SettingsRoundTrip()
        {
            try
            {
                // One setting of each kind is changed: a scalar, a command word list, the black
                // list, groups, group auto-replies and the account.
                MyUserSettings.User_AdminWxid = "wxid_admin";
                MyUserSettings.User_Cmd_Bangzhu = "求助|说明";
                MyUserSettings.User_BlackList.Add(new MyTableBlack { black_wxid = "wxid_bad" });
                MyUserSettings.User_Groups.Add(new Group.Result2 { GroupName = "一群|" + Room, GroupPid = "mm_1_2_3" });
                MainForm.ReplyContentGroupList.Add(new ReplyContentInfo { Key = "[你好]开头", ReplyContent = "你好" });
                MyUserSettings.User_Account = "licensed";
                Assert.True(MySettingsFile.Save());
                // Right after Save, 说明 is already a code6 word in the command table.
                Assert.Contains(MainForm.codeList, c => c.Name == "code6" && c.Value == "说明");

                // Memory is then reset to defaults with empty lists and a different account. 帮助 is
                // answered again, so the saved words are not active until loaded.
                MySettingsInit.InitSet();
                MyUserSettings.User_BlackList.Clear();
                MyUserSettings.User_Groups.Clear();
                MainForm.ReplyContentGroupList.Clear();
                MyUserSettings.User_Account = "other";
                MainForm.BuildCodeList();
                Assert.Contains("机器人助手", Say("wxid_zhangsan", "帮助"));

                // Opening a main window loads the file, bringing back the admin, black list,
                // groups and replies. User_Account keeps the in-memory other, and the command
                // words follow the file, so 帮助 gets no reply and 说明 answers.
                using (new MainForm())
                {
                }
                Assert.Equal("wxid_admin", MyUserSettings.User_AdminWxid);
                Assert.Equal("wxid_bad", MyUserSettings.User_BlackList.Single().black_wxid);
                Assert.Equal("mm_1_2_3", MyUserSettings.User_Groups.Single().GroupPid);
                Assert.Equal("你好", MainForm.ReplyContentGroupList.Single().ReplyContent);
                Assert.Equal("other", MyUserSettings.User_Account);
                Assert.Equal("", Say("wxid_zhangsan", "帮助"));
                Assert.Contains("机器人助手", Say("wxid_zhangsan", "说明"));
            }
            finally
            {
                // The file and the global groups and account are cleared even when an assertion
                // fails, since other tests read them.
                File.Delete(MySettingsFile.FilePath);
                MyUserSettings.User_Groups.Clear();
                MyUserSettings.User_Account = "";
            }
        }
    }
}
