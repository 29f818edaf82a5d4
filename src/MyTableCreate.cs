namespace SYDARIX
{
    // placeholder: written in full by the start issue
    public class MyTableCreate
    {
        public static void CreateAllTable() { }
        public static void CreateBindRecord() { }
    }
}
