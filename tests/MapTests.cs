/*
 * Drives the font map inside a shown form and checks its drawing pixel by pixel. The tests cover
 * dot colours and contrast, the grid and row headings, frames drawn on selection, clicks outside
 * the grid and changes made by the host. Each test gets a fresh form, map and font. The helpers
 * turn a cell and dot into pixel coordinates: cells are 20 pixels wide after a 17-pixel heading
 * column and 27 pixels tall, with dots 3 pixels apart.
 */
namespace MapLcdFont.Tests
{
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    // All tests that create forms stand in this one class, so that Windows Forms is used from one thread.
    public class MapTests : System.IDisposable
    {
        private readonly Form _form = new Form();
        private readonly MapLcdFont _map = new MapLcdFont();
        private readonly LcdFont _font = new LcdFont();
        private readonly Control _box;

        public MapTests()
        {
            _map.Dock = DockStyle.Fill;
            _form.Controls.Add(_map);
            _form.Show();
            _map.LcdFont = _font;
            _box = _map.Controls[0].Controls[0];
        }

        public void Dispose()
        {
            _form.Close();
        }

        /// <summary>
        /// Renders the inner drawing control into a new bitmap, so each read sees the current
        /// state.
        /// </summary>
        private Bitmap Draw()
        {
            Bitmap bmp = new Bitmap(_box.Width, _box.Height);
            _box.DrawToBitmap(bmp, new Rectangle(0, 0, _box.Width, _box.Height));
            return bmp;
        }

        private Color Pixel(int x, int y)
        {
            return Draw().GetPixel(x, y);
        }

        // The middle pixel of dot (x, y) of the char in column col and row row.
        private Color Dot(int col, int row, int x, int y)
        {
            // Example: dot (0, 0) of the char at column 3, row 5 is pixel (81, 138).
            return Pixel(col * 20 + 3 * x + 21, row * 27 + 3 * y + 3);
        }

        // The left edge of the frame around the cell in column col and row row.
        private Color Frame(int col, int row)
        {
            // Example: column 4, row 2 gives pixel (97, 64).
            return Pixel(17 + col * 20, row * 27 + 10);
        }

        private void Click(int x, int y)
        {
            // OnMouseDown is protected, so reflection calls it to run the control's click handling
            // without real mouse input.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        private static int Faint(int c)
        {
            // Expected channel of an unset dot before DotsContrast is changed: 255 gives 255 -
            // 12750 / 255 = 205.
            return c - c * 50 / 255;
        }

        private static void AssertColor(Color expected, Color actual)
        {
            // Compares ARGB values, since Color equality also compares names and Color.Blue would
            // not equal a read pixel.
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }

        [Fact]
        public void ShowsEachCharInItsCellInTheDotColours()
        {
            _font.Chars[3, 5].Dots[0, 0] = true;
            _map.DotColor = Color.Blue;
            _map.BackColor = Color.White;
            _map.GridColor = Color.Lime;
            AssertColor(Color.Blue, Dot(3, 5, 0, 0));
            AssertColor(Color.FromArgb(Faint(255), Faint(255), Faint(255)), Dot(3, 5, 1, 0));
            AssertColor(Color.FromArgb(Faint(255), Faint(255), Faint(255)), Dot(5, 3, 0, 0));
            // x 77 is the left edge of column 3, on the grid line, and x 79 is inside the cell.
            AssertColor(Color.Lime, Pixel(77, 140));
            AssertColor(Color.White, Pixel(79, 140));

            _map.DotsContrast = 255;
            AssertColor(Color.Black, Dot(5, 3, 0, 0));
            _map.ForeColor = Color.Red;
            // The heading "05" of row 5 is drawn in the red ForeColor, smoothed at its edges.
            Bitmap bmp = Draw();
            bool heading = false;
            for (int x = 0; x < 17; x++)
            {
                for (int y = 5 * 27; y < 6 * 27; y++)
                {
                    // The search covers x below 17 and row 5's band, y 135 to 161.
                    heading |= bmp.GetPixel(x, y).R > 240 && bmp.GetPixel(x, y).G < 30;
                }
            }
            Assert.True(heading);
        }

        [Fact]
        public void ClickSelectsTheCharAndFramesIt()
        {
            SelectedCharEventArgs selected = null;
            _map.SelectedChar += (sender, e) => selected = e;
            _font.Chars[4, 2].User = true;
            _font.Chars[4, 2].DubAddr = new Point(9, 7);

            // The click at (107, 64) falls in column 4, row 2.
            Click(17 + 4 * 20 + 10, 2 * 27 + 10);
            Assert.Equal(4, _map.PosX);
            Assert.Equal(2, _map.PosY);
            Assert.Equal(new Point(4, 2), selected.Address);
            Assert.Same(_font.Chars[4, 2], selected.LcdChar);
            // The selected User char is framed in ColorFocusEdit, and the cell its DubAddr points
            // to in ColorFocus.
            AssertColor(_map.ColorFocusEdit, Frame(4, 2));
            AssertColor(_map.ColorFocus, Frame(9, 7));

            // (336, 431) is the last pixel of the grid, 17 + 15 * 20 + 19 and 15 * 27 + 26, so it
            // still selects [15, 15].
            Click(336, 431);
            Assert.Equal(new Point(15, 15), selected.Address);
            // This char has no User flag and gets ColorFocus, and the old cell goes back to the
            // grid colour.
            AssertColor(_map.ColorFocus, Frame(15, 15));
            AssertColor(_map.GridColor, Frame(4, 2));
        }

        /// <summary>
        /// x 10 is in the heading column, x 337 is one past the last column and y 432 one below the
        /// last row.
        /// </summary>
        [Theory]
        [InlineData(10, 50)]
        [InlineData(337, 50)]
        [InlineData(100, 432)]
        public void ClickOutsideTheGridSelectsNothing(int x, int y)
        {
            bool raised = false;
            _map.SelectedChar += (sender, e) => raised = true;
            Click(x, y);
            Assert.False(raised);
            Assert.Equal(0, _map.PosX);
            Assert.Equal(0, _map.PosY);
        }

        [Fact]
        public void ShowsTheHostsChanges()
        {
            LcdFont other = new LcdFont();
            other.Chars[0, 0].Dots[2, 3] = true;
            _map.LcdFont = other;
            // Assigning a new font redraws at once, in the default black dot colour.
            AssertColor(Color.Black, Dot(0, 0, 2, 3));

            bool[,] dots = new bool[5, 8];
            dots[1, 1] = true;
            LcdChar lcdChar = new LcdChar();
            lcdChar.SetDots(dots);
            // The char keeps its dot after the source is cleared, and a write through GetDots does
            // not show, so both calls copy the grid.
            dots[1, 1] = false;
            lcdChar.GetDots()[4, 4] = true;
            _map.PosX = 6;
            _map.PosY = 8;
            _map.SelChar = lcdChar;
            // SelChar stores the given instance in the font at PosX, PosY.
            Assert.Same(lcdChar, other.Chars[6, 8]);
            AssertColor(Color.Black, Dot(6, 8, 1, 1));
            Assert.NotEqual(Color.Black.ToArgb(), Dot(6, 8, 4, 4).ToArgb());
            AssertColor(_map.ColorFocus, Frame(6, 8));

            // Dots is written directly, and Redraw brings the change to the screen.
            other.Chars[6, 8].Dots[4, 4] = true;
            _map.Redraw();
            AssertColor(Color.Black, Dot(6, 8, 4, 4));
        }
    }
}
