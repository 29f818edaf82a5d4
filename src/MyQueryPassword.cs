namespace SYDARIX
{
    // placeholder: written in full by the affiliate issue
    public class MyQueryPassword
    {
        public static string get(string tkl) { return string.Empty; }
        public static string getChannel1(string tkl, bool b) { return string.Empty; }
    }
}
