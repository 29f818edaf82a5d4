/*
 * Flat Newtonsoft.Json mapping for one goods record, where each property takes the JSON key named
 * in its attribute. Identifiers such as goodsId, sellerId and couponId are strings, so a numeric
 * ID in the JSON is kept as its text. Flags such as isTmall, isJu, isTqg and isAli are ints rather
 * than bools.
 */
using Newtonsoft.Json;

namespace SYDARIX
{
    public class InsideGoodsJson
    {
        [JsonProperty("goodsId")]
        public string GoodsId { get; set; }

        [JsonProperty("goodsPic")]
        public string GoodsPic { get; set; }

        [JsonProperty("goodsTitle")]
        public string GoodsTitle { get; set; }

        [JsonProperty("goodsShortTitle")]
        public string GoodsShortTitle { get; set; }

        [JsonProperty("goodsCat")]
        public int GoodsCat { get; set; }

        [JsonProperty("goodsPrice")]
        public double GoodsPrice { get; set; }

        /// <summary>
        /// GoodsSales and the other int fields cannot hold values beyond Int32 range, so a larger
        /// JSON number fails deserialization.
        /// </summary>
        [JsonProperty("goodsSales")]
        public int GoodsSales { get; set; }

        [JsonProperty("goodsIntroduce")]
        public string GoodsIntroduce { get; set; }

        [JsonProperty("isTmall")]
        public int IsTmall { get; set; }

        [JsonProperty("commission")]
        public double Commission { get; set; }

        [JsonProperty("commissionType")]
        public int CommissionType { get; set; }

        [JsonProperty("commissionLink")]
        public string CommissionLink { get; set; }

        /// <summary>
        /// CouponIsCheck and CouponType are strings while the other flags are ints, so checks
        /// against them compare text.
        /// </summary>
        [JsonProperty("couponIsCheck")]
        public string CouponIsCheck { get; set; }

        [JsonProperty("couponType")]
        public string CouponType { get; set; }

        [JsonProperty("sellerId")]
        public string SellerId { get; set; }

        [JsonProperty("couponId")]
        public string CouponId { get; set; }

        [JsonProperty("couponPrice")]
        public double CouponPrice { get; set; }

        [JsonProperty("couponNumber")]
        public int CouponNumber { get; set; }

        [JsonProperty("couponLimit")]
        public int CouponLimit { get; set; }

        [JsonProperty("couponOver")]
        public int CouponOver { get; set; }

        [JsonProperty("couponCondition")]
        public double CouponCondition { get; set; }

        /// <summary>
        /// Coupon times stay as raw strings and nothing here parses them, so any date handling
        /// belongs to the code that reads these values.
        /// </summary>
        [JsonProperty("couponStartTime")]
        public string CouponStartTime { get; set; }

        [JsonProperty("couponEndTime")]
        public string CouponEndTime { get; set; }

        [JsonProperty("isJu")]
        public int IsJu { get; set; }

        [JsonProperty("isTqg")]
        public int IsTqg { get; set; }

        [JsonProperty("isAli")]
        public int IsAli { get; set; }

        [JsonProperty("terraceType")]
        public string TerraceType { get; set; }
    }
}
