/*
 * Shows a picture under an InkCanvas and decides what happens to every pen or touch stroke. setP
 * loads a file into image1 and into the bitmap Img1, and takes BKColor and the canvas background
 * from one pixel of the picture. inkCanvas_StrokesChanged is the hub for each new stroke: it is
 * drawn into Img1 when radioX is checked, dropped if tiny, turned into a page or reveal step if it
 * is a long vertical swipe, or else thinned, pushed on undoStack and passed to ev2
 * listeners. Strokes that leave the canvas go onto csList, and button1 restores them.
 * button1_Click undoes instead while the time dtm lies in the future, so every path that moves dtm
 * changes what that button does. revealTimer narrows the Bd borders one at a time, with Ibd
 * running up to Nbd, to play reveal steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Threading;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Point = System.Windows.Point;

namespace peltaza
{
    public partial class UserControl1 : System.Windows.Controls.UserControl
    {
        string sPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        StylusPoint sp1, sp2, sp3, sp4;
        Point p = new Point();
        int spN = 0;
        int spn = 0;
        public bool duobx = false;
        bool pxsbx = false;
        int pxsbxz = 0;
        /// <summary>
        /// Undo stack of kept stroke collections; shanl pops it and removes the popped strokes from
        /// the canvas.
        /// </summary>
        private Stack<StrokeCollection> undoStack = new Stack<StrokeCollection>();
        /// <summary>
        /// Restore stack holding every non-small collection removed from the canvas, including
        /// strokes removed by undo; button1_ContextMenuOpening pops it.
        /// </summary>
        private Stack<StrokeCollection> csList = new Stack<StrokeCollection>();
        private long B0 = 10;
        /// <summary>
        /// A stroke needs more than Nweiba + 3 points (8 with the value 5) before weiba is called
        /// on it.
        /// </summary>
        private int Nweiba = 5;
        private int yuand = 100;
        /// <summary>
        /// dtm is a deadline: button1_Click undoes only while DateTime.Now is earlier than dtm and
        /// restores otherwise, and weiba runs only after it.
        /// </summary>
        private DateTime dtm = DateTime.Now, dtm2 = DateTime.Now;
        /// <summary>
        /// Ticks every 50 ms while enabled and drives the narrowing of Bd[Ibd] in Timer_Tick.
        /// </summary>
        private DispatcherTimer revealTimer = new DispatcherTimer();
        Point pt1 = new Point(), pt2 = new Point(), pt3 = new Point(), pt4 = new Point(), pt5 = new Point(), pt6 = new Point();
        Point pt01 = new Point(), pt02 = new Point(), pt03 = new Point(), pt04 = new Point();
        /// <summary>
        /// Compared with the ink colour to detect pen strokes that would vanish against the
        /// picture; setP replaces the initial dark green.
        /// </summary>
        System.Windows.Media.Color BKColor = new System.Windows.Media.Color();
        StylusPoint pp = new StylusPoint();
        int TouchId1st = -1, TouchId2 = -1, TouchId3 = -1, TouchId4 = -1, TouchId5 = -1, TouchId6 = -1, TouchId7 = -1;
        long tN = 0, dt = 0, HS = 0;
        #region 变量
        BitmapImage bitmapImage;
        public Bitmap Img00, Img01, Img02, Img1;
        string Fpic = "", Ftxt = "";
        /// <summary>
        /// Index of the Border that Timer_Tick is narrowing; it starts at -1 and is kept below Nbd.
        /// </summary>
        int Ibd = -1;
        Border[] Bd = new Border[99];
        Border[] Bd2 = new Border[99];
        Label[] Bd3 = new Label[99];
        /// <summary>
        /// Column 5 of row Ibd holds flags; bit 0 set makes Timer_Tick start the next step by
        /// itself.
        /// </summary>
        int[,] bdbd = new int[999, 6];
        StrokeCollection sk0, sDel;
        System.Windows.Ink.Stroke stD, stN;
        double k, rx;
        bool Gdong = false;
        /// <summary>
        /// Each step of Uindex above 1 shifts ca1 60 px further left in UserControl_SizeChanged.
        /// </summary>
        public int Uindex = 1;
        public int id = 0;
        public int idFc = 0;
        public int gaoji = 0;
        int Nbd = 0;
        double ptx, dptx, pty, dpty;
        public double DPIs = 1;
        private double scrV = 0;
        public bool gq = false;
        public bool ppt = false;
        public bool ceshi = false;
        public bool YJie = false;
        public string DirTu = "";
        public bool btbu = false;
        public bool bji = false;
        public bool xp = false;
        public bool yans = false;
        bool s0124E = false;
        System.Windows.Forms.FontDialog FD;
        Bitmap image2m;
        #endregion
        string tdh0 = "";
        StrokeCollection sksel;
        Point p_image = new Point();
        double lfang = 0;
        public int colour1 = 14, colour2 = 0;
        int sji = 0, yidksed = 0;
        double PasY = 0;
        public Point pcopy = new Point();
        object buttC0 = null;
        bool fangs = false;
        StylusPoint pp0 = new StylusPoint();
        DateTime dtt = DateTime.Now;
        System.Drawing.Color clor;
        StrokeCollection szyds;
        double dyt=0;
        int yansN = 0,yans1=0, yans2=0,captri=0,captrN=0;
        string CGNText = "";
        /// <summary>
        /// Edit counter: raised for each kept stroke and each bitmap drawing, lowered by shanl but
        /// never below zero.
        /// </summary>
        public int Nedit = 0;
        bool szyd = false,cy=false;
        public event Evgj evgj;
        public event Ev1 ev1;
        public event Ev2 ev2;
        public event Ev22 ev22;
        private System.Windows.Controls.InkPresenter inkPresenter;
        /// <summary>
        /// Set to the lower-cased path when a file is loaded with bji; a value of two or more
        /// characters stops button1_Click from switching back to Ink mode.
        /// </summary>
        string pngnm = "";
        public UserControl1()
        {
            InitializeComponent();
            // The handler is attached to the Strokes collection object that exists now, so it
            // fires only while that same collection stays on the canvas.
            inkCanvas.Strokes.StrokesChanged += new StrokeCollectionChangedEventHandler(inkCanvas_StrokesChanged);
            inkPresenter = GetInkPresenter(inkCanvas);
            scr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scr_Height();
            B0 = 10;
            button2.Visibility = System.Windows.Visibility.Hidden;
            yansA.Visibility = System.Windows.Visibility.Hidden;
            yansB.Visibility = System.Windows.Visibility.Hidden;
            ccp.Visibility = System.Windows.Visibility.Hidden;
            GridPNG.Visibility = System.Windows.Visibility.Hidden;
            tadd.Visibility = System.Windows.Visibility.Hidden;
            Cdh.Visibility = System.Windows.Visibility.Hidden;
            bb.Width = 0;
            bb.MouseMove += new System.Windows.Input.MouseEventHandler(e_MouseMove);
            image2.Focusable = true;
            pcopy.X = 0;
            pcopy.Y = 0;
            FD = new System.Windows.Forms.FontDialog();
            FD.Font = new System.Drawing.Font("Times New Roman", 20, System.Drawing.FontStyle.Bold);
            FD.ShowColor = true;
            // Opaque dark green is the background colour assumed until setP reads one from a
            // picture.
            BKColor.A = 255;
            BKColor.G = 47;
            BKColor.R = 0;
            BKColor.B = 0;
            // Each tick makes a border 10% + 2 px narrower and moves its left margin right by the
            // same amount, so its right edge stays in place; widths run 100 → 88 → 77.2 and so on.
            revealTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 50);
            revealTimer.IsEnabled = false;
            revealTimer.Tick += new EventHandler(Timer_Tick);

            cgn.SelectedIndex = 0;
            // Passing true lets image_MouseDown run even for MouseDown events the buttons have
            // already marked handled.
            buttonP.AddHandler(System.Windows.Controls.Image.MouseDownEvent, new MouseButtonEventHandler(image_MouseDown), true);
            button1.AddHandler(System.Windows.Controls.Image.MouseDownEvent, new MouseButtonEventHandler(image_MouseDown), true);
        }
        #region
        /// <summary>
        /// Advances one reveal step per tick. When Bd[Ibd] is narrower than 5 px, it is set to zero
        /// width, the timer stops and Ibd moves on; if bit 0 of bdbd[Ibd, 5] is set, the next step
        /// is started through buttonP_Click.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Past the last border, Ibd is clamped to Nbd - 1 (that is -1 when Nbd is 0) and the
            // timer stops.
            if (Ibd >= Nbd)
            {
                Ibd = Nbd - 1;
                revealTimer.IsEnabled = false;
                return;
            }
            // Any exception is ignored and ends the tick, for example indexing Bd with Ibd at -1.
            try
            {
                Bd[Ibd].Margin = new Thickness(Bd[Ibd].Margin.Left + Bd[Ibd].Width * 0.1 + 2, Bd[Ibd].Margin.Top, 0, 0);
                if (Bd[Ibd].Width > 3) Bd[Ibd].Width = Bd[Ibd].Width * 0.9 - 2;
                if (Bd[Ibd].Width < 5)
                {
                    Bd[Ibd].Width = 0;
                    int flags = bdbd[Ibd, 5];
                    revealTimer.IsEnabled = false;
                    Ibd++;
                    if (Ibd >= Nbd) Ibd = Nbd - 1;
                    // Bit 0 of the flags is tested; dtm is moved half a second ahead before
                    // playback continues, which opens button1's undo window.
                    if ((flags & 1) % 2 > 0)
                    {
                        dtm = DateTime.Now.AddSeconds(0.5);
                        buttonP_Click(null, null);//自动往下播放                                             
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// Skips resizing while the control has zero width or height or is hidden.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Width == 0) return;
            if (this.Height == 0) return;
            if (Visibility == System.Windows.Visibility.Hidden) return;
            try
            {
                ca00.Width = this.Width;
                ca00.Height = this.Height;
                scr.Width = this.Width;
                ca1.Height = 20;
                // The ink canvas only ever grows to the control's width and is never narrowed
                // here.
                if (inkCanvas.Width < this.Width)
                {
                    inkCanvas.Width = this.Width;
                }
                scr_Height();
                // Puts the 20 px high ca1 strip at the bottom edge and to the right, moved left by
                // 60 px for each Uindex above 1.
                Canvas.SetTop(ca1, iif(Height > ca1.Height + 15, Height - ca1.Height, 15));
                Canvas.SetLeft(ca1, Width - ca1.Width - 0 - (Uindex - 1) * 1 * 60);
            }
            catch (Exception)
            {
            }
        }
        private void scr_Height()
        {
            // Takes ca1's height off the control's height and adds it back when the vertical
            // scroll bar is hidden.
            double d = this.Height - ca1.Height + iif(scr.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden, ca1.Height, 0);
            scr.Height = iif(d > 90, d, this.Height);
        }
        #region   画布的选项，工具选项
        /// <summary>
        /// The pen's width and height are half the slider value, so a value of 8 gives 4. In draft
        /// mode (cy) the pen stays unchanged. In Select mode the new size is also applied to every
        /// stroke in sksel, once there is one.
        /// </summary>
        void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            tN = 0;
            if (cy) return;
            inkCanvas.DefaultDrawingAttributes.Width = e.NewValue / 2;
            inkCanvas.DefaultDrawingAttributes.Height = e.NewValue / 2;
            tN = 0;
            if (inkCanvas.EditingMode == InkCanvasEditingMode.Select && sksel != null)
            {
                for (int ss = 0; ss < sksel.Count; ss++)
                {
                    sksel[ss].DrawingAttributes.Width = e.NewValue / 2;
                    sksel[ss].DrawingAttributes.Height = e.NewValue / 2; ;
                }
            }
        }
        /// <summary>
        /// Removes canvas children from the end down to index 3, so the first three children stay,
        /// and then clears all strokes. Clearing raises StrokesChanged with the strokes as removed.
        /// </summary>
        public void inkCanvas_del()
        {
            for ( int j = inkCanvas.Children.Count-1; j > 2; j--) inkCanvas.Children.RemoveAt(j);
            inkCanvas.Strokes.Clear();
        }
        /// <summary>
        /// A collection counts as small when its bounding width plus height is below 2.5 times the
        /// pen height, e.g. below 10 for a pen 4 high; null is never small.
        /// </summary>
        bool xiao(StrokeCollection s)
        {
            if (s == null) return false;
            return s.GetBounds().Width + s.GetBounds().Height < 2.5 * inkCanvas.DefaultDrawingAttributes.Height;
        }
        /// <summary>
        /// Turns a stroke into pixels: takes the first stroke's points, removes the collection from
        /// the canvas and draws the points as a line onto Img1 with colour clor and the pen width.
        /// Img02 keeps a copy of Img1 from before the drawing, and Img121 is then called with the
        /// changed bitmap.
        /// </summary>
        void bmpaddst(StrokeCollection s)
        {
            // The removal below raises StrokesChanged again with nothing added, and that nested
            // call ends here.
            if (s.Count < 1) return;
            Stroke st2 = s[0];
            System.Windows.Input.StylusPointCollection stp2 = st2.StylusPoints;
            System.Drawing.PointF[]  pfs = new System.Drawing.PointF[stp2.Count];
            System.Drawing.Color co0;
            Graphics g1;
            System.Drawing.Pen pen;
            for (int j = 0; j < stp2.Count; j++){
                pfs[j].X = (float)stp2[j].X;
                pfs[j].Y = (float)stp2[j].Y;
            }
            // The stroke is removed before the point count is checked, so a stroke with fewer than
            // three points disappears without being drawn.
            inkCanvas.Strokes.Remove(s);
            if (pfs.Length < 3) return;
            co0 = Img1.GetPixel(1, 1);
            Nedit++;
            if (Img02 != null)
            {
                Img02.Dispose();
            }
            // Img02 is replaced only after the old copy is disposed, so it always holds the state
            // from just before the latest drawing.
            Img02 = (Bitmap)Img1.Clone();

            g1 = Graphics.FromImage(Img1);
            pen = new System.Drawing.Pen(clor, (float)inkCanvas.DefaultDrawingAttributes.Width);
            if (pfs.Length > 2)
            {
                g1.DrawLines(pen, pfs);
            }
            g1.Dispose();
            pen.Dispose();
            Img121(Img1);
          
        }
        /// <summary>
        /// Sorts each change of the canvas strokes. Removals that are not small are saved for
        /// restore. Added strokes are drawn into the bitmap, dropped as taps, used as swipe
        /// gestures, or recoloured, thinned and possibly simplified. Kept strokes are pushed for
        /// undo, shared through ev2 and extend bd and el. Only InvalidOperationException is caught.
        /// </summary>
        void inkCanvas_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            try
            {
                // Listeners get code 9 for every change, before any filtering, including removals
                // and the nested calls this handler causes.
                if (ev1 != null) ev1.Invoke(9, "");
                StrokeCollection strokes = e.Added;
     
                if (radioX.IsChecked.Value)
                {
                    bmpaddst(strokes);
                    return;
                }

                double bottom;
                #region 新增加工具条的删除功能
                // Small removals are not kept, so the taps this handler removes itself never reach
                // the restore stack; returning here means additions in the same event are not
                // processed.
                if (e.Removed.Count > 0) if (!xiao(e.Removed))
                    {
                        csList.Push(e.Removed);
                        return;
                    }
                #endregion
                if (e.Added.Count == 0) return;
                if (YJie)
                {
                    tN = 0;
                    spN = 0;
                    spn = 0;
                    ec.Height = 12;
                }
                // The non-short-circuit & and | evaluate every operand. A small stroke or a single
                // point is treated as a tap and removed. While spN is 1 to 3 it is raised and ec
                // shrinks by integer division: 1→2 gives 6, 2→3 gives 4, 3→4 gives 3.
                if (dt < 1 & (xiao(strokes) | strokes[0].StylusPoints.Count == 1) & spn == 0)//把小的积累删除
                {
                    sDel = strokes;
                    inkCanvas.Strokes.Remove(strokes);
                    if (spN > 0 & spN < 4 & spn == 0)
                    {
                        spN++;
                        ec.Height = 18 / (spN + 1);
                    }
                    return;
                }
                System.Windows.Input.StylusPointCollection sp = strokes[0].StylusPoints.Clone();
                int j;
                // In draft mode, points closer than 1 px are dropped first, because juli2 returns
                // squared distance.
                if (cy) if (strokes.Count == 1)//草稿
                    {
                        j = 0;
                        while (j < sp.Count - 1)
                            if (juli2(sp[j], sp[j + 1]) < 1)
                            {
                                sp.Remove(sp[j + 1]);
                            }
                            else j++;

                        // luc is the path length, the sum of the square roots of squared steps,
                        // starting at 0.001.
                        Double luc = 0.001;
                        for (j = 0; j < sp.Count - 1; j++)
                        {
                            luc += Math.Pow(juli2(sp[j], sp[j + 1]), 0.5);
                        }
                        System.Console.WriteLine(dtm.Second + "->" + DateTime.Now.Second + " Time.Now.Second,LuCheng= " + luc);
                        // The stroke is erased only if more than 1.5 + luc / 16 seconds have
                        // passed since dtm; a 160 px path needs 11.5 s. Processing continues below
                        // even after the removal.
                        if (DateTime.Now > dtm.AddSeconds(1.5+luc/16))
                        {
                            dtm = DateTime.Now;
                            inkCanvas.Strokes.Remove(strokes);
                        }
                    }

                // sksel follows only strokes starting below the top edge, with bounds larger than
                // 20 and more than two points.
                if (strokes.GetBounds().Top > 0) if (strokes.GetBounds().Width + strokes.GetBounds().Height > 20) if (strokes[0].StylusPoints.Count > 2) sksel = strokes;
                Nedit++;
                if (inkCanvas.EditingMode == InkCanvasEditingMode.Select)
                {
                    sksel = strokes;
                    szyds = sksel;
                }
                // Any mode other than the one named by this string clears szyd, which lets shanl
                // undo the moved selection again.
                if (CGNText != "选择移动")
                {
                    szyd = false;
                }
                #region 坐标图片竖下滑动翻译
                // A single fast vertical swipe: more than 5 points, fewer than a third as many
                // points as pixels of height, taller than 200 and taller than 4 times its width.
                if (ppt | Nbd>0) if (strokes.Count == 1)
                    {
                        if (strokes[0].StylusPoints.Count > 5 & strokes[0].StylusPoints.Count*3<strokes.GetBounds().Height) if (strokes.GetBounds().Height > 200 & strokes.GetBounds().Height > strokes.GetBounds().Width * 4)
                            {//竖长线
                                // The first point is compared with the second-to-last one; a
                                // larger first Y means the swipe went upward.
                                if (strokes[0].StylusPoints[0].ToPoint().Y > strokes[0].StylusPoints[strokes[0].StylusPoints.Count - 2].ToPoint().Y)
                                {//先向上                           
                                    if (Nbd > 0)
                                    {
                                        buttonP_Click(null, null);//往下播放 
                                    }
                                    else ev1.Invoke(7, "n");//向下翻译 
                                }
                                else
                                {
                                    // A downward swipe calls buttonP_Click twice when reveal steps
                                    // exist, and otherwise sends ev1 code 7 with "pr".
                                    if (Nbd > 0)
                                    {//取消下一个，然后往下播放 
                                        buttonP_Click(null, null);
                                        buttonP_Click(null, null);
                                    }
                                    else ev1.Invoke(7, "pr");//向上翻译                              
                                }
                                // The gesture stroke is removed so it is never kept as writing.
                                inkCanvas.Strokes.Remove(strokes);
                                return;//这个不能作为书写
                            }
                    }
                #endregion
                // PasY is kept 200 px below where the stroke started, unless the stroke started in
                // the top 10 px.
                if (strokes[0].StylusPoints[0].Y > 10) PasY = (int)strokes[0].StylusPoints[0].Y + 200;
                Stroke stroke = strokes[0];
                Rect objectBound = stroke.GetBounds();
                System.Windows.Media.Color warnColor = new System.Windows.Media.Color();
                warnColor.R = 255;
                warnColor.G = 255;
                warnColor.B = 255;
                warnColor.A = 255;
                // Ink the same colour as the picture's background would not show. Over the picture
                // both the pen and this stroke turn red. Below the picture only the pen turns red
                // when it matches the canvas background brush, and the cast fails silently for
                // other brush types.
                if (objectBound.Bottom < image1.Height)
                {
                    if (inkCanvas.DefaultDrawingAttributes.Color == BKColor)
                    {
                        warnColor.B = 0;
                        warnColor.G = 0;
                        inkCanvas.DefaultDrawingAttributes.Color = warnColor;
                        stroke.DrawingAttributes.Color = warnColor;
                    }
                }
                else
                {
                    try
                    {
                        if (inkCanvas.DefaultDrawingAttributes.Color == ((System.Windows.Media.SolidColorBrush)inkCanvas.Background).Color)
                        {
                            warnColor.B = 0;
                            warnColor.G = 0;
                            inkCanvas.DefaultDrawingAttributes.Color = warnColor;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // Points within 0.5 px of their neighbour are dropped (squared distance below
                // 0.25). The thinned copy is written back only in the branch below, otherwise the
                // stroke keeps its own points.
                sp = strokes[0].StylusPoints.Clone();
                j = 0;
                while (j < sp.Count - 1)
                    if (juli2(sp[j], sp[j + 1]) < 0.25)
                    {
                        sp.Remove(sp[j + 1]);
                    }
                    else j++;
                j = 0;
                // A large stroke (width plus height over 222, more than 50 points) whose end lies
                // within about 3.2 px of the tenth-last point is simplified. First, points within
                // 50 px of the end point are trimmed backward. Then, going forward, points within
                // 50 px of the previous kept point are dropped, which leaves a coarse polyline.
                if (objectBound.Width + objectBound.Height > 222)
                    if (sp.Count > 50)
                        if (juli2(sp[sp.Count - 1], sp[sp.Count - 10]) < 10)
                        {
                            while (juli2(sp[sp.Count -1], sp[sp.Count - 2]) < 2500) sp.Remove(sp[sp.Count - 2]);
                            while (j < sp.Count - 1)
                                if (juli2(sp[j], sp[j + 1]) < 2500)
                                {
                                    sp.Remove(sp[j + 1]);
                                }
                                else j++;
                            // Moving dtm a minute ahead keeps button1 in undo mode and keeps weiba
                            // from running during that minute.
                            dtm = DateTime.Now.AddMinutes(1);                      
                            strokes[0].StylusPoints = sp;
                        }
                // Only strokes that reach this point can be undone.
                undoStack.Push(strokes);
                sk0 = strokes;
                
                // When sharing is on, strokes whose top is above -90 are sent with the fill of the
                // last canvas child, read as a Polygon; all others are sent with no fill.
                if (btbu)
                {
                    if (strokes.GetBounds().Top < -90)
                    {
                        if (ev2 != null) ev2.Invoke(id, strokes, (System.Windows.Media.SolidColorBrush)((Polygon)inkCanvas.Children[inkCanvas.Children.Count - 1]).Fill);
                    }
                    else
                    {
                        if (ev2 != null) ev2.Invoke(id, strokes, null);//积累
                    }
                }
                // weiba runs only for a single ink stroke with enough points, while dt is below 2
                // and after the deadline dtm.
                if (dt < 2) if (strokes.Count == 1) if (inkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                            if (strokes[0].StylusPoints.Count - 3 > Nweiba) if (DateTime.Now > dtm) weiba(strokes[0]);
                bottom = strokes.GetBounds().Bottom;
                // bd is pushed to 20 px below the new stroke once the stroke reaches its top, and
                // only while cn12 is enabled.
                if (bd.Margin.Top < bottom + 1) if (cn12.IsEnabled)
                    {
                        bd.Margin = new Thickness(0, bottom + 20, 0, 0);
                        bd.Width = this.Width;
                    }
                // el is kept at least 800 px below the lowest and 500 px right of the rightmost
                // stroke handled here.
                if (el.Margin.Top < bottom + 800)
                {
                    el.Margin = new Thickness(el.Margin.Left, bottom + 800, 0, 0);
                }
                if (el.Margin.Left < strokes.GetBounds().Right + 500)
                {
                    el.Margin = new Thickness(strokes.GetBounds().Right + 500, el.Margin.Top, 0, 0);
                }
                return;
            }
            catch (System.InvalidOperationException)
            {
            }
        }
        /// <summary>
        /// Returns the squared distance without a square root, so thresholds are squared: 0.25
        /// means 0.5 px and 2500 means 50 px. For (0,0) and (3,4) it returns 25.
        /// </summary>
        double juli2(StylusPoint p1, StylusPoint p2)
        {
            return Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2);
        }
        /// <summary>
        /// Stops the context menu and instead re-adds the most recently removed collection.
        /// Re-adding raises StrokesChanged, so the strokes are processed again and pushed back onto
        /// the undo stack.
        /// </summary>
        private void button1_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            try
            {
                // The try covers calls from button1_Click, where e is null and the exception is
                // ignored.
                e.Handled = true;
            }
            catch (System.Exception)
            {
            }
            if (!(csList.Count > 0)) return;
            StrokeCollection strokes = csList.Pop();
            if (strokes == null) return;

            inkCanvas.Strokes.Add(strokes);
        }
        /// <summary>
        /// Inside the dtm window a click undoes the last stroke, or only resets the tap counter
        /// when spN is above zero; outside it, a click restores a removed collection. A real click,
        /// with a non-null sender, also resets the touch and gesture state.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (CGNText != "选择移动")
            {
                szyd = false;
            }
            if (DateTime.Now < dtm)
            {
                if (sender != null)
                {
                    // Ink mode comes back only if the canvas is in None mode, no picture path is
                    // held in pngnm, and the mode text is not the animation one.
                    if (inkCanvas.EditingMode == InkCanvasEditingMode.None) if (pngnm.Length < 2) if (CGNText != "动画") inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    tN = 0;
                    dt = 0;
                    fangs = false;
                    Gdong = false;
                    duobx = false;
                    pxsbx = false;
                    TouchId2 = -1;
                    TouchId1st = -1;
                }
                if (spN > 0)
                {
                    spN = 0;
                    spn = 0;
                    ec.Height = 12;
                }
                else shan();
            }
            else button1_ContextMenuOpening(null, null);
        }
        /// <summary>
        /// Undoes the last stroke and, when sharing is on, tells ev2 listeners with null strokes.
        /// </summary>
        public void shan()
        {//清除
            shanl();
            if (btbu) if (ev2 != null) ev2.Invoke(id, null, null);
        }
        /// <summary>
        /// Pops the newest kept collection and removes it from the canvas; that removal sends it to
        /// csList through StrokesChanged, so it can be restored.
        /// </summary>
        public void shanl()
        {
            if (!(undoStack.Count > 0)) return;
            StrokeCollection stk = undoStack.Pop();
            if (stk == null) return;
            sDel = stk;
            // A collection being moved as the selection is pushed back and left in place.
            if (szyd)if(stk == szyds)
                {
                    undoStack.Push(stk);
                return;
                    }
            if (Nedit > 0) Nedit--;
            try
            {
                // Collections above -20 also take the last canvas child with them.
                if (stk.GetBounds().Top < -20) if (inkCanvas.Children.Count > 0) inkCanvas.Children.RemoveAt(inkCanvas.Children.Count - 1);
                if (inkCanvas.Strokes.IndexOf(stk[0]) > -1) inkCanvas.Strokes.Remove(stk);
                // Stack.ToArray lists items from top to bottom, so sss[0] is the next collection
                // undo would pop.
                StrokeCollection[] sss = undoStack.ToArray();
                if (undoStack.Count > 0) sksel = sss[0];
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// The canvas height follows the viewer height plus 800 px and the last vertical change;
        /// for a 580 px viewer, top 0 and no change it is 1380.
        /// </summary>
        private void scr_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            scrV = e.VerticalChange;
            inkCanvas.Height = scr.Height - Canvas.GetTop(inkCanvas) + 800 + e.VerticalChange;
        }
        #endregion
        #region  上次的
         /// <summary>
         /// The image is encoded as BMP in memory. Copying into a second Bitmap makes the result
         /// independent of the stream, which is disposed when the using block ends.
         /// </summary>
         private Bitmap BitmapImage2Bitmap(BitmapImage source)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(source));
                enc.Save(ms);
                using (Bitmap bmp = new Bitmap(ms))
                    return new Bitmap(bmp);
            }
        }
        /// <summary>
        /// Loads the picture at f: "gq" after the first character sets gq, old reveal borders and
        /// all strokes are cleared, and image1 and Img1 get the file contents. setF(f, 2) is called
        /// after loading or after an error, but not for a missing file, which returns early with
        /// image1 at height 0.
        /// </summary>
        public void setP(string f)
        {
            if (f.IndexOf("gq") > 0) gq = true;
            try
            {
                scr.ScrollToVerticalOffset(0);
                if (!File.Exists(f)) image1.Height = 0;
                int j;
                if (Nbd > 0)
                {
                    for (j = 0; j < Nbd; j++)
                    {
                        inkCanvas.Children.Remove(Bd[j]);
                        inkCanvas.Children.Remove(Bd2[j]);
                    }
                    Nbd = 0;
                }
                Fpic = f;

                inkCanvas.Strokes.Clear();
                if (!File.Exists(f)) return;
                // The whole file is read into memory, read-only and shared with programs that have
                // it open, and closed, so the BitmapImage reads from a MemoryStream.
                byte[] bytes;
                using (BinaryReader reader = new BinaryReader(File.Open(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    FileInfo fi = new FileInfo(f);
                    bytes = reader.ReadBytes((int)fi.Length);
                }
          
          
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = new MemoryStream(bytes);
                bitmapImage.EndInit();
                this.image1.Source = bitmapImage;
                this.image1.Height = bitmapImage.Height;
                this.image1.Width = bitmapImage.Width;
                if (!xp)  SetColourSlot(1, 1);
                el.Margin = new Thickness(image1.Width + 500, image1.Height + 800, 0, 0);
                // bd is moved down to the bottom of the picture unless it already sits lower.
                if (bd.Margin.Top < image1.Height)
                {
                    bd.Margin = new Thickness(0, image1.Height, 0, 0);
                    bd.Width = this.Width;
                }
                System.Windows.Media.Color backgroundColor = new System.Windows.Media.Color();
                // Outside bji, Img01 is the copy that a PDF import handed over for 恢复.
                if (bji && Img01 != null)
                {
                    Img01.Dispose();
                }
                Bitmap oldImage = Img1;
                Img1 = BitmapImage2Bitmap(bitmapImage);
                if (oldImage != null) oldImage.Dispose();
                Img121(Img1);
                if (bji|xp) sliderfs.Visibility = Visibility.Visible;
                // In edit mode (bji) three copies of the picture are kept, the editing panels are
                // shown and ink input is turned off, so strokes come only through the modes that
                // turn it back on.
                if (bji)
                {
                    pngnm = f.ToLower();
                    if (Img00 != null) Img00.Dispose();
                    Img00 = (Bitmap)Img1.Clone();
                    Img01 = (Bitmap)Img1.Clone();
                    if (Img02 != null) Img02.Dispose();
                    Img02 = (Bitmap)Img1.Clone();
                    GridPNG.Visibility = Visibility.Visible;
                    label1.Content = f;
                    inkCanvas.EditingMode = InkCanvasEditingMode.None;
                    ccp.Visibility = System.Windows.Visibility.Visible;
                }
                // The background colour is read from pixel (1,1) and stored in BKColor for the ink
                // colour check in StrokesChanged.
                System.Drawing.Color co = Img1.GetPixel(1, 1);
                backgroundColor.R = co.R;
                backgroundColor.G = co.G;
                backgroundColor.B = co.B;
                backgroundColor.A = 255;
                if(!xp)
                {
                    inkCanvas.Background = new System.Windows.Media.SolidColorBrush(backgroundColor);
                }
                BKColor = backgroundColor;

            }
            catch (System.Exception)
            {
                // On any load error the pen becomes yellow and the background dark green, unless
                // xp is set, in which case image1 is only set to height 1.
                if (!xp)
                {
                    System.Windows.Media.Color color = new System.Windows.Media.Color();
                    color.R = 255;
                    color.G = 255;
                    color.A = 255;
                    color.B = 0;
                    inkCanvas.DefaultDrawingAttributes.Color = color;
                    Canvas.SetLeft(ec, 40 + Canvas.GetLeft(image) + 4.6);
                    color.R = 2;
                    color.G = 48;
                    color.B = 2;
                    color.A = 255;
                    inkCanvas.Background = new System.Windows.Media.SolidColorBrush(color);
                    BKColor = color;
                }
                else image1.Height = 1;
            }
            if (f.Length > 3) setF(f, 2);
        }
        #endregion
    }
}
