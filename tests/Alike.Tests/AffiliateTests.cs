/*
 * These xUnit tests drive the affiliate paths end to end: Alimama and JD logins from cookies;
 * keyword, link, 淘口令 and robot-password conversion; JD short links; and coupon lookups. Each is
 * checked by the exact reply text the robot sends. Every test starts from a fresh database and
 * chat log with default settings. The logged-in accounts a test needs are built by AliAccount or
 * inline and placed in MainForm's static fields. Because those fields are global, the field
 * initializers save them and Dispose puts them back. Replies are matched on exact rebate figures,
 * so any change to the bands, deductions or rounding shows up here.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// Affiliate logins and goods conversion (J25, J27; J6, J14, J15, J19, J20; J34; J35's platform switch)
    /// against stubs/affiliate.py, whose data is stubs/data/goods.json and orders.json.
    /// Rebates with the default settings: commission = round(券后价 × rate / 100, 2); its band (≤5: 70, ≤10: 60,
    /// ≤50: 55) × (100 − 10 − 5)% of it, floored to cents; 1 积分 per yuan.
    /// </summary>
    public class AffiliateTests : IDisposable
    {
        private const string Sender = "wxid_zhangsan";
        private const string Name = "张三";
        private const string Room = "1234567@chatroom";
        // orders.json: Alimama member 123456789, site 20000001, first adzone 30000001; JD union 1000123456, default position 300001
        private const string Pid = "mm_123456789_20000001_30000001";
        /// <summary>
        /// JdLoginSetsNickUnionIdAndDefaultPid expects a JD login to produce exactly this value,
        /// built from union 1000123456 and position 300001.
        /// </summary>
        private const string JdPid = "1000123456_0_300001";

        /// <summary>
        /// xUnit creates a new instance for each test, so these initializers hold the accounts as
        /// they were before that test; Dispose writes them back.
        /// </summary>
        private readonly MyAliInfoClass savedAli1 = MainForm.AliUser1, savedAli2 = MainForm.AliUser2;
        private readonly MyJdInfoClass savedJd = MainForm.JdUser;

        public AffiliateTests()
        {
            // The expected rebates below assume the default settings that InitSet restores after
            // the database and the sent log are emptied.
            TestEnv.FreshDb();
            TestEnv.ResetChat();
            // Clears the failure switch that
            // JdLinkRepliesTemplate27WithShortLinkSwitchingPlatforms sets, so a failing shortener
            // does not carry over into other tests; Dispose clears it again.
            TestEnv.Control("fail", "");
            MySettingsInit.InitSet();
        }

        public void Dispose()
        {
            TestEnv.Control("fail", "");
            MainForm.AliUser1 = savedAli1;
            MainForm.AliUser2 = savedAli2;
            MainForm.JdUser = savedJd;
        }

        /// <summary>The account as the login leaves it (the test plays the browser; no order sync).</summary>
        private static MyAliInfoClass AliAccount()
        {
            // The login state and cookie are set by hand, and CheckLogin must accept this cookie
            // before the account is used; a conversion with an account that is not logged in
            // answers 系统未登陆 instead of a rebate.
            var user = new MyAliInfoClass { MemberID = "123456789", AliNic = "测试淘客", defaultPid = Pid, AliIsLogin = true };
            user.AliCookie.CookieStr = "_tb_token_=tok1; unb=2200000001";
            Assert.True(MyTBAPIClass.CheckLogin(user));
            return user;
        }

        /// <summary>The URL the 淘口令 in a reply stands for (asked of the stand-in's decoder).</summary>
        private static string TklTarget(string reply)
        {
            // The reply shows the 淘口令 between 《 marks. The 5 to 20 letters or digits inside are
            // rewrapped in ￥, the form MyQueryPassword.get decodes, as with ￥TbEarbud102￥ below.
            Match m = Regex.Match(reply, "《([A-Za-z0-9]{5,20})《");
            Assert.True(m.Success, reply);
            return MyQueryPassword.get("￥" + m.Groups[1].Value + "￥");
        }

        private static string Resolve(string shortUrl)
        {
            var req = (HttpWebRequest)WebRequest.Create(shortUrl);
            // Redirects are off, so the short link's own Location header is read instead of the
            // request being followed to the target.
            req.AllowAutoRedirect = false;
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                return res.Headers["Location"];
            }
        }

        [Theory]
        [InlineData("查 夏季新款雪纺连衣裙", "★ 领券后：89元\n★ 预计返：14.56 积分")]
        [InlineData("看看这个 https://item.taobao.com/item.htm?id=560000000104", "★下单获得：【8.06】积分。")]
        [InlineData("看看这个 https://item.taobao.com/item.htm?id=560000000104 更多好物在 www.example.com", "★下单获得：【8.06】积分。")]
        [InlineData("【无线蓝牙耳机】￥TbEarbud102￥ 复制这条信息打开手机淘宝", "★下单获得：【9.67】积分。")]
        [InlineData("€Dress88€", "★下单获得：【14.56】积分。")]
        [InlineData("https://item.jd.com/100012345601.html", "★下单获得：【2.81】积分。")]
        public void PostedMessagesReachTheConvertersWhenLoggedIn(string text, string expected)
        {
            // as the robot joins them: the message through AnalysisMsg, the accounts as their logins leave them
            MainForm.AliUser1 = AliAccount();
            // The JD account is logged in by hand like the Alimama one. BuildCodeList rebuilds the
            // command table that AnalysisMsg matches messages against.
            MainForm.JdUser = new MyJdInfoClass { JdIsLogin = true, defaultPid = JdPid };
            MainForm.JdUser.JdCookie.CookieStr = "thor=T1";
            MainForm.BuildCodeList();

            // An empty roomchat makes this a private message, so the reply is looked for under the
            // sender.
            new MyAnalysisMsgClass().AnalysisMsg(new MyWxMsgclass { type = 1, sender = Sender, recver = "wxid_robot", roomchat = "", src = text });

            // Polls every 200 ms for up to 10 s; the final Assert.Contains then reports what was
            // actually sent. Expected figures: keyword 14.56; link to goods 104 gives 8.06, also
            // with extra text and a second address after it; the 淘口令 of goods 102 gives 9.67; the
            // robot password 14.56; the JD sku 2.81. The traces are in the tests below.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!TestEnv.SentTextTo(Sender).Contains(expected) && DateTime.Now < end)
            {
                Thread.Sleep(200);
            }
            Assert.Contains(expected, TestEnv.SentTextTo(Sender));
        }

        [Fact]
        public void KeywordFindsCouponGoodsWithTheHigherInsideCoupon()
        {
            // Room is passed as the chat, so the reply goes to the room.
            new CouponGoods().getCouponGoods(Sender, Name, Room, "连衣裙", AliAccount(), Pid);

            // goods 101: 129 yuan, inside coupon 40 beats the public 30 -> 89; campaign 35% beats 20.5%;
            // 89 × 35% = 31.15 -> 55% band -> 14.56
            string reply = TestEnv.WaitSentTo(Room);
            // The rebate is floored: 31.15 × 55% = 17.1325, then × 85% = 14.5626…, which gives
            // 14.56.
            Assert.Contains("【夏季新款雪纺连衣裙女中长款】\n★原价格：129元\n★ 内部券：40元\n★ 领券后：89元\n★ 预计返：14.56 积分", reply);
            // a1010… is the 30-yuan public coupon that the coupon lookups return, so b1010… in the
            // target shows that the inside 40-yuan coupon won.
            string target = TklTarget(reply);
            Assert.Contains("id=560000000101", target);
            Assert.Contains("activityId=b1010000000000000000000000000001", target);
        }

        [Fact]
        public void LinkWithoutCouponJoinsTheHigherCampaign()
        {
            // An empty chat makes the reply private. The text around the URL must not stop
            // getGoodsForUrl from finding the goods.
            new CouponGoods().getGoodsForUrl(Sender, Name, "", "看看这个 https://item.taobao.com/item.htm?id=560000000104", AliAccount(), Pid);

            // goods 104: 69 yuan, no coupon; campaign 25% beats 12% -> 17.25 -> 55% band -> 8.06
            string reply = TestEnv.WaitSentTo(Sender);
            // 17.25 × 55% = 9.4875, then × 85% = 8.064375, which gives 8.06. Under default
            // settings the short link comes from t.cn.
            Assert.Contains("★商品价格：69\n★优惠券【0】元\n★券后价格：69元\n★下单获得：【8.06】积分。\n请通过连接http://t.cn/", reply);
            string target = TklTarget(reply);
            Assert.Contains("id=560000000104", target);
            // With no coupon the link still carries the account's pid, so the sale is tied to
            // adzone 30000001.
            Assert.Contains("pid=" + Pid, target);
        }

        [Fact]
        public void GoodsPageKeepsTheTitleAndTheLinkWhole()
        {
            // as getGoodsHigh posts it: a title with a plus sign, a coupon link with its own parameters
            string link = "https://uland.taobao.com/coupon/edetail?activityId=a1030000000000000000000000000003&itemId=560000000103&pid=" + Pid;
            // The title holds a + and the link holds & and = of its own. In a query string a +
            // reads as a space and an & splits the string, so GetGoodsUrl must encode both for
            // them to survive.
            string url = MyConvertClass.GetGoodsUrl(Sender, "560000000103", "《TbTshirt103《", link, "http://img.alicdn.com/imgextra/i3/560000000103.jpg", "纯棉短袖T恤+短裤男宽松套装");

            // The page is read as UTF-8 so the Chinese title compares equal. The link must appear
            // HTML-encoded, with its & as &amp;.
            string page = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(url);
            Assert.Contains("<h3>纯棉短袖T恤+短裤男宽松套装</h3><p>" + WebUtility.HtmlEncode(link) + "</p>", page);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PasswordIsDecodedThenConvertedAsALink(bool channel1)
        {
            // as code10 does: decode on one channel, then convert the URL
            Func<string, string> decode = tkl => channel1 ? MyQueryPassword.getChannel1(tkl, true) : MyQueryPassword.get(tkl);
            Assert.Equal("", decode("￥Unknown0000￥"));
            // findTkl first pulls ￥TbEarbud102￥ out of the surrounding share text.
            string realurl = decode(MyConvertClass.findTkl("【无线蓝牙耳机】￥TbEarbud102￥ 复制这条信息打开手机淘宝"));
            Assert.Equal("https://item.taobao.com/item.htm?id=560000000102", realurl);

            // The decoded URL takes the same getGoodsForUrl path as a pasted link.
            new CouponGoods().getGoodsForUrl(Sender, Name, "", realurl, AliAccount(), Pid);

            // goods 102: 89 yuan, coupon 20 -> 69; 30% -> 20.7 -> 55% band -> 9.67
            string reply = TestEnv.WaitSentTo(Sender);
            // 20.7 × 55% × 85% = 9.677…, so 9.67 shows the rebate is floored to cents, not rounded
            // to 9.68.
            Assert.StartsWith("☆☆查询成功☆☆\n@张三\n【无线蓝牙耳机双耳入耳式运动】\n★商品价格：89\n★优惠券【20】元\n★券后价格：69元\n★下单获得：【9.67】积分。", reply);
            Assert.Contains("activityId=a1020000000000000000000000000002", TklTarget(reply));
        }

        [Theory]
        [InlineData("€Dress88€", "★商品价格：129\n★优惠券【40】元\n★券后价格：89元\n★下单获得：【14.56】积分。")]
        [InlineData("€Unknown1€", "不能识别该机器人口令")]
        public void RobotPasswordUsesTheInsideCoupon(string jqm, string expected)
        {
            // A known € code gets the goods with the 40-yuan inside coupon; an unknown one gets
            // the refusal text instead.
            new CouponGoods().getGoodsForJqm(Sender, Name, Room, jqm, AliAccount(), Pid);

            Assert.Contains(expected, TestEnv.WaitSentTo(Room));
        }

        [Theory]
        [InlineData("", false, "http://t.cn/")]
        [InlineData("t.cn", true, "http://rrd.me/")]
        [InlineData("t.cn", false, "https://union-click.jd.com/")]
        public void JdLinkRepliesTemplate27WithShortLinkSwitchingPlatforms(string failing, bool autoChange, string linkStart)
        {
            MainForm.JdUser = new MyJdInfoClass { JdIsLogin = true, defaultPid = JdPid };
            MainForm.JdUser.JdCookie.CookieStr = "thor=T1";
            // failing names the shortener to break. With it empty the reply keeps t.cn. With t.cn
            // failing and User_AutoChangePlat on, it switches to rrd.me. With the switch off, it
            // falls back to the long union-click link.
            TestEnv.Control("fail", failing);
            MyUserSettings.User_AutoChangePlat = autoChange;

            // The sku link itself is the query, and the reply goes to the room.
            new MyJdCouponGoods().getCouponGoods(Sender, Name, Room, "https://item.jd.com/100012345601.html", JdPid);

            // sku 100012345601: 79 yuan, coupon 10 (from 79) -> 69; 8% -> 5.52 -> 60% band -> 2.81
            string reply = TestEnv.WaitSentTo(Room);
            Assert.Contains("@张三\n【小米充电宝10000mAh移动电源】\n★商品价格：79\n★优惠券【10】元\n★券后价格：69元\n★下单获得：【2.81】积分。", reply);
            // The link is whatever non-space text sits between 请通过连接 and 领券下单.
            string link = Regex.Match(reply, "请通过连接(\\S+)领券下单").Groups[1].Value;
            Assert.StartsWith(linkStart, link);
            // A short link is resolved through one redirect, while a long one is already the
            // target. Either way it must be a union-click link for union 1000123456 whose encoded
            // query holds key=c601.
            string target = link.StartsWith("https://union-click.jd.com/") ? link : Resolve(link);
            Assert.StartsWith("https://union-click.jd.com/jdc?e=1000123456", target);
            Assert.Contains("key%3Dc601", target);
        }

        [Theory]
        [InlineData("keyword", "积木")]
        [InlineData("link", "https://item.taobao.com/item.htm?id=560000000105")]
        [InlineData("jd", "https://item.jd.com/100099999999.html")]
        public void GoodsNotPromotedRepliesTemplate20(string kind, string text)
        {
            MainForm.JdUser = new MyJdInfoClass { JdIsLogin = true, defaultPid = JdPid };
            MainForm.JdUser.JdCookie.CookieStr = "thor=T1";
            // Each branch asks about goods that have no promotion: a keyword, Taobao goods 105 and
            // a JD sku. All three must give the same one-line refusal, trailing newline included.
            if (kind == "keyword")
            {
                new CouponGoods().getCouponGoods(Sender, Name, Room, text, AliAccount(), Pid);
            }
            else if (kind == "link")
            {
                new CouponGoods().getGoodsForUrl(Sender, Name, Room, text, AliAccount(), Pid);
            }
            else
            {
                new MyJdCouponGoods().getCouponGoods(Sender, Name, Room, text, JdPid);
            }

            Assert.Equal("@张三,该宝贝没有优惠策略\n", TestEnv.WaitSentTo(Room));
        }

        [Fact]
        public void AlimamaLoginSetsAccountAdzonesPidAndHighApiToken()
        {
            MainForm.AliUser2 = new MyAliInfoClass();
            try
            {
                // Slot 2 fills MainForm.AliUser2. LoginsRefusedWithoutTheSessionCookie shows that
                // a cookie without _tb_token_ is refused.
                Assert.True(MyAliLogin.LoginWithCookie(2, "_tb_token_=tok2; unb=2200000001; cookie2=c2"));

                MyAliInfoClass user = MainForm.AliUser2;
                Assert.True(user.AliIsLogin);
                Assert.Equal("123456789", user.MemberID);
                Assert.Equal("测试淘客", user.AliNic);
                Assert.Equal("tok2", user.AliCookie.GetCookieValue("_tb_token_"));
                Assert.NotEmpty(user.AliGuid);
                // The account's one guide, site 20000001, holds two adzones. The second gives pid
                // …_30000002, while the default pid is the first adzone's.
                UserGuide guide = Assert.Single(user.UserGuides);
                Assert.Equal("20000001", guide.GuideID);
                Assert.Equal("微信导购", guide.Name);
                Assert.Equal(new[] { "微信群1", "微信群2" }, guide.Adzones.ConvertAll(a => a.Name).ToArray());
                Assert.Equal("mm_123456789_20000001_30000002", guide.Adzones[1].Pid);
                Assert.Equal(Pid, user.defaultPid);
                // The high-API token arrives after LoginWithCookie returns, so the test waits up
                // to 40 × 100 ms = 4 s.
                for (int i = 0; i < 40 && !user.HighAPIIsLogin; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.True(user.HighAPIIsLogin);
                Assert.NotEmpty(user.HighAPIToken);
            }
            finally
            {
                // the second account's sync waits 5 s before its first run and ends on this
                MainForm.AliUser2.AliIsLogin = false;
            }
        }

        [Fact]
        public void JdLoginSetsNickUnionIdAndDefaultPid()
        {
            MainForm.JdUser = new MyJdInfoClass();
            try
            {
                // The pin cookie becomes unick, while unionId and the default position yield
                // exactly JdPid.
                Assert.True(MyJdLogin.LoginWithCookie("thor=T2; pin=jd_test_union"));

                Assert.True(MainForm.JdUser.JdIsLogin);
                Assert.Equal("jd_test_union", MainForm.JdUser.unick);
                Assert.Equal("1000123456", MainForm.JdUser.unionId);
                Assert.Equal(JdPid, MainForm.JdUser.defaultPid);
            }
            finally
            {
                // the JD sync started by the login ends on this
                MainForm.JdUser.JdIsLogin = false;
            }
        }

        [Fact]
        public void LoginsRefusedWithoutTheSessionCookie()
        {
            MainForm.AliUser2 = new MyAliInfoClass();
            MainForm.JdUser = new MyJdInfoClass();

            // An Alimama cookie without _tb_token_ and a JD cookie without thor are both refused,
            // and neither account is marked as logged in.
            Assert.False(MyAliLogin.LoginWithCookie(2, "cookie2=c2"));
            Assert.False(MyJdLogin.LoginWithCookie("pin=jd_test_union"));

            Assert.False(MainForm.AliUser2.AliIsLogin);
            Assert.False(MainForm.JdUser.JdIsLogin);
        }

        [Theory]
        [InlineData("DTK", "560000000101", 0, "a1010000000000000000000000000001", 30)]
        [InlineData("DTK", "560000000101", 50, "", 50)]
        [InlineData("DTK", "560000000104", 0, "", 0)]
        [InlineData("HDK", "560000000101", 10, "a1010000000000000000000000000001", 30)]
        [InlineData("HDK", "560000000101", 30, "", 30)]
        [InlineData("QTK", "560000000101", 0, "a1010000000000000000000000000001", 30)]
        [InlineData("QTK", "560000000104", 5, "", 5)]
        public void CouponLookUpKeepsTheHigherCoupon(string service, string goodsId, int before, string key, int after)
        {
            // The coupon is passed by ref. A lookup returns a key and raises the amount only when
            // it finds a larger coupon; otherwise the key is empty and the amount is unchanged.
            // For example, HDK on goods 101 from 10 gives a1010… and 30, but from 30 it gives ""
            // and 30 stays. Goods 104 has no coupon, so 0 stays 0.
            decimal coupon = before;
            string got = service == "DTK" ? MyClassDTK.getCouponForGoodsID(goodsId, ref coupon)
                : service == "HDK" ? MyClassHDK.getCouponForGoodsID(goodsId, ref coupon)
                : MyClassQTK.getCouponForGoodsID(goodsId, ref coupon);

            Assert.Equal(key, got);
            Assert.Equal(after, coupon);
        }
    }
}
