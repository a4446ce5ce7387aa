// Stand-in for O2S.Components.PDFRender4NET.Printing (the closed renderer's print settings), used by PDFFile.Print.
using System.Drawing.Printing;

namespace O2S.Components.PDFRender4NET.Printing
{
    // How a page is placed on the paper; pdfprint.cs casts small numbers to it.
    public enum PageScaling
    {
        Center = 0,                 // actual size, centred on the paper
        FitToPrinterMargins = 1,    // enlarged or shrunk to fill the margins
        ShrinkToPrinterMargins = 2  // shrunk to the margins only when larger, centred there
    }

    public class PDFPrintSettings
    {
        public PDFPrintSettings(PrinterSettings printerSettings)
        {
            PrinterSettings = printerSettings;
        }

        public PrinterSettings PrinterSettings { get; private set; }
        public PaperSize PaperSize { get; set; }
        public PageScaling PageScaling { get; set; }
    }
}
