/*
 * Shows the camera image in a form, takes photos on demand or after a countdown, turns them and
 * adjusts their tone, saves each one as zp<n>.bmp and adds a clickable thumbnail. When the form
 * loads, it calls btnShow_Click, which resets the counter and passes pictureBoxShow and its size
 * to VC.Initialize. Each snapshot raises captri. Then savep takes the image returned by
 * VC.getCaptureImage, turns it by the trackShu step and, through GetRotateImage, applies contrast
 * and brightness from trackdbdu and trackldu before showing and saving it. Releasing any of the
 * three track bars processes the latest photo number again. The static Bitmap*Adjust methods are
 * separate pixel filters that take an explicit width and height.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms; //for Form 
using System.Drawing; //for Image
using System.Drawing.Imaging;
using System.ComponentModel;

namespace peltaza
{
	public class FormCap : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnShow;
		private System.Windows.Forms.PictureBox pictureBoxShow;
		private System.Windows.Forms.Button btnShnapShot;
		/// <summary>
		/// Large preview of the latest processed photo, or of a clicked thumbnail; AutoSize gives
		/// it the image's own size.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Rotation step from 0 to 3, multiplied by 90 in savep; it starts at 3, so photos are
		/// turned 270° unless the bar is moved.
		/// </summary>
		private System.Windows.Forms.TrackBar trackShu;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Column that receives the 55×55 thumbnails, stacked downward from its top edge; it
		/// scrolls once they pass its height.
		/// </summary>
		private System.Windows.Forms.Panel pim;
		private System.Windows.Forms.Button butys;
		private System.Windows.Forms.NumericUpDown nUpD;
		private System.Windows.Forms.Label l2;
		/// <summary>
		/// Contrast from 0 to 20, starting at 15; in Bitmap_dbdu the factor is (value − 5) / 5, so
		/// 5 flattens every channel to 128, 10 leaves it unchanged and 15 doubles its distance from
		/// 128.
		/// </summary>
		private System.Windows.Forms.TrackBar trackdbdu;
		/// <summary>
		/// Brightness from 0 to 20, starting at 10, which means no shift; each step away from 10
		/// adds or subtracts 20 levels per channel.
		/// </summary>
		private System.Windows.Forms.TrackBar trackldu;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		ClassVedioCapture VC = new ClassVedioCapture();
		/// <summary>
		/// Number of the latest photo, used as the pBox index, in the file name zp&lt;n&gt;.bmp and
		/// for the thumbnail position; 0 means no photo yet, so the first snapshot is 1.
		/// </summary>
		public int captri = 0; //count
		/// <summary>
		/// Thumbnails indexed by captri; a snapshot never fills slot 0, which is why
		/// trackShu_MouseUp checks for null. btnShnapShot_Click doubles the array when captri
		/// reaches its end.
		/// </summary>
		System.Windows.Forms.PictureBox[] pBox = new System.Windows.Forms.PictureBox[99];
        public FormCap()
        {
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on explicit disposal, not on the finaliser
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
		{
			this.pictureBoxShow = new System.Windows.Forms.PictureBox();
			this.btnShow = new System.Windows.Forms.Button();
			this.btnShnapShot = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.trackShu = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.pim = new System.Windows.Forms.Panel();
			this.butys = new System.Windows.Forms.Button();
			this.nUpD = new System.Windows.Forms.NumericUpDown();
			this.l2 = new System.Windows.Forms.Label();
			this.trackdbdu = new System.Windows.Forms.TrackBar();
			this.trackldu = new System.Windows.Forms.TrackBar();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxShow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackShu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUpD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackdbdu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackldu)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxShow
			// 
			this.pictureBoxShow.Location = new System.Drawing.Point(6, 5);
			this.pictureBoxShow.Name = "pictureBoxShow";
			this.pictureBoxShow.Size = new System.Drawing.Size(410, 392);
			this.pictureBoxShow.TabIndex = 0;
			this.pictureBoxShow.TabStop = false;
			// 
			// btnShow
			// 
			this.btnShow.Location = new System.Drawing.Point(3, 410);
			this.btnShow.Name = "btnShow";
			this.btnShow.Size = new System.Drawing.Size(64, 44);
			this.btnShow.TabIndex = 3;
			this.btnShow.Text = "打开展台";
			this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
			// 
			// btnShnapShot
			// 
			this.btnShnapShot.Location = new System.Drawing.Point(355, 407);
			this.btnShnapShot.Name = "btnShnapShot";
			this.btnShnapShot.Size = new System.Drawing.Size(61, 44);
			this.btnShnapShot.TabIndex = 1;
			this.btnShnapShot.Text = "拍照";
			this.btnShnapShot.Click += new System.EventHandler(this.btnShnapShot_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(480, 7);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(314, 278);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Tag = "";
			// 
			// trackShu
			// 
			this.trackShu.AllowDrop = true;
			this.trackShu.LargeChange = 1;
			this.trackShu.Location = new System.Drawing.Point(101, 420);
			this.trackShu.Maximum = 3;
			this.trackShu.Name = "trackShu";
			this.trackShu.Size = new System.Drawing.Size(120, 45);
			this.trackShu.TabIndex = 8;
			this.trackShu.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackShu.Value = 3;
			this.trackShu.Scroll += new System.EventHandler(this.trackShu_Scroll);
			this.trackShu.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackShu_MouseUp);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(74, 410);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(161, 12);
			this.label1.TabIndex = 9;
			this.label1.Text = "旋转：0° 90° 180° 270°";
			// 
			// pim
			// 
			this.pim.AutoScroll = true;
			this.pim.Location = new System.Drawing.Point(419, 7);
			this.pim.Name = "pim";
			this.pim.Size = new System.Drawing.Size(55, 390);
			this.pim.TabIndex = 10;
			// 
			// butys
			// 
			this.butys.Location = new System.Drawing.Point(409, 407);
			this.butys.Name = "butys";
			this.butys.Size = new System.Drawing.Size(63, 44);
			this.butys.TabIndex = 11;
			this.butys.Text = "延时(s)";
			this.butys.UseVisualStyleBackColor = true;
			this.butys.Click += new System.EventHandler(this.butys_Click);
			// 
			// nUpD
			// 
			this.nUpD.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.nUpD.Location = new System.Drawing.Point(418, 449);
			this.nUpD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nUpD.Name = "nUpD";
			this.nUpD.Size = new System.Drawing.Size(42, 26);
			this.nUpD.TabIndex = 12;
			this.nUpD.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// l2
			// 
			this.l2.AutoSize = true;
			this.l2.Font = new System.Drawing.Font("宋体", 33F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.l2.Location = new System.Drawing.Point(83, 425);
			this.l2.Name = "l2";
			this.l2.Size = new System.Drawing.Size(43, 44);
			this.l2.TabIndex = 13;
			this.l2.Text = " ";
			// 
			// trackdbdu
			// 
			this.trackdbdu.AllowDrop = true;
			this.trackdbdu.LargeChange = 1;
			this.trackdbdu.Location = new System.Drawing.Point(269, 401);
			this.trackdbdu.Maximum = 20;
			this.trackdbdu.Name = "trackdbdu";
			this.trackdbdu.Size = new System.Drawing.Size(80, 45);
			this.trackdbdu.TabIndex = 14;
			this.trackdbdu.TickFrequency = 5;
			this.trackdbdu.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackdbdu.Value = 15;
			this.trackdbdu.Scroll += new System.EventHandler(this.trackShu_Scroll);
			this.trackdbdu.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackShu_MouseUp);
			// 
			// trackldu
			// 
			this.trackldu.AllowDrop = true;
			this.trackldu.LargeChange = 1;
			this.trackldu.Location = new System.Drawing.Point(269, 436);
			this.trackldu.Maximum = 20;
			this.trackldu.Name = "trackldu";
			this.trackldu.Size = new System.Drawing.Size(80, 45);
			this.trackldu.TabIndex = 15;
			this.trackldu.TickFrequency = 5;
			this.trackldu.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackldu.Value = 10;
			this.trackldu.SizeChanged += new System.EventHandler(this.trackShu_Scroll);
			this.trackldu.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackShu_MouseUp);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(227, 422);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 12);
			this.label2.TabIndex = 16;
			this.label2.Text = "对比度：";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(227, 449);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(41, 12);
			this.label3.TabIndex = 17;
			this.label3.Text = "亮度：";
			// 
			// FormCap
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(848, 482);
			this.Controls.Add(this.trackShu);
			this.Controls.Add(this.trackldu);
			this.Controls.Add(this.trackdbdu);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.l2);
			this.Controls.Add(this.butys);
			this.Controls.Add(this.pim);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnShnapShot);
			this.Controls.Add(this.btnShow);
			this.Controls.Add(this.pictureBoxShow);
			this.Controls.Add(this.nUpD);
			this.Name = "FormCap";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "摄像头显示程序";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxShow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackShu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUpD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackdbdu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackldu)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
        #endregion

        // event
        [STAThread]
		private void btnShow_Click(object sender, System.EventArgs e)
		{
			// Restarting the count means the next photo writes zp1.bmp again and replaces the
			// pBox[1] entry; thumbnails already in pim stay, each under the new one of its number.
			captri = 0;

			//初始化摄像头
			try
			{
				VC.Initialize(pictureBoxShow, pictureBoxShow.Width, pictureBoxShow.Height);
			}
			catch (Exception ex)
			{
				// Setup failures are only reported in a WPF message box and are otherwise ignored.
				System.Windows.MessageBox.Show(ex.Message);
			}

		}

		private void PictureBox_Click(Object sender, System.EventArgs e)
        {
			// Shows the clicked thumbnail's Image in the large preview; both boxes then refer to
			// the same Image object.
			pictureBox1.Image = ((PictureBox)sender).Image;
		}

		private void btnShnapShot_Click(object sender, System.EventArgs e)
		{
			// The count goes up first so that savep writes the new number and the new thumbnail
			// gets the matching slot.
			captri++;
			if (captri == pBox.Length)
				Array.Resize(ref pBox, captri * 2);
			// savep has to run before the thumbnail is built, because the thumbnail copies
			// pictureBox1.Image; if savep returns early, the thumbnail shows the previous photo.
			savep();
			pBox[captri] = new System.Windows.Forms.PictureBox();
			pBox[captri].Tag = captri;
			pBox[captri].SizeMode= System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			pBox[captri].Image = pictureBox1.Image;
			// Each thumbnail sits 60 px below the one before, counted from the top of pim's
			// scrolled content: photo 1 is at y 0 and photo 7 at 360, past pim's 390 px.
			pBox[captri].Location = new System.Drawing.Point(0, pim.AutoScrollPosition.Y + (captri - 1) * 60);
			pBox[captri].Size = new System.Drawing.Size(55, 55);
			pim.Controls.Add(pBox[captri]);
			// After 打开展台 restarts the count, the new thumbnail covers the old one of its number.
			pBox[captri].BringToFront();
			pim.ScrollControlIntoView(pBox[captri]);
			pBox[captri].Click += new System.EventHandler(PictureBox_Click); //委托
		}

		private void savep()
        {
			// Settings are read when the call happens, so a later track-bar release processes the
			// photo again with the new values.
			int quarterTurns = trackShu.Value;
			VC.CopyToClipBorad();
			// A null image ends the call, so nothing is shown or saved.
			Image photo = VC.getCaptureImage();
			if (photo == null)
				return;
			else
            {
				// Every rotation, 0° included, goes through GetRotateImage, which is also where
				// contrast and brightness are applied; the capture, a copy of its own, is then
				// released.
				using (Image capture = photo)
					photo = GetRotateImage(capture, quarterTurns * 90);
				// The preview gets the processed image, which is then written to zp<captri>.bmp in
				// the working directory, replacing any earlier file with that number.
				pictureBox1.Image = photo;
				//保存
				photo.Save("zp" + captri + ".bmp", ImageFormat.Bmp);

			}
		}
		//获取旋转图片 
		public Image GetRotateImage(Image srcImage, int angle)
		{
			// Builds a new bitmap and draws the source onto it, turned about its centre, then runs
			// Bitmap_dbdu on it; the result is always tone-adjusted and the source is not changed.
			int w = srcImage.Width;
			int h = srcImage.Height;

			int w2 = srcImage.Width;
			int h2 = srcImage.Height;
			// For quarter turns the canvas swaps width and height, so 640×480 at 90° gives a
			// 480×640 bitmap; any other angle keeps the source size.
			if (angle == 90 | angle == 270)
			{
				w2 = srcImage.Height;
				h2 = srcImage.Width;
			}
			Bitmap bmp;

			Graphics g = null;
			try
			{
				//取得一个与原图片大小相同的空白文档，中间准备画原始图片  
				bmp = new Bitmap(w2, h2);
				g = Graphics.FromImage(bmp);
				//定位起始点 x,y   
				Point center = new Point(w2 / 2, h2 / 2);
				//把起始位置定位到图片的中心。
				g.TranslateTransform(center.X, center.Y);//原点 
				// Translate, rotate, translate back turns the drawing about the canvas centre: for
				// 640×480 at 90° the image is drawn at (−80, 80) at size 640×480, and turned about
				// (240, 320) it exactly fills the 480×640 canvas.
				g.RotateTransform(angle);//开始旋转画布 
				//再将起始位置归回；  
				g.TranslateTransform(-center.X, -center.Y);
				//定位画图要画的位置的意思  
				//如果w2>w那么画布将变宽，此时画图起始点将为（w2-w）/ 2  
				//画图起始位置x的坐标为（w2-w）/ 2  
				//画图起始位置y的坐标为（h2-h）/2  
				Point drawOrigin = new Point((w2 - w) / 2, (h2 - h) / 2);
				//画图  
				g.DrawImage(srcImage, new Rectangle(drawOrigin.X, drawOrigin.Y, w, h));
				g.ResetTransform();
				g.Save();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// The Graphics object is disposed whether or not drawing succeeded.
				if (g != null)
					g.Dispose();
			}
			
			// Tone adjustment runs in place on the new 32-bit bitmap after drawing.
			Bitmap_dbdu(bmp);

			return bmp;
		}
	
		/// <summary>
		/// Applies contrast and then brightness to each colour byte as clamp((c − 128) × (dbdu − 5)
		/// / 5 + 128 + (ldu − 10) × 20). With the defaults 15 and 10, a channel of 200 becomes 72 ×
		/// 10 / 5 + 128 = 272, clamped to 255, and 100 becomes −28 × 10 / 5 + 128 = 72.
		/// </summary>
		public void Bitmap_dbdu(System.Drawing.Bitmap curBitmap)
        {
			int dbdu = trackdbdu.Value;
			int ldu = trackldu.Value;

			int width = curBitmap.Width;
			int height = curBitmap.Height;
			//需要用LockBits和UnlockBits方法来访问Bitmap中的像素值，下面的代码给出了一个例子
			//将Bitmap锁定到系统内存中,获得BitmapData
			Rectangle rect = new Rectangle(0, 0, width, height);
			// The byte count width × height × 4 assumes 4 bytes per pixel with no row padding,
			// which holds for the 32-bit bitmaps that GetRotateImage passes in.
			System.Drawing.Imaging.BitmapData bmpData = curBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);
			//位图中第一个像素数据的地址。它也可以看成是位图中的第一个扫描行
			IntPtr ptr = bmpData.Scan0;
			//定义数组长度
			int SourceValue = width * height * 4;
			//声明 Three byte-Array
			byte[] SourceBytes = new byte[SourceValue];
			// Copy the RGB values into the arry.
			System.Runtime.InteropServices.Marshal.Copy(ptr, SourceBytes, 0, SourceValue);

			// Steps one pixel at a time and changes the first three bytes; the fourth byte, alpha
			// in the GDI+ 32-bit layout, stays as it is.
			for (int i = 0; i < SourceBytes.Length; i = i + 4)
            {
				//改变对比度
				SourceBytes[i] = v255(((SourceBytes[i] - 128) * (dbdu - 5) / 5 + 128) + (ldu - 10) * 20);
				SourceBytes[i + 1] = v255(((SourceBytes[i + 1] - 128) * (dbdu - 5) / 5 + 128) + (ldu - 10) * 20);
				SourceBytes[i + 2] = v255(((SourceBytes[i + 2] - 128) * (dbdu - 5) / 5 + 128) + (ldu - 10) * 20);
			}
			// Copy the RGB values back to the bitmap
			System.Runtime.InteropServices.Marshal.Copy(SourceBytes, 0, ptr, SourceValue);

			// UnlockBits must follow the copy back, and the bitmap cannot be drawn or saved while
			// it is locked.
			curBitmap.UnlockBits(bmpData);
		}

		//收缩255
		public byte v255(int v)
        {
			// Clamps to the range 0 to 255 before the byte cast, so 272 gives 255 and −20 gives 0
			// instead of wrapping around.
			if (v > 255)
				v = 255;
			if (v < 0)
				v = 0;
			return (byte)v;
        }
		/// <summary> 
		/// 调整图片亮度 
		/// </summary> 
		/// <param name="curBitmap">位图流</param> 
		/// <param name="delta">deleta:-255~255</param> 
		public static void BitmapLightnessAdjust(System.Drawing.Bitmap curBitmap, int width, int height, int delta)
		{
			// Adds delta to each colour byte, clamped to 0 to 255; with delta 30, 240 becomes 255
			// and 100 becomes 130. A zero delta returns without locking, and width and height must
			// fit inside the bitmap.
			if (delta == 0) return;

			//需要用LockBits和UnlockBits方法来访问Bitmap中的像素值，下面的代码给出了一个例子
			//将Bitmap锁定到系统内存中,获得BitmapData 
			Rectangle rect = new Rectangle(0, 0, width, height);
			System.Drawing.Imaging.BitmapData bmpData = curBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);

			//位图中第一个像素数据的地址。它也可以看成是位图中的第一个扫描行 
			IntPtr ptr = bmpData.Scan0;

			//定义数组长度 
			int SourceValue = width * height * 4;

			//声明 Three byte-Array 
			byte[] SourceBytes = new byte[SourceValue];

			//BGRA顺序 
			// Copy the RGB values into the arry. 
			System.Runtime.InteropServices.Marshal.Copy(ptr, SourceBytes, 0, SourceValue);

			// The sign decides which bound is needed: Min when raising, Max when lowering.
			if (delta > 0)
			{
				for (int i = 0; i < SourceBytes.Length; i += 4)
				{
					SourceBytes[i] = (byte)Math.Min(255, SourceBytes[i] + delta);
					SourceBytes[i + 1] = (byte)Math.Min(255, SourceBytes[i + 1] + delta);
					SourceBytes[i + 2] = (byte)Math.Min(255, SourceBytes[i + 2] + delta);
				}
			}
			else
			{
				for (int i = 0; i < SourceBytes.Length; i += 4)
				{
					SourceBytes[i] = (byte)Math.Max(0, SourceBytes[i] + delta);
					SourceBytes[i + 1] = (byte)Math.Max(0, SourceBytes[i + 1] + delta);
					SourceBytes[i + 2] = (byte)Math.Max(0, SourceBytes[i + 2] + delta);
				}
			}
			// Copy the RGB values back to the bitmap 
			System.Runtime.InteropServices.Marshal.Copy(SourceBytes, 0, ptr, SourceValue);
			curBitmap.UnlockBits(bmpData);
		}
		/// <summary> 
		/// 调整图片饱和度 
		/// </summary> 
		/// <param name="curBitmap">位图流</param> 
		/// <param name="delta">deleta:-255~255</param> 
		public static void BitmapSaturationAdjust(System.Drawing.Bitmap curBitmap, int width, int height, int delta)
		{
			// Pushes each colour byte away from 128 on its own: a byte above 128 gains delta and
			// any other byte loses it, so with delta 20 a channel of 200 becomes 220 and 100
			// becomes 80.
			if (delta == 0) return;

			//需要用LockBits和UnlockBits方法来访问Bitmap中的像素值，下面的代码给出了一个例子
			//将Bitmap锁定到系统内存中,获得BitmapData 
			Rectangle rect = new Rectangle(0, 0, width, height);
			System.Drawing.Imaging.BitmapData bmpData = curBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);

			//位图中第一个像素数据的地址。它也可以看成是位图中的第一个扫描行 
			IntPtr ptr = bmpData.Scan0;

			//定义数组长度 
			int SourceValue = width * height * 4;

			//声明 Three byte-Array 
			byte[] SourceBytes = new byte[SourceValue];

			//BGRA顺序 
			// Copy the RGB values into the arry. 
			System.Runtime.InteropServices.Marshal.Copy(ptr, SourceBytes, 0, SourceValue);

			for (int i = 0; i < SourceBytes.Length; i += 4)
			{
				// A byte of exactly 128 counts as dark and is lowered.
				if (SourceBytes[i] > 128)
				{
					SourceBytes[i] = (byte)Math.Min(255, SourceBytes[i] + delta);
				}
				else
				{
					SourceBytes[i] = (byte)Math.Max(0, SourceBytes[i] - delta);
				}
				if (SourceBytes[i + 1] > 128)
				{
					SourceBytes[i + 1] = (byte)Math.Min(255, SourceBytes[i + 1] + delta);
				}
				else
				{
					SourceBytes[i + 1] = (byte)Math.Max(0, SourceBytes[i + 1] - delta);
				}
				if (SourceBytes[i + 2] > 128)
				{
					SourceBytes[i + 2] = (byte)Math.Min(255, SourceBytes[i + 2] + delta);
				}
				else
				{
					SourceBytes[i + 2] = (byte)Math.Max(0, SourceBytes[i + 2] - delta);
				}
			}
			// Copy the RGB values back to the bitmap 
			System.Runtime.InteropServices.Marshal.Copy(SourceBytes, 0, ptr, SourceValue);
			curBitmap.UnlockBits(bmpData);
		}
		/// <summary> 
		/// 调整图片对比度 
		/// </summary> 
		/// <param name="curBitmap">位图流</param> 
		/// <param name="delta">deleta:-255~255</param> 
		public static void BitmapContrastAdjust(System.Drawing.Bitmap curBitmap, int width, int height, int delta)
		{
			// Changes only pixels whose three colour bytes are all above 128 or all below 128;
			// mixed pixels, or any byte of exactly 128, leave the pixel as it is.
			if (delta == 0) return;
			//需要用LockBits和UnlockBits方法来访问Bitmap中的像素值，下面的代码给出了一个例子
			//将Bitmap锁定到系统内存中,获得BitmapData 
			Rectangle rect = new Rectangle(0, 0, width, height);
			System.Drawing.Imaging.BitmapData bmpData = curBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);
			//位图中第一个像素数据的地址。它也可以看成是位图中的第一个扫描行 
			IntPtr ptr = bmpData.Scan0;
			//定义数组长度 
			int SourceValue = width * height * 4;
			//声明 Three byte-Array 
			byte[] SourceBytes = new byte[SourceValue];
			//BGRA顺序 
			// Copy the RGB values into the arry. 
			System.Runtime.InteropServices.Marshal.Copy(ptr, SourceBytes, 0, SourceValue);
			// A positive delta moves bright and dark pixels further apart; a negative delta pulls
			// them toward 128 but never past it, so with delta −50, 200 becomes 150, 150 becomes
			// 128 and 50 becomes 100.
			if (delta > 0)
			{
				for (int i = 0; i < SourceBytes.Length; i += 4)
				{
					if (SourceBytes[i] > 128 && SourceBytes[i + 1] > 128 && SourceBytes[i + 2] > 128)
					{
						SourceBytes[i] = (byte)Math.Min(255, SourceBytes[i] + delta); SourceBytes[i + 1] = (byte)Math.Min(255, SourceBytes[i + 1] + delta); SourceBytes[i + 2] = (byte)Math.Min(255, SourceBytes[i + 2] + delta);
					}
					// A pixel raised by the first test still has every byte above 128, so it
					// cannot also pass this one.
					if (SourceBytes[i] < 128 && SourceBytes[i + 1] < 128 && SourceBytes[i + 2] < 128)
					{
						SourceBytes[i] = (byte)Math.Max(0, SourceBytes[i] - delta); SourceBytes[i + 1] = (byte)Math.Max(0, SourceBytes[i + 1] - delta); SourceBytes[i + 2] = (byte)Math.Max(0, SourceBytes[i + 2] - delta);
					}
				}
			}
			else
			{
				for (int i = 0; i < SourceBytes.Length; i += 4)
				{
					if (SourceBytes[i] > 128 && SourceBytes[i + 1] > 128 && SourceBytes[i + 2] > 128)
					{
						SourceBytes[i] = (byte)Math.Max(128, SourceBytes[i] + delta); SourceBytes[i + 1] = (byte)Math.Max(128, SourceBytes[i + 1] + delta); SourceBytes[i + 2] = (byte)Math.Max(128, SourceBytes[i + 2] + delta);
					}
					if (SourceBytes[i] < 128 && SourceBytes[i + 1] < 128 && SourceBytes[i + 2] < 128)
					{
						SourceBytes[i] = (byte)Math.Min(128, SourceBytes[i] - delta); SourceBytes[i + 1] = (byte)Math.Min(128, SourceBytes[i + 1] - delta); SourceBytes[i + 2] = (byte)Math.Min(128, SourceBytes[i + 2] - delta);
					}
				}
			}
			// Copy the RGB values back to the bitmap 
			System.Runtime.InteropServices.Marshal.Copy(SourceBytes, 0, ptr, SourceValue);
			curBitmap.UnlockBits(bmpData);
		}
		//伽码调整 
		public static void BitmapGammaAdjust(System.Drawing.Bitmap curBitmap, int width, int height, double delta)
		{
			// Maps each colour byte c to round(255 × (c / 255)^delta): delta 2 turns 128 into 64
			// and delta 0.5 turns 64 into 128; delta 1 changes nothing and returns at once.
			if (delta == 1) return;

			//需要用LockBits和UnlockBits方法来访问Bitmap中的像素值，下面的代码给出了一个例子
			//将Bitmap锁定到系统内存中,获得BitmapData 
			Rectangle rect = new Rectangle(0, 0, width, height);
			System.Drawing.Imaging.BitmapData bmpData = curBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);
			//位图中第一个像素数据的地址。它也可以看成是位图中的第一个扫描行 
			IntPtr ptr = bmpData.Scan0;
			//定义数组长度 
			int SourceValue = width * height * 4;
			//声明 Three byte-Array 
			byte[] SourceBytes = new byte[SourceValue]; //BGRA顺序 
			// Copy the RGB values into the arry.
			System.Runtime.InteropServices.Marshal.Copy(ptr, SourceBytes, 0, SourceValue);
			for (int i = 0; i < SourceBytes.Length; i += 4)
			{
				SourceBytes[i] = (byte)Math.Min(255, (int)Math.Round(255 * Math.Pow(SourceBytes[i] / 255.0, delta)));
				SourceBytes[i + 1] = (byte)Math.Min(255, (int)Math.Round(255 * Math.Pow(SourceBytes[i + 1] / 255.0, delta)));
				SourceBytes[i + 2] = (byte)Math.Min(255, (int)Math.Round(255 * Math.Pow(SourceBytes[i + 2] / 255.0, delta)));
			}
			// Copy the RGB values back to the bitmap 
			System.Runtime.InteropServices.Marshal.Copy(SourceBytes, 0, ptr, SourceValue);
			curBitmap.UnlockBits(bmpData);
		}
		private void Form1_Load(object sender, System.EventArgs e)
        {
			// Opens the camera as soon as the form loads; the handler ignores its arguments, so
			// passing nulls works.
			btnShow_Click(null,null);
        }

        private void trackShu_Scroll(object sender, System.EventArgs e)
        { 
        }

        private void trackShu_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
			// Releasing any of the three track bars takes a new image with the current settings
			// and overwrites the file for the latest number.
			savep();
			// Before the first snapshot captri is 0 and pBox[0] is null, so only the preview and
			// zp0.bmp change.
			if (pBox[captri] != null)
				pBox[captri].Image = pictureBox1.Image;
        }

        private void butys_Click(object sender, System.EventArgs e)
        {
			// The count comes from nUpD, whose minimum is 1, so the timer always ticks at least
			// once before the snapshot.
			int i2sec = (int)nUpD.Value;
			l2.Text=i2sec+"";
			// Each click makes its own timer, so a second click starts a parallel countdown that
			// shares l2 and triggers another snapshot.
			System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
			// With a one-second interval and a count of 3, the label shows 3, 2, 1 and the photo
			// is taken on the third tick.
			timer.Interval = new TimeSpan(0, 0, 0, 1);
			timer.IsEnabled = true;
			// Tick runs on the dispatcher of the thread that created the timer, here the form's
			// thread, so the lambda can change controls directly.
			timer.Tick +=  (sender2, e2) => {
				i2sec--;
				l2.Text=i2sec + "";
				if (i2sec == 0)
				{
					l2.Text="";
					// Disabling the timer before the snapshot makes it fire exactly once; the
					// outer sender and e are passed on.
					timer.IsEnabled = false;
					this.btnShnapShot_Click(sender,e);
				}
			};
		}
	}
}
