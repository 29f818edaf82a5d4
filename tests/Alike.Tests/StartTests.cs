/*
 * Tests start-up: the version check against a version the test server is told to report, a licence
 * login the server refuses, the update download and its batch script, the config rewrite run in a
 * separate mono process, and the main window taking log text from another thread. Tests that
 * change static paths or server state put them back in finally, so later tests see the usual
 * values.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// J1 start (version check, licence login), J2 update, J3 main window opening.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void VersionCheckSeesANewerVersionOnly()
        {
            try
            {
                // The server is told to report a later version, so getResult is true. When it
                // reports Def_Version itself, getResult is false.
                TestEnv.Control("version", "29991231");
                Assert.True(versionCheck.getResult());
                TestEnv.Control("version", MyDefaultData.Def_Version);
                Assert.False(versionCheck.getResult());
            }
            finally
            {
                // This runs even when an assert fails, so other tests still see the current
                // version.
                TestEnv.Control("version", MyDefaultData.Def_Version);
            }
        }

        [Fact]
        public void LicenceLoginIsRefusedByTheServer()
        {
            // Both values are cleared first, so the later asserts show that a refused login writes
            // neither.
            MyUserSettings.User_Account = MyUserSettings.User_Token = "";
            using (var login = new Login())
            {
                Assert.Contains("返利机器人", login.Text);
                Assert.False(login.login("seller01", "secret"));
                // The server's refusal text is 账号或密码错误 (wrong account or password).
                Assert.Equal("账号或密码错误", login.Message);
                Assert.NotEqual(DialogResult.OK, login.DialogResult);
                Assert.Equal("", MyUserSettings.User_Token);
                Assert.Equal("", MyUserSettings.User_Account);
            }
        }

        [Fact]
        public void UpdateDownloadsTheNewExeAndWritesTheScript()
        {
            string dir = Path.Combine(Path.GetTempPath(), "alike-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // appPath is static, so it is pointed at a temp folder for the download and restored
            // in finally.
            string appPath = Update.appPath;
            Update.appPath = dir;
            try
            {
                // The arguments are the new version, the release notes with CRLF line breaks, and
                // the exe URL built from Def_SoftURL and Def_SoftName.
                using (var up = new Update("29991231", "1. 修复\r\n2. 优化", MyDefaultData.Def_SoftURL + MyDefaultData.Def_SoftName + "/Alike/" + MyDefaultData.Def_SoftName + ".exe"))
                {
                    // the script needs Windows' cmd: here it is written but cannot start
                    Assert.False(up.doUpdate());
                    Assert.False(up.updateStarted);
                    // The message names update.bat, the script that could not start.
                    Assert.Contains("update.bat", up.Message);
                }
            }
            finally
            {
                Update.appPath = appPath;
            }
            Assert.Contains("Stand-in for the new program file", File.ReadAllText(Path.Combine(dir, "Alike_new.exe")));
            string bat = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dir, "update.bat")));
            // The script keeps killing the running Alike.exe in a loop before it swaps in
            // Alike_new.exe.
            Assert.StartsWith("@echo off\r\nset OldFile=Alike.exe\r\nset NewFile=Alike_new.exe\r\n:loop\r\ntaskkill /f /im %OldFile%", bat);
            // At the end it starts the program again and deletes itself through %0.
            Assert.EndsWith("start %OldFile%\r\ndel %0", bat);
        }

        // J2: the config that the update checks and writes beside the program (MyAddConfig reads it from the exe's
        // folder, so a small program started from another folder with the built exe and config beside it calls
        // checkConfig and writeConfig) stays XML, with or without a runtime section before
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpdateConfigGetsTheRedirectInsideRuntime(bool withRuntime)
        {
            string dir = Path.Combine(Path.GetTempPath(), "alike-config-" + Guid.NewGuid().ToString("N"));
            // The cwd subfolder becomes the helper's working folder, so the config is found only
            // beside the exe.
            Directory.CreateDirectory(Path.Combine(dir, "cwd"));
            string exe = typeof(MyAddConfig).Assembly.Location;
            // The exe copy sits beside writeConfig.exe, so Type.GetType can load the Alike
            // assembly from the helper's own folder.
            File.Copy(exe, Path.Combine(dir, "Alike.exe"));
            XDocument config = XDocument.Load(exe + ".config");
            if (!withRuntime)
            {
                // Without runtime, writeConfig has to create the runtime element before it adds
                // the redirect.
                config.Root.Element("runtime").Remove();
            }
            config.Save(Path.Combine(dir, "Alike.exe.config"));
            var options = new CompilerParameters(new[] { "System.dll" }, Path.Combine(dir, "writeConfig.exe")) { GenerateExecutable = true };
            // The helper prints checkConfig("HtmlAgilityPack") and then writeConfig's result,
            // separated by one space.
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class P { static void Main() { var t = System.Type.GetType(\"SYDARIX.MyAddConfig, Alike\"); System.Console.Write(t.GetMethod(\"checkConfig\").Invoke(null, new object[] { \"HtmlAgilityPack\" }) + \" \" + t.GetMethod(\"writeConfig\").Invoke(null, null)); } }");
            Assert.Empty(built.Errors);
            var psi = new ProcessStartInfo("mono", Path.Combine(dir, "writeConfig.exe")) { WorkingDirectory = Path.Combine(dir, "cwd"), UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                // False means the redirect was not present before. True means the write succeeded.
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child.
                Assert.Equal("False True", p.StandardOutput.ReadToEnd());
                p.WaitForExit();
            }
            // writeConfig leaves the live config as it is and writes the result to
            // Alike.exe.config.update.
            XElement runtime = XDocument.Load(Path.Combine(dir, "Alike.exe.config.update")).Root.Element("runtime");
            XNamespace asm = "urn:schemas-microsoft-com:asm.v1";
            // With a runtime section the redirect comes as a second assemblyBinding after the
            // existing one, and without it as the only one.
            Assert.Equal(withRuntime ? 2 : 1, runtime.Elements(asm + "assemblyBinding").Count());
            Assert.Contains("HtmlAgilityPack", runtime.Elements(asm + "assemblyBinding").Last().ToString());
        }

        [Fact]
        public void MainWindowOpensAndTakesLogFromOtherThreads()
        {
            string dir = Path.Combine(Path.GetTempPath(), "alike-main-" + Guid.NewGuid().ToString("N"));
            // Both static folders point into a fresh temp folder, so the asserts below show that
            // the MainForm constructor creates them.
            MainForm.downloadpath = Path.Combine(dir, "download");
            MainForm.folder = Path.Combine(dir, "upload");
            TestEnv.FreshDb();
            using (var form = new MainForm())
            {
                Assert.True(Directory.Exists(MainForm.downloadpath));
                Assert.True(Directory.Exists(MainForm.folder));
                form.Show();
                // _DisLog is static and called from a thread that is not the UI thread.
                var worker = new Thread(() => MainForm._DisLog("来自后台线程"));
                worker.Start();
                worker.Join();
                DateTime end = DateTime.Now.AddSeconds(5);
                // The loop pumps the message queue with DoEvents, so text passed to the UI thread
                // can reach LogText. It gives up after 5 seconds.
                while (!form.LogText.Contains("来自后台线程") && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Contains("来自后台线程", form.LogText);
                form.Close();
            }
        }
    }
}
