/*
 * Describes a response whose root, promotion, carries a PromotionSite2 array under the key
 * promotionSite. Each entry mixes long codes and flags with object slots for times, counts, rules
 * and names. The array is null when the key is absent or null, and an empty JSON array gives a
 * zero-length array.
 */
using System;
using Newtonsoft.Json;

namespace SYDARIX
{
    public class promotionJson
    {
        public promotionJson() { }

        /// <summary>
        /// Every numeric field here is long, so integers up to 9,223,372,036,854,775,807 fit. A
        /// JSON null in any of them, such as status or isDefault, still throws because long is not
        /// nullable.
        /// </summary>
        public class PromotionSite2
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("unionId")]
            public long UnionId { get; set; }

            [JsonProperty("siteId")]
            public long SiteId { get; set; }

            [JsonProperty("spaceName")]
            public string SpaceName { get; set; }

            [JsonProperty("status")]
            public long Status { get; set; }

            [JsonProperty("createTime")]
            public object CreateTime { get; set; }

            [JsonProperty("updateTime")]
            public object UpdateTime { get; set; }

            [JsonProperty("siteName")]
            public object SiteName { get; set; }

            [JsonProperty("update")]
            public long Update { get; set; }

            [JsonProperty("placementId")]
            public object PlacementId { get; set; }

            [JsonProperty("promotionType")]
            public long PromotionType { get; set; }

            [JsonProperty("placeUpTime")]
            public object PlaceUpTime { get; set; }

            [JsonProperty("type")]
            public long Type { get; set; }

            /// <summary>
            /// ClickCount, OrderCount, OrderPrice and OrderCommission are object. A numeric token
            /// arrives boxed as long or double, depending on whether it has a fraction, so callers
            /// must convert it before doing arithmetic.
            /// </summary>
            [JsonProperty("clickCount")]
            public object ClickCount { get; set; }

            [JsonProperty("orderCount")]
            public object OrderCount { get; set; }

            [JsonProperty("orderPrice")]
            public object OrderPrice { get; set; }

            [JsonProperty("orderCommission")]
            public object OrderCommission { get; set; }

            [JsonProperty("unionType")]
            public long UnionType { get; set; }

            [JsonProperty("ruleId")]
            public object RuleId { get; set; }

            [JsonProperty("ruleName")]
            public object RuleName { get; set; }

            [JsonProperty("ruleListId")]
            public object RuleListId { get; set; }

            [JsonProperty("platform")]
            public object Platform { get; set; }

            [JsonProperty("isDefault")]
            public long IsDefault { get; set; }

            [JsonProperty("pid")]
            public object Pid { get; set; }
        }

        public class promotion
        {
            [JsonProperty("promotionSite")]
            public PromotionSite2[] PromotionSite { get; set; }
        }
    }
}
