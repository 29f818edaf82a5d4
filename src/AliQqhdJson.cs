/*
 * Maps a paged search reply into AliQqhd for Newtonsoft.Json: the root holds Data2 and Info2, and
 * Data2 splits into Head2, Condition2, Paginator2 and a PageList2 array. Nothing here computes or
 * validates. Every class is a plain property bag, and a key missing from the JSON leaves its
 * property at the default (0, false or null). Nesting keeps Data2 and Info2 apart from the classes
 * of the same name in other classes of this namespace.
 */
using System;
using Newtonsoft.Json;

namespace SYDARIX
{
    public class AliQqhdJson
    {
        /// <summary>
        /// Head2 mixes typed counters with object fields. The object ones accept null, strings or
        /// nested JSON alike, while a JSON null sent to a long one makes deserialization throw.
        /// </summary>
        public class Head2
        {
            [JsonProperty("version")]
            public string Version { get; set; }

            [JsonProperty("status")]
            public string Status { get; set; }

            /// <summary>
            /// PageNo and PageSize are non-nullable, so an absent key reads as 0 rather than as a
            /// missing value, and code that divides by PageSize must guard against zero.
            /// </summary>
            [JsonProperty("pageNo")]
            public long PageNo { get; set; }

            [JsonProperty("pageSize")]
            public long PageSize { get; set; }

            [JsonProperty("searchUrl")]
            public object SearchUrl { get; set; }

            [JsonProperty("pvid")]
            public string Pvid { get; set; }

            [JsonProperty("errmsg")]
            public object Errmsg { get; set; }

            [JsonProperty("fromcache")]
            public object Fromcache { get; set; }

            [JsonProperty("processtime")]
            public long Processtime { get; set; }

            [JsonProperty("ha3time")]
            public long Ha3time { get; set; }

            /// <summary>
            /// Docsfound and Docsreturn are stored as sent, and nothing ties them to the length of
            /// Data2.PageList. The array length is what reflects the entries actually deserialized.
            /// </summary>
            [JsonProperty("docsfound")]
            public long Docsfound { get; set; }

            [JsonProperty("docsreturn")]
            public long Docsreturn { get; set; }

            [JsonProperty("responseTxt")]
            public object ResponseTxt { get; set; }
        }

        /// <summary>
        /// Apart from QueryType and SortType every property is object, so any JSON shape is
        /// accepted and values must be inspected or cast before use. A JSON object or array arrives
        /// as a JObject or JArray.
        /// </summary>
        public class Condition2
        {
            [JsonProperty("userType")]
            public object UserType { get; set; }

            /// <summary>
            /// These two are long, so a JSON null for either makes deserialization throw, unlike
            /// the object fields around them.
            /// </summary>
            [JsonProperty("queryType")]
            public long QueryType { get; set; }

            [JsonProperty("sortType")]
            public long SortType { get; set; }

            [JsonProperty("loc")]
            public object Loc { get; set; }

            [JsonProperty("includeDxjh")]
            public object IncludeDxjh { get; set; }

            [JsonProperty("auctionTag")]
            public object AuctionTag { get; set; }

            [JsonProperty("startDsr")]
            public object StartDsr { get; set; }

            [JsonProperty("jhs")]
            public object Jhs { get; set; }

            [JsonProperty("hasUmpBonus")]
            public object HasUmpBonus { get; set; }

            [JsonProperty("isBizActivity")]
            public object IsBizActivity { get; set; }

            [JsonProperty("subOeRule")]
            public object SubOeRule { get; set; }

            [JsonProperty("auctionTagRaw")]
            public object AuctionTagRaw { get; set; }

            [JsonProperty("freeShipment")]
            public object FreeShipment { get; set; }

            [JsonProperty("startTkRate")]
            public object StartTkRate { get; set; }

            [JsonProperty("endTkRate")]
            public object EndTkRate { get; set; }

            [JsonProperty("startTkTotalSales")]
            public object StartTkTotalSales { get; set; }

            [JsonProperty("startPrice")]
            public object StartPrice { get; set; }

            [JsonProperty("endPrice")]
            public object EndPrice { get; set; }

            [JsonProperty("startRatesum")]
            public object StartRatesum { get; set; }

            [JsonProperty("endRatesum")]
            public object EndRatesum { get; set; }

            [JsonProperty("startQuantity")]
            public object StartQuantity { get; set; }

            [JsonProperty("startBiz30day")]
            public object StartBiz30day { get; set; }

            [JsonProperty("startPayUv30")]
            public object StartPayUv30 { get; set; }

            [JsonProperty("hPayRate30")]
            public object HPayRate30 { get; set; }

            [JsonProperty("hGoodRate")]
            public object HGoodRate { get; set; }

            [JsonProperty("lRfdRate")]
            public object LRfdRate { get; set; }

            [JsonProperty("startSpay30")]
            public object StartSpay30 { get; set; }

            [JsonProperty("hSellerGoodrat")]
            public object HSellerGoodrat { get; set; }

            [JsonProperty("hSpayRate30")]
            public object HSpayRate30 { get; set; }

            [JsonProperty("startRlRate")]
            public object StartRlRate { get; set; }

            [JsonProperty("shopTag")]
            public object ShopTag { get; set; }

            [JsonProperty("npxType")]
            public object NpxType { get; set; }

            [JsonProperty("picQuality")]
            public object PicQuality { get; set; }

            [JsonProperty("selectedNavigator")]
            public object SelectedNavigator { get; set; }

            [JsonProperty("typeTagName")]
            public object TypeTagName { get; set; }
        }

        /// <summary>
        /// Paginator2 only stores the numbers it receives, and no field is derived from another.
        /// For example, Pages is not recomputed from Items and ItemsPerPage, so it disagrees with
        /// them whenever the JSON does.
        /// </summary>
        public class Paginator2
        {
            [JsonProperty("length")]
            public long Length { get; set; }

            [JsonProperty("offset")]
            public long Offset { get; set; }

            [JsonProperty("page")]
            public long Page { get; set; }

            [JsonProperty("beginIndex")]
            public long BeginIndex { get; set; }

            [JsonProperty("endIndex")]
            public long EndIndex { get; set; }

            [JsonProperty("items")]
            public long Items { get; set; }

            [JsonProperty("pages")]
            public long Pages { get; set; }

            [JsonProperty("itemsPerPage")]
            public long ItemsPerPage { get; set; }

            [JsonProperty("firstPage")]
            public long FirstPage { get; set; }

            [JsonProperty("lastPage")]
            public long LastPage { get; set; }

            [JsonProperty("previousPage")]
            public long PreviousPage { get; set; }

            [JsonProperty("nextPage")]
            public long NextPage { get; set; }

            /// <summary>
            /// A JSON null or an absent key leaves Slider null rather than empty, so check it
            /// before iterating.
            /// </summary>
            [JsonProperty("slider")]
            public long[] Slider { get; set; }
        }

        /// <summary>
        /// One PageList2 holds one element of Data2.PageList. Numeric fields use long, double or
        /// int depending on the key, and the fields typed object take any JSON value.
        /// </summary>
        public class PageList2
        {
            [JsonProperty("tkSpecialCampaignIdRateMap")]
            public object TkSpecialCampaignIdRateMap { get; set; }

            [JsonProperty("rootCatId")]
            public long RootCatId { get; set; }

            [JsonProperty("leafCatId")]
            public long LeafCatId { get; set; }

            [JsonProperty("eventCreatorId")]
            public long EventCreatorId { get; set; }

            [JsonProperty("debugInfo")]
            public object DebugInfo { get; set; }

            [JsonProperty("rootCatScore")]
            public long RootCatScore { get; set; }

            [JsonProperty("nick")]
            public string Nick { get; set; }

            [JsonProperty("userType")]
            public long UserType { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("sellerId")]
            public long SellerId { get; set; }

            [JsonProperty("shopTitle")]
            public string ShopTitle { get; set; }

            [JsonProperty("pictUrl")]
            public string PictUrl { get; set; }

            /// <summary>
            /// AuctionId and SellerId are long, so IDs up to 9223372036854775807 fit, and a larger
            /// JSON number fails deserialization.
            /// </summary>
            [JsonProperty("auctionId")]
            public long AuctionId { get; set; }

            [JsonProperty("tkMktStatus")]
            public object TkMktStatus { get; set; }

            [JsonProperty("biz30day")]
            public long Biz30day { get; set; }

            /// <summary>
            /// Rates and prices are double, so decimal values carry binary floating-point rounding.
            /// For example, 0.1 + 0.2 gives 0.30000000000000004, so sums or money comparisons may
            /// need rounding.
            /// </summary>
            [JsonProperty("tkRate")]
            public double TkRate { get; set; }

            [JsonProperty("includeDxjh")]
            public long IncludeDxjh { get; set; }

            [JsonProperty("reservePrice")]
            public double ReservePrice { get; set; }

            [JsonProperty("tkCommFee")]
            public double TkCommFee { get; set; }

            [JsonProperty("totalFee")]
            public double TotalFee { get; set; }

            [JsonProperty("totalNum")]
            public long TotalNum { get; set; }

            [JsonProperty("zkPrice")]
            public double ZkPrice { get; set; }

            [JsonProperty("auctionTag")]
            public string AuctionTag { get; set; }

            [JsonProperty("auctionUrl")]
            public string AuctionUrl { get; set; }

            [JsonProperty("rlRate")]
            public double RlRate { get; set; }

            [JsonProperty("hasRecommended")]
            public object HasRecommended { get; set; }

            [JsonProperty("hasSame")]
            public object HasSame { get; set; }

            [JsonProperty("tk3rdRate")]
            public double Tk3rdRate { get; set; }

            [JsonProperty("sameItemPid")]
            public string SameItemPid { get; set; }

            [JsonProperty("couponActivityId")]
            public object CouponActivityId { get; set; }

            /// <summary>
            /// The coupon counts and amounts are int, while most other numbers here are long or
            /// double, so a JSON value above 2147483647 does not fit and fails deserialization.
            /// </summary>
            [JsonProperty("couponTotalCount")]
            public int CouponTotalCount { get; set; }

            [JsonProperty("couponLeftCount")]
            public int CouponLeftCount { get; set; }

            [JsonProperty("couponLink")]
            public string CouponLink { get; set; }

            [JsonProperty("couponLinkTaoToken")]
            public string CouponLinkTaoToken { get; set; }

            [JsonProperty("couponAmount")]
            public int CouponAmount { get; set; }

            [JsonProperty("dayLeft")]
            public long DayLeft { get; set; }

            [JsonProperty("couponStartFee")]
            public int CouponStartFee { get; set; }

            /// <summary>
            /// The start and end times stay as strings and no date parsing happens during
            /// deserialization, so format checks fall to whoever reads them.
            /// </summary>
            [JsonProperty("couponEffectiveStartTime")]
            public string CouponEffectiveStartTime { get; set; }

            [JsonProperty("couponEffectiveEndTime")]
            public string CouponEffectiveEndTime { get; set; }

            [JsonProperty("hasUmpBonus")]
            public object HasUmpBonus { get; set; }

            [JsonProperty("umpBonus")]
            public object UmpBonus { get; set; }

            [JsonProperty("isBizActivity")]
            public object IsBizActivity { get; set; }

            [JsonProperty("couponShortLink")]
            public object CouponShortLink { get; set; }

            [JsonProperty("couponInfo")]
            public string CouponInfo { get; set; }

            [JsonProperty("eventRate")]
            public double EventRate { get; set; }

            [JsonProperty("rootCategoryName")]
            public object RootCategoryName { get; set; }

            [JsonProperty("couponOriLink")]
            public object CouponOriLink { get; set; }

            [JsonProperty("userTypeName")]
            public object UserTypeName { get; set; }
        }

        /// <summary>
        /// Each of the four parts is null when its key is absent, so code that walks Data.PageList
        /// must check Data and PageList first.
        /// </summary>
        public class Data2
        {
            [JsonProperty("head")]
            public Head2 Head { get; set; }

            [JsonProperty("condition")]
            public Condition2 Condition { get; set; }

            [JsonProperty("paginator")]
            public Paginator2 Paginator { get; set; }

            [JsonProperty("pageList")]
            public PageList2[] PageList { get; set; }

            [JsonProperty("navigator")]
            public object Navigator { get; set; }

            [JsonProperty("extraInfo")]
            public object ExtraInfo { get; set; }
        }

        /// <summary>
        /// This Info2 adds Pvid to the fields of the Info2 classes in the other reply types. Head2
        /// also has a Pvid, and the two are read separately with no check that they match.
        /// </summary>
        public class Info2
        {
            [JsonProperty("message")]
            public object Message { get; set; }

            [JsonProperty("pvid")]
            public string Pvid { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }
        }

        /// <summary>
        /// This is the root type handed to Newtonsoft.Json. Ok here and Info.Ok are separate keys
        /// read independently, and nothing in these classes reconciles them.
        /// </summary>
        public class AliQqhd
        {
            [JsonProperty("data")]
            public Data2 Data { get; set; }

            [JsonProperty("info")]
            public Info2 Info { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }

            /// <summary>
            /// Typed object, so InvalidKey takes whatever JSON value arrives, including null.
            /// </summary>
            [JsonProperty("invalidKey")]
            public object InvalidKey { get; set; }
        }

    }
}
