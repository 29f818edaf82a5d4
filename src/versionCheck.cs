/*
 * Checks for a newer build. getResult downloads the remote version and log text into the static
 * fields ver and log, then compares the version with Def_Version. upd passes both to the Update
 * form, so getResult must run first. GetPage tries a two-second request and falls back to a
 * one-second one. If both fail, getResult shows a timeout message and ends the process.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Text;

namespace SYDARIX
{
    class versionCheck
    {
        /// <summary>
        /// These fields are filled by getResult and read by upd. Before getResult runs, they are
        /// empty.
        /// </summary>
        static string ver = string.Empty; static string log = string.Empty;

        public static string GetPage(string url, Encoding encoding)
        {
            try
            {
                HttpWebRequest Req = (HttpWebRequest)HttpWebRequest.Create(url);
                Req.ServicePoint.Expect100Continue = true;
                Req.Method = "GET";
                // The first attempt waits up to 2000 ms. Any failure at all, not only a timeout,
                // goes on to GetPage2.
                Req.Timeout = 2000;
                Req.KeepAlive = true;
                Req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0)";
                Req.ContentType = "application/x-www-form-urlencoded";
                using (HttpWebResponse res = (HttpWebResponse)Req.GetResponse())
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), encoding))
                {
                    return sr.ReadToEnd();
                }
            }
            catch
            {
                // GetPage2 passes its own exceptions up, so a second failure leaves GetPage
                // through getResult's catch.
                return GetPage2(url, encoding);
            }
        }

        private static string GetPage2(string url, Encoding encoding)
        {
            HttpWebRequest req = null;
            HttpWebResponse response = null;
            StreamReader reader = null;
            try
            {
                req = (HttpWebRequest)WebRequest.Create(url);
                req.AllowAutoRedirect = true;
                req.AllowWriteStreamBuffering = true;
                req.Timeout = 1000;
                response = (HttpWebResponse)req.GetResponse();
                // The body is read only for status 200 with a length under 1048576 bytes (1 MiB).
                // An unknown length reports -1, so it passes the check. Any other response returns
                // an empty string.
                if (response.StatusCode == HttpStatusCode.OK && response.ContentLength < 1048576)
                {
                    reader = new StreamReader(response.GetResponseStream(), encoding);
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (req != null)
                {
                    req = null;
                }
            }
            return "";
        }

        public static bool getResult()
        {
            bool newver = false;
            try
            {
                ver = versionCheck.GetPage(MyDefaultData.Def_SoftURL + MyDefaultData.Def_SoftName + "/Alike/version.txt", Encoding.Default);
                log = versionCheck.GetPage(MyDefaultData.Def_SoftURL + MyDefaultData.Def_SoftName + "/Alike/log.txt", Encoding.Default);
                // The comparison ignores case and surrounding spaces. Any difference counts as a
                // new version, whether the remote one is higher or lower.
                if (ver.Trim().ToLower() != MyDefaultData.Def_Version.Trim().ToLower())//版本不一致
                    newver = true;
                else
                    newver = false;
            }
            catch
            {
                // A failure of either fetch ends the whole process here instead of returning
                // false.
                MessageBox.Show("网络超时");
                Environment.Exit(0);
            }
            return newver;
        }
        public static void upd()
        {
            // The download link is built from the same base address and name as the version file,
            // with .exe added.
            Update updateForm = new Update(ver, log, MyDefaultData.Def_SoftURL + MyDefaultData.Def_SoftName + "/Alike/" + MyDefaultData.Def_SoftName + ".exe");
            Application.Run(updateForm);
            // The process exits only if the update form started an update. Otherwise upd returns
            // after the form closes.
            if (updateForm.updateStarted)
                Environment.Exit(0);
        }
    }
}
