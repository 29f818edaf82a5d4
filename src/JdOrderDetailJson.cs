/*
 * Plain data classes that Newtonsoft.Json fills from a JSON order-detail response; none of them
 * has any logic. The root is JdOrderDetail: its Data array holds one Datum per order, and each
 * Datum holds an array of UnionOrderMegerDetailReportSkuVo line items. Pagination2 and Search2 sit
 * beside Data on the root. Each JsonProperty attribute maps a C# property to a JSON key. A key
 * missing from the JSON leaves its property at the default value: 0 for numbers and null for
 * strings, arrays and object-typed members.
 */
using Newtonsoft.Json;

namespace SYDARIX
{
    /// <summary>
    /// Serves only as a container that groups the nested types; the outer class declares no members
    /// of its own.
    /// </summary>
    public class JdOrderDetailJson
    {
        /// <summary>
        /// One line item inside an order. It pairs each numeric code with a display string, for
        /// example ValidCode with ValidCodeStr and Plus with PlusStr, and both arrive from the JSON
        /// as given.
        /// </summary>
        public class UnionOrderMegerDetailReportSkuVo
        {
            /// <summary>
            /// Typed object, so it holds whatever token the JSON carries. It can be a number, a
            /// string or a Json.NET token, so callers must check its runtime type before they cast
            /// it.
            /// </summary>
            [JsonProperty("skuId")]
            public object SkuId { get; set; }

            [JsonProperty("skuName")]
            public string SkuName { get; set; }

            /// <summary>
            /// These counts are non-nullable ints. A JSON null for any of them makes
            /// deserialization throw, while a missing key gives 0.
            /// </summary>
            [JsonProperty("skuNum")]
            public int SkuNum { get; set; }

            [JsonProperty("skuReturnNum")]
            public int SkuReturnNum { get; set; }

            [JsonProperty("frozenSkuNum")]
            public int FrozenSkuNum { get; set; }

            /// <summary>
            /// Prices, rates, commissions and fees are binary doubles, so summing or comparing them
            /// can show small rounding differences.
            /// </summary>
            [JsonProperty("price")]
            public double Price { get; set; }

            [JsonProperty("payPrice")]
            public double PayPrice { get; set; }

            [JsonProperty("commissionRate")]
            public double CommissionRate { get; set; }

            [JsonProperty("subSideRate")]
            public double SubSideRate { get; set; }

            [JsonProperty("subsidyRate")]
            public double SubsidyRate { get; set; }

            [JsonProperty("finalRate")]
            public double FinalRate { get; set; }

            [JsonProperty("estimateCosPrice")]
            public double EstimateCosPrice { get; set; }

            [JsonProperty("estimateCommission")]
            public double EstimateCommission { get; set; }

            [JsonProperty("estimateFee")]
            public double EstimateFee { get; set; }

            [JsonProperty("actualCosPrice")]
            public double ActualCosPrice { get; set; }

            [JsonProperty("actualCommission")]
            public double ActualCommission { get; set; }

            [JsonProperty("actualFee")]
            public double ActualFee { get; set; }

            [JsonProperty("validCode")]
            public int ValidCode { get; set; }

            [JsonProperty("validCodeStr")]
            public string ValidCodeStr { get; set; }

            [JsonProperty("traceType")]
            public int TraceType { get; set; }

            [JsonProperty("traceTypeStr")]
            public string TraceTypeStr { get; set; }

            /// <summary>
            /// SpId and SiteId are longs, but their Str partners are object, so those partners keep
            /// whatever type the JSON delivers.
            /// </summary>
            [JsonProperty("spId")]
            public long SpId { get; set; }

            [JsonProperty("spIdStr")]
            public object SpIdStr { get; set; }

            [JsonProperty("siteId")]
            public long SiteId { get; set; }

            [JsonProperty("siteIdStr")]
            public object SiteIdStr { get; set; }

            [JsonProperty("unionAlias")]
            public string UnionAlias { get; set; }

            [JsonProperty("pid")]
            public object Pid { get; set; }

            [JsonProperty("subsidyParty")]
            public string SubsidyParty { get; set; }

            [JsonProperty("orderId")]
            public object OrderId { get; set; }

            [JsonProperty("plus")]
            public int Plus { get; set; }

            [JsonProperty("plusStr")]
            public string PlusStr { get; set; }

            [JsonProperty("imgUrl")]
            public string ImgUrl { get; set; }

            [JsonProperty("orderTimeStr")]
            public string OrderTimeStr { get; set; }

            [JsonProperty("finishTimeStr")]
            public string FinishTimeStr { get; set; }

            [JsonProperty("payMonthStr")]
            public string PayMonthStr { get; set; }

            [JsonProperty("validCodeUrl")]
            public string ValidCodeUrl { get; set; }

            [JsonProperty("orderEmtStr")]
            public object OrderEmtStr { get; set; }

            [JsonProperty("subsidyPartyStr")]
            public object SubsidyPartyStr { get; set; }
        }

        /// <summary>
        /// One order entry. Its order-level totals, such as PayPriceSum and EstimateFeeOrder,
        /// arrive precomputed in the JSON; nothing here derives them from the line items.
        /// </summary>
        public class Datum
        {
            [JsonProperty("orderId")]
            public object OrderId { get; set; }

            [JsonProperty("parentId")]
            public object ParentId { get; set; }

            /// <summary>
            /// OrderTime, FinishTime and PayMonth are Int32. A JSON number outside the Int32 range
            /// fails deserialization instead of being truncated.
            /// </summary>
            [JsonProperty("orderTime")]
            public int OrderTime { get; set; }

            [JsonProperty("orderTimeStr")]
            public string OrderTimeStr { get; set; }

            [JsonProperty("finishTime")]
            public int FinishTime { get; set; }

            [JsonProperty("finishTimeStr")]
            public string FinishTimeStr { get; set; }

            [JsonProperty("payMonth")]
            public int PayMonth { get; set; }

            [JsonProperty("payMonthStr")]
            public string PayMonthStr { get; set; }

            [JsonProperty("validCode")]
            public int ValidCode { get; set; }

            [JsonProperty("validCodeStr")]
            public string ValidCodeStr { get; set; }

            [JsonProperty("validCodeUrl")]
            public string ValidCodeUrl { get; set; }

            [JsonProperty("orderEmt")]
            public int OrderEmt { get; set; }

            [JsonProperty("orderEmtStr")]
            public string OrderEmtStr { get; set; }

            [JsonProperty("plus")]
            public int Plus { get; set; }

            [JsonProperty("plusStr")]
            public string PlusStr { get; set; }

            [JsonProperty("unionId")]
            public long UnionId { get; set; }

            [JsonProperty("isAfterSale")]
            public int IsAfterSale { get; set; }

            [JsonProperty("afterSaleStr")]
            public object AfterSaleStr { get; set; }

            /// <summary>
            /// This array is null, not empty, when the key is absent, so callers should check for
            /// null before they iterate.
            /// </summary>
            [JsonProperty("unionOrderMegerDetailReportSkuVos")]
            public UnionOrderMegerDetailReportSkuVo[] UnionOrderMegerDetailReportSkuVos { get; set; }

            [JsonProperty("imgUrlS")]
            public string[] ImgUrlS { get; set; }

            /// <summary>
            /// Elements are typed object, so each element keeps the shape the JSON gives it and
            /// needs a runtime type check before use.
            /// </summary>
            [JsonProperty("skuLists")]
            public object[] SkuLists { get; set; }

            [JsonProperty("payPriceSum")]
            public double PayPriceSum { get; set; }

            [JsonProperty("commissionRateOrder")]
            public object CommissionRateOrder { get; set; }

            [JsonProperty("commissionRateOrderStr")]
            public string CommissionRateOrderStr { get; set; }

            [JsonProperty("finalRateOrder")]
            public object FinalRateOrder { get; set; }

            [JsonProperty("finalRateOrderStr")]
            public string FinalRateOrderStr { get; set; }

            [JsonProperty("estimateFeeOrder")]
            public double EstimateFeeOrder { get; set; }

            [JsonProperty("actualFeeOrder")]
            public double ActualFeeOrder { get; set; }

            [JsonProperty("actualCosPriceOrder")]
            public double ActualCosPriceOrder { get; set; }
        }

        /// <summary>
        /// Paging data is stored exactly as received; no code here checks PageNum, Size or Total
        /// against the length of Data.
        /// </summary>
        public class Pagination2
        {
            [JsonProperty("pageNum")]
            public int PageNum { get; set; }

            [JsonProperty("size")]
            public int Size { get; set; }

            [JsonProperty("total")]
            public int Total { get; set; }

            /// <summary>
            /// PageTotal is object, unlike the int fields next to it, so it may hold a number or a
            /// string.
            /// </summary>
            [JsonProperty("pageTotal")]
            public object PageTotal { get; set; }

            [JsonProperty("next")]
            public int Next { get; set; }
        }

        /// <summary>
        /// One name and value pair from the response's search list. Both members are strings, so
        /// numeric values in it stay unparsed.
        /// </summary>
        public class Search2
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("value")]
            public string Value { get; set; }
        }
        /// <summary>
        /// The type to pass to JsonConvert.DeserializeObject for the whole response; the other
        /// classes are reached only through its members.
        /// </summary>
        public class JdOrderDetail
        {
            [JsonProperty("data")]
            public Datum[] Data { get; set; }

            /// <summary>
            /// Order and Flag are typed object, so Json.NET fills them with whatever JSON shape
            /// arrives, and callers must inspect that shape before use.
            /// </summary>
            [JsonProperty("order")]
            public object[] Order { get; set; }

            [JsonProperty("pagination")]
            public Pagination2 Pagination { get; set; }

            [JsonProperty("search")]
            public Search2[] Search { get; set; }

            [JsonProperty("flag")]
            public object Flag { get; set; }
        }

    }
}
