/*
 * Maps a JSON reply into AliCampaign for Newtonsoft.Json: the root holds a Datum array, an Info2
 * object and flags. The classes only hold data, and each JsonProperty attribute ties a property to
 * its JSON key, so renaming a C# property keeps the mapping while editing a key string changes
 * which field is read.
 */
using Newtonsoft.Json;

namespace SYDARIX
{
    public class AliCampaignJson
    {
        public class Datum
        {
            [JsonProperty("commissionRate")]
            public double CommissionRate { get; set; }

            [JsonProperty("CampaignID")]
            public long CampaignID { get; set; }

            /// <summary>
            /// This is the only nullable number here, so a JSON null leaves null, while a null sent
            /// to the other long fields makes deserialization throw.
            /// </summary>
            [JsonProperty("ExistStatus")]
            public long? ExistStatus { get; set; }

            [JsonProperty("CampaignName")]
            public string CampaignName { get; set; }

            [JsonProperty("CampaignType")]
            public string CampaignType { get; set; }

            /// <summary>
            /// AvgCommission is a string and CommissionRate is a double, so this value must be
            /// parsed before any arithmetic.
            /// </summary>
            [JsonProperty("AvgCommission")]
            public string AvgCommission { get; set; }

            [JsonProperty("Exist")]
            public bool Exist { get; set; }

            [JsonProperty("manualAudit")]
            public long ManualAudit { get; set; }

            [JsonProperty("ShopKeeperID")]
            public long ShopKeeperID { get; set; }

            [JsonProperty("Properties")]
            public string Properties { get; set; }
        }

        public class Info2
        {
            [JsonProperty("message")]
            public object Message { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }
        }

        public class AliCampaign
        {
            [JsonProperty("data")]
            public Datum[] Data { get; set; }

            [JsonProperty("info")]
            public Info2 Info { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }

            [JsonProperty("invalidKey")]
            public object InvalidKey { get; set; }
        }
    }
}
