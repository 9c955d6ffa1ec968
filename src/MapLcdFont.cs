/*
 * Draws a 16×16 map of a 256-character LCD font, with each cell showing one character's 5×8 dot
 * matrix, and lets the user pick a cell by clicking. DrawFon paints the grid, row labels and
 * borders once into a cached bitmap, and Draw_dot_and_dotfon prebuilds one lit and one unlit dot
 * image. On every repaint MapPanelPaint copies that bitmap and then stamps one dot image per
 * matrix position. TopPanel paints the column header separately. A click stores the chosen column
 * and row in _posX/_posY, raises SelectedChar and redraws the focus frame, and each color or
 * contrast setter rebuilds only the cached images that depend on it.
 */
namespace MapLcdFont
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Carries the clicked cell's column (X) and row (Y), along with the LcdChar object found at
    /// that position.
    /// </summary>
    public class SelectedCharEventArgs : EventArgs
    {
        public Point Address;
        public LcdChar LcdChar;

        public SelectedCharEventArgs(Point address, LcdChar lcdchar)
        {
            Address = address;
            LcdChar = lcdchar;
        }
    }

    public class MapLcdFont : UserControl
    {
        /// <summary>
        /// Cached background holding the grid, borders and row labels; DrawFon replaces it whenever
        /// its size or colors change.
        /// </summary>
        private Bitmap _bmp = new Bitmap(1, 1);
        /// <summary>
        /// Each 3×3 image is one screen dot: _dotfon is used for unlit matrix positions and _dot
        /// for lit ones.
        /// </summary>
        private Bitmap _dotfon = new Bitmap(3, 3);
        private Bitmap _dot = new Bitmap(3, 3);
        /// <summary>
        /// The selected column (_posX) and row (_posY), used directly as the Chars[column, row]
        /// index.
        /// </summary>
        private byte _posX;
        private byte _posY;
        /// <summary>
        /// Cell pitch. A 5×8 matrix of 3-pixel dots needs 15×24 px, so 20×27 leaves a margin around
        /// it.
        /// </summary>
        private int _dx = 20;
        private int _dy = 27;
        private LcdFont _lcd_font = new LcdFont();
        private System.ComponentModel.IContainer components;
        private Panel TopPanel;
        private Panel panel1;
        private PictureBox MapPanel;
        private Color _dotColor = Color.Black;
        private Color _gridColor = Color.FromArgb(180, 180, 180);
        private Color _colorFocusEdit = Color.Green;
        private Color _colorFocus = Color.Red;
        /// <summary>
        /// Alpha of the unlit dot color: 0 makes unlit dots vanish into BackColor, and 255 draws
        /// them solid black.
        /// </summary>
        private byte _contr = 50;


        public MapLcdFont()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint |
              ControlStyles.ResizeRedraw |
              ControlStyles.AllPaintingInWmPaint |
              ControlStyles.OptimizedDoubleBuffer, true);
            // The cached images must exist before the first paint, because MapPanelPaint only
            // copies them.
            Draw_dot_and_dotfon();
            DrawFon();
            MapPanel.Invalidate();
        }

        private void Draw_dot_and_dotfon()
        {
            // A 2×2 source is scaled up to fill the 3×3 dot. It is drawn over BackColor, so the
            // translucent black blends with the background; alpha 50 over white, for example,
            // gives a light grey.
            Bitmap tmp = new Bitmap(2, 2);
            Graphics.FromImage(tmp).Clear(Color.FromArgb(_contr, 0, 0, 0));
            Graphics gr = Graphics.FromImage(_dotfon);
            gr.Clear(BackColor);
            gr.DrawImage(tmp, 0, 0, 3, 3);

            Graphics.FromImage(tmp).Clear(_dotColor);
            gr = Graphics.FromImage(_dot);
            gr.Clear(BackColor);
            gr.DrawImage(tmp, 0, 0, 3, 3);
            tmp.Dispose();
            gr.Dispose();
        }

        private void DrawFon()  
        { 
            // With the defaults this is 18 + 16·20 = 338 px wide (label column, one line, 16
            // cells) and 16·27 + 1 = 433 px high. The control itself is made 18 px wider than the
            // bitmap.
            _bmp = new Bitmap(18 + 16 * _dx, _dy * 16 + 1);
            Width = _bmp.Width + 18;
            MapPanel.Size = _bmp.Size;
            Graphics gr = Graphics.FromImage(_bmp);            
            gr.Clear(BackColor);
            gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            Pen p = new Pen(_gridColor);
            gr.DrawLine(p, 0, 0, 0, _bmp.Height - 1);
            gr.DrawLine(p, _bmp.Width - 1, 0, _bmp.Width - 1, _bmp.Height - 1);
            gr.DrawLine(p, 0, _bmp.Height - 1, _bmp.Width - 1, _bmp.Height - 1);
       
            // Column lines fall at x = 17, 37, … 317. Row labels "00"–"0F" are centred vertically
            // in each row; a 13-px font, for example, starts 7 px into the 27-px row. Horizontal
            // separators begin at row 1, so the bitmap has no top line.
            for (byte i = 0; i < 16; i++)
            {
                gr.DrawLine(p, _dx * i + 17, 0, _dx * i + 17, _bmp.Height - 1);
                gr.DrawString("0" + i.ToString("X"), Font, new SolidBrush(ForeColor), 0, ((_dy - Font.Height) >> 1) + i * _dy);
                if (i != 0)
                {
                    gr.DrawLine(p, 0, i * _dy, _bmp.Width - 1, i * _dy);
                }
            }
            p.Dispose();
            gr.Dispose();
        }

        private void MapPanelMouseDown(object sender, MouseEventArgs e)
        {
            // Clicks on the label column or beyond the last cell are ignored. A click at (60,
            // 100), for example, gives column (60−17)/20 = 2 and row 100/27 = 3.
            if (e.X < 18 || e.X > _dx * 16 + 16 || e.Y > _dy * 16 - 1) 
            { 
                return;
            }
            _posX = (byte)((e.X - 17) / _dx);
            _posY = (byte)(e.Y / _dy);
            // The selection and repaint happen regardless, but the event is raised only when the
            // font really has 256 characters.
            if (_lcd_font.Chars.Length == 16 * 16)
            {
                OnSelectedChar(new SelectedCharEventArgs(new Point(_posX, _posY), _lcd_font.Chars[_posX, _posY]));
            }
            MapPanel.Invalidate();
            Focus();
        }

        #region Events
        public delegate void SelectedCharEventHandler(object sender, SelectedCharEventArgs e);

        [Category("Action")]
        public event EventHandler<SelectedCharEventArgs> SelectedChar;

        protected virtual void OnSelectedChar(SelectedCharEventArgs e)
        {
            if (SelectedChar != null) SelectedChar(this, e);
        }
        #endregion

        #region RePaint

        /// <summary>
        /// The header frame matches the map's width. Labels "00"–"F0" sit 2 px right of each column
        /// line, so the column gives the high hex digit of a code and the row gives the low digit.
        /// </summary>
        private void TopPanelPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            e.Graphics.Clear(BackColor);
            Pen p = new Pen(_gridColor);
            e.Graphics.DrawRectangle(p, 0, 0, 17 + 16 * _dx, 15);
            for (byte i = 0; i < 16; i++)
            {
                e.Graphics.DrawString(i.ToString("X") + "0", Font, new SolidBrush(ForeColor), _dx * i + 19, 1);
                e.Graphics.DrawLine(p, _dx * i + 17, 0, _dx * i + 17, 15);
            }
            p.Dispose();
        }

        private void MapPanelPaint(object sender, PaintEventArgs e)
        {              
            e.Graphics.DrawImageUnscaled(_bmp, 0, 0);   
            // Any exception thrown while drawing is swallowed, leaving whatever has already been
            // painted on screen.
            try
            {
                // A font of the wrong shape stops drawing at this point, before any dots or focus
                // frame are drawn.
                if (_lcd_font.Chars.Length != 16 * 16)
                {
                    return;
                }
                for (byte i = 0; i < 16; i++)
                {
                    for (byte j = 0; j < 16; j++)
                    {
                        if (_lcd_font.Chars[i, j].Dots.Length != 5 * 8)
                        {
                            return;
                        }
                        for (byte x = 0; x < 5; x++)
                        {
                            for (byte y = 0; y < 8; y++)
                            {
                                // The dot origin sits 3 px right of the column line and 2 px below
                                // the row line. For column 1 and dot x = 2, this gives 20 + 6 + 20
                                // = 46.
                                e.Graphics.DrawImageUnscaled(_lcd_font.Chars[i, j].Dots[x, y] ? _dot : _dotfon, i * _dx + 3 * x + 20, j * _dy + 3 * y + 2);
                            }
                        }
                    }
                }
                // The frame is drawn in ColorFocusEdit when the character is marked User, and in
                // ColorFocus otherwise. A second frame marks the DubAddr cell unless its X is −1.
                e.Graphics.DrawRectangle(new Pen(_lcd_font.Chars[_posX, _posY].User ? _colorFocusEdit : _colorFocus),
                    17 + _posX * _dx, _posY * _dy, _dx, _dy);
                Point dubAddr = _lcd_font.Chars[_posX, _posY].DubAddr;
                if (dubAddr.X != -1)
                {
                    e.Graphics.DrawRectangle(new Pen(_lcd_font.Chars[dubAddr.X, dubAddr.Y].User ? _colorFocusEdit : _colorFocus),
                        17 + dubAddr.X * _dx, dubAddr.Y * _dy, _dx, _dy);
                }
         
            }
            catch { }

                   
        }
        #endregion

        #region Property

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LcdFont LcdFont
        {
            get { return _lcd_font; }
            // Stores the given reference as it is, so later edits to that font object show up
            // after the next repaint.
            set { _lcd_font = value; MapPanel.Invalidate(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LcdChar SelChar
        {
            get { return _lcd_font.Chars[_posX, _posY]; }
            // Replaces the character at the current selection.
            set { _lcd_font.Chars[_posX, _posY] = value; MapPanel.Invalidate(); }
        }

        [DefaultValue(typeof(Color), "Black")]
        [Category("LCD")]
        [Description("")]
        public Color DotColor
        {
            get { return _dotColor; }
            // The dot color affects the dot images, so they are rebuilt along with the background.
            set { _dotColor = value; Draw_dot_and_dotfon(); DrawFon(); MapPanel.Invalidate(); TopPanel.Invalidate(); }
        }


        [DefaultValue(typeof(Color), "180, 180, 180")]
        [Category("LCD")]
        [Description("")]
        public Color GridColor
        {
            get { return _gridColor; }
            set { _gridColor = value; DrawFon(); MapPanel.Invalidate(); TopPanel.Invalidate(); }
        }

        [DefaultValue(typeof(Color), "Green")]
        [Category("LCD")]
        [Description("")]
        public Color ColorFocusEdit
        {
            get { return _colorFocusEdit; }
            set { _colorFocusEdit = value; MapPanel.Invalidate(); }
        }

        [DefaultValue(typeof(Color), "red")]
        [Category("LCD")]
        [Description("")]
        public Color ColorFocus
        {
            get { return _colorFocus; }
            set { _colorFocus = value; MapPanel.Invalidate(); }
        }

        [DefaultValue(typeof(byte), "0")]
        [Category("LCD")]
        [Description("")]
        public byte PosX
        {
            get { return _posX; }
            // Moves the selection without raising SelectedChar; only a mouse click raises that
            // event.
            set { _posX = value; MapPanel.Invalidate(); }
        }

        [DefaultValue(typeof(byte), "0")]
        [Category("LCD")]
        [Description("")]
        public byte PosY
        {
            get { return _posY; }
            set { _posY = value; MapPanel.Invalidate(); }
        }

        [DefaultValue(typeof(byte), "50")]
        [Category("LCD")]
        [Description("")]
        public byte DotsContrast
        {
            get { return _contr; }
            // Contrast affects only the unlit dot image, so the background bitmap is kept.
            set { _contr = value; Draw_dot_and_dotfon(); MapPanel.Invalidate(); }
        }
        #endregion

        /// <summary>
        /// Callers that change characters inside LcdFont in place use this, because such changes
        /// trigger no repaint on their own.
        /// </summary>
        public void Redraw()
        {
            MapPanel.Invalidate();
        }

        /// <summary>
        /// BackColor lies under the dots and the grid, and ForeColor draws the labels, so every
        /// cache and both panels are refreshed.
        /// </summary>
        private void Back_Fore_ColorChanged(object sender, EventArgs e)
        {
            Draw_dot_and_dotfon();
            DrawFon();
            MapPanel.Invalidate();
            TopPanel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the control: TopPanel is fixed at 16 px and docked on top, and below it an
        /// auto-scrolling panel hosts MapPanel. All three paint and click handlers are wired up
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.TopPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.MapPanel = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MapPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // TopPanel
            // 
            this.TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopPanel.Location = new System.Drawing.Point(0, 0);
            this.TopPanel.Margin = new System.Windows.Forms.Padding(0);
            this.TopPanel.MaximumSize = new System.Drawing.Size(0, 16);
            this.TopPanel.MinimumSize = new System.Drawing.Size(0, 16);
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Size = new System.Drawing.Size(363, 16);
            this.TopPanel.TabIndex = 1;
            this.TopPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.TopPanelPaint);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.MapPanel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 16);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(363, 370);
            this.panel1.TabIndex = 2;
            // 
            // MapPanel
            // 
            this.MapPanel.Location = new System.Drawing.Point(0, 0);
            this.MapPanel.Margin = new System.Windows.Forms.Padding(0);
            this.MapPanel.Name = "MapPanel";
            this.MapPanel.Size = new System.Drawing.Size(319, 370);
            this.MapPanel.TabIndex = 3;
            this.MapPanel.TabStop = false;
            this.MapPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MapPanelPaint);
            this.MapPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapPanelMouseDown);
            // 
            // MapLcdFont
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.TopPanel);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MapLcdFont";
            this.Size = new System.Drawing.Size(363, 386);
            this.BackColorChanged += new System.EventHandler(this.Back_Fore_ColorChanged);
            this.ForeColorChanged += new System.EventHandler(this.Back_Fore_ColorChanged);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MapPanel)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
