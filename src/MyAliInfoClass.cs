/*
 * Holds one account's login and session state, which MyAliClass reads on its sync thread. The
 * cookie is used for report downloads, MemberID for pids and file names, AliNic for database rows
 * and AliGuid for upload file names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYDARIX
{
    public class MyAliInfoClass
    {
        public string MemberID = String.Empty;
        public string AliNic = String.Empty;
        /// <summary>
        /// Once false, that account's sync thread stops at its next check.
        /// </summary>
        public bool AliIsLogin = false;
        public MyHttpCookie AliCookie = new MyHttpCookie();
        public WebBrowser MyWebBrowser = new WebBrowser();
        public DateTime LoginTime = DateTime.Now;
        public List<UserGuide> UserGuides = new List<UserGuide>();

        public bool updating=false;

        public bool HighAPIIsLogin = false;
        public string HighAPIToken = "";
        public DateTime APITime = DateTime.Now;

        public String AliGuid="";

        /// <summary>
        /// When true, the sync wait ends early for a 59-day sync, and the sync loop clears it after
        /// the run.
        /// </summary>
        public bool manual=false;//手动触发
        public String defaultPid="";
    }


    public class UserGuide {
        public string Name = string.Empty;
        public string GuideID = string.Empty;
        public List<UserAdzone> Adzones = new List<UserAdzone>();
    }

    public class UserAdzone
    {
        public string Name = string.Empty;
        public string Adzoneid = string.Empty;
        public string Pid = string.Empty;
    }
}
