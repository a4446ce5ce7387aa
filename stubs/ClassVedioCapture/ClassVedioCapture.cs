// Stand-in for the camera behind FormCap (the capture class is not in the project). It is a pretend device:
// a timer draws a new frame every 100 ms (frame number, time and a moving mark) and shows it in the box.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace peltaza
{
    public class ClassVedioCapture
    {
        PictureBox box;
        Bitmap frame;
        Timer timer;
        int count;

        // Starts the device: frames of width × height are shown in box.
        public void Initialize(PictureBox box, int width, int height)
        {
            this.box = box;
            frame = new Bitmap(width, height);
            if (timer == null)
            {
                timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) => NextFrame();
                timer.Start();
            }
            NextFrame();
        }

        void NextFrame()
        {
            // The form is gone: the device stops.
            if (box.IsDisposed)
            {
                timer.Stop();
                return;
            }
            count++;
            int w = frame.Width, h = frame.Height;
            using (Graphics g = Graphics.FromImage(frame))
            {
                g.Clear(Color.FromArgb(40, 60, 90));
                int x = count * 5 % Math.Max(w, 1);
                g.FillEllipse(Brushes.Orange, x - 20, h / 2 - 20, 40, 40);
                g.DrawString("帧 " + count + "  " + DateTime.Now.ToString("HH:mm:ss.f"),
                    SystemFonts.DefaultFont, Brushes.White, 8, 8);
            }
            // The box gets its own copy, so the frame being drawn is never the one on screen.
            Image old = box.Image;
            box.Image = new Bitmap(frame);
            if (old != null) old.Dispose();
        }

        // Puts the current frame on the clipboard (the caller's thread must be STA).
        public void CopyToClipBorad()
        {
            if (frame != null) Clipboard.SetImage(frame);
        }

        // A new copy of the current frame, or null before Initialize.
        public Image getCaptureImage()
        {
            return frame == null ? null : new Bitmap(frame);
        }
    }
}
