/*
 * Checks that a font saves to and loads from a stream or file. The tests cover the exact byte
 * layout, a full round trip that replaces earlier loaded data, and failure on a bad path or
 * cut-short data. One sample font, with a single marked char at column 1, row 2, feeds all three
 * tests.
 */
namespace MapLcdFont.Tests
{
    using System.Drawing;
    using System.IO;
    using Xunit;

    public class FontTests
    {
        /// <summary>
        /// Sets every field of that one char and puts four bytes in the datasheet, so each part of
        /// the layout has a value to find.
        /// </summary>
        private static LcdFont Sample()
        {
            LcdFont font = new LcdFont();
            font.Chars[1, 2].User = true;
            font.Chars[1, 2].DubAddr = new Point(3, 4);
            font.Chars[1, 2].Symbol = 'A';
            font.Chars[1, 2].Dots[4, 7] = true;
            font.PdfDatasheet.Write(new byte[] { 37, 80, 68, 70 }, 0, 4);
            return font;
        }

        [Fact]
        public void SaveWritesEveryPartOfTheFont()
        {
            LcdFont font = Sample();
            // Empty names are stored as a single space, as the asserts below show.
            font.FontName = "";
            font.Comment = "";
            MemoryStream stream = new MemoryStream();
            Assert.True(font.SaveToStream(stream));

            // The version, then 256 chars of 50 bytes, column by column: User, DubAddr, Symbol and 40 dots.
            BinaryReader reader = new BinaryReader(new MemoryStream(stream.ToArray()));
            Assert.Equal("0.0.1", reader.ReadString());
            // Char [1, 2] is number 18 in column order (1 * 16 + 2), and each char takes 50 bytes:
            // 1 User, 4 + 4 DubAddr, 1 Symbol and 40 dots.
            reader.BaseStream.Position += 18 * 50;
            Assert.True(reader.ReadBoolean());
            Assert.Equal(3, reader.ReadInt32());
            Assert.Equal(4, reader.ReadInt32());
            Assert.Equal('A', reader.ReadChar());
            // Dot [4, 7] is the last of the 40, so skipping 39 bytes reaches it.
            reader.BaseStream.Position += 39;
            Assert.True(reader.ReadBoolean());
            // The version took 6 bytes: one length byte and five chars.
            reader.BaseStream.Position = 6 + 256 * 50;
            Assert.Equal(" ", reader.ReadString());
            Assert.Equal(" ", reader.ReadString());
            Assert.Equal(4, reader.ReadInt32());
            // Asking for 5 bytes and getting only 4 checks that nothing follows the datasheet.
            Assert.Equal(new byte[] { 37, 80, 68, 70 }, reader.ReadBytes(5));

            // An empty path makes the save return false rather than throw.
            Assert.False(font.SaveToFile(""));
        }

        [Fact]
        public void LoadReadsBackWhatWasSaved()
        {
            LcdFont font = Sample();
            // A symbol beyond ASCII must round-trip too.
            font.Chars[15, 0].Symbol = '\u0416';
            font.FontName = "HD44780";
            font.Comment = "A00";
            string file = Path.GetTempFileName();
            Assert.True(font.SaveToFile(file));

            LcdFont read = new LcdFont();
            Assert.True(read.ReadFromFile(file));
            // A second load replaces what the first one read, datasheet included.
            Assert.True(read.ReadFromFile(file));
            Assert.True(read.Chars[1, 2].User);
            // Cell [2, 1] and, below, dot [3, 7] check that column and row are not swapped on
            // load.
            Assert.False(read.Chars[2, 1].User);
            Assert.Equal(new Point(3, 4), read.Chars[1, 2].DubAddr);
            Assert.Equal(new Point(-1, -1), read.Chars[0, 0].DubAddr);
            Assert.Equal('A', read.Chars[1, 2].Symbol);
            Assert.Equal('\u0416', read.Chars[15, 0].Symbol);
            Assert.True(read.Chars[1, 2].Dots[4, 7]);
            Assert.False(read.Chars[1, 2].Dots[3, 7]);
            Assert.Equal("HD44780", read.FontName);
            Assert.Equal("A00", read.Comment);
            Assert.Equal(new byte[] { 37, 80, 68, 70 }, read.PdfDatasheet.ToArray());

            // A font with no datasheet, loaded over one that has one, drops it.
            Assert.True(new LcdFont().SaveToFile(file));
            Assert.True(read.ReadFromFile(file));
            File.Delete(file);
            Assert.Equal(0, read.PdfDatasheet.Length);
        }

        [Fact]
        public void LoadFailsOnNoFileOrCutShortData()
        {
            MemoryStream stream = new MemoryStream();
            Sample().SaveToStream(stream);
            byte[] bytes = stream.ToArray();

            Assert.False(new LcdFont().ReadFromFile(""));
            // 1000 bytes stops inside the char table, and one byte short cuts the end of the
            // datasheet.
            Assert.False(new LcdFont().ReadFromFile(Path.Combine(Path.GetTempPath(), "no-such-font.lcd")));
            Assert.False(new LcdFont().ReadFromStream(new MemoryStream(bytes, 0, 1000)));
            Assert.False(new LcdFont().ReadFromStream(new MemoryStream(bytes, 0, bytes.Length - 1)));
        }
    }
}
