/*
 * Main window of an MDI viewer that opens files as raw bytes and shows each one in a child window,
 * as a Controls.UserControl1 inside a ScrollViewer; display options, print preview, printing and
 * saving are all driven from the menus. Opening a file guesses whether its bytes use ATASCII line
 * ends and applies per-file settings when they exist, or the global defaults otherwise; the
 * per-file settings are saved again when the child closes. Most option handlers edit the global
 * defaults when no child is open; otherwise they edit the top child's control, and refresh_control
 * swaps in a rebuilt control. The two refresh methods keep the menu checks in step with the
 * focused control or, once no child remains, with the defaults. Custom glyphs come either from a
 * folder of exactly 256 images or from a chosen system font, held in bitmaps.custom and the
 * defaults.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Collections.Generic;

using System.Windows.Documents;
using System.Windows.Markup;
using System.Printing;

using WPF.MDI;

namespace AtasciiView {
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window {

        /// <summary>
        /// Preview state shared between Print_Preview_Click and the preview toolbar handlers: the
        /// scroller and status box are replaced each time a new preview opens, and getPreview reads
        /// the printable area from printDialog1 on every redraw.
        /// </summary>
        public TextBox preview_textbox;
        public ScrollViewer scv;
        public PrintDialog printDialog1;
        /// <summary>
        /// Kept so the preview's Print button can close the preview dialog before the real print
        /// dialog opens.
        /// </summary>
        protected Window preview_window;
        /// <summary>
        /// Global settings, loaded in the constructor and written back when the main window closes.
        /// They seed documents that have no saved per-file settings, and they receive option
        /// changes made while no document is open.
        /// </summary>
        public settings defaults = new settings("");

        /// <summary>
        /// preview_page is one-based for display, while the control's page is zero-based, so
        /// getPreview passes preview_page - 1.
        /// </summary>
        public int preview_page_count = 0;
        public int preview_page = 0;

        /// <summary>
        /// Folder of custom character images; LoadCustom sets it back to null when the folder
        /// cannot be used.
        /// </summary>
        protected string custompath;
	/// <summary>
	/// Preview zoom factor, changed in steps of 0.25 and never below 0.25; Print_Preview_Click
	/// resets it to 1.0.
	/// </summary>
	protected double scale = 1.0;
        /// <summary>
        /// Pending custom font kind from the last chooser: 4 for an image folder, 5 for a system
        /// font, and 0 when none is pending. Custom_Click prefers it over defaults.customtype and
        /// then clears it.
        /// </summary>
        protected int custom_type = 0;

        /// <summary>
        /// Order matters here. The theme and character bitmaps are set up before any file opens,
        /// and the saved custom folder is loaded before refresh_defaults checks bitmaps.custom. A
        /// file given at startup opens last, so it sees the loaded defaults.
        /// </summary>
        public Main() {
            InitializeComponent();

            // Choosing a recent file goes through the same path as opening one from the dialog.
            this.RecentFileList.MenuClick += (s, e) => FileOpenCore(e.Filepath);

            setThemeForOS();
            LoadBitmaps();

            // rebuild the Windows menu when child windows change
            Container.Children.CollectionChanged += (o, e) => Menu_RefreshWindows();

            defaults.load();
            // Only a stored folder path triggers loading; a folder that fails leaves
            // bitmaps.custom null and custompath cleared.
            if (defaults.custompath != null) {
                custompath = defaults.custompath;
                LoadCustom();
            }

            // save the global defaults on exit
            Closing += (o,e) => {
                defaults.save();
            };

            refresh_defaults();

            // The startup filename arrives through the application's Properties dictionary.
            if(App.Current.Properties["Filename"] != null) FileOpenCore((string)App.Current.Properties["Filename"]); 
        }

        /// <summary>
        /// Fills both 256-entry glyph tables from embedded GIF resources, one image per byte value,
        /// so a byte can index its glyph directly.
        /// </summary>
        protected void LoadBitmaps() {
            bitmaps.standard = new BitmapImage[256];
            bitmaps.international = new BitmapImage[256];

            for (int c = 0; c < 256; c++) {
                // Names use three-digit codes: byte 7 maps to char007.gif and byte 155 to
                // char155.gif.
                Uri standardUri = new Uri("pack://application:,,,/Characters/char" + (c.ToString("D3")) + ".gif");
                Uri internationalUri = new Uri("pack://application:,,,/CharactersI/char" + (c.ToString("D3")) + ".gif");
                bitmaps.standard[c] = new BitmapImage(standardUri);
                bitmaps.international[c] = new BitmapImage(internationalUri);
            }
        }

        private void setThemeForOS() {

            Console.WriteLine(Environment.OSVersion.Version.Major + " " + Environment.OSVersion.Version.Minor);
            if (Environment.OSVersion.Version.Major < 6) {

                // use ThemeType.Luna for XP and 2003    
                Container.Theme = ThemeType.Luna;
            }
            else {

                // use ThemeType.Aero for Vista and later    
                Container.Theme = ThemeType.Aero;
            }
        }

        /// <summary>
        /// Builds a printable FixedDocument with one FixedPage per page of the control's text. Each
        /// page holds its own copy of the control, sized to the printable area at scale 1.0. The
        /// first copy is used to count the pages, and every later copy differs only in its
        /// zero-based page number.
        /// </summary>
        private FixedDocument getDocument(PrintDialog printDialog, Controls.UserControl1 control) {
            Size pageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            FixedDocument fixedDocument = new FixedDocument();

            // Set page size
            fixedDocument.DocumentPaginator.PageSize = pageSize;

            FixedPage fixedPage = new FixedPage();
            fixedPage.Width = fixedDocument.DocumentPaginator.PageSize.Width;
            fixedPage.Height = fixedDocument.DocumentPaginator.PageSize.Height;

            // Create a control and add it to the page
            Controls.UserControl1 firstControl = new Controls.UserControl1(control, pageSize, 1.0) {
                 custom_font = defaults.customfont,
                 custom_font_bold = defaults.customfont_bold,
                 custom_font_italic = defaults.customfont_italic,
            };
            // The count comes from the first copy, so a document reporting 0 or 1 page still
            // yields this single first page.
            int n =firstControl.getNumberOfPages();
            Console.WriteLine(n.ToString() + " pages to print");

            firstControl.AddLinesToPrint();

            fixedPage.Children.Add(firstControl);
            PageContent pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(fixedPage);
            fixedDocument.Pages.Add(pageContent);

            // Pages 1 to n-1 get fresh controls; for n = 3 the loop adds the pages with index 1
            // and 2 after page 0.
            for (int i = 1; i < n; i++) {
                FixedPage fixedPage2 = new FixedPage();
                fixedPage2.Width = fixedDocument.DocumentPaginator.PageSize.Width;
                fixedPage2.Height = fixedDocument.DocumentPaginator.PageSize.Height;

                Controls.UserControl1 pageControl = new Controls.UserControl1(control, pageSize, 1.0) {
                     custom_font = defaults.customfont,
                     custom_font_bold = defaults.customfont_bold,
                     custom_font_italic = defaults.customfont_italic,
                };
                pageControl.page = i;
                pageControl.AddLinesToPrint();

                fixedPage2.Children.Add(pageControl);
                PageContent pageContent2 = new PageContent();
                ((IAddChild)pageContent2).AddChild(fixedPage2);
                fixedDocument.Pages.Add(pageContent2);
            }

            return fixedDocument;
        }

        /// <summary>
        /// Redraws the preview for the current preview_page and scale: it builds a new control from
        /// the one already on the canvas and replaces the ScrollViewer's canvas. The canvas is
        /// sized to the printable area times scale, so at 1.5 an area of 800 by 1100 gives 1200 by
        /// 1650.
        /// </summary>
        protected Controls.UserControl1 getPreview() {
            // Expects the layout built by Print_Preview_Click, a Canvas whose first child is the
            // preview control.
            Canvas c = (Canvas)scv.Content;
            Controls.UserControl1 temp = (Controls.UserControl1)c.Children[0];
            Controls.UserControl1 control;

            double width = printDialog1.PrintableAreaWidth;
            double height = printDialog1.PrintableAreaHeight;

            control = new Controls.UserControl1(temp, new Size(width,height), scale)   {
                 custom_font = defaults.customfont,
                 custom_font_bold = defaults.customfont_bold,
                 custom_font_italic = defaults.customfont_italic,
            };

            c = new Canvas {
                Width = width*scale,
                Height = height*scale,
                Background = Brushes.White,
            };

            c.Children.Add(control);

            control.VerticalAlignment = VerticalAlignment.Top;
            control.preview = true;
            control.page = preview_page - 1;
            control.AddLinesToPrint();

            scv.Content = c;
            // For page 2 of 5 at scale 1.25 this reads "Page 2 of 5 ; 125%".
            preview_textbox.Text = "Page " + preview_page + " of " + preview_page_count + " ; " + (scale*100.0) + "%";

            return control;
        }

        /// <summary>
        /// Opens a modal preview of the top child's document with a toolbar, a scrolling canvas and
        /// a status line, and does nothing when no child is open. The dialog, scroller and status
        /// box are stored in fields so the toolbar handlers and getPreview can reach them.
        /// </summary>
        private void Print_Preview_Click(object sender, RoutedEventArgs e) {
            MdiChild child = Container.GetTopChild();
            if (child == null) return;

            printDialog1 = new PrintDialog();
            // Relies on FileOpenCore's layout, where the child's content is a ScrollViewer whose
            // content is the document control.
            Controls.UserControl1 c = (Controls.UserControl1)((ScrollViewer)child.Content).Content;

            Controls.UserControl1 previewControl = new Controls.UserControl1(c, new Size(printDialog1.PrintableAreaWidth, printDialog1.PrintableAreaHeight) , 1.0) {
                 custom_font = defaults.customfont,
                 custom_font_bold = defaults.customfont_bold,
                 custom_font_italic = defaults.customfont_italic,
            };

            // Each preview starts at 100%, whatever zoom the last one ended on.
            this.scale = 1.0;

            Canvas canvas = new Canvas {
                Width = printDialog1.PrintableAreaWidth,
                Height = printDialog1.PrintableAreaHeight,
                Background = Brushes.White,
            };

            previewControl.VerticalAlignment = VerticalAlignment.Top;
            previewControl.AddLinesToPrint();

            // The page count is taken once here, and the paging handlers clamp against it.
            preview_page_count = previewControl.getNumberOfPages();
            preview_page = 1;

            previewControl.page = 0;
            previewControl.preview = true;

            preview_window = new Window();
            Grid grid = new Grid {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            // The rows hold the 50-pixel toolbar, the preview taking the rest of the height, and
            // the 20-pixel status line; Grid.SetRow below matches the children to them.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50) });
            grid.RowDefinitions.Add(new RowDefinition() { });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20) });

            ToolBar toolBar = new ToolBar();

            // The toolbar buttons show icons from an embedded font, and their tooltips name each
            // action.
            FontFamily font = new FontFamily(new Uri("pack://application:,,,/Fonts/"), "./#Genericons");

            Button previousButton = new Button() { Content = "\uF459", Height = 50, FontFamily = font, FontSize = 32, ToolTip = "Previous Page" };
            Button nextButton = new Button() { Content = "\uF458", Height = 50, FontFamily = font, FontSize = 32, ToolTip = "Next Page" };
            Button zoomInButton = new Button() { Content = "\uF402", Height = 50, FontFamily = font, FontSize = 32, ToolTip = "Zoom In" };
            Button zoomOutButton = new Button() { Content = "\uF401", Height = 50, FontFamily = font, FontSize = 32, ToolTip = "Zoom Out" };
            Button printButton = new Button() { Content = "\uF469", Height = 50, FontFamily = font, FontSize = 32, ToolTip = "Print" };

            previousButton.Click += new RoutedEventHandler(previous_Click);
            nextButton.Click += new RoutedEventHandler(next_Click);
            zoomInButton.Click += new RoutedEventHandler(zoomin_Click);
            zoomOutButton.Click += new RoutedEventHandler(zoomout_Click);
            printButton.Click += new RoutedEventHandler(preview_print_Click);

            toolBar.Items.Add(previousButton);
            toolBar.Items.Add(nextButton);
            toolBar.Items.Add(zoomInButton);
            toolBar.Items.Add(zoomOutButton);
            toolBar.Items.Add(printButton);

            grid.Children.Add(toolBar);

            canvas.Children.Add(previewControl);

            scv = new ScrollViewer {
                Content = canvas,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalContentAlignment = VerticalAlignment.Top,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                CanContentScroll = true,
                IsDeferredScrollingEnabled = false,
                Background = Brushes.LightGray
            };

            grid.Children.Add(scv);

            preview_textbox = new TextBox { Text = "Page 1 of " + preview_page_count + " ; 100%" };
            preview_textbox.IsReadOnly = true;
            grid.Children.Add(preview_textbox);

            Grid.SetRow(toolBar, 0);
            Grid.SetRow(scv, 1);
            Grid.SetRow(preview_textbox, 2);

            preview_window.Title = "Print Preview";
            preview_window.Content = grid;
            // ShowDialog blocks until the preview closes, either by the user or through its Print
            // button.
            preview_window.ShowDialog();
        }

        /// <summary>
        /// Steps back one page, stopping at page 1, and redraws even when already there.
        /// </summary>
        private void previous_Click(object sender, RoutedEventArgs e) {
            preview_page--;
            if (preview_page < 1) preview_page = 1;
            getPreview();
        }

        /// <summary>
        /// Steps forward one page; past the last page the number is clamped and no redraw happens.
        /// </summary>
        private void next_Click(object sender, RoutedEventArgs e) {
            preview_page++;
            if (preview_page > preview_page_count) preview_page = preview_page_count;
            else {
                getPreview();
            }
        }

        /// <summary>
        /// Adds 25% per click, for example 1.0 to 1.25, and redraws the current page.
        /// </summary>
        private void zoomin_Click(object sender, RoutedEventArgs e) {
            scale += 0.25;
            getPreview();
        }

        /// <summary>
        /// Removes 25% per click with a floor of 0.25: 0.5 goes to 0.25, and a further click stays
        /// at 0.25.
        /// </summary>
        private void zoomout_Click(object sender, RoutedEventArgs e) {
            scale -= 0.25;
            if (scale < 0.25) scale = 0.25;
            getPreview();
        }

        /// <summary>
        /// Closes the preview first, which ends its ShowDialog, then prints the top child through
        /// the normal print path.
        /// </summary>
        private void preview_print_Click(object sender, RoutedEventArgs e) {
            preview_window.Close();
            Print_Click(sender, e);
        }

        // Print Event Handler
        private void Print_Click(object sender, RoutedEventArgs e) {
            // Prints every page of the top child's document; nothing happens when no child is open
            // or when the dialog is cancelled.
            MdiChild child = Container.GetTopChild();
            if (child == null) return;

            Controls.UserControl1 c = (Controls.UserControl1)((ScrollViewer)child.Content).Content;

            PrintDialog printDialog = new PrintDialog();
            // Page ranges are turned off because getDocument builds every page.
            printDialog.UserPageRangeEnabled = false;

            if (printDialog.ShowDialog() == true) {
                // The document is built after the dialog closes, so its page size follows the
                // printer and paper chosen there.
                FixedDocument document = getDocument(printDialog, c);
                try {
                    // The file name serves as the print job's description, and queue errors are
                    // shown instead of propagating.
                    printDialog.PrintDocument(document.DocumentPaginator, c.Filename);
                }
                catch (PrintQueueException ex) {
                    MessageBox.Show(ex.Message, "Printing...");
                }
            }
        }

        /// <summary>
        /// Lists, in a modal window, every Basic Multilingual Plane character that the embedded
        /// smooth font maps to a glyph, one row per character.
        /// </summary>
        private void Character_Map_Click(object sender, RoutedEventArgs e) {
            StackPanel stackPanel = new StackPanel();
            FontFamily smoothFamily = new FontFamily(new Uri("pack://application:,,,/Fonts/"), "./#Atari Classic Smooth");
            Console.WriteLine(smoothFamily);
            Typeface smoothTypeface = new Typeface(smoothFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            GlyphTypeface glyphFont;
            smoothTypeface.TryGetGlyphTypeface(out glyphFont);

            int c;
            // for all characters of the basic multilingual plane
            for (c = 0; c < 0x10000; c++) {
                // see if the typeface has the glyph
                ushort glyphIndex;
                // CharacterToGlyphMap is keyed by code point, so only characters present in the
                // font get a row.
                if (glyphFont.CharacterToGlyphMap.TryGetValue(c, out glyphIndex))
                    stackPanel.Children.Add(new Controls.UserControl3((char)c, smoothTypeface));
            }

            Window window = new Window();
            window.Content = new ScrollViewer { Content = stackPanel };
            window.Title = "Character Map";
            window.ShowDialog();
        }

        /// <summary>
        /// Loads the embedded RTF notes on the fonts into a RichTextBox and shows them modally.
        /// </summary>
        private void About_Fonts_Click(object sender, RoutedEventArgs e) {
            string file = "pack://application:,,,/Fonts/ReadMe.rtf";
            System.Windows.Resources.StreamResourceInfo resource = App.GetResourceStream(new Uri(file));

            RichTextBox rt = new RichTextBox();
            TextRange range = new TextRange(rt.Document.ContentStart, rt.Document.ContentStart);
            // The range is empty at the document start, so loading fills the whole document.
            range.Load(resource.Stream, DataFormats.Rtf);

            Window window = new Window();
            window.Content = rt;
            window.Title = "About Fonts";
            window.ShowDialog();
        }

        // Exit Event Handler
        private void Exit_Click(object sender, RoutedEventArgs e) {
            App.Current.Shutdown();
        }

        /// <summary>
        /// Guesses the encoding from line-end bytes, returning 1 when 0x9B bytes outnumber CR and
        /// LF bytes together. A file with three 0x9B bytes and two LF bytes gives 3 &gt; 2 and
        /// returns 1; an equal count or an empty file does not.
        /// </summary>
        protected int guessType(byte[] text) {
            int size = text.Length;
            int lineEnds = 0;
            int atasciiLineEnds = 0;
            int linefeeds = 0;
            for (int i = 0; i < size; i++) {
                byte b = text[i];
                // A CR LF pair counts as two line ends here.
                if (b == 0x0A || b == 0x0D) lineEnds++;
                if (b == 0x0A) linefeeds++;
                if (b == 155) atasciiLineEnds++;
            }

            if(atasciiLineEnds > lineEnds) return 1;
            // lineEnds counts CR plus LF and linefeeds counts LF alone, so this test never fails; in
            // practice every non-ATASCII file returns 0 here.
            if(lineEnds >= linefeeds) return 0;
            return 2;
        }

        // Open a file in a new child window
        protected void FileOpenCore(string filename) {
            // Opens a file as raw bytes in a new MDI child. A read failure is shown and returns
            // before the recent-file list or any window changes.
            byte[] text;
            try {
                text = File.ReadAllBytes(filename);
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Opening...");
                return;
            }

            // This local shadows the global defaults field. The per-file settings are keyed by
            // filename, while the custom font fields below still come from this.defaults.
            settings defaults = new settings(filename);
            defaults.load();

            // Only files that were read successfully join the recent list.
            this.RecentFileList.InsertFile(filename);

            // The guess also sets the ASCII/ATASCII menu checks, which the user can then override
            // per document.
            int type = guessType(text);
            if (type == 1) {
                ASCII.IsChecked = false;
                ATASCII.IsChecked = true;
            }
            else {
                ASCII.IsChecked = true;
                ATASCII.IsChecked = false;
            }

            // The constructor argument is the same value that refresh_control passes from metric.
            // The text, name, encoding and global custom font are set before the settings are
            // applied.
            Controls.UserControl1 control = new Controls.UserControl1(1) {
                 Contents = text,
                 Filename = filename,
                 isAtascii = type == 1,
                 custom_font = this.defaults.customfont,
                 custom_font_bold = this.defaults.customfont_bold,
                 custom_font_italic = this.defaults.customfont_italic,
            };

            // Saved per-file settings win; a file that has never been closed before falls back to
            // the global defaults.
            if (defaults.loaded)
                control.Apply_Defaults(defaults);
            else
                control.Apply_Defaults(this.defaults);

            control.VerticalAlignment = VerticalAlignment.Top;
            ScrollViewer sv = new ScrollViewer {
                Content = control,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalContentAlignment = VerticalAlignment.Top,
                CanContentScroll = true,
                Margin = new Thickness(5, 5, 5, 5),
                IsDeferredScrollingEnabled = false
            };

            MdiChild child = new MdiChild {
                Content = sv,
                Title = filename
            };

            // Focusing a child resyncs the menu checks with its control.
            Container.Children.Add(child);
            child.GotFocus += (o, e) => {
                refresh();
            };

            // need to save per document defaults
            child.Closing += (o, e) => {
                // Per-file settings are saved under the child's title, which is the filename, so
                // the next open of that file finds them.
                MdiChild c = (MdiChild)o;
                ScrollViewer s = (ScrollViewer)c.Content;
                Controls.UserControl1 control2 = (Controls.UserControl1)s.Content;
                settings defaults2 = new settings(c.Title);
                control2.Read_Defaults(ref defaults2);
                defaults2.save();
                refresh();
            };
            // After the last child closes, the menus go back to showing the global defaults.
            child.Closed += (o, e) => { refresh_defaults(); };

            // Lines are read and laid out only after all settings are applied, so the settings
            // take effect on first display.
            control.ReadLines();
            control.AddLines();
            control.Container = child;
            // The child is locked after the control records its container; refresh_control sets
            // the same flag on each rebuild.
            child.locked = true;
            refresh(control);
        }

        /// <summary>
        /// Returns the top child's document control, or null when no child is open, relying on
        /// FileOpenCore's ScrollViewer-wrapped layout.
        /// </summary>
        protected Controls.UserControl1 currentcontrol() {
            MdiChild child = Container.GetTopChild();
            if (child == null) return null;
            return (Controls.UserControl1)((ScrollViewer)child.Content).Content;

        }

        /// <summary>
        /// Sets the menu checks from the global defaults, but only while no child is open, since an
        /// open child's own settings drive the menus then. Values outside the handled ones, such as
        /// a width other than 40 or 80 or a size other than 1, 2 or 4, leave those checks as they
        /// were.
        /// </summary>
        protected void refresh_defaults() {
            if (defaults == null) return;
            if (Container.Children.Count != 0) return;

            if (defaults.width == 40) {
                Forty.IsChecked = true;
                Eighty.IsChecked = false;
            }
            if (defaults.width == 80) {
                Forty.IsChecked = false;
                Eighty.IsChecked = true;
            }

            if (defaults.font == 0) {
                Bitmap.IsChecked = true;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                Custom.IsChecked = false;
            }
            if (defaults.font == 1) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = true;
                Extra.IsChecked = false;
                International.IsChecked = false;
                Custom.IsChecked = false;
            }
            if (defaults.font == 2) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = true;
                International.IsChecked = false;
                Custom.IsChecked = false;
            }
            if (defaults.font == 3) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = true;
                Custom.IsChecked = false;
            }
            if (defaults.font == 4) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                // Font 4 needs loaded custom images; without them the menu shows Bitmap instead.
                if (bitmaps.custom == null) {
                    Custom.IsChecked = false;
                    Bitmap.IsChecked = true;
                }
                else
                    Custom.IsChecked = true;
            }
            if (defaults.font == 5) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                // Font 5 needs a custom font name; without one the menu shows Bitmap instead.
                if (defaults.customfont == null) {
                    Custom.IsChecked = false;
                    Bitmap.IsChecked = true;
                }
                else
                    Custom.IsChecked = true;
            }

            // Size codes are 1, 2 and 4, the values stored by the Small, Medium and Large
            // handlers.
            if (defaults.size == 1) {
                Small.IsChecked = true;
                Medium.IsChecked = false;
                Large.IsChecked = false;
            }
            if (defaults.size == 2) {
                Small.IsChecked = false;
                Medium.IsChecked = true;
                Large.IsChecked = false;
            }
            if (defaults.size == 4) {
                Small.IsChecked = false;
                Medium.IsChecked = false;
                Large.IsChecked = true;
            }

            if (defaults.tab == false) Tab.IsChecked = false;
            else Tab.IsChecked = true;

            if (defaults.line == false) Line.IsChecked = false;
            else Line.IsChecked = true;

            if (defaults.theme == 0) {
                BlackWhite.IsChecked = true;
                Standard.IsChecked = false;
            }
            if (defaults.theme == 1) {
                BlackWhite.IsChecked = false;
                Standard.IsChecked = true;
            }
        }

        /// <summary>
        /// Sets the menu checks from a document control: the one given, or the top child's when
        /// none is given. It does nothing when neither exists.
        /// </summary>
        protected void refresh(Controls.UserControl1 c = null) {
            Controls.UserControl1 control;

            if (c == null) control = currentcontrol();
            else control = c;

            if (control == null) return;

            if (control.docWidth == 40) {
                Forty.IsChecked = true;
                Eighty.IsChecked = false;
            }
            if (control.docWidth == 80) {
                Forty.IsChecked = false;
                Eighty.IsChecked = true;
            }

            if (control.font == 0) {
                Bitmap.IsChecked = true;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                Custom.IsChecked = false;
            }
            if (control.font == 1) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = true;
                Extra.IsChecked = false;
                International.IsChecked = false;
                Custom.IsChecked = false;
            }
            if (control.font == 2) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = true;
                International.IsChecked = false;
                Custom.IsChecked = false;
            }
            if (control.font == 3) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = true;
                Custom.IsChecked = false;
            }
            if (control.font == 4) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                // As in refresh_defaults, a custom source that is not available shows as Bitmap.
                if (bitmaps.custom == null) {
                    Custom.IsChecked = false;
                    Bitmap.IsChecked = true;
                }
                else Custom.IsChecked = true;
            }
            if (control.font == 5) {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                if (control.custom_font == null) {
                    Custom.IsChecked = false;
                    Bitmap.IsChecked = true;
                }
                else
                    Custom.IsChecked = true;
            }

            if (control.metric == 1) {
                Small.IsChecked = true;
                Medium.IsChecked = false;
                Large.IsChecked = false;
            }
            if (control.metric == 2) {
                Small.IsChecked = false;
                Medium.IsChecked = true;
                Large.IsChecked = false;
            }
            if (control.metric == 4) {
                Small.IsChecked = false;
                Medium.IsChecked = false;
                Large.IsChecked = true;
            }

            if (control.showTabs) Tab.IsChecked = false;
            else Tab.IsChecked = true;

            if (control.showLines) Line.IsChecked = false;
            else Line.IsChecked = true;

            if (control.theme == 0) {
                BlackWhite.IsChecked = true;
                Standard.IsChecked = false;
            }
            if (control.theme == 1) {
                BlackWhite.IsChecked = false;
                Standard.IsChecked = true;
            }
        }

        // Add Event Handler
        private void AddWindow_Click(object sender, RoutedEventArgs e) {
            // A cancelled dialog opens nothing.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            if (dlg.ShowDialog() == true) {
                FileOpenCore(dlg.FileName);
            }
        }

        /// <summary>
        /// Rebuilds the Windows menu from scratch on every change to the child collection: one item
        /// per child that focuses it, then the layout commands and Close all.
        /// </summary>
        private void Menu_RefreshWindows() {
            WindowsMenu.Items.Clear();

            for (int i = 0; i < Container.Children.Count; i++) {
                // child is declared inside the loop, so each click handler focuses its own window
                // rather than the last one.
                MdiChild child = Container.Children[i];

                MenuItem item = new MenuItem { Header = child.Title };
                item.Click += (o, e) => child.Focus();
                WindowsMenu.Items.Add(item);
            }

            WindowsMenu.Items.Add(new Separator());

            MenuItem cascade = new MenuItem { Header = "Cascade" };
            cascade.Click += (o, e) => Container.MdiLayout = MdiLayout.Cascade;
            WindowsMenu.Items.Add(cascade);

            MenuItem horizontal = new MenuItem { Header = "Horizontally" };
            horizontal.Click += (o, e) => Container.MdiLayout = MdiLayout.TileHorizontal;
            WindowsMenu.Items.Add(horizontal);

            MenuItem vertical = new MenuItem { Header = "Vertically" };
            vertical.Click += (o, e) => Container.MdiLayout = MdiLayout.TileVertical;
            WindowsMenu.Items.Add(vertical);

            WindowsMenu.Items.Add(new Separator());

            MenuItem close = new MenuItem { Header = "Close all" };
            // Clearing the collection also triggers this rebuild through CollectionChanged.
            close.Click += (o, e) => Container.Children.Clear();
            WindowsMenu.Items.Add(close);
        }

        /// <summary>
        /// Applies a setting change by replacing the document control with a new one built from the
        /// old control's settings and bytes, then rereading and laying out its lines. Any new
        /// setting on UserControl1 has to be copied here as well, or it is lost on the next menu
        /// change. A null control does nothing.
        /// </summary>
        protected void refresh_control(Controls.UserControl1 control) {
            if (control == null) return;

            Controls.UserControl1 c = new Controls.UserControl1(control.metric) {
                Contents = control.Contents,
                Filename = control.Filename,
                docWidth = control.docWidth,
                font = control.font,
                showTabs = control.showTabs,
                showLines = control.showLines,
                isAtascii = control.isAtascii,
                Container = control.Container,
                theme = control.theme,
                custom_font = control.custom_font,
                custom_font_bold = control.custom_font_bold,
                custom_font_italic = control.custom_font_italic,
            };
            // Colours are copied through setColor, background first and then foreground.
            c.setColor(control.background_colour, control.foreground_colour);
            c.VerticalAlignment = VerticalAlignment.Top;

            ((ScrollViewer)control.Parent).Content = c;

            // The new control is already in the ScrollViewer, so currentcontrol returns it from
            // here on.
            c.ReadLines();
            c.AddLines();
            c.Container.locked = true;
        }

        #region Event Handlers
        /// <summary>
        /// The option handlers below share one pattern. They set the menu checks first, then change
        /// and rebuild the top child's control, or change the global defaults when no child is
        /// open.
        /// </summary>
        private void Forty_Click(object sender, RoutedEventArgs e) {
            Forty.IsChecked = true;
            Eighty.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.width = 40;
            }
            else {
                control.docWidth = 40;
                refresh_control(control);
            }
        }

        private void Eighty_Click(object sender, RoutedEventArgs e) {
            Forty.IsChecked = false;
            Eighty.IsChecked = true;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.width = 80;
            }
            else {
                control.docWidth = 80;
                refresh_control(control);
            }
        }

        private void Bitmap_Click(object sender, RoutedEventArgs e) {
            Bitmap.IsChecked = true;
            Smooth.IsChecked = false;
            Extra.IsChecked = false;
            International.IsChecked = false;
            Custom.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.font = 0;
            }
            else {
                control.font = 0;
                refresh_control(control);
            }
        }

        private void Smooth_Click(object sender, RoutedEventArgs e) {
            Bitmap.IsChecked = false;
            Smooth.IsChecked = true;
            Extra.IsChecked = false;
            International.IsChecked = false;
            Custom.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.font = 1;
            }
            else {
                control.font = 1;
                refresh_control(control);
            }
        }

        private void Extra_Click(object sender, RoutedEventArgs e) {
            Bitmap.IsChecked = false;
            Smooth.IsChecked = false;
            Extra.IsChecked = true;
            International.IsChecked = false;
            Custom.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.font = 2;
            }
            else {
                control.font = 2;
                refresh_control(control);
            }
        }

        private void International_Click(object sender, RoutedEventArgs e) {
            Bitmap.IsChecked = false;
            Smooth.IsChecked = false;
            Extra.IsChecked = false;
            International.IsChecked = true;
            Custom.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.font = 3;
            }
            else {
                control.font = 3;
                refresh_control(control);
            }
        }

        /// <summary>
        /// Switches to the custom glyph source, an image folder or a system font, if one exists,
        /// and applies it to the top child.
        /// </summary>
        private void Custom_Click(object sender, RoutedEventArgs e) {
            // With neither custom images nor a custom font name, the click only unchecks the item.
            if (bitmaps.custom == null && defaults.customfont == null) {
                Custom.IsChecked = false;
            }
            else {
                Bitmap.IsChecked = false;
                Smooth.IsChecked = false;
                Extra.IsChecked = false;
                International.IsChecked = false;
                Custom.IsChecked = true;
                Controls.UserControl1 control = currentcontrol();

                if (control != null) {
                    // A kind just picked by a chooser wins; otherwise the saved kind is used. For
                    // example, custom_type 0 with a defaults.customtype of 5 selects the font.
                    if (custom_type != 0) control.font = custom_type;
                    else
                       control.font = defaults.customtype;
                    // Font kind 5 renders through the named system font, so its name and style are
                    // carried onto the control.
                    if (control.font == 5) {
                        control.custom_font = defaults.customfont;
                        control.custom_font_bold = defaults.customfont_bold;
                        control.custom_font_italic = defaults.customfont_italic;
                    }
                }
                // Cleared so a later plain click falls back to the saved kind.
                custom_type = 0;
                // With no child open, control is null and refresh_control returns at once.
                refresh_control(control);
            }
        }

        private void Tab_Click(object sender, RoutedEventArgs e) {
            Controls.UserControl1 control = currentcontrol();

            // Without a document, the global flag toggles and the check follows the new value.
            if (control == null) {
                defaults.tab = !defaults.tab;
                if (defaults.tab == false) Tab.IsChecked = false;
                else Tab.IsChecked = true;
            }
            else {
                if (control.showTabs) Tab.IsChecked = true;
                else Tab.IsChecked = false;
                control.showTabs = !control.showTabs;
                refresh_control(control);
            }
        }

        private void Line_Click(object sender, RoutedEventArgs e) {
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.line = !defaults.line;
                if (defaults.line == false) Line.IsChecked = false;
                else Line.IsChecked = true;
            }
            else {
                if (control.showLines) Line.IsChecked = true;
                else Line.IsChecked = false;
                control.showLines = !control.showLines;
                refresh_control(control);
            }
        }

        /// <summary>
        /// Small, Medium and Large store sizes 1, 2 and 4, as the control's metric or as the
        /// default size.
        /// </summary>
        private void Small_Click(object sender, RoutedEventArgs e) {
            Small.IsChecked = true;
            Medium.IsChecked = false;
            Large.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.size = 1;
            }
            else {
                control.metric = 1;
                refresh_control(control);
            }
        }

        private void Medium_Click(object sender, RoutedEventArgs e) {
            Small.IsChecked = false;
            Medium.IsChecked = true;
            Large.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.size = 2;
            }
            else {
                control.metric = 2;
                refresh_control(control);
            }
        }

        private void Large_Click(object sender, RoutedEventArgs e) {
            Small.IsChecked = false;
            Medium.IsChecked = false;
            Large.IsChecked = true;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.size = 4;
            }
            else {
                control.metric = 4;
                refresh_control(control);
            }
        }

        /// <summary>
        /// Black and white gives a white background with black text.
        /// </summary>
        private void BlackWhite_Click(object sender, RoutedEventArgs e) {
            BlackWhite.IsChecked = true;
            Standard.IsChecked = false;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.theme = 0;
            }
            else {
                control.setColor(Colors.White, Colors.Black);
                control.theme = 0;
                refresh_control(control);
            }
        }

        /// <summary>
        /// The standard theme uses a fixed blue background with a lighter blue foreground.
        /// </summary>
        private void Standard_Click(object sender, RoutedEventArgs e) {
            BlackWhite.IsChecked = false;
            Standard.IsChecked = true;
            Controls.UserControl1 control = currentcontrol();

            if (control == null) {
                defaults.theme = 1;
            }
            else {
                control.setColor(Color.FromArgb(255, 0, 91, 144), Color.FromArgb(255, 103, 180, 224));
                control.theme = 1;
                refresh_control(control);
            }
        }

        /// <summary>
        /// Shows the About text in a borderless read-only TextBox inside a modal window.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            string about = "AtasciiView .NET v1.4\n";
            about += "http://www.viewer-home.example/atascii\n";
            about += "2015 Sam Carter\n\n";
            about += "Sources:-\n\n";
            about += "WPF.MDI\n";
            about += "http://wpfmdi.codeplex.com/\n";
            about += "2009 devalpha, 2010 devbeta\n\n";
            about += "RecentFileList\n";
            about += "http://www.codeproject.com/Articles/23731/RecentFileList-a-WPF-MRU\n";
            about += "2008 Alex Morgan\n\n";
            about += "Genericons\n";
            about += "http://genericons.com/\n\n";
            about += "Cyotek Font Dialog\n";
            about += "http://www.cyotek.com/\n";
            about += "2015 Jordan Blake\n\n";
            about += "Atari Classic TrueType Fonts\n";
            about += "1998, 2001 Chris Taylor\n";
            about += "http://fonts-home.example/atarimac/\n\n";

            Window win = new Window { Background = Brushes.LightGray, Title = "About" };
            win.Content = new TextBox { Text = about, IsReadOnly = true, BorderThickness = new Thickness(0), Background = Brushes.Transparent, Margin = new Thickness(10) };
            win.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Saves the top document with CR LF line ends.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e) {
            Save(false);
        }

        /// <summary>
        /// Saves the top document with 0x9B line ends.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e) {
            Save(true);
        }

        /// <summary>
        /// Writes the top child's bytes to a chosen file with line ends rewritten to CR LF (ASCII)
        /// or 0x9B (ATASCII). Does nothing when no child is open or the dialog is cancelled, and
        /// shows the error if the file cannot be created.
        /// </summary>
        protected void Save(bool IsAtascii) {
            byte[] atascii_linefeed = new byte[] { 0x9b };
            byte[] ascii_linefeed = new byte[] { 0x0D, 0x0A };

            byte[] linefeed;
            if (IsAtascii) linefeed = atascii_linefeed; else linefeed = ascii_linefeed;

            Controls.UserControl1 control = currentcontrol();
            if (control == null) return;

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            if (dlg.ShowDialog() == true) {
                string filename = dlg.FileName;
                FileStream fs;

                try {
                    // FileMode.Create replaces any existing file of that name.
                    fs = new FileStream(filename, FileMode.Create);
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.Message, "Saving...");
                    return;
                }

                byte[] text = control.Contents;
                byte[] temp = new byte[1];
                try {
                    for (int i = 0; i < text.Length; i++) {
                        bool convert = false;
                        byte p = text[i];

                        // A line end is a 0x9B byte in an ATASCII document, or a lone CR, lone LF
                        // or CR LF pair in an ASCII one, and each becomes one target line end. For
                        // example, the ASCII bytes A CR LF B saved as ATASCII come out as A 0x9B
                        // B.
                        if ((control.isAtascii && p == 0x9b) || (!control.isAtascii && (p == 0x0D || p == 0x0A))) {
                            convert = true;
                            if (i < text.Length - 1) {
                                byte n = text[i + 1];
                                // Skipping the LF of a CR LF pair keeps the pair from writing two
                                // line ends.
                                if (!control.isAtascii && p == 0x0D && n == 0x0A) i++;
                            }
                        }
                        if (!convert) {
                            // Tabs are mapped between the formats: ATASCII 0x7F becomes 0x09 when
                            // saved as ASCII, and 0x09 becomes 0x7F the other way. Saving in the
                            // document's own format leaves these bytes unchanged.
                            if (control.isAtascii && !IsAtascii)
                                if (p == 0x7F) p = 0x09;
                            if (!control.isAtascii && IsAtascii)
                                if (p == 0x09) p = 0x7f;
                            temp[0] = p;
                            fs.Write(temp, 0, 1);
                        }
                        else
                            fs.Write(linefeed, 0, linefeed.Length);
                    }
                }
                finally {
                    // Closed even when a write fails, so the file is not left open.
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Loads the custom glyph table from custompath. The folder must hold exactly 256 image
        /// files, which are ordered by the part of their names that differs. Any failure, including
        /// the count check, leaves bitmaps.custom and custompath null; the message box appears only
        /// for a wrong count and only when interactive.
        /// </summary>
        protected void LoadCustom(bool interactive = false) {
            if (custompath == null) return;

            try {
                // Directory.GetFiles errors, such as a missing folder, land in the catch below.
                string[] files = Directory.GetFiles(custompath);
                int count = 0;
                string[] filenames = new string[256];
                string[] pathnames = new string[256];

                foreach (string file in files) {
                    string ext = Path.GetExtension(file).ToLower();
                    // Images past the 256th are counted but not kept, so the arrays cannot overflow;
                    // the count check below then decides whether the folder is usable.
                    if (ext.Equals(".gif") || ext.Equals(".bmp") || ext.Equals(".png") || ext.Equals(".jpg") || ext.Equals(".jpeg")) {
                        if (count < 256) {
                            pathnames[count] = file;
                            filenames[count] = Path.GetFileNameWithoutExtension(file);
                        }
                        count++;
                    }
                }

                // The thrown exception only routes a wrong count into the same reset as the other
                // failures.
                if (count != 256) {
                    if (interactive) MessageBox.Show("Must contain 256 images.", "Loading...");
                    throw new Exception();
                }

                // max is the length of the longest base name, used for the scan and for the key
                // width below.
                int max = 0;
                for (count = 0; count < 256; count++)
                    if (filenames[count].Length > max) max = filenames[count].Length;

                int start = 0;
                bool found = false;
                // Finds the first position where any two neighbouring names differ. For char000 to
                // char255, positions 0 to 3 match and position 4 varies, so start is 4. A name
                // shorter than a scanned position throws and resets the load.
                for (int i = 0; i < max; i++) {
                    char previous;
                    char current = '\0';
                    for (count = 0; count < 256; count++) {
                        previous = current;
                        current = filenames[count][i];
                        if (count > 0)
                            if (previous != current) found = true;
                    }
                    if (found) {
                        start = i;
                        break;
                    }
                }

                // Keys are the varying tails, left-padded with zeros to a common width so that
                // numeric order survives a string sort; a0 to a255 give the keys 000 to 255. Two
                // files with the same tail make Add throw, which resets the load.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                for (count = 0; count < 256; count++)
                    dictionary.Add(filenames[count].Substring(start).PadLeft(max - start, '0'), pathnames[count]);

                List<string> keylist = new List<string>(dictionary.Keys);
                // Sorting the keys fixes which image each byte value gets, with the first key
                // mapping to byte 0.
                keylist.Sort();

                string[] sortedPathnames = new string[256];

                for (count = 0; count < 256; count++) {
                    sortedPathnames[count] = dictionary[keylist[count]];
                }

                // An image that fails to load here also sends control to the catch, which nulls
                // the partly filled table.
                bitmaps.custom = new BitmapImage[256];
                count = 0;
                    
                foreach(string p in sortedPathnames) {
                    bitmaps.custom[count++] = new BitmapImage(new Uri(p));
                }
            }
            catch {
                bitmaps.custom = null;
                custompath = null;
            }
        }

        /// <summary>
        /// Cancel leaves everything unchanged. A folder that fails to load clears the saved folder
        /// path, since LoadCustom clears the field before it is copied to the defaults.
        /// </summary>
        private void ChooseCustom_Click(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = folder.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel) return;

            custompath = folder.SelectedPath;
            Console.WriteLine(custompath);

            // Interactive, so a wrong image count is reported to the user.
            LoadCustom(true);
            // A folder that fails to load leaves the custom font, if any, as the custom choice.
            custom_type = bitmaps.custom != null ? 4 : 5;
            // Stored in the defaults so that later Custom clicks, made after custom_type is
            // cleared, pick the same source.
            defaults.customtype = custom_type;
            Custom_Click(sender, e);
            defaults.custompath = custompath;
        }

        // Save the defaults
        private void SaveDefaults_Click(object sender, RoutedEventArgs e) {
            // Copies the top document's settings into the global defaults, which reach disk when
            // the main window closes. With no child open, nothing changes.
            Controls.UserControl1 control = currentcontrol();
            if (control == null) return;
            control.Read_Defaults(ref defaults);
        }

        /// <summary>
        /// Shows UserControl5 at a fixed 1600 by 832 size inside a ScrollViewer, so a smaller
        /// window scrolls instead of shrinking it.
        /// </summary>
        private void Glyph_Click(object sender, RoutedEventArgs e) {
            Window window = new Window { Background = Brushes.White, Title = "Glyph"};

            ScrollViewer sv = new ScrollViewer {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                CanContentScroll = true,
                Margin = new Thickness(5, 5, 5, 5),
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            window.Content = sv;
            sv.Content = new Controls.UserControl5 { Width = 1600.0, Height = 832.0 };
            window.ShowDialog();
        }

        // Choose custom font event handler
        private void ChooseCustomFont_Click(object sender, RoutedEventArgs e) {
            // Lets the user pick a system font for custom glyphs; only its family name and its
            // bold and italic flags are kept.
            Cyotek.Windows.Forms.FontDialog dialog = new Cyotek.Windows.Forms.FontDialog();
            dialog.ShowEffects = false;
            // Equal minimum and maximum sizes limit the size choice to 8.
            dialog.MinSize = 8;
            dialog.MaxSize = 8;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                string name = dialog.Font.FontFamily.Name;
                bool bold = dialog.Font.Bold;
                bool italic = dialog.Font.Italic;
                custom_type = 5;

                defaults.customfont = name;
                defaults.customfont_bold = bold;
                defaults.customfont_italic = italic;
                defaults.customtype = 5;
                // The defaults are written at once, unlike other option changes, which wait for
                // the main window to close. Custom_Click then applies the font to the top child.
                defaults.save();

                Custom_Click(sender, e);
            }
        }

        /// <summary>
        /// Reinterprets the top document's bytes as ASCII and rebuilds it. With no document open,
        /// the click does nothing and the menu checks are left alone.
        /// </summary>
        private void ASCII_Click(object sender, RoutedEventArgs e) {
            Controls.UserControl1 control = currentcontrol();
            if (control == null) return;

            ASCII.IsChecked = true;
            ATASCII.IsChecked = false;
            control.isAtascii = false;
            refresh_control(control);
        }

        /// <summary>
        /// Same as ASCII_Click, but marks the bytes as ATASCII.
        /// </summary>
        private void ATASCII_Click(object sender, RoutedEventArgs e) {
            Controls.UserControl1 control = currentcontrol();
            if (control == null) return;

            ASCII.IsChecked = false;
            ATASCII.IsChecked = true;
            control.isAtascii = true;
            refresh_control(control);
        }
    }
}
