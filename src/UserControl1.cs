using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AtasciiView.Controls {
    /// <summary>
    /// A document drawn as a grid of square cells, docWidth cells a line, into one drawing. On
    /// screen a cell is 8 x metric pixels; on a printed page it is pagesize.Width / docWidth,
    /// times scale.
    /// </summary>
    public class UserControl1 : UserControl {

        public byte[] Contents;
        public string Filename;
        public bool isAtascii;
        public int docWidth = 40;
        public int font;
        public int metric;
        public bool showTabs;
        public bool showLines;
        public int theme;
        public WPF.MDI.MdiChild Container;
        public string custom_font;
        public bool custom_font_bold;
        public bool custom_font_italic;
        public Color background_colour;
        public Color foreground_colour;
        public int page;
        public bool preview;
        public bool addedlinestoprint;

        // The display lines: each cell holds the byte to draw, or -1 for a cell a tab left blank.
        protected List<List<int>> lines = new List<List<int>>();
        protected DrawingGroup drawing = new DrawingGroup();
        protected Size pagesize;
        protected double scale = 1.0;

        public UserControl1(int metric) {
            this.metric = metric;
            HorizontalAlignment = HorizontalAlignment.Left;
            RenderOptions.SetBitmapScalingMode(drawing, BitmapScalingMode.NearestNeighbor);
            Content = new Image { Source = new DrawingImage(drawing), Stretch = Stretch.Fill };
        }

        /// <summary>
        /// One printed page of the same document; the lines are read at once so that the page
        /// count is known before any page is laid out.
        /// </summary>
        public UserControl1(UserControl1 control, Size pagesize, double scale) : this(control.metric) {
            Contents = control.Contents;
            Filename = control.Filename;
            isAtascii = control.isAtascii;
            docWidth = control.docWidth;
            font = control.font;
            showTabs = control.showTabs;
            showLines = control.showLines;
            theme = control.theme;
            custom_font = control.custom_font;
            custom_font_bold = control.custom_font_bold;
            custom_font_italic = control.custom_font_italic;
            setColor(control.background_colour, control.foreground_colour);
            this.pagesize = pagesize;
            this.scale = scale;
            ReadLines();
        }

        public void setColor(Color background, Color foreground) {
            background_colour = background;
            foreground_colour = foreground;
            Background = new SolidColorBrush(background);
        }

        /// <summary>
        /// The Tabs and Lines checks stand for applying them, so showTabs and showLines are their
        /// opposites.
        /// </summary>
        public void Apply_Defaults(settings s) {
            docWidth = s.width;
            font = s.font;
            metric = s.size;
            showTabs = !s.tab;
            showLines = !s.line;
            theme = s.theme;
            // the colours that BlackWhite_Click and Standard_Click set
            if (theme == 0) setColor(Colors.White, Colors.Black);
            else setColor(Color.FromArgb(255, 0, 91, 144), Color.FromArgb(255, 103, 180, 224));
        }

        public void Read_Defaults(ref settings s) {
            s.width = docWidth;
            s.font = font;
            s.size = metric;
            s.tab = !showTabs;
            s.line = !showLines;
            s.theme = theme;
        }

        /// <summary>
        /// Splits Contents into lines of at most docWidth cells. Unless shown as glyphs, a line end
        /// (0x9B, or CR, LF or CR LF in ASCII) starts a new line and a tab (0x7F, or 0x09 in ASCII)
        /// moves on to the next multiple of 8 columns.
        /// </summary>
        public void ReadLines() {
            lines = new List<List<int>>();
            List<int> line = new List<int>();

            for (int i = 0; i < Contents.Length; i++) {
                byte b = Contents[i];
                bool end = isAtascii ? b == 0x9B : (b == 0x0D || b == 0x0A);
                bool tab = b == (isAtascii ? 0x7F : 0x09);

                if (end && !showLines) {
                    if (!isAtascii && b == 0x0D && i + 1 < Contents.Length && Contents[i + 1] == 0x0A) i++;
                    lines.Add(line);
                    line = new List<int>();
                    continue;
                }

                // a full line wraps before its next cell
                if (line.Count == docWidth) {
                    lines.Add(line);
                    line = new List<int>();
                }

                if (tab && !showTabs) {
                    do line.Add(-1); while (line.Count % 8 != 0);
                }
                else line.Add(b);
            }
            if (line.Count > 0) lines.Add(line);
        }

        /// <summary>
        /// Draws every line, sized so that the document's ScrollViewer scrolls over them.
        /// </summary>
        public void AddLines() {
            double cell = 8 * metric;
            draw(0, lines.Count, cell, new Size(docWidth * cell, lines.Count * cell));
        }

        public int getNumberOfPages() {
            int count = linesPerPage();
            return Math.Max(1, (lines.Count + count - 1) / count);
        }

        /// <summary>
        /// Draws the lines of page number page (0 is the first).
        /// </summary>
        public void AddLinesToPrint() {
            int count = linesPerPage();
            draw(page * count, count, pagesize.Width / docWidth * scale, new Size(pagesize.Width * scale, pagesize.Height * scale));
            addedlinestoprint = true;
        }

        // the whole lines that fit in the page's height
        protected int linesPerPage() {
            return Math.Max(1, (int)(pagesize.Height * docWidth / pagesize.Width));
        }

        /// <summary>
        /// Draws count lines from first, each cell over the background colour: a glyph image for
        /// fonts 0, 3 and 4, else the character in a font, a byte of 0x80 or more as the byte less
        /// 0x80 with the colours swapped. A custom font or folder that isn't there draws as font 0.
        /// </summary>
        protected void draw(int first, int count, double cell, Size size) {
            Width = size.Width;
            Height = size.Height;

            Brush foreground = new SolidColorBrush(foreground_colour);
            Brush background = new SolidColorBrush(background_colour);
            foreground.Freeze();
            background.Freeze();

            ImageSource[] glyphs = bitmaps.standard;
            if (font == 3) glyphs = bitmaps.international;
            if (font == 4 && bitmaps.custom != null) glyphs = bitmaps.custom;

            FontFamily family = null;
            if (font == 1) family = new FontFamily(new Uri("pack://application:,,,/Fonts/"), "./#Atari Classic Smooth");
            if (font == 2) family = new FontFamily(new Uri("pack://application:,,,/Fonts/"), "./#Atari Classic Extrasmooth");
            if (font == 5 && custom_font != null) family = new FontFamily(custom_font);
            Typeface typeface = null;
            if (family != null)
                typeface = new Typeface(family, font == 5 && custom_font_italic ? FontStyles.Italic : FontStyles.Normal,
                    font == 5 && custom_font_bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);

            // one text a byte value, drawn in every cell that holds it
            FormattedText[] texts = new FormattedText[256];
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            using (DrawingContext dc = drawing.Open()) {
                dc.PushClip(new RectangleGeometry(new Rect(size)));
                dc.DrawRectangle(background, null, new Rect(size));

                for (int l = first; l < first + count && l < lines.Count; l++) {
                    for (int x = 0; x < lines[l].Count; x++) {
                        int b = lines[l][x];
                        if (b < 0) continue;
                        Rect rect = new Rect(x * cell, (l - first) * cell, cell, cell);

                        if (typeface == null) {
                            dc.DrawImage(glyphs[b], rect);
                            continue;
                        }
                        if (b >= 0x80) dc.DrawRectangle(foreground, null, rect);
                        if (texts[b] == null)
                            texts[b] = new FormattedText(((char)(b & 0x7F)).ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                typeface, cell, b >= 0x80 ? background : foreground, pixelsPerDip);
                        dc.DrawText(texts[b], rect.Location);
                    }
                }
                dc.Pop();
            }
        }
    }
}
