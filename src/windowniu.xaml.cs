/*
 * Lets the user load a clipboard image into the left view, place four draggable dot handles over a
 * four-sided area, and resample that area into an upright bitmap that is shown in the right view
 * and can be copied to the clipboard. Handle positions are kept in the margins of their Image
 * elements, in unscaled canvas units. p5 copies them into two closed ink strokes that draw the
 * outline, and butzh_Click reads them as the corners. The field b holds the left zoom factor and
 * turns mouse movement into margin changes. Bitmaps cross between System.Drawing and WPF through
 * GDI handles or a BMP stream, and the buttons show "..." while their work runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Ink;

using System.IO;
using System.Runtime.InteropServices;

using System.Windows.Threading;
using System.Drawing.Imaging;
using System.Drawing;

using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace peltaza
{
    /// <summary>
    /// windowniu.xaml 的交互逻辑
    /// </summary>
    public partial class Window2 : Window
    {
        System.Drawing.Bitmap bmp1;
        System.Drawing.Bitmap bmp2;
        /// <summary>
        /// Slots 0 to 3 hold the corner handles in the order top-left, bottom-left, bottom-right,
        /// top-right, matching where butzt_Click places them. Slot 4 holds whichever handle is
        /// being dragged.
        /// </summary>
        Image[] im = new Image[5];
        /// <summary>
        /// Offset between the pointer and the dragged handle's scaled margin, in window pixels,
        /// taken at mouse down.
        /// </summary>
        Point p0;
        Stroke s0;
        Stroke s1;
        StylusPoint p1;
        public Window2()
        {
            InitializeComponent();
            im[0] = im0;

            im[1] = im1;
            im[2] = im2;
            im[3] = im3;

            for (int i = 0; i < 4; i++)
            {
                // Staggers the handles at (0,0), (30,10), (60,20) and (90,30) so they do not
                // overlap before an image is pasted.
                im[i].Margin = new System.Windows.Thickness(i * 30, i * 10, 0, 0);

                // Registered with handledEventsToo so the handles still receive button events that
                // the InkCanvas may already have marked handled.
                im[i].AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(im0_MouseDown), true);
                im[i].AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(im0_MouseUp), true);
            }

            p1 = new StylusPoint();
            StylusPointCollection ps = new StylusPointCollection();
            DrawingAttributes db11 = inkCanvas.DefaultDrawingAttributes.Clone();
            // Straight segments at constant width, so the outline runs exactly through the handle
            // centres.
            db11.FitToCurve = false;
            db11.IgnorePressure = true;
            ps.Add(p1);
            ps.Add(p1);
            ps.Add(p1);
            ps.Add(p1);
            // Five points, because p5 closes the outline by repeating the first corner as the
            // fifth point.
            ps.Add(p1);
            s0 = new Stroke(ps, db11);
            inkCanvas.Strokes.Add(s0);
            // s1 is cloned before s0's size and colour are changed, so both strokes share the same
            // points but keep separate styles.
            s1 = s0.Clone();
            inkCanvas.Strokes.Add(s1);
            s0.DrawingAttributes.Width = 4;
            s0.DrawingAttributes.Height = 4;
            s0.DrawingAttributes.Color = System.Windows.Media.Color.FromArgb(66, 0, 0, 0);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            g0.Width = this.Width;
            g0.Height = this.Height;
        }
        private void g1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves 10 units at each side and 100 above for the button, label and slider rows.
            sv1.Width = g1.ActualWidth - 20;
            sv1.Height = g1.ActualHeight - 110;
        }
        private void g2_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            sv2.Width = g2.ActualWidth - 20;
            sv2.Height = g2.ActualHeight - 110;
        }
        private void im0_MouseDown(object sender, MouseButtonEventArgs e)
        {
            im[4] = ((Image)sender);
            // Stores the pointer position minus the handle's on-screen offset (margin times zoom)
            // so a later move keeps the same grab point. For example, with b = 2, a margin of 50
            // and the pointer at 300, p0.X is 200.
            p0.X = e.GetPosition(this).X - im[4].Margin.Left * b;
            p0.Y = e.GetPosition(this).Y - im[4].Margin.Top * b;

            // Capture keeps move events coming to the handle when the pointer moves faster than
            // the 20-unit dot.
            im[4].CaptureMouse();
        }

        private void im0_MouseUp(object sender, MouseButtonEventArgs e)
        {
            im[4].ReleaseMouseCapture();
        }

        private void im0_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            // Dividing by b converts back to canvas units. Continuing the example, a pointer at
            // 320 gives a margin of (320 - 200) / 2 = 60.
            im[4].Margin = new System.Windows.Thickness(
                (e.GetPosition(this).X - p0.X) / b,
                (e.GetPosition(this).Y - p0.Y) / b,
                0, 0); ;

            p5();
        }
        void p5()
        {
            for (int i = 0; i < 5; i++)
            {
                // Adding 10 reaches the centre of a 20-unit dot, and i % 4 maps the fifth point
                // back to im[0].
                p1.X = im[i % 4].Margin.Left + 10;
                p1.Y = im[i % 4].Margin.Top + 10;
                s0.StylusPoints[i] = p1;
                s1.StylusPoints[i] = p1;
            }
        }
        public static System.Drawing.Bitmap Convert24to32(System.Drawing.Bitmap bmp24)
        {
            // Redraws the source into a new Format32bppRgb bitmap of the same size. The caller
            // owns the returned bitmap, and the input is left unchanged.
            System.Drawing.Bitmap bmp32 = new System.Drawing.Bitmap(bmp24.Width, bmp24.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            using (var gp = System.Drawing.Graphics.FromImage(bmp32))
            {
                gp.DrawImage(bmp24, new System.Drawing.Rectangle(0, 0, bmp24.Width, bmp24.Height));
            }
            return bmp32;
        }
        private void butzt_Click(object sender, RoutedEventArgs e)
        {
            buttC1(sender);
            try
            {

                // If the clipboard holds no image, bmp1 keeps its previous value. If there never
                // was one, Convert24to32 throws and the catch leaves the view as it was. The
                // bitmap it converts and the previous bmp1 are released.
                System.Drawing.Bitmap previousBitmap = bmp1;
                if (System.Windows.Clipboard.ContainsImage()) bmp1 = ToBitmap(System.Windows.Clipboard.GetImage());
                System.Drawing.Bitmap pastedBitmap = bmp1;
                bmp1 = Convert24to32(pastedBitmap);
                pastedBitmap.Dispose();
                if (previousBitmap != null) previousBitmap.Dispose();
                string[] c1 = System.Windows.Clipboard.GetDataObject().GetFormats();
                string c2 = c1.ToString() + "1";
                image1.Source = ToBitmapSource(bmp1);
                image1.Height = image1.Source.Height;
                image1.Width = image1.Source.Width;
                // Resets the handles to the image corners, pulled in by the dot size of 20 so that
                // each dot lies inside the picture.
                im[0].Margin = new System.Windows.Thickness(0, 0, 0, 0);
                im[1].Margin = new System.Windows.Thickness(0, bmp1.Height - 20, 0, 0);
                im[2].Margin = new System.Windows.Thickness(bmp1.Width - 20, bmp1.Height - 20, 0, 0);
                im[3].Margin = new System.Windows.Thickness(bmp1.Width - 20, 0, 0, 0);
                p5();
            }
            catch (Exception)
            {

            }
            buttC2(sender);
        }
        /// <summary>
        /// Linear interpolation: fraction = 0 gives from and fraction = 1 gives to, for example
        /// v3(10, 30, 0.25) = 15.
        /// </summary>
        double v3(double from, double to, double fraction)
        {
            return from + (to - from) * fraction;
        }
        private void butzh_Click(object sender, RoutedEventArgs e)
        {
            int outputHeight, outputWidth;
            int sourceX, sourceY;
            Point[] corners = new Point[5];
            // Nothing has been pasted yet, so there is nothing to convert.
            if (bmp1 == null) return;
            buttC1(sender);
            int sourceWidth = bmp1.Width;
            int sourceHeight = bmp1.Height;
            for (int i = 0; i < 4; i++)
            {
                // Corner points are the handle centres in canvas units, the same units the pixel
                // lookups below use.
                corners[i].X = im[i].Margin.Left + 10;
                corners[i].Y = im[i].Margin.Top + 10;
            }


            // outputHeight is the output row count, the longer of the left and right edge heights.
            // outputWidth is the column count, the longer of the top and bottom edge widths. A result
            // that is not positive, with the handles crossed, converts nothing and leaves the
            // right view as it was.
            outputHeight = (int)Math.Max(im[1].Margin.Top - im[0].Margin.Top, im[2].Margin.Top - im[3].Margin.Top);
            outputWidth = (int)Math.Max(im[3].Margin.Left - im[0].Margin.Left, im[2].Margin.Left - im[1].Margin.Left);
            if (outputHeight <= 0 || outputWidth <= 0)
            {
                buttC2(sender);
                return;
            }

            // The previous result is released once the new one exists: the right view and the
            // clipboard hold copies.
            System.Drawing.Bitmap previousResult = bmp2;
            bmp2 = new System.Drawing.Bitmap(outputWidth, outputHeight);
            if (previousResult != null) previousResult.Dispose();
            Graphics g = Graphics.FromImage(bmp2);
            // Fills bmp2 with the whole source scaled to fit, so output pixels whose sample falls
            // outside bmp1 keep that background.
            g.DrawImage(bmp1, 0, 0, outputWidth, outputHeight);
            g.Dispose();

            for (int row = 0; row < outputHeight; row++)
            {
                for (int column = 0; column < outputWidth; column++)
                {
                    double columnFraction = (double)column / outputWidth;

                    // Bilinear mapping: columnFraction moves along the top edge (corner 0 to 3) and the
                    // bottom edge (corner 1 to 2), then row / outputHeight moves between those two
                    // points, and the cast truncates to a whole pixel. For example, handle margins
                    // (0,0), (0,100), (200,100) and (200,0) give 200 columns and 100 rows, and
                    // output pixel (50, 25) samples source pixel (60, 35).
                    sourceX = (int)v3(v3(corners[0].X, corners[3].X, columnFraction), v3(corners[1].X, corners[2].X, columnFraction), (double)row / outputHeight);
                    sourceY = (int)v3(v3(corners[0].Y, corners[3].Y, columnFraction), v3(corners[1].Y, corners[2].Y, columnFraction), (double)row / outputHeight);
                    if (sourceX >= 0 && sourceY >= 0 && sourceX < sourceWidth && sourceY < sourceHeight) bmp2.SetPixel(column, row, bmp1.GetPixel(sourceX, sourceY));
                }
            }
            image2.Source = ToBitmapSource(bmp2);
            image2.Height = image2.Source.Height;
            image2.Width = image2.Source.Width;
            buttC2(sender);
        }
        /// <summary>
        /// Saves the caption in the button's own Tag, shows "...", and pumps messages for 200 ms so
        /// the new caption is drawn before the handler's work blocks the UI thread. buttC2 must
        /// follow to restore the caption. A second click that arrives during the pump finds "..."
        /// and keeps the saved caption.
        /// </summary>
        void buttC1(object sender)
        {
            if (!"...".Equals(((Button)sender).Content)) ((Button)sender).Tag = ((Button)sender).Content;
            ((Button)sender).Content = "...";
            sleepms(200);
        }
        void buttC2(object sender)
        {
            ((Button)sender).Content = ((Button)sender).Tag;
        }
        private void butfz_Click(object sender, RoutedEventArgs e)
        {
            // bmp2 is set only by butzh_Click, so before a conversion there is nothing to copy.
            if (bmp2 == null) return;
            buttC1(sender);
            System.Windows.Clipboard.SetImage(ToBitmapSource(bmp2));
            buttC2(sender);
        }
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
        public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bmp)
        {
            // GetHbitmap creates a GDI bitmap owned by this code. The finally block deletes it
            // whether or not the WPF copy succeeds.
            var handle = bmp.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    handle,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(handle);
            }
        }
        /// <summary>
        /// Zoom factor of the left view, used by the handle drag to turn window pixels into canvas
        /// units.
        /// </summary>
        double b;
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Maps the slider range 0 to 20 onto 1/3 to 3, with the default of 10 giving 1.
                b = Math.Pow(3, slider.Value / 10 - 1);
                this.inkCanvas.LayoutTransform = new ScaleTransform(b, b);
            }
            catch (Exception)
            {


            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState != WindowState.Minimized)
            {
                // Lets pending layout and state work finish before the size is forced to the work
                // area.
                Window2.DoEvents();
                this.Height = SystemParameters.WorkArea.Height;
                this.Width = SystemParameters.WorkArea.Width;

                // Called directly so the layout grid picks up the new size. Its arguments are not
                // read.
                Window_SizeChanged(null, null);
            }
        }

        private void slider2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                double rightZoom = Math.Pow(3, slider2.Value / 10 - 1);
                this.inkCanvas2.LayoutTransform = new ScaleTransform(rightZoom, rightZoom);
            }
            catch (Exception)
            {


            }
        }
        System.Drawing.Bitmap ToBitmap(BitmapSource source)
        {
            MemoryStream ms = new MemoryStream();
            BitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            encoder.Save(ms);
            // The stream is not disposed, because a Bitmap built from a stream needs that stream
            // for the bitmap's lifetime.
            return new System.Drawing.Bitmap(ms);

        }
        public static void sleepms(int ms)
        {
            // Waits by polling the clock while processing messages, so the UI keeps repainting
            // during the delay.
            DateTime time = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < time) DoEvents();//并且循环等待

        }
        //在C# 中实现VB DoEvents代码段
        public static void DoEvents()
        {
            // Pushes a nested frame that runs queued work until the Background-priority ExitFrames
            // callback ends it, so higher-priority work such as input and rendering is processed
            // first. The exception is swallowed so the call simply returns where a frame cannot be
            // pushed.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
            new DispatcherOperationCallback(ExitFrames), frame);
            try { Dispatcher.PushFrame(frame); }
            catch (InvalidOperationException) { }
        }
        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
