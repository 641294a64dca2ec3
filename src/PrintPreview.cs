/*
 * Builds a print preview of a UserControl1's content in two timer-driven phases. A 10 ms layout
 * timer polls the current page control's addedlinestoprint flag. Each time it is set, that page
 * goes into a FixedDocument and the next page is started, until gotdocument is set. A one-second
 * step timer meanwhile drives a four-step sequence: write the document to a temporary XPS file,
 * read back its FixedDocumentSequence, wrap it in a DocumentViewer, and show it in a modal window.
 * Each step returns early until the previous step's result exists, so the step timer just waits
 * for the layout phase.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using System.Diagnostics;
using System.Windows.Threading;

using AtasciiView.Controls;

namespace AtasciiView
{
    class PrintPreview
    {
     

        /// <summary>
        /// Source control handed to every UserControl1 built for a page; Run passes it into
        /// getDocument.
        /// </summary>
        protected UserControl1 control;
        /// <summary>
        /// Set by donelinestoprint once the last page is added; step0 waits on it.
        /// </summary>
        protected bool gotdocument = false;
        /// <summary>
        /// Index of the next step for nextstep; it reaches 4 after the window closes, so no step
        /// matches again.
        /// </summary>
        protected int step = 0;
        protected UserControl1 currentprintcontrol;
        protected FixedPage currentfixedpage;
        protected FixedDocument document;
        /// <summary>
        /// Zero-based index of the page being laid out, compared against pagecount.
        /// </summary>
        protected int page;
        protected int pagecount;      
        protected Size pagesize;

        protected FixedDocumentSequence docSeq;
        protected DocumentViewer documentViewer;
        protected XpsDocument xpsDocument;
        protected string tempFilename;

        DispatcherTimer stepTimer = null;
        DispatcherTimer layoutTimer = null;
            
        protected Stopwatch sw;

        public PrintPreview()
        {
            sw = new Stopwatch();
            sw.Start();
        }

        /// <summary>
        /// Starts laying out the next page, if any remain, with a fresh FixedPage and UserControl1
        /// at the same size; tryagain notices when AddLinesToPrint has finished through
        /// addedlinestoprint.
        /// </summary>
        private void allpages()
        {
            Console.WriteLine("allpages " + page + " of " + pagecount);

            if (page < pagecount)
            {
                currentfixedpage = new FixedPage();
                currentfixedpage.Width = document.DocumentPaginator.PageSize.Width;
                currentfixedpage.Height = document.DocumentPaginator.PageSize.Height;                
                currentprintcontrol = new UserControl1(control, pagesize, 1.0);
                currentprintcontrol.page = page;
                currentprintcontrol.AddLinesToPrint();
            }
        }

        /// <summary>
        /// Appends the finished page. With pagecount 2, the first call moves page from 0 to 1, and
        /// the second moves it to 2 and sets gotdocument.
        /// </summary>
        private void donelinestoprint()
        {
            Console.WriteLine("donelines to print " + page + " of " + pagecount);

            currentfixedpage.Children.Add(currentprintcontrol);
            PageContent pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(currentfixedpage);

            document.Pages.Add(pageContent);

            page++;
            if (page >= pagecount) gotdocument = true;
        }


        /// <summary>
        /// Lays out page 0 itself; pagecount is read from this first control before its lines are
        /// added.
        /// </summary>
        private void getDocument(PrintDialog printDialog, UserControl1 control)
        {
            pagesize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            document = new FixedDocument();
            document.DocumentPaginator.PageSize = pagesize;
            currentfixedpage = new FixedPage();
            currentfixedpage.Width = document.DocumentPaginator.PageSize.Width;
            currentfixedpage.Height = document.DocumentPaginator.PageSize.Height;
            currentprintcontrol = new UserControl1(control, pagesize, 1.0);
            pagecount = currentprintcontrol.getNumberOfPages();
            currentprintcontrol.AddLinesToPrint();

            Console.WriteLine("Getting document");
            KeepTrying();
        }

        /// <summary>
        /// Runs every 10 ms and does nothing until the current page reports its lines are added;
        /// clearing the flag keeps one page from being appended twice.
        /// </summary>
        private void tryagain(object sender, EventArgs e)
        {
            if (currentprintcontrol.addedlinestoprint)
            {
                currentprintcontrol.addedlinestoprint= false;
                // The timer is paused while a page is added and the next one started, then
                // restarted until every page is in the document.
                layoutTimer.Stop();
                donelinestoprint();
                allpages();
                if (!gotdocument) layoutTimer.Start();
            }
        }

        private void KeepTrying()
        {
            layoutTimer = new DispatcherTimer();
            layoutTimer.Tick += tryagain;
            layoutTimer.Interval = new TimeSpan(0,0,0,0,10);
            layoutTimer.Start();
        }

        /// <summary>
        /// The PrintDialog is never shown; it supplies only the printable area that becomes the
        /// page size.
        /// </summary>
        public void Run()
        {
            PrintDialog printDialog = new PrintDialog();
            getDocument(printDialog, control);
            Steps();                
        }

        /// <summary>
        /// The checks are not exclusive, so once gotdocument is true, step0 moves step to 1 and
        /// steps 1 to 3 also run in that same tick.
        /// </summary>
        protected void nextstep(object sender, EventArgs e)
        {
            if (step == 0) step0();
            if (step == 1) step1();
            if (step == 2) step2();
            if (step == 3) step3();
        }

        protected void step0()
        {
            if (!gotdocument) return;
            Console.WriteLine("@0 Adding lines to print... (" + sw.ElapsedMilliseconds + ")");
            

            DocumentPaginator paginator = document.DocumentPaginator;

            // GetTempFileName creates an empty file; deleting it leaves an unused path for
            // XpsDocument to create its package at.
            tempFilename = Path.GetTempFileName();
            File.Delete(tempFilename);
            xpsDocument = new XpsDocument(tempFilename, FileAccess.ReadWrite);
            XpsDocumentWriter xpsDocWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
            // Serializes every page of the FixedDocument into the XPS package.
            xpsDocWriter.Write(paginator);

            step++;
        }

        protected void step1()
        {
            if (xpsDocument == null) return;
            Console.WriteLine("@1 Getting fixed document sequence (" + sw.ElapsedMilliseconds + ")");
            docSeq = xpsDocument.GetFixedDocumentSequence();
            step++;
        }

                

        protected void step2()
        {
            if (docSeq == null) return;
            Console.WriteLine("@2 Creating document viewer... (" + sw.ElapsedMilliseconds + ")");
            documentViewer = new DocumentViewer { Document = docSeq };
            step++;
        }

        protected void step3()
        {
            if (documentViewer == null) return;
            Console.WriteLine("@3 Opening preview window... (" + sw.ElapsedMilliseconds + ")");                      
            Window window = new Window();
            window.Content = documentViewer;
            window.Title = "Print Preview";            
            // The step timer keeps ticking inside ShowDialog's loop, so it is stopped first and no
            // step runs again; the package and its file are released once the window closes.
            stepTimer.Stop();
            // Blocks until the preview window is closed.
            window.ShowDialog();
            step++;
            xpsDocument.Close();
            File.Delete(tempFilename);
        }

        /// <summary>
        /// Stops either timer if it is still running when the object is finalized.
        /// </summary>
        ~PrintPreview()
        {
            if (stepTimer != null) if (stepTimer.IsEnabled) stepTimer.Stop();
            if (layoutTimer != null) if (layoutTimer.IsEnabled) layoutTimer.Stop();
        }
        /// <summary>
        /// With a one-second interval, the preview opens on the first tick after layout finishes,
        /// so up to about a second later.
        /// </summary>
        public void Steps()
        {
            stepTimer = new DispatcherTimer();
            stepTimer.Tick += nextstep;
            stepTimer.Interval = new TimeSpan(0,0,1);
            stepTimer.Start();
        }






    }
}
