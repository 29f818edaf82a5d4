/*
 * Turns a member's chat request into a product reply: a keyword search, a pasted link or a robot
 * code each yield a product, which is converted into an affiliate link and Tkl value and sent back
 * through MainForm.wxHelper, to the group when roomchat is set and otherwise to the sender.
 * Keyword and link requests query the affiliate search endpoint with the account cookie, and
 * sendGoods prefers listings whose coupon FindPrice accepts, picking one at random. getGoodsHigh
 * must run before any reply is built, because it fills MaxCommissionRate, Tkl, LongLink and
 * GoodsLink, which getComm and the message builders read. Reply text comes from user-configured
 * templates whose bracketed placeholders are replaced with product values.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Newtonsoft.Json;



namespace SYDARIX
{
    /// <summary>
    /// 领取通过淘宝客赚钱的功能实现
    /// </summary>
    class CouponGoods
    {
        /// <summary>
        /// 转链
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="name"></param>
        /// <param name="roomchat"></param>
        /// <param name="keywords"></param>
        /// <param name="AliUser"></param>
        /// <param name="pid"></param>
        public void getCouponGoods(string sender,string name,string roomchat, string keywords, MyAliInfoClass AliUser, string pid)
        {
          

            // Requests page 1 with 10 results; the keyword is URL-encoded as UTF-8 so that
            // non-ASCII keywords survive the query string.
            string url = string.Format("http://pub.alimama.com/items/search.json?queryType=0&q={0}&toPage={1}&dpyhq=1&sortType=9&perPageSize={2}", HttpUtility.UrlEncode(keywords, Encoding.UTF8), 1, 10);
            MyHttpRequest hr = new MyHttpRequest();
            hr.SetDefault();
            hr.TimeOut = 10000;
            // The account cookie authenticates the search; the response is parsed into
            // SearchJson.Search, and IsOk reports whether parsing worked.
            string retHtml = hr.HttpRequest(url, AliUser.AliCookie);
            bool IsOk = false;
            SearchJson.Search goods = new SearchJson.Search();
            goods = JsonFormat.Str_To_Class<SearchJson.Search>(retHtml, out IsOk);
            // A failed request, a parse failure or a missing page list falls through to template
            // 20; an empty page list still enters this branch and is handled by sendGoods.
            if (IsOk && goods != null && goods.Data != null && goods.Data.PageList != null)
            {
                List<SearchJson.PageList> mList = new List<SearchJson.PageList>();
                mList.AddRange( goods.Data.PageList);
                // Listings are ordered by Biz30day, highest first; the order carries into
                // sendGoods' filtered list, but the final pick there is random.
                mList = mList.OrderByDescending(ci => ci.Biz30day).ToList();


                //下面的所有操作都需要对商品进行判断，是否符合优惠卷查找条件
                sendGoods(sender, name, roomchat, mList,pid, AliUser, true);

            }
            else
            {
                // Reply target rule used throughout: a non-empty roomchat means a group chat, so
                // the reply goes there; otherwise it goes to the sender.
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg20(name));     
                
            }

        }



        /// <summary>
        /// Handles a pasted link: GetGoodsID resolves it to an item id, which is then searched as a
        /// plain item URL so that the search returns that listing with its coupon and rates.
        /// </summary>
        public void getGoodsForUrl(string sender, string name, string roomchat, string keywords, MyAliInfoClass AliUser, string pid)
        {          

            //获取商品地址里面的ID
            MyHttpRequest hr = new MyHttpRequest();
            bool IsOk = false;
            string url = string.Empty;
            bool succ = false;
            string goodsid = GetGoodsID(keywords,out succ);
            // Only the returned id is checked and succ is not consulted, so an id returned early
            // by the a.m.taobao. branch also passes.
            if (string.IsNullOrEmpty(goodsid))
            {
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "不支持转换，请发送正确的商品链接");
                return;
            }
            // The query is an item URL built from the id rather than a keyword, with up to 100
            // results per page.
            url = string.Format("http://pub.alimama.com/items/search.json?q={0}&toPage={1}&perPageSize={2}", "http://item.taobao.com?id=" + goodsid, 1, 100);
            hr.SetDefault();
            hr.TimeOut = 10000;
            string retHtml = hr.HttpRequest(url, AliUser.AliCookie); ;
            IsOk = false;
            SearchJson.Search goods = new SearchJson.Search();
            goods = JsonFormat.Str_To_Class<SearchJson.Search>(retHtml, out IsOk);
            if (IsOk && goods != null && goods.Data != null && goods.Data.PageList != null)
            {
                List<SearchJson.PageList> mList = new List<SearchJson.PageList>();
                mList.AddRange(goods.Data.PageList);
                mList = mList.OrderByDescending(ci => ci.Biz30day).ToList();

                // IsGuide false selects the conversion templates (id 21) instead of the guide
                // templates.
                sendGoods(sender, name, roomchat, mList, pid, AliUser, false);

            }
            else
            {
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg20(name));
            }

        }

        /// <summary>
        /// Handles a robot code: MyInsideCoupon.getGoodsForRobotId looks it up and yields a stored
        /// product plus mUid, which is passed to getGoodsHigh as the activity id and so bypasses
        /// the coupon comparison there.
        /// </summary>
        public void getGoodsForJqm(string sender, string name, string roomchat, string jqm, MyAliInfoClass AliUser, string pid)
        {
            //从缓存中获取相关信息
            AliGoodsInfo mGoods = new AliGoodsInfo();
            string mUid = "";
            if (MyInsideCoupon.getGoodsForRobotId(jqm,out mGoods,out mUid))
            {
                // Stored products without a coupon amount get a fresh search by item id, used only
                // to refresh IsMarketingPlan and TkRate from the first listing; unlike the other
                // entry points, an empty list counts as failure here.
                if (mGoods.QuanPrice == 0)
                {

                    string url = string.Format("http://pub.alimama.com/items/search.json?q={0}&toPage={1}&perPageSize={2}", "http://item.taobao.com?id=" + mGoods.GoodsID, 1, 100);
                    MyHttpRequest hr = new MyHttpRequest();
                    hr.SetDefault();
                    hr.TimeOut = 10000;
                    string retHtml = hr.HttpRequest(url, AliUser.AliCookie); ;
                    bool IsOk = false;
                    SearchJson.Search goods = new SearchJson.Search();
                    goods = JsonFormat.Str_To_Class<SearchJson.Search>(retHtml, out IsOk);

                    //判断获取商品是否成功
                    if (IsOk && goods != null && goods.Data != null && goods.Data.PageList != null && goods.Data.PageList.Count()!=0)
                    {
                        mGoods.IsMarketingPlan = goods.Data.PageList[0].TkMktStatus != null && goods.Data.PageList[0].TkMktStatus > 0 ? true : false;
                        mGoods.TkRate = goods.Data.PageList[0].TkRate;
                    }
                    else
                    {
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg20(name));
                        return;
                    }
                }


                // Passing mUid as activityId makes getGoodsHigh append it to the click URL
                // directly.
                getGoodsHigh(mGoods, pid, AliUser.MemberID, AliUser.HighAPIToken, MyUserSettings.User_AppKey, MyUserSettings.User_AppSecret, sender, AliUser.AliCookie, mUid);
               
                //转链失败
                if (string.IsNullOrEmpty(mGoods.Tkl) || mGoods.MaxCommissionRate == 0)
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsgJqmErr());
                    return;
                }
              
               
                decimal Comm = getComm(mGoods.LastPrice, mGoods.MaxCommissionRate, mGoods.Qq, mGoods.Tk3rdRate);
                MainForm._DisLog("会员" + name + "[" + sender + "]查看商品的佣金：" + Comm + "元，佣金比例：" + mGoods.MaxCommissionRate + "%");

                // Unlike sendGoods, this path always uses the has-coupon template and writes no
                // track record.
                if (MyUserSettings.User_OpenSendUrl)
                {
                  
                    // Card text: placeholders are replaced with prices and the converted
                    // commission, and line breaks become an XML line-feed character reference for
                    // the card description.
                    string reply = MyUserSettings.User_HaveCouponReply.Replace("[商品价格]", mGoods.GoodsPrice.ToString()).Replace("[优惠券优惠金额]",
                      mGoods.QuanPrice.ToString()).Replace("[券后价格]", mGoods.LastPrice.ToString()).Replace("[返利金额]", MyConvertClass.mTOi(MyConvertClass.getBindcomm(Comm), -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "&#x000A;");
                    // The image URL gets an http: prefix, so GoodsImgUrl is expected to start with
                    // //.
                    MainForm.wxHelper.SendUrl(string.IsNullOrEmpty(roomchat) ? sender : roomchat, mGoods.GoodsTitle, reply, mGoods.GoodsLink, "http:" + mGoods.GoodsImgUrl);

                }
                else
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg2(sender, name, roomchat, mGoods, false));
                }

            }
            else
            {
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, "不能识别该机器人口令");
            }

        }

        /// <summary>
        /// Commission in currency units, rounded to 2 decimals with halves going away from zero, so
        /// a raw 3.125 becomes 3.13. Rates are percentages: lastPrice 50 and rate 20 give 50*20/100
        /// = 10.00. When qq is true, Tk3rdRate percent is removed as well: with Tk3rdRate 10 the
        /// same inputs give 50*20*90/10000 = 9.00, and the 10000 divisor covers both percentages.
        /// </summary>
        private  decimal getComm(double lastPrice, double maxCommissionRate, bool qq, double Tk3rdRate)
        {
            decimal mComm = 0;
            //判断是否有三方佣金
            if (qq)
            {
                mComm = Convert.ToDecimal(Math.Round(lastPrice * maxCommissionRate * (100 - Tk3rdRate) / (10000), 2, MidpointRounding.AwayFromZero));
            }
            else
            {
                mComm = Convert.ToDecimal(Math.Round(lastPrice * maxCommissionRate / 100, 2, MidpointRounding.AwayFromZero));
            }

            return mComm;
        }

        //对可用商品进行操作
        private void sendGoods(string sender, string name, string roomchat,List<SearchJson.PageList> templist, string pid, MyAliInfoClass AliUser,bool IsGuide)
        {

            // Listings that pass FindPrice; if none pass, one is drawn from the full list instead,
            // so a listing whose coupon fails the check can still be sent.
            List<SearchJson.PageList> templistSucc = new List<SearchJson.PageList>();
            int index = -1;
            for (int i = 0; i < templist.Count; i++)
            {
                if (FindPrice(templist[i]))
                {
                    templistSucc.Add(templist[i]);
                }
            }

            // Only an empty search result reaches the else branch; the filter alone never stops a
            // reply.
            if (templist.Count > 0)
            {
             
                AliGoodsInfo mGoods = new AliGoodsInfo();
                //符合所有条件的优惠券商品，直接显示
                if (templistSucc.Count != 0)
                {
                    // Random.Next excludes its upper bound and the list is non-empty here, so
                    // index always stays within range.
                    index = new Random().Next(0, templistSucc.Count);
                    mGoods = getCouponGoods(templistSucc[index]);
                }
                else
                {
                    index = new Random().Next(0, templist.Count);
                    mGoods = getCouponGoods(templist[index]);
                }

                // No activity id is passed, so getGoodsHigh compares any stored inner coupon with
                // the listing's own coupon.
                getGoodsHigh(mGoods, pid, AliUser.MemberID, AliUser.HighAPIToken, MyUserSettings.User_AppKey, MyUserSettings.User_AppSecret, sender, AliUser.AliCookie);

                //转链失败
                if (string.IsNullOrEmpty(mGoods.Tkl) || mGoods.MaxCommissionRate == 0)
                {
                    MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsgHighErr());
                    return;
                }

                //获取佣金无论是否开启返利都显示
                decimal Comm = getComm(mGoods.LastPrice, mGoods.MaxCommissionRate, mGoods.Qq, mGoods.Tk3rdRate);
                MainForm._DisLog("会员" + name + "[" + sender + "]查看商品的佣金：" + Comm + "元，佣金比例：" + mGoods.MaxCommissionRate + "%");


                //记录订单
                MySQLiteHelper.trackInsert(mGoods.GoodsID, sender, pid, roomchat);


                //有优惠券时
                if (mGoods.QuanPrice > 0)
                {
                    // QuanPrice here is the final value after getGoodsHigh, which may have swapped
                    // in a larger inner coupon. User_OpenSendUrl chooses a link card built from
                    // User_HaveCouponReply; otherwise a text reply from getmsg2 is sent.
                    if (MyUserSettings.User_OpenSendUrl)
                    {
                        string reply = MyUserSettings.User_HaveCouponReply.Replace("[商品价格]", mGoods.GoodsPrice.ToString()).Replace("[优惠券优惠金额]",
                            mGoods.QuanPrice.ToString()).Replace("[券后价格]", mGoods.LastPrice.ToString()).Replace("[返利金额]", MyConvertClass.mTOi(MyConvertClass.getBindcomm(Comm), -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "&#x000A;");
                        MainForm.wxHelper.SendUrl(string.IsNullOrEmpty(roomchat) ? sender : roomchat, mGoods.GoodsTitle, reply, mGoods.GoodsLink, "http:" + mGoods.GoodsImgUrl);

                    }
                    else
                    {
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg2(sender, name, roomchat, mGoods, IsGuide));

                    }
                }
                else//没有优惠券的情况下
                {
                    // The same card-or-text choice for products without a coupon, using
                    // User_NoCouponReply or getmsg3.
                    if (MyUserSettings.User_OpenSendUrl)
                    {

                        string reply = MyUserSettings.User_NoCouponReply.Replace("[商品价格]", mGoods.GoodsPrice.ToString()).Replace("[优惠券优惠金额]",
                         mGoods.QuanPrice.ToString()).Replace("[券后价格]", mGoods.LastPrice.ToString()).Replace("[返利金额]", MyConvertClass.mTOi(MyConvertClass.getBindcomm(Comm), -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "&#x000A;");
                        MainForm.wxHelper.SendUrl(string.IsNullOrEmpty(roomchat) ? sender : roomchat, mGoods.GoodsTitle, reply, mGoods.GoodsLink, "http:" + mGoods.GoodsImgUrl);
                    
                    }
                    else
                    {
                        MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg3(name, mGoods, IsGuide));
                    }
                }
            }
            else
            {
                MainForm._DisLog("会员" + name + "[" + sender + "]查看的商品没有参加淘客推广");
                MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomchat) ? sender : roomchat, getmsg20(name));
            }


        }

        /// <summary>
        /// Returns false when the price is below the coupon's threshold or the current time falls
        /// outside the coupon's effective dates; a CouponStartFee of 0 means no threshold. For
        /// example, CouponStartFee 100 with ZkPrice 80 rejects the listing.
        /// </summary>
        public bool FindPrice(SearchJson.PageList item)
        {
            DateTime StartTime = new DateTime(1990, 01, 01);
            DateTime EndTime = new DateTime(1990, 01, 01);
            try
            {
                // Both dates must be exactly yyyy-MM-dd. A missing or differently formatted date
                // throws, and the catch resets both dates to the long-past fallback, so such
                // listings fail the end-date test.
                StartTime = DateTime.ParseExact(item.CouponEffectiveStartTime, "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
                EndTime = DateTime.ParseExact(item.CouponEffectiveEndTime, "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
                StartTime = new DateTime(1990, 01, 01);
                EndTime = new DateTime(1990, 01, 01);

            }


            // The start is compared with the current time but the end only with today's date, so a
            // coupon stays valid through the whole of its end day.
            if ((item.CouponStartFee != 0 && item.ZkPrice < item.CouponStartFee)
                || DateTime.Now < StartTime || DateTime.Now.Date > EndTime)
            {

                return false;
            }

            return true;
        }



        /// <summary>
        /// Maps one search listing to an AliGoodsInfo with LastPrice = ZkPrice - CouponAmount, so
        /// 59.9 minus 10 gives 49.9. Tkl starts empty and Qq, Tk3rdRate, Ty and Dtk are reset, so
        /// getGoodsHigh must run before the result is sent.
        /// </summary>
        public AliGoodsInfo getCouponGoods(SearchJson.PageList item)
        {

            AliGoodsInfo couponGoods = new AliGoodsInfo()
            {
                GoodsID = item.AuctionId.ToString(),
                GoodsTitle = MyConvertClass.ReplaceHtmlTag(item.Title, 0),
                GoodsImgUrl = item.PictUrl,
                QuanPrice = item.CouponAmount,
                LastPrice = item.ZkPrice - item.CouponAmount,
            };

            // CouponShortLink may be null in the listing, in which case it becomes an empty
            // string.
            couponGoods.ShortLink = item.CouponShortLink == null ? "" : item.CouponShortLink.ToString();
            // The raw coupon link is kept here; getGoodsHigh later reduces it to its activityid
            // value.
            couponGoods.CouponLink = item.CouponLink;
            couponGoods.Tkl = "";
            couponGoods.TkRate = item.TkRate;
            couponGoods.Nick = item.Nick;
            couponGoods.Sellnum30 = item.Biz30day + "";
            couponGoods.GoodsPrice = item.ZkPrice;
            couponGoods.Qq = false;
            couponGoods.Tk3rdRate = 0;
            couponGoods.Ty = false;
            couponGoods.Dtk = false;
            couponGoods.IsMarketingPlan = item.TkMktStatus != null && item.TkMktStatus > 0 ? true : false;
            return couponGoods;

        }


        //获取高效转链
        public void getGoodsHigh(AliGoodsInfo couponGoods, string pid, string MemberID, string token, string AppKey, string AppSecret, string sender, MyHttpCookie AliCookie, string activityId = "")
        {

            // Changes couponGoods in place and returns nothing; callers detect failure by an empty
            // Tkl or a MaxCommissionRate of 0. GetHigh returns a non-null object on every path, so
            // only Result and Data need checking.
            JsonAPIHighClass.JsonAPIHighInfo jsonInfo = GetHigh(couponGoods.GoodsID, pid, token);

            // Without Result.Data, nothing on couponGoods changes; only the re-authorisation check
            // in the else branch runs.
            if (jsonInfo.Result != null && jsonInfo.Result.Data != null)
            {
                //首先更新佣金数据
                if (!string.IsNullOrEmpty(jsonInfo.Result.Data.MaxCommissionRate))
                {
                    // A non-numeric rate leaves MaxCommissionRate as it was.
                    try
                    {
                        couponGoods.MaxCommissionRate = Convert.ToDouble(jsonInfo.Result.Data.MaxCommissionRate);
                    }
                    catch
                    {

                    }
                }

               

                //判断是否有券ID和券优惠金额
                string mShowLongLink = jsonInfo.Result.Data.CouponClickUrl;

                // activityId is given only by getGoodsForJqm; when present it is appended as it is
                // and the coupon comparison is skipped.
                if (string.IsNullOrEmpty(activityId))
                {
                    //判断使用内部券和外部券，取优惠最大的那个
                    double innerPrice = 0;
                    string innerActivityId = "";
                    // A stored inner coupon wins only when it is strictly larger than the
                    // listing's coupon; QuanPrice and LastPrice are then recomputed, so GoodsPrice
                    // 100 with an inner coupon of 30 gives LastPrice 70.
                    if (MyInsideCoupon.getGoodsForGoodsId(couponGoods.GoodsID, out innerPrice, out innerActivityId) && innerPrice > couponGoods.QuanPrice)
                    {
                        couponGoods.QuanPrice = innerPrice;
                        couponGoods.LastPrice = couponGoods.GoodsPrice - couponGoods.QuanPrice;
                        mShowLongLink = mShowLongLink + "&activityId=" + innerActivityId;
                    }
                    else
                    {
                        // Otherwise the listing's CouponLink is reduced to its activityid value: a
                        // URL without activityid= is cleared, and a value without http is used as
                        // it stands.
                        if (!string.IsNullOrEmpty(couponGoods.CouponLink))
                        {
                            if (couponGoods.CouponLink.Contains("http"))
                            {
                                if (couponGoods.CouponLink.Contains("activityid="))
                                {
                                    couponGoods.CouponLink = MyConvertClass.SubString(couponGoods.CouponLink, "activityid=", "\"");
                                }
                                else
                                {
                                    couponGoods.CouponLink = "";
                                }
                            }

                            if (!string.IsNullOrEmpty(couponGoods.CouponLink))
                            {
                                mShowLongLink = mShowLongLink + "&activityId=" + couponGoods.CouponLink;
                            }


                        }
                    }
                }
                else
                {
                    mShowLongLink = mShowLongLink + "&activityId=" + activityId;
                }


                string avmHtml = string.Empty;
                string searchkey = string.Empty;
                string oldLongLink = string.Empty;
                // Only products without a coupon try MyHighCommission. When it returns a link,
                // that link replaces the whole built link, and a non-empty searchkey becomes the
                // Tkl source, which skips the Tkl creation below.
                if (couponGoods.QuanPrice == 0)
                {
                    if (MyHighCommission.getHighCommission(couponGoods, pid, AliCookie, out oldLongLink, out searchkey))
                    {
                        if (!string.IsNullOrEmpty(oldLongLink))
                        {
                            mShowLongLink = oldLongLink;

                            if (!string.IsNullOrEmpty(searchkey))
                            {
                                avmHtml = searchkey;
                            }
                        }
                    }
                }

                // CouponLink is overwritten with the API click URL, so the activity id derived
                // above survives only inside LongLink.
                couponGoods.CouponLink = jsonInfo.Result.Data.CouponClickUrl;
                couponGoods.LongLink = mShowLongLink;

                //淘口令的三种获取方式
                if (string.IsNullOrEmpty(avmHtml))
                {
                    string mTkl = string.Empty;
                    //第一种高效：如果设置了AppKey和AppSecert则直接生成
                    if (AppKey != string.Empty && AppSecret != string.Empty)
                    {

                        // With an app key and secret configured, the Tkl is created through
                        // MyTBAPIClass from the final long link; MemberID must parse as a 64-bit
                        // integer.
                        WirelessShareTpwdCreateResponse sp = MyTBAPIClass.getSharePassword(Convert.ToInt64(MemberID), mShowLongLink, couponGoods.GoodsTitle, couponGoods.GoodsImgUrl, AppKey, AppSecret);
                        if (sp != null && sp.Model != null)
                        {
                            mTkl = sp.Model;
                        }

                    }

                    //第二种普通：利用淘宝客后台转链，但是不能发送宝贝卡片
                    if (string.IsNullOrEmpty(mTkl))
                    {
                        // Fallback when no key is set or the first call returned nothing; if this
                        // also fails, the method logs and returns with Tkl empty and GoodsLink
                        // unset, which callers report as a conversion failure.
                        mTkl = MyTBAPIClass.getSharePassword(mShowLongLink, couponGoods.GoodsImgUrl, couponGoods.GoodsTitle); ;
                        if (!string.IsNullOrEmpty(mTkl))
                        {
                            couponGoods.Tkl = MyConvertClass.tklChange(mTkl);
                            mTkl = string.Empty;
                        }
                        else
                        {
                            MainForm._DisLog("淘口令获取失败,请设置AppKey");
                            return;
                        }

                    }
                    else
                    {
                        couponGoods.Tkl = MyConvertClass.tklChange(mTkl);
                        mTkl = string.Empty;
                    }

                }
                else
                {
                    // The searchkey from MyHighCommission is used directly as the Tkl source.
                    couponGoods.Tkl = MyConvertClass.tklChange(avmHtml);

                  

                }

                // GoodsLink is built last from the Tkl and the long link, so it exists only when a
                // Tkl was obtained.
                couponGoods.GoodsLink = MyConvertClass.GetGoodsUrl(sender, couponGoods.GoodsID, couponGoods.Tkl, couponGoods.LongLink, "http:" + couponGoods.GoodsImgUrl, couponGoods.GoodsTitle);
            }
            else
            {
                // Code "27" triggers a re-login through MainForm._ApiLogin; the forceApplyHighApi
                // flag lets that happen only once while the flag stays set.
                if (jsonInfo != null && jsonInfo.Code != null &&  jsonInfo.Code == "27")
                {
                    MainForm._DisLog("API转链授权已失效!重新授权!");
                    if (!MainForm.forceApplyHighApi)
                    {
                        MainForm.forceApplyHighApi = true;
                        MainForm._ApiLogin();
                    }
                }
            }


        }

        /// <summary>
        /// Posts the item id, ad-zone id, site id and token as a form body to the conversion
        /// service and parses the JSON answer. The pid is split on underscores, with part 2 as the
        /// site id and part 3 as the ad-zone id, so a_b_c_d gives site c and ad-zone d; a pid with
        /// fewer than four parts throws and an empty result is returned.
        /// </summary>
        public JsonAPIHighClass.JsonAPIHighInfo GetHigh(string goodsid, string pid, string token)
        {
            //构造一个高效转链url
            JsonAPIHighClass.JsonAPIHighInfo mRes = new JsonAPIHighClass.JsonAPIHighInfo();
            MyHttpRequest hr = new MyHttpRequest();
            string sUrl = string.Empty;
            string adzoneId = string.Empty;
            string siteId = string.Empty;
            bool succ = false;
            try
            {
                adzoneId = pid.Split('_')[3];
                siteId = pid.Split('_')[2];
            }
            catch
            {
                return mRes;
            }



            // platform is fixed at 1.
            string mData = "item_id=" + goodsid + "&adzone_id=" + adzoneId + "&platform=1&site_id=" + siteId + "&token=" + token;

            hr.SetDefault();
            hr.Method = "POST";
            hr.PostData = Encoding.UTF8.GetBytes(mData);
            string mRet = hr.HttpRequest("http://highapi.example/highapi.php", null);
            // A failed parse yields an empty JsonAPIHighInfo instead of null, so callers can read
            // Result without checking the object itself.
            mRes = JsonFormat.Str_To_Class<JsonAPIHighClass.JsonAPIHighInfo>(mRet, out succ);
            if (mRes != null)
            {
                return mRes;
            }
            else
            {
                return new JsonAPIHighClass.JsonAPIHighInfo();
            }

        }

        /// <summary>
        /// Builds the text reply for a product with a coupon: template 2 for keyword searches
        /// (IsGuide) or template 21 for link and robot-code conversions, both looked up by id in
        /// User_CMDTishiyu, which must contain them. The commission is recomputed with getComm and
        /// passed through getBindcomm and mTOi before insertion.
        /// </summary>
        public string getmsg2(string sender, string name, string roomchat, AliGoodsInfo couponGoods, bool IsGuide)
        {

            string sendtemp = "";
            decimal Comm = MyConvertClass.getBindcomm(getComm(couponGoods.LastPrice, couponGoods.MaxCommissionRate, couponGoods.Qq, couponGoods.Tk3rdRate));

            if (IsGuide)
            {
                sendtemp = MyUserSettings.User_CMDTishiyu.Find(x => x.id == 2).prompt.Replace("[商品标题]", couponGoods.GoodsTitle)
                   .Replace("[商品价格]", couponGoods.GoodsPrice + "").Replace("[优惠券优惠金额]", couponGoods.QuanPrice + "").Replace("[券后价格]", couponGoods.LastPrice + "")
                   .Replace("[淘口令]", couponGoods.Tkl).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[返利金额]", MyConvertClass.mTOi(Comm, -1) + "").Replace("[昵称]", name).Replace("\r\n", "\n");
            }
            else
            {
                // Template 21 uses the placeholder [优惠券金额] for the coupon, not the [优惠券优惠金额] used
                // by template 2.
                sendtemp = MyUserSettings.User_CMDTishiyu.Find(x => x.id == 21).prompt.Replace("[昵称]", name).Replace("[商品标题]", couponGoods.GoodsTitle).Replace("[商品价格]", couponGoods.GoodsPrice + "").
                    Replace("[优惠券金额]", couponGoods.QuanPrice + "").Replace("[返利金额]", MyConvertClass.mTOi(Comm, -1) + "").Replace("[积分名称]", MyUserSettings.User_IntegralName)
                    .Replace("[淘口令]", couponGoods.Tkl).Replace("[券后价格]", couponGoods.LastPrice + "").Replace("\r\n", "\n");
            }

            // A short order link is requested only when the template contains its placeholder, so
            // no extra call is made otherwise.
            if (sendtemp.Contains("[下单短链]"))
            {
                sendtemp = sendtemp.Replace("[下单短链]", MyConvertClass.GetShortUrlForAll(couponGoods.GoodsLink));
            }


            //初始模板中的回复
            return sendtemp;

        }
        /// <summary>
        /// Text reply for a product without a coupon: the guide template 3 has no coupon or
        /// after-coupon values, while other requests reuse template 21 just as getmsg2 does.
        /// </summary>
        public string getmsg3(string name, AliGoodsInfo couponGoods, bool IsGuide)
        {
            string sendtemp = "";

            decimal Comm = MyConvertClass.getBindcomm(getComm(couponGoods.LastPrice, couponGoods.MaxCommissionRate, couponGoods.Qq, couponGoods.Tk3rdRate));
            if (IsGuide)
            {
                sendtemp = MyUserSettings.User_CMDTishiyu.Find(x => x.id == 3).prompt.Replace("[商品标题]", couponGoods.GoodsTitle)
                .Replace("[商品价格]", couponGoods.GoodsPrice + "")
                .Replace("[淘口令]", couponGoods.Tkl).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[返利金额]", MyConvertClass.mTOi(Comm, -1) + "").Replace("[昵称]", name).Replace("\r\n", "\n");
            }
            else
            {
                sendtemp = MyUserSettings.User_CMDTishiyu.Find(x => x.id == 21).prompt.Replace("[昵称]", name).Replace("[商品标题]", couponGoods.GoodsTitle).Replace(
                    "[商品价格]", couponGoods.GoodsPrice + "").Replace("[优惠券金额]", couponGoods.QuanPrice + "").Replace("[返利金额]", MyConvertClass.mTOi(Comm, -1) + "").Replace("[积分名称]", MyUserSettings.User_IntegralName).
                    Replace("[淘口令]", couponGoods.Tkl).Replace("[券后价格]", couponGoods.LastPrice + "").Replace("\r\n", "\n");
            }

            if (sendtemp.Contains("[下单短链]"))
            {
                sendtemp = sendtemp.Replace("[下单短链]", MyConvertClass.GetShortUrlForAll(couponGoods.GoodsLink));
            }
            //初始模板中的回复
            return sendtemp;

        }

        /// <summary>
        /// Reply for searches that fail or return nothing; only the nickname is filled in.
        /// </summary>
        public string getmsg20(string name)
        {
            string sendtemp = "";

            sendtemp = MyUserSettings.User_CMDTishiyu.Find(x => x.id == 20).prompt.Replace("[昵称]", name).Replace("\r\n", "\n");
            //初始模板中的回复
            return sendtemp;

        }



        /// <summary>
        /// Fixed text used when getGoodsHigh yields no Tkl or commission on the search paths.
        /// </summary>
        public string getmsgHighErr()
        {

            return "此商品转换失败，请稍后重试！";
        }

        /// <summary>
        /// Fixed text for the same failure on the robot-code path.
        /// </summary>
        public string getmsgJqmErr()
        {

            return "此商品可能已经下架，请查询其他商品！";
        }


        public string getmsgLimit()
        {

            return "有会员正在查询该商品，请稍后再试";
        }


        //********工具***********


        //处理淘宝客链接，支持所有链接的处理
        private string GetGoodsID(string res, out bool succ)
        {
            // Pulls an item id out of free text that may contain a product link, a click link or
            // another link on the listed hosts, and fetches short links over the network to find
            // where they lead. It returns the id digits or an empty string. HTML entities are
            // decoded first so that encoded characters in pasted links become literal.
            res = HttpUtility.HtmlDecode(res);
            // These three replacements turn every line-break style into CRLF: CRLF and LF become
            // CR, and then each CR becomes CRLF.
            res = res.Replace("\r\n", "\r");
            res = res.Replace("\n", "\r");
            res = res.Replace("\r", "\r\n");
            succ = false;
            // Verbose-mode pieces of a general URL matcher: top-level domains, host names, the
            // characters that end a link (including full-width brackets and comma), paths and
            // ports.
            var topDomains = @"(?x-i:com\b        
     |edu\b        
     |biz\b        
     |in(?:t|fo)\b 
     |mil\b        
     |net\b        
     |org\b        
     |[a-z][a-z]\b 
)                   
";
            var dom_pat = @"(?:(?i:[a-z0-9]|[a-z0-9][-a-z0-9]*[a-z0-9])\.)+" + topDomains;
            var stop_chars = ";\"'<>()\\[\\]{}\\s\\x7F-\\xFF【】，";
            var special_trailing_chars = "!.,?";
            var cont_pat = @"[^" + stop_chars + special_trailing_chars + "]";
            var special_trailing_pat = "[" + special_trailing_chars + "]";
            var path_pat = @"/" + cont_pat + @"*(" + special_trailing_pat + "+" + cont_pat + @"+)*";
            // Accepts port numbers up to 65535.
            var port_pat = @"(?:                          
  [0-5]?[0-9]{1,4}           
  |                          
  6(?:                       
     [0-4][0-9]{3}           
     |                       
     5(?:                    
        [0-4][0-9]{2}        
        |                    
        5(?:                 
           [0-2][0-9]        
           |                 
           3[0-5]            
         )                   
      )                      
   )                         
)";
            // A link either starts with ftp, http or https followed by a dotted host, or is a bare
            // domain, and may be followed by a port and a path.
            var web_pat = @"(?x:                                                
  \b                                               
  (?:                                               
    (?: ftp | http s? ): // [-\w]+(\.\w[-\w]*)+ 
   |                                                
    " + dom_pat + @"                                
  )                                                 
  (?: : " + port_pat + " )?                             " +
@"  (?: " + path_pat + ")?" +
@"                            
)";

            //只请求淘宝系的链接（短链接、活动页）
            var tb_host = @"^(?:https?://)?(?:[-\w]+\.)*(?:taobao\.com|tmall\.com|juhuasuan\.com|b1yt\.com|zmnxbc\.com)(?:[:/?#]|$)";
            // tb_host requires the host to end in one of the listed domains, with or without a
            // scheme and subdomains.
            string outputString = string.Empty;
            string mUrlPath = string.Empty;


            // Matches are scanned in order, and once succ is true later matches are ignored; paths
            // that leave succ false let a later match overwrite mUrlPath.
            foreach (Match match in Regex.Matches(res, web_pat))
            {
                if (match.Success && !succ)
                {
                    outputString = match.Groups[0].Value;
                    if ((res.Contains(match.Groups[0].Value)))
                    {
                        //专门兼容邀请码
                        if (outputString.Contains("a.m.taobao."))
                        {

                            // Returns at once with the digits from i<digits>.htm, or with an empty
                            // string when the link lacks that form.
                            return new Regex(@"i(\d{8,15})\.htm").Match(outputString).Groups[1].Value;

                        }
                        //直接是商品链接
                        if (outputString.Contains("id="))
                        {

                            // A link on these hosts that already carries id= is taken as the
                            // product link without any request.
                            if (outputString.Contains(".taobao.") || outputString.Contains(".tmall.") || outputString.Contains(".juhuasuan.com") || outputString.ToLower().Contains(".yao.95095."))
                            {
                                succ = true;
                                mUrlPath = outputString;
                                if (!mUrlPath.ToLower().StartsWith("http"))
                                {
                                    mUrlPath = "http://" + mUrlPath;
                                }

                                continue;
                            }

                        }

                        // Click links are requested with redirects followed; RefererData holds
                        // each hop and the last one is used.
                        if (outputString.Contains("s.click.taobao.com") && Regex.IsMatch(outputString, tb_host, RegexOptions.IgnoreCase))
                        {
                            mUrlPath = outputString;
                            if (!mUrlPath.ToLower().StartsWith("http"))
                            {
                                mUrlPath = "https://" + mUrlPath;
                            }

                            MyHttpRequest hr = new MyHttpRequest();
                            hr.AllowAutoRedirect = true;
                            hr.HttpRequest(mUrlPath, null);

                            List<RefererInfo> ri = hr.RefererData;
                            if (ri.Count > 0)
                            {
                                string Url = ri[ri.Count - 1].Url;
                                string html = ri[ri.Count - 1].ResData;
                                // When the final URL has a tu= parameter, everything after it is
                                // URL-decoded and requested with the previous URL as referer, and
                                // the last hop of that request becomes the product link.
                                if (Url.Contains("tu="))
                                {
                                    string strTemp = Url.Substring(Url.IndexOf("tu=") + "tu=".Length);
                                    strTemp = HttpUtility.UrlDecode(strTemp, Encoding.UTF8);
                                    ri.Clear();
                                    hr.SetDefault(); hr.RefererUrl = Url;
                                    hr.AllowAutoRedirect = true;
                                    hr.HttpRequest(strTemp, null);
                                    ri = hr.RefererData;
                                    if (ri.Count > 0)
                                    {
                                        Url = ri[ri.Count - 1].Url;
                                        html = ri[ri.Count - 1].ResData;
                                        succ = true;
                                        mUrlPath = Url;
                                        if (!mUrlPath.ToLower().StartsWith("https"))
                                        {
                                            mUrlPath = "https://" + mUrlPath;
                                        }
                                    }
                                    
                                }
                            }
                            continue;

                        }
                        else if (Regex.IsMatch(outputString, tb_host, RegexOptions.IgnoreCase))
                        {
                            // Other links on the listed hosts are fetched once; the item URL is
                            // read from a var url = '...' script value, then from an itemId JSON
                            // field, and otherwise taken from the last redirect.
                            MyHttpRequest hr = new MyHttpRequest();
                            hr.AllowAutoRedirect = true;
                            if (!outputString.ToLower().StartsWith("http"))
                            {
                                outputString = "http://" + outputString;
                            }
                            string html = hr.HttpRequest(outputString, null);
                            List<RefererInfo> ri = hr.RefererData;
                            if (ri.Count > 0)
                            {
                                if (html.Contains("var url = '"))
                                {
                                    mUrlPath = MyConvertClass.SubString(html, "var url = '", "'");
                                    // A mobile item path of the form .m.taobao.com/i<id>. is
                                    // rewritten into a standard item URL with id=.
                                    if (mUrlPath.Contains(".m.taobao.com/i"))
                                    {
                                        mUrlPath = "http://item.taobao.com?id=" + MyConvertClass.SubString(mUrlPath, ".m.taobao.com/i", ".");
                                    }

                                }
                                else if (html.Contains("\"itemId\":"))
                                {
                                    mUrlPath = "http://item.taobao.com?id=" + MyConvertClass.SubString(html, "\"itemId\":", ",");
                                }
                                else
                                {
                                    mUrlPath = ri[ri.Count - 1].Url;
                                }
                                if (!mUrlPath.ToLower().StartsWith("http"))
                                {
                                    mUrlPath = "https://" + mUrlPath;
                                }
                            }

                        }


                    }
                }
            }

            // Pages on the ju.taobao.com and juhuasuan.com hosts carry the item under item_id=, so
            // the pattern is narrowed there; elsewhere the first id= followed by 8 to 15 digits is
            // taken, so id=123456789012 gives 123456789012.
            var idPattern = @"id=(\d{8,15})";
            if (mUrlPath.Contains("ju.taobao.com") || mUrlPath.Contains("juhuasuan.com"))
            {
                idPattern = @"item_id=(\d{8,15})";
            }
            string goodsId = string.Empty;
            Match idMatch = Regex.Match(mUrlPath, idPattern);
            if (idMatch.Success)
            {
                goodsId = idMatch.Groups[1].Value;
            }

            return goodsId;

        }



    }
}
