/*
 * Options for turning a PDF into one PNG: scale, page list, output file name, recolouring with
 * its colour and tolerance, two-column layout with its gap, and the doubled layout. The caller
 * presets fn and fills the page list through setpg. OK renders and opens the picture for bitmap
 * editing, Yes renders without recolouring, Cancel renders nothing. When the box closes, the
 * public fields take what its controls show.
 */
using System;
using System.Windows.Forms;

namespace peltaza
{
	/// <summary>
	/// Collects PNG-conversion settings in a fixed, topmost dialog whose three buttons close it
	/// only through their DialogResult, with no click handlers of their own. The controls start at
	/// scale 50, colour FF003300, tolerance 30 and gap 20, with recolouring checked. Load pushes fn
	/// into its text box, and FormClosing copies every control back into the public fields. The
	/// caller therefore sets fn and calls setpg before ShowDialog, then reads the fields after it
	/// returns.
	/// </summary>
	public class AboutBoxPNG : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textSize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textPg;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textFn;
		private System.Windows.Forms.CheckBox checkFs;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textYse;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown nUpDwuc;
		private System.Windows.Forms.CheckBox checkLl;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown nUpDjg;
		private System.Windows.Forms.CheckBox checkLl21;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonYes;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Scale as number text; the renderer gets it times 2.542 (50 gives 127 dpi).
		/// </summary>
		public string size;
		/// <summary>
		/// Page list such as 1-3,5; "" means every page.
		/// </summary>
		public string spg;
		/// <summary>
		/// Output file name next to the program, preset by the caller and shown in textFn.
		/// </summary>
		public string fn;
		/// <summary>
		/// Background colour for recolouring, eight hex digits AARRGGBB.
		/// </summary>
		public string yse;
		/// <summary>
		/// Recolouring choice, copied from checkFs when the box closes.
		/// </summary>
		public bool Bfs;
		public bool Bll;
		public bool Bll21;
		/// <summary>
		/// Tolerance on the channel sum (0 to 765) for a pixel to count as background.
		/// </summary>
		public int wuc;
		/// <summary>
		/// Gap in pixels between the two columns.
		/// </summary>
		public int jgxs;

		public AboutBoxPNG()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Writes the page box directly, so it works any time after construction, but spg only
		/// changes when the box closes.
		/// </summary>
		public void setpg(string s)
		{
			textPg.Text = s;
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textSize = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textPg = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textFn = new System.Windows.Forms.TextBox();
			this.checkFs = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textYse = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.nUpDwuc = new System.Windows.Forms.NumericUpDown();
			this.checkLl = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.nUpDjg = new System.Windows.Forms.NumericUpDown();
			this.checkLl21 = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonYes = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nUpDwuc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUpDjg)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "缩放比例：";
			// 
			// textSize
			// 
			this.textSize.Location = new System.Drawing.Point(130, 12);
			this.textSize.Name = "textSize";
			this.textSize.Size = new System.Drawing.Size(60, 21);
			this.textSize.TabIndex = 1;
			this.textSize.Text = "50";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(107, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "页码(如1-3,5)：";
			// 
			// textPg
			// 
			this.textPg.Location = new System.Drawing.Point(130, 42);
			this.textPg.Name = "textPg";
			this.textPg.Size = new System.Drawing.Size(200, 21);
			this.textPg.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 75);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(77, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "保存文件名：";
			// 
			// textFn
			// 
			this.textFn.Location = new System.Drawing.Point(130, 72);
			this.textFn.Name = "textFn";
			this.textFn.Size = new System.Drawing.Size(200, 21);
			this.textFn.TabIndex = 5;
			// 
			// checkFs
			// 
			this.checkFs.AutoSize = true;
			this.checkFs.Checked = true;
			this.checkFs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkFs.Location = new System.Drawing.Point(12, 105);
			this.checkFs.Name = "checkFs";
			this.checkFs.Size = new System.Drawing.Size(72, 16);
			this.checkFs.TabIndex = 6;
			this.checkFs.Text = "转换颜色";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(30, 132);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(95, 12);
			this.label4.TabIndex = 7;
			this.label4.Text = "底色(AARRGGBB)：";
			// 
			// textYse
			// 
			this.textYse.Location = new System.Drawing.Point(130, 129);
			this.textYse.Name = "textYse";
			this.textYse.Size = new System.Drawing.Size(80, 21);
			this.textYse.TabIndex = 8;
			this.textYse.Text = "FF003300";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(220, 132);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(41, 12);
			this.label5.TabIndex = 9;
			this.label5.Text = "容差：";
			// 
			// nUpDwuc
			// 
			this.nUpDwuc.Location = new System.Drawing.Point(270, 129);
			this.nUpDwuc.Maximum = new decimal(new int[] {
            765,
            0,
            0,
            0});
			this.nUpDwuc.Name = "nUpDwuc";
			this.nUpDwuc.Size = new System.Drawing.Size(60, 21);
			this.nUpDwuc.TabIndex = 10;
			this.nUpDwuc.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// checkLl
			// 
			this.checkLl.AutoSize = true;
			this.checkLl.Location = new System.Drawing.Point(12, 162);
			this.checkLl.Name = "checkLl";
			this.checkLl.Size = new System.Drawing.Size(72, 16);
			this.checkLl.TabIndex = 11;
			this.checkLl.Text = "两页并排";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(130, 163);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(77, 12);
			this.label6.TabIndex = 12;
			this.label6.Text = "间隔(像素)：";
			// 
			// nUpDjg
			// 
			this.nUpDjg.Location = new System.Drawing.Point(220, 160);
			this.nUpDjg.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.nUpDjg.Name = "nUpDjg";
			this.nUpDjg.Size = new System.Drawing.Size(60, 21);
			this.nUpDjg.TabIndex = 13;
			this.nUpDjg.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			// 
			// checkLl21
			// 
			this.checkLl21.AutoSize = true;
			this.checkLl21.Location = new System.Drawing.Point(12, 192);
			this.checkLl21.Name = "checkLl21";
			this.checkLl21.Size = new System.Drawing.Size(180, 16);
			this.checkLl21.TabIndex = 14;
			this.checkLl21.Text = "每页两份(第二份左移1/3)";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(12, 225);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(100, 30);
			this.buttonOK.TabIndex = 15;
			this.buttonOK.Text = "转换并编辑";
			// 
			// buttonYes
			// 
			this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.buttonYes.Location = new System.Drawing.Point(121, 225);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Size = new System.Drawing.Size(100, 30);
			this.buttonYes.TabIndex = 16;
			this.buttonYes.Text = "不转色转换";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(230, 225);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(100, 30);
			this.buttonCancel.TabIndex = 17;
			this.buttonCancel.Text = "取消";
			// 
			// AboutBoxPNG
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(344, 268);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textSize);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textPg);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textFn);
			this.Controls.Add(this.checkFs);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textYse);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.nUpDwuc);
			this.Controls.Add(this.checkLl);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.nUpDjg);
			this.Controls.Add(this.checkLl21);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBoxPNG";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Pdf转Png";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.AboutBoxPNG_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AboutBoxPNG_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.nUpDwuc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUpDjg)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void AboutBoxPNG_Load(object sender, System.EventArgs e)
		{
			// fn is set by the caller after construction, so it reaches its box here.
			textFn.Text = fn;
		}

		/// <summary>
		/// Runs on every close, including Cancel and the title-bar button, so the fields are
		/// refreshed whichever way the box ends.
		/// </summary>
		private void AboutBoxPNG_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			size = textSize.Text;
			spg = textPg.Text;
			fn = textFn.Text;
			yse = textYse.Text;
			Bfs = checkFs.Checked;
			Bll = checkLl.Checked;
			Bll21 = checkLl21.Checked;
			// The up-down ranges, 0 to 765 and 0 to 1000, fit in int.
			wuc = (int)nUpDwuc.Value;
			jgxs = (int)nUpDjg.Value;
		}
	}
}
