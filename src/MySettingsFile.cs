namespace SYDARIX
{
    // placeholder: the chat helper writes it
    class MySettingsFile
    {
        public static bool Load() { return false; }
        public static bool Save() { return false; }
    }
}
