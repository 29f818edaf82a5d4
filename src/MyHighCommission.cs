/*
 * Finds the highest commission available for one item across the general plan, paid campaigns and
 * qqhd channel entries. It then sets the item up under that choice and builds its promotion link.
 * getHighCommission fills one MyHighInfo through four update helpers: campaigns are scanned first,
 * then qqhd entries, and a helper replaces the held best only when the candidate is higher. Two
 * tallies run side by side, and only the _Auto one drives applying, leaving and link building. All
 * requests share the cookie container passed in and send its _tb_token_ value back as a parameter.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;

namespace SYDARIX
{
    /// <summary>
    /// Holds two parallel best-so-far records. Fields without a suffix track the highest rate from
    /// every entry seen. The _Auto fields track only campaign entries that pass the approval test
    /// in getHighCommission, plus all qqhd entries. IsDx and IsQq say which kind of entry won; both
    /// false means the starting general-plan values are still held.
    /// </summary>
    public class MyHighInfo
    {
        //  20161116修改
        //  修改：移除佣金机制，增加是否活动的MKT参数

        /// <summary>
        /// 是否走活动计划（活动计划的佣金机制在淘宝官方页面才会显示）
        /// </summary>
        public bool IsMarketingPlan { get; set; }
        public double MaxCommissionRate { get; set; }
        public string MaxCampaignID { get; set; }
        public string MaxCampaignName { get; set; }
        public string MaxShopKeeperID { get; set; }
        public bool MaxCommissionExist { get; set; }
        public bool MaxCommissionExistStatus { get; set; }
        public bool MaxCommissionIsDx { get; set; }
        public bool MaxCommissionIsQq { get; set; }
        /// <summary>
        /// This is the third-party share percentage of a qqhd winner, used when a later qqhd entry
        /// is compared against it.
        /// </summary>
        public double MaxCommissionTk3rdRate { get; set; }


        public double MaxCommissionRate_Auto { get; set; }
        public string MaxCampaignID_Auto { get; set; }
        public string MaxCampaignName_Auto { get; set; }
        public string MaxShopKeeperID_Auto { get; set; }
        public bool MaxCommissionExist_Auto { get; set; }
        public bool MaxCommissionExistStatus_Auto { get; set; }
        public bool MaxCommissionIsDx_Auto { get; set; }
        public bool MaxCommissionIsQq_Auto { get; set; }
        public double MaxCommissionTk3rdRate_Auto { get; set; }
    }

    class MyHighCommission
    {
        /// <summary>
        /// Returns true only when a link was built, which requires QuanPrice to be 0; otherwise
        /// ShortLinkUrl and tkl stay empty. Any exception in the main flow also gives false.
        /// </summary>
        public static bool getHighCommission(AliGoodsInfo couponGoods, string pid, MyHttpCookie AliCookie, out string ShortLinkUrl, out string tkl)
        {
            ShortLinkUrl = string.Empty;
            tkl = string.Empty;
            bool isMarketingPlan = couponGoods.IsMarketingPlan;
            double oldMaxCommissionRate = couponGoods.TkRate;
            double MaxCommissionRate = couponGoods.MaxCommissionRate;

            string goods_Id = couponGoods.GoodsID;

            bool result = false;
            try
            {
                MyHighInfo myHighInfo = new MyHighInfo();
                string pubCampaignid = "";

                //  初始化最高佣金
                myHighInfo.IsMarketingPlan = isMarketingPlan;
                // Starting from the item's TkRate makes it the floor, so a campaign or qqhd entry
                // is taken only if its rate is strictly higher.
                myHighInfo.MaxCommissionRate = oldMaxCommissionRate;//  删除淘宝联盟后台无效计划佣金的问题
                myHighInfo.MaxCampaignName = "通用计划";
                //
                myHighInfo.MaxCommissionRate_Auto = oldMaxCommissionRate;//  删除淘宝联盟后台无效计划佣金的问题
                myHighInfo.MaxCampaignName_Auto = "通用计划";

                MyHttpRequest request = new MyHttpRequest();
                //  如果不走活动计划计划，去请求查看通用计划最高
                if (!myHighInfo.IsMarketingPlan)
                {
                    request.SetDefault();
                    //  获取大额优惠券项目ID（2016-10-27添加）
                    string url = "http://pub.alimama.com/pubauc/getCommonCampaignByItemId.json?itemId=" + goods_Id;
                    request.AllowAutoRedirect = true;
                    string response = request.HttpRequest(url, AliCookie);
                    bool campaignsParsed;
                    AliCampaignJson.AliCampaign aliCampaign = JsonFormat.Str_To_Class<AliCampaignJson.AliCampaign>(response, out campaignsParsed);
                    if (campaignsParsed && aliCampaign != null && aliCampaign.Data != null && aliCampaign.Data.Length > 0)
                    {
                        foreach (AliCampaignJson.Datum itemsKey in aliCampaign.Data)
                        {
                            // pubCampaignid ends up holding the last campaign in the list that is
                            // joined with status 2. The general-plan branch below leaves that
                            // campaign.
                            if (itemsKey.Exist && itemsKey.ExistStatus == 2)
                            {
                                pubCampaignid = itemsKey.CampaignID.ToString();
                            }
                            // An entry counts for _Auto when it is joined and approved, or when it
                            // needs no manual audit and its Properties text equals the literal
                            // shown. Any other entry competes only for the plain tally.
                            if ((itemsKey.Exist && itemsKey.ExistStatus == 2) || (itemsKey.ManualAudit == 0 && itemsKey.Properties.Equals("否")))
                            {
                                //  大额优惠券
                                setMyHighInfo_Max(myHighInfo, itemsKey);
                                setMyHighInfo_Auto(myHighInfo, itemsKey);
                                continue;
                            }
                            //  各项目佣金
                            setMyHighInfo_Max(myHighInfo, itemsKey);
                        }
                    }
                }
                //  查询鹊桥计划佣金
                request.SetDefault();
                // Only the first page of up to ten qqhd results is read, and each entry competes
                // for both tallies.
                string qqhdResponse = request.HttpRequest("http://pub.alimama.com/items/channel/qqhd.json?q=https://item.taobao.com/item.htm?id=" + goods_Id + "&channel=qqhd&toPage=1&sortType=1&perPageSize=10", AliCookie);
                bool qqhdParsed;
                AliQqhdJson.AliQqhd aliQqhd = JsonFormat.Str_To_Class<AliQqhdJson.AliQqhd>(qqhdResponse, out qqhdParsed);
                if (qqhdParsed && aliQqhd != null && aliQqhd.Data != null && aliQqhd.Data.PageList != null && aliQqhd.Data.PageList.Length > 0)
                {
                    foreach (AliQqhdJson.PageList2 itemsKey in aliQqhd.Data.PageList)
                    {
                        setMyHighInfo_Max(myHighInfo, itemsKey);
                        setMyHighInfo_Auto(myHighInfo, itemsKey);
                    }
                }

                //  取Token_
                string _tb_token_ = AliCookie.GetCookieValue("_tb_token_");
                #region 获取最高项目，更新并获取转链代码
                // The choice is made on the _Auto record alone. For a campaign winner, the code
                // applies first unless the item is already approved, and a failed application
                // gives false. A link is built only when QuanPrice is 0, so an item with a coupon
                // amount returns false even after a successful application.
                if (myHighInfo.MaxCommissionIsDx_Auto)
                {
                    //  未报名则先报名
                    if (!myHighInfo.MaxCommissionExistStatus_Auto && !applyForCommonCampaign(myHighInfo.MaxCampaignID_Auto, myHighInfo.MaxShopKeeperID_Auto, _tb_token_, AliCookie))
                    {
                        //  跳槽，报名失败
                        result = false;
                    }
                    else
                    {
                        //  跳槽成功
                        if (couponGoods.QuanPrice == 0)
                        {
                            MyConvertClass.getAdzoneLink(goods_Id, pid, AliCookie, ref ShortLinkUrl, ref tkl, "");
                            result = true;
                        }
                    }
                }
                else if (myHighInfo.MaxCommissionIsQq_Auto)
                {
                    //  鹊桥计划
                    if (couponGoods.QuanPrice == 0)
                    {
                        MyConvertClass.getAdzoneLink(goods_Id, pid, AliCookie, ref ShortLinkUrl, ref tkl, "&channel=tk_qqhd");
                        result = true;
                    }
                    couponGoods.Qq = true;
                    couponGoods.Tk3rdRate = myHighInfo.MaxCommissionTk3rdRate_Auto;
                }
                else
                {
                    //  通用计划
                    if (string.IsNullOrEmpty(pubCampaignid) || exitCampaign(pubCampaignid, _tb_token_, couponGoods.Nick, AliCookie))
                    {
                        if (couponGoods.QuanPrice == 0)
                        {
                            MyConvertClass.getAdzoneLink(goods_Id, pid, AliCookie, ref ShortLinkUrl, ref tkl, "");
                            result = true;
                        }
                    }
                }
                //  如果计划佣金有更改
                if (result)
                {
                    // The item's MaxCommissionRate is written back only after a link was built,
                    // and only if the winning rate differs from the stored value.
                    if (myHighInfo.MaxCommissionRate_Auto != MaxCommissionRate)
                    {
                        couponGoods.MaxCommissionRate = myHighInfo.MaxCommissionRate_Auto;
                    }
                }
                try
                {
                    //  5.19重退跳槽项目
                    if (myHighInfo.MaxCommissionIsDx && !myHighInfo.MaxCampaignID.Equals(myHighInfo.MaxCampaignID_Auto))
                    {
                        //  报名
                        applyForCommonCampaign(myHighInfo.MaxCampaignID, myHighInfo.MaxShopKeeperID, _tb_token_, AliCookie);
                    }
                }
                catch
                {

                }
                #endregion
            }
            catch
            {
                result = false;
            }


            return result;
        }

        /// <summary>
        /// Replaces the plain record only when the campaign's rate is strictly higher, so ties keep
        /// the earlier holder. An entry counts as approved only when Exist is set and ExistStatus
        /// is 2.
        /// </summary>
        private static void setMyHighInfo_Max(MyHighInfo myHighInfo, AliCampaignJson.Datum data)
        {
            if (myHighInfo.MaxCommissionRate >= data.CommissionRate)
            {
                return;
            }
            myHighInfo.MaxCommissionRate = data.CommissionRate;
            myHighInfo.MaxCampaignID = data.CampaignID.ToString();
            myHighInfo.MaxCampaignName = data.CampaignName;
            myHighInfo.MaxShopKeeperID = data.ShopKeeperID.ToString();
            myHighInfo.MaxCommissionExist = data.Exist;
            if (data.Exist)
            {
                myHighInfo.MaxCommissionExistStatus = data.ExistStatus == 2 ? true : false;
            }
            else
            {
                myHighInfo.MaxCommissionExistStatus = false;
            }
            myHighInfo.MaxCommissionIsDx = true;
            myHighInfo.MaxCommissionIsQq = false;
        }
        /// <summary>
        /// Same rule as setMyHighInfo_Max, applied to the _Auto record.
        /// </summary>
        private static void setMyHighInfo_Auto(MyHighInfo myHighInfo, AliCampaignJson.Datum data)
        {
            if (myHighInfo.MaxCommissionRate_Auto >= data.CommissionRate)
            {
                return;
            }
            myHighInfo.MaxCommissionRate_Auto = data.CommissionRate;
            myHighInfo.MaxCampaignID_Auto = data.CampaignID.ToString();
            myHighInfo.MaxCampaignName_Auto = data.CampaignName;
            myHighInfo.MaxShopKeeperID_Auto = data.ShopKeeperID.ToString();
            myHighInfo.MaxCommissionExist_Auto = data.Exist;
            if (data.Exist)
            {
                myHighInfo.MaxCommissionExistStatus_Auto = data.ExistStatus == 2 ? true : false;
            }
            else
            {
                myHighInfo.MaxCommissionExistStatus_Auto = false;
            }
            myHighInfo.MaxCommissionIsDx_Auto = true;
            myHighInfo.MaxCommissionIsQq_Auto = false;
        }
        /// <summary>
        /// qqhd entries are compared by their rate after the third-party share: EventRate × (100 −
        /// Tk3rdRate) / 100. Example: EventRate 30 with Tk3rdRate 10 gives 27, which beats a held
        /// campaign rate of 25 but not 28. Against a held qqhd winner both sides are reduced this
        /// way; against anything else the held rate is used as is. The raw 30, not 27, is what gets
        /// stored.
        /// </summary>
        private static void setMyHighInfo_Max(MyHighInfo myHighInfo, AliQqhdJson.PageList2 data)
        {
            //  获取待确认的佣金比率
            if (myHighInfo.MaxCommissionIsQq)
            {
                //  比较扣除优惠券后的佣金比例
                if ((myHighInfo.MaxCommissionRate * (100 - myHighInfo.MaxCommissionTk3rdRate) / 100) >= (data.EventRate * (100 - data.Tk3rdRate)/100))
                {
                    return;
                }
            }
            else if (myHighInfo.MaxCommissionRate >= (data.EventRate * (100 - data.Tk3rdRate)/100))
            {
                return;
            }
            myHighInfo.MaxCommissionRate = data.EventRate;
            myHighInfo.MaxCampaignID = string.Empty;
            myHighInfo.MaxCampaignName = "鹊桥计划";
            myHighInfo.MaxCommissionExist = false;
            myHighInfo.MaxCommissionExistStatus = false;
            myHighInfo.MaxCommissionIsDx = false;
            myHighInfo.MaxCommissionIsQq = true;
            myHighInfo.MaxCommissionTk3rdRate = data.Tk3rdRate;
        }
        /// <summary>
        /// Same comparison as the qqhd overload above, applied to the _Auto record.
        /// </summary>
        private static void setMyHighInfo_Auto(MyHighInfo myHighInfo, AliQqhdJson.PageList2 data)
        {
            //  获取待确认的佣金比率
            if (myHighInfo.MaxCommissionIsQq_Auto)
            {
                //  比较扣除优惠券后的佣金比例
                if ((myHighInfo.MaxCommissionRate_Auto * (100 - myHighInfo.MaxCommissionTk3rdRate_Auto) / 100) >= (data.EventRate * (100 - data.Tk3rdRate)/100))
                {
                    return;
                }
            }
            else if (myHighInfo.MaxCommissionRate_Auto >= (data.EventRate * (100 - data.Tk3rdRate)/100))
            {
                return;
            }
            myHighInfo.MaxCommissionRate_Auto = data.EventRate;
            myHighInfo.MaxCampaignID_Auto = string.Empty;
            myHighInfo.MaxCampaignName_Auto = "鹊桥计划";
            myHighInfo.MaxCommissionExist_Auto = false;
            myHighInfo.MaxCommissionExistStatus_Auto = false;
            myHighInfo.MaxCommissionIsDx_Auto = false;
            myHighInfo.MaxCommissionIsQq_Auto = true;
            myHighInfo.MaxCommissionTk3rdRate_Auto = data.Tk3rdRate;
        }

        /// <summary>
        /// POSTs a form carrying the campaign, keeper ID, a fixed reason, a timestamp and the
        /// token. Success means the reply contains "ok":true anywhere in its text, and any
        /// exception gives false.
        /// </summary>
        private static bool applyForCommonCampaign(string CampaignID, string ShopKeeperID, string _tb_token_, MyHttpCookie AliCookie)
        {
            bool result = false;
            try
            {
                MyHttpRequest request = new MyHttpRequest();
                request.SetDefault();
                request.Method = "POST";
                string PostData = string.Empty;
                PostData += "campId=" + CampaignID;
                PostData += ("&keeperid=" + ShopKeeperID);
                PostData += "&applyreason=推广";  //  origin_note
                PostData += ("&t=" + MyConvertClass.UNIX_TIMESTAMP(DateTime.Now));
                PostData += ("&_tb_token_=" + _tb_token_);
                request.PostData = Encoding.UTF8.GetBytes(PostData);
                if (request.HttpRequest("http://pub.alimama.com/pubauc/applyForCommonCampaign.json", AliCookie).Contains("\"ok\":true"))
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Leaving a campaign needs the membership record's Id rather than the campaign ID, so the
        /// joined, approved list is paged first to map one to the other. An empty campaign ID means
        /// there is nothing to leave, so the method returns true.
        /// </summary>
        private static bool exitCampaign(string pubCampaignid, string _tb_token_, string pubNickname, MyHttpCookie AliCookie)
        {
            if (string.IsNullOrEmpty(pubCampaignid))
            {
                //  如果活动ID为空，直接返回True
                return true;
            }

            bool result = false;
            string id = "";

            try
            {
                MyHttpRequest request = new MyHttpRequest();
                string url = "";

                bool findOk = false;

                //  一百页以后估计也能找到。
                for (int i = 1; i < 100; i++)
                {
                    request.SetDefault();
                    //  已通过=2
                    url = "http://pub.alimama.com/campaign/joinedSpecialCampaigns.json?toPage=" + i + "&status=2&perPageSize=100&t=" + MyConvertClass.UNIX_TIMESTAMP(DateTime.Now) + "&pvid=&_tb_token_=" + _tb_token_ + "&_input_charset=utf-8" + "&nickname=" + HttpUtility.UrlEncode(pubNickname, Encoding.UTF8);
                    string response = request.HttpRequest(url, AliCookie);
                    bool parsed;
                    JoinedCampaignsJson.JoinedCampaigns joinedCampaigns = JsonFormat.Str_To_Class<JoinedCampaignsJson.JoinedCampaigns>(response, out parsed);
                    if (parsed && joinedCampaigns != null && joinedCampaigns.Data != null && joinedCampaigns.Data.Pagelist != null && joinedCampaigns.Data.Pagelist.Length > 0)
                    {
                        foreach (JoinedCampaignsJson.Pagelist2 itemsKey in joinedCampaigns.Data.Pagelist)
                        {
                            if (itemsKey.CampaignId.ToString() == pubCampaignid)
                            {
                                id = itemsKey.Id.ToString();
                                findOk = true;
                                break;
                            }
                        }
                        if (!joinedCampaigns.Data.HasNextPage || findOk)
                        {
                            //  没有下一页或已找到，则退出
                            break;
                        }
                    }
                }
                //  退出项目
                if (string.IsNullOrEmpty(id))
                {
                    return false;
                }
                request.SetDefault();
                request.Method = "POST";
                string PostData = string.Empty;
                PostData += "pubCampaignid=" + id;
                PostData += ("&t=" + MyConvertClass.UNIX_TIMESTAMP(DateTime.Now));
                PostData += ("&_tb_token_=" + _tb_token_);
                request.PostData = Encoding.UTF8.GetBytes(PostData);
                // Success is again a text search for "ok":true in the reply.
                if (request.HttpRequest("http://pub.alimama.com/campaign/exitCampaign.json", AliCookie).Contains("\"ok\":true"))
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
