/*
 * Handles the toolbar and menu events of a WPF control that pairs an InkCanvas with a bitmap view,
 * and builds derived strokes such as arrows, dashed lines and tapered tails. The cgn list handler
 * is the central dispatcher: it sets the canvas editing mode, flips toggles, opens menus and
 * raises ev1 with numeric codes, then puts the selection back on gaoji or -1. The bitmap handlers
 * work on Img1, which is the bitmap shown. Img02 holds a one-step backup and Img01 is the copy
 * both are reset from; each handler redraws through Img121, and long jobs run between
 * buttC(sender, 1) and buttC(sender, 2). Stroke pieces go to disk through bsvyj_Click and come
 * back through MenuItem_yj, while MenuItem_Tu builds strokes from a text format, and SaveImage
 * renders the canvas to PNG.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace peltaza
{
    public partial class UserControl1 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Asks for a name through InputBox and writes the sksel strokes in StrokeCollection's
        /// binary format to DirTu + name + ".dr", which is the format MenuItem_yj reads back. The
        /// path is plain concatenation, so DirTu needs its trailing separator.
        /// </summary>
        private void bsvyj_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            InputBox inputBox = new InputBox();
            inputBox.Text = "将保存选中的划线到：" + this.DirTu;
            inputBox.setlab("请输入文件名(元件名)，不包括扩展名");
            inputBox.setmsg("元件");
            inputBox.ShowDialog();
            // An empty name ends the handler without creating a file.
            if (inputBox.msg.Length < 1)
            {
                return;
            }
            // FileMode.Create replaces any existing piece with the same name.
            using (System.IO.FileStream fileStream = new System.IO.FileStream(this.DirTu + inputBox.msg + ".dr", System.IO.FileMode.Create))
            {
                this.sksel.Save(fileStream);
            }
        }
        /// <summary>
        /// One-step undo of buth_Click. It swaps Img1 for a clone of the backup, so Img02 stays
        /// intact and can be restored again.
        /// </summary>
        private void butHt_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.buttC(sender, 1);
            this.Img1.Dispose();
            this.Img1 = (System.Drawing.Bitmap)this.Img02.Clone();
            this.Img121(this.Img1);
            this.buttC(sender, 2);
        }
        /// <summary>
        /// Squeezes blank rows out of Img1. A row counts as blank when every pixel checked matches
        /// the four bytes of the top-left pixel. Rows with content are always kept, and blank rows
        /// are kept only at odd indices, so each blank run is roughly halved. Kept rows are packed
        /// upward in a byte copy, and the bitmap is then cut to the kept height keptRows. For example,
        /// if rows 0 and 5 hold content and rows 1–4 are blank, rows 0, 1, 3 and 5 land in slots 0,
        /// 1, 2 and 3.
        /// </summary>
        private void buth_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.buttC(sender, 1);
            int width = this.Img1.Width;
            int height = this.Img1.Height;
            int keptRows = 0;
            if (this.Img02 != null)
            {
                this.Img02.Dispose();
            }
            // Keeps the pre-squeeze image so butHt_Click can undo this step.
            this.Img02 = (System.Drawing.Bitmap)this.Img1.Clone();
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);
            System.Drawing.Imaging.BitmapData bitmapData = this.Img1.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, this.Img1.PixelFormat);
            System.IntPtr scan = bitmapData.Scan0;
            // The byte count assumes four bytes per pixel and no row padding, as in the 32-bit
            // pixel formats.
            int byteCount = width * height * 4;
            byte[] pixels = new byte[byteCount];
            System.Runtime.InteropServices.Marshal.Copy(scan, pixels, 0, byteCount);
            // The top-left pixel is the reference background colour for the whole scan.
            byte back0 = pixels[0];
            byte back1 = pixels[1];
            byte back2 = pixels[2];
            byte back3 = pixels[3];
            for (int i = 0; i < height; i++)
            {
                bool hasContent = false;
                for (int j = 0; j < width; j++)
                {
                    // The byte offset of pixel j in row i is (row * width + column) * 4.
                    int offset = (i * width + j) * 4;
                    byte px0 = pixels[offset + 0];
                    byte px1 = pixels[offset + 1];
                    byte px2 = pixels[offset + 2];
                    byte px3 = pixels[offset + 3];
                    if (((px0 != back0) | (px1 != back1) | (px2 != back2)) || px3 != back3)
                    {
                        hasContent = true;
                        break;
                    }
                }
                // Every row is copied into slot keptRows, including blank rows. Whether the copy
                // survives depends on whether keptRows advances below; otherwise the next row
                // overwrites it. Since keptRows never exceeds i, no row that is still unread gets
                // overwritten.
                for (int k = 0; k < width; k++)
                {
                    int keptOffset = (keptRows * width + k) * 4;
                    int rowOffset = (i * width + k) * 4;
                    pixels[keptOffset + 0] = pixels[rowOffset + 0];
                    pixels[keptOffset + 1] = pixels[rowOffset + 1];
                    pixels[keptOffset + 2] = pixels[rowOffset + 2];
                    pixels[keptOffset + 3] = pixels[rowOffset + 3];
                }
                if (hasContent)
                {
                    keptRows++;
                }
                else if (i % 2 == 1)
                {
                    keptRows++;
                }
                // Refreshes the progress text "kept/height" on the button whenever keptRows is a
                // multiple of 11. DoEvents lets the button repaint during the loop.
                if (keptRows % 11 == 0)
                {
                    ((System.Windows.Controls.Button)sender).Content = keptRows + "/" + height;
                    DoEvents();
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, scan, byteCount);
            this.Img1.UnlockBits(bitmapData);
            // The new bitmap is keptRows tall. Drawing the full-height Img1 into it at the origin
            // clips off everything below the packed rows.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, keptRows);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.DrawImage(this.Img1, 0, 0, width, height);
            graphics.Dispose();
            this.Img1.Dispose();
            this.Img1 = bitmap;
            this.Img121(this.Img1);
            this.buttC(sender, 2);
        }
        /// <summary>
        /// Always shows Img1, whatever is passed in. The pixel size is divided by the value iif
        /// picks from DPIs and 1.0 according to gq, so with a divisor of 1.5 a 1920-pixel-wide
        /// image is laid out 1280 units wide.
        /// </summary>
        public void Img121(System.Drawing.Bitmap JiuShiImg1)
        {
            if (this.Img1 == null)
            {
                return;
            }
            this.bitmapImage = this.Bitmap2BitmapImage(this.Img1);
            this.image1.Source = this.bitmapImage;
            this.image1.Height = this.Img1.Height / this.iif(this.gq, this.DPIs, 1.0);
            this.image1.Width = this.Img1.Width / this.iif(this.gq, this.DPIs, 1.0);
        }
        private void radioYD_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.chkTM.IsChecked = false;
        }
        /// <summary>
        /// For radiozi it shows the tadd box empty and focused. The canvas takes ink only while
        /// radioX is checked, and chkTM is then checked in every case.
        /// </summary>
        private void radioFZ_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender == this.radiozi)
            {
                this.tadd.Visibility = System.Windows.Visibility.Visible;
                this.tadd.Text = "";
                System.Windows.Input.Keyboard.Focus(this.tadd);
            }
            if (this.radioX.IsChecked.Value)
            {
                this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
            }
            else
            {
                this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
            }
            this.chkTM.IsChecked = true;
        }
        private void radioX_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
        }
        /// <summary>
        /// After confirmation, resets both Img1 and Img02 to separate clones of Img01. An undo
        /// right after this restore therefore gives the same image, and disposing either one leaves
        /// Img01 untouched.
        /// </summary>
        private void butHF_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("确定恢复？", "将要撤去所有修改！", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
            {
                return;
            }
            this.buttC(sender, 1);
            this.Img1.Dispose();
            this.Img02.Dispose();
            this.Img1 = (System.Drawing.Bitmap)this.Img01.Clone();
            this.Img02 = (System.Drawing.Bitmap)this.Img01.Clone();
            this.Img121(this.Img1);
            this.buttC(sender, 2);
        }
        private void butjz_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Show is modeless, so the handler returns while Window2 stays open.
            Window2 window = new Window2();
            window.Show();
        }
        /// <summary>
        /// Turns the selected item's eight hex digits into clor, with the first pair as the highest
        /// byte (alpha in FromArgb(int)). For example, "FF0000FF" becomes
        /// ((255*256+0)*256+0)*256+255. In the default unchecked context an alpha pair above 7F
        /// wraps to a negative int with the same bit pattern. Text that is not hex makes Convert
        /// throw, and the empty catch leaves clor unchanged.
        /// </summary>
        private void cgc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.cgc.SelectedIndex == -1)
            {
                return;
            }
            string y = (this.cgc.SelectedItem as System.Windows.Controls.TextBlock).Text;
            if (y.Length != 8)
            {
                return;
            }
            try
            {
                this.clor = System.Drawing.Color.FromArgb((((System.Convert.ToByte(y.Substring(0, 2), 16) * 256 + System.Convert.ToByte(y.Substring(2, 2), 16)) * 256 + System.Convert.ToByte(y.Substring(4, 2), 16)) * 256 + System.Convert.ToByte(y.Substring(6, 2), 16)));
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Main menu dispatcher. Every selection first hides ccp and Cdh and resets the bb width,
        /// the tN and dt counters and both touch ids. Entries that only trigger an action set
        /// SelectedIndex back to gaoji or -1, which raises this handler again re-entrantly. A -1
        /// selection returns right after the reset block. Going back to gaoji re-runs a drawing
        /// entry, but because gaoji already equals the index, ev1 is not raised a second time.
        /// </summary>
        private void cgn_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

            DoEvents();
            this.ccp.Visibility = System.Windows.Visibility.Hidden;
            if (Cdh != null)
                this.Cdh.Visibility = System.Windows.Visibility.Hidden;
            this.bb.Width = 0.0;
            this.tN = 0L;
            this.dt = 0L;
            this.TouchId2 = -1;
            this.TouchId1st = -1;


            if (this.cgn.SelectedIndex == -1)
            {
                return;
            }
            try
            {
                // WPF's Uid defaults to an empty string, so entries without a Uid fall through to
                // their Text below. An item that is not a TextBlock makes the cast null, and the
                // exception is swallowed, keeping the previous CGNText.
                this.CGNText = (this.cgn.SelectedItem as System.Windows.Controls.TextBlock).Uid;
            }
            catch (System.Exception)
            {
            }
            if (this.CGNText.Length < 2)
            {
                this.CGNText = (this.cgn.SelectedItem as System.Windows.Controls.TextBlock).Text;
            }
            switch (this.CGNText)
            {
                case "画线0":
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                    this.scr.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    this.scr.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    this.scr_Height();
                    // gaoji records the last drawing entry, and ev1(3, ...) fires only when that
                    // entry actually changes.
                    if (this.gaoji != this.cgn.SelectedIndex)
                    {
                        this.gaoji = this.cgn.SelectedIndex;
                        this.ev1(3, "0");
                    }
                    break;
                case "画线1":
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                    if (this.gaoji != this.cgn.SelectedIndex)
                    {
                        this.gaoji = this.cgn.SelectedIndex;
                        this.ev1(3, "1");
                    }
                    break;
                case "选择移动":
                    // This entry is a toggle, not a mode: the list returns to the current drawing
                    // entry and szyd flips. Switching on stores the current sksel in szyds and
                    // pushes it onto undoStack.
                    this.cgn.SelectedIndex = this.gaoji;
                    this.szyd = !this.szyd;
                    if (this.szyd)
                    {
                        this.cn13.Text = "移动等：选择笔画为可移动旋转放缩 [√]";
                        this.szyds = this.sksel;
                        this.undoStack.Push(this.sksel);
                    }
                    else
                    {
                        this.cn13.Text = "移动等：选择笔画为可移动旋转放缩 口";
                    }
                    break;
                case "临时画线":
                    // In GestureOnly mode the canvas recognises gestures and does not add the
                    // drawn ink to Strokes.
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.GestureOnly;
                    break;
                case "擦一小片":
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByPoint;
                    break;
                case "擦除线条":
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByStroke;
                    break;
                case "选择调整":
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Select;
                    this.scr.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    this.scr.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    this.scr_Height();
                    this.ccp.Visibility = System.Windows.Visibility.Visible;
                    // Reselects the remembered selection so the adjusting handles reappear on it.
                    if (this.sksel != null)
                    {
                        this.inkCanvas.Select(this.sksel);
                    }
                    break;
                case "动画":
                    this.inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                    // Cdh is used here without the null check done in the reset block. Bord takes
                    // its size, and the caret of tdh moves to the end of the text.
                    this.Cdh.Visibility = System.Windows.Visibility.Visible;
                    this.Bord.Width = this.Cdh.Width;
                    this.Bord.Height = this.Cdh.Height;
                    this.tdh.SelectionStart = this.tdh.Text.Length;
                    break;
                case "--":
                    this.cgn.SelectedIndex = this.gaoji;
                    break;
                case "教程":
                    // Compares the two Foreground brush objects, and the menu opens only when they
                    // match.
                    if (this.cnjc.Foreground == this.cn3.Foreground)
                    {
                        this.Menujc.IsOpen = true;
                    }
                    // Clearing the selection lets the same entry fire again when it is next
                    // chosen.
                    this.cgn.SelectedIndex = -1;
                    break;
                case "画图":
                    this.Menuht.IsOpen = true;
                    this.cgn.SelectedIndex = -1;
                    break;
                case "元件":
                    this.Menuyj.IsOpen = true;
                    this.cgn.SelectedIndex = -1;
                    break;
                case "苍蝇":
                    // Flips cy, updates the icon and slider through setcy, then reports the new
                    // state with the code iif picks from 11 and 10.
                    this.cy = !this.cy;
                    this.setcy(this.cy);
                    if (this.ev1 != null)
                    {
                        this.ev1(this.iif(this.cy, 11, 10), "");
                    }
                    this.cgn.SelectedIndex = -1;
                    break;
                case "清理":
                    // Saves the canvas to P0.Png before clearing it. SaveImage writes only after
                    // enough edits, so an unchanged canvas leaves any earlier file as it was.
                    this.SaveImage("P0.Png");
                    this.captrN = 0;
                    this.setP("");
                    this.inkCanvas_del();
                    this.cgn.SelectedIndex = this.gaoji;
                    break;
                case "截屏":
                    // Runs only while cn11 is enabled, clearing the canvas first, then raising
                    // ev1(4), setPP(200) and ev1(5) in that order.
                    if (this.cn11.IsEnabled)
                    {
                        this.captrN = 0;
                        this.inkCanvas_del();
                        this.ev1(4, "");
                        this.setPP(200);
                        this.ev1(5, "");
                        this.cgn.SelectedIndex = this.gaoji;
                    }
                    break;
                case "小窗":
                    if (this.cn12.IsEnabled)
                    {
                        this.ev1(1, "");
                        this.cgn.SelectedIndex = this.gaoji;
                    }
                    break;
                case "关闭":
                    this.ev1(0, "");
                    this.cgn.SelectedIndex = this.gaoji;
                    break;
                case "最大化":
                    this.ev1(8, "");
                    this.cgn.SelectedIndex = this.gaoji;
                    break;
                case "拍照":
                    // A captrN above 1 means earlier photos exist, so the user confirms before
                    // they are overwritten. Cancelling returns before tN is reset.
                    if (this.captrN > 1)
                    {
                        System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("是否继续？", "原来的照片将覆盖！", System.Windows.MessageBoxButton.OKCancel);
                        if (result == System.Windows.MessageBoxResult.Cancel)
                        {
                            this.cgn.SelectedIndex = this.gaoji;
                            return;
                        }
                    }
                    FormCap formCap = new FormCap();
                    formCap.Left = 0;
                    this.captrN = 0;
                    // FormCap is modal. captrN takes the form's captri only after it closes, and
                    // the display starts from photo 1.
                    formCap.ShowDialog();
                    this.captrN = formCap.captri;
                    this.captri = 1;
                    this.setP("zp" + this.captri + ".bmp");
                    this.ev1(1, "");
                    this.cgn.SelectedIndex = this.gaoji;
                    break;
            }
            // Runs after every case that did not return early.
            this.tN = 0L;
        }

        /// <summary>
        /// Stores the state, disables slider_kd while it is on and swaps the icon to match.
        /// </summary>
        public void setcy(bool y)
        {
            this.cy = y;
            this.slider_kd.IsEnabled = !this.cy;
            if (y)
            {
                this.imcy.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Resources/cy0.png", System.UriKind.Relative));
                return;
            }
            this.imcy.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Resources/cy1.png", System.UriKind.Relative));
        }
        /// <summary>
        /// Passes the item's Uid as a number to evgj with code 1, but only when a handler is
        /// attached. An empty or non-numeric Uid makes int.Parse throw.
        /// </summary>
        private void MenuItem_gj_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CMenu.Visibility = System.Windows.Visibility.Hidden;
            string value = (sender as System.Windows.Controls.MenuItem).Uid ?? "";
            this.szyd = false;
            if (this.evgj != null)
            {
                this.yans = true;
                this.evgj(1, int.Parse(value));
            }
        }
        /// <summary>
        /// Loads a stroke file written by bsvyj_Click from the path in the item's Uid and moves it
        /// vertically so its bottom sits 200 units above the lower edge of the visible area. For
        /// example, with VerticalOffset 300, Height 800 and a bounds bottom of 150, OffsetY is 750
        /// and the bottom lands at 900.
        /// </summary>
        public void MenuItem_yj(object sender, System.Windows.RoutedEventArgs e)
        {
           
            this.CMenu.Visibility = System.Windows.Visibility.Hidden;
            string value = (sender as System.Windows.Controls.MenuItem).Uid ?? "";
            // FileMode.Open throws when the file named by the Uid does not exist.
            System.IO.FileStream fileStream = new System.IO.FileStream(value, System.IO.FileMode.Open);
            System.Windows.Ink.StrokeCollection strokes = new System.Windows.Ink.StrokeCollection(fileStream);
            fileStream.Close();
            // Only OffsetY is set on the identity matrix, so this is a pure vertical shift. The
            // false keeps the stylus tip shape unchanged.
            strokes.Transform(new System.Windows.Media.Matrix
            {
                OffsetY = this.scr.VerticalOffset + this.Height - 200.0 - strokes.GetBounds().Bottom
            }, false);
            this.inkCanvas.Strokes.Add(strokes);
            // The loaded strokes become szyds with szyd on, so they can be moved at once.
            this.szyds = strokes;
            this.szyd = true;
        }
        /// <summary>
        /// Builds strokes from a text shape file. Strokes are separated by a double comma. Each
        /// stroke starts with eight hex digits of colour in alpha, red, green, blue order,
        /// optionally followed by the smoothing marker checked below, and then x,y pairs. Each x is
        /// shifted right by 150 and each y is flipped upward from ht1. For example,
        /// "FF000000,0,0,100,50" gives points (150, ht1) and (250, ht1 - 50).
        /// </summary>
        public void MenuItem_Tu(object sender, System.Windows.RoutedEventArgs e)
        {
            string value = (sender as System.Windows.Controls.MenuItem).Uid ?? "";
            string str = string.Concat((sender as System.Windows.Controls.MenuItem).Header);
            double ht1 = this.scr.VerticalOffset + this.Height - 150.0;
            int wed0 = 150;
            System.Console.WriteLine(value + ",hd=" + str);
            System.IO.StreamReader streamReader = System.IO.File.OpenText(value);
            string text = streamReader.ReadToEnd();
            streamReader.Close();
            // Full-width commas are normalised first, so a doubled full-width comma also separates
            // strokes. An underscore already present in the file would split a stroke too.
            text = text.Replace("，", ",");
            text = text.Replace(",,", "_");
            string[] strokeTexts = text.Split(new char[]
            {
                '_'
            });
            System.Windows.Ink.StrokeCollection strokeCollection = new System.Windows.Ink.StrokeCollection();
            for (int i = 0; i < strokeTexts.Length; i++)
            {
                string[] fields = strokeTexts[i].Split(new char[]
                {
                    ','
                });
                int field = 1;
                System.Windows.Input.StylusPointCollection stylusPointCollection = new System.Windows.Input.StylusPointCollection();
                System.Windows.Ink.DrawingAttributes drawingAttributes = new System.Windows.Ink.DrawingAttributes();
                drawingAttributes.Width = this.inkCanvas.DefaultDrawingAttributes.Width;
                drawingAttributes.Height = drawingAttributes.Width;
                drawingAttributes.Color = System.Windows.Media.Color.FromArgb(System.Convert.ToByte(fields[0].Substring(0, 2), 16), System.Convert.ToByte(fields[0].Substring(2, 2), 16), System.Convert.ToByte(fields[0].Substring(4, 2), 16), System.Convert.ToByte(fields[0].Substring(6, 2), 16));
                // With the marker present, the coordinates start at field 2 and the stroke is
                // smoothed with pressure ignored. Without it, field 1 is already the first x.
                if (fields[1] == "滑")
                {
                    drawingAttributes.FitToCurve = true;
                    field = 2;
                    drawingAttributes.IgnorePressure = true;
                }
                else
                {
                    drawingAttributes.FitToCurve = false;
                    drawingAttributes.IgnorePressure = false;
                }
                while (field <= fields.Length - 1)
                {
                    // pp is a StylusPoint struct, so each Add stores a copy and reusing the field
                    // is harmless.
                    this.pp.X = wed0 + int.Parse(fields[field]);
                    this.pp.Y = ht1 - int.Parse(fields[field + 1]);
                    stylusPointCollection.Add(this.pp);
                    field += 2;
                }
                this.stN = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
                strokeCollection.Add(this.stN);
                
            }
            this.inkCanvas.Strokes.Add(strokeCollection);
            // The inserted shape becomes szyds with szyd on, like a loaded piece.
            this.szyds = strokeCollection;
            
            this.szyd = true;
        }
        private void inkCanvas_Gesture(object sender, System.Windows.Controls.InkCanvasGestureEventArgs e)
        {
           
        }
        #region 拆图函数
        /// <summary>
        /// Adds to skd a shaft made of all of pps, plus two head strokes from pps[1] angled 0.3
        /// radians to either side of the reversed direction. The head length is (d² * 8)^0.25 for
        /// the distance d between the first two points, so d = 100 gives 16. At least two points
        /// are required.
        /// </summary>
        private void jtou22(System.Windows.Ink.StrokeCollection skd, System.Windows.Input.StylusPointCollection pps)
        {
            
            System.Windows.Input.StylusPoint item = default(System.Windows.Input.StylusPoint);
            System.Windows.Ink.DrawingAttributes drawingAttributes = this.inkCanvas.DefaultDrawingAttributes.Clone();
            System.Windows.Ink.Stroke stroke;
            double angle = this.GetAngle(pps[0], pps[1]);
            stroke = new System.Windows.Ink.Stroke(pps, drawingAttributes);
            skd.Add(stroke);
            stroke.DrawingAttributes.IgnorePressure = true;
            int headLength = (int)System.Math.Pow((System.Math.Pow(pps[0].X - pps[1].X, 2.0) + System.Math.Pow(pps[0].Y - pps[1].Y, 2.0)) * 8.0, 0.25);
            for (int i = 0; i < 2; i++)
            {
                System.Windows.Input.StylusPointCollection stylusPointCollection = new System.Windows.Input.StylusPointCollection();
                stylusPointCollection.Add(pps[1]);
                item.X = pps[1].X - headLength * System.Math.Cos(angle + 0.3 - 0.6 * i);
                item.Y = pps[1].Y - headLength * System.Math.Sin(angle + 0.3 - 0.6 * i);
                stylusPointCollection.Add(item);
                stroke = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
                skd.Add(stroke);
            }
           
        }
        /// <summary>
        /// Draws an arrow from pt1 to pt2 straight onto the canvas, using the same head length
        /// formula with a 0.4-radian spread. Each head side is nine short segments stepping away
        /// from the tip, with width falling from 10/10 to 2/10 of the default so the head tapers.
        /// </summary>
        private void jtou()
        {
            System.Windows.Input.StylusPointCollection stylusPointCollection = new System.Windows.Input.StylusPointCollection();
            stylusPointCollection.Add(new System.Windows.Input.StylusPoint(this.pt1.X, this.pt1.Y));
            stylusPointCollection.Add(new System.Windows.Input.StylusPoint(this.pt2.X, this.pt2.Y));
            System.Windows.Input.StylusPoint item = default(System.Windows.Input.StylusPoint);
            System.Windows.Ink.DrawingAttributes drawingAttributes = this.inkCanvas.DefaultDrawingAttributes.Clone();
            System.Windows.Ink.StrokeCollection strokeCollection = new System.Windows.Ink.StrokeCollection();
            double angle = this.GetAngle(stylusPointCollection[0], stylusPointCollection[1]);
            System.Windows.Ink.Stroke stroke = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
            strokeCollection.Add(stroke);
            stroke.DrawingAttributes.IgnorePressure = true;
            int headLength = (int)System.Math.Pow((System.Math.Pow(stylusPointCollection[0].X - stylusPointCollection[1].X, 2.0) + System.Math.Pow(stylusPointCollection[0].Y - stylusPointCollection[1].Y, 2.0)) * 8.0, 0.25);
            for (int i = 0; i < 2; i++)
            {
                double stepX = -(double)headLength * System.Math.Cos(angle + 0.4 - 0.8 * i) / 9.0;
                double stepY = -(double)headLength * System.Math.Sin(angle + 0.4 - 0.8 * i) / 9.0;
                for (int j = 0; j < 9; j++)
                {
                    System.Windows.Input.StylusPointCollection segmentPoints = new System.Windows.Input.StylusPointCollection();
                    drawingAttributes = this.inkCanvas.DefaultDrawingAttributes.Clone();
                    drawingAttributes.Width = this.inkCanvas.DefaultDrawingAttributes.Width * (10 - j) / 10.0;
                    // The height copies the width of the stroke made just before, which for the
                    // first segment is the shaft.
                    drawingAttributes.Height = stroke.DrawingAttributes.Width;
                    item.X = stylusPointCollection[1].X + stepX * j;
                    item.Y = stylusPointCollection[1].Y + stepY * j;
                    segmentPoints.Add(item);
                    item.X = stylusPointCollection[1].X + stepX * (j + 1);
                    item.Y = stylusPointCollection[1].Y + stepY * (j + 1);
                    segmentPoints.Add(item);
                    stroke = new System.Windows.Ink.Stroke(segmentPoints, drawingAttributes);
                    stroke.DrawingAttributes.IgnorePressure = true;
                    strokeCollection.Add(stroke);
                }
            }
            this.inkCanvas.Strokes.Add(strokeCollection);
        }
        /// <summary>
        /// Adds a dashed line to skd, drawn from pps[1] back toward pps[0]. For an integer length L
        /// it splits the line into 2n+1 equal parts with n = ⌊√L⌋ and draws the even parts. For
        /// example, L = 100 gives n = 10 and 21 parts of about 4.76, so there are 11 dashes with
        /// the last ending exactly at pps[0]. A length below 1 gives a single dash.
        /// </summary>
        private void xux(System.Windows.Ink.StrokeCollection skd, System.Windows.Input.StylusPointCollection pps)
        {

            System.Windows.Input.StylusPoint item = default(System.Windows.Input.StylusPoint);
            System.Windows.Ink.DrawingAttributes drawingAttributes = this.inkCanvas.DefaultDrawingAttributes.Clone();
            System.Windows.Ink.Stroke stroke;
            double angle = this.GetAngle(pps[0], pps[1]);
            double length = (int)System.Math.Pow(System.Math.Pow(pps[0].X - pps[1].X, 2.0) + System.Math.Pow(pps[0].Y - pps[1].Y, 2.0), 0.5);
            int n = (int)System.Math.Pow(length, 0.5);
            length /= 2 * n + 1;
            for (int i = 0; i < n + 1; i++)
            {
                System.Windows.Input.StylusPointCollection stylusPointCollection = new System.Windows.Input.StylusPointCollection();
                item.X = pps[1].X - 2 * i * length * System.Math.Cos(angle);
                item.Y = pps[1].Y - 2 * i * length * System.Math.Sin(angle);
                stylusPointCollection.Add(item);
                item.X = pps[1].X - (2 * i + 1) * length * System.Math.Cos(angle);
                item.Y = pps[1].Y - (2 * i + 1) * length * System.Math.Sin(angle);
                stylusPointCollection.Add(item);
                stroke = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
                stroke.DrawingAttributes.IgnorePressure = true;
                skd.Add(stroke);
            }
        }
        /// <summary>
        /// Calls shan, then draws a dashed line between the first two points of st. The count comes
        /// from the bounds diagonal D as n = ⌊(D + 10)^0.75 / 4⌋, and dash k runs from 2k/(2n+1) to
        /// (2k+1)/(2n+1) of the way. For example, D = 100 gives n = 8 and 9 dashes over 17 parts.
        /// Any later points of st are ignored.
        /// </summary>
        private void xux(System.Windows.Ink.Stroke st)
        {
            this.shan();
            System.Windows.Input.StylusPointCollection stylusPoints = st.StylusPoints;
            System.Windows.Input.StylusPointCollection stylusPointCollection;
            System.Windows.Input.StylusPoint item = default(System.Windows.Input.StylusPoint);
            System.Windows.Ink.StrokeCollection strokeCollection = new System.Windows.Ink.StrokeCollection();
            double diagonal = System.Math.Sqrt(System.Math.Pow(st.GetBounds().Width, 2.0) + System.Math.Pow(st.GetBounds().Height, 2.0));
            long n = (int)(System.Math.Pow(diagonal + 10.0, 0.75) / 4.0);
            long parts = 2L * n + 1L;
            for (long k = 0L; k < n + 1L; k += 1L)
            {
                System.Windows.Ink.DrawingAttributes drawingAttributes = new System.Windows.Ink.DrawingAttributes();
                drawingAttributes.Width = this.inkCanvas.DefaultDrawingAttributes.Width;
                drawingAttributes.Height = drawingAttributes.Width;
                drawingAttributes.Color = this.inkCanvas.DefaultDrawingAttributes.Color;
                stylusPointCollection = new System.Windows.Input.StylusPointCollection();
                item.X = stylusPoints[0].X * (parts - 2L * k) / parts + stylusPoints[1].X * (2L * k) / parts;
                item.Y = stylusPoints[0].Y * (parts - 2L * k) / parts + stylusPoints[1].Y * (2L * k) / parts;
                stylusPointCollection.Add(item);
                item.X = stylusPoints[0].X * (parts - 2L * k - 1L) / parts + stylusPoints[1].X * (2L * k + 1L) / parts;
                item.Y = stylusPoints[0].Y * (parts - 2L * k - 1L) / parts + stylusPoints[1].Y * (2L * k + 1L) / parts;
                stylusPointCollection.Add(item);
                st = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
                st.DrawingAttributes.IgnorePressure = true;
                strokeCollection.Add(st);
            }
            this.inkCanvas.Strokes.Add(strokeCollection);
        }
        #endregion
        #region 线性几何

        /// <summary>
        /// Returns the signed angle at v0 from ray v0→v2 to ray v0→v1, in radians within (-π, π].
        /// The raw difference of two atan2 values lies within (-2π, 2π), so one wrap by 2π is
        /// enough. For example, 170° - (-170°) = 340° wraps to -20°.
        /// </summary>
        public double GetAngle(System.Windows.Point v1, System.Windows.Point v0, System.Windows.Point v2)
        {
            double angle = this.GetAngle(v0, v1) - this.GetAngle(v0, v2);
            if (angle > System.Math.PI)
            {
                angle -= 2d * System.Math.PI;
            }
            if (angle < -System.Math.PI)
            {
                angle += 2d * System.Math.PI;
            }
            return angle;
        }
        public double GetAngle(System.Windows.Input.StylusPoint v1, System.Windows.Input.StylusPoint v2)
        {
            double y = v2.Y - v1.Y;
            double x = v2.X - v1.X;
            return this.GetAngle(y, x);
        }
        public double GetAngle(System.Windows.Point v1, System.Windows.Point v2)
        {
            double y = v2.Y - v1.Y;
            double x = v2.X - v1.X;
            return this.GetAngle(y, x);
        }
        /// <summary>
        /// Atan2 yields radians in [-π, π]. Because screen y grows downward, positive angles turn
        /// clockwise on the canvas.
        /// </summary>
        public double GetAngle(double y, double x)
        {
            return System.Math.Atan2(y, x);
        }
        #endregion
        /// <summary>
        /// Adds a fixed three-point stroke through (11,11), (22,220) and (220,220), using the
        /// default width and colour, and keeps it in stN.
        /// </summary>
        private void button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            System.Windows.Input.StylusPointCollection stylusPointCollection = new System.Windows.Input.StylusPointCollection();
            System.Windows.Input.StylusPoint item = default(System.Windows.Input.StylusPoint);
            System.Windows.Ink.DrawingAttributes drawingAttributes = new System.Windows.Ink.DrawingAttributes();
            item.X = 11d;
            item.Y = 11d;
            stylusPointCollection.Add(item);
            item.X = 22d;
            item.Y = 220d;
            stylusPointCollection.Add(item);
            item.X = 220d;
            item.Y = 220d;
            stylusPointCollection.Add(item);
            drawingAttributes.Width = this.inkCanvas.DefaultDrawingAttributes.Width;
            drawingAttributes.Height = drawingAttributes.Width;
            drawingAttributes.Color = this.inkCanvas.DefaultDrawingAttributes.Color;
            this.stN = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
            this.inkCanvas.Strokes.Add(this.stN);
        }
        /// <summary>
        /// Writes only once Nedit has reached 2, then zeroes it, so the next save needs new edits
        /// counted first. Rendering needs el's margin at zero and the view scrolled to the top;
        /// DoEvents lets layout apply both before the snapshot, and both are restored afterwards.
        /// The canvas is drawn over a rectangle filled with its background colour, so the PNG has
        /// no transparent areas. The background must be a SolidColorBrush. Errors while writing the
        /// file are swallowed.
        /// </summary>
        public void SaveImage(string path)
        {
            if (Nedit < 2) return;

            Nedit = 0;

            System.Windows.Thickness thickness = this.el.Margin;
            double y = this.scr.VerticalOffset;
            this.el.Margin = new System.Windows.Thickness(0.0, 0.0, 0.0, 0.0);
            this.scr.ScrollToVerticalOffset(0.0);
            DoEvents();
            System.Windows.Media.Imaging.RenderTargetBitmap renderTargetBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)this.inkCanvas.ActualWidth, (int)this.inkCanvas.ActualHeight, 96.0, 96.0, System.Windows.Media.PixelFormats.Default);
            renderTargetBitmap.Render(this.inkCanvas);
            System.Windows.Rect rect = new System.Windows.Rect(0.0, 0.0,
        renderTargetBitmap.PixelWidth, renderTargetBitmap.PixelHeight);
            System.Windows.Media.DrawingVisual drawingVisual = new System.Windows.Media.DrawingVisual();
            System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawRectangle(new System.Windows.Media.SolidColorBrush(
        (this.inkCanvas.Background as System.Windows.Media.SolidColorBrush).Color),
        null, rect);
            drawingContext.DrawImage(renderTargetBitmap, rect);
            drawingContext.Close();

            System.Windows.Media.Imaging.RenderTargetBitmap renderTargetBitmap2 = new System.Windows.Media.Imaging.RenderTargetBitmap(renderTargetBitmap.PixelWidth, renderTargetBitmap.PixelHeight, 96.0, 96.0, System.Windows.Media.PixelFormats.Pbgra32);
            renderTargetBitmap2.Render(drawingVisual);
            System.Windows.Media.Imaging.PngBitmapEncoder pngBitmapEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();

            pngBitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(renderTargetBitmap2));
            this.el.Margin = thickness;
            this.scr.ScrollToVerticalOffset(y);
            try
            {
                 
                System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
                
                pngBitmapEncoder.Save(fileStream);
                fileStream.Close();
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Replaces a stroke with a tapered tail version. Its last Nweiba points become Nweiba - 1
        /// separate segments whose width is 1.2 * sin(i / Nweiba) times the default, with i = 1 at
        /// the very end. With Nweiba = 10 the tip segment is about 0.12 of the width and the ninth
        /// about 0.94. The remaining points form a smoothed body whose last point is where the
        /// widest tail segment starts. Short strokes, in point count or in tail length, are left as
        /// they are.
        /// </summary>
        private void weiba(System.Windows.Ink.Stroke st)
        {

            System.Windows.Input.StylusPointCollection stylusPoints = st.StylusPoints;
            System.Windows.Input.StylusPointCollection stylusPointCollection;
            System.Windows.Input.StylusPoint item = default(System.Windows.Input.StylusPoint);
            System.Windows.Ink.StrokeCollection strokeCollection = new System.Windows.Ink.StrokeCollection();
            int count = stylusPoints.Count;
            if (count < this.Nweiba * 2)
            {
                return;
            }
            double tailLength = System.Math.Sqrt(System.Math.Pow(stylusPoints[count - 1].X - stylusPoints[count - this.Nweiba - 1].X, 2.0) + System.Math.Pow(stylusPoints[count - 1].Y - stylusPoints[count - this.Nweiba - 1].Y, 2.0));
            if (tailLength < this.Nweiba * 2)
            {
                return;
            }
            for (int i = 1; i < this.Nweiba; i++)
            {
                System.Windows.Ink.DrawingAttributes drawingAttributes = new System.Windows.Ink.DrawingAttributes();
                drawingAttributes.Width = this.inkCanvas.DefaultDrawingAttributes.Width * 1.2 * System.Math.Sin(i * 1.0 / this.Nweiba);
                drawingAttributes.Height = drawingAttributes.Width;
                drawingAttributes.Color = this.inkCanvas.DefaultDrawingAttributes.Color;
                stylusPointCollection = new System.Windows.Input.StylusPointCollection();
                item.X = stylusPoints[count - i].X;
                item.Y = stylusPoints[count - i].Y;
                stylusPointCollection.Add(item);
                item.X = stylusPoints[count - i - 1].X;
                item.Y = stylusPoints[count - i - 1].Y;
                stylusPointCollection.Add(item);
                st = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes);
                st.DrawingAttributes.IgnorePressure = true;
                strokeCollection.Add(st);
            }
            stylusPointCollection = stylusPoints.Clone();
            for (int j = 1; j < this.Nweiba; j++)
            {
                stylusPointCollection.Remove(stylusPointCollection[count - j]);
            }
            System.Windows.Ink.DrawingAttributes drawingAttributes2 = new System.Windows.Ink.DrawingAttributes();
            drawingAttributes2.Width = this.inkCanvas.DefaultDrawingAttributes.Width;
            drawingAttributes2.Height = drawingAttributes2.Width;
            drawingAttributes2.Color = this.inkCanvas.DefaultDrawingAttributes.Color;
            drawingAttributes2.FitToCurve = true;
            st = new System.Windows.Ink.Stroke(stylusPointCollection, drawingAttributes2);
            st.DrawingAttributes.IgnorePressure = true;
            strokeCollection.Add(st);
            this.shan();
            this.inkCanvas.Strokes.Add(strokeCollection);
        }

    }

}
