/*
 * Persists the public static fields of MyUserSettings, plus the friend and group auto-reply lists,
 * in one JSON file. Save reads each field by reflection into a MyUserSettings object and writes it
 * together with the two lists. Load reverses this and sets only the fields present in the file.
 * Both call MainForm.BuildCodeList after success, so the command list follows the current
 * settings. SettingFields decides which fields take part, for both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 用户设置的保存和读取（config\settings.json）
    /// </summary>
    class MySettingsFile
    {
        /// <summary>
        /// 由登录（授权）和OEM信息决定的字段，不保存也不读取
        /// </summary>
        private static readonly string[] LoginFields = { "User_SoftName", "User_RenewUrl", "User_Account", "User_Permission", "User_Token", "User_ExpiredTime" };

        public static string FilePath
        {
            // Resolved under the program's startup folder on every access.
            get { return Path.Combine(Path.Combine(Application.StartupPath, "config"), "settings.json"); }
        }

        /// <summary>
        /// 保存全部用户设置（含黑白名单、用户组、自动回复），并按新设置重建指令列表
        /// </summary>
        public static bool Save()
        {
            try
            {
                JObject settings = new JObject();
                foreach (FieldInfo field in SettingFields())
                {
                    object value = field.GetValue(null);
                    // Null field values are written as JSON null.
                    settings[field.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                }
                JObject root = new JObject
                {
                    ["MyUserSettings"] = settings,
                    ["ReplyContentFriendsList"] = JToken.FromObject(MainForm.ReplyContentFriendsList),
                    ["ReplyContentGroupList"] = JToken.FromObject(MainForm.ReplyContentGroupList)
                };
                // Creates the config folder on first save; does nothing if it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, root.ToString(Formatting.Indented), Encoding.UTF8);
                MainForm.BuildCodeList();
                return true;
            }
            catch (Exception ex)
            {
                MainForm._DisLog("保存设置失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 读取保存的设置（没有文件时保持默认值），并重建指令列表
        /// </summary>
        public static bool Load()
        {
            // Returns false without calling BuildCodeList, so the command list is not rebuilt
            // here.
            if (!File.Exists(FilePath))
            {
                return false;
            }
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(FilePath, Encoding.UTF8));
                // A file without the MyUserSettings section leaves every field unchanged.
                JObject settings = root["MyUserSettings"] as JObject ?? new JObject();
                foreach (FieldInfo field in SettingFields())
                {
                    JToken value = settings[field.Name];
                    // Fields absent from the file keep their current values.
                    if (value != null)
                    {
                        // A value that cannot convert to the field type throws. Fields set earlier
                        // in this loop keep their new values, the reply lists and BuildCodeList
                        // are skipped, and false is returned.
                        field.SetValue(null, value.ToObject(field.FieldType));
                    }
                }
                // A missing list becomes an empty list rather than null.
                MainForm.ReplyContentFriendsList = root["ReplyContentFriendsList"]?.ToObject<List<ReplyContentInfo>>() ?? new List<ReplyContentInfo>();
                MainForm.ReplyContentGroupList = root["ReplyContentGroupList"]?.ToObject<List<ReplyContentInfo>>() ?? new List<ReplyContentInfo>();
                MainForm.BuildCodeList();
                return true;
            }
            catch (Exception ex)
            {
                MainForm._DisLog("读取设置失败：" + ex.Message);
                return false;
            }
        }

        private static IEnumerable<FieldInfo> SettingFields()
        {
            // Only public static fields are read; properties never take part.
            foreach (FieldInfo field in typeof(MyUserSettings).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Consts and readonly fields are left out since they cannot be set, and so are the
                // login-derived names.
                if (!field.IsLiteral && !field.IsInitOnly && Array.IndexOf(LoginFields, field.Name) < 0)
                {
                    yield return field;
                }
            }
        }
    }
}
