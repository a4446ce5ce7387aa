/*
 * Lets files be dropped onto a list and prints them as PDFs, either all at once with the print
 * button or one at a time when an item is selected. Both paths build the same PDFPrintSettings
 * from three text boxes: textF for copies, textY for a page limit and textB for a scaling mode,
 * where "0" in textY or textB keeps the default. A file that does not open as a PDF, text in
 * the boxes that is not a number, and exceptions thrown by Print are caught and ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using O2S.Components.PDFRender4NET.Printing;//添加打印PDF文件
using System.Drawing.Printing;
using O2S.Components.PDFRender4NET;

namespace peltaza
{
    /// <summary>
    /// 拖动PDF文件到列表并打印
    /// </summary>
    public partial class PdfPrint : Window
    {
        public PdfPrint()
        {
            InitializeComponent();
        }

        //拖动文件 本拖动文件
        private void listBox_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            string sMessageBoxText = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            // Every dropped path is added in drop order; duplicates are kept and nothing checks
            // that a file is a PDF.
            Array arr = (Array)e.Data.GetData(DataFormats.FileDrop);
            for (var i = 0; i < arr.Length; i++)
            {
                listB.Items.Add(arr.GetValue(i));
            }
        }

        /// <summary>
        /// Prints every listed file on the default printer with one shared settings object.
        /// </summary>
        private void butP_Click(object sender, RoutedEventArgs e)
        {
            //文印管理者
            PrinterSettings p = new PrinterSettings();
            PaperSize paper = new PaperSize();

            PDFPrintSettings settings = new PDFPrintSettings(p);
            settings.PaperSize = paper;
            settings.PageScaling = PageScaling.Center;
            // A nonzero textB is cast by number to a PageScaling value, while "0" keeps Center;
            // text in any of the three boxes that is not a number prints nothing, as when an item
            // is selected.
            try
            {
                if(textB.Text!="0")
                  settings.PageScaling = (PageScaling)(short)int.Parse(textB.Text);
                settings.PrinterSettings.Copies = (short)int.Parse(textF.Text);
                // A nonzero textY sets MaximumPage here and ToPage in PdfFile_BeforePrintPage.
                if (textY.Text != "0")
                    settings.PrinterSettings.MaximumPage = (short)int.Parse(textY.Text);
            }
            catch (Exception)
            {
                return;
            }
            for (var i = 0; i < listB.Items.Count; i++)
            {
                string fileName = listB.Items.GetItemAt(i).ToString();
                // A file that is missing or does not open as a PDF is skipped like one that fails
                // to print.
                PDFFile file;
                try
                {
                    file = PDFFile.Open(fileName);
                }
                catch (Exception)
                {
                    continue;
                }
                using (file)
                {
                    // The handler is attached for each file, and the using block disposes the file
                    // after printing.
                    file.BeforePrintPage += new System.EventHandler<System.Drawing.Printing.PrintPageEventArgs>(PdfFile_BeforePrintPage);
                    // A file that fails is skipped without notice and the loop moves on.
                    try
                    {
                        file.Print(settings);
                    }
                    catch (Exception)
                    {

                    }
                }

            }
        }
        private void PdfFile_BeforePrintPage(Object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            Console.WriteLine("Before printing page: " + e.ToString());
            // Runs for each printed page and applies the textY limit to ToPage again.
            if (textY.Text != "0")
            e.PageSettings.PrinterSettings.ToPage = (short)int.Parse(textY.Text);
        }

        private void g_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {

        }

        private void g_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the list 60 px narrower and 170 px shorter than the window; at the starting
            // 600×450 this gives 540×280, the size set in the XAML.
            listB.Width = Width-30-30;
            listB.Height = Height - 140-30;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the list also raises SelectionChanged with index −1, which that handler
            // ignores.
            listB.Items.Clear();

        }

        private void listB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listB.SelectedIndex == -1) return;
            // Selecting an item prints it at once with the current settings; here parse errors are
            // caught together with print errors, and a file that does not open prints nothing.
            string fileName = listB.Items[listB.SelectedIndex].ToString();
            PDFFile file;
            try
            {
                file = PDFFile.Open(fileName);
            }
            catch (Exception)
            {
                return;
            }
            using (file)
            {
                try
                {
                    //文印管理者
                    PrinterSettings p = new PrinterSettings();
                    PaperSize paper = new PaperSize();

                    PDFPrintSettings settings = new PDFPrintSettings(p);
                    settings.PaperSize = paper;
                    settings.PageScaling = PageScaling.Center;
                    if (textB.Text != "0")
                        settings.PageScaling = (PageScaling)(short)int.Parse(textB.Text);
                    settings.PrinterSettings.Copies = (short)int.Parse(textF.Text);
                    if (textY.Text != "0")
                        settings.PrinterSettings.MaximumPage = (short)int.Parse(textY.Text);
                    file.Print(settings);
                }
                catch (Exception)
                {

                }
            }

        }
    }
}
