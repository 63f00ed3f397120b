/*
 * Tests formatting of sizes, speeds, times and table rows, row lookup by link, FilterString and
 * its error messages, and serialization of NeedToWaitException; the class does not derive from
 * RaptorTest, so it runs without that base's licence and registry setup.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Raptor.Core;
using Raptor.Shared;
using Xunit;

namespace Raptor.Tests
{
    public class SharedTests
    {
        [Fact]
        public void SizesAndSpeedsChangeUnitAtEachBoundary()
        {
            // Each unit covers values below 1024 of itself: 1048575 bytes is 1023.999 KB, still
            // under the MB boundary, but rounding to two decimals shows 1024.00. Byte values have
            // two spaces before the unit.
            Assert.Equal("1023.00  B", TableRow.ConvertSize(1023));
            Assert.Equal("1.00 KB", TableRow.ConvertSize(1024));
            Assert.Equal("1024.00 KB", TableRow.ConvertSize(1048575));
            Assert.Equal("1.00 MB", TableRow.ConvertSize(1048576));
            Assert.Equal("1023.50  B/s", TableRow.ConvertSpeed(1023.5));
            Assert.Equal("1.00 KB/s", TableRow.ConvertSpeed(1024));
            Assert.Equal("1.50 MB/s", TableRow.ConvertSpeed(1572864));
        }

        [Fact]
        public void TimesAreShownAsTimeSpansAndTooLongIsBlank()
        {
            Assert.Equal("00:00:00", TableRow.ConvertTime(0));
            // 90061 seconds is 86400 + 3600 + 60 + 1, shown in TimeSpan's d.hh:mm:ss form;
            // long.MaxValue seconds is beyond what a TimeSpan holds, and the expected text for it
            // is empty.
            Assert.Equal("1.01:01:01", TableRow.ConvertTime(90061));
            Assert.Equal("", TableRow.ConvertTime(long.MaxValue));
        }

        [Fact]
        public void RowArrayFollowsTheColumns()
        {
            TableRow row = new TableRow();
            row.FileName = "file.zip";
            row.Status = TableRowState.Waiting;
            row.FileSize = 2048;
            row.Percentage = 0.5f;
            row.Link = "http://host/file.zip";

            string[] cells = row.GetRow();
            Assert.Equal("file.zip", cells[(int)TableColumns.FileName]);
            Assert.Equal("Waiting", cells[(int)TableColumns.Status]);
            Assert.Equal("2.00 KB", cells[(int)TableColumns.FileSize]);
            // Percentage is a fraction, so 0.5 is shown as 50.00, with the same two spaces as the
            // byte unit.
            Assert.Equal("50.00  %", cells[(int)TableColumns.Percentage]);
            Assert.Equal("http://host/file.zip", cells[(int)TableColumns.URL]);

            TableRowsCollection rows = new TableRowsCollection();
            // GetTableRow is keyed by the link and gives null when no row has it.
            Assert.Null(rows.GetTableRow(row.Link));
            rows.Add(row);
            Assert.Same(row, rows.GetTableRow(row.Link));
        }

        [Fact]
        public void FilterStringCutsBetweenTheMarks()
        {
            Assert.Equal("file.zip", PluginShared.FilterString("<a href=\"file.zip\">", "href=\"", "\""));
            Assert.Equal("", PluginShared.FilterString("[]", "[", "]"));
        }

        [Fact]
        public void FilterStringNamesWhatIsMissing()
        {
            Assert.Equal("leftValue_NotFound", Assert.Throws<Exception>(() => PluginShared.FilterString("abc", "<", ">")).Message);
            Assert.Equal("rightValue_NotFound", Assert.Throws<Exception>(() => PluginShared.FilterString("a<bc", "<", ">")).Message);
            // The right mark is looked for only after the left one, so a '>' before the '<' does
            // not count.
            Assert.Equal("rightValue_NotFound", Assert.Throws<Exception>(() => PluginShared.FilterString("a>b<c", "<", ">")).Message);
            Assert.Equal("data_null", Assert.Throws<Exception>(() => PluginShared.FilterString(null, "<", ">")).Message);
            Assert.Equal("leftValue_null", Assert.Throws<Exception>(() => PluginShared.FilterString("a", null, ">")).Message);
            Assert.Equal("rightValue_null", Assert.Throws<Exception>(() => PluginShared.FilterString("a", "<", null)).Message);
        }

        [Fact]
        public void NeedToWaitCarriesItsWaitingTimeThroughSerialization()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, new NeedToWaitException("wait", 90));
            // Rewinds the stream so Deserialize reads from the start of what Serialize wrote.
            stream.Position = 0;

            NeedToWaitException copy = (NeedToWaitException)formatter.Deserialize(stream);
            Assert.Equal("wait", copy.Message);
            // The 90 given to the constructor is taken as seconds.
            Assert.Equal(TimeSpan.FromSeconds(90), copy.WaitingTime);
        }
    }
}
