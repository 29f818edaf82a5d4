namespace SYDARIX
{
    /// <summary>
    /// 指令（Name 为 codeN，Value 为匹配的指令文字）
    /// </summary>
    public class MyCodeClass
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
