/*
 * Routes each incoming chat message to a handler and replies through MainForm.wxHelper.SendMsg.
 * AnalysisMsg first logs and drops messages from blacklisted senders or rooms. It then picks a
 * path by message type: GetCommandParams parses a command and CallWX runs it, CheckReplyContent
 * answers with keyword or MyClassTuLing replies, CheckVerifyMsg handles friend requests, and
 * CheckContent handles friend and group-join notices. Members, orders and withdrawals live in
 * tables reached through MySQLiteHelper, and newMember creates or refreshes a member row before
 * any command body runs. Replies go to the room for group messages and to the sender otherwise,
 * using MyUserSettings prompt templates whose bracketed placeholders are filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading;
using System.Web;

namespace SYDARIX
{
    /// <summary>
    /// 分析收到的消息
    /// </summary>
    class MyAnalysisMsgClass
    {
        /// <summary>
        /// Static, so it is shared by every instance of this class. code1 withdrawals from
        /// concurrent callers therefore run one at a time through withdraw, which reads the
        /// balance, computes the frozen amount and writes both back.
        /// </summary>
        private static object objLock = new object();

        /// <summary>
        /// Entry point for one message. The blacklist check comes first and still logs the message
        /// before returning, so blocked chats appear in the log but get no reply and no member
        /// record.
        /// </summary>
        public void AnalysisMsg(MyWxMsgclass wxMsg)
        {
            if (MyUserSettings.User_OpenBlack)
            {
                // A match on either the room ID (checked only when roomchat is set) or the sender
                // ID is enough to block the message. Message types other than the four handled
                // below are ignored without logging.
                if ((!string.IsNullOrEmpty(wxMsg.roomchat) && MyUserSettings.User_BlackList.Exists(c => c.black_wxid.Equals(wxMsg.roomchat))) || MyUserSettings.User_BlackList.Exists(c => c.black_wxid.Equals(wxMsg.sender)))
                {
                    string name = MyConvertClass.getName(wxMsg.sender, wxMsg.roomchat);
                    DisTxtLog(wxMsg.sender, name, wxMsg.recver, wxMsg.roomchat, wxMsg.src);
                    return;
                }
            }
            // For these types the raw src is logged first. GetCommandParams may then rewrite
            // content to the trimmed or space-free form that matched a command pattern, and that
            // rewritten text is what CallWX receives as src.
            if (wxMsg.type == 1 || wxMsg.type == 49)
            {
                //文字消息
                string name = MyConvertClass.getName(wxMsg.sender, wxMsg.roomchat);
                DisTxtLog(wxMsg.sender, name, wxMsg.recver, wxMsg.roomchat, wxMsg.src);

                List<string> paramsList = new List<string>();
                string content = wxMsg.src;
                //先取命令
                string code = GetCommandParams(ref content, out paramsList);

                // An empty code means neither a configured command template nor any built-in
                // detector matched, so the trimmed text is treated as a question for the
                // auto-reply path.
                if (string.IsNullOrEmpty(code))
                {
                    CheckReplyContent(content.Trim(), wxMsg.sender, name, wxMsg.roomchat);
                }
                else
                {
                    CallWX(code, wxMsg.sender, name, wxMsg.recver, wxMsg.roomchat, content, paramsList);
                }
            }
            else if (wxMsg.type == 37)
            {
                //邀请验证
                CheckVerifyMsg(wxMsg.sender, wxMsg.src);
            }
            else if (wxMsg.type == 10000)
            {
                //系统消息
                CheckContent(wxMsg.sender, wxMsg.roomchat, wxMsg.src);
            }
        }

        /// <summary>
        /// 检查自动回复内容
        /// </summary>
        private void CheckReplyContent(string content, string sender, string name, string roomchat)
        {
            // replyFlg and tlFlg are worked out independently. Each requires the chat kind
            // (private when roomchat is empty, group otherwise) to be switched on for that
            // responder, and the message to begin with that responder's trigger prefix unless the
            // prefix is empty. Example: User_QAResponse "问", group replies on, group message
            // "问价格": replyFlg is true and the keyword match below runs on "价格".
            bool replyFlg = (string.IsNullOrEmpty(roomchat) && MyUserSettings.User_PrivateQAFlg || !string.IsNullOrEmpty(roomchat) && MyUserSettings.User_GroupQAFlg) && (string.IsNullOrEmpty(MyUserSettings.User_QAResponse) || content.StartsWith(MyUserSettings.User_QAResponse));
            bool tlFlg = (string.IsNullOrEmpty(roomchat) && MyUserSettings.User_TLPrivateQAFlg || !string.IsNullOrEmpty(roomchat) && MyUserSettings.User_TLGroupQAFlg) && (string.IsNullOrEmpty(MyUserSettings.User_TLQAResponse) || content.StartsWith(MyUserSettings.User_TLQAResponse));
            string replyContent = string.Empty;

            if (replyFlg)
            {
                List<ReplyContentInfo> contentlist = new List<ReplyContentInfo>();

                if (string.IsNullOrEmpty(roomchat))
                {
                    contentlist = MainForm.ReplyContentFriendsList;
                }
                else
                {
                    contentlist = MainForm.ReplyContentGroupList;
                }

                // Entries are tried in list order and the first whose key matches wins, so a
                // broader key earlier in the list hides later ones. The trigger prefix is cut off
                // by its length before matching, and the reply starts with an @mention of the
                // sender's name on its own line.
                foreach (ReplyContentInfo replyPair in contentlist)
                {
                    if (ContentContains(replyPair.Key, content.Substring(MyUserSettings.User_QAResponse.Length)))
                    {
                        replyContent = "@" + name + "\n" + replyPair.ReplyContent;

                        break;
                    }
                }
            }
            // The MyClassTuLing reply is a fallback, tried only when no keyword entry produced
            // text. Its own prefix is removed the same way, and a returned URL, if there is one,
            // goes on a separate line after the reply text.
            if (string.IsNullOrEmpty(replyContent) && tlFlg)
            {
                //调用图灵
                string turingKey = string.Empty, turingReply = string.Empty, turingUrl = string.Empty;

                if (MyClassTuLing.getTLChat(content.Substring(MyUserSettings.User_TLQAResponse.Length), sender, out turingKey, out turingReply, out turingUrl))
                {
                    replyContent = "@" + name + "\n" + turingReply + (string.IsNullOrEmpty(turingUrl) ? "" : "\n" + turingUrl);
                }
            }

            // The target is the room for group messages and the sender for private ones, the same
            // rule used throughout this class. Windows line breaks become single newlines before
            // sending.
            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, replyContent.Replace("\r\n", "\n"));
        }

        /// <summary>
        /// 检查内容包含关系
        /// </summary>
        private bool ContentContains(string key, string content)
        {
            // The key's suffix picks the rule: 开头 means starts-with, 包含 means contains, 结尾 means
            // ends-with, and any other key must equal the content exactly. The keyword is the
            // first [...] in the key. If that text ends in 数字 (contains it, for 结尾) and has a
            // comma, it is read as a digit-count range instead. Example: key "[5-8,数字]开头" builds
            // ^\d{5,8}, so "123456abc" matches on "123456". A key without brackets returns false.
            bool ret = false;

            string keyword = string.Empty;
            Match match = null;

            if (key.EndsWith("开头"))
            {
                match = Regex.Match(key, @"\[(.*?)\]");
                if (match == null || !match.Success)
                {
                    return ret;
                }
                keyword = match.Value;
                if (string.IsNullOrEmpty(keyword))
                {
                    return ret;
                }
                // Strips the surrounding brackets, so "[abc]" becomes "abc". An empty pair "[]"
                // leaves an empty keyword and the rule fails.
                keyword = keyword.Substring(1, keyword.Length - 2);
                if (string.IsNullOrEmpty(keyword))
                {
                    return ret;
                }

                if (keyword.EndsWith("数字") && keyword.Contains(","))
                {
                    // Only the first n-m pair of one- or two-digit numbers is used. The dash
                    // becomes a comma to form a regex quantifier, so "5-8" turns into \d{5,8},
                    // anchored here at the start of the content.
                    match = Regex.Match(keyword, @"\d{1,2}-\d{1,2}");
                    if (match == null || !match.Success)
                    {
                        return ret;
                    }
                    keyword = match.Value;
                    match = Regex.Match(content, @"^\d{" + keyword.Replace("-", ",") + "}");
                    if (match == null || !match.Success)
                    {
                        return ret;
                    }
                    keyword = match.Value;
                    ret = !string.IsNullOrEmpty(keyword);
                }
                else
                {
                    ret = content.StartsWith(keyword);
                }
                return ret;
            }
            if (key.EndsWith("包含"))
            {
                match = Regex.Match(key, @"\[(.*?)\]");
                if (match == null || !match.Success)
                {
                    return ret;
                }
                keyword = match.Value;
                keyword = keyword.Substring(1, keyword.Length - 2);
                if (string.IsNullOrEmpty(keyword))
                {
                    return ret;
                }
                // For 包含 the digit range is searched anywhere. Key "[3-4,数字]包含" builds \d{3,4},
                // and "code 1234 ok" matches on "1234".
                if (keyword.EndsWith("数字") && keyword.Contains(","))
                {
                    keyword = Regex.Match(keyword, @"\d{1,2}-\d{1,2}").Value;
                    keyword = Regex.Match(content, @"\d{" + keyword.Replace("-", ",") + "}").Value;
                    ret = !string.IsNullOrEmpty(keyword);
                }
                else
                {
                    // Plain contains is ordinal and case-sensitive on the bracket text, so
                    // "[abc]包含" does not match "ABC".
                    ret = content.Contains(keyword);
                }
                return ret;
            }
            if (key.EndsWith("结尾"))
            {
                match = Regex.Match(key, @"\[(.*?)\]");
                if (match == null || !match.Success)
                {
                    return ret;
                }
                keyword = match.Value;

                // Unlike the other two rules, this test runs on the bracketed text before the
                // brackets are stripped. In the digit case the pattern is anchored at the end with
                // $, and the digits it finds become the keyword. The EndsWith test below is then
                // repeated on digits the regex already found at the end.
                if (keyword.Contains("数字") && keyword.Contains(","))
                {
                    keyword = Regex.Match(keyword, @"\d{1,2}-\d{1,2}").Value;
                    keyword = Regex.Match(content, @"\d{" + keyword.Replace("-", ",") + "}$").Value;
                    ret = !string.IsNullOrEmpty(keyword);
                }
                else
                {
                    keyword = keyword.Substring(1, keyword.Length - 2);
                }

                if (string.IsNullOrEmpty(keyword))
                {
                    return ret;
                }

                ret = content.EndsWith(keyword);
                return ret;
            }
            // Keys without a recognised suffix are compared whole, case-sensitively.
            if (key == content)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 收到的消息在日志里显示
        /// </summary>
        /// <param name="name">消息发送人名字</param>
        /// <param name="roomchat">消息发送群ID</param>
        /// <param name="src">消息内容</param>

        private void DisTxtLog(string sender, string name, string recver, string roomchat, string src)
        {
            // Log lines carry a local timestamp and have line breaks removed, so one message stays
            // on one log line. Group messages also show the room name from the cached room list.
            if (string.IsNullOrEmpty(roomchat))
            {
                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]---[微信]=>" + name + "[" + sender + "] 说：" + src.Replace("\r\n", "").Replace("\n", ""));
            }
            else
            {
                string roomname = string.Empty;
                // Find returns null for a room missing from myRoomChatlist, and reading roomname
                // from it throws. The catch turns that into an empty room name, so an unknown room
                // is still logged.
                try
                {
                    roomname = MainForm.wxHelper.myRoomChatlist.Find(c => c.roomID.Equals(roomchat)).roomname;
                }
                catch { roomname = ""; }

                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]---[微信]=>" + name + "[" + sender + "]在群" + roomname + "[" + roomchat + "]里 说：" + src.Replace("\r\n", "").Replace("\n", ""));
            }
        }

        /// <summary>
        /// 得到命令和参数
        /// </summary>
        /// <param name="ContentStr"></param>
        /// <returns></returns>
        private string GetCommandParams(ref string ContentStr, out List<string> paramsList)
        {
            // Tries each command in MainForm.codeList order and the first match wins. Its Name
            // becomes the code and its capture groups, trimmed, become the parameters. When none
            // matches, built-in detectors are tried in a fixed order. ContentStr is replaced by
            // the text form that matched.
            string code = string.Empty;
            string pattern = string.Empty;
            string text = string.Empty;
            paramsList = new List<string>();
            Match match = null;
            foreach (MyCodeClass pair in MainForm.codeList)
            {
                if ((pair.Value.Trim() != string.Empty) == false)
                {
                    continue;
                }
                // [关键字], [收款姓名] and [收款账号] become lazy capture groups and [订单号] becomes an 11 to
                // 20 digit group; the whole template must match. Example: "绑定[订单号]" becomes
                // 绑定(\d{11,20}). The message " 绑定 12345678901 " fails raw and trimmed, then
                // matches as "绑定12345678901" with parameter "12345678901".
                pattern = pair.Value.Replace("[关键字]", "(.*?)").Replace("[收款姓名]", "(.*?)").Replace("[收款账号]", "(.*?)").Replace("[订单号]", @"(\d{11,20})");
                text = ContentStr;
                match = Regex.Match(text, "^" + pattern + "$");
                // Three forms are tried in turn: the raw text, the trimmed text, and the text with
                // every space removed. The last form also removes spaces inside parameters, so a
                // [关键字] capture from that attempt contains no spaces.
                if (match == null || (match.Success == false))
                {
                    text = ContentStr.Trim();
                    match = Regex.Match(text, "^" + pattern + "$");
                }
                if (match == null || (match.Success == false))
                {
                    text = ContentStr.Replace(" ", string.Empty);
                    match = Regex.Match(text, "^" + pattern + "$");
                }
                // Group 0 is the whole match and is skipped. A template with no placeholders still
                // matches and yields an empty parameter list.
                if (match.Success && match.Groups.Count > 0)
                {
                    for (int i = 1; i < match.Groups.Count; i++)
                    {
                        paramsList.Add(match.Groups[i].Value.Trim());
                    }
                    code = pair.Name;
                    // The caller's string is replaced by the form that matched, so the later
                    // detectors and CallWX see that text rather than the original.
                    ContentStr = text;
                    break;
                }
            }

            // Detectors run only while code is still empty, and a message matching several gets
            // the earliest. The order is: findJqm (code15), findTkl (code10), checkurl hosts
            // (code11), checkVideoUrl hosts (code12), admin approve and reject (code13, code14),
            // then checkJdUrl (code16). code10, code11 and code16 pass the whole text; code15
            // passes the found value; code12 passes the text between <url> and </url>.
            string jqm = MyConvertClass.findJqm(ContentStr);
            if (code == "" && !string.IsNullOrEmpty(jqm))
            {
                code = "code15";
                paramsList.Add(jqm);
            }
            if (code == "" && !string.IsNullOrEmpty(MyConvertClass.findTkl(ContentStr)))
            {
                code = "code10";
                paramsList.Add(ContentStr);
            }
            if (code == "" && ContentStr.ToLower().Contains("http") && checkurl(ContentStr))
            {
                code = "code11";
                paramsList.Add(ContentStr);
            }
            if (code == "" && ContentStr.ToLower().Contains("http") && checkVideoUrl(ContentStr))
            {
                code = "code12";
                paramsList.Add(MyConvertClass.SubString(ContentStr, "<url>", "</url>").Replace("<url>", "").Replace("</url>", ""));
            }
            // Admin shortcuts count only when admin forwarding is on and an admin ID is set, and
            // the remainder must parse as an Int32. TrimStart removes any leading characters from
            // the set of the four prefix characters, not the prefix as one string; "通过提现 42"
            // yields "42" after Trim. These are the shortcuts withdraw sends to the admin. The
            // sender is checked later, in CallWX.
            if (code == "" && ContentStr.StartsWith("通过提现") && MyUserSettings.User_WithdrawToAdmin && !string.IsNullOrEmpty(MyUserSettings.User_AdminWxid))
            {
                string param = ContentStr.TrimStart("通过提现".ToCharArray()).Trim();
                int WithdrawNumber = 0;
                if (Int32.TryParse(param, out WithdrawNumber))
                {
                    code = "code13";
                    paramsList.Add(param);
                }
            }
            if (code == "" && ContentStr.StartsWith("拒绝提现") && MyUserSettings.User_WithdrawToAdmin && !string.IsNullOrEmpty(MyUserSettings.User_AdminWxid))
            {
                string param = ContentStr.TrimStart("拒绝提现".ToCharArray()).Trim();
                int WithdrawNumber = 0;
                if (Int32.TryParse(param, out WithdrawNumber))
                {
                    code = "code14";
                    paramsList.Add(param);
                }
            }
            if (code == "" && ContentStr.ToLower().Contains("http") && checkJdUrl(ContentStr))
            {
                code = "code16";
                paramsList.Add(ContentStr);
            }
            return code;
        }

        /// <summary>
        /// Case-insensitive substring test against a fixed host list. A hit anywhere in the text
        /// counts, including inside a longer host name or after other words.
        /// </summary>
        private bool checkurl(string ContentStr)
        {
            if (ContentStr.ToLower().Contains("item.taobao.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("detail.tmall.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("s.click.taobao.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("c.b1yt.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("zmnxbc.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("juhuasuan.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("ju.taobao.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("m.taobao.com"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only one host is recognised here. This detector runs after all the others, so text that
        /// also matches checkurl goes to code11 instead.
        /// </summary>
        private bool checkJdUrl(string ContentStr)
        {
            if (ContentStr.ToLower().Contains("item.jd.com"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same substring test for video hosts. The first host found decides nothing beyond
        /// true, since every entry leads to code12.
        /// </summary>
        private bool checkVideoUrl(string ContentStr)
        {
            if (ContentStr.ToLower().Contains("v.qq.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("iqiyi.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("youku.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("tudou.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("mgtv.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("le.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("tv.sohu.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("pptv.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("bilibili.com"))
            {
                return true;
            }
            if (ContentStr.ToLower().Contains("wasu.cn"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs one recognised command. newMember runs first for every command so the sender has a
        /// member row, and its failure stops the command with an error reply. That row supplies a
        /// nickname when the message carried none, and the collection name and account used by
        /// code1. Each branch either replies directly or hands off to CouponGoods, MyJdCouponGoods
        /// or MySQLiteHelper.
        /// </summary>
        private void CallWX(string code, string sender, string name, string recver, string roomchat, string src, List<string> paramsList)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(src))
            {
                return;
            }
            DataRow dr = null;
            if (newMember(sender, name, roomchat, out dr) == false)
            {
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "数据库异常（新会员），请联系客服！");
                return;
            }

            if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(dr["NickName"].ToString()))
            {
                name = dr["NickName"].ToString();
            }

            if (code == "code1")
            {
                #region 提现单个指令 提现|单个
                // Withdrawals hold the static objLock, so concurrent requests, from the same
                // sender or not, go through the read-modify-write in withdraw one at a time.
                lock (objLock)
                {
                    withdraw(sender, name, roomchat, dr["CollectionName"].ToString(), dr["CollectionAccount"].ToString());
                }
                #endregion
            }
            else if (code == "code2")
            {
                #region 淘宝转链指令 淘宝转链|单个
                // The template for this command must capture the keyword or link. Without a
                // capture, the sender is told the command is wrong.
                if (paramsList.Count < 1)
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "@" + name + " 指令有误！");
                    return;
                }

                // With website replies on, a parameter shorter than 8 characters is treated as a
                // search keyword and answered with a link instead of a conversion. With no custom
                // template, MyInsideCoupon.getGoodsNum decides the reply: a hit gives a shortened
                // search URL with the item count, a miss gives prompt 20.
                if (MyUserSettings.User_OpenWebsiteReply && (paramsList[0].Length < 8))
                {
                    if (string.IsNullOrEmpty(MyUserSettings.User_WebsiteReply))
                    {
                        int total = 0;
                        string msg = string.Empty;
                        if (MyInsideCoupon.getGoodsNum(paramsList[0], out total))
                        {
                            string url = @"http://d.cpjcms.com/?key=" + HttpUtility.UrlEncode(paramsList[0]);
                            string urlshort = MyConvertClass.GetShortUrlForAll(url);
                            msg = "@" + name + "\n" + "已经为您找到" + total + "款" + paramsList[0] + ",下单地址：" + urlshort;
                        }
                        else
                        {
                            msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 20).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                        }
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                    }
                    else
                    {
                        // [链接外关键词] takes the raw keyword and [链接内关键词] its URL-encoded form; for
                        // keyword "鞋" that is %e9%9e%8b. The segment SubStringConsist finds
                        // between [链接开始] and [链接结束] is replaced by its GetShortUrlForAll result,
                        // then the markers are removed. If that segment is blank, only the markers
                        // are removed.
                        string replyUrl = MyUserSettings.User_WebsiteReply.Replace("[昵称]", name).Replace("[链接外关键词]", paramsList[0]).Replace("[链接内关键词]", HttpUtility.UrlEncode(paramsList[0]));
                        string replyUrl1 = MyConvertClass.SubStringConsist(replyUrl, "[链接开始]", "[链接结束]").Trim();

                        if (string.IsNullOrEmpty(replyUrl1.Trim()))
                        {
                            replyUrl = replyUrl.Replace("[链接开始]", "").Replace("[链接结束]", "").Replace("\r\n", "\n");
                        }
                        else
                        {
                            replyUrl = replyUrl.Replace(replyUrl1, MyConvertClass.GetShortUrlForAll(replyUrl1)).Replace("[链接开始]", "").Replace("[链接结束]", "").Replace("\r\n", "\n");
                        }

                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, replyUrl);
                    }

                    return;
                }

                string pid = "";
                // Conversion needs the first account to be logged in and getpid to return a pid;
                // otherwise getmsg19 sends the not-logged-in prompt. Prompt 22 goes out before the
                // lookup, and CouponGoods.getCouponGoods then gets the keyword, sender, room and
                // pid.
                if (MainForm.AliUser1.AliIsLogin == false || string.IsNullOrEmpty(pid = getpid(roomchat, MainForm.AliUser1)))
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg19(name));
                    return;
                }

                string msg2 = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 22).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg2);

                CouponGoods cg = new CouponGoods();
                cg.getCouponGoods(sender, name, roomchat, paramsList[0], MainForm.AliUser1, pid);
                #endregion
            }
            else if (code == "code3")
            {
                #region 下级统计指令 下级统计
                subordinate(sender, name, roomchat);
                #endregion
            }
            else if (code == "code4")
            {
                #region 订单查询指令 订单查询
                orderInquiry(sender, name, roomchat);
                #endregion
            }
            else if (code == "code5")
            {
                #region 个人信息指令 个人信息
                personalInfo(sender, name, roomchat);
                #endregion
            }
            else if (code == "code6")
            {
                #region 备用指令 备用一
                // Sends prompt 1 as stored, with only line breaks normalised and no nickname
                // substitution.
                string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 1).prompt.Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                #endregion
            }
            else if (code == "code7")
            {
                #region 备用指令 备用二
                sign(sender, name, roomchat);
                #endregion
            }
            else if (code == "code8")
            {
                #region 收款登记指令 登记 收款姓名 收款账号
                // Both captures are needed, name then account, in the order the template lists
                // them.
                if (paramsList.Count < 2)
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "@" + name + " 指令有误！");
                    return;
                }

                register(sender, name, roomchat, paramsList[0], paramsList[1]);
                #endregion
            }
            else if (code == "code9")
            {
                #region 订单绑定指令 绑定 订单号
                // When binding is limited to private chat, group requests are dropped without a
                // reply.
                if (MyUserSettings.User_OnlyPrivateChatBoundOrder && !string.IsNullOrEmpty(roomchat))
                {
                    return;
                }

                decimal lastPrice = 0;//绑定成功后，赠送金额
                int goodsNum = 0;    //绑定成功后，赠送物品总数

                decimal commission = 0;
                bool pay = false;

                string msg = string.Empty;

                // The order table is queried by the full src text, with single quotes doubled
                // inside the SQL literal.
                DataSet ds = MySQLiteHelper.tableSelectPk("sydarix_order", "orderid ='" + src.Replace("'", "''") + "'");

                // With no stored order and a bind-queue timeout of 0, the user gets prompt 5.
                // Otherwise bindRecordInsert queues the request and results picks the reply: 1
                // gives prompt 13 with the timeout, and 2 gives prompt 4. A false return with
                // results 3 gives prompt 3, the same as an order bound to someone else. Any other
                // outcome is a database error.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    int results = 0;
                    if (MyUserSettings.User_BindQueueTimeOut == 0)
                    {
                        //订单查询无结果
                        msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 5).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("\r\n", "\n");
                    }
                    else if (MySQLiteHelper.bindRecordInsert(src, sender, roomchat, out results))
                    {
                        if (results == 1)
                        {
                            //超时重排
                            msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 13).prompt.Replace("[昵称]", name).Replace("[超时时间]", MyUserSettings.User_BindQueueTimeOut.ToString()).Replace("\r\n", "\n");
                        }
                        else if (results == 2)
                        {
                            //已加入绑定队列
                            msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 4).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                        }
                        else
                        {
                            msg = "数据库异常（绑单队列1），请联系客服！";
                        }
                    }
                    else if (results == 3)
                    {
                        msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 3).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("\r\n", "\n");
                    }
                    else
                    {
                        msg = "数据库异常（绑单队列2），请联系客服！";
                    }
                }
                else if (!MyConvertClass.findEmpty(ds.Tables[0].Rows) && ds.Tables[0].Rows[0]["bindid"].ToString().Equals(sender))
                {
                    //订单发布者是自己
                    msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 2).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("[订单状态]", Convert.ToInt32(ds.Tables[0].Rows[0]["doStatus"]) == 0 ? ((payStatus)ds.Tables[0].Rows[0]["payStatus"]).ToString() : "人工完结").Replace("\r\n", "\n");
                }
                else if (!MyConvertClass.findEmpty(ds.Tables[0].Rows) && !ds.Tables[0].Rows[0]["bindid"].ToString().Equals(sender))
                {
                    //订单已绑定别人
                    msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 3).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("\r\n", "\n");
                }
                else
                {
                    //查到订单
                    if (MyUserSettings.User_BoundOrderDays != 0)
                    {
                        // With a non-zero day limit, orders older than User_BoundOrderDays by
                        // ordertime are refused with prompt 12. Example: limit 15, order placed
                        // 16.2 days ago: TotalDays 16.2 is greater than 15, so binding stops here.
                        if ((DateTime.Now - Convert.ToDateTime(ds.Tables[0].Rows[0]["ordertime"])).TotalDays > MyUserSettings.User_BoundOrderDays)
                        {
                            msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 12).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("[绑定时限]", MyUserSettings.User_BoundOrderDays.ToString()).Replace("\r\n", "\n");
                            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                            return;
                        }
                    }

                    // bindOrder outputs the after-coupon price, item count, commission and a pay
                    // flag. pay selects prompt 16. Otherwise prompt 6 also shows the commission
                    // converted by mTOi with rate -1, and the points name.
                    if (MySQLiteHelper.bindOrder(ds.Tables[0].Rows, sender, roomchat, out lastPrice, out goodsNum, out commission, out pay))
                    {
                        if (pay)
                        {
                            msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 16).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("[券后价格]", lastPrice.ToString()).Replace("[商品数]", goodsNum.ToString()).Replace("\r\n", "\n");
                        }
                        else
                        {
                            msg = MyUserSettings.User_OrderTishiyu.Find(c => c.id == 6).prompt.Replace("[昵称]", name).Replace("[订单号]", src).Replace("[券后价格]", lastPrice.ToString()).Replace("[商品数]", goodsNum.ToString()).Replace("[返利金额]", MyConvertClass.mTOi(commission, -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "\n");
                        }
                    }
                    else
                    {
                        msg = "数据库异常（绑单），请联系客服！";
                    }
                }

                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                #endregion
            }
            else if (code == "code10")
            {
                #region 淘宝淘口令转链  提取淘口令字符串进行转链
                // With the whitelist on, link conversion is served only when the reply target (the
                // room, or the sender in private chat) is on User_WhiteList; others get prompt 23.
                // code11 and code16 use the same gate.
                if (MyUserSettings.User_OpenWhite && !MyUserSettings.User_WhiteList.Exists(c => c.white_wxid.Equals(string.IsNullOrEmpty(roomchat) ? sender : roomchat)))
                {
                    string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 23).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                    return;
                }

                string realurl = string.Empty;
                string tkl = MyConvertClass.findTkl(src);

                if (string.IsNullOrEmpty(tkl))
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "淘口令识别异常");
                    return;
                }
                else
                {
                    // The two channel settings only set the order in which the three resolvers are
                    // tried, stopping at the first non-empty result. Channel 1 tries
                    // getChannel1(false), getChannel1(true), then get; channel 2 tries get first,
                    // then the two getChannel1 calls. With neither set, a notice appears on the
                    // form, realurl stays empty and the sender gets the recognition error below.
                    if (MyUserSettings.User_TklChannel1)
                    {
                        realurl = MyQueryPassword.getChannel1(tkl, false);
                        if (string.IsNullOrEmpty(realurl))
                        {
                            realurl = MyQueryPassword.getChannel1(tkl, true);
                        }
                        if (string.IsNullOrEmpty(realurl))
                        {
                            realurl = MyQueryPassword.get(tkl);
                        }
                    }
                    else if (MyUserSettings.User_TklChannel2)
                    {
                        realurl = MyQueryPassword.get(tkl);
                        if (string.IsNullOrEmpty(realurl))
                        {
                            realurl = MyQueryPassword.getChannel1(tkl, false);
                        }
                        if (string.IsNullOrEmpty(realurl))
                        {
                            realurl = MyQueryPassword.getChannel1(tkl, true);
                        }
                    }
                    else
                    {
                        MainForm._showMsg("请选择淘口令转换渠道");
                    }

                    // The resolved text must contain http in any letter case; anything else counts
                    // as a failed recognition.
                    if (realurl.ToLower().Contains("http"))
                    {
                        string pid = "";
                        if (MainForm.AliUser1.AliIsLogin == false || string.IsNullOrEmpty(pid = getpid(roomchat, MainForm.AliUser1)))
                        {
                            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg19(name));
                            return;
                        }

                        string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 22).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);

                        CouponGoods cg = new CouponGoods();
                        cg.getGoodsForUrl(sender, name, roomchat, realurl, MainForm.AliUser1, pid);
                    }
                    else
                    {
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "淘口令识别异常");
                    }
                }
                #endregion
            }
            else if (code == "code11")
            {
                #region 淘宝链接转链 发送链接查商品
                if (MyUserSettings.User_OpenWhite && !MyUserSettings.User_WhiteList.Exists(c => c.white_wxid.Equals(string.IsNullOrEmpty(roomchat) ? sender : roomchat)))
                {
                    string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 23).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                    return;
                }

                string pid = "";
                if (MainForm.AliUser1.AliIsLogin == false || string.IsNullOrEmpty(pid = getpid(roomchat, MainForm.AliUser1)))
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg19(name));
                    return;
                }

                string msg2 = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 22).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg2);

                // Exceptions from getGoodsForUrl are caught and only logged, so after the progress
                // prompt the sender gets no error reply.
                try
                {
                    CouponGoods cg = new CouponGoods();
                    cg.getGoodsForUrl(sender, name, roomchat, src, MainForm.AliUser1, pid);
                }
                catch (Exception ex)
                {
                    MainForm._DisLog("京东链接查找异常，异常信息：" + ex.Message);
                }
                #endregion
            }
            else if (code == "code12")
            {
                #region 视频解析
                // The balance comes from the row newMember returned, before any deduction.
                // Example: cost 10, balance 8: VideoAnalysisPrompt1 is sent with 所需积分 10 and 剩余积分
                // 8, and nothing is charged.
                decimal integral = Convert.ToDecimal(dr["ResidualIntegral"]);
                if (integral < MyUserSettings.User_VideoIntegral)
                {
                    string msg = MyUserSettings.User_VideoAnalysisPrompt1.Replace("[昵称]", string.IsNullOrEmpty(name) ? dr["NickName"].ToString() : name).Replace("[所需积分]", MyUserSettings.User_VideoIntegral.ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[剩余积分]", integral.ToString()).Replace("\r\n", "\n");
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                    return;
                }

                bool flg = false;
                // A zero cost skips the database and reports the balance as read. Otherwise
                // videoIntegralChange deducts the cost and outputs the new balance, and a false
                // return sends the failure text.
                if (MyUserSettings.User_VideoIntegral == 0)
                {
                    #region 消费积分是0
                    flg = true;
                    #endregion
                }
                else
                {
                    #region 消费积分不是0
                    integral = 0;
                    flg = MySQLiteHelper.videoIntegralChange(sender, out integral);
                    #endregion
                }

                //返回结果
                if (flg)
                {
                    // The address from MyVideoAnalysis.videoAnalysis is shortened and placed in
                    // [地址]. The nickname falls back to the stored NickName when the message had
                    // none.
                    string msg = MyUserSettings.User_VideoAnalysisPrompt2.Replace("[昵称]", string.IsNullOrEmpty(name) ? dr["NickName"].ToString() : name).Replace("[地址]", MyConvertClass.GetShortUrlForAll(MyVideoAnalysis.videoAnalysis(paramsList[0]))).Replace("[所需积分]", MyUserSettings.User_VideoIntegral.ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[剩余积分]", integral.ToString()).Replace("\r\n", "\n");
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                }
                else
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "视频解析异常");
                }
                #endregion
            }
            else if (code == "code13")
            {
                #region 通过提现
                // Only the configured admin may approve; anyone else is ignored without a reply.
                // paramsList[0] already parsed as an Int32 in GetCommandParams, so it converts
                // here and is placed unquoted in the SQL below.
                if (!MyUserSettings.User_AdminWxid.Equals(sender)) { return; }

                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                if (MySQLiteHelper.withdrawSuccess(Convert.ToInt32(paramsList[0]), time))
                {
                    // The user is notified only while the chat client is logged in. When it is
                    // not, the approval is stored but neither the user nor the admin gets a
                    // message.
                    if (MainForm.MyWxIsLogin)
                    {
                        DataSet ds = MySQLiteHelper.tableSqlSelect("select w.Account, w.RoomID, w.Amount, w.IntegralRate, m.NickName from sydarix_withdraw w , sydarix_member m where w.WithdrawNumber = " + paramsList[0] + " and w.Account = m.Account");

                        if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                        {
                            // The amount is converted with iTOm at the rate saved on the
                            // withdrawal. [个人信息指令] takes the first '|'-separated alias of the
                            // personal-info command. The notice goes to the room the request came
                            // from, or privately when it had none.
                            string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 10).prompt.Replace("[昵称]", ds.Tables[0].Rows[0]["NickName"].ToString()).Replace("[提现金额]", MyConvertClass.iTOm(Convert.ToDecimal(ds.Tables[0].Rows[0]["Amount"]), Convert.ToInt32(ds.Tables[0].Rows[0]["IntegralRate"])).ToString()).Replace("[处理时间]", time).Replace("[个人信息指令]", MyUserSettings.User_Cmd_Geren.Split(new char[] { '|' })[0]).Replace("\r\n", "\n");
                            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(ds.Tables[0].Rows[0]["RoomID"].ToString()) ? ds.Tables[0].Rows[0]["Account"].ToString() : ds.Tables[0].Rows[0]["RoomID"].ToString(), msg);

                            MainForm.wxHelper.SendMsg(sender, "处理成功");
                        }
                        else
                        {
                            MainForm.wxHelper.SendMsg(sender, "通过提现指令异常（会员信息获取异常）");
                        }
                    }
                }
                else
                {
                    MainForm.wxHelper.SendMsg(sender, "通过提现指令异常（数据库更新异常）,请确认指令是否有误");
                }
                #endregion
            }
            else if (code == "code14")
            {
                #region 拒绝提现
                if (!MyUserSettings.User_AdminWxid.Equals(sender)) { return; }

                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


                // Only rows with Status 1 are changed to Status 3 with the handling time and
                // remark. A false return from tableUpd asks the admin to check the command.
                if (MySQLiteHelper.tableUpd("update sydarix_withdraw set Status = 3,HandleTime='" + time + "',Remarks ='提现失败' where WithdrawNumber =" + paramsList[0] + " and Status = 1"))
                {
                    DataSet ds = MySQLiteHelper.tableSqlSelect("select w.Account, w.RoomID, w.Amount, w.IntegralRate as IntegralRate_w, m.ResidualIntegral, m.NickName, m.IntegralRate as IntegralRate_m, m.Freeze from sydarix_withdraw w , sydarix_member m where w.WithdrawNumber = " + paramsList[0] + " and w.Account = m.Account");

                    if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                    {
                        string roomid = ds.Tables[0].Rows[0]["RoomID"].ToString();
                        string account = ds.Tables[0].Rows[0]["Account"].ToString();

                        string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 11).prompt.Replace("[昵称]", ds.Tables[0].Rows[0]["NickName"].ToString()).Replace("[失败原因]", "提现失败").Replace("\r\n", "\n");
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomid) ? account : roomid, msg);

                        //恢复操作
                        decimal withdrawAmount = Convert.ToDecimal(ds.Tables[0].Rows[0]["Amount"]);
                        decimal ResidualIntegral = Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]);
                        decimal Freeze = Convert.ToDecimal(ds.Tables[0].Rows[0]["Freeze"]);
                        int IntegralRate_w = Convert.ToInt32(ds.Tables[0].Rows[0]["IntegralRate_w"]);
                        int IntegralRate_m = Convert.ToInt32(ds.Tables[0].Rows[0]["IntegralRate_m"]);

                        decimal unfrozenAmount = 0;

                        // The frozen amount is returned at the member's current rate. Equal rates
                        // return Amount unchanged; otherwise it goes through iTOm at the
                        // withdrawal's rate and mTOi at the member's rate. Example with equal
                        // rates: Amount 500, Freeze 800, ResidualIntegral 20 give Freeze 300 and
                        // ResidualIntegral 520.
                        if (IntegralRate_w == IntegralRate_m)
                        {
                            unfrozenAmount = withdrawAmount;
                        }
                        else
                        {
                            unfrozenAmount = MyConvertClass.mTOi(MyConvertClass.iTOm(withdrawAmount, IntegralRate_w), IntegralRate_m);
                        }

                        Freeze = Freeze - unfrozenAmount;
                        ResidualIntegral = ResidualIntegral + unfrozenAmount;

                        // The update carries the condition Freeze >= unfrozenAmount, so it applies
                        // only while at least that much is frozen; a false return reports
                        // Def_ERRCD17. The fund-change entry is written only after the balance
                        // update, and its failure reports Def_ERRCD18.
                        if (MySQLiteHelper.tableUpd("update sydarix_member set Freeze = " + Freeze + ", ResidualIntegral = " + ResidualIntegral + " where Account = '" + account.Replace("'", "''") + "' and Freeze >= " + unfrozenAmount))
                        {
                            string NumStr = "+" + unfrozenAmount;

                            if (MyTableFundchange.add(account, "", NumStr, "提现失败解除冻结", IntegralRate_m) == false)
                            {
                                MainForm.wxHelper.SendMsg(sender, "提现失败=>解除冻结=>增加资金变动异常，请联系客服！  ERRCD：" + MyDefaultData.Def_ERRCD18);
                                return;
                            }
                            else
                            {
                                MainForm.wxHelper.SendMsg(sender, "处理成功");
                            }
                        }
                        else
                        {
                            MainForm.wxHelper.SendMsg(sender, "提现失败=>解除冻结异常，请联系客服！  ERRCD：" + MyDefaultData.Def_ERRCD17);
                            return;
                        }
                    }
                    else
                    {
                        MainForm.wxHelper.SendMsg(sender, "拒绝提现指令异常（会员信息获取异常）");
                    }
                }
                else
                {
                    MainForm.wxHelper.SendMsg(sender, "拒绝提现指令异常（数据库更新异常）,请确认指令是否有误");
                }
                #endregion
            }
            else if (code == "code15")
            {
                #region 口令红包口令识别转链
                // paramsList[0] holds the value findJqm found. Unlike code10, code11 and code16,
                // this path has no whitelist gate.
                string pid = "";
                if (MainForm.AliUser1.AliIsLogin == false || string.IsNullOrEmpty(pid = getpid(roomchat, MainForm.AliUser1)))
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg19(name));
                    return;
                }

                string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 22).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);

                CouponGoods cg = new CouponGoods();
                cg.getGoodsForJqm(sender, name, roomchat, paramsList[0], MainForm.AliUser1, pid);
                #endregion
            }
            else if (code == "code16")
            {
                #region 京东转链  
                if (MyUserSettings.User_OpenWhite && !MyUserSettings.User_WhiteList.Exists(c => c.white_wxid.Equals(string.IsNullOrEmpty(roomchat) ? sender : roomchat)))
                {
                    string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 23).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                    return;
                }

                // This path takes MainForm.JdUser and its defaultPid directly instead of getpid,
                // so per-group pids do not apply here.
                string pid = MainForm.JdUser.defaultPid;
                if (MainForm.JdUser.JdIsLogin == false || string.IsNullOrEmpty(pid))
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg19(name));
                    return;
                }

                string msg2 = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 22).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg2);

                MyJdCouponGoods cg = new MyJdCouponGoods();
                cg.getCouponGoods(sender, name, roomchat, src, pid);
                #endregion
            }
        }

        /// <summary>
        /// 处理加引验证
        /// </summary>
        private void CheckVerifyMsg(string sender, string src)
        {
            // Handles a friend request, and only when the sender is fmessage. Each field is the
            // text in src between an attribute name with =" and the next quote. When the request
            // names a source account, that account is registered first so it exists as the new
            // member's superior.
            DataRow drNewMember = null;
            DataRow drSend = null;

            if (!sender.Equals("fmessage")) { return; }

            MyWxInfoclass myWxInfo = new MyWxInfoclass();
            myWxInfo.wxid = MyConvertClass.SubString(src, "fromusername=\"", "\"");
            myWxInfo.wxid2 = MyConvertClass.SubString(src, "alias=\"", "\"");
            myWxInfo.name = MyConvertClass.SubString(src, "fromnickname=\"", "\"");
            myWxInfo.v1 = MyConvertClass.SubString(src, "encryptusername=\"", "\"");
            MyConvertClass.SubString(src, "ticket=\"", "\"");
            myWxInfo.headurl = MyConvertClass.SubString(src, "bigheadimgurl=\"", "\"");

            string superAccount = MyConvertClass.SubString(src, "sourceusername=\"", "\"");
            string superName = MyConvertClass.SubString(src, "sourcenickname=\"", "\"");

            if (!string.IsNullOrEmpty(superAccount))
            {
                if (string.IsNullOrEmpty(superName))
                {
                    try
                    {
                        // Find returns null when the account is not in myWxInfoList, and the catch
                        // leaves superName empty in that case.
                        superName = MainForm.wxHelper.myWxInfoList.Find(m => m.wxid.Equals(superAccount)).name;
                    }
                    catch { }
                }

                newMember(superAccount, superName, "", out drSend);
            }

            // The existence check runs before newMember, so an existing member does not trigger
            // the notice and list additions again. Only a brand-new member is stored with
            // superAccount. The inviter then gets prompt 18 with the first-level rate, and the
            // contact is added to both cached lists.
            if ((!MySQLiteHelper.recordExist("select count(*) from sydarix_member where Account ='" + myWxInfo.wxid.Replace("'", "''") + "'")) && newMember(myWxInfo.wxid, myWxInfo.name, "", out drNewMember, superAccount))
            {
                string msgstr = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 18).prompt.Replace("[昵称]", myWxInfo.name).Replace("[一级提成]", MyUserSettings.User_FirstRate.ToString()).Replace("\r\n", "\n");
                if (!string.IsNullOrEmpty(superAccount))
                {
                    MainForm.wxHelper.SendMsg(superAccount, msgstr);
                }

                MainForm.wxHelper.myWxInfoList.Add(myWxInfo);//添加到已知微信信息中
                MainForm.wxHelper.myFriends.Add(myWxInfo);
            }
        }

        /// <summary>
        /// 处理系统消息
        /// </summary>
        private void CheckContent(string sender, string roomchat, string src)
        {
            // Recognises three system notices by regex, handles the first that matches, and
            // returns. They are: another member inviting someone into a group, a new friend being
            // added, and this account inviting someone into a group. Each block discards its
            // errors in a catch.
            DataRow drSend = null;
            DataRow drNewMember = null;

            #region 群聊 xxx邀请xxx加入群聊
            Match match = Regex.Match(src, "^\"(.*?)\"邀请\"(.*?)\"加入了群聊");
            if (match.Success)
            {
                try
                {
                    // FindIndex returns -1 for a room that is not cached. The list indexing below
                    // then throws, and the outer catch ends processing.
                    int myroomchatIndex = MainForm.wxHelper.myRoomChatlist.FindIndex(r => r.roomID.Equals(roomchat));
                    // Example: src "\"甲\"邀请\"乙\"加入了群聊" gives superName "甲", the text from after
                    // the first quote up to the quote before 邀请. The inviter is matched in the
                    // cached member list by display name, so duplicate names resolve to the first
                    // one.
                    string superName = src.Substring(1, src.IndexOf("\"邀请") - 1);
                    string superAccount = "";
                    MyRoomChatMemberclass superMember = new MyRoomChatMemberclass();
                    try
                    {
                        superMember = MainForm.wxHelper.myRoomChatlist[myroomchatIndex].members.Find(member => member.name.Equals(superName)) ?? superMember;
                    }
                    catch { }

                    // A found inviter is registered in this room. getSuperInfo then supplies its
                    // total subordinate count and the list of its direct subordinates.
                    if (!string.IsNullOrEmpty(superMember.id))
                    {
                        superAccount = superMember.id;
                        this.newMember(superMember.id, superMember.name, roomchat, out drSend);
                    }

                    List<string> directlylist = new List<string>();
                    int countSub = 0;
                    if (!string.IsNullOrEmpty(superAccount))
                    {
                        MySQLiteHelper.getSuperInfo(superAccount, out countSub, out directlylist);
                    }

                    // Each direct subordinate counts as still in the group when its ID is in the
                    // cached member list, and as gone otherwise. These counts fill [在群人数], plus
                    // one for the new arrival, and [退群人数].
                    int countSave = 0;
                    int countdead = 0;
                    //计算在群人数和死人数
                    foreach (string wxid in directlylist)
                    {
                        if (MainForm.wxHelper.myRoomChatlist[myroomchatIndex].members.Exists(member => member.id.Equals(wxid)))
                        {
                            countSave++;
                        }
                        else
                        {
                            countdead++;
                        }
                    }

                    MyRoomChatMemberclass newMember = new MyRoomChatMemberclass();
                    newMember.id = "";
                    // Takes the text between "邀请" and the quote before 加入了群聊, which gives "乙" in
                    // the example above.
                    newMember.name = src.Substring((src.IndexOf("\"邀请\"") + "\"邀请\"".Length), (src.IndexOf("\"加入了群聊") - src.IndexOf("\"邀请\"") - "\"邀请\"".Length));
                    // A placeholder with an empty ID is added to the cached room at once. The
                    // background thread then calls wxHelper.Select to resolve the real member by
                    // name into newMember, registers them with the inviter as superior and this
                    // room as the invitation room, and posts prompt 24. CheckContent returns
                    // without waiting, and if Select fails nothing is sent.
                    MainForm.wxHelper.myRoomChatlist[myroomchatIndex].members.Add(newMember);

                    new System.Threading.Thread(o =>
                    {
                        if (MainForm.wxHelper.Select(roomchat, newMember.name, out newMember))
                        {
                            this.newMember(newMember.id, newMember.name, roomchat, out drNewMember, superAccount, roomchat);

                            string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 24).prompt.Replace("[邀请人]", superName).Replace("[被邀请人昵称]", newMember.name).Replace("[在群人数]", (countSave + 1).ToString()).Replace("[下级总数]", countSub.ToString()).Replace("[退群人数]", countdead.ToString()).Replace("\r\n", "\n");
                            MainForm.wxHelper.SendMsg(roomchat, msg);
                        }
                    }) { IsBackground = true }.Start();
                }
                catch { }

                return;
            }
            #endregion

            #region 好友 你已添加了xxx
            // The text between 你已添加了 and the closing phrase is taken as the nickname. The sender
            // is registered with no room and no superior, and prompt 26 is sent privately.
            match = Regex.Match(src, "^你已添加了(.*?)，现在可以开始聊天了。$");
            if (match.Success)
            {
                try
                {
                    this.newMember(sender, match.Groups[1].Value, "", out drNewMember);
                    string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 26).prompt.Replace("\r\n", "\n");
                    MainForm.wxHelper.SendMsg(sender, msg);
                }
                catch { }

                return;
            }
            #endregion

            #region 群聊 你邀请"xxxxx"加入了群聊
            // Same placeholder-and-resolve flow as above, but the inviter shown is this account's
            // own name, the new member gets no superior, and the three counts are fixed at 0.
            match = Regex.Match(src, "^你邀请\"(.*?)\"加入了群聊");
            if (match.Success)
            {
                try
                {
                    int myroomchatIndex = MainForm.wxHelper.myRoomChatlist.FindIndex(r => r.roomID.Equals(roomchat));
                    MyRoomChatMemberclass newMember = new MyRoomChatMemberclass();
                    newMember.id = "";
                    newMember.name = match.Groups[1].Value;
                    MainForm.wxHelper.myRoomChatlist[myroomchatIndex].members.Add(newMember);

                    new System.Threading.Thread(o =>
                    {
                        if (MainForm.wxHelper.Select(roomchat, newMember.name, out newMember))
                        {
                            this.newMember(newMember.id, newMember.name, roomchat, out drNewMember);

                            string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 24).prompt.Replace("[邀请人]", MainForm.MyWxInfo.name).Replace("[被邀请人昵称]", newMember.name).Replace("[在群人数]", "0").Replace("[下级总数]", "0").Replace("[退群人数]", "0").Replace("\r\n", "\n");
                            MainForm.wxHelper.SendMsg(roomchat, msg);
                        }
                    }) { IsBackground = true }.Start();
                }
                catch { }

                return;
            }
            #endregion
        }

        /// <summary>
        /// 记录统计会员资料
        /// </summary>
        /// <param name="sender">微信ID</param>
        /// <param name="name">微信昵称</param>
        /// <param name="roomchat">记录发现群的ID</param>
        /// <param name="dr">返回会员信息</param>
        /// <param name="superAccount">会员上级ID</param>
        /// <returns></returns>
        private bool newMember(string sender, string name, string roomchat, out DataRow dr, string superAccount = "", string invitationRoomID = "")
        {
            // Returns the sender's member row in dr, creating it if needed. A new row or a changed
            // IntegralRate ends with the result of checkUserGroup. A changed nickname ends with
            // the result of the NickName update and skips checkUserGroup. An unchanged member ends
            // with checkUserGroup. superAccount and invitationRoomID are stored only when the row
            // is created.
            dr = null;

            DataSet ds = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='" + sender.Replace("'", "''") + "'");
            //插入新会员
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                // The insert is positional, so the values must follow the table's column order.
                // The new member starts at the current User_IntegralRate with zero counters, the
                // given superior or null, the nickname, the room where they were first seen and
                // the current time. The row is then read back so dr holds the stored defaults.
                MySQLiteHelper.tableUpd("insert into sydarix_member values ('" + sender.Replace("'", "''") + "','微信'," + MyUserSettings.User_IntegralRate + ",0,0,0,0," + (string.IsNullOrEmpty(superAccount) ? "null" : "'" + superAccount.Replace("'", "''") + "'") + ",'" + name.Replace("'", "''") + "','',null,null,null,null,0,0," + (string.IsNullOrEmpty(invitationRoomID) ? "null" : "'" + invitationRoomID.Replace("'", "''") + "'") + ",'" + roomchat.Replace("'", "''") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',null,0,0,0)");
                DataSet dsnew = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='" + sender.Replace("'", "''") + "'");
                dr = dsnew.Tables[0].Rows[0];

                return (MySQLiteHelper.checkUserGroup(sender, ""));
            }
            else if (Convert.ToInt32(ds.Tables[0].Rows[0]["IntegralRate"]) != MyUserSettings.User_IntegralRate)
            {
                // When the configured rate differs from the stored one, IntegralChange is applied
                // to the row. dr still holds the row as read before that change, and a nickname
                // change on this call is not saved.
                dr = ds.Tables[0].Rows[0];
                MySQLiteHelper.IntegralChange(ds.Tables[0].Rows[0]);

                return (MySQLiteHelper.checkUserGroup(sender, ds.Tables[0].Rows[0]["UserGroup"].ToString()));
            }

            if (!string.IsNullOrEmpty(name))
            {
                // The nickname is refreshed only when a non-empty name differs from the stored
                // one, and dr then holds the row with the old nickname.
                if (string.IsNullOrEmpty(ds.Tables[0].Rows[0]["NickName"].ToString()) || !ds.Tables[0].Rows[0]["NickName"].ToString().Equals(name))
                {
                    dr = ds.Tables[0].Rows[0];
                    return MySQLiteHelper.tableUpd("update sydarix_member set NickName ='" + name.Replace("'", "''") + "' where Account ='" + sender.Replace("'", "''") + "'");
                }
            }

            dr = ds.Tables[0].Rows[0];

            return (MySQLiteHelper.checkUserGroup(sender, ds.Tables[0].Rows[0]["UserGroup"].ToString()));
        }

        /// <summary>
        /// 提现单个
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="name"></param>
        /// <param name="roomchat"></param>
        private void withdraw(string sender, string name, string roomchat, string CollectionName, string CollectionAccount)
        {
            // Turns the sender's balance, or its whole-number part, into a pending withdrawal. It
            // checks registration and the minimum, moves the amount from ResidualIntegral to
            // Freeze, and records a sydarix_withdraw row with Status 1 and a negative fund change.
            // It then notifies the user and optionally the admin. CallWX runs it under objLock.
            DataSet ds = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='" + sender.Replace("'", "''") + "'");

            // When registration is required, a member without a CollectionAccount gets prompt 9,
            // naming the first alias of the register command and the collection type chosen by
            // User_Dengji_Alipay.
            if (MyUserSettings.User_Dengji_IsMust && string.IsNullOrEmpty(ds.Tables[0].Rows[0]["CollectionAccount"].ToString()))
            {
                string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 9).prompt.Replace("[登记指令]", MyUserSettings.User_Cmd_Dengji.Split(new char[] { '|' })[0]).Replace("[收款类型]", MyUserSettings.User_Dengji_Alipay ? "支付宝" : "微信").Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
                return;
            }

            string msgStr;
            // The minimum is User_WithdrawMin converted by mTOi with rate -1. A zero balance is
            // refused even when that minimum is zero.
            if (Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]) == 0 || Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]) < MyConvertClass.mTOi(MyUserSettings.User_WithdrawMin, -1))
            {
                msgStr = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 8).prompt.Replace("[当前余额]", ds.Tables[0].Rows[0]["ResidualIntegral"].ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[提现限制金额]", MyConvertClass.mTOi(MyUserSettings.User_WithdrawMin, -1).ToString()).Replace("\r\n", "\n");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msgStr);
                return;
            }

            decimal money = 0;
            decimal ResidualIntegral = 0;
            decimal Freeze = 0;

            // Example with whole-number withdrawals on: balance 12.75 and Freeze 3 give money 12,
            // ResidualIntegral 0.75 and Freeze 15. With it off, all 12.75 is frozen and the
            // balance becomes 0.
            if (MyUserSettings.User_WithdrawIsInteger)
            {
                money = Decimal.Floor(Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]));
                ResidualIntegral = Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]) - money;
                Freeze = Convert.ToDecimal(ds.Tables[0].Rows[0]["Freeze"]) + money;
            }
            else
            {
                money = Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]);
                ResidualIntegral = Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]) - money;
                Freeze = Convert.ToDecimal(ds.Tables[0].Rows[0]["Freeze"]) + money;
            }

            string nowtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            string memberSql = "update sydarix_member set Freeze = " + Freeze + ",ResidualIntegral = " + ResidualIntegral + " where Account ='" + sender.Replace("'", "''") + "'";
            string withdrawSql = "insert into sydarix_withdraw values (null,'" + sender.Replace("'", "''") + "','" + roomchat.Replace("'", "''") + "'," + money + "," + MyUserSettings.User_IntegralRate + ",1,null,null,'" + nowtime + "')";
            string fundchangesql = "insert into sydarix_fundchange values (null,'" + sender.Replace("'", "''") + "','" + ds.Tables[0].Rows[0]["NickName"].ToString().Replace("'", "''") + "','-" + money + "'," + MyUserSettings.User_IntegralRate + ",'提现冻结','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";

            // The three statements go to tableUpd together as one list: member balance first, then
            // the withdrawal row, then the fund-change record.
            if (MySQLiteHelper.tableUpd(new List<string>() { memberSql, withdrawSql, fundchangesql }))
            {
                msgStr = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 7).prompt.Replace("[提现金额]", money.ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[提现提交时间]", nowtime).Replace("\r\n", "\n");

                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msgStr);

                if (MyUserSettings.User_WithdrawToAdmin && !string.IsNullOrEmpty(MyUserSettings.User_AdminWxid))
                {
                    // The new withdrawal is found again by account and the AddTime string written
                    // above, because the insert passed null for its first column. Its
                    // WithdrawNumber builds the 通过提现N and 拒绝提现N shortcuts, which GetCommandParams
                    // maps to code13 and code14.
                    DataSet dswithdraw = MySQLiteHelper.tableSqlSelect("select * from sydarix_withdraw where Account = '" + sender.Replace("'", "''") + "' and AddTime ='" + nowtime + "'");
                    string WithdrawNumber = string.Empty;

                    string WithdrawParams = string.Empty;

                    if (dswithdraw != null && dswithdraw.Tables.Count != 0 && dswithdraw.Tables[0].Rows.Count != 0)
                    {
                        WithdrawNumber = dswithdraw.Tables[0].Rows[0]["WithdrawNumber"].ToString();
                        WithdrawParams = "通过提现" + WithdrawNumber + "、拒绝提现" + WithdrawNumber;
                    }
                    else
                    {
                        WithdrawParams = @"指令获取失败";
                    }

                    string msg = "用户正在申请提现！\r\n用户帐号：[昵称]\r\n用户姓名：[收款账号姓名]\r\n收款帐号：[收款账号]\r\n提现金额：[提现金额]\r\n快捷指令：" + WithdrawParams;
                    msg = msg.Replace("[昵称]", name).Replace("[收款账号姓名]", CollectionName).Replace("[收款账号]", CollectionAccount).Replace("[提现金额]", money.ToString()).Replace("\r\n", "\n");

                    MainForm.wxHelper.SendMsg(MyUserSettings.User_AdminWxid, msg);
                }
            }
            else
            {
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "数据库异常（提现），请联系客服！");
            }
        }

        /// <summary>
        /// 下级统计
        /// </summary>
        private void subordinate(string sender, string name, string roomchat)
        {
            // In private chat, getSubordinate supplies the full statistics, and prompt 5 goes to
            // the sender. In a group, getQunSubordinate returns the sender's invitees for this
            // room plus totals. Each invitee counts as in or out of the group by the cached member
            // list, and prompt 4 goes to the room. If the room is not cached, countSub is still
            // set but both counts stay 0.
            if (string.IsNullOrEmpty(roomchat))
            {
                int subordinate_sum;
                decimal subordinate_deduct_all;
                int subordinate_first_number;
                decimal subordinate_deduct_first_all;
                int subordinate_second_number;
                decimal subordinate_deduct_second_all;
                decimal subordinate_deduct_toDay;
                decimal subordinate_deduct_month_all;

                MySQLiteHelper.getSubordinate(sender, out subordinate_sum, out subordinate_deduct_all, out subordinate_first_number, out subordinate_deduct_first_all, out subordinate_second_number, out subordinate_deduct_second_all, out subordinate_deduct_toDay, out subordinate_deduct_month_all);

                string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 5).prompt.Replace("[昵称]", name).Replace("[下级总数]", subordinate_sum.ToString()).Replace("[总共提成]", subordinate_deduct_all.ToString()).Replace("[一级总数]", subordinate_first_number.ToString()).Replace("[一级提成]", subordinate_deduct_first_all.ToString()).Replace("[二级总数]", subordinate_second_number.ToString()).Replace("[二级提成]", subordinate_deduct_second_all.ToString()).Replace("[今日下级提成]", subordinate_deduct_toDay.ToString()).Replace("[本月下级提成]", subordinate_deduct_month_all.ToString()).Replace("\r\n", "\n");

                MainForm.wxHelper.SendMsg(sender, msg);
            }
            else
            {
                DataSet ds;
                int subordinate_sum; decimal subordinate_deduct_all;

                MySQLiteHelper.getQunSubordinate(sender, roomchat, out ds, out subordinate_sum, out subordinate_deduct_all);

                int countSub = 0; int countSave = 0; int countdead = 0;

                MyRoomChatclass room = MainForm.wxHelper.myRoomChatlist.Find(c => c.roomID.Equals(roomchat));

                if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                {
                    countSub = ds.Tables[0].Rows.Count;

                    if (room != null)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            if (room.members.Exists(c => c.id.Equals(dr["Account"].ToString())))
                            {
                                countSave++;
                            }
                            else
                            {
                                countdead++;
                            }
                        }
                    }
                }

                string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 4).prompt.Replace("[昵称]", name).Replace("[下级总数]", subordinate_sum.ToString()).Replace("[总共提成]", subordinate_deduct_all.ToString()).Replace("[邀请人数]", countSub.ToString()).Replace("[退群人数]", countdead.ToString()).Replace("[在群人数]", countSave.ToString()).Replace("\r\n", "\n");

                MainForm.wxHelper.SendMsg(roomchat, msg);
            }
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        private void orderInquiry(string sender, string name, string roomchat)
        {
            // Fills prompt 12 with the four order counts from orderInquiry and a link from
            // GetOrderRecordUrl for this sender.
            int todayCount = 0; int yesterdayCount = 0; int monthCount = 0; int lastMonthCount = 0;
            MySQLiteHelper.orderInquiry(sender, out todayCount, out yesterdayCount, out monthCount, out lastMonthCount);

            string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 12).prompt.Replace("[昵称]", name).Replace("[今日订单]", todayCount.ToString()).Replace("[昨日订单]", yesterdayCount.ToString()).Replace("[本月订单]", monthCount.ToString()).Replace("[上月订单]", lastMonthCount.ToString()).Replace("[订单记录]", MyConvertClass.GetOrderRecordUrl(sender, name)).Replace("\r\n", "\n");

            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
        }

        /// <summary>
        /// 个人信息
        /// </summary>
        private void personalInfo(string sender, string name, string roomchat)
        {
            // Collects thirteen values in one personalInfo call and fills prompt 6. Unsettled and
            // frozen commission pass through mTOi and the total commission through iTOm, all with
            // rate -1. The balance and withdrawal figures are used as returned.
            int ordersum; //总订单
            int unsettledCount; //未结算总数
            decimal unsettledCommission;//未结算金额
            int frozenCount; //冻结单子
            decimal frozenCommission;//冻结金额
            decimal balance;//当前账户余额
            decimal withdrawingAmount;//正在提现
            decimal withdrawnAmount;//提现总额
            string usergroup; //用户组名
            decimal totalCommission; //总佣金
            int subordinate_sum; //下级总数
            decimal subordinate_deduct_all; //总共提成
            string collectionAccount = string.Empty; //收款账号

            MySQLiteHelper.personalInfo(sender, out ordersum, out unsettledCount, out unsettledCommission, out frozenCount, out frozenCommission, out balance, out withdrawingAmount, out withdrawnAmount, out usergroup, out totalCommission, out subordinate_sum, out subordinate_deduct_all, out collectionAccount);

            string msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 6).prompt.Replace("[昵称]", name).Replace("[订单总数]", ordersum.ToString()).Replace("[未结算总数]", unsettledCount.ToString()).Replace("[未结算佣金]", MyConvertClass.mTOi(unsettledCommission, -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[冻结单子]", frozenCount.ToString()).Replace("[冻结金额]", MyConvertClass.mTOi(frozenCommission, -1).ToString()).Replace("[当前余额]", balance.ToString()).Replace("[正在提现]", withdrawingAmount.ToString()).Replace("[总共提现]", withdrawnAmount.ToString()).Replace("[用户组名]", usergroup).Replace("[总佣金]", MyConvertClass.iTOm(totalCommission, -1).ToString()).Replace("[下级总数]", subordinate_sum.ToString()).Replace("[总共提成]", subordinate_deduct_all.ToString()).Replace("[收款账号]", collectionAccount).Replace("[订单记录]", MyConvertClass.GetOrderRecordUrl(sender, name)).Replace("\r\n", "\n");

            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
        }

        /// <summary>
        /// 签到
        /// </summary>
        private void sign(string sender, string name, string roomchat)
        {
            // Check-in flow: enforce the interval since SignTime, optionally require a remaining
            // SignNum, then let probability decide the draw for the next check-in count. One
            // update is written and the result sent. The variable add first holds an optional SQL
            // fragment and is then reused for the reply text.
            DataSet ds = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='" + sender.Replace("'", "''") + "'");

            decimal red = 0;
            string add = "";

            // A member who has never checked in has a null SignTime and skips this test. Example:
            // interval 24 hours, last SignTime 20 hours ago: TotalHours 20 is below 24, so prompt
            // 14 explains the wait.
            if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["SignTime"]))
            {
                TimeSpan ts = DateTime.Now - Convert.ToDateTime(ds.Tables[0].Rows[0]["SignTime"]);
                if (!(ts.TotalHours >= MyUserSettings.User_SignTimeInterval))
                {
                    //还不到下一次签到时间
                    add = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 14).prompt.Replace("[昵称]", name).Replace("[失败原因]", "还不到下一次签到时间，每" + MyUserSettings.User_SignTimeInterval + "小时一次哦！").Replace("[上次签到时间]", ds.Tables[0].Rows[0]["SignTime"].ToString()).Replace("\r\n", "\n");

                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, add);
                    return;
                }
            }
            // When check-ins are tied to shopping, SignNum must be above zero. Otherwise SignNum
            // is only decremented when positive and is left alone at zero.
            if (MyUserSettings.User_SignAndShoping)
            {
                if (Convert.ToInt32(ds.Tables[0].Rows[0]["SignNum"]) == 0)
                {
                    //没有签到次数了，请获取签到次数后再次签到。
                    add = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 14).prompt.Replace("[昵称]", name).Replace("[失败原因]", "没有次数了").Replace("[上次签到时间]", ds.Tables[0].Rows[0]["SignTime"].ToString()).Replace("\r\n", "\n");

                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, add);
                    return;
                }
            }

            bool grabbed = probability(Convert.ToInt32(ds.Tables[0].Rows[0]["SignCount"]) + 1, out red);

            // Example: SignNum 3 gives the fragment ", SignNum = 2", which is spliced into
            // whichever update statement runs.
            if (Convert.ToInt32(ds.Tables[0].Rows[0]["SignNum"]) > 0)
            {
                add = ", SignNum = " + (Convert.ToInt32(ds.Tables[0].Rows[0]["SignNum"]) - 1);
            }

            string signsql = "";

            int SignCount = Convert.ToInt32(ds.Tables[0].Rows[0]["SignCount"]) + 1;

            // A win records a fund change first, then adds red to ResidualIntegral and SignTotal.
            // A miss only advances SignCount, decrements SignNum when applicable and stamps
            // SignTime, so a miss also starts a new interval.
            if (grabbed)
            {
                MyTableFundchange.add(sender, name, "+" + red, "抢红包", -1);

                decimal ResidualIntegral = Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]) + red;
                decimal SignTotal = Convert.ToDecimal(ds.Tables[0].Rows[0]["SignTotal"]) + red;
                signsql = "update sydarix_member set SignCount = " + SignCount + " ,ResidualIntegral = " + ResidualIntegral + " ,SignTotal = " + SignTotal + add + ",SignTime = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where Account ='" + sender.Replace("'", "''") + "'";//更新签到次数和积分余额
                add = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 13).prompt.Replace("[昵称]", name).Replace("[红包金额]", red.ToString()).Replace("[累计抢到]", (Convert.ToDecimal(ds.Tables[0].Rows[0]["SignTotal"]) + red).ToString()).Replace("[累计次数]", (Convert.ToInt32(ds.Tables[0].Rows[0]["SignCount"]) + 1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "\n");
            }
            else
            {
                signsql = "update sydarix_member set SignCount = " + SignCount + add + ",SignTime = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where Account ='" + sender.Replace("'", "''") + "'";//更新签到次数
                add = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 14).prompt.Replace("[昵称]", name).Replace("[失败原因]", "您运气不好，没有抢到，再接再厉哦！").Replace("[上次签到时间]", ds.Tables[0].Rows[0]["SignTime"].ToString()).Replace("\r\n", "\n");
            }

            MySQLiteHelper.tableUpd(signsql);

            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, add);
        }

        private bool probability(int signCount, out decimal red)
        {
            // The first check-in always pays. A later one falls into the first tier whose non-zero
            // bound exceeds signCount, and wins if a draw from 1 to 99 is at most that tier's
            // rate; past every bound nothing is paid. The amount is drawn in hundredths from 1 up
            // to just below the tier maximum (after iTOm), then divided by 100 and passed through
            // mTOi. Example: an iTOm result of 5 gives 0.01 to 4.99 before mTOi.
            bool ret = false;

            red = 0;

            Random ran = new Random();

            if (signCount == 1)
            {
                red = MyConvertClass.mTOi(Convert.ToDecimal(ran.Next(1, (int)Math.Floor(MyConvertClass.iTOm(MyUserSettings.User_FristSignSendMax, -1) * 100))) / 100, -1);
                ret = true;
            }
            else if (MyUserSettings.User_SignArea1 != 0 && signCount < MyUserSettings.User_SignArea1)
            {
                if (ran.Next(1, 100) <= MyUserSettings.User_SignArea1Rate)
                {
                    red = MyConvertClass.mTOi(Convert.ToDecimal(ran.Next(1, (int)Math.Floor(MyConvertClass.iTOm(MyUserSettings.User_SignArea1SendMax, -1) * 100))) / 100, -1);
                    ret = true;
                }
            }
            else if (MyUserSettings.User_SignArea2 != 0 && signCount < MyUserSettings.User_SignArea2)
            {
                if (ran.Next(1, 100) <= MyUserSettings.User_SignArea2Rate)
                {
                    red = MyConvertClass.mTOi(Convert.ToDecimal(ran.Next(1, (int)Math.Floor(MyConvertClass.iTOm(MyUserSettings.User_SignArea2SendMax, -1) * 100))) / 100, -1);
                    ret = true;
                }
            }
            else if (MyUserSettings.User_SignArea3 != 0 && signCount < MyUserSettings.User_SignArea3)
            {
                if (ran.Next(1, 100) <= MyUserSettings.User_SignArea3Rate)
                {
                    red = MyConvertClass.mTOi(Convert.ToDecimal(ran.Next(1, (int)Math.Floor(MyConvertClass.iTOm(MyUserSettings.User_SignArea3SendMax, -1) * 100))) / 100, -1);
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// 收款登记
        /// </summary>
        private void register(string sender, string name, string roomchat, string regName, string regAccount)
        {
            // Registers a collection account once per member, and a member who already has one
            // gets prompt 16. The account must not already be used by another member with the same
            // collection type, or prompt 25 is sent. A new registration stores name, account and
            // type, adds a random bonus, writes a fund change, and replies with prompt 15 showing
            // the old balance plus the bonus.
            DataSet ds = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='" + sender.Replace("'", "''") + "'");

            string sql = "select count(*) from sydarix_member where CollectionAccount = '" + regAccount.Replace("'", "''") + "' and CollectionType ='" + (MyUserSettings.User_Dengji_Alipay ? "支付宝" : "微信") + "'";
            string msg;
            if (string.IsNullOrEmpty(ds.Tables[0].Rows[0]["CollectionAccount"].ToString()))
            {
                if (MySQLiteHelper.countExist(sql))
                {
                    msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 25).prompt.Replace("[昵称]", name).Replace("[收款类型]", MyUserSettings.User_Dengji_Alipay ? "支付宝" : "微信").Replace("\r\n", "\n");
                }
                else
                {
                    // The bonus is drawn in hundredths between the minimum and maximum (after
                    // iTOm), upper bound excluded, then divided by 100 and passed through mTOi.
                    // Example: min 1 and max 2 after iTOm give 1.00 to 1.99 before mTOi.
                    decimal add = MyConvertClass.mTOi(Convert.ToDecimal(new Random().Next((int)Math.Floor(MyConvertClass.iTOm(MyUserSettings.User_BindAlipaySendMin, -1) * 100), (int)Math.Floor(MyConvertClass.iTOm(MyUserSettings.User_BindAlipaySendMax, -1) * 100))) / 100, -1);

                    //更新收款账户，并赠送积分
                    sql = "update sydarix_member set ResidualIntegral = ResidualIntegral + " + add + ",CollectionName ='" + regName.Replace("'", "''") + "', CollectionAccount ='" + regAccount.Replace("'", "''") + "', CollectionType ='" + (MyUserSettings.User_Dengji_Alipay ? "支付宝" : "微信") + "' where Account ='" + sender.Replace("'", "''") + "'";

                    if (MySQLiteHelper.tableUpd(sql))
                    {
                        MyTableFundchange.add(sender, name, "+" + add, "登记收款账号赠送", -1);

                        msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 15).prompt.Replace("[昵称]", name).Replace("[赠送金额]", add.ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[当前余额]", (Convert.ToDecimal(ds.Tables[0].Rows[0]["ResidualIntegral"]) + add).ToString()).Replace("\r\n", "\n");
                    }
                    else
                    {
                        msg = "数据库异常（登记），请联系客服！";
                    }
                }
            }
            else
            {
                msg = MyUserSettings.User_CMDTishiyu.Find(c => c.id == 16).prompt.Replace("[昵称]", name).Replace("[收款类型]", MyUserSettings.User_Dengji_Alipay ? "支付宝" : "微信");
            }

            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, msg);
        }

        /// <summary>
        /// 获取
        /// </summary>
        private string getpid(string roomchat, MyAliInfoClass AliUser)
        {
            // Private chats always use the account's default pid. In a group, the user group whose
            // GroupName ends with this room ID after its last '|' supplies GroupPid. For example,
            // "VIP|room42" applies to room "room42".
            string pid = AliUser.defaultPid;//已登录

            if (!string.IsNullOrEmpty(roomchat))
            {
                try
                {
                    // That pid is returned only if one of the account's adzones has it. Otherwise
                    // the empty result makes the caller send the not-logged-in prompt. With no
                    // matching group, Find returns null, the property read throws and the catch
                    // keeps the default pid. A matching group with an empty GroupPid also keeps
                    // it.
                    string userGroupPid = MyUserSettings.User_Groups.Find(c => c.GroupName.Split(new char[] { '|' })[c.GroupName.Split(new char[] { '|' }).Length - 1].Equals(roomchat)).GroupPid;

                    if (!string.IsNullOrEmpty(userGroupPid))
                    {
                        foreach (UserGuide guide in AliUser.UserGuides)
                        {
                            foreach (UserAdzone adzone in guide.Adzones)
                            {
                                if (adzone.Pid == userGroupPid)
                                {
                                    return userGroupPid;
                                }
                            }
                        }

                        return string.Empty;//获取不到会员组的pid 则不回复任何结果
                    }
                }
                catch { }
            }

            return pid;
        }

        /// <summary>
        /// 联盟未登录提示
        /// </summary>
        public string getmsg19(string name)
        {
            // Prompt 19 with the nickname filled in is the shared reply for every conversion path
            // when the account is not logged in or no usable pid was found.
            return MyUserSettings.User_CMDTishiyu.Find(c => c.id == 19).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
        }
    }
}
