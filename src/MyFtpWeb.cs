/*
 * Uploads one local file over FTP to host/dir/filename with binary mode and no keep-alive. The
 * ftpHost application setting replaces the host given to the constructor. Success returns true,
 * and any error is logged and rethrown.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;

namespace SYDARIX
{
    /// <summary>
    /// FTP上传（服务器地址可由配置 ftpHost 指定，如 127.0.0.1:2121）
    /// </summary>
    public class MyFtpWeb
    {
        private readonly string ftpHost;
        private readonly string ftpDir;
        private readonly string ftpUser;
        private readonly string ftpPassword;

        public MyFtpWeb(string host, string dir, string user, string password)
        {
            string configHost = ConfigurationManager.AppSettings["ftpHost"];
            // A missing or empty setting falls back to the host argument.
            ftpHost = string.IsNullOrEmpty(configHost) ? host : configHost;
            ftpDir = dir;
            ftpUser = user;
            ftpPassword = password;
        }

        /// <summary>
        /// 上传文件到FTP目录（失败时抛出异常：订单上传据此不再上传 .end 标记）
        /// </summary>
        public bool Upload(string filename)
        {
            try
            {
                FileInfo fileInf = new FileInfo(filename);
                FtpWebRequest req = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ftpHost + "/" + ftpDir + "/" + fileInf.Name));
                req.Proxy = null;
                req.Credentials = new NetworkCredential(ftpUser, ftpPassword);
                req.Method = WebRequestMethods.Ftp.UploadFile;
                req.UseBinary = true;
                req.KeepAlive = false;
                req.ContentLength = fileInf.Length;
                using (FileStream fs = fileInf.OpenRead())
                using (Stream strm = req.GetRequestStream())
                {
                    fs.CopyTo(strm);
                }
                // Reading the response completes the transfer, so a server-side refusal surfaces
                // here; the response is disposed at once.
                using (req.GetResponse())
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                MainForm._DisLog("FTP上传失败:" + filename + " " + ex.Message);
                // Rethrows, so Upload never returns false and callers see the exception.
                throw;
            }
        }
    }
}
