namespace SYDARIX
{
    /// <summary>
    /// 短网址接口返回
    /// </summary>
    public class ShortInfo
    {
        public string Url { get; set; }
    }
}
