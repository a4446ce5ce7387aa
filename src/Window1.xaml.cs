/*
 * Turns a borderless, topmost, see-through window into a pen overlay, with a side toolbar (g2), a
 * small floating pen button (g22), a thin drag frame, and links to a running PowerPoint slide show
 * and a whiteboard window. Writing mode (xie) is switched by button_Click_1: a nearly transparent
 * but hit-testable background catches the pen, and a fully transparent one lets the mouse reach
 * the windows below. Slide steps come from the toolbar, right-click, keys or u1_ev1, and each one
 * may schedule setpp, which clears the ink when the slide index has changed and 清 is checked. The
 * mouse handlers share the p and tp2 fields, where 0 means no drag is under way.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.InteropServices;
using O2S.Components.PDFRender4NET;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using SlideShowView = Microsoft.Office.Interop.PowerPoint.SlideShowView;
using System.Windows.Input;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
 namespace peltaza
{
    public partial class Window1 : System.Windows.Window
    {
        /// <summary>
        /// Slide index last seen. setpp compares it with the live index to detect a page change.
        /// </summary>
        private int slIndex = 0;
        /// <summary>
        /// Seconds counter, advanced by the constructor's timer, shown on butt and reset by
        /// butt_Click.
        /// </summary>
        private int t = 0;
        /// <summary>
        /// Top used for the docked toolbar window in setp: half the work-area height.
        /// </summary>
        double tp = (int)(SystemParameters.WorkArea.Height / 2);
        /// <summary>
        /// Cursor Y at the last toolbar drag step. 0 means no drag.
        /// </summary>
        double tp2 = 0;
        /// <summary>
        /// setp returns at once when this is -9.
        /// </summary>
        double top0 = 0;
        public bool IsDebug;
        static System.Threading.Mutex mutex;
        /// <summary>
        /// Cursor position, relative to the window, where the corner grip was pressed. X == 0 means
        /// no grip drag.
        /// </summary>
        System.Windows.Point p = new System.Windows.Point();
        public MainWindow Wdr2;
        /// <summary>
        /// True once PlayPpt has attached to a show, false again when a slide call fails.
        /// Window_PreviewKeyDown turns keys into slide steps only while it is set.
        /// </summary>
        bool pptma = false;//ppt状态
        /// <summary>
        /// Writing mode. It is toggled only by button_Click_1.
        /// </summary>
        bool xie = false;
        bool resz = false;
        /// <summary>
        /// Set true by button1_Click just before it calls Close; false again if the exit is
        /// cancelled.
        /// </summary>
        public bool gb = false;
        public Window1()
        {
            InitializeComponent();
            Left = 0;
            Top = 0;
            Height = SystemParameters.WorkArea.Height;
            Width = SystemParameters.WorkArea.Width / 1;

            // xie starts false, so this toggle opens the overlay in writing mode.
            button_Click_1(null, null);
            u1.cn11.IsEnabled = false;
            u1.cn12.IsEnabled = false;
            u1.cn17.IsEnabled = false;
            u1.cn20.IsEnabled = false;
            u1.cn11.Foreground = Brushes.Gray;
            // This RGB brush replaces the Gray one assigned just above.
            u1.cn11.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(222, 222, 222));
            u1.cn12.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(222, 222, 222));
            u1.cn17.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(222, 222, 222));
            u1.cn20.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(222, 222, 222));
            buttp.Visibility = Visibility.Hidden;
            butl.Visibility = Visibility.Hidden;
            butr.Visibility = Visibility.Hidden;
            butb.Visibility = Visibility.Hidden;
            buts.Visibility = Visibility.Hidden;

            DispatcherTimer timer = new DispatcherTimer();
            // Ticks once a second for the whole life of the window.
            timer.Interval = new System.TimeSpan(0, 0, 0, 1); timer.IsEnabled = true;
            u1.pptma(false);
            timer.Tick += (object sender2, EventArgs e2) =>
            {
                t++; butt.Content = t;
            };
        }
        private void button_Click_1(object sender, RoutedEventArgs e)
        {
            xie = !xie;//书写状态变化
            System.Windows.Media.Color color = new System.Windows.Media.Color();
            u1.GetAngle(2, 1);//0度角位置
            u1.GetAngle(2, -1);//90度角位置
            u1.GetAngle(-2, -1);//180度角位置
            u1.GetAngle(-2, 1);//270度角位置
            // Alpha 1 makes the brush almost invisible while WPF still hit-tests it, so pen input
            // lands on the ink canvas. With alpha 0 in the other branch, clicks pass through the
            // layered window.
            if (xie)
            {
                button.Content = " 写 ✓";
                button_Copy.Content = " 写 ✓";
                color.A = 1;
                u1.xp = true;
                u1.bji = false;
                u1.Width = Width;
             
                u1.image1.Height = 1;
                u1.inkCanvas.Background = new SolidColorBrush(color);
                u1.Background = new SolidColorBrush(color);
                Background = new SolidColorBrush(color);
                u1.scr.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                u1.scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Stores the current slide as the baseline, so a later setpp only clears the ink
                // when the slide actually changes from this one.
                if (u1.ppt && OSlideShowView != null)
                slIndex = OSlideShowView.Slide.SlideIndex;

            }
            else
            {
                button.Content = " 写 ？";
                button_Copy.Content = " 写 ？";
                color.A = 0;
                u1.Width = 1;
                u1.inkCanvas.Background = new SolidColorBrush(color);
                u1.Background = new SolidColorBrush(color);
                Background = new SolidColorBrush(color);
                // When writing mode is left with 清 checked, the strokes are copied and then
                // cleared.
                if (checkql.IsChecked == true)
                {
                    SKcopy();
                    u1.inkCanvas_del();
                }
            }

        }

        /// <summary>
        /// Schedules one check 200 ms after a slide step, which gives PowerPoint time to move. The
        /// tick disables its own timer, so each call runs once.
        /// </summary>
        void setpp()
        {//设置ppt画面
            DispatcherTimer timer = new DispatcherTimer();//200毫秒刷新
            timer.Interval = new System.TimeSpan(0, 0, 0, 0, 200);
            timer.IsEnabled = true;
            timer.Tick +=(object sender2, EventArgs e2) =>
            {
                timer.IsEnabled = false;
                try
                {
                    // This throws when the show has ended or OSlideShowView is null. The empty
                    // catch drops that case.
                    if (slIndex != OSlideShowView.Slide.SlideIndex)
                    {//ppt翻同一页改变
                        slIndex = OSlideShowView.Slide.SlideIndex;
                        if (checkql.IsChecked == true)
                        {
                            SKcopy();
                            u1.inkCanvas_del();
                        }
                    }
                }
                catch (Exception)
                {
                }
            };
        }


        /// <summary>
        ///  书写清屏状态的复制与清屏
        /// </summary>
        void SKcopy()
        {
            // Selecting every stroke is required before CopySelection. InkCanvas.Select also
            // switches EditingMode to Select, so the last line restores Ink.
            u1.inkCanvas.Select(u1.inkCanvas.Strokes);
            // Saves the top-left of the strokes' bounding box in u1.pcopy.
            u1.pcopy = u1.inkCanvas.Strokes.GetBounds().TopLeft;
            u1.inkCanvas.CopySelection();
            u1.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
        }

        /// <summary>
        /// Tints the pen button by mode. The base is 211 gray: G = 255 gives (211,255,211) when not
        /// writing, and R = 255 gives (255,211,211) when writing.
        /// </summary>
        void setp()
        {
            resz = false;
            if (top0 == -9) return;
            System.Windows.Media.Color color = new System.Windows.Media.Color();
            color.R = 211;
            color.G = 211;
            color.B = 211;
            color.A = 255;
            if (!xie)
            {
                buttp.Visibility = Visibility.Hidden;
                butl.Visibility = Visibility.Hidden;
                butr.Visibility = Visibility.Hidden;
                butb.Visibility = Visibility.Hidden;
                buts.Visibility = Visibility.Hidden;
                Left = (SystemParameters.WorkArea.Width) - 40;
                Top = tp;

                // The docked height ends at the bottom of butt, 150 + 30 = 180.
                Height = Canvas.GetTop(butt) + butt.Height;
                Width = 40;
                color.G = 255;
                Canvas.SetLeft(g2, 0);
                Canvas.SetTop(g2, 0);
            }
            else
            {
                u1.Height = Height;
                u1.Width = Width;
                color.R = 255;
            }
            button.Background = new SolidColorBrush(color);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // In writing mode, X only leaves writing mode. Outside it, X closes the window.
            if (xie)
            {
                button_Click_1(null, null);
            }
            else
            {
                // gb is set first, and Window_Closing clears it again if the exit is cancelled.
                gb = true;
                Close();
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The confirmation is asked only when u1.Nedit is at least 1. Otherwise the window
            // closes at once.
            if (u1.Nedit < 1) return;
            if (MessageBox.Show("确定退出？\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000 ", " 退出写屏工具",
                    MessageBoxButton.OKCancel, MessageBoxImage.None, MessageBoxResult.OK,
                    MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;//取消窗口关闭
                gb = false;
            }
        }

        /// <summary>
        /// Dispatches event codes raised through u1. 0 acts like the X button, 7 steps the slide
        /// ("n" means next, anything else previous), and 9 brings the whiteboard window back on
        /// top.
        /// </summary>
        private void u1_ev1(int i, string s)
        {
            if (i == 0)
            {
                button1_Click(null, null);
            }
            if (i == 7)
            {//ppt翻页
                try
                {
                    if (s == "n")
                    {
                        OSlideShowView.Next();
                    }
                    else
                        OSlideShowView.Previous();
                    setpp();
                }
                catch (Exception)
                {
                }
            }
            if (i == 9)
                if (Wdr2 != null)
                    if (!Wdr2.gb)
                        if (Wdr2.WindowState == WindowState.Normal)
                        {//toubu 设最上层
                            // Setting Topmost to false and then true places the window at the top
                            // of the topmost group again.
                            Wdr2.Topmost = false;
                            Wdr2.Topmost = true;
                        }
        }

        /// <summary>
        /// Null until PlayPpt attaches. It is set back to null whenever a slide call fails.
        /// </summary>
        public SlideShowView OSlideShowView { get; private set; }
      
            public static Microsoft.Office.Interop.PowerPoint.Application pptApplication { get; set; }
        
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            PlayPpt();
        }

        private void pptd_Click(object sender, RoutedEventArgs e)
        {
            // The interop assembly is looked for in the application's base folder. Without it, no
            // PowerPoint call is tried.
            if (!File.Exists(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Microsoft.Office.Interop.PowerPoint.dll"))
            {
                MessageBox.Show("文件缺少Microsoft.Office.Interop.PowerPoint.dll，请下载。");
                return;
            }
            try
            {
                // The first click attaches to the show, and later clicks step forward.
                if (OSlideShowView == null)
                {
                    PlayPpt();
                }
                else
                {
                    OSlideShowView.Next();
                    // setpp runs only when the window is at the screen's left edge.
                    if (Left == 0) setpp();
                }

            }
            catch (Exception)
            {
                DetachShow();
            }

        }

        /// <summary>
        /// Lets go of the show after a slide call failed: keys and clicks no longer step slides.
        /// </summary>
        void DetachShow()
        {
            pptma = false;
            OSlideShowView = null;
            pptd.Content = "ppt X";
            u1.ppt = false;
        }
        /// <summary>
        /// 打开ppt
        /// </summary>
        public void PlayPpt()
        {
            try
            {
               // These u1 flags are set before the lookup; the catch resets u1.ppt.
               u1.ppt = true; 
                u1.pptma(true);
                // Marshal.GetActiveObject returns the PowerPoint instance that is already running.
                // It throws if there is none, and reading SlideShowWindow throws if no show is
                // playing. Both cases end in the catch.
                pptApplication = (Microsoft.Office.Interop.PowerPoint.Application)Marshal.GetActiveObject("PowerPoint.Application");
                OSlideShowView = pptApplication.ActivePresentation.SlideShowWindow.View;

                pptd.Content = "ppt ✓";
                pptma = true;
                // Attaching also switches on writing mode if it is off.
                if (!xie) button_Click_1(null, null);
            }
            catch (Exception)
            {
                u1.ppt = false;
            }
        }

        private void butt_Click(object sender, RoutedEventArgs e)
        {
            t = 0; 
        }

        private void pptd_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // Marks the event handled so no context menu opens. A right-click on the ppt button
            // therefore steps back one slide.
            e.Handled = true;//屏蔽右键菜单
            try
            {
                if (OSlideShowView != null)
                {
                    OSlideShowView.Previous();
                    if (Left == 0) setpp();
                }
            }
            catch (Exception)
            {
                pptma = false;
                OSlideShowView = null;
                pptd.Content = "ppt X";
            }
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {//ppt键盘-窗口层拦截
            Key key = e.Key;
            if (pptma)
            {
                // A slide call that fails, as when the show has ended, detaches the show as
                // pptd_Click does.
                try
                {
                    // The non-short-circuit | gives the same result as || here.
                    if (key == Key.PageUp | key == Key.Up) OSlideShowView.Previous();
                    if (key == Key.PageDown | key == Key.Down) OSlideShowView.Next();
                    if (Left == 0) setpp();
                }
                catch (Exception)
                {
                    DetachShow();
                }
            }
            // Every key is marked handled, with or without a show, so no key reaches the controls
            // in this window.
            e.Handled = true;
        }
        //-------zujian---
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The four 2-px buttons are laid along the edges as the frame, and u1 is stretched to
            // fill the window.
            buttp.Width = Width;
            butb.Width = Width;
            butl.Height = Height;
            butr.Height = Height;
            Canvas.SetLeft(butr, Width - 2);
            Canvas.SetTop(butb, Height - 2);
            u1.Height = Height;
            u1.Width = Width;
            // The toolbar is pinned to the right edge, and both toolbars are clamped vertically.
            // For example, with a height of 200, g2 (height 300) is clamped first to -100 and then
            // to 0.
            Canvas.SetLeft(g2, Width - g2.Width);
            if (Canvas.GetTop(g2) > Height - g2.Height) Canvas.SetTop(g2, Height - g2.Height);
            if (Canvas.GetTop(g2) < 0) Canvas.SetTop(g2, 0);
            if (Canvas.GetTop(g22) > Height - g22.Height) Canvas.SetTop(g22, Height - g22.Height);
            if (Canvas.GetTop(g22) < 0) Canvas.SetTop(g22, 0);
        }

        private void buts_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moves are ignored until buts_MouseDown has recorded a press point.
            if (p.X == 0) return;
            double X = e.GetPosition(null).X;
            double Y = e.GetPosition(null).Y;
            // Shifting Left by the cursor's movement within the window keeps the grip under the
            // cursor.
            Left = Left - p.X + X;
            Top = Top - p.Y + Y;
            // When the test finds the right edge past the work area, Width shrinks by the same
            // delta that Left grew. The right edge then stays put: Left +5 and Width -5.
            if (Width + Left - p.X + X > SystemParameters.WorkArea.Width) Width = Width + p.X - X;
            if (Height + Top - p.Y + Y > SystemParameters.WorkArea.Height) Height = Height + p.Y - Y;
        }

        private void buts_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left || e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                MouseC(sender, e);
                p.X = e.GetPosition(null).X;
                p.Y = e.GetPosition(null).Y;
                System.Console.WriteLine("buts_MouseDown:p.X,Left,e.GetPosition(0).X," + p.X + "," + Left + "," + e.GetPosition(null).X);
            }
        }

        private void buts_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MouseC(sender, e);
            // A release without a recorded press point, such as the middle button's, moves nothing.
            if (p.X == 0) return;
            double X = e.GetPosition(null).X;
            double Y = e.GetPosition(null).Y;
            // On release, the top-left corner follows the cursor and the size changes the other
            // way, so the bottom-right corner stays fixed.
            Left = Left - p.X + X;
            Top = Top - p.Y + Y;
            Width = Width + p.X - X;
            Height = Height + p.Y - Y;
            p.X = 0;//停止循环缩放窗口大小
            System.Console.WriteLine("buts_MouseUp:p.X,Left,e.GetPosition(0).X," + p.X + "," + Left + "," + X);
        }

        void MouseC(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps moves arriving after the cursor leaves the small element.
            // Only events routed as MouseDown or MouseUp match, so handlers wired to
            // MouseLeftButtonDown take no capture here.
            if (e.RoutedEvent.Name == "MouseDown")
            {//鼠标按下移动窗口
                (sender as UIElement).CaptureMouse();
            }
            if (e.RoutedEvent.Name == "MouseUp")
            {
                (sender as UIElement).ReleaseMouseCapture();
            }
        }

        private void checkbk_Click(object sender, RoutedEventArgs e)
        {
            Visibility vb;
            // checkql shares this handler. Its click only toggles IsChecked, which is read
            // elsewhere.
            if (checkbk == sender)
            {
                if (checkbk.IsChecked == true)
                {
                    resz = false;
                    Window_SizeChanged(null, null);
                    vb = Visibility.Visible;
                    // The framed window takes 70% of the work area. For a 1920×1040 area that is
                    // 1344×728 at Left 288, Top 260.
                    Height = SystemParameters.WorkArea.Height * 0.7;
                    Width = SystemParameters.WorkArea.Width * 0.7;
                    Top = SystemParameters.WorkArea.Height * 0.25;
                    Left = (SystemParameters.WorkArea.Width * 0.15);
                   
                    ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                }
                else
                {
                    Top = 0;
                    Left = 0;
                    Height = SystemParameters.WorkArea.Height;
                    Width = SystemParameters.WorkArea.Width;
                    resz = true;
                    Window_SizeChanged(null, null);
                    vb = Visibility.Hidden;
                    
                    ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                }
                buttp.Visibility = vb;
                butl.Visibility = vb;
                butr.Visibility = vb;
                butb.Visibility = vb;
                buts.Visibility = vb;
            }
        }

        //------拖动gs，gs22----------
        private void button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseC(sender, e);
            // Drag start: the cursor Y relative to the window is recorded.
            tp2 = e.GetPosition(null).Y;
            System.Console.WriteLine("button_MouseDown:tp2, Canvas.GetTop(g2),"+tp2+","+Canvas.GetTop(g2));
        }

        private void button_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (tp2 == 0) return;
            System.Console.WriteLine("button_MouseMove");
            // The sender tells which toolbar is dragged. Each move shifts it by the Y change since
            // the last move, then makes the current Y the new reference.
            if (sender==g2)
            {
                Canvas.SetTop(g2, Canvas.GetTop(g2) - tp2 + e.GetPosition(null).Y);
            }
            else
            Canvas.SetTop(g22, Canvas.GetTop(g22) - tp2 + e.GetPosition(null).Y);
            tp2 = e.GetPosition(null).Y;
        }

        private void button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MouseC(sender, e);
            System.Console.WriteLine("button_MouseUp");
            tp2 = 0;
        }

        private void button_TouchDown(object sender, TouchEventArgs e)
        {
        }

        private void button_s_Click(object sender, RoutedEventArgs e)
        {
            // Moves u1.ca1 to the top if it is anywhere lower, otherwise to the bottom of u1.
            if(Canvas.GetTop(u1.ca1)>0)
            {
                Canvas.SetTop(u1.ca1, 0);
            }
            else
                Canvas.SetTop(u1.ca1, u1.Height - u1.ca1.Height); 
        }

        private void bbb_Click(object sender, RoutedEventArgs e)
        {
            bool crtWdr = false;//重建窗口
            if (Wdr2 == null) crtWdr = true;
            // A new whiteboard window is built when none exists or when Wdr2.gb is true.
            if (Wdr2 != null) if (Wdr2.gb) crtWdr = true;
            if (crtWdr)
            {
                Wdr2 = new MainWindow();
                Wdr2.Show();
                // For a 1920×1040 area the whiteboard is 960×832, with Top 166.4 and Left 910.
                Wdr2.Height = SystemParameters.WorkArea.Height * 0.8;
                Wdr2.Top = Wdr2.Height * 0.2;
                Wdr2.Width = SystemParameters.WorkArea.Width / 2;
                Wdr2.Left = Wdr2.Width - 50;
                Wdr2.cgn.SelectedIndex = 0;
                // It is created minimized, so the block below restores it at once as topmost, with
                // zding checked.
                Wdr2.WindowState = WindowState.Minimized;
            }
            // Later clicks toggle the whiteboard between minimized and normal.
            if (Wdr2.WindowState == WindowState.Minimized)
            {//toubu 设最上层
                Wdr2.Topmost = true;
                Wdr2.zding.IsChecked = true;
                Wdr2.WindowState = WindowState.Normal;
                Wdr2.Show();
            }
            else
                Wdr2.WindowState = WindowState.Minimized;
        }

        private void button_TouchMove(object sender, TouchEventArgs e)
        {
        }
    }
}
