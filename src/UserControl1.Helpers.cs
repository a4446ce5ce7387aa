/*
 * Small helpers of the pane. buttC marks a button as busy while a long job runs: step 1 keeps its
 * caption in buttC0 and shows "...", step 2 puts the caption back. StrokeN makes the marker stroke
 * that goes with a filled outline: it lies above the canvas, so undo takes the fill with it and
 * pane sync passes the fill colour on. buttonSvPNG_Click saves the edited bitmap back to its file,
 * and sliderfs_ValueChanged zooms the pane.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;



namespace peltaza
{
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Step 1 keeps the button's caption in buttC0, shows "..." and pumps messages for 200 ms
        /// so the new caption is drawn before the job blocks the UI thread. Step 2 puts the kept
        /// caption back, also over any progress text the job wrote in between.
        /// </summary>
        void buttC(object sender, int step)
        {
            if (step == 1)
            {
                buttC0 = ((Button)sender).Content;
                ((Button)sender).Content = "...";
                sleepms(200);
            }
            if (step == 2)
            {
                ((Button)sender).Content = buttC0;
            }
        }
        /// <summary>
        /// Marker stroke of two points, from (x, y) to (x + 100, y - 100), drawn in black with
        /// alpha a. For StrokeN(0, -25, 0) the bounds top is about -126: the stroke lies above the
        /// canvas, where it is clipped, so shanl (top below -20) also removes the Polygon added
        /// just before it, and inkCanvas_StrokesChanged (top below -90) passes that Polygon's fill
        /// to ev2. Two points and a 100 x 100 extent keep it out of the tap, tail and swipe
        /// filters there.
        /// </summary>
        System.Windows.Ink.Stroke StrokeN(int x, int y, int a)
        {
            StylusPointCollection sps = new StylusPointCollection();
            sps.Add(new StylusPoint(x, y));
            sps.Add(new StylusPoint(x + 100, y - 100));
            DrawingAttributes da = new DrawingAttributes();
            da.Color = System.Windows.Media.Color.FromArgb((byte)a, 0, 0, 0);
            return new System.Windows.Ink.Stroke(sps, da);
        }
        /// <summary>
        /// Saves Img1 again as PNG to pngnm, the path shown in this button's tooltip.
        /// </summary>
        private void buttonSvPNG_Click(object sender, RoutedEventArgs e)
        {
            buttC(sender, 1);
            Img1.Save(pngnm, System.Drawing.Imaging.ImageFormat.Png);
            buttC(sender, 2);
        }
        /// <summary>
        /// Zooms the pane like MainWindow's per-pane sliders: value 10 is scale 1.
        /// </summary>
        private void sliderfs_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            setB((long)sliderfs.Value);
        }
    }
}
