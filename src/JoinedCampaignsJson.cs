/*
 * Maps a paged list response into JoinedCampaigns: a Data2 holding a StatusList2 array, a
 * Pagelist2 array and a HasNextPage flag, plus an Info2 block and the root-level Ok and
 * InvalidKey. Deserialization runs from the root down. Either array is null rather than empty when
 * its key is absent or null. Paging counters appear on each StatusList2 and on each Pagelist2
 * entry as well as in HasNextPage, and nothing here reconciles them, so a caller must pick which
 * to rely on.
 */
using Newtonsoft.Json;

namespace SYDARIX
{
    public class JoinedCampaignsJson
    {
        public JoinedCampaignsJson() { }

        /// <summary>
        /// Pairs text keys with the same block of paging integers and booleans found in Pagelist2.
        /// Those int and bool fields default to 0 and false when their key is missing.
        /// </summary>
        public class StatusList2
        {
            [JsonProperty("key")]
            public string Key { get; set; }

            [JsonProperty("keycode")]
            public string Keycode { get; set; }

            [JsonProperty("keyname")]
            public string Keyname { get; set; }

            [JsonProperty("keydesc")]
            public string Keydesc { get; set; }

            [JsonProperty("reftables")]
            public string Reftables { get; set; }

            [JsonProperty("previousPage")]
            public int PreviousPage { get; set; }

            [JsonProperty("nextPage")]
            public int NextPage { get; set; }

            [JsonProperty("toPage")]
            public int ToPage { get; set; }

            [JsonProperty("perPageSize")]
            public int PerPageSize { get; set; }

            [JsonProperty("startRow")]
            public int StartRow { get; set; }

            [JsonProperty("totalItem")]
            public int TotalItem { get; set; }

            [JsonProperty("totalPage")]
            public int TotalPage { get; set; }

            [JsonProperty("firstPage")]
            public bool FirstPage { get; set; }

            [JsonProperty("orderStr")]
            public object OrderStr { get; set; }

            [JsonProperty("lastPage")]
            public bool LastPage { get; set; }

            [JsonProperty("endRow")]
            public int EndRow { get; set; }
        }

        /// <summary>
        /// Id and OriMemberId are long, while PubId, ShopKeeperId and CampaignId are int. An
        /// identifier above 2,147,483,647 therefore makes Newtonsoft throw in the int fields but
        /// fits in the long ones.
        /// </summary>
        public class Pagelist2
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("reason")]
            public string Reason { get; set; }

            /// <summary>
            /// Status and CampaignStatus come from separate keys and are both int; nothing in these
            /// classes interprets their numeric codes.
            /// </summary>
            [JsonProperty("status")]
            public int Status { get; set; }

            [JsonProperty("createTime")]
            public string CreateTime { get; set; }

            [JsonProperty("oriMemberId")]
            public long OriMemberId { get; set; }

            [JsonProperty("pubId")]
            public int PubId { get; set; }

            [JsonProperty("campaignName")]
            public string CampaignName { get; set; }

            [JsonProperty("campaignType")]
            public int CampaignType { get; set; }

            [JsonProperty("shopKeeperId")]
            public int ShopKeeperId { get; set; }

            [JsonProperty("campaignId")]
            public int CampaignId { get; set; }

            [JsonProperty("updateTime")]
            public string UpdateTime { get; set; }

            [JsonProperty("shopName")]
            public object ShopName { get; set; }

            [JsonProperty("needAutoPass")]
            public bool NeedAutoPass { get; set; }

            [JsonProperty("sbegintime")]
            public object Sbegintime { get; set; }

            [JsonProperty("sendtime")]
            public object Sendtime { get; set; }

            [JsonProperty("campaignStatus")]
            public int CampaignStatus { get; set; }

            [JsonProperty("tbknickname")]
            public object Tbknickname { get; set; }

            [JsonProperty("refuseComments")]
            public object RefuseComments { get; set; }

            [JsonProperty("keeperExtName")]
            public string KeeperExtName { get; set; }

            [JsonProperty("newUserCpaCommissionDTO")]
            public object NewUserCpaCommissionDTO { get; set; }

            [JsonProperty("highUserCpaCommissionDTO")]
            public object HighUserCpaCommissionDTO { get; set; }

            /// <summary>
            /// A missing invalideCampaign key leaves this false, so absence reads the same as an
            /// explicit false.
            /// </summary>
            [JsonProperty("invalideCampaign")]
            public bool InvalideCampaign { get; set; }

            [JsonProperty("previousPage")]
            public int PreviousPage { get; set; }

            [JsonProperty("nextPage")]
            public int NextPage { get; set; }

            [JsonProperty("toPage")]
            public int ToPage { get; set; }

            [JsonProperty("perPageSize")]
            public int PerPageSize { get; set; }

            [JsonProperty("startRow")]
            public int StartRow { get; set; }

            [JsonProperty("totalItem")]
            public int TotalItem { get; set; }

            [JsonProperty("totalPage")]
            public int TotalPage { get; set; }

            [JsonProperty("firstPage")]
            public bool FirstPage { get; set; }

            [JsonProperty("orderStr")]
            public object OrderStr { get; set; }

            [JsonProperty("lastPage")]
            public bool LastPage { get; set; }

            [JsonProperty("endRow")]
            public int EndRow { get; set; }
        }

        public class Data2
        {
            [JsonProperty("statusList")]
            public StatusList2[] StatusList { get; set; }

            [JsonProperty("pagelist")]
            public Pagelist2[] Pagelist { get; set; }

            /// <summary>
            /// HasNextPage defaults to false when absent, so a loop that pages on it stops rather
            /// than running on.
            /// </summary>
            [JsonProperty("hasNextPage")]
            public bool HasNextPage { get; set; }
        }

        /// <summary>
        /// Message is object, so it holds null, a boxed primitive or a JToken as sent. Ok here is
        /// set from its own key, separately from JoinedCampaigns.Ok at the root, and nothing links
        /// the two.
        /// </summary>
        public class Info2
        {
            [JsonProperty("message")]
            public object Message { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }
        }

        public class JoinedCampaigns
        {
            [JsonProperty("data")]
            public Data2 Data { get; set; }

            [JsonProperty("info")]
            public Info2 Info { get; set; }

            [JsonProperty("ok")]
            public bool Ok { get; set; }

            /// <summary>
            /// InvalidKey stays null when the key is absent or null.
            /// </summary>
            [JsonProperty("invalidKey")]
            public object InvalidKey { get; set; }
        }
    }
}
