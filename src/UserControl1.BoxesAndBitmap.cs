/*
 * Runs a whiteboard panel whose teaching boxes and bitmap edits are driven by mouse, key and
 * slider events. A text file beside each slide holds one 20-character record per box: four digits
 * of left, five of top, four of width, four of height and a style letter, ending in CRLF. setF
 * loads that text into tdh, and byyy parses it into the bdbd table and the Border elements.
 * Dragging adds new records, and the sliders rewrite style letters in place. When pngnm is longer
 * than two characters, mouse-up applies the chosen radio-button operation to Img1 over the
 * rectangle pt1–pt2. b2b lifts a region into a floating image and later stamps it back.
 */
namespace peltaza
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Loads the box records for a slide file. The sidecar path comes from swapping the last
        /// three characters for "txt", so "s1.bmp" becomes "s1.txt". The text is ignored when the
        /// slide was written more than 10 seconds after it. Any exception while reading or parsing
        /// is swallowed. A malformed record stops byyy part way, after the old boxes were removed
        /// and tdh and Nbd were replaced, so only the boxes before that record are shown.
        /// </summary>
        public void setF(string f, long i)
        {
            FileInfo f0 = new FileInfo(f);
            DateTime dt1 = f0.LastWriteTime;

            // Assumes a three-character extension; a shorter name would make Substring throw
            // outside the try.
            f = f.Substring(0, f.Length - 3) + "txt";
            if (!File.Exists(f)) return;
            f0 = new FileInfo(f);

            if (dt1 > f0.LastWriteTime.AddSeconds(10)) return;

            try
            {
                if (i == 2)
                {
                    Ftxt = f;
                    StreamReader fu = File.OpenText(f);
                    tdh.Text = fu.ReadToEnd();
                    tdh0 = tdh.Text;
                    fu.Close();

                    // Each record is 20 characters, but the last one may lack its CRLF, so 2 is
                    // added before dividing. For example, 58 characters give (60)/20 = 3 records
                    // and a slider maximum of 2.
                    Bdh.Maximum = (tdh.Text.Length + 2) / 20 - 1;
                    Ibd = 0;
                    // byyy recounts Nbd from the text itself. The value set here only decides
                    // which earlier elements byyy removes first.
                    Nbd = (int)Bdh.Maximum; byyy(1);
                }
                else
                if (i == 1)
                {
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets an absolute zoom of 1.1 raised to (b − 10): b = 10 gives 1, and b = 12 gives 1.21.
        /// </summary>
        public void setB(long b)
        {
            if (inkCanvas.LayoutTransform == null)
            {
                Transform transform = new ScaleTransform(1, 1);
                inkCanvas.LayoutTransform = transform;
            }
            inkCanvas.LayoutTransform = new ScaleTransform(Math.Pow(1.1, b - 10), Math.Pow(1.1, b - 10));
        }
        /// <summary>
        /// Multiplies the current zoom by a step factor and reports whether the step was applied.
        /// The current scale is read back by mapping the point (10,10) through the layout transform
        /// and dividing X by 10, which assumes a pure scale with no offset.
        /// </summary>
        public bool setB(double b)
        {
            Point p3;
            inkCanvas.LayoutTransform.TryTransform(new Point(10, 10), out p3);
            double d11 = p3.X / 10;
            // Only factors within 0.7–1.3 are accepted. Growing stops once the scale is above 3;
            // for example, 1.2 × 1.1 gives 1.32.
            if(b>1.3) return false;
            if(b<0.7) return false;
            if((b>1)&&(d11>3)) return false;
            if((b<1)&&(d11<0)) return false;
            inkCanvas.LayoutTransform = new ScaleTransform(d11 * b, d11 * b);
            return true;
        }

        /// <summary>
        /// Starts a press on the colour strip. It clears the gesture flags and sets dtm half a
        /// second ahead, so image_MouseUp can tell a quick click from a long press.
        /// </summary>
        private void image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            tN = 0;
            dt = 0;
            fangs = false;
            Gdong = false;
            duobx = false;
            pxsbx = false;
            TouchId2 = -1;
            TouchId1st = -1;

            p_image = e.GetPosition(image);
            dtm = DateTime.Now.AddSeconds(0.5);
        }

        /// <summary>
        /// Fills the last selected stroke's outline with a strip colour when the pointer leaves the
        /// strip with a button held. The byte table is read three bytes at a time as R, G, B, and
        /// the slot is taken from the X position.
        /// </summary>
        private void image_MouseLeave(object sender, MouseEventArgs e)
        {
            byte[] b = new byte[] { 255, 255, 255, 255, 0, 255, 255, 255, 0, 0, 255, 255, 255, 0, 0, 0, 255, 0, 0, 0, 255, 127, 127, 127, 127, 0, 127, 127, 127, 0, 0, 127, 127, 127, 0, 0, 0, 127, 0, 0, 0, 127, 0, 47, 0, 0, 0, 0 };

            if (e.LeftButton == MouseButtonState.Released & e.RightButton == MouseButtonState.Released)
                return;

            p = e.GetPosition(image);
            tN = 0;

            // The strip is split into 16 equal slots. With width 320 and X = 50, the slot is 2, so
            // bytes 6–8 are read. A pointer that leaves past either end takes the end slot.
            int clrN = (int)(p.X * 16.0 / image.Width);
            clrN = Math.Min(Math.Max(clrN, 0), 15) * 3; p.X = 0;

            System.Windows.Media.Color c; c = new System.Windows.Media.Color();

            c.R = b[clrN]; c.G = b[clrN + 1]; c.B = b[clrN + 2]; c.A = 255;

            if (inkCanvas.Strokes.Count < 1) return;

            if (sksel == null) return;

            if (sksel.Count < 1) return;

            double l = sksel.GetBounds().Left;
            double t0 = sksel.GetBounds().Top;

            Polygon pg = new Polygon();
            System.Windows.Point p44 = new System.Windows.Point();
            System.Windows.Media.PointCollection pgs = pg.Points;

            StylusPointCollection edp = sksel[sksel.Count - 1].StylusPoints;
            // If the last selected stroke has fewer than three points it cannot outline an area,
            // so the stroke before it is used instead.
            if (sksel.Count > 1)
                if (sksel[sksel.Count - 1].StylusPoints.Count < 3)
                {
                    edp = sksel[sksel.Count - 2].StylusPoints;
                }

            for (int u = 0; u < edp.Count; u++)
            {
                // Points are made relative to the selection's top-left corner, and the Margin then
                // moves the polygon back into place.
                p44.X = edp[u].X - l; p44.Y = edp[u].Y - t0;
                pgs.Add(p44);
            }
            pg.Points = pgs;
            pg.Margin = new System.Windows.Thickness(l, t0, 0, 0);
            pg.Fill = new SolidColorBrush(c);
            inkCanvas.Children.Add(pg);

            StrokeCollection sc = new StrokeCollection();
            sc.Add(StrokeN(0, -25, 0)); inkCanvas.Strokes.Add(sc);
        }

        /// <summary>
        /// A right-click on the strip sets the background colour from the slot under the last
        /// press. Marking the event handled stops the menu from opening; while cy is set, the menu
        /// is left alone.
        /// </summary>
        private void image_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            int clrN = (int)(p_image.X * 16.0 / image.Width);

            if (cy) return;
            SetColourSlot(clrN, 2); e.Handled = true;
        }

        private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            p = e.GetPosition(image);

            tN = 0;

            int clrN = (int)(p.X * 16.0 / image.Width);

            // Releasing before the dtm deadline sets the ink colour (mode 1). A longer press sets
            // the background instead (mode 2).
            if (DateTime.Now < dtm)
            {
                SetColourSlot(clrN, 1);
            }
            else
                SetColourSlot(clrN, 2);
        }
        /// <summary>
        /// Applies colour slot clr, in the same 16-slot byte layout as above. Mode 1 sets the ink
        /// colour, moves ec under the slot, and recolours the selected strokes while in Select
        /// mode. Mode 2 sets the canvas background and gives bd a border whose channels are each
        /// shifted by 0x80.
        /// </summary>
        public void SetColourSlot(int clr, int n)
        {
            byte[] b = new byte[] { 255, 255, 255, 255, 0, 255, 255, 255, 0, 0, 255, 255, 255, 0, 0, 0, 255, 0, 0, 0, 255, 127, 127, 127, 127, 0, 127, 127, 127, 0, 0, 127, 127, 127, 0, 0, 0, 127, 0, 0, 0, 127, 0, 47, 0, 0, 0, 0 };

            // From here on, clr is a byte offset (slot × 3), and this offset is what colour1
            // stores. The 6.66 factor therefore steps ec about 20 units per slot.
            clr = clr * 3; p.X = 0;

            System.Windows.Media.Color c;
            c = new System.Windows.Media.Color();

            if (n == 1) Canvas.SetLeft(ec, clr * 6.66 + Canvas.GetLeft(image) + 4.6);

            c.R = b[clr]; c.G = b[clr + 1]; c.B = b[clr + 2]; c.A = 255;

            if (n == 1)
            {
                inkCanvas.DefaultDrawingAttributes.Color = c; colour1 = clr;
                if (inkCanvas.EditingMode == InkCanvasEditingMode.Select)
                {
                    for (int i = 0; i < sksel.Count; i++)
                        sksel[i].DrawingAttributes.Color = c;
                }
            }
            if (n == 2)
            {
                inkCanvas.Background = new SolidColorBrush(c); colour1 = clr;
                c.A = (byte)((555 + c.R + c.G + c.B) / 1);
                // Each channel is rotated by half the range, so 255 becomes 127 and 0 becomes 128.
                // This keeps the border distinct from the new background.
                c.R = (byte)((c.R + 0x80) % 256);
                c.G = (byte)((c.G + 0x80) % 256);
                c.B = (byte)((c.B + 0x80) % 256);
                bd.BorderBrush = new SolidColorBrush(c);
            }
        }
        /// <summary>
        /// Switches the key-handling mode to ppt, selects colour slot 4 as the ink, and resets cgn
        /// to index 1 through gaoji.
        /// </summary>
        public void pptma(bool v)
        {
            ppt = v; SetColourSlot(4, 1); gaoji = 1; cgn.SelectedIndex = gaoji;
        }
        private void richT0_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void byy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            byyy(0);
        }

        /// <summary>
        /// Redraws the boxes filled and makes the current text the baseline that bqx_Click
        /// restores. It also restarts the reveal sequence at box 0.
        /// </summary>
        private void byy2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            byyy(1);
            tdh0 = tdh.Text; Ibd = 0; cgn.SelectedIndex = gaoji;
        }

        /// <summary>
        /// Restores the text saved at the last load or commit and removes the box borders. The
        /// numbered labels (Bd3) are left in place.
        /// </summary>
        private void bqx_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            tdh.Text = tdh0;
            for (int t = 0; t < Nbd; t++)
            {
                inkCanvas.Children.Remove(Bd[t]);
                inkCanvas.Children.Remove(Bd2[t]);
            }
            cgn.SelectedIndex = gaoji;
        }
        /// <summary>
        /// Rebuilds every box from tdh's text. Elements from the previous Nbd are removed first,
        /// and Border objects are reused once created. sty 1 covers each box with the background
        /// colour. sty 0 draws outlines and adds a numbered label per box. int.Parse throws on
        /// non-digit fields, and this method does not catch it.
        /// </summary>
        void byyy(int sty)
        {
            string s;

            for (int u = 0; u < Nbd; u++)
            {
                inkCanvas.Children.Remove(Bd[u]);
                inkCanvas.Children.Remove(Bd2[u]);
                inkCanvas.Children.Remove(Bd3[u]);
            }

            s = tdh.Text;
            string s2;

            // The record count guarantees the text is at least 20·Nbd − 2 long, so the
            // 18-character Substring of the last record always fits.
            Nbd = (s.Length + 2) / 20;
            for (int i = 0; i < Nbd; i++)
            {
                s2 = s.Substring(i * 20, 18);
                bdbd[i, 0] = int.Parse(s2.Substring(0, 4));
                bdbd[i, 1] = int.Parse(s2.Substring(4, 5));
                bdbd[i, 2] = int.Parse(s2.Substring(9, 4));
                bdbd[i, 3] = int.Parse(s2.Substring(13, 4));

                // The style letter minus 'a' packs two values: bdbd[i,4] = k / 8 and bdbd[i,5] = k
                // % 8. For example, 'k' gives 10, which becomes 1 and 2.
                bdbd[i, 4] = s2[17] - 'a';
                bdbd[i, 5] = bdbd[i, 4] % 8;
                bdbd[i, 4] = bdbd[i, 4] / 8;

                if (Bd[i] == null) Bd[i] = new Border();
                inkCanvas.Children.Add(Bd[i]);

                if (sty == 1)
                {
                    System.Windows.Media.Color color = ((System.Windows.Media.SolidColorBrush)(inkCanvas.Background)).Color;
                    // Values 2, 3, 6 and 7 in bdbd[i,5] make the cover slightly translucent (alpha
                    // 230), so faint content shows through.
                    if ((bdbd[i, 5] % 4) > 1) color.A = 230;
                    Bd[i].Background = new SolidColorBrush(color);
                    Bd[i].BorderBrush = new SolidColorBrush(inkCanvas.DefaultDrawingAttributes.Color);
                    // Bit 1 of bdbd[i,4] draws a 2-unit bottom line on the box.
                    Bd[i].BorderThickness = new Thickness(0, 0, 0, ((bdbd[i, 4] & 1) > 0) ? 2 : 0);
                }
                else
                {
                    Bd[i].Background = null;
                    Bd[i].BorderBrush = new SolidColorBrush(inkCanvas.DefaultDrawingAttributes.Color);
                    Bd[i].BorderThickness = new Thickness(0.8, 1, 0.8, ((bdbd[i, 4] & 1) > 0) ? 2 : 0);
                }
                Bd[i].Margin = new Thickness(bdbd[i, 0], bdbd[i, 1], 0, 0);
                Bd[i].Width = bdbd[i, 2];
                Bd[i].Height = bdbd[i, 3];

                if (Bd2[i] == null) Bd2[i] = new Border();
                inkCanvas.Children.Add(Bd2[i]);
                if (sty == 1)
                {
                    Bd2[i].Background = inkCanvas.Background.Clone();
                    Bd2[i].BorderBrush = new SolidColorBrush(inkCanvas.DefaultDrawingAttributes.Color);
                    Bd2[i].BorderThickness = new Thickness(0, 0, 0, ((bdbd[i, 4] & 2) > 0) ? 2 : 0);
                }
                else
                {
                    Bd2[i].BorderBrush = new SolidColorBrush(inkCanvas.DefaultDrawingAttributes.Color);
                    Bd2[i].BorderThickness = new Thickness(0.8, 1, 0.8, ((bdbd[i, 4] & 2) > 0) ? 2 : 0);
                }
                Bd2[i].Width = bdbd[i, 2];
                // Bd2 is 2 units tall when bit 2 of bdbd[i,4] is set and 0 otherwise. The margin
                // below sits it on the box's bottom edge.
                Bd2[i].Height = bdbd[i, 4] / 2 % 2 * 2;
                Bd2[i].Margin = new Thickness(bdbd[i, 0], bdbd[i, 1] + bdbd[i, 3] - Bd2[i].Height, 0, 0);

                if (sty == 0)
                {
                    if (Bd3[i] == null) Bd3[i] = new Label();
                    inkCanvas.Children.Add(Bd3[i]);
                    Bd3[i].Content = "" + i;
                    Bd3[i].FontSize = 20;
                    Bd3[i].Margin = new Thickness(bdbd[i, 0], bdbd[i, 1], 0, 0);
                }
            }
        }
        private void inkCanvas_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }
        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Keys are compared by their Key names, and each pair triggers the same action.
        /// Nothing is handled when cgn is past index 2. In ppt mode only the paging pairs are
        /// passed to ev1.
        /// </summary>
        public void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (cgn.SelectedIndex > 2) return;

            Key key = e.Key;
            if (ppt)
            {
                if ((key == Key.PageUp) | (key == Key.Up)) ev1(7, "n");
                if ((key == Key.PageDown) | (key == Key.Down)) ev1(7, "pr");
                return;
            }
            Console.WriteLine("KeyEventArgse.Key: " + (int)key);

            if ((key == Key.Enter) || (key == Key.B)) cgn.SelectedIndex = (cgn.SelectedIndex + 1) % 3;
            if ((key == Key.Back) || (key == Key.Tab)) shan();
            if ((key == Key.PageUp) || (key == Key.Up)) buttonXy_Click(null, null);
            if ((key == Key.PageDown) || (key == Key.Down)) buttonSy_Click(null, null);
            if ((key == Key.OemComma) || (key == Key.VolumeUp))
            {
                // Sets dtm half a second ahead so that buttonP_Click takes its forward branch
                // rather than stepping back.
                sji = 2; dtm = DateTime.Now.AddSeconds(0.5); buttonP_Click(null, null); sji = 0;
            }
            // Outside bitmap editing, and while tadd is hidden, keys are marked handled so they do
            // not reach other controls.
            if ((pngnm.Length < 3) && (tadd.Visibility == Visibility.Hidden))
                e.Handled = true;

            if (szyds == null) return;
            if (!szyd) return;
            if (szyds.Count == 0) return;
            // These keys nudge the szyds strokes 5 units: right for Key.Right, left for the others.
            if ((key == Key.Left) || (key == Key.Right) || (key == Key.System))
            {
                Matrix myMatrix = new Matrix();
                myMatrix.OffsetX = iif(key == Key.Right, 5, -5);
                szyds.Transform(myMatrix, false);
            }
        }
        /// <summary>
        /// Returns v1 when tj is true, otherwise v2. The int overload below does the same.
        /// </summary>
        double iif(bool tj, double v1, double v2)
        {
            if (tj)
            {
                return v1;
            }
            else
                return v2;
        }
        int iif(bool tj, int v1, int v2)
        {
            if (tj)
            {
                return v1;
            }
            else
                return v2;
        }

        /// <summary>
        /// Steps backward through the reveal. If a capture beyond the first is shown, it reloads
        /// the previous "zp" bitmap. The current box is restored to its full recorded size, and Ibd
        /// moves back but never below 0.
        /// </summary>
        private void buttonP_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (captri > 1)
            {
                this.captri = this.captri - 1;
                inkCanvas_del();
                setP("zp" + captri + ".bmp");
            }
            if (Ibd > -1) if (Ibd < Nbd)
                {
                    Bd[Ibd].Margin = new Thickness(bdbd[Ibd, 0], bdbd[Ibd, 1], 0, 0);
                    Bd[Ibd].Width = bdbd[Ibd, 2];
                    Bd[Ibd].Height = bdbd[Ibd, 3];
                    if (Ibd > 0) Ibd--;
                }

            // buttonP_Click calls this with a null e, so the try keeps that call from failing when
            // e.Handled is set.
            try
            {
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Steps forward. It first advances through the captures up to captrN, then works through
        /// the boxes. Within the dtm deadline, it scrolls box Ibd into view and starts
        /// revealTimer; otherwise it steps back.
        /// </summary>
        private void buttonP_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.captri < this.captrN)
            {
                this.captri = this.captri + 1;
                inkCanvas_del();
                setP("zp" + captri + ".bmp");
            }
            else if (Ibd > -1) if (Ibd < Nbd)
                {
                    if (DateTime.Now < dtm)
                    {
                        // When the box's bottom is below the view, it scrolls so the bottom shows
                        // with 50 units to spare. Example: top 900, height 100, view 600 tall
                        // gives an offset of 450.
                        if (bdbd[Ibd, 1] + bdbd[Ibd, 3] > scr.VerticalOffset + scr.Height)
                            scr.ScrollToVerticalOffset(bdbd[Ibd, 1] + bdbd[Ibd, 3] - scr.Height + 50);

                        if (bdbd[Ibd, 1] < scr.VerticalOffset)
                            scr.ScrollToVerticalOffset(bdbd[Ibd, 1]);
                        revealTimer.IsEnabled = true;
                    }
                    else buttonP_ContextMenuOpening(null, null);

                }
        }

        /// <summary>
        /// When exactly the style letter (offset 17 of a record) is selected, its value is loaded
        /// into the two sliders. s0124E stops the sliders from being reloaded while they write the
        /// letter back.
        /// </summary>
        private void tdh_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (tdh.SelectionLength == 0)
            {
                s0124E = false;
            }
            else
            if ((tdh.SelectionLength == 1) & (tdh.SelectionStart % 20 == 17))
            {
                int k = tdh.Text[tdh.SelectionStart] - 'a';
                if (!s0124E) s012.Value = (k / 8);
                if (!s0124E) s0124.Value = (k % 8); s0124E = true;

                s0124.ToolTip = "" + s0124.Value; labs.Content = s0124.ToolTip;
            }
            else
            {
                s0124E = false; labs.Content = "";
            }
        }

        private void s0124_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (tdh.SelectionLength != 1) return;
            if (tdh.SelectionStart % 20 != 17) return;
            if (!s0124E) return;
            s0124.ToolTip = "" + s0124.Value;
            labs.Content = s0124.ToolTip;
            // 97 is 'a', so s012 = 1 and s0124 = 2 write 'k', the reverse of the split in byyy.
            tdh.SelectedText = ((char)(97 + (s012.Value * 8) + s0124.Value)) + "";
        }

        /// <summary>
        /// Highlights record Bdh.Value. bb is drawn one unit outside the box on every side, and the
        /// record's 18 data characters are selected in tdh.
        /// </summary>
        private void Bdh_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            string s;

            s = tdh.Text;

            if (s.Length < Bdh.Value * 20 + 18) return;

            s = s.Substring((int)Bdh.Value * 20, 18);
            bb.Margin = new Thickness(int.Parse(s.Substring(0, 4)) - 1, int.Parse(s.Substring(4, 5)) - 1, 0, 0);
            bb.Width = int.Parse(s.Substring(9, 4)) + 2;
            bb.Height = int.Parse(s.Substring(13, 4)) + 2;

            tdh.Focus(); tdh.SelectionStart = (int)Bdh.Value * 20; tdh.SelectionLength = 18;
        }

        /// <summary>
        /// While the left button is held during bitmap editing or in "动画" mode, the drag updates
        /// the preview. In line mode, stN's end point follows the pointer. Otherwise bb grows
        /// toward the pointer, but only right and down from its corner.
        /// </summary>
        private void inkCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (((pngnm.Length > 2) | (CGNText == "动画")) & e.LeftButton == MouseButtonState.Pressed)
            {
                if (pngnm.Length > 2) if (!MouseC(sender, 4)) return;

                if (radioX.IsChecked.Value)
                {
                    return;
                }
                if (radioZX.IsChecked.Value)
                {
                    pp.X = e.GetPosition(inkCanvas).X;
                    pp.Y = e.GetPosition(inkCanvas).Y;
                    stN.StylusPoints[1] = pp;
                }
                else
                {
                    if (e.GetPosition(inkCanvas).X > 1 + bb.Margin.Left) bb.Width = e.GetPosition(inkCanvas).X - bb.Margin.Left;
                    if (e.GetPosition(inkCanvas).Y > 1 + bb.Margin.Top) bb.Height = e.GetPosition(inkCanvas).Y - bb.Margin.Top;
                }
            }
        }

        /// <summary>
        /// First stamps any floating region back into the bitmap. Resetting dtm to now makes the
        /// forward button's deadline already expired.
        /// </summary>
        private void inkCanvas_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (yidksed > 0)
            {
                b2b(2);
                yidksed = 0;
            }

            image2.Visibility = System.Windows.Visibility.Hidden;

            dtm = DateTime.Now;
            Console.WriteLine("dtm.Second:" + dtm.Second);

            PasY = e.GetPosition(inkCanvas).Y + 200;
            if (pngnm.Length > 2)
            {
                pt1 = e.GetPosition(inkCanvas);

                if (radioX.IsChecked.Value)
                {
                    bb.Width = 1;
                    bb.Height = 1;
                }
                else
                    inkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;

                if (radioZX.IsChecked.Value)
                {
                    bb.Width = 1;
                    bb.Height = 1;

                    zhixian(pt1.X, pt1.Y, pt1.X + 10, pt1.Y);
                    pp.X = pt1.X - 0;
                    pp.Y = pt1.Y;
                    stN.StylusPoints[1] = pp;

                    // Takes the RGB of clor but keeps the stroke's existing alpha.
                    System.Windows.Media.Color c = stN.DrawingAttributes.Color;
                    c.R = clor.R;
                    c.G = clor.G;
                    c.B = clor.B;
                    stN.DrawingAttributes.Color = c;
                }

                MouseC(sender, e);

                bb.Margin = new Thickness(e.GetPosition(inkCanvas).X, e.GetPosition(inkCanvas).Y, 0, 0);
                bb.Width = 1; bb.Height = 1;
            }
            if (CGNText == "动画")
            {
                bb.Width = 1;
                bb.Height = 1;
                // New boxes may only be inserted at a record boundary, meaning the caret is a
                // multiple of 20.
                if ((tdh.SelectionStart % 20 > 0) | (tdh.SelectionStart % 20 > 0))
                {
                    MessageBox.Show("文本框选择的位置不合理，需要重新选择位置添加。", "重新添加。");
                    return;
                }
                bb.Margin = new Thickness(e.GetPosition(inkCanvas).X, e.GetPosition(inkCanvas).Y, 0, 0);
            }
        }

        private void inkCanvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point ppe;
            ppe = e.GetPosition(scr);

            // YJie is set when the pointer is within 5 units of the left or top edge, or 35 units
            // of the right or bottom edge.
            if ((ppe.X < 5) | (ppe.Y < 5) | (ppe.X > scr.Width - 35) | (ppe.Y > scr.Height - 35))
            {
                YJie = true;
            }
            else
                YJie = false;
            Console.WriteLine(YJie);

            if (CGNText == "动画")
            {
                // Builds a record with field widths 4, 5, 4 and 4, matching what byyy parses. 'q'
                // gives style 16, so bdbd[,4] = 2 (bottom strip on Bd2) and bdbd[,5] = 0.
                string sd01 = I0(bb.Margin.Left, 4) + I0(bb.Margin.Top, 5) + I0(bb.Width, 4) + I0(bb.Height, 4) + "q\r\n";
                if ((tdh.SelectionStart % 20 == 0) & (tdh.SelectionLength % 20 == 0))
                {
                }
                else
                {
                    // If the caret or selection is not aligned to whole records, the new record is
                    // appended at the end instead.
                    tdh.SelectionStart = tdh.Text.Length;
                }
                // A drag of 2 units or less is treated as a click and adds no record.
                if (bb.Width > 2)
                {
                    tdh.SelectedText = sd01; tdh.SelectionStart += 20;
                    byyy(0);
                    tdh.SelectionStart += 20; Bdh.Maximum = Bdh.Maximum = (tdh.Text.Length + 2) / 20 - 1;
                }
            }
            if (pngnm.Length > 2)
            {
                if (!MouseC(sender, 4)) return;

                MouseC(sender, e);
                Nedit++;

                // Maps the checked tool to an operation code, where later checks win. 1 means AND
                // with clor, 2 OR, 3 fill, 4 restore from Img00, 5 brighten or darken, 6 move or
                // copy, 8 invert, 11 line.
                int n = 0;
                if (radioYu.IsChecked.Value) n = 1;
                if (radioH.IsChecked.Value) n = 2;
                if (radioGL.IsChecked.Value) n = 5;
                if (radioJH.IsChecked.Value) n = 5;
                if (radioFS.IsChecked.Value) n = 8;
                if (radioHs.IsChecked.Value) n = 3;
                if (radioYss.IsChecked.Value) n = 4;
                if (radioYD.IsChecked.Value) n = 6;
                if (radioFZ.IsChecked.Value) n = 6;
                if (radioZX.IsChecked.Value) n = 11;

                pt2 = e.GetPosition(inkCanvas);
                // The pixel at (1,1) is taken as the background colour. AND, OR and
                // brighten/darken skip pixels that match it.
                System.Drawing.Color cY = Img1.GetPixel(1, 1);

                if (!radiozi.IsChecked.Value & n != 11)
                {
                    //不是输入文字或画直线的话，就不出现从左下往右上拉的情况。
                    if (pt1.Y >= pt2.Y) return;
                    if (pt1.X >= pt2.X) return;
                }

                if (Img02 != null)
                {
                    Img02.Dispose();
                }

                // Keeps a copy of the bitmap from before this edit, and the previous copy is
                // disposed first.
                Img02 = (System.Drawing.Bitmap)Img1.Clone();

                if (radiozi.IsChecked.Value)
                {
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Img1);
                    System.Drawing.Font f = FD.Font;
                    System.Drawing.Brush b = new System.Drawing.SolidBrush(clor);

                    if (tadd.Text.Length > 0)
                    {
                        g.DrawString(tadd.Text, f, b, (float)pt2.X, (float)pt2.Y);
                    }
                    g.Dispose(); b.Dispose();
                    tadd.Visibility = System.Windows.Visibility.Hidden;
                    radioYD.IsChecked = true;//等于有移动操作了
                }
                else
                if (n == 11)
                {
                    StylusPointCollection edp = stN.StylusPoints;
                    inkCanvas.Strokes.Remove(stN);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Img1);
                    System.Drawing.Pen pen = new System.Drawing.Pen(clor, (float)inkCanvas.DefaultDrawingAttributes.Width);

                    g.DrawLine(pen, (float)edp[0].X, (float)edp[0].Y, (float)edp[1].X, (float)edp[1].Y);
                    g.Dispose(); pen.Dispose();
                }
                else if (n == 6)
                {
                    b2b(1);
                }
                else
                {
                    for (int y = (int)pt1.Y; y < (int)pt2.Y; y++)
                    {
                        for (int x = (int)pt1.X; x < (int)pt2.X; x++)
                        {
                            // Coordinates outside the bitmap end the scan of that row.
                            if (y < 0 | x < 0 | x >= Img1.Width | y >= Img1.Height) { break; }
                            if (n == 3)
                            {
                                Img1.SetPixel(x, y, clor);
                            }
                            else
                            if (n == 4)
                            {
                                Img1.SetPixel(x, y, Img00.GetPixel(x, y));
                            }
                            else
                            {
                                System.Drawing.Color cX;
                                cX = Img1.GetPixel(x, y);
                                if (n == 8)
                                {
                                    cX = System.Drawing.Color.FromArgb(cX.A, 255 - cX.R, 255 - cX.G, 255 - cX.B);
                                    // An inverted pixel that comes out black is replaced with the
                                    // background colour.
                                    if (cX == System.Drawing.Color.FromArgb(cX.A, 0, 0, 0)) cX = cY; Img1.SetPixel(x, y, cX);
                                }
                                else
                                if (cY != cX)
                                {
                                    if (n == 1)
                                    {
                                        // ARGB values are combined bitwise, alpha included. For
                                        // example, (255,200,100) AND (0,255,255) gives
                                        // (0,200,100).
                                        Img1.SetPixel(x, y, System.Drawing.Color.FromArgb(cX.ToArgb() & clor.ToArgb()));
                                    }
                                    else if (n == 2)
                                    {
                                        Img1.SetPixel(x, y, System.Drawing.Color.FromArgb(cX.ToArgb() | clor.ToArgb()));
                                    }
                                    else if (n == 5)
                                    {
                                        if (radioGL.IsChecked.Value)
                                        {
                                            Img1.SetPixel(x, y, System.Drawing.Color.FromArgb(cX.A, c2(cX.R), c2(cX.G), c2(cX.B)));
                                        }
                                        else
                                            Img1.SetPixel(x, y, System.Drawing.Color.FromArgb(cX.A, c1(cX.R), c1(cX.G), c1(cX.B)));
                                    }
                                }
                            }
                        }
                    }
                }
                Img121(Img1);
            }
        }
        /// <summary>
        /// Brightens a channel: values under 128 are doubled, so 100 becomes 200, and higher values
        /// become 255.
        /// </summary>
        int c2(int v0)
        {
            if (v0 < 128)
            {
                return v0 * 2 + 0;
            }
            return 255;
        }
        /// <summary>
        /// Darkens a channel: values above 127 map to 2v − 255, so 200 becomes 145, and lower
        /// values become 0.
        /// </summary>
        int c1(int v0)
        {
            if (v0 > 127)
            {
                return v0 * 2 - 255;
            }
            return 0;
        }

        /// <summary>
        /// Copies FD's font to tadd. Points are converted to WPF units by 96/72, so a 12 pt font
        /// becomes 16.
        /// </summary>
        private void tadd_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            if (FD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tadd.FontFamily = new System.Windows.Media.FontFamily(FD.Font.Name);
                tadd.FontSize = FD.Font.Size * 96.0 / 72.0;
                tadd.FontWeight = FD.Font.Bold ? FontWeights.Bold : FontWeights.Regular;
                tadd.FontStyle = FD.Font.Italic ? FontStyles.Italic : FontStyles.Normal;

                TextDecorationCollection tdc = new TextDecorationCollection();
                if (FD.Font.Underline) tdc.Add(System.Windows.TextDecorations.Underline);
                if (FD.Font.Strikeout) tdc.Add(System.Windows.TextDecorations.Strikethrough);
                tadd.TextDecorations = tdc;


            }
        }

        /// <summary>
        /// fromb 1 lifts the pt1–pt2 region of Img1 into image2m and shows it in image2. When
        /// moving rather than copying, the source is cleared to the pixel-(1,1) colour. fromb 2
        /// stamps image2m back at image2's current position. yidksed records whether the lift was a
        /// move (1) or a copy (2), which overrides radioFZ at stamp time.
        /// </summary>
        private void b2b(int fromb)
        {
            bool keepSource = radioFZ.IsChecked.Value;
            if (yidksed == 2) keepSource = true;
            if (yidksed == 1) keepSource = false;

            bool b = chkTM.IsChecked.Value;
            if (fromb == 1) if (image2m != null) image2m.Dispose();
            if (fromb == 1) image2m = new System.Drawing.Bitmap((int)pt2.X - (int)pt1.X, (int)pt2.Y - (int)pt1.Y);
            int m = Img1.Height;
            int m2 = Img1.Width;
            System.Drawing.Color c = Img1.GetPixel(1, 1);
            System.Drawing.Color pixel = Img1.GetPixel(1, 1);
            System.Drawing.Color c3 = Img1.GetPixel(1, 1);

            int x = (int)pt1.X;
            int y = (int)pt1.Y;
            int x2 = (int)pt2.X;
            int y2 = (int)pt2.Y;

            if (fromb == 2)
            {
                x = (int)image2.Margin.Left;
                y = (int)image2.Margin.Top;
                x2 = x + (int)image2.Width;
                y2 = y + (int)image2.Height;

            }

            // The loops stop one short of x2 and y2, so the region's last row and column are not
            // transferred.
            for (int y4 = y; y4 < y2 - 1; y4++)
            {
                for (int x4 = x; x4 < x2 - 1; x4++)
                {
                    try
                    {
                        if (y4 < 0 | x4 > m2 - 1 | y4 > m - 1) continue;
                        if (b)
                        {
                            if (fromb == 1)
                            {
                                pixel = Img1.GetPixel(x4, y4);
                                if (!keepSource) Img1.SetPixel(x4, y4, c);
                                // With chkTM checked, background-coloured pixels are lifted as
                                // fully transparent.
                                if (pixel == c) pixel = System.Drawing.Color.FromArgb(0);

                                image2m.SetPixel(x4 - x, y4 - y, pixel);
                            }
                            else
                            {
                                pixel = image2m.GetPixel(x4 - x, y4 - y);
                                c3 = Img1.GetPixel(x4, y4);
                                // Pixels that are nearly transparent are skipped. Other pixels
                                // replace background pixels directly and are blended 2:1 over
                                // anything else. For example, new R 90 over old R 30 gives 70.
                                if (pixel.A < 200) continue;
                                if (c3 == c) Img1.SetPixel(x4, y4, pixel);
                                else
                                {
                                    pixel = System.Drawing.Color.FromArgb(0xff,
                                        (pixel.R * 2 / 3 + c3.R / 3), (pixel.G * 2 / 3 + c3.G / 3), (pixel.B * 2 / 3 + c3.B / 3));
                                    Img1.SetPixel(x4, y4, pixel);
                                }
                            }
                        }
                        else
                        {
                            if (fromb == 1)
                            {
                                pixel = Img1.GetPixel(x4, y4);
                                image2m.SetPixel(x4 - x, y4 - y, pixel);
                                if (!keepSource) Img1.SetPixel(x4, y4, c);
                            }
                            else
                            {
                                pixel = image2m.GetPixel(x4 - x, y4 - y);
                                Img1.SetPixel(x4, y4, pixel);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            if (fromb == 1)
            {

                System.Windows.Media.Imaging.BitmapImage bi = Bitmap2BitmapImage(image2m);
                image2.Source = bi; image2.Height = bi.Height; image2.Width = bi.Width;
                yidksed = 1; if (keepSource) yidksed = 2;
                image2.Margin = new Thickness(pt1.X, pt1.Y, 0, 0);

                image2.Visibility = Visibility.Visible;
            }
            else
            {
                image1.Source = Bitmap2BitmapImage(Img1);
            }
        }


    }
}
