/*
 * Reads and rewrites the application's own config file as plain text to add an assembly binding
 * redirect block. checkConfig reads the whole file from the startup folder and reports whether a
 * given key string appears anywhere in it. writeConfig backs the file up and splits its lines
 * around the last closing assemblyBinding line, or before the runtime or configuration end tag. It
 * then splices in a fixed redirect block and writes the result to a separate .update file beside
 * it, leaving the live config untouched. Neither method parses XML, so matching depends on exact
 * text and line layout.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SYDARIX
{
    class MyAddConfig
    {
        /// <summary>
        /// 检查程序配置文件是否添加指定程序集重定向（true 已添加）
        /// </summary>
        /// <returns></returns>
        public static bool checkConfig(string checkKey)
        {
            string xmlStr = string.Empty;
            try
            {
                // The file is opened from the startup folder, not the working directory. A missing
                // file raises FileNotFoundException, which is an IOException, so it lands in the
                // catch below.
                using (FileStream xmlFile = new FileStream(Path.Combine(Application.StartupPath, "Alike.exe.config"), FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(xmlFile))
                    {
                        xmlStr = sr.ReadToEnd();
                    }
                }

                // This is a plain, case-sensitive substring test, so the key also matches inside
                // comments or any other text.
                return xmlStr.Contains(checkKey);
            }
            catch (IOException ex)
            {
                // ErrLog.txt is a relative path, so the log is appended in the current working
                // directory. A read failure is then reported as true, the same result as a found
                // key.
                using (StreamWriter sw = new StreamWriter("ErrLog.txt", true))
                {
                    sw.WriteLine(string.Format("检查配置文件出错：Application UnhandledException:{0};\n\r堆栈信息:{1}", ex.Message, ex.StackTrace));
                    sw.WriteLine("---------------------------------------------------------");
                    sw.Close();
                }
                return true;
            }
        }

        /// <summary>
        /// 写入程序配置文件，用于添加指定程序集重定向（true 写入成功）
        /// </summary>
        /// <returns></returns>
        public static bool writeConfig()
        {
            //  20160716 全部改成字符串方式修改
            bool result = false;
            try
            {
                //  修改后xml
                string bindingConfig_new = string.Empty;
                //  写入之前
                string bindingConfig_before = string.Empty;
                //  写入之后
                string bindingConfig_after = string.Empty;
                //  配置文件默认不检查对错，只作为拼接
                string bindingConfig = "    <assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\">\r\n";
                // The block is fixed text written as is. Nothing here checks whether an equal
                // block is already present; checkConfig can be used for that.
                bindingConfig += "      <dependentAssembly>\r\n        <assemblyIdentity name=\"HtmlAgilityPack\" publicKeyToken=\"bd319b19eaf3b43a\" culture=\"neutral\" />\r\n        <bindingRedirect oldVersion=\"0.0.0.0-1.6.6.0\" newVersion=\"1.6.6.0\" />\r\n      </dependentAssembly>\r\n";
                bindingConfig += "    </assemblyBinding>\r\n";

                bool bindingEndFound = false;
                string fileName = Application.StartupPath + @"/Alike.exe.config";
                //  备份文件
                string fileName_bak = Application.StartupPath + @"/Alike.exe.config.bak";
                string fileName_bak2 = Application.StartupPath + @"/Alike.exe.config.bak2";

                // On the first run the config is copied to .bak. Once .bak exists, later runs
                // overwrite .bak2 instead, so .bak keeps the earliest copy. With no config file,
                // the method returns false before anything is written.
                if (File.Exists(fileName))
                {
                    if (File.Exists(fileName_bak))
                    {
                        File.Copy(fileName, fileName_bak2, true);
                    }
                    else
                    {
                        File.Copy(fileName, fileName_bak);
                    }
                    // Only .bak is checked here. It also exists on later runs, where .bak2 was the
                    // copy just made.
                    if (!File.Exists(fileName_bak))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                //  文件是存在，继续写入
                StreamReader sr = new StreamReader(fileName, Encoding.UTF8);
                string rowStr = string.Empty;
                // ReadLine drops line ends, so every line is re-joined with CRLF except the very
                // last one, whatever endings the file used before.
                while (!sr.EndOfStream)
                {
                    rowStr = sr.ReadLine();
                    if (bindingEndFound)
                    {
                        bindingConfig_after += rowStr;
                        if (!sr.EndOfStream)
                        {
                            bindingConfig_after += ("\r\n");
                        }
                    }
                    else
                    {
                        bindingConfig_before += rowStr;
                        if (!sr.EndOfStream)
                        {
                            bindingConfig_before += "\r\n";
                        }
                    }
                    // The split lands after the last line whose trimmed, lower-cased text is
                    // exactly the closing tag. Example: with lines A, tag, B, tag, C, the first
                    // tag ends before, B and the second tag go to after, the second match folds
                    // them into before, and after ends as C, so the block goes between the second
                    // tag and C.
                    if (rowStr.ToLower().Trim().Equals("</assemblybinding>"))
                    {
                        if (bindingEndFound)
                        {
                            bindingConfig_before += bindingConfig_after;
                            bindingConfig_after = string.Empty;
                        }
                        bindingEndFound = true;
                    }
                }
                sr.Close();
                //  没有程序集重定向时，放进 runtime 节（没有 runtime 节时新建一个）
                if (!bindingEndFound)
                {
                    // With no closing tag found, the whole file sits in before. The insertion
                    // point is then the first </runtime>, or, with none, the last
                    // </configuration>, and the block is wrapped in a new runtime element.
                    int at = bindingConfig_before.IndexOf("</runtime>");
                    if (at < 0)
                    {
                        at = bindingConfig_before.LastIndexOf("</configuration>");
                        bindingConfig = "  <runtime>\r\n" + bindingConfig + "  </runtime>\r\n";
                    }
                    // This moves the index back to the start of its line, so the block is inserted
                    // as whole lines ahead of the end tag's line. If a non-empty file has neither
                    // tag, at is -1 and LastIndexOf throws, which the catch turns into false.
                    at = bindingConfig_before.LastIndexOf('\n', at) + 1;
                    bindingConfig_after = bindingConfig_before.Substring(at);
                    bindingConfig_before = bindingConfig_before.Substring(0, at);
                }
                //  拼接修改后的xml
                bindingConfig_new = bindingConfig_before + bindingConfig + bindingConfig_after;

                // The result overwrites any earlier .update file.
                StreamWriter sw = new StreamWriter(Application.StartupPath + "\\Alike.exe.config.update", false, Encoding.UTF8);
                sw.Write(bindingConfig_new);
                sw.Close();
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }
    }
}
