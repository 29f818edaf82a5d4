/*
 * Maps a conversion response: a code plus a nested result whose data carries the maximum
 * commission rate and coupon click link as strings.
 */
namespace JsonAPIHighClass
{
    /// <summary>
    /// 高佣转链接口返回
    /// </summary>
    public class JsonAPIHighInfo
    {
        public string Code { get; set; }
        public Result Result { get; set; }
    }

    public class Result
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public string MaxCommissionRate { get; set; }
        public string CouponClickUrl { get; set; }
    }
}
