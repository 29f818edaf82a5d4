using System;

namespace SYDARIX
{
    class MyVideoAnalysis
    {
        /// <summary>
        /// 视频解析
        /// </summary>
        /// <param name="videoUrl"></param>
        /// <returns></returns>
        public static string videoAnalysis(string videoUrl)
        {
            // With no custom interface set, the default endpoint is used with a ten-digit
            // timestamp. Both paths turn &amp; back into & before appending the link.
            if (string.IsNullOrEmpty(MyUserSettings.User_VideoCustomInterface))
            {
                return "http://vipvideo.duapp.com/000o/videovip.php?t=" + MyConvertClass.UNIX_TIMESTAMP_10(DateTime.Now) + "&url=" + videoUrl.Replace("&amp;", "&");
            }
            else
            {
                return MyUserSettings.User_VideoCustomInterface + videoUrl.Replace("&amp;", "&");
            }
        }
    }
}
