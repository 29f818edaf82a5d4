/*
 * Static helpers for a chat-driven commission program. They parse text, convert times and emoji,
 * build multipart upload bodies, shorten links through several web services, compute commission
 * and point amounts from user settings, and format order data. Most text parsing goes through
 * SubString, which cuts a value out between two markers; the short-link, server-query and settings
 * methods all read their JSON responses this way rather than deserialising them. Settings come
 * from the static MyUserSettings, and logging goes to MainForm._DisLog. Network and parse failures
 * are mostly caught and turned into an empty string, the unchanged input URL, or false.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;

namespace SYDARIX
{
	/// <summary>
	/// Every member is static and keeps no state of its own. Shared values are read from
	/// MyUserSettings, MyDefaultData and MainForm.wxHelper.
	/// </summary>
	public class MyConvertClass
	{
		/// <summary>
		/// Asks a short-link API for a short form of the given URL and returns the "url_short"
		/// value. It returns an empty string when that key is absent or the request throws; the
		/// exception message is logged.
		/// </summary>
		public static string RequestBaiduAPIStore(string url)
		{
			string result = "";
			// The long URL is escaped with Uri.EscapeDataString so that its own query string stays
			// inside the url_long parameter.
			url = "http://api.t.sina.com.cn/short_url/shorten.json?source=YOUR_SINA_APP_KEY&url_long=" + Uri.EscapeDataString(url);
			try
			{
				MyHttpRequest myHttpRequest = new MyHttpRequest();
				myHttpRequest.SetDefault();
				string content = myHttpRequest.HttpRequest(url, null);
				if (content.Contains("\"url_short\""))
				{
					// The value runs from just after the opening quote of the url_short field to
					// the next quote.
					return MyConvertClass.SubString(content, "\"url_short\":\"", "\"");
				}
			}
			catch (Exception ex)
			{
				MainForm._DisLog("RequestBaiduAPIStore:" + ex.Message);
			}
			return result;
		}
		/// <summary>
		/// Returns milliseconds, not seconds: a tick is 100 ns, so dividing the tick difference by
		/// 10000 gives ms. The epoch is the local DateTime parsed from a fixed 08:00 wall-clock
		/// string, so the result depends only on that text and not on the machine's time zone.
		/// </summary>
		public static long UNIX_TIMESTAMP(DateTime dateTime)
		{
			return (dateTime.Ticks - DateTime.Parse("1970-01-01 08:00:00").Ticks) / 10000L;
		}
		public static string UnicodeToGB(string text)
		{
			MatchCollection matchCollection = Regex.Matches(text, "\\\\u([0-9a-fA-F]{4})");
			if (matchCollection != null && matchCollection.Count > 0)
			{
				foreach (Match match in matchCollection)
				{
					string oldValue = match.Value;
					// Drops the leading backslash and 'u', leaving the four hex digits.
					string hexCode = oldValue.Substring(2);
					byte[] array = new byte[2];
					int highByte = Convert.ToInt32(hexCode.Substring(0, 2), 16);
					int lowByte = Convert.ToInt32(hexCode.Substring(2), 16);
					array[0] = (byte)lowByte;
					array[1] = (byte)highByte;
					// string.Replace swaps every occurrence at once, so a repeated escape later in
					// the match list finds nothing left to replace.
					text = text.Replace(oldValue, Encoding.Unicode.GetString(array));
				}
			}
			return text;
		}
		/// <summary>
		/// FormsAuthentication returns the 32-character hex MD5 in upper case. When code is 16,
		/// characters 8 through 23 are kept as the short 16-character form; any other code value
		/// returns the full 32 characters.
		/// </summary>
		public static string md5(string str, int code)
		{
			if (code == 16)
			{
				return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToUpper().Substring(8, 16);
			}
			return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToUpper();
		}
		/// <summary>
		/// Same as md5 but lower-cased, so the 16-character slice is the same middle part of the
		/// digest.
		/// </summary>
		public static string md5Lower(string str, int code)
		{
			if (code == 16)
			{
				return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower().Substring(8, 16);
			}
			return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower();
		}
		/// <summary>
		/// Deep-copies the object by serialising it into memory and reading it back. Every type in
		/// its graph must be marked serialisable, or BinaryFormatter throws.
		/// </summary>
		public static T Clone<T>(T RealObject)
		{
			T result;
			using (Stream stream = new MemoryStream())
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(stream, RealObject);
				// The stream must be rewound before deserialising, otherwise Deserialize would
				// start at the end and fail.
				stream.Seek(0L, SeekOrigin.Begin);
				result = (T)binaryFormatter.Deserialize(stream);
			}
			return result;
		}
		/// <summary>
		/// The epoch is 1970-01-01 treated as UTC and converted to local time, so the input should
		/// be a local DateTime. The tick difference divided by 10000 gives milliseconds since the
		/// epoch.
		/// </summary>
		public static long UNIX_TIMESTAMP_13(DateTime time)
		{
			return (time.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0)).Ticks) / 10000L;
		}
		/// <summary>
		/// Same as UNIX_TIMESTAMP_13 but divides by 10^7 ticks, giving whole seconds (integer
		/// division truncates).
		/// </summary>
		public static long UNIX_TIMESTAMP_10(DateTime time)
		{
			return (time.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0)).Ticks) / 10000000L;
		}
		/// <summary>
		/// Inverse of UNIX_TIMESTAMP_10: the epoch moved to local time plus d seconds.
		/// </summary>
		public static DateTime ConvertLongDateTime10(long d)
		{
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			DateTime dateTime = new DateTime(1970, 1, 1);
			return currentTimeZone.ToLocalTime(dateTime).AddSeconds(d);
		}
		/// <summary>
		/// Inverse of UNIX_TIMESTAMP_13: the epoch moved to local time plus d milliseconds.
		/// </summary>
		public static DateTime ConvertLongDateTime13(long d)
		{
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			DateTime dateTime = new DateTime(1970, 1, 1);
			return currentTimeZone.ToLocalTime(dateTime).AddMilliseconds(d);
		}
		/// <summary>
		/// Decodes a Base64 string into an Image. It returns null for null or empty input, invalid
		/// Base64, or bytes that GDI+ cannot read as an image.
		/// </summary>
		public static Image Base64ToImage(string Base64Str)
		{
			if (string.IsNullOrEmpty(Base64Str))
			{
				return null;
			}
			byte[] array = null;
			try
			{
				array = Convert.FromBase64String(Base64Str);
				using (MemoryStream memoryStream = new MemoryStream(array))
				{
					return Image.FromStream(memoryStream);
				}
			}
			catch
			{
				return null;
			}
			finally
			{
				if (array != null)
				{
					array = null;
				}
			}
		}
		/// <summary>
		/// UTF-8 encodes the text and returns it as Base64. If the conversion throws, the original
		/// text is returned unchanged.
		/// </summary>
		public static string EncodeBase64(string code)
		{
			string result = "";
			byte[] bytes = Encoding.UTF8.GetBytes(code);
			try
			{
				result = Convert.ToBase64String(bytes);
			}
			catch
			{
				result = code;
			}
			return result;
		}
		/// <summary>
		/// Thin wrapper over HttpUtility.UrlEncode so callers can pick the byte encoding used for
		/// percent-escapes.
		/// </summary>
		public static string UrlEncoding(string str, Encoding encoding)
		{
			return HttpUtility.UrlEncode(str, encoding);
		}
		public static string UrlDeCode(string str, Encoding encoding)
		{
			return HttpUtility.UrlDecode(str, encoding);
		}
		/// <summary>
		/// Returns the text between the first startstr and the following endstr. For example, res
		/// "{\"url_short\":\"abc\",\"x\":1}" with startstr "\"url_short\":\"" and endstr "\"" gives
		/// "abc". If startstr is missing, the search begins at the start of res; if endstr is
		/// missing or empty, the result runs to the end. Null or empty res gives an empty string.
		/// </summary>
		public static string SubString(string res, string startstr, string endstr)
		{
			if (string.IsNullOrEmpty(res))
			{
				return string.Empty;
			}
			string text = res;
			if (text.Contains(startstr) && !string.IsNullOrEmpty(startstr))
			{
				// Only the first occurrence of startstr counts; everything before and including it
				// is dropped.
				text = text.Substring(text.IndexOf(startstr) + startstr.Length);
			}
			if (text.Contains(endstr) && !string.IsNullOrEmpty(endstr))
			{
				try
				{
					text = text.Substring(0, text.IndexOf(endstr));
				}
				catch
				{
					// This fallback cuts at the first endstr by replacing it with '|' and taking
					// the first piece from the split.
					string[] array = text.Replace(endstr, "|").Split(new char[]
					{
						'|'
					});
					if (array.Length != 0)
					{
						text = array[0];
					}
				}
			}
			return text;
		}
		/// <summary>
		/// Like SubString, but both markers must appear somewhere in res, otherwise it returns an
		/// empty string instead of a partial cut. The markers are checked anywhere in res, not in
		/// order, so endstr may sit only before startstr.
		/// </summary>
		public static string SubStringConsist(string res, string startstr, string endstr)
		{
			if (string.IsNullOrEmpty(res) || !res.Contains(startstr) || !res.Contains(endstr))
			{
				return string.Empty;
			}
			string text = res;
			if (text.Contains(startstr) && !string.IsNullOrEmpty(startstr))
			{
				text = text.Substring(text.IndexOf(startstr) + startstr.Length);
			}
			if (text.Contains(endstr) && !string.IsNullOrEmpty(endstr))
			{
				try
				{
					text = text.Substring(0, text.IndexOf(endstr));
				}
				catch
				{
					string[] array = text.Replace(endstr, "|").Split(new char[]
					{
						'|'
					});
					if (array.Length != 0)
					{
						text = array[0];
					}
				}
			}
			return text;
		}
		/// <summary>
		/// Starts after the last occurrence of startstr and ends at the first endstr after it.
		/// getMultipartContent passes "." and an empty endstr to get a file extension:
		/// "c:\\a.b\\pic.gif" gives "gif".
		/// </summary>
		public static string SubString_Last(string res, string startstr, string endstr)
		{
			if (string.IsNullOrEmpty(res))
			{
				return string.Empty;
			}
			string text = res;
			if (text.Contains(startstr) && !string.IsNullOrEmpty(startstr))
			{
				text = text.Substring(text.LastIndexOf(startstr) + startstr.Length);
			}
			if (text.Contains(endstr) && !string.IsNullOrEmpty(endstr))
			{
				text = text.Substring(0, text.IndexOf(endstr));
			}
			return text;
		}
		/// <summary>
		/// Like SubString_Last, but the end is the last endstr in the remaining text, so the result
		/// keeps any earlier copies of endstr.
		/// </summary>
		public static string SubString_Last_Last(string res, string startstr, string endstr)
		{
			if (string.IsNullOrEmpty(res))
			{
				return string.Empty;
			}
			string text = res;
			if (text.Contains(startstr) && !string.IsNullOrEmpty(startstr))
			{
				text = text.Substring(text.LastIndexOf(startstr) + startstr.Length);
			}
			if (text.Contains(endstr) && !string.IsNullOrEmpty(endstr))
			{
				text = text.Substring(0, text.LastIndexOf(endstr));
			}
			return text;
		}
		/// <summary>
		/// Builds a complete multipart/form-data body for uploading the file at picpath. The fields
		/// are id, name, type, date, size, mediatype "doc", a JSON upload request with session
		/// values and byte counts, two tickets, and the file part itself. It returns null when the
		/// file is missing or cannot be read. The caller must send the same boundary in the
		/// request's Content-Type header.
		/// </summary>
		public static byte[] getMultipartContentGif(string picpath, string picname, string uin, string sid, string skey, string DeviceID, string ClientMediaId, string boundary, string ticket)
		{
			if (!File.Exists(picpath))
			{
				return null;
			}
			byte[] array = MyConvertClass.ReadFile(picpath);
			if (array == null)
			{
				return null;
			}
			// ISO-8859-1 maps each byte 0–255 to exactly one char and back. This lets the binary
			// file pass through the StringBuilder and be re-encoded byte for byte at the end.
			string encodingName = "iso-8859-1";
			string text = string.Format("--{0}", boundary);
			string endBoundary = string.Format("--{0}--", boundary);
			// The MIME subtype is taken from the text after the last dot in the path, e.g. "png"
			// gives "image/png".
			string extension = MyConvertClass.SubString_Last(picpath, ".", string.Empty);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "id"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("WU_FILE_0");
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "name"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(picname);
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "type"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("image/" + extension);
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "lastModifiedDate"));
			stringBuilder.AppendLine();
			// Format "r" is the RFC 1123 date form, applied to the current UTC time.
			stringBuilder.AppendLine(DateTime.Now.ToUniversalTime().ToString("r"));
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "size"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(array.Length.ToString());
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "mediatype"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("doc");
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "uploadmediarequest"));
			stringBuilder.AppendLine();
			// TotalLen and DataLen are both the full file length with StartPos 0, so the whole
			// file is declared as a single chunk. uin and ClientMediaId are inserted unquoted, so
			// they must already be valid JSON numbers.
			stringBuilder.AppendLine(string.Concat(new string[]
			{
				"{\"BaseRequest\":{\"Uin\":",
				uin,
				",\"Sid\":\"",
				sid,
				"\",\"Skey\":\"",
				skey,
				"\",\"DeviceID\":\"",
				DeviceID,
				"\"},\"ClientMediaId\":",
				ClientMediaId,
				",\"TotalLen\":",
				array.Length.ToString(),
				",\"StartPos\":0,\"DataLen\":",
				array.Length.ToString(),
				",\"MediaType\":4}"
			}));
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "webwx_data_ticket"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(ticket);
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "pass_ticket"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("undefined");
			stringBuilder.AppendLine(text);
			// The file part must come last: the end boundary follows its content directly.
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", "filename", picname));
			stringBuilder.AppendLine("Content-Type: image/" + extension);
			stringBuilder.AppendLine();
			// Decodes the raw file bytes one-to-one into chars so they survive the final GetBytes
			// unchanged.
			string value = Encoding.GetEncoding(encodingName).GetString(array);
			stringBuilder.AppendLine(value);
			stringBuilder.AppendLine(endBoundary);
			// AppendLine adds Environment.NewLine after every line, including after the file
			// content, before the closing boundary.
			return Encoding.GetEncoding(encodingName).GetBytes(stringBuilder.ToString());
		}
		/// <summary>
		/// Same body as getMultipartContentGif except that the mediatype field is "pic".
		/// </summary>
		public static byte[] getMultipartContent(string picpath, string picname, string uin, string sid, string skey, string DeviceID, string ClientMediaId, string boundary, string ticket)
		{
			if (!File.Exists(picpath))
			{
				return null;
			}
			byte[] array = MyConvertClass.ReadFile(picpath);
			if (array == null)
			{
				return null;
			}
			string encodingName = "iso-8859-1";
			string text = string.Format("--{0}", boundary);
			string endBoundary = string.Format("--{0}--", boundary);
			string extension = MyConvertClass.SubString_Last(picpath, ".", string.Empty);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "id"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("WU_FILE_0");
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "name"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(picname);
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "type"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("image/" + extension);
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "lastModifiedDate"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(DateTime.Now.ToUniversalTime().ToString("r"));
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "size"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(array.Length.ToString());
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "mediatype"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("pic");
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "uploadmediarequest"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(string.Concat(new string[]
			{
				"{\"BaseRequest\":{\"Uin\":",
				uin,
				",\"Sid\":\"",
				sid,
				"\",\"Skey\":\"",
				skey,
				"\",\"DeviceID\":\"",
				DeviceID,
				"\"},\"ClientMediaId\":",
				ClientMediaId,
				",\"TotalLen\":",
				array.Length.ToString(),
				",\"StartPos\":0,\"DataLen\":",
				array.Length.ToString(),
				",\"MediaType\":4}"
			}));
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "webwx_data_ticket"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(ticket);
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "pass_ticket"));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("undefined");
			stringBuilder.AppendLine(text);
			stringBuilder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", "filename", picname));
			stringBuilder.AppendLine("Content-Type: image/" + extension);
			stringBuilder.AppendLine();
			string value = Encoding.GetEncoding(encodingName).GetString(array);
			stringBuilder.AppendLine(value);
			stringBuilder.AppendLine(endBoundary);
			return Encoding.GetEncoding(encodingName).GetBytes(stringBuilder.ToString());
		}
		/// <summary>
		/// Reads a whole file into memory. A missing file gives an empty array and a read error
		/// gives null; the callers above treat only null as failure, having checked existence
		/// first.
		/// </summary>
		private static byte[] ReadFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				return new byte[0];
			}
			FileStream fileStream = null;
			byte[] array = new byte[0];
			byte[] result;
			try
			{
				fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				BinaryReader binaryReader = new BinaryReader(fileStream);
				binaryReader.BaseStream.Seek(0L, SeekOrigin.Begin);
				// The file length is cast to int, so the read is limited to files under 2 GB.
				array = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
				result = array;
			}
			catch
			{
				result = null;
			}
			finally
			{
				if (fileStream != null)
				{
					// Closing the FileStream in finally releases the handle on both the success
					// and the failure path.
					fileStream.Close();
				}
			}
			return result;
		}
		/// <summary>
		/// Removes every &lt;...&gt; tag and every &amp;...; entity (the entity is dropped, not
		/// decoded). If length is positive, the text is then cut to that many characters.
		/// </summary>
		public static string ReplaceHtmlTag(string html, int length = 0)
		{
			string text = Regex.Replace(html, "<[^>]+>", "");
			text = Regex.Replace(text, "&[^;]+;", "");
			if (length > 0 && text.Length > length)
			{
				return text.Substring(0, length);
			}
			return text;
		}
		/// <summary>
		/// Deletes emoji span elements and, if the remaining text is longer than dislength, cuts it
		/// to dislength characters and appends "..".
		/// </summary>
		public static string RemoveEmojiBq(string html, int dislength, int length = 0)
		{
			string text = Regex.Replace(html, "<span\\sclass=\"emoji\\semoji\\w+\"></span>", "");
			if (text.Length > dislength)
			{
				text = text.Substring(0, dislength) + "..";
			}
			return text;
		}
		/// <summary>
		/// Converts emoji spans into real characters through GetEmoji, then shortens to dislength
		/// plus ".." when longer.
		/// </summary>
		public static string ReplaceEmojiBq(string html, int dislength, int length = 0)
		{
			string text = MyConvertClass.GetEmoji(html);
			if (text.Length > dislength)
			{
				text = text.Substring(0, dislength) + "..";
			}
			return text;
		}
		/// <summary>
		/// Same conversion and shortening as ReplaceEmojiBq.
		/// </summary>
		public static string CorrectEmoji(string html, int dislength, int length = 0)
		{
			string text = MyConvertClass.GetEmoji(html);
			if (text.Length > dislength)
			{
				text = text.Substring(0, dislength) + "..";
			}
			return text;
		}
		/// <summary>
		/// Turns emoji span markup into UTF-16 characters. First each span becomes "[e]code[/e]".
		/// The loop then walks the text and, at each "[e]", calls ChangeUnicodeToUTF16 to read the
		/// hex code point (and a second one after '-'). It then skips the closing "[/e]". Codes
		/// that fail to parse are copied as raw text. All other characters are copied as they are.
		/// </summary>
		public static string GetEmoji(string paramContent)
		{
			if (string.IsNullOrEmpty(paramContent))
			{
				return string.Empty;
			}
			// Example: <span class="emoji emoji1f600"></span> becomes "[e]1f600[/e]".
			paramContent = Regex.Replace(paramContent, "<span\\sclass=\"emoji\\semoji(.*?)\"></span>", "[e]$1[/e]");
			StringBuilder stringBuilder = new StringBuilder(2000);
			StringBuilder tmps = new StringBuilder(5);
			int length = paramContent.Length;
			for (int i = 0; i < length; i++)
			{
				if (paramContent[i] == '[' && i + 2 < length && paramContent[i + 1] == 'e' && paramContent[i + 2] == ']')
				{
					// Moves i past "[e]" to the first hex digit.
					i += 3;
					i = MyConvertClass.ChangeUnicodeToUTF16(paramContent, stringBuilder, tmps, i);
					// A '-' joins two code points in one tag, e.g. "[e]1f1e8-1f1f3[/e]", and both
					// are converted.
					if (i < paramContent.Length && paramContent[i] == '-')
					{
						i++;
						i = MyConvertClass.ChangeUnicodeToUTF16(paramContent, stringBuilder, tmps, i);
					}
					if (i + 3 < paramContent.Length && paramContent[i] == '[' && paramContent[i + 1] == '/' && paramContent[i + 2] == 'e' && paramContent[i + 3] == ']')
					{
						// Leaves i on the ']' of "[/e]"; the for-loop's i++ then steps past it, so
						// the tag is not copied.
						i += 3;
						continue;
					}
				}
				// When the closing tag is not found right here, the character at the current
				// position is still copied, so no text is lost.
				if (i < paramContent.Length)
				{
					stringBuilder.Append(paramContent[i]);
				}
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Collects the emoji code from position i into tmps: four characters always, then up to
		/// two more unless the next is '-' or '['. It appends the decoded character to sb and
		/// returns the index just after what it read. For "[e]1f600[/e]" it reads "1f600" and stops
		/// at '['. For a short code such as "a9" the four fixed reads take "a9[/" and the optional
		/// ones add "e]". EmojiCodeToUTF16String then strips the trailing "[/e]", so the index ends
		/// just past the tag.
		/// </summary>
		private static int ChangeUnicodeToUTF16(string paramContent, StringBuilder sb, StringBuilder tmps, int i)
		{
			if (i < paramContent.Length)
			{
				tmps.Append(paramContent[i]);
				i++;
			}
			if (i < paramContent.Length)
			{
				tmps.Append(paramContent[i]);
				i++;
			}
			if (i < paramContent.Length)
			{
				tmps.Append(paramContent[i]);
				i++;
			}
			if (i < paramContent.Length)
			{
				tmps.Append(paramContent[i]);
				i++;
			}
			if (i < paramContent.Length && paramContent[i] != '-' && paramContent[i] != '[')
			{
				tmps.Append(paramContent[i]);
				i++;
			}
			if (i < paramContent.Length && paramContent[i] != '-' && paramContent[i] != '[')
			{
				tmps.Append(paramContent[i]);
				i++;
			}
			// An unparsable code throws KeyNotFoundException from EmojiCodeToUTF16String; the
			// collected text is then appended unchanged.
			try
			{
				sb.Append(MyConvertClass.EmojiCodeToUTF16String(tmps.ToString()));
			}
			catch (KeyNotFoundException)
			{
				sb.Append(tmps.ToString());
			}
			// tmps is shared across calls from GetEmoji, so it must be emptied before the next
			// code is read.
			tmps.Clear();
			return i;
		}
		/// <summary>
		/// Splits a code point above U+FFFF into a UTF-16 surrogate pair packed into one int.
		/// Example: 0x1F600 minus 0x10000 gives 0xF600. The top ten bits (0x3D) OR 0xD800 give the
		/// high surrogate 0xD83D; the low ten bits (0x200) OR 0xDC00 give the low surrogate 0xDE00.
		/// With LowHeight the high surrogate sits in the low 16 bits; shifting into the sign bit
		/// just wraps, which does not change the bytes.
		/// </summary>
		private static int EmojiToUTF16(int V, bool LowHeight = true)
		{
			int offset = V - 65536;
			int highBits = offset >> 10;
			int lowBits = offset & 1023;
			int highSurrogate = 55296;
			int lowSurrogate = 56320;
			highSurrogate |= highBits;
			lowSurrogate |= lowBits;
			if (LowHeight)
			{
				return lowSurrogate << 16 | highSurrogate;
			}
			return highSurrogate << 16 | lowSurrogate;
		}
		/// <summary>
		/// Parses the code as hex and returns its character. Values below 0x10000 become a single
		/// char; larger ones become a surrogate pair. A trailing "[/e]" picked up by
		/// ChangeUnicodeToUTF16 is removed first. Any parse failure is rethrown as
		/// KeyNotFoundException.
		/// </summary>
		private static string EmojiCodeToUTF16String(string EmojiCode)
		{
			int codePoint = 0;
			if (EmojiCode.EndsWith("[/e]"))
			{
				EmojiCode = EmojiCode.Substring(0, EmojiCode.LastIndexOf("[/e]"));
			}
			try
			{
				codePoint = int.Parse(EmojiCode, System.Globalization.NumberStyles.HexNumber);
			}
			catch
			{
				throw new KeyNotFoundException(EmojiCode);
			}
			if (codePoint < 65536)
			{
				return ((char)codePoint).ToString();
			}
			// BitConverter writes the int little-endian, so the low 16 bits (the high surrogate)
			// come first. That is the order Encoding.Unicode (UTF-16LE) expects.
			byte[] bytes = BitConverter.GetBytes(MyConvertClass.EmojiToUTF16(codePoint, true));
			return Encoding.Unicode.GetString(bytes);
		}
		/// <summary>
		/// Posts the URL to a short-link API and returns its Url field. On failure it waits and
		/// retries, up to four attempts in all (triesLeft 3, 2, 1, 0). If none succeeds it returns
		/// the original URL.
		/// </summary>
		public static string GetShortUrl(string url)
		{
			int triesLeft = 3;
			bool failed;
			string result;
			while (true)
			{
				failed = false;
				result = url;
				MyHttpRequest myHttpRequest = new MyHttpRequest();
				myHttpRequest.Method = "POST";
				// The URL is form-encoded as UTF-8 so that its own '&' and '=' do not split the
				// POST body.
				myHttpRequest.PostData = Encoding.UTF8.GetBytes("smallurl=" + HttpUtility.UrlEncode(url, Encoding.UTF8));
				string response = myHttpRequest.HttpRequest("http://00o.cn/api.php", null);
				ShortInfo shortInfo = new ShortInfo();
				bool succ = false;
				shortInfo = JsonFormat.Str_To_Class<ShortInfo>(response, out succ);
				if (succ && !string.IsNullOrEmpty(shortInfo.Url))
				{
					result = shortInfo.Url;
				}
				else
				{
					failed = true;
				}
				// The loop stops on success or once a failed attempt finds triesLeft at 0.
				if (!failed || triesLeft <= 0)
				{
					break;
				}
				// Six 500 ms sleeps give a three-second pause between attempts.
				for (int i = 3000; i > 0; i -= 500)
				{
					Thread.Sleep(500);
				}
				triesLeft--;
			}
			return result;
		}
		/// <summary>
		/// Re-saves the image in its RawFormat to memory and returns the lower-case hex MD5 of
		/// those bytes. Any exception yields an empty string. The hash covers the re-encoded
		/// output, not necessarily the original file bytes.
		/// </summary>
		public static string GetMD5HashFromImage(Image img)
		{
			string result = string.Empty;
			try
			{
				MemoryStream memoryStream = new MemoryStream();
				img.Save(memoryStream, img.RawFormat);
				byte[] imageBytes = new byte[memoryStream.Length];
				memoryStream.Seek(0L, SeekOrigin.Begin);
				memoryStream.Read(imageBytes, 0, Convert.ToInt32(memoryStream.Length));
				memoryStream.Dispose();
				MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
				byte[] hashBytes = mD5CryptoServiceProvider.ComputeHash(imageBytes);
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < hashBytes.Length; i++)
				{
					stringBuilder.Append(hashBytes[i].ToString("x2"));
				}
				result = stringBuilder.ToString();
			}
			catch
			{
			}
			return result;
		}
		/// <summary>
		/// Picks the tier rate for an amount. Tiers are checked in order, and the first threshold
		/// the amount does not exceed wins; above threshold 4, rate 5 applies. For example, with
		/// User_IndComm1 = 10 and User_IndRate1 = 50, an amount of 8 gets 50. The thresholds must
		/// rise from 1 to 4 for the later tiers to be reachable.
		/// </summary>
		public static decimal getRawBindRate(decimal comm)
		{
			if (comm <= MyUserSettings.User_IndComm1)
			{
				return MyUserSettings.User_IndRate1;
			}
			if (comm <= MyUserSettings.User_IndComm2)
			{
				return MyUserSettings.User_IndRate2;
			}
			if (comm <= MyUserSettings.User_IndComm3)
			{
				return MyUserSettings.User_IndRate3;
			}
			if (comm <= MyUserSettings.User_IndComm4)
			{
				return MyUserSettings.User_IndRate4;
			}
			return MyUserSettings.User_IndRate5;
		}
		/// <summary>
		/// Tier rate minus the share reserved for the first and second levels, all in percent.
		/// Example: raw 50, first 10, second 5 gives 50 × (100 − 10 − 5) / 100 = 42.5.
		/// </summary>
		public static decimal getBindrate(decimal comm)
		{
			return MyConvertClass.getRawBindRate(comm) * (100m - MyUserSettings.User_FirstRate - MyUserSettings.User_SecondRate) / 100m;
		}
		/// <summary>
		/// Maps a rate to 1, 10 or 100 by its size: 0–9 gives 1, 10–99 gives 10, and 100 or more
		/// gives 100 (so does 250).
		/// </summary>
		public static int integralUnitMagnitude(int i)
		{
			int result = 1;
			if (i >= 100)
			{
				result = 100;
			}
			else if (i >= 10)
			{
				result = 10;
			}
			else
			{
				result = 1;
			}
			return result;
		}
		/// <summary>
		/// Bound user's share, truncated down to cents. Example: comm 8 at rate 42.5 gives
		/// floor(340) / 100 = 3.40.
		/// </summary>
		public static decimal getBindcomm(decimal comm)
		{
			return Math.Floor(comm * MyConvertClass.getBindrate(comm)) / 100m;
		}
		/// <summary>
		/// First-level share of the tier amount, truncated to cents. Example: comm 8, raw rate 50,
		/// first rate 10 gives floor(8 × 50 × 10 / 100) / 100 = 0.40. With the second level at
		/// 0.20, the three shares sum to 4.00, which is 50% of 8.
		/// </summary>
		public static decimal getFirstcomm(decimal comm)
		{
			return Math.Floor(comm * MyConvertClass.getRawBindRate(comm) * MyUserSettings.User_FirstRate / 100m) / 100m;
		}
		/// <summary>
		/// Second-level share, computed like getFirstcomm. With rate 5 in the example it gives
		/// floor(20) / 100 = 0.20.
		/// </summary>
		public static decimal getSecondcomm(decimal comm)
		{
			return Math.Floor(comm * MyConvertClass.getRawBindRate(comm) * MyUserSettings.User_SecondRate / 100m) / 100m;
		}
		/// <summary>
		/// Converts money to points at the given rate, or at User_IntegralRate when the rate is
		/// negative. With a magnitude above 1, the result is truncated to that many fractional
		/// steps. Example: rate 50 gives magnitude 10, so 1.234 becomes floor(617) / 10 = 61.7.
		/// With magnitude 1 the product is returned unrounded.
		/// </summary>
		public static decimal mTOi(decimal m, int integralRate = -1)
		{
			decimal result;
			if (integralRate < 0)
			{
				if (MyUserSettings.User_IntegralUnitMagnitude == 1)
				{
					result = m * MyUserSettings.User_IntegralRate;
				}
				else
				{
					result = Math.Floor(m * MyUserSettings.User_IntegralRate * MyUserSettings.User_IntegralUnitMagnitude) / MyUserSettings.User_IntegralUnitMagnitude;
				}
			}
			else
			{
				int magnitude = MyConvertClass.integralUnitMagnitude(integralRate);
				if (magnitude == 1)
				{
					result = m * integralRate;
				}
				else
				{
					result = Math.Floor(m * integralRate * magnitude) / magnitude;
				}
			}
			return result;
		}
		/// <summary>
		/// Converts points back to money, truncated down to cents. For example, 123 points at rate
		/// 100 give floor(123) / 100 = 1.23. A rate of 0 makes the decimal division throw
		/// DivideByZeroException.
		/// </summary>
		public static decimal iTOm(decimal i, int integralRate = -1)
		{
			decimal result;
			result = default(decimal);
			if (integralRate < 0)
			{
				result = Math.Floor(i / MyUserSettings.User_IntegralRate * 100m) / 100m;
			}
			else
			{
				result = Math.Floor(i / integralRate * 100m) / 100m;
			}
			return result;
		}
		/// <summary>
		/// Looks up the member row for the account and returns false if none is found. It returns
		/// true at once when the stored IntegralRate equals the current setting. Otherwise it
		/// returns whatever MySQLiteHelper.IntegralChange reports for that row; the || means that
		/// call only happens when the rates differ.
		/// </summary>
		public static bool IntegralRateInit(string Account)
		{
			// Doubling single quotes keeps the account inside the SQL string literal; a null
			// account becomes an empty string.
			DataSet dataSet = MySQLiteHelper.tableSelectPk("sydarix_member", "Account ='" + (Account ?? "").Replace("'", "''") + "'");
			if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
			{
				return false;
			}
			return Convert.ToInt32(dataSet.Tables[0].Rows[0]["IntegralRate"]) == MyUserSettings.User_IntegralRate || MySQLiteHelper.IntegralChange(dataSet.Tables[0].Rows[0]);
		}
		/// <summary>
		/// Posts the goods fields, each UTF-8 form-encoded, to a server. Only when the body is
		/// exactly "0001" does it return a page URL with the account appended. Any other reply
		/// gives an empty string, and so does any exception.
		/// </summary>
		public static string GetGoodsUrl(string account, string goodsid, string tkl, string remarks, string imgurl, string title)
		{
			string result = "";
			HttpHeader httpHeader = new HttpHeader();
			httpHeader.accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
			httpHeader.contentType = "application/x-www-form-urlencoded";
			httpHeader.method = "POST";
			httpHeader.userAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 2.0.50727; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022)";
			httpHeader.maxTry = 300;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://wx.goodspage.example/getData.ashx");
				httpWebRequest.Method = httpHeader.method;
				httpWebRequest.ContentType = httpHeader.contentType;
				byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(new string[]
				{
					"account=",
					HttpUtility.UrlEncode(account, Encoding.UTF8),
					"&goodsid=",
					HttpUtility.UrlEncode(goodsid, Encoding.UTF8),
					"&tkl=",
					HttpUtility.UrlEncode(tkl, Encoding.UTF8),
					"&remarks=",
					HttpUtility.UrlEncode(remarks, Encoding.UTF8),
					"&imgurl=",
					HttpUtility.UrlEncode(imgurl, Encoding.UTF8),
					"&title=",
					HttpUtility.UrlEncode(title, Encoding.UTF8)
				}));
				httpWebRequest.ContentLength = bytes.Length;
				// Redirects are not followed, so a redirect reply has a body other than "0001" and
				// counts as failure.
				httpWebRequest.AllowAutoRedirect = false;
				httpWebRequest.KeepAlive = true;
				Stream requestStream = httpWebRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string responseText = streamReader.ReadToEnd();
				streamReader.Close();
				if (responseText.Equals("0001"))
				{
					result = "http://wx.goodspage.example/goods_test.html?account=" + account;
				}
			}
			catch
			{
				return string.Empty;
			}
			return result;
		}
		/// <summary>
		/// Loads up to 100 of the sender's orders, newest first, and builds a JSON text with one
		/// array row per order. The row holds the row number, time, goods, pay, count, commission
		/// in points, and status. The text is posted to a server, and on the reply "0001" it
		/// returns the short form of the table page URL. Otherwise the result is empty.
		/// </summary>
		public static string GetOrderRecordUrl(string sender, string name)
		{
			string result = "";
			long count = 0L;
			string text = string.Empty;
			DataSet dataSet = MySQLiteHelper.tableSelect("sydarix_order", "bindid ='" + (sender ?? "").Replace("'", "''") + "'", "ordertime desc", 100, 0, out count);
			if (dataSet != null && dataSet.Tables.Count != 0 && dataSet.Tables[0].Rows.Count != 0)
			{
				int rowNumber = 1;
				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					text = string.Concat(new object[]
					{
						text,
						"[\"",
						rowNumber,
						"\",\"",
						dataRow["ordertime"],
						"\",\"",
						dataRow["goods"],
						"\",\"",
						dataRow["pay"],
						"\",\"",
						dataRow["goodscount"],
						"\",\"",
						MyConvertClass.mTOi(Convert.ToDecimal(dataRow["bindcomm"]), -1),
						"\",\"",
						(Convert.ToInt32(dataRow["doStatus"]) == 0) ? ((payStatus)((int)dataRow["payStatus"])).ToString() : "人工完结",
						"\"]"
					});
					// A comma is written after every row except the last, so the array has no
					// trailing comma.
					if (rowNumber != dataSet.Tables[0].Rows.Count)
					{
						text += ",";
					}
					rowNumber++;
				}
			}
			// The array is wrapped even when no orders were found, so the server still gets an
			// empty content list with the sender and name.
			text = string.Concat(new string[]
			{
				"{\"wxid\":\"",
				sender,
				"\",\"content\":[",
				text,
				"],\"nick_name\":\"",
				name,
				"\",\"score_name\":\"",
				MyUserSettings.User_IntegralName,
				"\"}"
			});
			HttpHeader httpHeader = new HttpHeader();
			httpHeader.accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
			httpHeader.contentType = "application/x-www-form-urlencoded";
			httpHeader.method = "POST";
			httpHeader.userAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 2.0.50727; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022)";
			httpHeader.maxTry = 300;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://wx.goodspage.example/GetJsonStr.ashx");
				httpWebRequest.Method = httpHeader.method;
				httpWebRequest.ContentType = httpHeader.contentType;
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				httpWebRequest.ContentLength = bytes.Length;
				httpWebRequest.AllowAutoRedirect = false;
				httpWebRequest.KeepAlive = true;
				Stream requestStream = httpWebRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string responseText = streamReader.ReadToEnd();
				streamReader.Close();
				if (responseText.Equals("0001"))
				{
					// The page link goes through GetShortUrlForAll, so it follows the user's
					// chosen short-link platform.
					result = MyConvertClass.GetShortUrlForAll("http://wx.goodspage.example/table.html?wxid=" + sender);
				}
			}
			catch
			{
				return string.Empty;
			}
			return result;
		}
		/// <summary>
		/// Sends a GET request to a short-link API and returns the whole response body as the short
		/// URL. A URL that already starts with the service's own address is requested as given.
		/// Exceptions propagate to the caller.
		/// </summary>
		public static string GetShortUrlForSuo(string url)
		{
			string shortUrl = "";
			if (!url.StartsWith("http://suo.im"))
			{
				url = "http://suo.im/api.php?url=" + HttpUtility.UrlEncode(url, Encoding.UTF8);
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				shortUrl = streamReader.ReadToEnd();
				streamReader.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return shortUrl;
		}
		/// <summary>
		/// Shortens the URL with the platform named in User_ShortUrlPlatform. When a platform fails
		/// and User_AutoChangePlat is set, the next one in a fixed cycle of six is tried. With at
		/// most six tries, each platform is used once per call. For example, starting at "c7.gg"
		/// with c7.gg and kks.me failing and uee.me succeeding takes three tries and returns the
		/// uee.me result.
		/// </summary>
		public static string GetShortUrlForAll(string url)
		{
			string platform = MyUserSettings.User_ShortUrlPlatform;
			// This setting value means "leave links unshortened", so the URL is returned as is.
			if (platform.Equals("不缩短"))
			{
				return url;
			}
			string result = string.Empty;
			bool done = false;
			int tries = 0;
			do
			{
				switch (platform)
				{
				case "t.cn":
					result = MyConvertClass.GetShortUrlForSina(url, out done);
					if (!done)
					{
						if (MyUserSettings.User_AutoChangePlat)
						{
							platform = "rrd.me";
						}
						else
						{
							// Without auto-switching, a failure ends the loop with this provider's
							// result, which is then the original URL.
							done = true;
						}
					}
					break;
				case "rrd.me":
					result = MyConvertClass.GetShortUrlForRrd(url, out done);
					if (!done)
					{
						if (MyUserSettings.User_AutoChangePlat)
						{
							platform = "c7.gg";
						}
						else
						{
							done = true;
						}
					}
					break;
				case "c7.gg":
					result = MyConvertClass.GetShortUrlForC7(url, out done);
					if (!done)
					{
						if (MyUserSettings.User_AutoChangePlat)
						{
							platform = "kks.me";
						}
						else
						{
							done = true;
						}
					}
					break;
				case "kks.me":
					result = MyConvertClass.GetShortUrlForKks(url, out done);
					if (!done)
					{
						if (MyUserSettings.User_AutoChangePlat)
						{
							platform = "uee.me";
						}
						else
						{
							done = true;
						}
					}
					break;
				case "uee.me":
					result = MyConvertClass.GetShortUrlForUee(url, out done);
					if (!done)
					{
						if (MyUserSettings.User_AutoChangePlat)
						{
							platform = "u6.gg";
						}
						else
						{
							done = true;
						}
					}
					break;
				case "u6.gg":
					result = MyConvertClass.GetShortUrlForU6(url, out done);
					if (!done)
					{
						if (MyUserSettings.User_AutoChangePlat)
						{
							platform = "t.cn";
						}
						else
						{
							done = true;
						}
					}
					break;
				// An unrecognised platform name uses GetShortUrlForSina once, without the retry
				// loop.
				default:
					return MyConvertClass.GetShortUrlForSina(url, out done);
				}
				tries++;
			}
			while (!done && tries < 6);
			return result;
		}
		/// <summary>
		/// Calls a short-link API with a one-second timeout and reads url_short from the reply when
		/// it has no error_code. succ is true only when a non-empty short URL was extracted. On
		/// failure or exception the original URL is returned, so the result is never empty for a
		/// non-empty input.
		/// </summary>
		public static string GetShortUrlForSina(string url, out bool succ)
		{
			string shortUrl = "";
			succ = false;
			string requestUrl = url;
			if (!url.StartsWith("http://api.t.sina.com.cn"))
			{
				// URLs that are already API request URLs are sent as they are; any other URL is
				// wrapped as the url_long parameter.
				requestUrl = "http://api.t.sina.com.cn/short_url/shorten.json?source=YOUR_SINA_APP_KEY&url_long=" + HttpUtility.UrlEncode(url);
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				httpWebRequest.Timeout = 1000;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string response = streamReader.ReadToEnd();
				streamReader.Close();
				if (!response.Contains("error_code\":"))
				{
					shortUrl = MyConvertClass.SubString(response, "url_short\":\"", "\"");
					if (!string.IsNullOrEmpty(shortUrl))
					{
						succ = true;
					}
				}
			}
			catch (Exception ex)
			{
				shortUrl = url;
				MainForm._DisLog("短链转换失败(Sina)，异常信息：" + ex.Message);
			}
			if (string.IsNullOrEmpty(shortUrl))
			{
				return url;
			}
			return shortUrl;
		}
		/// <summary>
		/// Shortens through a JSON API that reports success as error 0. The url field is extracted
		/// and its escaped slashes "\/" are turned back into "/". Timeout, fallback and succ
		/// handling match GetShortUrlForSina.
		/// </summary>
		public static string GetShortUrlForRrd(string url, out bool succ)
		{
			string shortUrl = "";
			succ = false;
			string requestUrl = url;
			if (!url.StartsWith("http://api.rrd.me"))
			{
				requestUrl = "http://api.rrd.me/api.php?format=json&url=" + HttpUtility.UrlEncode(url).Replace("&amp;", "&");
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				httpWebRequest.Timeout = 1000;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string response = streamReader.ReadToEnd();
				streamReader.Close();
				if (response.Contains("error\":0"))
				{
					shortUrl = MyConvertClass.SubString(response, "url\":\"", "\"").Replace("\\/", "/");
					if (!string.IsNullOrEmpty(shortUrl))
					{
						succ = true;
					}
				}
			}
			catch (Exception ex)
			{
				shortUrl = url;
				MainForm._DisLog("短链转换失败(Rrd)，异常信息：" + ex.Message);
			}
			if (string.IsNullOrEmpty(shortUrl))
			{
				return url;
			}
			return shortUrl;
		}
		/// <summary>
		/// Same request, parsing and fallback as GetShortUrlForRrd, against a different API host.
		/// </summary>
		public static string GetShortUrlForC7(string url, out bool succ)
		{
			string shortUrl = "";
			succ = false;
			string requestUrl = url;
			if (!url.StartsWith("http://api.c7.gg"))
			{
				requestUrl = "http://api.c7.gg/api.php?format=json&url=" + HttpUtility.UrlEncode(url).Replace("&amp;", "&");
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				httpWebRequest.Timeout = 1000;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string response = streamReader.ReadToEnd();
				streamReader.Close();
				if (response.Contains("error\":0"))
				{
					shortUrl = MyConvertClass.SubString(response, "url\":\"", "\"").Replace("\\/", "/");
					if (!string.IsNullOrEmpty(shortUrl))
					{
						succ = true;
					}
				}
			}
			catch (Exception ex)
			{
				shortUrl = url;
				MainForm._DisLog("短链转换失败(C7)，异常信息：" + ex.Message);
			}
			if (string.IsNullOrEmpty(shortUrl))
			{
				return url;
			}
			return shortUrl;
		}
		/// <summary>
		/// Same request, parsing and fallback as GetShortUrlForRrd, against a different API host.
		/// </summary>
		public static string GetShortUrlForKks(string url, out bool succ)
		{
			string shortUrl = "";
			succ = false;
			string requestUrl = url;
			if (!url.StartsWith("http://api.kks.me"))
			{
				requestUrl = "http://api.kks.me/api.php?format=json&url=" + HttpUtility.UrlEncode(url).Replace("&amp;", "&");
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				httpWebRequest.Timeout = 1000;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string response = streamReader.ReadToEnd();
				streamReader.Close();
				if (response.Contains("error\":0"))
				{
					shortUrl = MyConvertClass.SubString(response, "url\":\"", "\"").Replace("\\/", "/");
					if (!string.IsNullOrEmpty(shortUrl))
					{
						succ = true;
					}
				}
			}
			catch (Exception ex)
			{
				shortUrl = url;
				MainForm._DisLog("短链转换失败(Kks)，异常信息：" + ex.Message);
			}
			if (string.IsNullOrEmpty(shortUrl))
			{
				return url;
			}
			return shortUrl;
		}
		/// <summary>
		/// Same request, parsing and fallback as GetShortUrlForRrd, against a different API host.
		/// </summary>
		public static string GetShortUrlForUee(string url, out bool succ)
		{
			string shortUrl = "";
			succ = false;
			string requestUrl = url;
			if (!url.StartsWith("http://api.uee.me"))
			{
				requestUrl = "http://api.uee.me/api.php?format=json&url=" + HttpUtility.UrlEncode(url).Replace("&amp;", "&");
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				httpWebRequest.Timeout = 1000;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string response = streamReader.ReadToEnd();
				streamReader.Close();
				if (response.Contains("error\":0"))
				{
					shortUrl = MyConvertClass.SubString(response, "url\":\"", "\"").Replace("\\/", "/");
					if (!string.IsNullOrEmpty(shortUrl))
					{
						succ = true;
					}
				}
			}
			catch (Exception ex)
			{
				shortUrl = url;
				MainForm._DisLog("短链转换失败(Uee)，异常信息：" + ex.Message);
			}
			if (string.IsNullOrEmpty(shortUrl))
			{
				return url;
			}
			return shortUrl;
		}
		/// <summary>
		/// Same request, parsing and fallback as GetShortUrlForRrd, against a different API host.
		/// </summary>
		public static string GetShortUrlForU6(string url, out bool succ)
		{
			string shortUrl = "";
			succ = false;
			string requestUrl = url;
			if (!url.StartsWith("http://api.u6.gg"))
			{
				requestUrl = "http://api.u6.gg/api.php?format=json&url=" + HttpUtility.UrlEncode(url).Replace("&amp;", "&");
			}
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				httpWebRequest.Timeout = 1000;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string response = streamReader.ReadToEnd();
				streamReader.Close();
				if (response.Contains("error\":0"))
				{
					shortUrl = MyConvertClass.SubString(response, "url\":\"", "\"").Replace("\\/", "/");
					if (!string.IsNullOrEmpty(shortUrl))
					{
						succ = true;
					}
				}
			}
			catch (Exception ex)
			{
				shortUrl = url;
				MainForm._DisLog("短链转换失败(U6)，异常信息：" + ex.Message);
			}
			if (string.IsNullOrEmpty(shortUrl))
			{
				return url;
			}
			return shortUrl;
		}
		/// <summary>
		/// Enables or disables paging links: link1 and link2 when there is an earlier page, link3
		/// and link4 when there is a later one. With pages = 0 all four are disabled. On page 1 of
		/// 1 both pairs are disabled. A page outside 1 to pages leaves one pair in its previous
		/// state.
		/// </summary>
		public static void SetLinkLabelEnabled(int page, int pages, LinkLabel link1, LinkLabel link2, LinkLabel link3, LinkLabel link4)
		{
			if (pages == 0)
			{
				link1.Enabled = false;
				link2.Enabled = false;
				link3.Enabled = false;
				link4.Enabled = false;
				return;
			}
			if (page == 1)
			{
				link1.Enabled = false;
				link2.Enabled = false;
			}
			if (page > 1)
			{
				link1.Enabled = true;
				link2.Enabled = true;
			}
			if (page < pages)
			{
				link3.Enabled = true;
				link4.Enabled = true;
			}
			if (page == pages)
			{
				link3.Enabled = false;
				link4.Enabled = false;
			}
		}
		/// <summary>
		/// Reads agentId from the app config, defaulting to "10001". It then queries the server for
		/// that id's software name and renew URL and stores them in MyUserSettings. Errors are
		/// swallowed. If no name was stored, it retries with the default id.
		/// </summary>
		public static void setOemInfo()
		{
			string agentId = ConfigurationManager.AppSettings["agentId"];
			if (string.IsNullOrEmpty(agentId))
			{
				agentId = "10001";
			}
			MyHttpRequest myHttpRequest = new MyHttpRequest();
			try
			{
				string response = myHttpRequest.HttpRequest(MyDefaultData.Def_BaseURL + "oem/query/softName?oemId=" + agentId, null);
				// The name is taken only when the reply's code is 1 and softName is not JSON null.
				// Each field is cut out with SubString from its key to the next "\",".
				if (!response.Contains("softName\":null") && MyConvertClass.SubString(response, "code\":", ",") == "1")
				{
					MyUserSettings.User_SoftName = MyConvertClass.SubString(response, "softName\":\"", "\",");
					if (!response.Contains("remark1\":null"))
					{
						MyUserSettings.User_RenewUrl = MyConvertClass.SubString(response, "remark1\":\"", "\",");
					}
				}
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(MyUserSettings.User_SoftName))
			{
				MyConvertClass.setOemInfoFor10001();
			}
		}
		/// <summary>
		/// Queries the server with the default id. If still no name is set, it stores a fixed
		/// failure label and clears the renew URL, so User_SoftName is never left empty.
		/// </summary>
		public static void setOemInfoFor10001()
		{
			MyHttpRequest myHttpRequest = new MyHttpRequest();
			try
			{
				string response = myHttpRequest.HttpRequest(MyDefaultData.Def_BaseURL + "oem/query/softName?oemId=10001", null);
				if (!response.Contains("softName\":null") && MyConvertClass.SubString(response, "code\":", ",") == "1")
				{
					MyUserSettings.User_SoftName = MyConvertClass.SubString(response, "softName\":\"", "\",");
					if (!response.Contains("remark1\":null"))
					{
						MyUserSettings.User_RenewUrl = MyConvertClass.SubString(response, "remark1\":\"", "\",");
					}
				}
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(MyUserSettings.User_SoftName))
			{
				MyUserSettings.User_SoftName = "软件名获取失败";
				MyUserSettings.User_RenewUrl = "";
			}
		}
		/// <summary>
		/// Looks up a display name in the chat helper's in-memory lists. With no roomid it searches
		/// the contact list by wxid; otherwise it finds the room, then the member in it. A missing
		/// contact, room or member yields "" through the ?. chain, and any exception also yields
		/// "".
		/// </summary>
		public static string getName(string wxid, string roomid)
		{
			string result = "";
			try
			{
				if (string.IsNullOrEmpty(roomid))
				{
					result = MainForm.wxHelper.myWxInfoList.Find((MyWxInfoclass c) => c.wxid.Equals(wxid))?.name;
				}
				else
				{
					result = MainForm.wxHelper.myRoomChatlist.Find((MyRoomChatclass r) => r.roomID.Equals(roomid))?.members.Find((MyRoomChatMemberclass m) => m.id.Equals(wxid))?.name;
				}
			}
			catch
			{
				result = "";
			}
			return result ?? "";
		}
		/// <summary>
		/// Works out an order's status label. With no earning time, it returns a completed label
		/// when UnionFlag is "1", payStatus is "2" and doStatus is 0, and otherwise the payStatus
		/// name or the manual-completion label. With an earning time, an unfinished, bound order
		/// with payStatus 3 is shown as frozen while fewer than FrozenDays days have passed (e.g. 3
		/// days after earning with FrozenDays 7). Any conversion error is logged and "" is
		/// returned.
		/// </summary>
		public static string getOrderStatus(DataRow dr)
		{
			string result = "";
			try
			{
				if (Convert.IsDBNull(dr["earningtime"]) || string.IsNullOrEmpty(dr["earningtime"].ToString()))
				{
					if (dr["UnionFlag"].ToString().Equals("1") && dr["payStatus"].ToString().Equals("2") && Convert.ToInt32(dr["doStatus"]) == 0)
					{
						result = "已完成";
					}
					else
					{
						result = ((Convert.ToInt32(dr["doStatus"]) == 0) ? ((payStatus)((int)dr["payStatus"])).ToString() : "人工完结");
					}
				}
				else if (Convert.ToInt32(dr["IsEnd"]) == 0 && Convert.ToInt32(dr["payStatus"]) == 3 && !string.IsNullOrEmpty(dr["bindid"].ToString()) && (DateTime.Now - Convert.ToDateTime(dr["earningtime"])).Days < Convert.ToInt32(dr["FrozenDays"]))
				{
					result = "已冻结";
				}
				else
				{
					result = ((Convert.ToInt32(dr["doStatus"]) == 0) ? ((payStatus)((int)dr["payStatus"])).ToString() : "人工完结");
				}
			}
			catch (Exception ex)
			{
				MainForm._DisLog("异常（getOrderStatus）：" + ex.Message);
			}
			return result;
		}
		/// <summary>
		/// Returns the end time when present. Otherwise it returns the earning time plus
		/// FrozenDays, formatted "yyyy-MM-dd HH:mm:ss", or "" when there is no earning time either.
		/// Errors are logged and give whatever was set so far.
		/// </summary>
		public static string getOrderOverTime(DataRow dr)
		{
			string result = "";
			try
			{
				result = dr["endtime"].ToString();
				if (string.IsNullOrEmpty(result) && !Convert.IsDBNull(dr["earningtime"]) && !string.IsNullOrEmpty(dr["earningtime"].ToString()))
				{
					DateTime dateTime = Convert.ToDateTime(dr["earningtime"]);
					dateTime = dateTime.AddDays(Convert.ToInt32(dr["FrozenDays"]));
					result = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
				}
			}
			catch (Exception ex)
			{
				MainForm._DisLog("异常（getOrderOverTime）：" + ex.Message);
			}
			return result;
		}
		/// <summary>
		/// Returns true as soon as any row has an empty bindid. DBNull.ToString() is "", so null
		/// values count as empty too.
		/// </summary>
		public static bool findEmpty(DataRowCollection drc)
		{
			bool result = false;
			foreach (DataRow row in drc)
			{
				if (string.IsNullOrEmpty(row["bindid"].ToString()))
				{
					result = true;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the first text enclosed by two '€' characters, delimiters included. The lazy .*?
		/// stops at the nearest closing '€'. It returns "" when there is none.
		/// </summary>
		public static string findJqm(string src)
		{
			if (!Regex.IsMatch(src, "(€.*?€)"))
			{
				return "";
			}
			Regex regex = new Regex("(€.*?€)");
			return regex.Match(src).Groups[1].Value;
		}
		/// <summary>
		/// Returns the first 5 to 20 ASCII letters or digits enclosed by delimiter characters from
		/// the set, delimiters included. The opening and closing delimiters need not be the same
		/// character. It returns "" when nothing matches.
		/// </summary>
		public static string findTkl(string src)
		{
			if (!Regex.IsMatch(src, "([《￥\uE03F][a-zA-Z0-9]{5,20}[《￥\uE03F])"))
			{
				return "";
			}
			Regex regex = new Regex("([《￥\uE03F][a-zA-Z0-9]{5,20}[《￥\uE03F])");
			return regex.Match(src).Groups[1].Value;
		}
		/// <summary>
		/// Serialises the object with BinaryFormatter; the object's type must be serialisable.
		/// </summary>
		public static byte[] ObjectToBytes(object obj)
		{
			byte[] buffer;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(memoryStream, obj);
				buffer = memoryStream.ToArray();
			}
			return buffer;
		}
		/// <summary>
		/// Inverse of ObjectToBytes; the caller must cast the result to the type that was
		/// serialised.
		/// </summary>
		public static object BytesToObject(byte[] Bytes)
		{
			object result;
			using (MemoryStream serializationStream = new MemoryStream(Bytes))
			{
				IFormatter formatter = new BinaryFormatter();
				result = formatter.Deserialize(serializationStream);
			}
			return result;
		}
		/// <summary>
		/// Requests a promotion code for a goods id. The ad zone and site are taken from the pid
		/// split on '_' (parts 3 and 2, so "a_b_c_d" gives site "c" and zone "d"), and the cookie
		/// must hold _tb_token_. It returns false when any of those is missing or the reply is not
		/// a valid success. ShortLinkUrl and tkl are written only on success.
		/// </summary>
		public static bool getAdzoneLink(string goodsId, string pid, MyHttpCookie AliCookie, ref string ShortLinkUrl, ref string tkl, string strPlus = "")
		{
			bool result = false;
			string adzoneId = string.Empty;
			string siteId = string.Empty;
			string tbToken = AliCookie.GetCookieValue("_tb_token_");
			try
			{
				// A pid with fewer than four '_'-separated parts throws here; the catch leaves
				// both ids empty, and the check below returns false.
				adzoneId = pid.Split(new char[]
				{
					'_'
				})[3];
				siteId = pid.Split(new char[]
				{
					'_'
				})[2];
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(adzoneId) || string.IsNullOrEmpty(siteId) || string.IsNullOrEmpty(tbToken))
			{
				return result;
			}
			// With no extra parameters scenes=1 is sent; otherwise scenes=3 is added after the
			// caller's parameters.
			if (string.IsNullOrEmpty(strPlus))
			{
				strPlus = "&scenes=1";
			}
			else
			{
				strPlus += "&scenes=3";
			}
			string url = string.Concat(new object[]
			{
				"http://pub.alimama.com/common/code/getAuctionCode.json?auctionid=",
				goodsId,
				"&adzoneid=",
				adzoneId,
				"&siteid=",
				siteId,
				"&t=",
				MyConvertClass.UNIX_TIMESTAMP(DateTime.Now),
				"&_tb_token_=",
				tbToken,
				strPlus
			});
			MyHttpRequest myHttpRequest = new MyHttpRequest();
			myHttpRequest.SetDefault();
			string content = myHttpRequest.HttpRequest(url, AliCookie);
			bool succ = false;
			AuctionCodeJson.AuctionCode auctionCode = JsonFormat.Str_To_Class<AuctionCodeJson.AuctionCode>(content, out succ);
			// Success needs the JSON to parse, the Ok flag, and both a short link and a token.
			if (succ && auctionCode.Ok && !string.IsNullOrEmpty(auctionCode.Data.ShortLinkUrl) && !string.IsNullOrEmpty(auctionCode.Data.TaoToken))
			{
				ShortLinkUrl = auctionCode.Data.ShortLinkUrl;
				tkl = auctionCode.Data.TaoToken;
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Replaces every '￥' in the token text. When User_RandomTklCode is set, the replacement is
		/// an entry from the symbol array picked by Random.Next(0, 5); otherwise, or if that
		/// throws, it is '《'.
		/// </summary>
		public static string tklChange(string oldTkl)
		{
			string result = "";
			if (MyUserSettings.User_RandomTklCode)
			{
				try
				{
					string[] symbols = new string[]
					{
						"\uE03F",
						"\uE12F",
						"\uE104",
						"\uE12F",
						"\uE03E",
						"✔",
						"\uE057",
						"\uE144"
					};
					int index = new Random().Next(0, 5);
					result = oldTkl.Replace("￥", symbols[index]);
				}
				catch
				{
					result = oldTkl.Replace("￥", "《");
				}
			}
			else
			{
				result = oldTkl.Replace("￥", "《");
			}
			return result;
		}
		/// <summary>
		/// Fetches the server time. succ is true only when the reply's code is 1 and its result
		/// field parses as a DateTime. Otherwise it returns default(DateTime).
		/// </summary>
		public static DateTime getserverTime(out bool succ)
		{
			DateTime result;
			result = default(DateTime);
			succ = false;
			MyHttpHelper myHttpHelper = new MyHttpHelper();
			string text = myHttpHelper.httpRequest(MyDefaultData.Def_BaseURL + "query/getServerTime", 0);
			if (MyConvertClass.SubString(text, "code\":", ",") == "1")
			{
				try
				{
					result = Convert.ToDateTime(MyConvertClass.SubString(text, "result\":\"", "\","));
					succ = true;
				}
				catch
				{
				}
			}
			return result;
		}
		/// <summary>
		/// Builds a 22-character string by interleaving the 12 digits of the server time
		/// (yyyyMMddHHmm) with the 10 characters of a fixed string in a fixed order, then
		/// AES-encrypts it with MyAESClass. It returns "" when the server time is unavailable, so
		/// the result changes every minute and depends on the server clock.
		/// </summary>
		public static string getSoftVerify()
		{
			bool flag = false;
			DateTime dateTime = MyConvertClass.getserverTime(out flag);
			if (!flag)
			{
				return string.Empty;
			}
			char[] array = dateTime.ToString("yyyyMMddHHmm").ToArray<char>();
			char[] array2 = "SALTSECRET".ToArray<char>();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(array[0]);
			stringBuilder.Append(array2[9]);
			stringBuilder.Append(array[1]);
			stringBuilder.Append(array[2]);
			stringBuilder.Append(array2[0]);
			stringBuilder.Append(array[3]);
			stringBuilder.Append(array[4]);
			stringBuilder.Append(array2[8]);
			stringBuilder.Append(array[5]);
			stringBuilder.Append(array2[2]);
			stringBuilder.Append(array[6]);
			stringBuilder.Append(array2[3]);
			stringBuilder.Append(array[7]);
			stringBuilder.Append(array[8]);
			stringBuilder.Append(array2[4]);
			stringBuilder.Append(array2[5]);
			stringBuilder.Append(array[9]);
			stringBuilder.Append(array2[6]);
			stringBuilder.Append(array[10]);
			stringBuilder.Append(array2[7]);
			stringBuilder.Append(array[11]);
			stringBuilder.Append(array2[1]);
			return MyAESClass.AESEncrypt(stringBuilder.ToString(), "AES_KEY_16_CHARS", "AES_IV_16_CHARSX");
		}
		/// <summary>
		/// Returns num random decimal digits from a cryptographic RNG. Each digit takes 4 random
		/// bytes, masks off the sign bit to get a non-negative int, and maps it with % 10 to '0' to
		/// '9'. num of 0 or less gives "".
		/// </summary>
		public static string GenerateCheckCode(int num)
		{
			int randomValue;
			char digit;
			string code = string.Empty;
			RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
			byte[] buffer = new byte[4];
			for (int i = 0; i < num; i++)
			{
				random.GetBytes(buffer);
				randomValue = BitConverter.ToInt32(buffer, 0) & int.MaxValue;
				digit = (char)(48 + (ushort)(randomValue % 10));
				code += digit.ToString();
			}
			return code;
		}
	}
}
