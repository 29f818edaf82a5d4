/*
 * Wraps Newtonsoft deserialization so that blank input and parse errors give default(T) instead of
 * an exception, with a success flag.
 */
using System;
using Newtonsoft.Json;

namespace SYDARIX
{
    /// <summary>
    /// JSON转换
    /// </summary>
    public class JsonFormat
    {
        /// <summary>
        /// JSON字符串转对象，succ 为 true 表示转换成功
        /// </summary>
        public static T Str_To_Class<T>(string str, out bool succ)
        {
            succ = false;
            if (string.IsNullOrWhiteSpace(str))
            {
                return default(T);
            }
            try
            {
                T obj = JsonConvert.DeserializeObject<T>(str);
                // A literal "null" payload deserializes to null, so succ stays false even though
                // parsing did not throw.
                succ = obj != null;
                return obj;
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
