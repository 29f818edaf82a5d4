/*
 * Shapes the product search response for JSON deserialization: Search wraps Data, which holds one
 * page of PageList items with price, commission, sales and coupon fields.
 */
using System.Collections.Generic;

namespace SearchJson
{
    /// <summary>
    /// 阿里妈妈商品搜索返回（items/search.json）
    /// </summary>
    public class Search
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public List<PageList> PageList { get; set; }
    }

    public class PageList
    {
        public long AuctionId { get; set; }
        public string Title { get; set; }
        public string PictUrl { get; set; }
        public string Nick { get; set; }
        public double ZkPrice { get; set; }
        public double TkRate { get; set; }
        /// <summary>
        /// Nullable, so a missing or null status stays null instead of becoming 0.
        /// </summary>
        public int? TkMktStatus { get; set; }
        public long Biz30day { get; set; }
        public double CouponAmount { get; set; }
        public double CouponStartFee { get; set; }
        public string CouponEffectiveStartTime { get; set; }
        public string CouponEffectiveEndTime { get; set; }
        public string CouponLink { get; set; }
        /// <summary>
        /// Typed as object, so any JSON value is accepted without a conversion error.
        /// </summary>
        public object CouponShortLink { get; set; }
    }
}
