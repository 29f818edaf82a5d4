/*
 * Keeps cookies as an ordered list of name/value pairs behind one lock, read and written as a
 * "name=value; name=value" string. Setting CookieStr replaces every pair, while SetCookies and
 * SetCookie merge pairs and overwrite by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYDARIX
{
    /// <summary>
    /// 网页Cookie（名=值; 名=值 的字符串形式保存）
    /// </summary>
    public class MyHttpCookie
    {
        private readonly object objLock = new object();
        /// <summary>
        /// List order is insertion order, so CookieStr emits names in the order first set; an
        /// overwritten value keeps its position.
        /// </summary>
        private List<KeyValuePair<string, string>> cookies = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Cookie字符串
        /// </summary>
        public string CookieStr
        {
            get
            {
                lock (objLock)
                {
                    return string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value));
                }
            }
            set
            {
                lock (objLock)
                {
                    // Null or empty input only clears the list, because SetCookies ignores it.
                    cookies.Clear();
                }
                SetCookies(value);
            }
        }

        /// <summary>
        /// 取得Cookie的值
        /// </summary>
        public string GetCookieValue(string name)
        {
            lock (objLock)
            {
                // An unknown name, or a null value, yields an empty string.
                return cookies.Where(c => c.Key == name).Select(c => c.Value).FirstOrDefault() ?? string.Empty;
            }
        }

        /// <summary>
        /// 合并Cookie（名=值; 名=值），同名覆盖
        /// </summary>
        public void SetCookies(string cookieStr)
        {
            if (string.IsNullOrEmpty(cookieStr))
            {
                return;
            }
            foreach (string part in cookieStr.Split(';'))
            {
                int pos = part.IndexOf('=');
                // Skips parts with no '=' or an empty name such as "=x".
                if (pos <= 0)
                {
                    continue;
                }
                // Splits at the first '=', so "a=b=c" stores name "a" with value "b=c".
                SetCookie(part.Substring(0, pos).Trim(), part.Substring(pos + 1).Trim());
            }
        }

        /// <summary>
        /// 设置一个Cookie
        /// </summary>
        public void SetCookie(string name, string value)
        {
            lock (objLock)
            {
                // Names are matched case-sensitively.
                int index = cookies.FindIndex(c => c.Key == name);
                if (index >= 0)
                {
                    cookies[index] = new KeyValuePair<string, string>(name, value);
                }
                else
                {
                    cookies.Add(new KeyValuePair<string, string>(name, value));
                }
            }
        }
    }
}
