using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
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

	static T Field<T>(FormCap f, string name)
	{
		return (T)typeof(FormCap).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
	}

	static void Call(FormCap f, string name, params object[] args)
	{
		typeof(FormCap).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);
	}

	static Size SavedSize(string file)
	{
		using (Image p = Image.FromFile(file)) return p.Size;
	}

	static Color SavedCorner(string file)
	{
		using (Bitmap p = new Bitmap(file)) return p.GetPixel(p.Width - 1, p.Height - 1);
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

	[Fact]
	public void SnapshotSavesTurnedPhotoAndThumbnail_TrackBarReleaseRetakesIt()
	{
		string dir = Path.Combine(Path.GetTempPath(), "zp" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			using (FormCap form = new FormCap())
			{
				// The form's Load opens the camera this way; Load itself names a WPF type, which Mono lacks.
				PictureBox show = Field<PictureBox>(form, "pictureBoxShow");
				Field<ClassVedioCapture>(form, "VC").Initialize(show, show.Width, show.Height);

				Call(form, "btnShnapShot_Click", null, null);
				Assert.Equal(1, form.captri);
				Assert.Equal(new Size(show.Height, show.Width), SavedSize("zp1.bmp"));
				Assert.Single(Field<Panel>(form, "pim").Controls);

				// Releasing a track bar with no turn takes a new photo over zp1.bmp and its thumbnail.
				Field<TrackBar>(form, "trackShu").Value = 0;
				Call(form, "trackShu_MouseUp", null, null);
				Assert.Equal(show.Size, SavedSize("zp1.bmp"));
				Assert.Same(Field<PictureBox>(form, "pictureBox1").Image, Field<PictureBox[]>(form, "pBox")[1].Image);
				// Contrast 15 and brightness 10 still apply at 0°: the frame's background (40, 60, 90) becomes (0, 0, 52).
				Assert.Equal(Color.FromArgb(0, 0, 52).ToArgb(), SavedCorner("zp1.bmp").ToArgb());

				// The seventh and the 99th thumbnail lie in the column, which scrolls to them.
				Panel pim = Field<Panel>(form, "pim");
				form.captri = 6;
				Call(form, "btnShnapShot_Click", null, null);
				Assert.True(pim.DisplayRectangle.Contains(Field<PictureBox[]>(form, "pBox")[7].Bounds));
				form.captri = 98;
				Call(form, "btnShnapShot_Click", null, null);
				Assert.True(pim.DisplayRectangle.Contains(Field<PictureBox[]>(form, "pBox")[99].Bounds));

				// After 打开展台 restarts the count, the new first thumbnail lies on top of the old one.
				form.captri = 0;
				Call(form, "btnShnapShot_Click", null, null);
				Assert.Equal(0, pim.Controls.GetChildIndex(Field<PictureBox[]>(form, "pBox")[1]));
			}
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
		}
	}
}
