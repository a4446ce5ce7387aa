using System.Drawing;
using System.Drawing.Imaging;
using peltaza;
using Xunit;

public class FormCapTests
{
	static Bitmap Filled(int w, int h, Color c)
	{
		Bitmap b = new Bitmap(w, h, PixelFormat.Format32bppArgb);
		using (Graphics g = Graphics.FromImage(b)) g.Clear(c);
		return b;
	}

	[Fact]
	public void PhotoIsTurnedThenToneAdjusted_AndTheFiltersClamp()
	{
		using (FormCap form = new FormCap())
		{
			// 拍照 turns the photo by the trackShu step and applies contrast 15 and brightness 10.
			Bitmap turned = (Bitmap)form.GetRotateImage(Filled(8, 4, Color.FromArgb(255, 200, 100, 128)), 90);
			Assert.Equal(new Size(4, 8), turned.Size);
			Color c = turned.GetPixel(2, 4);
			Assert.Equal(new[] { 255, 72, 128 }, new int[] { c.R, c.G, c.B });
		}

		Bitmap b = Filled(2, 2, Color.FromArgb(255, 240, 100, 20));
		FormCap.BitmapLightnessAdjust(b, 2, 2, 30);
		Assert.Equal(Color.FromArgb(255, 255, 130, 50), b.GetPixel(1, 1));

		b = Filled(2, 2, Color.FromArgb(255, 200, 100, 128));
		FormCap.BitmapSaturationAdjust(b, 2, 2, 20);
		Assert.Equal(Color.FromArgb(255, 220, 80, 108), b.GetPixel(1, 1));

		b = Filled(2, 2, Color.FromArgb(255, 200, 150, 140));
		FormCap.BitmapContrastAdjust(b, 2, 2, -50);
		Assert.Equal(Color.FromArgb(255, 150, 128, 128), b.GetPixel(0, 0));

		b = Filled(2, 2, Color.FromArgb(255, 128, 255, 0));
		FormCap.BitmapGammaAdjust(b, 2, 2, 2);
		Assert.Equal(Color.FromArgb(255, 64, 255, 0), b.GetPixel(0, 0));
	}
}
