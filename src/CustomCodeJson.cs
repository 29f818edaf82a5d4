/*
 * Models a response that Newtonsoft.Json reads into CustomCode: RspCode and ShowMsg strings beside
 * a nested Data2 holding five string link fields. Each JsonProperty attribute fixes the JSON key,
 * so renaming a C# property leaves the mapping intact.
 */
using Newtonsoft.Json;

namespace SYDARIX
{
    public class CustomCodeJson
    {
        public CustomCodeJson() { }

        public class Data2
        {
            [JsonProperty("shotUrl")]
            public string ShotUrl { get; set; }

            [JsonProperty("shotCouponUrl")]
            public string ShotCouponUrl { get; set; }

            [JsonProperty("longUrl")]
            public string LongUrl { get; set; }

            [JsonProperty("qRcode")]
            public string QRcode { get; set; }

            [JsonProperty("longCouponUrl")]
            public string LongCouponUrl { get; set; }
        }

        public class CustomCode
        {
            [JsonProperty("data")]
            public Data2 Data { get; set; }

            [JsonProperty("rspCode")]
            public string RspCode { get; set; }

            [JsonProperty("showMsg")]
            public string ShowMsg { get; set; }
        }
    }
}
