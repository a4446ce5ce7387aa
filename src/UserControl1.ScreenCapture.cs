/*
 * Captures the top-left part of the screen's work area as a background picture, scaled by a
 * percentage, and shows it in image1, then sets up the canvas with a white background. SetBitmap
 * stores a bitmap and file name for re-saving, shows GridPNG and turns off ink editing. sleepms
 * and DoEvents wait without freezing the interface by repeatedly running the dispatcher's pending
 * work. Sub1 changes the cgn selection and records the chosen index in gaoji.
 */
using System;
using System.Media;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using System.Security.Permissions;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Threading;
using System.Windows.Forms.Design;
using System.Windows.Interop;



namespace peltaza
{
    public partial class UserControl1 : UserControl
    {
        public delegate void Ev1(int i, string s);
        public delegate void Ev2(int id, StrokeCollection sc, SolidColorBrush c);
        public delegate void Ev22(int id, int ii, Stroke s);
        public delegate void Evgj(int i, int j);
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
        public void setPP(int b)
        {
            // Pumps the dispatcher for 500 ms so that pending rendering and input run before the
            // screen is copied.
            DateTime endTime1 = System.DateTime.Now.AddMilliseconds(500);
            while (System.DateTime.Now < endTime1) DoEvents();
            // The rectangle always starts at the screen origin. Width and height are cast to int
            // before the integer multiply and divide, so a 1920x1040 work area with b = 50 gives
            // 960x520.
            System.Drawing.Rectangle captureRect = System.Drawing.Rectangle.FromLTRB(0, 0,
               (int)System.Windows.SystemParameters.WorkArea.Width*b/100, (int)System.Windows.SystemParameters.WorkArea.Height*b/100);
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(captureRect.Width, captureRect.Height,
         System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img))
            {
                g.CopyFromScreen(captureRect.X, captureRect.Y, 0, 0, captureRect.Size,
                    System.Drawing.CopyPixelOperation.SourceCopy);
            }
            System.Windows.Media.Imaging.BitmapSource screenSource;
            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                // If this conversion throws, the source becomes null and image1 shows no picture.
                hBitmap = img.GetHbitmap();
                screenSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero, Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                screenSource = null;
            }
            // The source holds its own copy, so the GDI bitmap handle is released.
            if (hBitmap != IntPtr.Zero) DeleteObject(hBitmap);
             
            bitmapImage = Bitmap2BitmapImage(img);
            img.Dispose();
            
            image1.Source =screenSource;
            // image1 is sized to the full work area whatever b is.
            image1.Height = (int)System.Windows.SystemParameters.WorkArea.Height;
            image1.Width = (int)System.Windows.SystemParameters.WorkArea.Width;

            System.Windows.Media.Color c = new System.Windows.Media.Color();

            SetColourSlot(4, 1);

            c.R = 255;
            c.G = 255;
            c.B = 255;
            c.A = 255;
            inkCanvas.Background = new System.Windows.Media.SolidColorBrush(c);

            // Pumps briefly so the new background and image are drawn before returning.
            endTime1 = System.DateTime.Now.AddMilliseconds(10);
            while (System.DateTime.Now < endTime1) DoEvents();
        }
        public void SetBitmap(System.Drawing.Bitmap bitmap,string path) {
            buttonSvPNG.ToolTip = "重新保存，到 " + path; 
            if (Img1 != null) Img1.Dispose();
            Img1 = bitmap;
            // The one-step backup that 撤销 and 恢复 need before the first edit.
            if (Img02 != null) Img02.Dispose();
            Img02 = (System.Drawing.Bitmap)bitmap.Clone();
            pngnm = path;
            GridPNG.Visibility = Visibility.Visible;
            // Ink editing stays off until other code sets a different mode.
            inkCanvas.EditingMode = InkCanvasEditingMode.None;
        }


        [System.Security.Permissions.SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void sleepms(int ms)
        {
            // Busy-waits while pumping. A ms value of zero or less returns at once without
            // pumping.
            DateTime endTime1 = System.DateTime.Now.AddMilliseconds(ms);
            while (System.DateTime.Now < endTime1) DoEvents();
        }
        public static void DoEvents()
        {
            // DoEvents()  替代方法
            DispatcherFrame frame = new DispatcherFrame();
            // The callback runs at Background priority, below input and rendering, so the nested
            // frame ends only after that higher-priority work has been processed.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                                                  new DispatcherOperationCallback(ExitFrames), frame);
            // An InvalidOperationException from PushFrame is ignored, so a wait loop keeps
            // spinning without pumping.
            try { Dispatcher.PushFrame(frame); }
            catch (InvalidOperationException) { }
        }
        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
        public void Sub1(int i)
        {
         
            // Nothing changes when i is already selected. Otherwise gaoji is set before the
            // selection changes.
            if (cgn.SelectedIndex != i)
            {
                gaoji = i;
                cgn.SelectedIndex = i;
            }

        }
        public void Sub0(int i) { }
    }
}
