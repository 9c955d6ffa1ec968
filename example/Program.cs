/*
 * Opens a window showing a font map: an optional first argument names a font file to load, and if
 * it can't be read the program exits with code 1. Clicking a char prints its address and fields to
 * the console.
 */
namespace MapLcdFontExample
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            LcdFont font = new LcdFont();
            if (args.Length > 0 && !font.ReadFromFile(args[0]))
            {
                Console.Error.WriteLine("Cannot read the font file " + args[0]);
                return 1;
            }

            MapLcdFont.MapLcdFont map = new MapLcdFont.MapLcdFont();
            map.Dock = DockStyle.Fill;
            map.LcdFont = font;
            // Each address part is one hex digit, so column 4, row 2 prints as 0x42.
            map.SelectedChar += (sender, e) => Console.WriteLine("0x{0:X}{1:X}: Symbol {2}, User {3}",
                e.Address.X, e.Address.Y, (int)e.LcdChar.Symbol, e.LcdChar.User);

            Form form = new Form();
            form.Text = font.FontName;
            form.ClientSize = new Size(map.Width, 449);
            form.Controls.Add(map);
            Application.Run(form);
            return 0;
        }
    }
}
