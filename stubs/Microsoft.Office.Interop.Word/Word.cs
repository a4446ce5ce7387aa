// Stand-in for the Microsoft Word automation assembly (Microsoft.Office.Interop.Word), with only the members
// peltaza calls. Word itself is not here: this is a plain converter. Open reads only a .docx, and
// ExportAsFixedFormat draws its paragraphs as lines of text on A4 pages (no styles, pictures or tables) and saves
// them as a PDF through Docnet.Core (PDFium).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Docnet.Core;
using Docnet.Core.Editors;
using O2S.Components.PDFRender4NET;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks = 2 }

    public interface _Application
    {
        Documents Documents { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        readonly DocumentList documents = new DocumentList();

        public Documents Documents => documents;

        // Closes the documents that are still open.
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (DocxDocument doc in documents)
                doc.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public interface Documents
    {
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
    }

    public interface _Document
    {
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Document : _Document
    {
    }

    class DocumentList : List<DocxDocument>, Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            if (!File.Exists(path) || !".docx".Equals(Path.GetExtension(path), StringComparison.OrdinalIgnoreCase))
                throw new COMException("The Word stand-in opens only an existing .docx file: " + path);
            var doc = new DocxDocument(path);
            Add(doc);
            return doc;
        }
    }

    // An open .docx: the file stays open, as Word keeps it, until Close.
    class DocxDocument : Document
    {
        // A4 in points (1/72 inch) with 2 cm margins, drawn at Scale pixels a point (144 dpi).
        const int PageWidth = 595, PageHeight = 842, Margin = 57, TextWidth = PageWidth - 2 * Margin, Scale = 2;

        readonly ZipArchive docx;

        public DocxDocument(string path)
        {
            docx = new ZipArchive(File.OpenRead(path));
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            XDocument xml;
            using (Stream s = docx.GetEntry("word/document.xml").Open())
                xml = XDocument.Load(s);
            List<string> paragraphs = xml.Descendants(w + "p")
                .Select(p => string.Concat(p.Descendants(w + "t").Select(t => t.Value))).ToList();

            var pages = new List<JpegImage>();
            int next = 0;
            // 12-point text: the font's pixels are points once the Graphics is scaled.
            using (var font = new Font("Microsoft YaHei", 12, GraphicsUnit.Pixel))
                do
                {
                    using (var bmp = new Bitmap(PageWidth * Scale, PageHeight * Scale))
                    using (var ms = new MemoryStream())
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            g.Clear(Color.White);
                            g.ScaleTransform(Scale, Scale);
                            // A long paragraph wraps; one taller than a page is cut at the page's foot.
                            float y = Margin;
                            for (; next < paragraphs.Count; next++)
                            {
                                string text = paragraphs[next];
                                float h = Math.Max(g.MeasureString(text, font, TextWidth).Height, font.GetHeight(g));
                                if (y + h > PageHeight - Margin && y > Margin) break;
                                g.DrawString(text, font, Brushes.Black,
                                    new RectangleF(Margin, y, TextWidth, PageHeight - Margin - y));
                                y += h;
                            }
                        }
                        bmp.Save(ms, ImageFormat.Jpeg);
                        pages.Add(new JpegImage { Bytes = ms.ToArray(), Width = PageWidth, Height = PageHeight });
                    }
                } while (next < paragraphs.Count);

            // PDFFile's static constructor loads the PDFium build that fits the process on Windows.
            RuntimeHelpers.RunClassConstructor(typeof(PDFFile).TypeHandle);
            File.WriteAllBytes(OutputFileName, DocLib.Instance.JpegToPdf(pages));
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            docx.Dispose();
        }
    }
}
