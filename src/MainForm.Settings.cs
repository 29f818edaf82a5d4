/*
 * Loads saved settings at startup and turns each configured command setting into entries of the
 * shared codeList.
 */
using System.Collections.Generic;

namespace SYDARIX
{
    public partial class MainForm
    {
        /// <summary>
        /// 启动时读取保存的设置，建立指令列表
        /// </summary>
        partial void InitSettingsPart()
        {
            MySettingsFile.Load();
            BuildCodeList();
        }

        /// <summary>
        /// 按指令设置建立指令列表（code1~code9，多个指令用 | 分隔，每个一条）
        /// </summary>
        public static void BuildCodeList()
        {
            List<MyCodeClass> list = new List<MyCodeClass>();
            AddCodes(list, "code1", MyUserSettings.User_Cmd_Withdraw, "");
            AddCodes(list, "code2", MyUserSettings.User_Cmd_Daogou, " [关键字]");
            AddCodes(list, "code3", MyUserSettings.User_Cmd_Yaoqing, "");
            AddCodes(list, "code4", MyUserSettings.User_Cmd_Dingdan, "");
            AddCodes(list, "code5", MyUserSettings.User_Cmd_Geren, "");
            AddCodes(list, "code6", MyUserSettings.User_Cmd_Bangzhu, "");
            AddCodes(list, "code7", MyUserSettings.User_Cmd_Qiandao, "");
            AddCodes(list, "code8", MyUserSettings.User_Cmd_Dengji, " [收款姓名] [收款账号]");
            // code9 is added only when order identification is enabled, with a placeholder instead
            // of a command word.
            if (MyUserSettings.User_IdentificationOrder)
            {
                list.Add(new MyCodeClass { Name = "code9", Value = "[订单号]" });
            }
            // The list is built locally and assigned in one step, so codeList holds either the old
            // list or the complete new one.
            codeList = list;
        }

        private static void AddCodes(List<MyCodeClass> list, string name, string words, string param)
        {
            // A null setting acts as empty. Each non-blank segment is trimmed and gets the
            // parameter hint appended, so "a|b" with " [关键字]" gives two entries with the same
            // name, "a [关键字]" and "b [关键字]".
            foreach (string word in (words ?? "").Split('|'))
            {
                if (word.Trim() != string.Empty)
                {
                    list.Add(new MyCodeClass { Name = name, Value = word.Trim() + param });
                }
            }
        }
    }
}
