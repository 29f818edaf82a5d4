namespace LordJson
{
    /// <summary>
    /// 领导通道
    /// </summary>
    public class Result2
    {
    }
}
