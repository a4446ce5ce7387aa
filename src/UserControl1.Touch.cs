/*
 * Turns raw touch input on the ink canvas into shape strokes, freehand lines, scrolling, pinch
 * zoom and selection transforms. TouchDown gives each new finger the next free TouchId slot,
 * records its position in pt1…pt6 and sets dt to that slot's index. It then builds or changes the
 * shared current stroke stN according to how many fingers are down and how close they are.
 * TouchMove branches on dt and on the flags TouchDown set (Gdong, fangs, duobx, pxsbx, rx, HS), so
 * it relies on TouchDown having run for the same fingers first. The zhixian and zhixx helpers add
 * and drag polyline vertices on stN, and jiaoABC supplies the rotation angle.
 */
using System;
using System.Collections.Generic;

#region 模块引用
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using System.Windows.Controls;
#endregion
namespace peltaza
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Each finger's down event fills a slot and then runs the block for that slot. Fingers two
        /// to six create or change strokes there, and several branches return early so that later
        /// blocks never run.
        /// </summary>
        void inkCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            // Capturing routes this finger's later TouchMove events to inkCanvas even after it
            // slides off the element, and the move handler depends on receiving them.
            inkCanvas.CaptureTouch(e.TouchDevice);//捕获手指这个一定要加！！！！！！！
            dtm = System.DateTime.Now;
            System.Console.WriteLine("dtm.Second:" + dtm.Minute + ":" + dtm.Second);
            PasY = e.GetTouchPoint(inkCanvas).Position.Y + 200;
            // When gaoji is positive, every new touch hides both scroll bars. They are shown again
            // only on the two-finger scroll path below.
            if (gaoji > 0)
            {
                scr.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                scr_Height();
            }
            System.Console.WriteLine("原TouchID1=" + TouchId1st + " T2=" + TouchId2
                + " t3=" + TouchId3 + " t4=" + TouchId4 + " t0=" + e.TouchDevice.Id
                + " tN=" + tN + " dt=" + dt
                + " ID=" + id + " idfc= " + idFc
                );
            System.Console.WriteLine("现TouchID=" + e.TouchDevice.Id + " TouchDown:" + e.GetTouchPoint(this).Position.X + "/" + e.GetTouchPoint(this).Position.Y + ". " + DateTime.Now.ToLongTimeString());

            // 记录start位置
            pp.X = e.GetTouchPoint(inkCanvas).Position.X;
            pp.Y = e.GetTouchPoint(inkCanvas).Position.Y;

            // tN is capped at 3, so tN == 1 singles out only the first finger after a reset. Later
            // fingers are told apart by the TouchId slots, not by tN.
            tN++;
            if (tN > 3) tN = 3;

            if (tN == 1) //1st 
            {

                // The first finger clears every other slot and all shape flags, so each gesture
                // starts fresh and the -1 tests below pick slots in order.
                TouchId1st = e.TouchDevice.Id;
                TouchId2 = -1;
                TouchId3 = -1;
                TouchId4 = -1;
                TouchId5 = -1;
                TouchId6 = -1;
                TouchId7 = -1;
                dt = 0;
                rx = 0; Gdong = false; dyt = 0; duobx = false; pxsbx = false; pxsbxz = 0; stN = null;
                // pt1 is in canvas coordinates for building strokes. pt01 and pt03 are measured
                // against the control itself, so scrolling or zooming the canvas does not shift
                // the finger distances used for scroll and zoom.
                pt1 = e.GetTouchPoint(inkCanvas).Position;
                pt01 = e.GetTouchPoint(this).Position;
                pt03 = e.GetTouchPoint(this).Position;
                fangs = false;
            }
            else if (TouchId2 == -1)
            {
                // Each later finger takes the first empty slot, and dt becomes its index (1 for
                // the second finger, up to 6 for the seventh). A finger after the seventh gets no
                // slot and leaves dt unchanged.
                TouchId2 = e.TouchDevice.Id;
                dt = 1;
                pt2 = e.GetTouchPoint(inkCanvas).Position;
                pt02 = e.GetTouchPoint(this).Position;
                pt04 = e.GetTouchPoint(this).Position;
                // When a second finger lands, the freehand stroke drawn by the first finger is
                // removed, unless id equals idFc.
                if (stN != null) if (id != idFc) inkCanvas.Strokes.Remove(stN);
            }
            else if (TouchId3 == -1)
            {
                TouchId3 = e.TouchDevice.Id;
                dt = 2;
                pt3 = e.GetTouchPoint(inkCanvas).Position;
            }
            else if (TouchId4 == -1)
            {
                TouchId4 = e.TouchDevice.Id;
                dt = 3;
                pt4 = e.GetTouchPoint(inkCanvas).Position;
            }
            else if (TouchId5 == -1)
            {
                TouchId5 = e.TouchDevice.Id;
                dt = 4;
                pt5 = e.GetTouchPoint(inkCanvas).Position;
            }
            else if (TouchId6 == -1)
            {
                TouchId6 = e.TouchDevice.Id;
                dt = 5;
                pt6 = e.GetTouchPoint(inkCanvas).Position;
            }
            else if (TouchId7 == -1)
            {
                TouchId7 = e.TouchDevice.Id;
                dt = 6;
            }

            // Strokes are built only in Ink or None mode. In other editing modes the slot
            // bookkeeping above still runs, but nothing is drawn.
            if (inkCanvas.EditingMode != InkCanvasEditingMode.Ink & inkCanvas.EditingMode != InkCanvasEditingMode.None) return;

            if (TouchId2 == e.TouchDevice.Id)
            {
                // Switching to None stops the InkCanvas from collecting its own ink for these
                // fingers while the gesture builds shapes; this happens only when
                // cgn.SelectedIndex is below 3.
                if (cgn.SelectedIndex < 3) inkCanvas.EditingMode = InkCanvasEditingMode.None;
                fangs = false;
                // Two fingers less than about 99.5 px apart (squared distance 9900) with cn12
                // enabled start a scroll. For example, fingers at (0,0) and (60,70) give
                // 3600+4900=8500, so the board scrolls. The method sets the scroll anchors and
                // timer and returns before any stroke is made.
                if ((pt01.Y - pt02.Y) * (pt01.Y - pt02.Y) + (pt01.X - pt02.X) * (pt01.X - pt02.X) < 9900) if (cn12.IsEnabled)
                    {
                        Gdong = true;
                        dtt = DateTime.Now;
                        stN = null;
                        pty = e.GetTouchPoint(this).Position.Y;
                        ptx = e.GetTouchPoint(this).Position.X;
                        scr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scr_Height();
                        return;
                    }
                // lfang is the squared spread between the two fingers. TouchMove compares the
                // current squared spread zq2 with it to get scale factors, then updates it after
                // each step.
                lfang = Math.Pow(pt01.X - pt02.X, 2) + Math.Pow(pt01.Y - pt02.Y, 2);
                // In selection mode (szyd, or CGNText equal to "选择调整") no line is drawn. The
                // second finger only drives the move, rotate and scale of szyds in TouchMove.
                if (szyd | CGNText == "选择调整") stN = null;
                if (szyd | CGNText == "选择调整") return;
                StylusPointCollection sp = new StylusPointCollection();
                pp.X = pt1.X;
                pp.Y = pt1.Y;
                sp.Add(pp);
                pp.X = pt2.X;
                pp.Y = pt2.Y;
                sp.Add(pp);
                // HS locks the new line's direction. For example, dx=10 and dy=60 give 50 < 60, so
                // HS=1 and TouchMove keeps the end X equal to the start X (vertical). dx more than
                // five times dy gives HS=2 (horizontal), and anything else gives HS=0 (free).
                if (Math.Abs(pt1.X - pt2.X) * 5 < Math.Abs(pt1.Y - pt2.Y)) { HS = 1; }
                else if (Math.Abs(pt1.X - pt2.X) > Math.Abs(pt1.Y - pt2.Y) * 5) { HS = 2; }
                else { HS = 0; }
                DrawingAttributes drawingAttributes1 = new DrawingAttributes();
                drawingAttributes1.Width = inkCanvas.DefaultDrawingAttributes.Width;
                drawingAttributes1.Height = drawingAttributes1.Width;
                drawingAttributes1.Color = inkCanvas.DefaultDrawingAttributes.Color;
                // With Gdong set, the line gets alpha 0, so it exists in the stroke collection but
                // is invisible.
                if (Gdong)
                {
                    Color cl = drawingAttributes1.Color;
                    cl.A = 0;
                    drawingAttributes1.Color = cl;
                }
                // stN is the shared current stroke. TouchMove and the later-finger blocks edit it
                // by index, so its point layout matters.
                stN = new Stroke(sp, drawingAttributes1);
                stN.DrawingAttributes.IgnorePressure = true;
                inkCanvas.Strokes.Add(stN);
            }

            if (TouchId3 == e.TouchDevice.Id)
            {
                // A third finger within 20 px of the second hands stN, if any, to xux. A third
                // finger farther away starts a polyline (duobx) and adds its position as a vertex.
                if ((pt3.X - pt2.X) * (pt3.X - pt2.X) + (pt3.Y - pt2.Y) * (pt3.Y - pt2.Y) < 20 * 20)
                {
                    if (stN != null) xux(stN);
                }
                else
                {
                    duobx = true;
                    zhixian(e.GetTouchPoint(inkCanvas).Position);
                    // pxsbxz is set only when cornerAngle is positive, and records which
                    // near-right-angle case (within 0.2 rad, about 11.5°) the three points fit.
                    // Case 2 covers an axis-aligned corner. The fourth finger reads pxsbxz when it
                    // completes the parallelogram.
                    double cornerAngle = GetAngle(pt2, pt1, pt3);
                    if (cornerAngle > 0)
                    {
                        if (Math.Abs(Math.Abs(GetAngle(pt2, pt3, pt1)) - Math.PI / 2) < 0.2)
                        {
                            pxsbxz = 1;
                        }
                        if (Math.Abs(Math.Abs(GetAngle(pt3, pt1)) - Math.PI / 2) < 0.2
                            && Math.Abs(Math.Abs(GetAngle(pt3, pt2))) < 0.2
                            )

                        {
                            pxsbxz = 2;
                        }
                        if (Math.Abs(Math.Abs(GetAngle(pt3, pt2)) - Math.PI / 2) < 0.2
                            && Math.Abs(Math.Abs(GetAngle(pt3, pt1))) < 0.2
                           )
                        {
                            pxsbxz = 2;
                        }
                    }
                }
            }

            if (TouchId4 == e.TouchDevice.Id)
            {
                // Without a polyline, the fourth finger either hands off to jtou (when it lands
                // within 20 px of the third finger) or draws an ellipse centred on pt1 that passes
                // through pt4.
                if (!duobx)
                {
                    shan();

                    if ((pt3.X - pt4.X) * (pt3.X - pt4.X) + (pt3.Y - pt4.Y) * (pt3.Y - pt4.Y) < 20 * 20)
                    {
                        jtou();
                    }
                    else
                    {
                        StylusPointCollection sp = new StylusPointCollection();
                        pt4 = e.GetTouchPoint(inkCanvas).Position;
                        // k is the ratio of vertical to horizontal offset, with 1 added to both to
                        // avoid dividing by zero. Values between 0.75 and 1.33, or beyond 10 or
                        // 0.1, snap to a circle. For example, pt1 (100,100) and pt4 (160,150) give
                        // k = 51/61 ≈ 0.84, so k becomes 1 and rx = √(3600+2500) ≈ 78.1.
                        k = (Math.Abs(pt1.Y - pt4.Y) + 1) / (Math.Abs(pt1.X - pt4.X) + 1);
                        if (k > 0.75 && k < 1.33) { k = 1; HS = 1; }
                        else HS = 0;
                        if (k > 10 | k < 0.1) { k = 1; HS = 1; }
                        // Dividing dy by k places pt4 exactly on the curve x = rx·cos t, y =
                        // rx·k·sin t. That follows because (dx² + dy²/k²)/rx² = 1.
                        rx = Math.Sqrt(Math.Pow(pt1.X - pt4.X, 2) + Math.Pow(pt1.Y - pt4.Y, 2) / k / k);
                        DrawingAttributes drawingAttributes1 = new DrawingAttributes();
                        yuand = 100;
                        // The ring has yuand+7 = 107 points at steps of 6.29/100 rad, which wraps
                        // past 2π and overlaps the start. TouchMove overwrites exactly these
                        // indices, so the count here must match what it expects.
                        for (int i = 0; i < yuand + 7; i++)
                        {
                            pp.X = pt1.X + rx * Math.Cos(6.29 * i / yuand);
                            pp.Y = pt1.Y + rx * Math.Sin(6.29 * i / yuand) * k;
                            sp.Add(pp);

                        }

                        drawingAttributes1.Width = inkCanvas.DefaultDrawingAttributes.Width;
                        drawingAttributes1.Height = drawingAttributes1.Width;
                        drawingAttributes1.Color = inkCanvas.DefaultDrawingAttributes.Color;
                        drawingAttributes1.FitToCurve = true;

                        stN = new Stroke(sp, drawingAttributes1);
                        stN.DrawingAttributes.IgnorePressure = true;
                        inkCanvas.Strokes.Add(stN);
                    }
                }
                else
                {
                    // In polyline mode, a fourth finger more than 20 px from the third adds
                    // another vertex. One that lands close to the third completes a parallelogram
                    // from the first three vertices of stN, if there is a stroke.
                    pt4 = e.GetTouchPoint(inkCanvas).Position;
                    if ((pt3.X - pt4.X) * (pt3.X - pt4.X) + (pt3.Y - pt4.Y) * (pt3.Y - pt4.Y) > 20 * 20)
                    {
                        zhixian(pt4);
                    }
                    else if (stN != null)
                    {
                        // pxsbx stops TouchMove from dragging the last polyline vertex once the
                        // shape has been completed.
                        pxsbx = true;
                        double cornerAngle = GetAngle(pt2, pt1, pt3);
                        pt1 = p2p(stN.StylusPoints[0]);
                        pt2 = p2p(stN.StylusPoints[1]);
                        pt3 = p2p(stN.StylusPoints[2]);
                        if (cornerAngle > 0)
                        {
                            pt4.X = pt2.X;
                            pt4.Y = pt2.Y;
                            if (pxsbxz == 2)
                            {
                                pt3.X = pt4.X;
                                pt3.Y = pt1.Y;
                            }
                            else if (pxsbxz == 1)
                            {
                                double af = Math.Sqrt((pt4.X - pt1.X) * (pt4.X - pt1.X) + (pt4.Y - pt1.Y) * (pt4.Y - pt1.Y));
                                double ag = Math.Sqrt((pt3.X - pt1.X) * (pt3.X - pt1.X) + (pt3.Y - pt1.Y) * (pt3.Y - pt1.Y));
                                // This moves pt3 along the ray from pt1 to pt3 so that its
                                // distance from pt1 becomes af·cos(cornerAngle), where af is the
                                // length from pt1 to pt4.
                                double ah = af * Math.Cos(cornerAngle) / ag;
                                pt3.X = (pt3.X - pt1.X) * ah + pt1.X;
                                pt3.Y = (pt3.Y - pt1.Y) * ah + pt1.Y;
                            }
                            // Setting pt2 = pt1 + pt4 − pt3 makes pt1, pt3, pt4, pt2 a
                            // parallelogram.
                            pt2.X = pt1.X + pt4.X - pt3.X;
                            pt2.Y = pt1.Y + pt4.Y - pt3.Y;
                        }
                        else
                        {
                            // Here the fourth corner sits opposite pt1. For example, pt1 (0,0),
                            // pt2 (100,0) and pt3 (30,50) give pt4 (130,50).
                            pt4.X = pt3.X + pt2.X - pt1.X;
                            pt4.Y = pt3.Y + pt2.Y - pt1.Y;
                        }

                        // Five strokes go into xuxs: three lines from sp1 to each other corner,
                        // two of them passed to jtou22 depending on the sign of cornerAngle, and two
                        // dashed edges sp3–sp4 and sp2–sp4 drawn through xux. All five are added
                        // to the canvas in one call.
                        StrokeCollection xuxs = new StrokeCollection();

                        shan();
                        sp1.X = pt1.X;
                        sp2.X = pt2.X;
                        sp3.X = pt3.X;
                        sp4.X = pt4.X;
                        sp1.Y = pt1.Y;
                        sp2.Y = pt2.Y;
                        sp3.Y = pt3.Y;
                        sp4.Y = pt4.Y;
                        for (int i = 0; i < 5; i++)
                        {
                            StylusPointCollection spt = new StylusPointCollection();
                            if (i < 3)
                            {
                                spt.Add(sp1);
                                if (i == 0) spt.Add(sp2);
                                if (i == 1) spt.Add(sp3);
                                if (i == 2) spt.Add(sp4);
                                if (cornerAngle > 0) if (i == 0) jtou22(xuxs, spt);
                                if (cornerAngle > 0) if (i == 1) jtou22(xuxs, spt);
                                if (cornerAngle < 0) if (i == 2) jtou22(xuxs, spt);
                            }
                            if (i == 3)
                            {
                                spt.Add(sp3);
                                spt.Add(sp4);
                                xux(xuxs, spt);

                            }
                            if (i == 4)
                            {
                                spt.Add(sp2);
                                spt.Add(sp4);
                                xux(xuxs, spt);
                            }
                        }

                        spN = 0; spn = 0; ec.Height = 12;

                        inkCanvas.Strokes.Add(xuxs);
                    }
                }

            }
            // Once the fifth slot is filled, every further finger that lands in polyline mode adds
            // a vertex at its position.
            if (TouchId5 > 0) if (duobx) zhixian(e.GetTouchPoint(inkCanvas).Position);
            // An arc needs an existing ellipse (rx > 0). r2 is the finger's radius in the
            // ellipse's own scale, so multiplying the offset by rx/r2 pulls the point onto the
            // ellipse. For example, on a circle with k=1, rx=50 and centre (0,0), a finger at
            // (0,100) gives r2=100 and the point (0,50).
            if (TouchId5 == e.TouchDevice.Id) if (!duobx) if (rx > 0)
                    {

                        StylusPointCollection sp = new StylusPointCollection();
                        shan();
                        pt5 = e.GetTouchPoint(inkCanvas).Position;
                        double r2 = Math.Sqrt(Math.Pow(pt1.X - pp.X, 2) + Math.Pow(pt1.Y - pp.Y, 2) / k / k);
                        pp.X = (pp.X - pt1.X) * rx / r2 + pt1.X;
                        pp.Y = (pp.Y - pt1.Y) * rx / r2 + pt1.Y;
                        DrawingAttributes drawingAttributes1 = new DrawingAttributes();
                        sp.Add(pp);


                        drawingAttributes1.Width = inkCanvas.DefaultDrawingAttributes.Width;
                        drawingAttributes1.Height = drawingAttributes1.Width;
                        drawingAttributes1.Color = inkCanvas.DefaultDrawingAttributes.Color;
                        drawingAttributes1.FitToCurve = true;

                        stN = new Stroke(sp, drawingAttributes1);
                        stN.DrawingAttributes.IgnorePressure = true;
                        inkCanvas.Strokes.Add(stN);
                    }
            // A sixth finger adds a dashed copy of the ellipse. Each dash is its own two-point
            // stroke running from step i to step i+0.5. For example, rx=100 and k=1 give yuand =
            // 2·(int)√300 = 34 dashes. stN is left pointing at the last dash.
            if (TouchId6 == e.TouchDevice.Id) if (!duobx) if (rx > 0)
                    {
                        StylusPointCollection sp;
                        StylusPoint gg = new StylusPoint();
                        StrokeCollection xuxs = new StrokeCollection();
                        DrawingAttributes drawingAttributes1 = new DrawingAttributes();
                        drawingAttributes1.Width = inkCanvas.DefaultDrawingAttributes.Width;
                        drawingAttributes1.Height = drawingAttributes1.Width;
                        drawingAttributes1.Color = inkCanvas.DefaultDrawingAttributes.Color;
                        drawingAttributes1.FitToCurve = true;
                        yuand = 2 * (int)(Math.Sqrt(rx + rx * k + 100));
                        for (int i = 0; i < yuand + 1; i++)
                        {
                            sp = new StylusPointCollection();
                            gg.X = pt1.X + rx * Math.Cos(6.29 * i / yuand);
                            gg.Y = pt1.Y + rx * Math.Sin(6.29 * i / yuand) * k;
                            sp.Add(gg);
                            gg.X = pt1.X + rx * Math.Cos(6.29 * (i + 0.5) / yuand);
                            gg.Y = pt1.Y + rx * Math.Sin(6.29 * (i + 0.5) / yuand) * k;
                            sp.Add(gg);
                            stN = new Stroke(sp, drawingAttributes1);
                            stN.DrawingAttributes.IgnorePressure = true;
                            xuxs.Add(stN);
                        }
                        inkCanvas.Strokes.Add(xuxs);

                    }
        }

        #region InkCanvas 触控TouchMove事件
        /// <summary>
        /// Movement is handled by slot. dt 0 draws freehand, dt 1 handles two-finger lines,
        /// scrolling, zoom and selection transforms, dt 3 resizes the ellipse, and dt 4 extends the
        /// arc. The polyline vertex drag runs for any finger count of two or more.
        /// </summary>
        void inkCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            // One finger draws freehand, skipped when id equals idFc. Samples closer than √30 ≈
            // 5.5 px to the previous one are ignored. Each accepted move appends the current
            // point and then makes it the new pt1.
            if (dt == 0)
            {
                if (id == idFc) return;
                Point p2 = e.GetTouchPoint(inkCanvas).Position;
                if (Math.Pow(p2.X - pt1.X, 2) + Math.Pow(p2.Y - pt1.Y, 2) < 30) return;
                if (stN == null)
                {
                    StylusPointCollection sp = new StylusPointCollection();
                    sp.Add(p2p(pt1));
                    sp.Add(p2p(p2));
                    DrawingAttributes drawingAttributes1 = new DrawingAttributes();
                    drawingAttributes1.Width = inkCanvas.DefaultDrawingAttributes.Width;
                    drawingAttributes1.Height = drawingAttributes1.Width;
                    drawingAttributes1.Color = inkCanvas.DefaultDrawingAttributes.Color;
                    drawingAttributes1.FitToCurve = false;
                    stN = new Stroke(sp, drawingAttributes1);
                    stN.DrawingAttributes.IgnorePressure = true;
                    inkCanvas.Strokes.Add(stN);
                }
                else stN.StylusPoints.Add(p2p(p2));
                pt1 = p2;
            }

            TouchPoint cPoint = e.GetTouchPoint(scr);

            // YJie is set while the finger is within 5 px of any edge of the scroll viewer,
            // measured against scr.Width and scr.Height.
            if (cPoint.Position.X < 5 | cPoint.Position.Y < 5 | cPoint.Position.X > scr.Width - 5 | cPoint.Position.Y > scr.Height - 5)
            {
                YJie = true;
            }
            else YJie = false;

            cPoint = e.GetTouchPoint(inkCanvas);
            pp.X = cPoint.Position.X; pp.Y = cPoint.Position.Y;
            if (dt == 1)
            {
                // During two-finger gestures, pt3 and pt4 are reused as the current positions of
                // the first and second finger. pt03 and pt04 hold the same positions in control
                // coordinates.
                if (e.TouchDevice.Id == TouchId1st)
                {
                    if (stN != null) stN.StylusPoints[0] = pp;
                    pt1.X = pp.X;
                    pt1.Y = pp.Y;
                    pt03 = e.GetTouchPoint(this).Position;
                    pt3 = e.GetTouchPoint(inkCanvas).Position;
                }
                if (e.TouchDevice.Id == TouchId2)
                {
                    pt04 = e.GetTouchPoint(this).Position;
                    pt4 = e.GetTouchPoint(inkCanvas).Position;
                    if (Gdong)
                    {
                        stN = null;
                        // In selection mode, the scroll gesture moves the selected strokes by the
                        // finger's change since the last event instead of scrolling.
                        if (szyd)
                        {
                            if (szyds.Count == 0) return;
                            Matrix m = new Matrix();
                            m.OffsetX = -ptx + e.GetTouchPoint(this).Position.X;
                            ptx = e.GetTouchPoint(this).Position.X;
                            m.OffsetY = -pty + e.GetTouchPoint(this).Position.Y;
                            pty = e.GetTouchPoint(this).Position.Y;
                            szyds.Transform(m, false);
                            return;
                        }
                        double md = (System.DateTime.Now - dtt).TotalMilliseconds;
                        // Scrolling updates at most once every 10 ms. Events in between return
                        // without moving the anchors, so their motion adds into the next step.
                        if (md > 10)
                        {
                            scr.ScrollToVerticalOffset(scr.VerticalOffset + pty - e.GetTouchPoint(this).Position.Y);
                            // Horizontal scrolling needs gaoji > 0 and a mostly sideways motion:
                            // more than 1.1 px, and more than three times the vertical change.
                            if (gaoji > 0) if (Math.Abs(ptx - e.GetTouchPoint(this).Position.X) > 1.1
                                    & ((Math.Abs(ptx - e.GetTouchPoint(this).Position.X)) / 3) > Math.Abs(pty - e.GetTouchPoint(this).Position.Y)
                                    )
                                    scr.ScrollToHorizontalOffset(scr.HorizontalOffset + ptx - e.GetTouchPoint(this).Position.X);
                            if (scr.HorizontalOffset < 0) scr.ScrollToHorizontalOffset(0);
                            dpty = pty - e.GetTouchPoint(this).Position.Y;
                            dptx = ptx - e.GetTouchPoint(this).Position.X;

                            // dyt is a smoothed vertical speed (60% old value, 40% new sample),
                            // clamped to ±20. For example, 6 px in 20 ms gives a sample of 6·20/20
                            // = 6, so dyt rises from 0 to 2.4.
                            dyt = dyt * 0.6 + 0.4 * (pty - e.GetTouchPoint(this).Position.Y) * 20 / md;
                            if (dyt > 20) dyt = 20;
                            if (dyt < -20) dyt = -20;
                            dtt = System.DateTime.Now;
                            pty = e.GetTouchPoint(this).Position.Y;
                            ptx = e.GetTouchPoint(this).Position.X;
                        }
                        return;
                    }

                    double zq2;
                    zq2 = Math.Pow(pt03.X - pt04.X, 2) + Math.Pow(pt03.Y - pt04.Y, 2);
                    // The selection is scaled about the first finger by the change in finger
                    // spread, then rotated about it by the second finger's sweep, with radians
                    // turned into degrees through 180/3.14. For example, a spread going from 100
                    // px to 120 px scales it by 1.2. pt2 and lfang are reset each event so only
                    // the increment is applied. The transform is skipped while the fingers are
                    // closer than 20 px.
                    if (szyd | CGNText == "选择调整")
                    {
                        Matrix xz = new Matrix();
                        xz.ScaleAtPrepend(Math.Sqrt(zq2 / lfang), Math.Sqrt(zq2 / lfang), pt1.X, pt1.Y);
                        xz.RotateAt(jiaoABC(pt2.X, pt2.Y, pt1.X, pt1.Y, pt4.X, pt4.Y) * 180 / 3.14, pt1.X, pt1.Y);
                        pt2 = pt4;
                        lfang = zq2;
                        if (zq2 < 20 * 20) return;
                        if (szyds != null) if (szyds.Count > 0) szyds.Transform(xz, false);
                        return;
                    }
                    if (stN != null)
                    {
                        // The HS lock keeps the end point on the vertical or horizontal through
                        // the start point.
                        if (HS == 1) pp.X = stN.StylusPoints[0].X;
                        if (HS == 2) pp.Y = stN.StylusPoints[0].Y;
                        stN.StylusPoints[1] = pp;
                    }
                    pt2.X = pp.X;
                    pt2.Y = pp.Y;
                    // Subscribers to ev22 receive the current line on every move of the second
                    // finger.
                    if (stN != null) if (ev22!=null)   ev22(id, 0, stN);

                    // Zoom starts once, when gaoji > 0, the fingers are more than 300 px apart,
                    // and the spread length has changed by more than 20% (ratios of squares 1.44
                    // and 0.64 equal 1.2² and 0.8²). The line drawn by the pinch is made
                    // transparent at that point.
                    if (gaoji > 0) if (zq2 > 300 * 300) if (zq2 / lfang > 1.44 | zq2 / lfang < 0.64)
                                if (!ppt) if (!fangs)
                                {
                                    fangs = true;
                                    lfang = zq2;
                                    pt01.Y = pt03.Y;
                                    pt01.X = pt03.X;
                                    pt02.Y = pt04.Y;
                                    pt02.X = pt04.X;
                                    if (stN != null)
                                    {
                                        Color es = stN.DrawingAttributes.Color;
                                        es.A = 0;
                                        stN.DrawingAttributes.Color = es;
                                    }
                                }
                    // The zoom step uses stepFactor, the change in length ratio since the last
                    // event. When setB accepts it, each offset is multiplied by stepFactor, shifted
                    // by the average movement of the two fingers, and corrected by
                    // pt01·(stepFactor−1), which keeps the point under the first finger fixed on
                    // screen if the content scales by stepFactor.
                    if (fangs)
                    {
                        System.Console.WriteLine("fangs 1 ");
                        double stepFactor = Math.Pow(zq2 / lfang, 0.5);
                        double yyy = scr.VerticalOffset;
                        double xxx = scr.HorizontalOffset;
                        if (setB(stepFactor))
                        {
                            System.Console.WriteLine("fangs 2 ");
                            scr.ScrollToVerticalOffset(yyy * stepFactor + (pt01.Y - pt03.Y + pt02.Y - pt04.Y) / 2 + pt01.Y * (stepFactor - 1));
                            scr.ScrollToHorizontalOffset(xxx * stepFactor + (pt01.X - pt03.X + pt02.X - pt04.X) / 2 + pt01.X * (stepFactor - 1));
                        }
                        lfang = zq2;
                        pt01.Y = pt03.Y;
                        pt01.X = pt03.X;
                        pt02.Y = pt04.Y;
                        pt02.X = pt04.X;
                    }
                }

            }

            if (tN < 2) return;

            if (dt == 2)
                if (e.TouchDevice.Id == TouchId3)
                {

                }
            if (dt == 3)
                if (e.TouchDevice.Id == TouchId4)
                {
                }

            // In an open polyline, moving any finger except the first drags the last vertex, with
            // snapping.
            if (TouchId3 > 0) if (duobx) if (!pxsbx) if (e.TouchDevice.Id != TouchId1st) zhixx(e.GetTouchPoint(inkCanvas).Position);
            // The first finger moves the ellipse centre and the fourth moves its rim. k is
            // recomputed only when the shape was not snapped (HS < 1) and is clamped to 0.2–5. The
            // existing ring points are then overwritten in place.
            if (dt == 3) if (!duobx) if (rx > 0)
                    {


                        if (e.TouchDevice.Id == TouchId1st)
                        {
                            pt1.X = pp.X;
                            pt1.Y = pp.Y;
                        }
                        if (e.TouchDevice.Id == TouchId4)
                        {
                            pt4.X = pp.X;
                            pt4.Y = pp.Y;
                        }
                        if (HS < 1)
                        {
                            k = (Math.Abs(pt1.Y - pt4.Y) + 1) / (Math.Abs(pt1.X - pt4.X) + 1);
                        }
                        if (k < 0.2) { k = 0.2; }
                        else
                        if (k > 5) { k = 5; }
                        rx = Math.Sqrt(Math.Pow(pt1.X - pt4.X, 2) + Math.Pow(pt1.Y - pt4.Y, 2) / k / k);
                        for (int i = 0; i < yuand + 7; i++)
                        {
                            pp.X = pt1.X + rx * Math.Cos(6.29 * i / yuand);
                            pp.Y = pt1.Y + rx * Math.Sin(6.29 * i / yuand) * k;
                            stN.StylusPoints[i] = pp;

                        }
                        System.Console.WriteLine("X " + pp.X + ", Y " + pp.Y);
                        //只有1环下不起作用，所以加了yuand+7，
                    }
            // The arc grows by projecting the fifth finger onto the ellipse, as on touch down.
            // Adding 0.01 keeps r2 above zero when the finger sits on the centre. A point is added
            // only when it is more than 5 px from the last one added (pp0).
            if (dt == 4) if (!duobx) if (e.TouchDevice.Id == TouchId5)
                        {
                            if (k < 0.1) { k = 0.1; }
                            else
                            if (k > 10) { k = 10; }
                            double r2 = 0.01 + Math.Sqrt(Math.Pow(pt1.X - pp.X, 2) + Math.Pow(pt1.Y - pp.Y, 2) / k / k);
                            pp.X = (pp.X - pt1.X) * rx / r2 + pt1.X;
                            pp.Y = (pp.Y - pt1.Y) * rx / r2 + pt1.Y;
                            if ((pp0.Y - pp.Y) * (pp0.Y - pp.Y) + (pp0.X - pp.X) * (pp0.X - pp.X) > 25)
                            {
                                stN.StylusPoints.Add(pp);
                                pp0 = pp;
                            }

                            stN.DrawingAttributes.FitToCurve = true;
                            System.Console.WriteLine("X " + pp.X + ", Y " + pp.Y);
                        }

        }


        #endregion

  

        /// <summary>
        /// Builds a two-point line with the canvas's default width and color and ignoring pressure.
        /// It makes the line the current stroke stN, adds it to the canvas and returns it.
        /// </summary>
        private Stroke zhixian(double x1, double y1, double x2, double y2)
        {
            StylusPointCollection sp = new StylusPointCollection();
            pp.X = x1;
            pp.Y = y1;
            sp.Add(pp);
            pp.X = x2;
            pp.Y = y2;
            sp.Add(pp);
            DrawingAttributes drawingAttributes1 = new DrawingAttributes();
            drawingAttributes1.Width = inkCanvas.DefaultDrawingAttributes.Width;
            drawingAttributes1.Height = drawingAttributes1.Width;
            drawingAttributes1.Color = inkCanvas.DefaultDrawingAttributes.Color;
            stN = new Stroke(sp, drawingAttributes1);
            stN.DrawingAttributes.IgnorePressure = true;
            inkCanvas.Strokes.Add(stN);
            return stN;
        }
        /// <summary>
        /// Adds a polyline vertex at p1 and does nothing when there is no current stroke.
        /// </summary>
        void zhixian(Point p1)
        {

            pp.X = p1.X - 0; pp.Y = p1.Y;

            if (stN == null)
            {
                return;
            }
            // When the stroke already has more than three points and the new point lands within 20
            // px of the last vertex, the stroke is finished instead of extended. It becomes the
            // only member of sksel, and szyd makes later two-finger gestures move, rotate and
            // scale it.
            if (stN.StylusPoints.Count > 3 & Math.Pow(pp.X - stN.StylusPoints[stN.StylusPoints.Count - 1].X, 2) + Math.Pow(pp.Y - stN.StylusPoints[stN.StylusPoints.Count - 1].Y, 2) < 20 * 20)
            {
                StylusPointCollection stq = new StylusPointCollection();
                StylusPoint stp = new StylusPoint();
                stq.Add(stN.StylusPoints[0]);
                for (int i = 1; i < stN.StylusPoints.Count - 2; i++)
                {
                    stq.Add(stN.StylusPoints[i]);
                    stp = new StylusPoint();
                    stp.X = stN.StylusPoints[i].X * 0.6 + stN.StylusPoints[i + 1].X * 0.6 - stN.StylusPoints[i - 1].X * 0.1 - stN.StylusPoints[i + 2].X * 0.1;
                    stp.Y = stN.StylusPoints[i].Y * 0.6 + stN.StylusPoints[i + 1].Y * 0.6 - stN.StylusPoints[i - 1].Y * 0.1 - stN.StylusPoints[i + 2].Y * 0.1;
                    stq.Add(stp);
                }
                stN.DrawingAttributes.FitToCurve = true;
                sksel.Clear();
                sksel.Add(stN);
                szyds = sksel;
                szyd = true;
                stN.DrawingAttributes.IgnorePressure = true;
            }

            else
                stN.StylusPoints.Add(pp);

            // A collection holding the polyline is made once it reaches three points.
            if (stN.StylusPoints.Count == 3)
            {
                sksel = new StrokeCollection();
                sksel.Add(stN);
            }
        }
        /// <summary>
        /// Drags the last vertex of stN to p1. Its X or Y snaps to any earlier vertex within 10 px,
        /// so edges become vertical or horizontal. Later vertices override earlier ones. For
        /// example, with an earlier vertex at (100,40), a finger at (106,200) becomes (100,200).
        /// It does nothing when there is no current stroke.
        /// </summary>
        void zhixx(Point p1)
        {
            pp.X = p1.X - 0; pp.Y = p1.Y;

            if (stN == null)
            {
                return;
            }
            for (int i = 0; i < stN.StylusPoints.Count - 1; i++)
            {
                if (Math.Abs(stN.StylusPoints[i].X - pp.X) < 10) pp.X = stN.StylusPoints[i].X;
                if (Math.Abs(stN.StylusPoints[i].Y - pp.Y) < 10) pp.Y = stN.StylusPoints[i].Y;
            }
            stN.StylusPoints[stN.StylusPoints.Count - 1] = pp;
        }

        //取到两个方向向量 B
        //A: ax,ay
        //B//bx,by,
        //C:
        //B点为顶点，BA与BC夹角为A
        private static double jiaoABC(double ax, double ay, double bx, double by, double cx, double cy)
        {

            // Returns the signed angle at B swept from ray BA to ray BC, in radians, as used for
            // the rotation in TouchMove.
            double BAx = ax - bx;
            double BAy = ay - by;
            double BCx = cx - bx;
            double BCy = cy - by;
            // atan2的角度是与 正X轴逆时针方向 的 夹角。

            // 与三角函数不同的方面的是：atan2的参数是(y,x)，而不是(x,y)
            // 所以 atan2(y,x)其实是点(x,y)到原点构成的射线，和X轴正向构成的夹角，该夹角逆时针为正，顺时针为负。[-pi,pi]
            double angBA = Math.Atan2(BAy, BAx);
            double angBC = Math.Atan2(BCy, BCx);
            // The difference is not wrapped, so it can fall anywhere in (−2π, 2π). For example,
            // angBA = 3 and angBC = −3 give −6 rather than about 0.28. Because screen Y points
            // down, a positive value looks clockwise on screen.
            double angABC = angBC - angBA;
            System.Console.WriteLine("angBA " + angBA + ", angBC " + angBC + ", diff " + angABC);
            return angABC;
        }
    }
}
