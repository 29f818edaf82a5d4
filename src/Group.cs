namespace Group
{
    /// <summary>
    /// 用户组（GroupName 为 名称|群ID，GroupPid 为该群的推广位）
    /// </summary>
    public class Result2
    {
        public string GroupName { get; set; }
        public string GroupPid { get; set; }
    }
}
