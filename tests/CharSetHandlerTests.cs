/*
 * Checks the character table in both directions. Bytes below 128 pass through as ASCII, table
 * bytes become their characters and unmapped bytes are dropped, while characters outside the table
 * become 63. The last test writes its own table to pin down how entries are parsed.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace BmCom.Tests
{
    /// <summary>
    /// The shipped table through CharSetHandler.Instance, read from the test's own folder, and the
    /// table's rules on a file written into a folder of the test's own.
    /// </summary>
    [Collection("Program.SystemFilePath")]
    public class CharSetHandlerTests
    {
        [Fact]
        public void Instance_LoadsShippedTable()
        {
            Assert.Equal("Å", CharSetHandler.Instance.BytesToString(new byte[] { 197 }, 0, 1));
        }

        [Fact]
        public void BytesToString_PassesAsciiMapsTableBytesDropsUnmapped()
        {
            byte[] b = { 88, 65, 197, 150, 108, 246, 88 };
            // Only bytes 1 to 5 are read: 65 and 108 pass as A and l, 197 and 246 map by the
            // table, and 150 is unmapped and dropped.
            Assert.Equal("AÅlö", CharSetHandler.Instance.BytesToString(b, 1, 5));
        }

        [Fact]
        public void StringToBytes_MapsTableCharsKeepsAsciiOthersBecomeQuestionMark()
        {
            Assert.Equal(new byte[] { 197, 115, 97, 63, 214 }, CharSetHandler.Instance.StringToBytes("Åsa€Ö"));
        }

        [Fact]
        public void CharSet_ReadsEntriesByTheTableRules()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            string systemFilePath = Program.SystemFilePath;
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "Charset.txt", "Heading\n#200 = 'Z' ; remark\n#201 = 'Z'\n#200 = 'Y'\n#65 = 'B'\n"
                + " #202 = 'W'\n#203 = 'V'\n#bad = 'X'\n#204 = 'U'\n", Encoding.GetEncoding("iso-8859-1"));
            CharSetHandler.CharSet charSet;
            try
            {
                Program.SystemFilePath = folder;
                charSet = new CharSetHandler.CharSet();
            }
            finally
            {
                Program.SystemFilePath = systemFilePath;
                Directory.Delete(folder, true);
            }

            // Only the first entry for a byte or character counts. The line with a leading space
            // and every line after the unparsable #bad line are ignored, and 65 still decodes as
            // A.
            Assert.Equal("ZVA", charSet.BytesToString(new byte[] { 200, 201, 202, 203, 204, 65 }, 0, 6));
            // Encoding uses the same entries, except that #65 = 'B' does turn B into 65, while Y,
            // W and U fall back to ASCII.
            Assert.Equal(new byte[] { 200, 89, 65, 87, 203, 85 }, charSet.StringToBytes("ZYBWVU"));
        }
    }
}
