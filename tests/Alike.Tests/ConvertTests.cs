/*
 * Checks the URL, web emoji and Excel reading helpers. The short-URL tests write the shared static
 * platform setting, so each test keeps the old value in a field and Dispose puts it back; the
 * constructor also gives each test a fresh database. To check a short link, the tests ask its
 * server for the redirect without following it and compare the Location header with the long URL,
 * so they need network access. The Excel test writes .xls workbooks with NPOI into a temporary
 * folder and reads them back through NPOIExcelHelper.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Net;
using NPOI.HSSF.UserModel;
using Xunit;

namespace SYDARIX.Tests
{
    /// <summary>
    /// Calls: short URL on every platform (J35), web emoji to text (J36), NPOIExcelHelper (J37).
    /// </summary>
    public class ConvertTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this holds the setting as it was before
        /// that test's change, and Dispose restores it.
        /// </summary>
        private readonly string platform = MyUserSettings.User_ShortUrlPlatform;

        public ConvertTests()
        {
            TestEnv.FreshDb();
        }

        public void Dispose()
        {
            MyUserSettings.User_ShortUrlPlatform = platform;
        }

        [Theory]
        [InlineData("t.cn", "http://t.cn/")]
        [InlineData("rrd.me", "http://rrd.me/")]
        [InlineData("c7.gg", "http://c7.gg/")]
        [InlineData("kks.me", "http://kks.me/")]
        [InlineData("uee.me", "http://uee.me/")]
        [InlineData("u6.gg", "http://u6.gg/")]
        public void ShortUrlOnEachPlatformLeadsBackToTheLongUrl(string plat, string prefix)
        {
            // The plat value makes the long URL differ for each case, so each short link has to
            // lead back to its own URL.
            string url = "https://item.taobao.com/item.htm?id=560000000101&plat=" + plat;
            MyUserSettings.User_ShortUrlPlatform = plat;

            string shortUrl = MyConvertClass.GetShortUrlForAll(url);

            Assert.StartsWith(prefix, shortUrl);
            // Equality means the redirect carries the whole query string, not just the host and
            // path.
            Assert.Equal(url, Location(shortUrl));
        }

        [Fact]
        public void SuoShortUrlLeadsBackToTheWholeLongUrl()
        {
            string url = "https://item.taobao.com/item.htm?id=560000000101&plat=suo.im";
            // This calls the suo.im shortener directly, so the platform setting plays no part
            // here.
            string shortUrl = MyConvertClass.GetShortUrlForSuo(url);

            Assert.StartsWith("http://suo.im/", shortUrl);
            Assert.Equal(url, Location(shortUrl));
        }

        /// <summary>
        /// AllowAutoRedirect is off, so GetResponse returns the redirect itself and its Location
        /// header, not the target page. A response without that header gives null, and the caller's
        /// Assert.Equal then fails.
        /// </summary>
        private static string Location(string shortUrl)
        {
            var req = (HttpWebRequest)WebRequest.Create(shortUrl);
            req.AllowAutoRedirect = false;
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                return res.Headers["Location"];
            }
        }

        [Fact]
        public void NoShorteningKeepsTheUrl()
        {
            // With this platform value, GetShortUrlForAll returns its input unchanged.
            MyUserSettings.User_ShortUrlPlatform = "不缩短";
            Assert.Equal("http://a.example/x", MyConvertClass.GetShortUrlForAll("http://a.example/x"));
        }

        [Fact]
        public void WebEmojiSpansBecomeTextAndLongTextIsCut()
        {
            // Each "emoji emojiX" span becomes the characters of the hex code points in X, and a
            // hyphen joins several of them: emoji1f1e8-1f1f3 gives U+1F1E8 then U+1F1F3.
            string html = "好<span class=\"emoji emoji1f604\"></span>价<span class=\"emoji emoji1f1e8-1f1f3\"></span>";
            Assert.Equal("好\U0001F604价\U0001F1E8\U0001F1F3", MyConvertClass.GetEmoji(html));
            // A four-digit code gives one character in the Basic Multilingual Plane, so it is not
            // a surrogate pair.
            Assert.Equal("晴\u2600", MyConvertClass.GetEmoji("晴<span class=\"emoji emoji2600\"></span>"));
            // The kept text is three UTF-16 chars, 好 plus the emoji's surrogate pair, and ".."
            // marks the cut.
            Assert.Equal("好\U0001F604..", MyConvertClass.ReplaceEmojiBq(html, 3));
            // RemoveEmojiBq drops the spans instead of converting them. A limit of 10 leaves the
            // text whole, with no "..".
            Assert.Equal("好价", MyConvertClass.RemoveEmojiBq("好<span class=\"emoji emoji1f604\"></span>价", 10));
        }

        [Fact]
        public void ExcelHelperReadsAnXlsAndTellsOneFromOtherFiles()
        {
            // A unique folder keeps parallel or repeated runs from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "alike-xls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string xls = Path.Combine(dir, "a.xls"), txt = Path.Combine(dir, "a.txt");
            var wb = new HSSFWorkbook();
            var sheet = wb.CreateSheet("Page1");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("订单编号");
            sheet.GetRow(0).CreateCell(1).SetCellValue("付款金额");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("1001");
            sheet.GetRow(1).CreateCell(1).SetCellValue(12.5);
            using (var fs = File.Create(xls))
            {
                wb.Write(fs);
            }
            // The HTML in a .txt file gives fileIsExcel something that is not a workbook to
            // refuse.
            File.WriteAllText(txt, "<html>login</html>");

            Assert.True(NPOIExcelHelper.fileIsExcel(xls));
            Assert.False(NPOIExcelHelper.fileIsExcel(txt));
            // With true, the first row supplies the column names and the rows below it become
            // data.
            DataTable t = NPOIExcelHelper.ExcelToDataSet(xls, true).Tables[0];
            Assert.Equal(new[] { "订单编号", "付款金额" }, new[] { t.Columns[0].ColumnName, t.Columns[1].ColumnName });
            Assert.Equal("1001", t.Rows[0][0].ToString());
            // The numeric cell comes back as a value that converts to 12.5. The text cell "1001"
            // stays text.
            Assert.Equal(12.5, Convert.ToDouble(t.Rows[0][1]));

            // a sheet without a first row, whose header starts at column 1 and has a number in it
            wb = new HSSFWorkbook();
            sheet = wb.CreateSheet("Page1");
            // Row 0 and column 0 stay empty, so the header sits in sheet row 1 and starts at
            // column 1. The reader still places these cells at column indexes 1 and 2.
            sheet.CreateRow(1).CreateCell(1).SetCellValue("订单编号");
            sheet.GetRow(1).CreateCell(2).SetCellValue(2026);
            sheet.CreateRow(2).CreateCell(1).SetCellValue("1002");
            sheet.GetRow(2).CreateCell(2).SetCellValue("x");
            // Page2 is left empty here and is moved to the front further down.
            wb.CreateSheet("Page2");
            using (var fs = File.Create(xls))
            {
                wb.Write(fs);
            }
            t = NPOIExcelHelper.ExcelToDataSet(xls, true).Tables[0];
            // The numeric header cell becomes a column named by its text.
            Assert.Equal(new[] { "订单编号", "2026" }, new[] { t.Columns[1].ColumnName, t.Columns[2].ColumnName });
            // With a header, only sheet row 2 is data, so the table has exactly one row.
            Assert.Equal("1002", Assert.Single(t.Rows.Cast<DataRow>())[1]);
            // Without a header, the asserted cell puts sheet row 2 at table row 1, so the rows
            // count from the first row present in the sheet.
            Assert.Equal("x", NPOIExcelHelper.ExcelToDataSet(xls, false).Tables[0].Rows[1][2]);
            // an empty sheet gives an empty table
            wb.SetSheetOrder("Page2", 0);
            // The rewritten file has the empty Page2 first, and Tables[0] reads that first sheet.
            using (var fs = File.Create(xls))
            {
                wb.Write(fs);
            }
            Assert.Empty(NPOIExcelHelper.ExcelToDataSet(xls, true).Tables[0].Rows);
        }
    }
}
