// Stand-in for O2S.Components.PDFRender4NET.PDFFile (a closed PDF renderer): it opens, renders and prints
// PDF pages through Docnet.Core, which wraps PDFium.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using O2S.Components.PDFRender4NET.Printing;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        const float PrintDpi = 300;

        readonly string path;
        readonly string password;
        IDocReader reader;
        double scale;

        public int PageCount { get; private set; }

        public event EventHandler<PrintPageEventArgs> BeforePrintPage;

        static PDFFile()
        {
            // On Windows both pdfium.dll builds sit in x64\ and x86\; loading the right one first makes
            // Docnet's DllImport("pdfium") bind to it. Mono on Linux finds libpdfium.so next to the exe.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                LoadLibrary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    Environment.Is64BitProcess ? "x64" : "x86", "pdfium.dll"));
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string fileName);

        PDFFile(string path, string password)
        {
            this.path = path;
            this.password = password;
            // Throws (DocnetLoadDocumentException) for a missing or broken file, and for a missing or wrong password.
            Load(1);
            PageCount = reader.GetPageCount();
        }

        public static PDFFile Open(string path)
        {
            return new PDFFile(path, null);
        }

        public static PDFFile Open(string path, byte[] password)
        {
            return new PDFFile(path, Encoding.Default.GetString(password));
        }

        void Load(double newScale)
        {
            if (reader != null) reader.Dispose();
            var dims = new PageDimensions(newScale);
            reader = password == null
                ? DocLib.Instance.GetDocReader(path, dims)
                : DocLib.Instance.GetDocReader(path, password, dims);
            scale = newScale;
        }

        // Renders page pageIndex (0-based) at dpi pixels per inch; PDF units are 1/72 inch.
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            if (scale != dpi / 72.0) Load(dpi / 72.0);
            using (IPageReader page = reader.GetPageReader(pageIndex))
            {
                int w = page.GetPageWidth(), h = page.GetPageHeight();
                byte[] px = page.GetImage(RenderFlags.RenderAnnotations);
                // PDFium leaves the page transparent where nothing is drawn: compose B, G, R over white.
                for (int i = 0; i < px.Length; i += 4)
                {
                    int a = px[i + 3];
                    px[i] = (byte)((px[i] * a + 255 * (255 - a)) / 255);
                    px[i + 1] = (byte)((px[i + 1] * a + 255 * (255 - a)) / 255);
                    px[i + 2] = (byte)((px[i + 2] * a + 255 * (255 - a)) / 255);
                    px[i + 3] = 255;
                }
                var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                // 32-bit rows have no padding, so the BGRA bytes copy in one go.
                Marshal.Copy(px, 0, data.Scan0, px.Length);
                bmp.UnlockBits(data);
                return bmp;
            }
        }

        // Prints the pages through PrintDocument with the settings' printer (copies go to the printer driver).
        // Pages stop at PageCount, at PrinterSettings.MaximumPage and at ToPage when a handler set it.
        public void Print(PDFPrintSettings settings)
        {
            var doc = new PrintDocument();
            doc.PrinterSettings = settings.PrinterSettings;
            // Each page's settings are cloned from DefaultPageSettings; Mono's keeps a PrinterSettings of its own
            // (.NET Framework's already holds these), so MaximumPage and ToPage are read from the caller's.
            doc.DefaultPageSettings.PrinterSettings = settings.PrinterSettings;
            // new PaperSize() is 0 × 0: that keeps the printer's paper.
            if (settings.PaperSize != null && settings.PaperSize.Width > 0 && settings.PaperSize.Height > 0)
                doc.DefaultPageSettings.PaperSize = settings.PaperSize;
            int pageIndex = 0;
            doc.PrintPage += (s, e) =>
            {
                if (BeforePrintPage != null) BeforePrintPage(this, e);
                using (Bitmap img = GetPageImage(pageIndex, PrintDpi))
                    DrawPage(e, img, settings.PageScaling);
                pageIndex++;
                PrinterSettings ps = e.PageSettings.PrinterSettings;
                int last = Math.Min(PageCount, ps.MaximumPage);
                if (ps.ToPage > 0) last = Math.Min(last, ps.ToPage);
                e.HasMorePages = pageIndex < last;
            };
            doc.Print();
        }

        static void DrawPage(PrintPageEventArgs e, Bitmap img, PageScaling scaling)
        {
            // Page size in 1/100 inch, the unit of the print Graphics.
            float w = img.Width * 100f / PrintDpi, h = img.Height * 100f / PrintDpi;
            RectangleF area = e.MarginBounds;
            if (scaling == PageScaling.Center)
                area = e.PageBounds;
            else
            {
                float fit = Math.Min(area.Width / w, area.Height / h);
                if (scaling == PageScaling.FitToPrinterMargins || fit < 1)
                {
                    w *= fit;
                    h *= fit;
                }
            }
            // The Graphics origin is the printable area's corner, HardMargin inside the paper's.
            float x = area.X + (area.Width - w) / 2 - e.PageSettings.HardMarginX;
            float y = area.Y + (area.Height - h) / 2 - e.PageSettings.HardMarginY;
            e.Graphics.DrawImage(img, x, y, w, h);
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
