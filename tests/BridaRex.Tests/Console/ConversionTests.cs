/*
 * Checks the console's helpers one behavior at a time: tag stripping and trimming in StringUtils,
 * CSV output from SaveReports, and AESCrypt decrypting a file that has no mark. It also covers
 * byte-size units in SizeUtils and Unix time conversion in TimeUtils. The file tests work on
 * temporary files and delete them after the assertions.
 */
using System;
using BridaRex.Utils;
using Xunit;

namespace BridaRex.Tests.Console
{
    // The console's text, size and time conversions, and its file decryption.
    public class ConversionTests
    {
        [Theory]
        [InlineData("<b>Bold</b> text", "Bold text")]
        [InlineData("no tags", "no tags")]
        public void RemoveHTMLTagsKeepsOnlyTheTextOutsideTags(string html, string text)
        {
            Assert.Equal(text, StringUtils.RemoveHTMLTags(html));
        }

        [Fact]
        public void TrimmingWrapsHtmlAndCutsPlainTextAfterTheLineBreaks()
        {
            Assert.Equal("<span trimValue=\"10\">abc</span>", StringUtils.Trimming("abc", 10));
            // The input holds a literal backslash-n, which becomes <br/>. With a limit of 7, the
            // text after it is cut and ... is appended, while a\nb is kept whole.
            Assert.Equal("ab<br/>...", StringUtils.Trimming("ab\\ncdef", 7, false));
            Assert.Equal("a<br/>b", StringUtils.Trimming("a\\nb", 7, false));
        }

        [Fact]
        public void CsvReportWritesEachRowAndAnEmptyRowAsAnEmptyLine()
        {
            string path = System.IO.Path.GetTempFileName();
            var report = new SaveReports { SaveType = SaveReports.SaveFormat.CSV };
            // The empty row is written as an empty line, so the file starts with a newline.
            report.Rows.Add(new System.Collections.Generic.List<string>());
            report.Rows.Add(new System.Collections.Generic.List<string> { "a", "b" });

            report.saveToFile(path);

            Assert.Equal(Environment.NewLine + "a,b" + Environment.NewLine, System.IO.File.ReadAllText(path));
            System.IO.File.Delete(path);
        }

        [Fact]
        public void DecryptingAnUnmarkedFileLeavesTheTargetAsItWas()
        {
            string source = System.IO.Path.GetTempFileName(), target = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(source, "plain");
            System.IO.File.WriteAllText(target, "kept");

            // The source has no mark, so decrypting writes nothing and the target keeps its text.
            AESCrypt.GetAESCrypt().DecryptFile(source, target);

            Assert.Equal("kept", System.IO.File.ReadAllText(target));
            System.IO.File.Delete(source);
            System.IO.File.Delete(target);
        }

        /// <summary>
        /// A unit is taken only above its size, so 1024 stays 1024 B and 1024000 stays 1000 KB.
        /// 2048000 gives 2 MB, so a MB is 1024000 bytes, and the last case is one byte over 3 ×
        /// 1024 × 10^9.
        /// </summary>
        [Theory]
        [InlineData(1024UL, 1024.0, "B")]
        [InlineData(1536UL, 1.5, "KB")]
        [InlineData(1024000UL, 1000.0, "KB")]
        [InlineData(2048000UL, 2.0, "MB")]
        [InlineData(3072000000001UL, 3.0, "TB")]
        public void SizesStepUpOnlyAboveEachUnit(ulong bytes, double size, string units)
        {
            double outSize = -1;
            string outUnits = null;
            SizeUtils.GetSizeFromBytes(bytes, ref outSize, ref outUnits);
            Assert.Equal(size, outSize);
            Assert.Equal(units, outUnits);
        }

        [Fact]
        public void UnixTimesConvertBothWaysInUtc()
        {
            var day2 = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            Assert.Equal(86400, TimeUtils.DateTimeToUnixTimestamp(day2));
            Assert.Equal(day2, TimeUtils.UnixTimeToDateTime(86400));
            // Local time in the default format comes back as text, and long.MaxValue, which is
            // past DateTime's range, gives an empty string.
            Assert.Equal(day2.ToLocalTime().ToString(), TimeUtils.GetUnixTimeAsString(86400, TimeUtils.FORMAT_TYPE.LOCAL_FORMAT));
            Assert.Equal("", TimeUtils.GetUnixTimeAsString(long.MaxValue, TimeUtils.FORMAT_TYPE.LOCAL_FORMAT));
        }
    }
}
