/*
 * Handles the whiteboard's pointer, drag-and-drop and editing events for part of the control. A
 * dropped file is routed by extension: slide shows open externally, Word files go through
 * WordToPdf, PDFs are rendered by PdfToPng into one tall PNG, and the resulting image path goes
 * to setP. Dragging works the same way for the picture, the note canvas and GridPNG. On mouse down
 * the element captures the mouse and stores its position minus the pointer position in p. Each
 * move then adds the pointer position back, so the grab point stays under the cursor. Stroke
 * editing shares sksel, the current selection: cut, copy, paste, drag-rotate and the click-counted
 * rotate/flip all act on it.
 */
#define TRACE

using Microsoft.Office.Interop.Word;
using O2S.Components.PDFRender4NET;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using D = System.Drawing;
using W = System.Windows;
using DI = System.Drawing.Imaging;
using Microsoft.Win32;
using System.Windows.Ink;
using System.IO.Compression;

namespace peltaza
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        #region  引用变量

        /// <summary>
        /// Copies the bitmap, encodes the copy as PNG into a memory stream and decodes it as a WPF
        /// BitmapImage. OnLoad makes EndInit read the whole stream at once, so the image stays
        /// usable after the using block disposes the stream.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Bitmap2BitmapImage(D.Bitmap source)
        {
            D.Bitmap bt = new D.Bitmap(source);
            System.Windows.Media.Imaging.BitmapImage BitmapImageTemp = new System.Windows.Media.Imaging.BitmapImage();


            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                bt.Save(ms, DI.ImageFormat.Png);
                bt.Dispose();
                BitmapImageTemp.BeginInit();
                BitmapImageTemp.StreamSource = ms;
                BitmapImageTemp.CacheOption = BitmapCacheOption.OnLoad;
                BitmapImageTemp.EndInit();
            }
            return BitmapImageTemp;
        }

        #endregion

        #region  移动图片
        /// <summary>
        /// Pads the integer part of v with five zeros and keeps the last n characters. For example,
        /// v=42, n=3 gives "0000042" and returns "042", and v=1234567, n=3 returns "567". If n is
        /// longer than the padded string (v=5, n=7 against "000005"), Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string I0(double v, int n)
        {
            string a = ("00000" + ((int)v).ToString());
            return a.Substring(a.Length - n, n);
        }
        #endregion

        #region  移动图片

        private void image2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            D.Color PColor = Img1.GetPixel(1, 1);

            // Capture keeps MouseMove arriving here even when the pointer leaves the image during
            // a fast drag.
            MouseC(sender, e);
            e.Handled = true;
            // Stores margin minus pointer position. With Margin.Left 100 and pointer X 130, p.X is
            // -30.
            p.X = image2.Margin.Left - e.GetPosition(inkCanvas).X;
            p.Y = image2.Margin.Top - e.GetPosition(inkCanvas).Y;
        }

        private void image2_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Adds the stored offset back to the pointer. Continuing the example, pointer X
                // 180 gives Left 150, so the image moves 50 with the cursor. Right and Bottom are
                // zeroed so only Left/Top place it.
                this.image2.Margin = new Thickness()
                {
                    Left = p.X + e.GetPosition(inkCanvas).X,
                    Top = p.Y + e.GetPosition(inkCanvas).Y,
                    Right = 0,
                    Bottom = 0
                };
                // bb is given the same margin so it moves together with the image.
                bb.Margin = image2.Margin;
            }
        }

        private void image2_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MouseC(sender, e);
            e.Handled = true;
        }

        private void image2_LostFocus(object sender, RoutedEventArgs e)
        {
            b2b(2);
        }
        #endregion

        #region  全局鼠标事件
        private void e_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking the event handled stops it from bubbling to ancestor elements.
            e.Handled = true;

        }
        #endregion

        #region  拖放事件
        private void ca00_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Resets both counters before any new content is loaded.
                captrN = 0;
                captri = 0;
                // Only the first file of a multi-file drop is used, and its whole path is
                // lowercased before it is passed on.
                String path = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();

                path = path.ToLower();
                string extension = System.IO.Path.GetExtension(path).ToLower();
                // Slide shows are handed to the shell's default program and never reach the board.
                if (extension == ".ppt" | extension == ".pptx")
                {
                    Process.Start(path);
                    return;
                }
                else if (extension == ".doc" | extension == ".docx" | extension == ".pdf")
                {

                }
                else
                {
                    // Any other extension (pictures, for example) is passed straight to setP.
                    setP(path);
                    return;
                }




                DoEvents();
                if (".doc".Equals(extension) | ".docx".Equals(extension) | ".ppt".Equals(extension) | ".pptx".Equals(extension))
                {
                    // Conversion runs only when both interop assemblies sit in sPath. Otherwise
                    // the extension stays a Word one and the original path goes to setP.
                    if (System.IO.File.Exists(sPath + "microsoft.office.core.dll"))
                        if (System.IO.File.Exists(sPath + "Microsoft.Office.Interop.Word.dll"))
                        {
                            // The conversion always writes to the same file in sPath, overwriting
                            // the previous result, and the path is then treated as a PDF. A failed
                            // conversion ends the drop, so no earlier Word转.pdf is shown.
                            if (!WordToPdf(path, sPath + "Word转.pdf"))
                            {
                                MessageBox.Show("Word文件转换失败。");
                                return;
                            }
                            path = sPath + "Word转.pdf";
                            extension = ".pdf";
                        }
                }
                if (".pdf".Equals(extension))
                {
                    cgn.SelectedIndex = 0;
                    if (System.IO.File.Exists(sPath + "O2S.Components.PDFRender4NET.dll"))
                    {
                        // Refuses the drop once the clock passes a fixed year, before any
                        // rendering starts.
                        if (DateTime.Now.Year > 2026)
                        {
                            MessageBox.Show("文件已经过期，请下载最新从 http://www.peltaza.example/");
                            return;
                        }

                            // On success the ref argument now holds the path of the generated PNG.
                            if (!PdfToPng(ref path))
                            {
                                ev1.Invoke(1, "");
                                return;
                            }
                           
                    }
                    else
                    {
                        MessageBox.Show("文件缺少O2S.Components.PDFRender4NET.dll，请下载。");
                        return;
                    }
                }
                setP(path);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        #endregion

        #region 转换

        /// <summary>
        /// Starts a Word instance, opens sourcePath with default options and exports it as a
        /// print-optimized PDF of the whole document with bookmarks from Word headings. Then it
        /// closes the document and quits Word, in finally when a step threw. Any exception from
        /// opening, exporting, closing or quitting makes it return false.
        /// </summary>
        public bool WordToPdf(object sourcePath, String targetPath)
        {
            bool result;
            WdExportFormat exportFormat = WdExportFormat.wdExportFormatPDF;
            object missingValue = Type.Missing;
            Microsoft.Office.Interop.Word.Application appWord = null;
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
                appWord = new Microsoft.Office.Interop.Word.Application();
                wordDocument = appWord.Documents.Open(
                    ref sourcePath, ref missingValue, ref missingValue,
                    ref missingValue, ref missingValue, ref missingValue,
                    ref missingValue, ref missingValue, ref missingValue,
                    ref missingValue, ref missingValue, ref missingValue,
                    ref missingValue, ref missingValue, ref missingValue,
                    ref missingValue);
                if (wordDocument != null)
                    wordDocument.ExportAsFixedFormat(
                        targetPath, exportFormat, false,
                        WdExportOptimizeFor.wdExportOptimizeForPrint,
                        WdExportRange.wdExportAllDocument, 0, 0,
                        WdExportItem.wdExportDocumentContent, true,
                        true, WdExportCreateBookmarks.wdExportCreateWordBookmarks,
                        true, false, true, ref missingValue);
                // Set before Close and Quit, but a throw from either still lands in the catch and
                // returns false.
                result = true;
                if (wordDocument != null)
                {
                    wordDocument.Close(ref missingValue, ref missingValue, ref missingValue);
                    wordDocument = null;
                }
                if (appWord != null)
                {
                    appWord.Quit(ref missingValue, ref missingValue, ref missingValue);
                    appWord = null;
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                // After a throw the document is still open and Word still runs: close and quit here.
                if (wordDocument != null)
                    try { wordDocument.Close(ref missingValue, ref missingValue, ref missingValue); } catch { }
                if (appWord != null)
                    try { appWord.Quit(ref missingValue, ref missingValue, ref missingValue); } catch { }
            }
            return result;
        }

        #region PDF转换到图片

        /// <summary>
        /// Renders every page of the PDF at nm into one tall bitmap, saves it as pdf.Png in sPath,
        /// shows it through setP and replaces nm with that PNG path.
        /// </summary>
        private bool PdfToPng(ref string nm)
        {
            string resolution = "105";
            D.Bitmap sheet;


            D.Graphics g;
            int pdfHeight, pdfWidth;
            PDFFile pdfFile = PDFFile.Open(nm);
            try
            {
                // The second argument is 105 × 2.542 ≈ 266.9, used for every page.
                D.Bitmap pdfPageImage = pdfFile.GetPageImage(0, Convert.ToSingle(resolution) * 2.542F);
                //取得图片宽，高
                pdfWidth = pdfPageImage.Width;
                // The whole canvas is sized from the first page. Each page gets a slot of pdfHeight +
                // 2 pixels, so a 1000-pixel-high page in a 3-page file makes a 3006-pixel image.
                pdfHeight = pdfPageImage.Height;
                //生成一个高度为(pdfHeight+2)*PDF文件总页数，宽度为pdfWidth的图片
                sheet = new D.Bitmap(pdfWidth, (pdfHeight + 2) * pdfFile.PageCount);
                //通过图片生成绘图对像
                g = D.Graphics.FromImage(sheet);

                D.Pen pen = new D.Pen(D.Brushes.Gray, 2);
                //循环读取PDF中的每页图片，并绘制到创建的图片中
                for (int i = 1; i <= pdfFile.PageCount; i++)
                {
                    if (i != 1)
                    {
                        // For page 2 of that example, the gray 2-pixel separator is drawn at y = 1002
                        // − 2 = 1000, inset 5 pixels from each side, and the page image starts at y =
                        // 1002.
                        pdfPageImage = pdfFile.GetPageImage(i - 1, Convert.ToSingle(resolution) * 2.542F);
                        g.DrawLine(pen, new D.PointF(5, (pdfHeight + 2) * (i - 1) - 2),
                            new D.PointF(pdfWidth - 5, (pdfHeight + 2) * (i - 1) - 2));
                    }

                    g.DrawImage(pdfPageImage, 0, (pdfHeight + 2) * (i - 1), pdfPageImage.Width, pdfPageImage.Height);
                    // Each page bitmap is disposed right after drawing, so only one rendered page is
                    // held at a time.
                    pdfPageImage.Dispose();
                }
                //生成文件
                nm = sPath + "pdf.Png";
                sheet.Save(nm, DI.ImageFormat.Png);
                g.Dispose();
                pen.Dispose();
                sheet.Dispose();

         


                setP(nm);
            }
            finally
            {
                // Also when a page fails to render, the PDF file is let go.
                pdfFile.Dispose();
            }
            return true;
        }
        #endregion

#endregion
        #region PPT浏览
        private void buttonSy_Click(object sender, RoutedEventArgs e)
        {
            // In ppt mode, paging is delegated through ev1 with code 7 and "n" instead of
            // scrolling.
            if (ppt) { ev1.Invoke(7, "n"); return; }
            else
            {
                scr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                // Eases the scroll over 50 steps of about 20 ms each. The step (1 − cos(iπ/25))·(H
                // − 30)/100 is zero at both ends and largest in the middle. The cosines over one
                // full turn sum to zero, so the total is 50·(H − 30)/100 = (H − 30)/2. For a
                // scr.Height of 630 that is 300 pixels further down.
                for (int i = 1; i < 51; i++)
                {
                    var v = DateTime.Now.AddMilliseconds(20);
                    scr.ScrollToVerticalOffset(scr.VerticalOffset +
                        (1 - Math.Cos(i * 3.14159 / 25)) * (scr.Height - 30) / 100);
                    DoEvents();
                    while (DateTime.Now < v) DoEvents();
                }
                scr_Height();
            }
        }

        private void buttonXy_Click(object sender, RoutedEventArgs e)
        {
            if (ppt) { ev1.Invoke(7, "pr"); return; }
            else
            {
                scr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                // Mirror of the downward scroll: 100 steps of about 10 ms using (1 −
                // cos(iπ/50))·(H − 30)/200, which also totals (H − 30)/2, but subtracted, so the
                // view moves up.
                for (int i = 1; i < 101; i++)
                {
                    var v = DateTime.Now.AddMilliseconds(10);
                    DoEvents();
                    scr.ScrollToVerticalOffset(scr.VerticalOffset -
                        (1 - Math.Cos(i * 3.14159 / 50)) * (scr.Height - 30) / 200);
                    DoEvents();
                    while (DateTime.Now < v) DoEvents();
                }
                scr_Height();
            }
        }

        private void bsv_Click(object sender, RoutedEventArgs e)
        {
            buttC(sender, 1);
            // Derives the notes path by replacing the last three characters of Fpic with "txt", so
            // "page.png" becomes "page.txt". The existing file is overwritten.
            StreamWriter sw = new StreamWriter(Fpic.Substring(0, Fpic.Length - 3) +"txt"
                    , false);
            sw.Write(tdh.Text);
            sw.Close();
            // tdh0 keeps the text as last saved.
            tdh0 = tdh.Text;
            buttC(sender, 2);
        }

        #endregion
        #region   私有
        private void Cdh_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed | e.RightButton == MouseButtonState.Pressed)
            {
                // The note canvas moves only when the pointer is above tdh's top edge. Drags that
                // start inside the text box area leave it in place.
                if (e.GetPosition(sender as Canvas).Y > Canvas.GetTop(tdh)) return;
                Canvas.SetLeft(sender as Canvas, this.p.X + e.GetPosition(ca00).X);
                Canvas.SetTop(sender as Canvas, this.p.Y + e.GetPosition(ca00).Y);
            }
        }

        private void Cdh_MouseDownUP(object sender, MouseButtonEventArgs e)
        {
            // Up events only release capture. Down events with the left or right button capture
            // and record the offset used by Cdh_MouseMove.
            if (e.RoutedEvent.Name == "MouseUp")
            {
                MouseC(sender, e);
            }
            else
                if (e.ChangedButton == MouseButton.Left | e.ChangedButton == MouseButton.Right)
            {
                MouseC(sender, e);
                this.p.X = Canvas.GetLeft((UIElement)sender) - e.GetPosition(ca00).X;
                this.p.Y = Canvas.GetTop((UIElement)sender) - e.GetPosition(ca00).Y;
            }
        }


        private void GridPNG_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left | e.ChangedButton == MouseButton.Right)
            {
                MouseC(sender, e);
                this.p.X = Canvas.GetLeft(GridPNG) - e.GetPosition(ca00).X;
                this.p.Y = Canvas.GetTop(GridPNG) - e.GetPosition(ca00).Y;
            }
        }

        private void GridPNG_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed | e.RightButton == MouseButtonState.Pressed)
            {
                // The mode value 4 is neither 0 nor 1, so this only asks whether the grid still
                // holds capture and ignores moves that arrive without it.
                if (!MouseC(sender, 4)) return;
                if (cgc.IsFocused) return;
                if (e.GetPosition(GridPNG).X < 90) return;//滑块处


                Canvas.SetLeft(GridPNG, this.p.X + e.GetPosition(ca00).X);
                Canvas.SetTop(GridPNG, this.p.Y + e.GetPosition(ca00).Y);


                // Clamps the grid so its left edge stays in [0, Width − 200] and its top in [0,
                // Height − 100]. The upper limit is applied after the lower one, so it decides
                // when the control is narrower than 200.
                if (Canvas.GetLeft(GridPNG) < 0) Canvas.SetLeft(GridPNG, 0);
                if (Canvas.GetLeft(GridPNG) > this.Width - 200) Canvas.SetLeft(GridPNG, this.Width - 200);
                if (Canvas.GetTop(GridPNG) < 0) Canvas.SetTop(GridPNG, 0);
                if (Canvas.GetTop(GridPNG) > this.Height - 100) Canvas.SetTop(GridPNG, this.Height - 100);




            }
        }

        private void GridPNG_MouseUp(object sender, MouseButtonEventArgs e)
        {

            MouseC(sender, e);
        }

        /// <summary>
        /// Chooses the capture action from the routed event's name. Any other event leaves capture
        /// unchanged.
        /// </summary>
        private void MouseC(object sender, MouseButtonEventArgs e)
        {
            if (e.RoutedEvent.Name == "MouseDown")
            {
                (sender as UIElement).CaptureMouse();
            }
            if (e.RoutedEvent.Name == "MouseUp")
            {
                (sender as UIElement).ReleaseMouseCapture();
            }
        }
        /// <summary>
        /// Mode 1 captures, mode 0 releases and any other value changes nothing. The return value
        /// is whether the element holds capture afterwards.
        /// </summary>
        private bool MouseC(object sender, int mode)
        {
            if (mode == 1)
            {
                (sender as UIElement).CaptureMouse();
            }
            if (mode == 0)
            {
                (sender as UIElement).ReleaseMouseCapture();
            }
            return (sender as UIElement).IsMouseCaptured;
        }

        private void buttonC_Click(object sender, RoutedEventArgs e)
        {
            if (sksel == null) return;
            buttC(sender, 1);

            // The selection corner is read before cutting, because CutSelection removes the
            // strokes that define the bounds.
            pcopy = sksel.GetBounds().TopLeft;
            if (sender == buttonCUT)
            {
                inkCanvas.CutSelection();
            }
            else
            {
                inkCanvas.CopySelection();
                // A copy is offset by 10 pixels right and down so pasting it does not cover the
                // original exactly.
                pcopy.X += 10;
                pcopy.Y += 10;
            }

            buttC(sender, 2);
        }

        private void buttonPa_Click(object sender, RoutedEventArgs e)
        {
            buttC(sender, 1);
            // X is fixed at 20. Y is chosen between bd.Margin.Top and a point 200 pixels above the
            // bottom of the visible area, depending on which side of that limit bd lies.
            Point pastePoint = new Point(20, iif(bd.Margin.Top < scr.VerticalOffset + this.Height - 200
                , bd.Margin.Top, scr.VerticalOffset + this.Height - 200));
            // In ppt mode the paste goes to the recorded copy position. Otherwise it happens only
            // for buttonPa.
            if (ppt)
                inkCanvas.Paste(pcopy);//复制位置
            else
                if (sender == buttonPa)
                inkCanvas.Paste(pastePoint);
            buttC(sender, 2);
        }

        private void buttonHX_Click(object sender, RoutedEventArgs e)
        {
            cgn.SelectedIndex = gaoji;
            DoEvents();
            ccp.Visibility = Visibility.Hidden;
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
        }

        private void inkCanvas_SelectionChanging(object sender, InkCanvasSelectionChangingEventArgs e)
        {
            // Both fields end up referring to the same stroke collection, the selection as it will
            // be after the change.
            sksel = e.GetSelectedStrokes();//变更后的笔芯集合
            szyds = sksel;
        }



        private void btj_MouseMove(object sender, MouseEventArgs e)
        {
            if (sksel == null) return;
            if (sksel.Count == 0) return;
            Rect r3 = sksel.GetBounds();



            // Ignores pointer positions within 10 pixels of the button's center. Beyond that, the
            // angle is dx·|dx|/200, so dx = 40 rotates 8° and dx = −40 rotates −8°. The angle
            // grows quadratically with distance, and rotations accumulate over successive move
            // events.
            if (Math.Abs(e.GetPosition(btj).X - btj.Width / 2) < 10) return;
            Matrix matr = new Matrix();
            matr.RotateAt((e.GetPosition(btj).X - btj.Width / 2) * Math.Abs(e.GetPosition(btj).X - btj.Width / 2) / 200,
                    r3.Left + r3.Width / 2, (r3.Top + r3.Height / 2));
            // Rotation is about the center of the selection's bounds, measured fresh on each move.
            sksel.Transform(matr, false);
        }

        private void btj_Click(object sender, RoutedEventArgs e)
        {
            // Counts clicks, and each click starts its own 400 ms timer. The first timer to tick
            // acts on the count reached by then and resets it to 0, so the later timers find 0 and
            // do nothing. Counts above 3 are likewise ignored.
            sji += 1;
            if (sksel == null) return;
            if (sksel.Count == 0) return;
            Rect r3 = sksel.GetBounds();

            var dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);
            // r3 is the selection bounds captured at the click that created this timer.
            dispatcherTimer.Tick += delegate (object sender1, EventArgs e1)
            {
                if (sji == 1)
                {

                    Matrix matr = new Matrix();
                    matr.RotateAt(90,
                            r3.Left + r3.Width / 2, (r3.Top + r3.Height / 2));
                    sksel.Transform(matr, false);
                }
                else
                    if (sji == 3)
                {
                    Matrix matr = new Matrix();
                    // Vertical flip maps y to 2·Top + Height − y, which swaps the top and bottom
                    // edges so the bounds stay where they were. With Top 100 and Height 50, y =
                    // 100 becomes 150.
                    matr.M22 = -1;
                    matr.OffsetY = r3.Top * 2 + r3.Height;
                    sksel.Transform(matr, false);
                }
                if (sji == 2)
                {
                    Matrix matr = new Matrix();
                    // Horizontal flip is the same on x. With Left 20 and Width 60, x = 20 maps to
                    // 80 and x = 80 to 20.
                    matr.M11 = -1;
                    matr.OffsetX = r3.Left * 2 + r3.Width;
                    sksel.Transform(matr, false);
                    r3 = sksel.GetBounds();
                }
                // Disabling the timer makes each click trigger at most one transform.
                dispatcherTimer.IsEnabled = false;

                sji = 0;
            };
            dispatcherTimer.IsEnabled = true;


        }

        /// <summary>
        /// Reads InkCanvas's non-public InkPresenter property through reflection.
        /// </summary>
        public static InkPresenter GetInkPresenter(InkCanvas inkCanvas)
        {
            PropertyInfo pi = typeof(InkCanvas).GetProperty("InkPresenter",
                BindingFlags.Instance | BindingFlags.NonPublic);
            return (InkPresenter)pi.GetValue(inkCanvas, null);
        }

        /// <summary>
        /// Copies only X and Y into a new StylusPoint, so pressure keeps the type's default.
        /// </summary>
        private System.Windows.Input.StylusPoint p2p(Point p1)
        {
            return new System.Windows.Input.StylusPoint()
            {
                X = p1.X,
                Y = p1.Y
            };
        }
        /// <summary>
        /// Reverse conversion, which drops the stylus point's pressure.
        /// </summary>
        private Point p2p(StylusPoint p1)
        {
            return new Point()
            {
                X = p1.X,
                Y = p1.Y
            };
        }
        #endregion
    }
}
