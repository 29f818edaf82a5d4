/*
 * Maps a JSON reply into AuctionCode, whose Data2 carries link strings and whose Info2 carries a
 * message and flag. The types are nested so that their short names do not collide with same-named
 * classes elsewhere in the namespace.
 */
using System;
using Newtonsoft.Json;

namespace SYDARIX
{
    public class AuctionCodeJson
    {
        public class Data2
        {
            [JsonProperty("taoToken")]
            public string TaoToken { get; set; }

            /// <summary>
            /// Unlike the other link fields this one is object, so null, a string or a nested JSON
            /// value all deserialize.
            /// </summary>
            [JsonProperty("couponShortLinkUrl")]
            public object CouponShortLinkUrl { get; set; }

            [JsonProperty("qrCodeUrl")]
            public string QrCodeUrl { get; set; }

            [JsonProperty("clickUrl")]
            public string ClickUrl { get; set; }

            [JsonProperty("couponLink")]
            public string CouponLink { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("shortLinkUrl")]
            public string ShortLinkUrl { get; set; }
        }

        public class Info2
        {
            [JsonProperty("message")]
            public object Message { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }
        }

        public class AuctionCode
        {
            [JsonProperty("data")]
            public Data2 Data { get; set; }

            [JsonProperty("info")]
            public Info2 Info { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }

            [JsonProperty("invalidKey")]
            public object InvalidKey { get; set; }
        }

    }
}
