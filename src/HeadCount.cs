/*
 * Holds three commission totals, for yesterday, last month and this month, all kept as strings
 * inside a Data wrapper.
 */
namespace HeadCount
{
    /// <summary>
    /// 大总管分佣统计返回
    /// </summary>
    public class CountData
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public string YesterdaySeparate { get; set; }
        public string LastMonthSeparate { get; set; }
        public string ThisMonthSeparate { get; set; }
    }
}
