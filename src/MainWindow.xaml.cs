/*
 * Runs the main whiteboard window. It arranges up to four UserControl1 ink panes in nine split
 * layouts chosen in the cgn combo box, and drives a floating tool panel, a lesson timer and an
 * end-of-class autosave. A one-second DispatcherTimer updates the title clock, counts the timer
 * and, once in the chosen minute, saves the ink and picture of every visible edited pane into the
 * 上一节 folder; the load buttons or command-line arguments restore them from there. PDF and Word
 * files become one tall PNG: each page is rendered, the pages are stacked and optionally
 * recoloured, and the result is handed to u1. Panes report strokes back to handlers that copy them
 * to panes whose sync box is ticked, and a 100 ms timer replays scripted touch gestures through
 * TouchInjector.
 */
using InjectTouchInputTest;

using Microsoft.Win32;

using O2S.Components.PDFRender4NET;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace peltaza {
	public partial class MainWindow : Window {
		/// <summary>
		/// Win32 entry points imported as mouse_event, GetF and SetF; GetF maps to
		/// GetForegroundWindow and SetF to SetForegroundWindow.
		/// </summary>
		[DllImport("user32", EntryPoint = "mouse_event")]
		private static extern int mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);

		[DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
		public static extern IntPtr GetF();
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		public static extern bool SetF(IntPtr hWnd);


		/// <summary>
		/// Lesson-timer state: -2 at start, -1 when stopped, 0 or more while counting seconds. -4
		/// marks a close that skips the confirmation and autosave in Window_Closing, and Timer_Tick
		/// raises anything lower to -4.
		/// </summary>
		long sec = -2;//倒计时
		/// <summary>
		/// Set to 1 by Window_StateChanged so that the next Timer_Tick repeats the layout pass
		/// after the new window size has settled; it is then cleared.
		/// </summary>
		long tmst = 0;
		/// <summary>
		/// Index of the layout chosen in cgn, 0 to 8 in the order of its items; sv4 uses it to
		/// decide which panes are on screen.
		/// </summary>
		private long sxp = 0;
		/// <summary>
		/// Height reserved for the border and title bar in Window_SizeChanged: 25 with the normal
		/// border, 0 once the borderless box is ticked.
		/// </summary>
		private long ybk = 25;

		/// <summary>
		/// Options copied from the PDF dialog in PdfToPng. Bfs turns on recolouring and bottom
		/// trimming, Bll lays pages out in two columns, and Bll21 draws each page twice with the
		/// second copy shifted left.
		/// </summary>
		bool Bfs = false;
		bool Bll = false;
		bool Bll21 = false;
		private bool IsDebug = false;
		public bool ppt = false;
		private string[] pargs = new string[9];
		DateTime t0;//此时间前左键快击才响应（区分与拖动窗体）
		bool[] btbu = new bool[5];
		private double banben;
		/// <summary>
		/// Panes by number: slots 1 to 4 hold u1 to u4 so code can index them by pane id; slots 0
		/// and 5 stay null.
		/// </summary>
		private UserControl1[] u = new UserControl1[6];
		/// <summary>
		/// Number of the pane last saved with a 存 button. While it is nonzero, every 取 button loads
		/// that pane's files instead of its own.
		/// </summary>
		private int Pfi = 0;
		/// <summary>
		/// Drag offset shared by the resize handle brb and the tool panel ca2. Each press
		/// overwrites it, so only one drag can be in progress at a time.
		/// </summary>
		private Point p = new Point();
		private DispatcherTimer timT = new DispatcherTimer();
		/// <summary>
		/// One-second clock that drives Timer_Tick. It starts disabled and is switched on by the
		/// timer, topmost or end-time controls.
		/// </summary>
		private DispatcherTimer collectTimer = new DispatcherTimer();
		/// <summary>
		/// 100 ms tick for the gesture replay in jcTimer_Tick; it is on only while a script from
		/// u1_evgj is running.
		/// </summary>
		private DispatcherTimer jccollectTimer = new DispatcherTimer();
		/// <summary>
		/// Shared deadline. btl_MouseDown sets it 500 ms ahead to tell a short click from a long
		/// press, and the stroke-sync handlers set it 60 ms ahead to throttle copies coming from
		/// other panes.
		/// </summary>
		DateTime dtbu = DateTime.Now.AddMilliseconds(100);

		/// <summary>
		/// Latch that lets the end-of-class autosave run only once during the matching minute;
		/// Timer_Tick clears it in every other minute.
		/// </summary>
		bool Bsave = false;
		private System.Drawing.Color Cfs;
		/// <summary>
		/// Gap in pixels between the two columns of pages in the two-column PDF layout.
		/// </summary>
		int jgxs;
		private System.Drawing.Color ColorB;
		/// <summary>
		/// Click counter for brb; the 500 ms timer in brb_Click reads it to tell one click from
		/// two.
		/// </summary>
		int sji = 0;
		private string sPath;
		/// <summary>
		/// Title suffix showing the chosen end-of-class minute. It is replaced by "-" once the
		/// autosave has fired.
		/// </summary>
		string tFen = "0分";
		/// <summary>
		/// Set when the window really closes, that is, when Window_Closing was not cancelled.
		/// </summary>
		public bool gb = false;
		string DirTu;





		/// <summary>
		/// Path of the picture file last built by LoadPane or bsv; both overwrite it.
		/// </summary>
		string nm;
		/// <summary>
		/// Saved grid lengths that cgn_SelectionChanged uses to open or close grid tracks. sau is
		/// Auto, sw0 and sh0 are the zero-size column and row taken from the XAML, and sw1 and sh1
		/// are the 5-pixel splitter tracks.
		/// </summary>
		GridLength sau, sw0, sw1, sh0, sh1;
		DateTime NowS;//下次时间动作
		private Window1 wxp;
		private int sty2;
		/// <summary>
		/// Number of the pane that last got focus, or 0 before any has; win_PreviewKeyDown sends
		/// key presses only to that pane.
		/// </summary>
		int ujsFocused = 0;
		/// <summary>
		/// Id of the pane whose strokes are currently being copied to the others; only that pane
		/// passes the 60 ms throttle in the sync handlers.
		/// </summary>
		private int ACU;
		/// <summary>
		/// Gesture-replay state: jctN is the number of ticks per step, jctI the ticks left in the
		/// current step, jcsN the token count, jcsI the index of the next token, and jcpN the
		/// number of fingers currently down.
		/// </summary>
		int jctN = 0, jctI, jcsN, jcsI = 0, jcpN;
		private PointerTouchInfo contact1, contact2;
		/// <summary>
		/// Pause flag for gesture replay, flipped by any key press while the replay timer runs.
		/// While it is true the current step never ends.
		/// </summary>
		bool yszt = false;
		string[] jcs;

		/// <summary>
		/// Link read at startup for the butff button. It stays empty until the download succeeds,
		/// and OpenLink ignores it while empty.
		/// </summary>
		string urlLink = "";

		/// <summary>
		/// Builds the window, then defers command-line handling to a 200 ms timer so it runs after
		/// the window has loaded. Any exception during setup is swallowed and leaves the window
		/// partly initialised.
		/// </summary>
		public MainWindow() {
			InitializeComponent();
			try {
				App.AppM = this;
				OperatingSystem os = System.Environment.OSVersion;
				// Packs the Windows version as major plus minor tenths plus 0.01, so 6.2 becomes
				// 6.21 and 10.0 becomes 10.01. The extra 0.01 lets 6.2 pass the > 6.2 tests below
				// while 6.1 (6.11) fails them, and touch injection is only set up from that
				// version on.
				banben = os.Version.Major + os.Version.Minor * 0.1 + 0.01;
				Console.WriteLine("win版本:" + banben);
				if (banben > 6.2)
					TouchInjector.InitializeTouchInjection(256, TouchFeedback.DEFAULT);
				// Captures the zero-width column, the 5-pixel splitter column, the zero-height row
				// and the 5-pixel splitter row from the XAML grids so that layouts can restore
				// them later.
				sw0 = g0.ColumnDefinitions[5].Width;
				sw1 = g0.ColumnDefinitions[1].Width;
				sau = GridLength.Auto;

				sh0 = g1.RowDefinitions[3].Height;
				sh1 = g1.RowDefinitions[1].Height;
				// Selecting layout 1 fires cgn_SelectionChanged, which places the panes side by
				// side before the window shows.
				cgn.SelectedIndex = 1;
				radio0.IsChecked = true;
				// Presets the end-of-class slider to about 45 minutes ahead, in 5-minute steps. At
				// minute 37, (37 + 44) % 60 = 21 and 21 / 5 = 4, so the autosave minute is 20.
				slxk.Value = (DateTime.Now.Minute + 44) % 60 / 5;
				Process cur = Process.GetCurrentProcess();
				string PN = cur.MainModule.FileName;
				// A process file name ending in vshost.exe marks a debug run, which shows the
				// diagnostic buttons below.
				if (PN.EndsWith("vshost.exe"))
					IsDebug = true;
				Visibility V = Visibility.Hidden;
				if (IsDebug) V = Visibility.Visible;
				button.Visibility = V;
				button1.Visibility = V;
				button3.Visibility = V;
				button4.Visibility = V;
				button6.Visibility = V;
				button5_Copy.Visibility = V;
				// Pushes the sync check boxes into the panes. It runs again once the pane array is
				// filled and again after argument handling.
				cktbu1_Click(null, null);
				Title = "电子黑板板书分屏";
				collectTimer.Interval = new TimeSpan(0, 0, 0, 1);
				collectTimer.IsEnabled = false;
				collectTimer.Tick += Timer_Tick;
				jccollectTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
				jccollectTimer.IsEnabled = false;
				jccollectTimer.Tick += jcTimer_Tick;
				// Passing true also delivers events that are already handled. Button marks mouse
				// presses handled before ordinary handlers see them, so without this btl's press
				// time would never be recorded.
				brb.AddHandler(MouseDownEvent, new MouseButtonEventHandler(brb_MouseDown), true);
				btl.AddHandler(MouseDownEvent, new MouseButtonEventHandler(btl_MouseDown), true);
				btX.AddHandler(MouseDownEvent, new MouseButtonEventHandler(btl_MouseDown), true);
				button3.AddHandler(MouseDownEvent, new MouseButtonEventHandler(button3_MouseDown), true);
				button3.AddHandler(MouseUpEvent, new MouseButtonEventHandler(button3_MouseUp), true);

				button4.Text += "System.Environment.CurrentDirectory\r\n";
				button4.Text += System.Environment.CurrentDirectory + "\r\n";
				button4.Text += "System.AppDomain.CurrentDomain.BaseDirectory\r\n";
				button4.Text += System.AppDomain.CurrentDomain.BaseDirectory + "\r\n";

				// Fetches a small text file 300 ms after start, on a worker thread so a slow network
				// does not hold up the window. When the text is longer than five characters and has
				// at least three lines, the second line becomes butff's caption and the third the
				// link it opens.
				System.Windows.Threading.DispatcherTimer timjf = new System.Windows.Threading.DispatcherTimer();
				timjf.Interval = new TimeSpan(0, 0, 0, 0, 300);
				timjf.IsEnabled = true;
				timjf.Tick += async (sender1, e) => {
					timjf.IsEnabled = false;
					string httpstr = await System.Threading.Tasks.Task.Run(() => GetUrl("http://downloads.example/xyu.txt", Encoding.UTF8));
					if (httpstr.Length > 5) {
						string[] fzs1 = httpstr.Split('\n');
						if (fzs1.Length > 2) {
							urlLink = fzs1[2];
							butff.Content = fzs1[1];
						}
					}
				};

				// Argument 0 is the program path; the rest are keywords or file names handled in
				// the 200 ms timer below.
				pargs = Environment.GetCommandLineArgs();
				u[1] = u1;
				u[2] = u2;
				u[3] = u3;
				u[4] = u4;

				pargs[0] = pargs[0].ToLower();
				// A program file name containing bji, bianji or 编辑 switches u1 into
				// picture-editing mode, with one pane and the tool panel hidden. Without a file
				// argument the window closes at once, with sec set to -4 so no save is attempted.
				if (pargs[0].IndexOf("bji") > 0 | pargs[0].IndexOf("bianji") > 0 | pargs[0].IndexOf("编辑") > 0) {
					if (pargs.Length < 2) {
						MessageBox.Show("编辑图片，请拖动图片文件到：bianji.exe。");
						sec = -4; Close();
					}
					u1.bji = true;
					Title = "图片编辑功能，跟BaiBan2.EXE用法一样。";
					cgn.SelectedIndex = 0;
					btX_Click(null, null);
					u1.sliderfs.Visibility = Visibility.Visible;
					this.WindowState = WindowState.Normal;
				}
				sPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
				// Folder for drawing samples and component files next to the program; a sample
				// drawing file is written there on first run. Where the program's folder is
				// read-only this is skipped and the panes start without samples.
				string fis = sPath + "画图和元件" + @"\";
				try {
					if (!Directory.Exists(fis)) Directory.CreateDirectory(fis);
					if (!File.Exists(fis + @"画图示例双曲线.txt")) {
						StreamWriter writer = new StreamWriter(fis + @"画图示例双曲线.txt", false);
						writer.Write("FF00DD00,-100,0,100,0,,FF00DD00,滑,0,100,0,-100,,FFDDDD00,滑,9,100,15,60,30,30,60,15,100,9,,FFDDDD00,滑,-9,-100,-15,-60,-30,-30,-60,-15,-100,-9");
						writer.Close();
					}
				} catch (Exception) {
				}

				// Each pane gets its id, the screen scale factor and the samples folder before any
				// file is loaded.
				double scaleFactor = this.GetScreenScaleFactor();
				for (int uc = 1; uc < 5; uc++) {
					u[uc].id = uc;
					u[uc].DPIs = scaleFactor;
					u[uc].DirTu = fis;
				}
				cktbu1_Click(null, null);
				if (banben > 6.2) {
					u[1].cnjc.Foreground = u[1].cn3.Foreground;
				}

				// Every .txt file in the samples folder becomes an item in each pane's Menuht
				// menu, and every .dr file an item in its Menuyj menu. The header is the
				// lower-cased name up to its first dot, and Uid holds the full path.
				DirectoryInfo di = new DirectoryInfo(fis);
				FileInfo[] fi = di.Exists ? di.GetFiles() : new FileInfo[0];
				for (int k = 1; k < 5; k++)
					{
						for (int j = 0; j < fi.Length; j++)
						{
							string nm = fi[j].Name ?? "";
							nm = nm.ToLower();

							MenuItem Bmi = new MenuItem() { Header = nm.Substring(0, nm.IndexOf(".")), Uid = fi[j].FullName ?? "", ToolTip = fi[j].FullName ?? "" };
							if (nm.IndexOf(".txt") > 0)
							{
								Bmi.Click += new RoutedEventHandler(u[k].MenuItem_Tu);
								u[k].Menuht.Items.Add(Bmi);
							}
							if (nm.IndexOf(".dr") > 0)
							{
								Bmi.Click += new RoutedEventHandler(u[k].MenuItem_yj);
								u[k].Menuyj.Items.Add(Bmi);
							}
						}
				}
				// Argument handling waits 200 ms so that the window and panes exist. The timer
				// disables itself on its first tick, so it runs once.
				System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
				timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
				timer.IsEnabled = true;
				timer.Tick += new EventHandler(delegate (Object o, EventArgs a) {
					timer.IsEnabled = false;
					#region 附加
					if (pargs.Length > 1)
					{
						for (int i2 = 1; i2 < pargs.Length; i2++)
						{
							// Lets pending layout and rendering run between arguments, since each
							// argument can open files or change the layout.
							DoEvents();
							string nm = pargs[i2].ToLower();
							// An argument with a backslash but no dot is cut down to its last path
							// segment, so a folder path ending in a keyword acts like that
							// keyword.
							if (nm.Contains(@"\")) if (!nm.Contains(@".")) { nm = nm.Split('\\')[nm.Split('\\').Length - 1]; }
							if (nm == "cs") {//[cs]
								IsDebug = true;
								for (int j = 1; j < 5; j++) u[j].ceshi = true;
							}
							else if (nm == "yans") {//[yans]
								for (int j = 1; j < 5; j++) u[j].yans = true;
							}
							else if (nm == "cy") {//[cy]
								for (int j = 1; j < 5; j++) { u[j].setcy(true); }
							}
							else if (nm == "yc") {//[yc]
								btX_Click(null, null);
							}
							else if (nm == "ban") {//[ban]
								// ban sizes the window to 80% of the work-area height and half its
								// width. With a 1920×1040 work area that gives height 832 at top
								// 166.4 and width 960 at left 910.
								Height = SystemParameters.WorkArea.Height * 0.8;
								Top = Height * 0.2;
								Width = SystemParameters.WorkArea.Width / 2;
								Left = Width - 50;
								cgn.SelectedIndex = 0;
							}
							else if (nm == "zdh") {//[zdh]
								WindowState = System.Windows.WindowState.Maximized;
							}
							else if (nm == "zxh") {//[zxh]
								WindowState = System.Windows.WindowState.Minimized;
							}
							else if (nm == "qbk") {//[qbk]
								CheckBox_bk.IsChecked = true; CheckBox_bk_Checked(null, null);
							}
							else if (nm == "zd") {
								zding.IsChecked = true; Topmost = true; timT.IsEnabled = true;
							}
							else if (nm == "-1" | nm == "gb") {//[-1]
								sec = -4;
								Close();
							}
							else if (nm == "js") {//[js]
								btl_MouseDown(null, null);
								btl_Click(null, null);
							}
							else if (nm == "xp" | nm == "2") {//[2]
								new Window1().Show();
							}
							else if (nm == "q" | nm == "qu") {
								// q or qu loads the saved files into the pane numbered by this
								// argument's position, then scrolls so that the bottom of its ink
								// sits mid-window.
								LoadPane(i2);
								u[i2].scr.ScrollToVerticalOffset(u[i2].inkCanvas.Strokes.GetBounds().Bottom - Height / 2);
							}
							else if (nm == "0") {

							}
							else if (nm.Length == 2) {
								if (nm[0] == 'q') {
									int i0 = int.Parse(nm[1].ToString() ?? "");
									LoadPane(i0);
									u[i0].scr.ScrollToVerticalOffset(u[i0].inkCanvas.Strokes.GetBounds().Bottom - Height / 2);
								}
								if (nm[0] == 'p')//p2
								{
									cgn.SelectedIndex = int.Parse(nm[1].ToString() ?? "");
								}

								if (nm[0] == 'h' | nm[0] == 'x') { int i0 = int.Parse(nm[1].ToString() ?? ""); u1_ev1(3, nm[1].ToString() ?? ""); }
							}
							else if (nm.Length == 3) {
								if (nm[0] == 't') {
									if (nm[1] == 'b') {//tb3
										if (nm[2] == '1') cktbu1.IsChecked = true;
										if (nm[2] == '2') cktbu2.IsChecked = true;
										if (nm[2] == '3') cktbu3.IsChecked = true;
										if (nm[2] == '4') cktbu4.IsChecked = true;
									}
									else slxk.Value = int.Parse(nm[1].ToString() + nm[2].ToString()) / 5;
								}
								else if (nm[0] == 'k') {//k3->slider_kd
									if (nm[1] == 'd') { for (int j = 1; j < 5; j++) u[j].slider_kd.Value = int.Parse(nm[2].ToString() ?? ""); }
								}
								else if (nm[0] == 'h' & nm[1] == 'x') { int i0 = int.Parse(nm[2].ToString() ?? ""); u1_ev1(3, nm[2].ToString() ?? ""); }
							}
							else if (nm.Length == 4) {
								if (nm[0] == 'd') {
									if (nm[1] == 's') {
										int i0 = int.Parse(nm[2].ToString() ?? "");
										int p2 = int.Parse(nm[3].ToString() ?? "");
										u[i0].SetColourSlot(p2, 2);
										if (u[i0].colour1 == p2) { u[i0].SetColourSlot(p2 + 4, 1); }
									}
								}
								if (nm[0] == 'y') {
									if (nm[1] == 's') {
										int i0 = int.Parse(nm[2].ToString() ?? "");
										int p2 = int.Parse(nm[3].ToString() ?? "");
										u[i0].SetColourSlot(p2, 1);
										if (u[i0].colour1 == p2) { u[i0].SetColourSlot(p2 + 4, 1); }
									}
								}
							}
							else if (nm.Length > 4)
								if (i2 < 6)
								{
									if (nm.IndexOf(".dr") > 0)
									{
										LoadIsf(u[i2], nm);
									}
									else if (i2 == 1)
									{
										if (pargs[1].IndexOf(@"\") > 0) { u1setP(pargs[1]); } else u1setP(sPath + pargs[1]);
									}
									else
									{
										if (nm.IndexOf(@"\") > 0)
										{
											u[i2].setP(nm);
										}
										else
										{
											u[i2].setP(sPath + nm); //无路径
										}
									}
								}
						}
					}
					#endregion
					#region 9显示按钮
					// Applies the debug visibility again, because the cs argument may have turned
					// IsDebug on.
					V = Visibility.Hidden;
					if (IsDebug){
						V = Visibility.Visible;
					}
					button.Visibility = V;
					button1.Visibility = V;
					button3.Visibility = V;
					button4.Visibility = V;
					button6.Visibility = V;
					button5_Copy.Visibility = V;
					cktbu1_Click(null, null);
					#endregion
				});
				System.Threading.Thread thread = new System.Threading.Thread(delegate (object arg)
				{
				});
				thread.Start();
			} catch (Exception) {

			}
		}

		/// <summary>
		/// 获取屏幕的缩放比例
		/// </summary>
		/// <returns></returns>
		public double GetScreenScaleFactor() {
			{
				IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
				using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(handle))
				{
					// Returns the horizontal DPI divided by 96, so 144 DPI gives 1.5.
					return gr.DpiX / 96d;
				}
			}
		}

		/// <summary>
		/// Loads a document or picture into u1. Files with .doc, .docx, .ppt or .pptx extensions
		/// are first exported to Word转.pdf in the program folder when both interop assemblies are
		/// present. A PDF is then rendered to a PNG by PdfToPng, and the resulting path is shown
		/// in u1. If the PDF renderer is missing or the render dialog is cancelled, nothing is
		/// loaded; if rendering fails, its message is shown and nothing is loaded.
		/// </summary>
		private void u1setP(string nm) {
			DoEvents();
			string kzm1 = System.IO.Path.GetExtension(nm).ToLower();
			if (".doc".Equals(kzm1) | ".docx".Equals(kzm1) | ".ppt".Equals(kzm1) | ".pptx".Equals(kzm1)) {
				if (File.Exists(sPath + "microsoft.office.core.dll"))
					if (File.Exists(sPath + "Microsoft.Office.Interop.Word.dll")) {
						button5.Content = "word转pdf...";
						DoEvents();
						bool zh = WordToPdf(nm, sPath + "Word转.pdf");
						button5.Content = "转Png";
						DoEvents();
						// A failed conversion ends the import, so no earlier Word转.pdf is shown.
						if (!zh) {
							MessageBox.Show("Word文件转换失败。");
							return;
						}
						nm = sPath + "Word转.pdf";
						kzm1 = ".pdf";
					}
			}

			if (".pdf".Equals(kzm1)) {
				// A rendered PDF is one tall image, so the layout switches to a single pane first.
				cgn.SelectedIndex = 0;
				if (File.Exists(sPath + "O2S.Components.PDFRender4NET.dll")) {
					try {
						if (!PdfToPng(ref nm)) return;
					} catch (Exception err) {
						// A wrong password or a page the file lacks ends the import with its message.
						button5.Content = "转Png";
						MessageBox.Show(err.Message);
						return;
					}
				}
				else {
					MessageBox.Show("文件缺少O2S.Components.PDFRender4NET.dll，请下载。");
					return;
				}


			}
			u1.setP(nm);
			// The name needs at least five characters before its extension can be cut off. The
			// rich-text file with the same base name (lesson.png gives lesson.rtf) is passed to u1
			// and u2 through setF.
			if (nm.Length < 5) return;
			u1.setF(nm.Substring(0, nm.Length - 3) + "rtf", 1);
			u2.setF(nm.Substring(0, nm.Length - 3) + "rtf", 1);
		}

		/// <summary>
		/// Runs every second. It clamps sec, fires the autosave once in the chosen minute,
		/// refreshes the title clock, advances the lesson counter shown on both corner buttons (on
		/// collectTimer's ticks, not when slxk_ValueChanged calls it), and
		/// repeats the layout pass when a window state change asked for it.
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e) {
			if (sec < -4) sec = -4;
			// With slider value 9 the save happens during minute 45 of any hour. Bsave resets in
			// every other minute, so the save can fire again an hour later.
			if (DateTime.Now.Minute != (int)slxk.Value * 5) Bsave = false;
			if (!Bsave) if (DateTime.Now > NowS) if (DateTime.Now.Minute == (int)slxk.Value * 5) { Bsave = true; tFen = "-"; sv4(); }
			Title = DateTime.Now.ToLongTimeString() + "，" + tFen;
			if (sec > -1 & sender == collectTimer) { sec++; btl.Content = sec.ToString(); bbrb.Content = sec.ToString(); }
			if (tmst == 1) { tmst = 0; Window_SizeChanged(null, null); }
		}

		/// <summary>
		/// Sizes the pane grid to the window and pins the 60×37 timer button to the bottom-left
		/// corner and the resize handle to the bottom-right. In a normal 1024×700 window with a
		/// border, the grid is 1009×661 as in the XAML, both buttons sit at top 624, and brb sits
		/// at left 949. When maximized, the work area is used instead of the window size.
		/// </summary>
		private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
			double H;
			double W;
			if (WindowState == System.Windows.WindowState.Maximized) {
				g0.Width = SystemParameters.WorkArea.Width + 0;
				g0.Height = SystemParameters.WorkArea.Height - 0 - ybk;
				W = SystemParameters.WorkArea.Width - 60 + 0;
				H = SystemParameters.WorkArea.Height - 37 - 0 - ybk;

			}
			else {
				g0.Width = win.Width - 15;
				g0.Height = win.Height - 14 - ybk;
				W = win.Width - 60 - 15;
				H = win.Height - 37 - 14 - ybk;
			}
			Canvas.SetTop(btl, H);
			Canvas.SetTop(brb, H);
			Canvas.SetLeft(btl, 0);
			Canvas.SetLeft(brb, W);
		}

		private void button2_Click(object sender, RoutedEventArgs e) {
			if (this.WindowState == System.Windows.WindowState.Maximized)
				this.WindowState = System.Windows.WindowState.Normal;
			else this.WindowState = System.Windows.WindowState.Maximized;
		}



		/// <summary>
		/// A press released within 500 ms of btl_MouseDown toggles the lesson timer: a running
		/// count stops and the captions reset, otherwise counting restarts from 1. A longer press
		/// brings the tool panel back instead.
		/// </summary>
		private void btl_Click(object sender, RoutedEventArgs e) {
			if (DateTime.Now < dtbu) {
				if (sec > -1) {
					sec = -1; btl.Content = "计时"; bbrb.Content = "＼";
				}
				else {
					sec = 1;
				}
				collectTimer.IsEnabled = true;
			}
			else {
				btl_ContextMenuOpening(null, null);
			}
		}

		/// <summary>
		/// Registered for both btl and btX with handledEventsToo; btl_Click compares the current
		/// time against the deadline set here.
		/// </summary>
		private void btl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			dtbu = DateTime.Now.AddMilliseconds(500);
		}

		/// <summary>
		/// Moves the tool panel back to its home position. btl_Click calls this with a null
		/// argument, and the exception that setting Handled then raises is caught.
		/// </summary>
		private void btl_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
			Canvas.SetTop(ca2, 222);
			Canvas.SetLeft(ca2, 266);
			try {
				e.Handled = true;
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Tells single clicks from double clicks on the resize handle. Each click increments sji
		/// and starts its own 500 ms timer; the first timer to fire acts on the count and resets
		/// it. A single click therefore toggles the lesson timer the way btl does, and a double
		/// click does nothing.
		/// </summary>
		private void brb_Click(object sender, RoutedEventArgs e) {
			sji++;
			System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
			timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
			timer.Tick += new EventHandler(delegate (Object sender1, EventArgs e1) {
				if (sji == 1) {//单击
					if (sec > -1) {
						sec = -1; btl.Content = "计时"; bbrb.Content = "＼";
					}
					else {
						sec = 1;
					}
					collectTimer.IsEnabled = true;
				}
				else if (sji == 2) {//双击
				}

				timer.IsEnabled = false;
				sji = 0;
			});
			timer.IsEnabled = true;
		}

		/// <summary>
		/// Each pane's slider passes its value, truncated to a whole number, to that pane's setB.
		/// </summary>
		private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			if (sender.Equals(slider1)) { u1.setB((long)slider1.Value); }
			if (sender.Equals(slider2)) { u2.setB((long)slider2.Value); }
			if (sender.Equals(slider3)) { u3.setB((long)slider3.Value); }
			if (sender.Equals(slider4)) { u4.setB((long)slider4.Value); }

		}



		#region 鼠标移动
		/// <summary>
		/// Starts either a resize drag or a click on the bottom-right handle. A release within 600
		/// ms counts as a click, and the distance from the pointer to the window's right and bottom
		/// edges is stored.
		/// </summary>
		private void brb_MouseDown(object sender, MouseButtonEventArgs e) {
			t0 = DateTime.Now.AddMilliseconds(600);
			if (e.LeftButton == MouseButtonState.Pressed | e.RightButton == MouseButtonState.Pressed) {
				p.X = Width - e.GetPosition(canvas).X;
				p.Y = Height - e.GetPosition(canvas).Y;
			}
			MouseC(sender, e);
		}

		/// <summary>
		/// Resizes while keeping the pointer's distance to the right and bottom edges. With Width
		/// 1000 and a press at x 960, p.X is 40, so moving to x 1060 makes the window 1100 wide.
		/// The handler does nothing while the window is maximized.
		/// </summary>
		private void brb_MouseMove(object sender, MouseEventArgs e) {
			if (WindowState == System.Windows.WindowState.Maximized) return;
			if (e.LeftButton == MouseButtonState.Pressed | e.RightButton == MouseButtonState.Pressed) {
				Width = p.X + e.GetPosition(canvas).X;
				Height = p.Y + e.GetPosition(canvas).Y;
			}

		}

		/// <summary>
		/// Releases the capture taken on press and hands a quick release to brb_Click.
		/// </summary>
		private void brb_MouseUp(object sender, MouseButtonEventArgs e) {
			MouseC(sender, e);
			if (DateTime.Now < t0) {
				brb_Click(null, null);
			}
		}

		#endregion

		/// <summary>
		/// Rounds the slider to a whole step for the title text, so 9 gives 45分, and ticks the
		/// clock at once so the title updates without waiting a second; the lesson counter only
		/// counts on collectTimer's own ticks.
		/// </summary>
		private void slxk_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			tFen = (((int)(slxk.Value + 0.5)) * 5).ToString() + "分";
			Timer_Tick(sender, e); collectTimer.IsEnabled = true;
		}

		/// <summary>
		/// Keeps the window on top as the box says and starts the clock; timT follows the same
		/// state.
		/// </summary>
		private void zding_Click(object sender, RoutedEventArgs e) {
			Topmost = zding.IsChecked.Value; collectTimer.IsEnabled = true;
			timT.IsEnabled = zding.IsChecked.Value;
		}

		/// <summary>
		/// Unless sec is -4, asks for confirmation when the panes' Nedit values add up to more than
		/// 1, then saves the visible edited panes. The save runs even when the user cancels. gb is
		/// set only when the close goes ahead.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			if (sec > -4) {
				if (u1.Nedit + u2.Nedit + u3.Nedit + u4.Nedit > 1)
					if (System.Windows.MessageBox.Show("确定退出？", "退出板书分屏程序", System.Windows.MessageBoxButton.OKCancel)
						== System.Windows.MessageBoxResult.Cancel)
						e.Cancel = true;
				sv4();
			}
			if (!e.Cancel) gb = true;
		}
		/// <summary>
		/// Saves only the panes that the current layout shows and whose Nedit is above 1: u1
		/// always, u2 in layouts 1, 3, 4, 6, 7 and 8, u3 in layouts 2 and 4 to 8, and u4 in layouts
		/// 3, 5 and 8.
		/// </summary>
		private void sv4() {
			if (u1.Nedit > 1) bsv(1);
			if (sxp == 1 | sxp == 3 | sxp == 4 | sxp == 6 | sxp == 7 | sxp == 8) if (u2.Nedit > 1) bsv(2);
			if (sxp == 2 | sxp == 4 | sxp == 5 | sxp == 6 | sxp == 7 | sxp == 8) if (u3.Nedit > 1) bsv(3);
			if (sxp == 3 | sxp == 5 | sxp == 8) if (u4.Nedit > 1) bsv(4);
		}
		/// <summary>
		/// After a restore or maximize the layout is redone now and again on the next tick. When
		/// maximized without a border, the borderless style is cleared and set again. timT runs
		/// only while the window is topmost and not minimized.
		/// </summary>
		private void Window_StateChanged(object sender, EventArgs e) {
			if (WindowState != System.Windows.WindowState.Minimized) {
				DoEvents();
				tmst = 1;
				Window_SizeChanged(null, null);
				timT.IsEnabled = Topmost;
				if (WindowState == System.Windows.WindowState.Maximized)
					if (ybk == 0)
					{
						CheckBox_bk_Unchecked(null, null);
						DoEvents();
						CheckBox_bk_Checked(null, null);
					}
			}
			else {
				timT.IsEnabled = false;
			}
		}

		/// <summary>
		/// Reuses the split window unless it has reported itself closed through gb. It copies the
		/// debug and yans settings and a back reference, shows the window, then minimizes this one.
		/// </summary>
		private void btXP_Click(object sender, RoutedEventArgs e) {
			if (wxp == null) wxp = new Window1();
			if (wxp.gb) wxp = new Window1();
			wxp.IsDebug = IsDebug;
			wxp.Wdr2 = this;
			wxp.u1.yans = u1.yans;
			wxp.Show();
			WindowState = System.Windows.WindowState.Minimized;
		}

		/// <summary>
		/// Hides the tool panel by moving it one panel height above the top edge; btl or u1_ev1
		/// with code 1 brings it back.
		/// </summary>
		private void btX_Click(object sender, RoutedEventArgs e) {
			Canvas.SetTop(ca2, -ca2.Height);
		}

		#region 原稿载入

		/// <summary>
		/// Renders a PDF into one PNG and returns false if the user backs out. It opens the file,
		/// asking for a password when opening fails, and lets AboutBoxPNG choose the scale, page
		/// list, recolour colour, tolerance and layout. It then stacks the rendered pages with
		/// BitmapAdd, optionally trims the background tail and recolours, saves the image next to
		/// the program and rewrites nm to that path. The help file 说明书.pdf in the program's folder
		/// skips the dialog and is rendered at scale 50 to readme.Png. A wrong password, or a page
		/// list naming a page the file lacks, throws.
		/// </summary>
		private bool PdfToPng(ref string nm)
		{
			string scl;
			System.Drawing.Bitmap Img = null;
			Bfs = false;
			int wuc = 0;
			string spg = "";
			PDFFile pdfFile;
			try {
				pdfFile = PDFFile.Open(nm);
			} catch (Exception) {
				InputBox w0 = new InputBox();
				w0.Text = "该文件需要密码，请输入……";
				w0.setlab(nm);
				w0.msg = "";
				w0.ShowDialog();
				// An empty password means the user gave up, so nothing is rendered.
				if (w0.msg.Length < 1) {
					button5.Content = "转Png"; return false;
				}
				// The typed password is encoded with the system default code page before it is
				// passed to the renderer.
				byte[] password = System.Text.Encoding.Default.GetBytes(w0.msg);
				pdfFile = PDFFile.Open(nm, password);
			}
			AboutBoxPNG w = new AboutBoxPNG();
			w.Left = (int)(SystemParameters.WorkArea.Width / 2 - w.Width / 2);
			w.Top = (int)(SystemParameters.WorkArea.Height / 2 - w.Height / 2);
			w.fn = "Pdf.Png";
			w.setpg("1-" + pdfFile.PageCount);
			w.spg = nm == sPath + "说明书.pdf" ? "" : "";
			if (nm == sPath + "说明书.pdf") {
				scl = "50";
				Bfs = false;
				w.fn = "readme.Png";
			}
			else {
				w.ShowDialog();
				if (w.DialogResult == System.Windows.Forms.DialogResult.Cancel)
				{
					pdfFile.Dispose();
					button5.Content = "转Png";
					DoEvents();
					return false;
				}
				scl = w.size;
				string yse = w.yse;
				Bfs = w.Bfs;
				Bll = w.Bll;
				Bll21 = w.Bll21;
				wuc = w.wuc;
				jgxs = w.jgxs;
				spg = w.spg;
				// The colour text is eight hex digits, AARRGGBB, packed into one int: FF003300
				// gives alpha FF, red 00, green 33, blue 00. With alpha FF the product exceeds
				// int.MaxValue and, under C#'s default unchecked arithmetic, wraps to the negative
				// packed value that FromArgb(int) expects.
				if (Bfs)
					Cfs = System.Drawing.Color.FromArgb((((System.Convert.ToByte(yse.Substring(0, 2), 16) * 256 + System.Convert.ToByte(yse.Substring(2, 2), 16)) * 256 + System.Convert.ToByte(yse.Substring(4, 2), 16)) * 256 + System.Convert.ToByte(yse.Substring(6, 2), 16)));
				// Yes in the dialog keeps the chosen layout but turns recolouring and trimming
				// off.
				if (w.DialogResult == System.Windows.Forms.DialogResult.Yes) {
					Bfs = false;
				}
			}
			// Page numbers go into fc starting at index 1, and i counts them; an empty list means
			// every page in order. fc holds every page once and grows for a longer list.
			Int32 i = 0;
			int[] fc = new int[pdfFile.PageCount + 1];
			// Full-width dashes and commas, underscores and spaces are folded into - and , so
			// 1-3，5 and 1_3 5 parse alike. Both yield pages 1, 2, 3 and 5, with i = 4.
			spg = spg.Replace("_", "-");
			spg = spg.Replace("—", "-");
			spg = spg.Replace("，", ",");
			spg = spg.Replace(" ", ",");
			if (spg == "") {
				i = pdfFile.PageCount;
				for (int j = 1; j <= pdfFile.PageCount; j++) fc[j] = j;
			}
			else {
				string[] arr = spg.Split(',');
				for (int j = 0; j < arr.Length; j++)
					if (arr[j].Length > 0) {
						if (arr[j].IndexOf("-") < 1) {
							i++;
							if (i == fc.Length) Array.Resize(ref fc, i * 2);
							fc[i] = int.Parse(arr[j]);
						}
						else {
							string[] arr1 = arr[j].Split('-');
							// A range a-b expands to a, a+1, … b, so 3-5 adds pages 3, 4 and 5.
							int js = int.Parse(arr1[0]);
							for (int k = 0; k <= int.Parse(arr1[1]) - js; k++) {
								i++;
								if (i == fc.Length) Array.Resize(ref fc, i * 2);
								fc[i] = js + k;
							}
						}
					}
			}
			button5.Content = "0/" + i.ToString() + "页";
			DoEvents();
			for (int j = 1; j <= i; j++) {
				// Page numbers are 1-based in the list but 0-based for GetPageImage. The scale
				// from the dialog is multiplied by 2.542 to form the renderer's second argument.
				System.Drawing.Bitmap Img0 = pdfFile.GetPageImage(fc[j] - 1, System.Convert.ToSingle(scl) * 2.542f);
				if (j == 1) {
					Img = (System.Drawing.Bitmap)Img0.Clone();
					// In the Bll21 layout the first page is followed below by a copy shifted left
					// by a third of its width, so that copy's left third falls outside the canvas.
					if (Bll21) Img = BitmapAdd(Img, Img0, -Img0.Width / 3, Bfs ? LastContentRow(Img) + 1 : Img.Height);
					Img0.Dispose();
				}
				else {
					// Two-column layout: even pages go to the right of the previous page, jgxs
					// pixels past one page width and top-aligned with it. Odd pages start a new
					// row at the left, below everything so far.
					if (Bll) {
						if (j % 2 == 0) {
							Img = BitmapAdd(Img, Img0, Img0.Width + jgxs, Img.Height - Img0.Height);
						}
						else Img = BitmapAdd(Img, Img0, 0, Img.Height);
						Img0.Dispose();
					}
					else if (Bll21) {
						Img = BitmapAdd(Img, Img0, 0, Bfs ? LastContentRow(Img) + 1 : Img.Height);
						Img = BitmapAdd(Img, Img0, -Img0.Width / 3, Bfs ? LastContentRow(Img) + 1 : Img.Height);
						Img0.Dispose();
					}
					else {
						// Default layout: each page goes under the previous one. When recolouring,
						// it goes directly under the last row that differs from the background, so
						// blank page margins collapse.
						Img = BitmapAdd(Img, Img0, 0, Bfs ? LastContentRow(Img) + 1 : Img.Height);
						Img0.Dispose();
					}
				}
				button5.Content = (j).ToString() + "/" + i.ToString() + "页";
				DoEvents();
			}

			// Copies the result onto a fresh 32-bit ARGB bitmap. Outside the two-column layout,
			// recolouring also cuts the height to the last content row plus one.
			button5.Content = "save...";
			DoEvents();
			System.Drawing.Bitmap Img2;
			if (Bll)
			{
				Img2 = new System.Drawing.Bitmap(Img.Width, Img.Height);
			}
			else
			{
				Img2 = new System.Drawing.Bitmap(Img.Width, Bfs ? LastContentRow(Img) + 1 : Img.Height);
			}
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Img2);
			g.DrawImage(Img, 0, 0, Img.Width, Img.Height);
			g.Dispose();
			Img.Dispose();
			Img = Img2;
			// u1 keeps the untouched image in Img00 and, after saving, the final image in Img01.
			if (u1.Img00 != null) u1.Img00.Dispose();
			u1.Img00 = (System.Drawing.Bitmap)Img.Clone();
			if (Bfs) {
				button5.Content = "保存原色文件";
				DoEvents();
				// The image is saved in its original colours as Pdf原色.Png before its pixels are
				// rewritten in place.
				Img.Save(sPath + "Pdf原色.Png", System.Drawing.Imaging.ImageFormat.Png);

				int wd = Img.Width;
				int hg = Img.Height;
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, wd, hg);
				System.Drawing.Imaging.BitmapData bmpData = Img.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, Img.PixelFormat);
				IntPtr ptr = bmpData.Scan0;
				// Assumes four bytes per pixel and no row padding, which holds for the 32-bit
				// bitmap made above. GDI+ stores each pixel as blue, green, red, alpha, which is
				// why Cfs.B is written into the first byte.
				int bytes = wd * hg * 4;//像素数组长度
				byte[] rgbValues = new byte[bytes];

				System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);//复制图像像素数组
				// The top-left pixel is the background reference, and its channel sum is compared
				// with every pixel's.
				byte blue0 = rgbValues[0], green0 = rgbValues[1], red0 = rgbValues[2];
				int backgroundSum = blue0 + green0 + red0;
				byte fillBlue = Cfs.B, fillGreen = Cfs.G, fillRed = Cfs.R;

				for (int row = 0; row < Img.Height; row++)//转背景色，转文字颜色
				{
					if (row % 10 == 0) { button5.Content = "转色：" + (row * 100 / hg) + "%";DoEvents(); }
					for (int j = 0; j < wd; j++) {
						byte blue = rgbValues[(row * wd + j) * 4 + 0], green = rgbValues[(row * wd + j) * 4 + 1],
							red = rgbValues[(row * wd + j) * 4 + 2];
						// Pixels whose channel sum is within wuc of the reference take the chosen
						// colour, and all others are inverted. With a white reference (sum 765)
						// and wuc 30, a pixel summing 750 becomes the new background and black
						// text (0,0,0) turns white; alpha is left unchanged.
						if (fanwei(blue + green + red, backgroundSum, wuc)) {
							rgbValues[(row * wd + j) * 4 + 0] = fillBlue;
							rgbValues[(row * wd + j) * 4 + 1] = fillGreen;
							rgbValues[(row * wd + j) * 4 + 2] = fillRed;
						}
						else {
							rgbValues[(row * wd + j) * 4 + 0] = (byte)(255 - rgbValues[(row * wd + j) * 4 + 0]);
							rgbValues[(row * wd + j) * 4 + 1] = (byte)(255 - rgbValues[(row * wd + j) * 4 + 1]);
							rgbValues[(row * wd + j) * 4 + 2] = (byte)(255 - rgbValues[(row * wd + j) * 4 + 2]);
						}
					}
				}
				System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);
				Img.UnlockBits(bmpData);
			}
			button5.Content = "保存图片文件";
			DoEvents();
			// nm now points to the saved PNG, which the caller loads into u1.
			nm = sPath + w.fn;
			Img.Save(sPath + w.fn, System.Drawing.Imaging.ImageFormat.Png);
			if (u1.Img01 != null) u1.Img01.Dispose();
			u1.Img01 = (System.Drawing.Bitmap)Img.Clone();
			button5.Content = "工具：转Png";
			DoEvents();
			if (nm.IndexOf("readme.Png") > 0)
			{
				u1.setP(nm);
			}
			// Only an OK close of the dialog hands the bitmap straight to u1; for the help file,
			// the readme image was already loaded just above.
			if(w.DialogResult == System.Windows.Forms.DialogResult.OK )u1.SetBitmap(Img, nm);

			pdfFile.Dispose();
			return true;
		}

		#region 载入图片处理功能
		/// <summary>
		/// Returns a new bitmap large enough to hold im1 at the origin and im2 at (x, y), and
		/// disposes im1, so callers must replace their reference with the result. When x is beyond
		/// im2's width, a gray divider is drawn halfway across the gap, from 10% to 90% of im2's
		/// height. With 800-wide pages and x = 810, the divider runs from about x 804 to x 805.
		/// </summary>
		private System.Drawing.Bitmap BitmapAdd(System.Drawing.Bitmap im1, System.Drawing.Bitmap im2, int x, int y)
		{

			int width = im1.Width; 
			if(width<x+im2.Width)width=x + im2.Width;
			int height = im1.Height;
			if (height < y + im2.Height) height = y + im2.Height;
			System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
			g.DrawImage(im1, 0, 0, im1.Width, im1.Height);
			g.DrawImage(im2, x, y, im2.Width, im2.Height);
			System.Drawing.Pen dividerPen = new System.Drawing.Pen(System.Drawing.Brushes.Gray, 2);
			if(x > im2.Width) g.DrawLine(dividerPen, (x + im2.Width - 1) / 2, (float)(y + im2.Height * 0.1), (x + im2.Width + 1) / 2, (float)(y + im2.Height * 0.9));
			dividerPen.Dispose();
			g.Dispose();
			im1.Dispose();

			return bmp;
		}
		/// <summary>
		/// True when v1 and v2 differ by at most v: 700 and 765 pass with v = 80 but fail with v =
		/// 50.
		/// </summary>
		private bool fanwei(int v1, int v2,int v) {
			return (v1 + v >= v2 & v2 + v >= v1);
		}
		/// <summary>
		/// Finds the lowest row that holds any pixel unlike the one at (1, 1), scanning rows upward
		/// from the bottom and columns from right to left; row 0 and column 0 are never checked. It
		/// returns that row's index, so callers add 1 to get a height. For a 100-row image with
		/// content down to row 59, it returns 59 and the cropped height is 60.
		/// </summary>
		private int LastContentRow(System.Drawing.Bitmap  image)
		{//自动取背景色 删除尾部
			int i = image.Height;
			int found = 0;
			System.Drawing.Color background = image.GetPixel(1, 1);
			for (int j = i - 1; j > 0; j--)
			{
				i = j;
				if (found == 1) break;
				for (int k = image.Width - 1; k > 0; k--)
					 if (image.GetPixel(k, j) != background) { found = 1; break; }
				
			}
			return  i + 1;
		}
		#endregion

		#endregion

		/// <summary>
		/// Import button: requires the PDF renderer assembly, then passes the chosen PDF or Word
		/// file to u1setP.
		/// </summary>
		private void button5_Click(object sender, RoutedEventArgs e) {
			if (!File.Exists(sPath + "O2S.Components.PDFRender4NET.dll")) { MessageBox.Show("文件缺少O2S.Components.PDFRender4NET.dll，请下载。"); return; }
			OpenFileDialog w1 = new OpenFileDialog();
			w1.Filter = "原稿文件(*.Pdf;*.doc;*.docx;)|*.Pdf;*.doc;*.docx;";
			if (w1.ShowDialog().Value)
				u1setP(w1.FileName);
		}
		/// <summary>
		/// Small helpers that return v1 when tj is true and v2 otherwise; jcTimer_Tick uses the int
		/// form for window offsets.
		/// </summary>
		private double iif(bool tj,double v1,double v2) {
			if (tj) return v1; else return v2;
		}
		private int iif(bool tj, int v1, int v2) {
			if (tj) return v1; else return v2;
		}

		/// <summary>
		/// Exports a document to PDF through Word automation. It starts Word, opens the source,
		/// calls ExportAsFixedFormat for the whole document with print optimisation, bookmarks and
		/// ISO 19005-1 output, then closes the document and quits Word, in finally when a step
		/// threw. It returns true when no exception occurs, even if Open returned null, and false
		/// on any exception.
		/// </summary>
		public bool WordToPdf(object sourcePath, string targetPath) {
			bool result;
			button5.Content = "word转pdf...";
			DoEvents();
			Microsoft.Office.Interop.Word.WdExportFormat exportFormat = Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF;
			object missing = Type.Missing;
			Microsoft.Office.Interop.Word.Application wordApplication = null;
			Microsoft.Office.Interop.Word.Document wordDocument = null;

			try {
				wordApplication = new Microsoft.Office.Interop.Word.Application();

				object paramSourceDocPath = sourcePath;
				string paramExportFilePath = targetPath;
				Microsoft.Office.Interop.Word.WdExportFormat paramExportFormat = exportFormat;
				bool paramOpenAfterExport = false;
				Microsoft.Office.Interop.Word.WdExportOptimizeFor paramExportOptimizeFor = Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint;
				Microsoft.Office.Interop.Word.WdExportRange paramExportRange = Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument;
				int paramStartPage = 0;
				int paramEndPage = 0;
				Microsoft.Office.Interop.Word.WdExportItem paramExportItem = Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent;
				bool paramIncludeDocProps = true;
				bool paramKeepIRM = true;
				Microsoft.Office.Interop.Word.WdExportCreateBookmarks paramCreateBookmarks = Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;
				bool paramDocStructureTags = true;
				bool paramBitmapMissingFonts = false;
				bool paramUseISO19005_1 = true;

				button5.Content = "word转pdf.. ";
				DoEvents();
				wordDocument = wordApplication.Documents.Open(ref paramSourceDocPath,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing,ref missing);
				if (wordDocument != null) {
					button5.Content = "word转pdf.  ";
					DoEvents();
					wordDocument.ExportAsFixedFormat(paramExportFilePath, paramExportFormat, paramOpenAfterExport, paramExportOptimizeFor,
						paramExportRange, paramStartPage, paramEndPage, paramExportItem, paramIncludeDocProps, paramKeepIRM,
						paramCreateBookmarks, paramDocStructureTags, paramBitmapMissingFonts, paramUseISO19005_1
						, ref missing);

					button5.Content = "word转pdf...";
					DoEvents();
				}
				result = true;
				if (wordDocument != null) {
					((Microsoft.Office.Interop.Word._Document)wordDocument).Close(ref missing, ref missing, ref missing);
					wordDocument = null;
				}
				if (wordApplication != null) {
					((Microsoft.Office.Interop.Word._Application)wordApplication).Quit(ref missing, ref missing, ref missing);
					wordApplication = null;
				}
			}
			catch {
				result = false;
			}
			finally {
				// After a throw the document is still open and Word still runs: close and quit here.
				if (wordDocument != null)
					try { ((Microsoft.Office.Interop.Word._Document)wordDocument).Close(ref missing, ref missing, ref missing); } catch { }
				if (wordApplication != null)
					try { ((Microsoft.Office.Interop.Word._Application)wordApplication).Quit(ref missing, ref missing, ref missing); } catch { }
			}
			return result;
		}

		/// <summary>
		/// Waits ms milliseconds while still pumping the dispatcher, so the UI keeps repainting;
		/// the loop keeps the CPU busy in the meantime.
		/// </summary>
		public static void sleepms(int ms) {
			DateTime time0 = System.DateTime.Now.AddMilliseconds(ms);
			while (System.DateTime.Now < time0) DoEvents();
		}
		/// <summary>
		/// Runs queued dispatcher work. A nested frame is pushed and a Background-priority callback
		/// ends it, so everything of higher priority, such as layout, rendering and input, is
		/// processed first. This is what lets the progress captions on button5 appear during long
		/// loops. The InvalidOperationException that PushFrame raises while dispatcher processing
		/// is suspended is ignored.
		/// </summary>
		public static void DoEvents() {
			DispatcherFrame f = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,new DispatcherOperationCallback(ExitFrames), f);
			try {
				Dispatcher.PushFrame(f);
			} catch (InvalidOperationException) { }
		}

		private static object ExitFrames(object frame) {
			((DispatcherFrame)frame).Continue = false;
			return null;
		}

		/// <summary>
		/// Uses only the first dropped file; any failure while loading is shown as a message.
		/// </summary>
		private void button5_Drop(object sender, DragEventArgs e) {
			try {
				string zspd;
				zspd = ((string[])e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
				u1setP(zspd);
			}
			catch (Exception err) {
				System.Windows.MessageBox.Show(err.Message);
			}
		}
		private void btXX_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void btXiao_Click(object sender, RoutedEventArgs e) {
			this.WindowState = System.Windows.WindowState.Minimized;
		}

		/// <summary>
		/// Shows the manual 说明书.pdf from the program's folder, whatever the working folder.
		/// Without the renderer assembly the shell opens it; otherwise it is rendered to readme.Png
		/// and loaded into u1.
		/// </summary>
		private void btHelp_Click(object sender, RoutedEventArgs e) {
			if (!File.Exists(sPath + "说明书.pdf")) {
				MessageBox.Show("文件缺少帮助文件:说明书.pdf，请从http://downloads.example/xiazai/baiban2.zip下载完整版。");
			}
			else {
				if (!File.Exists(sPath + "O2S.Components.PDFRender4NET.dll")) { System.Diagnostics.Process.Start(sPath + "说明书.pdf"); return; }
				string manualPath = sPath + "说明书.pdf";
				PdfToPng(ref manualPath);
				u1.setP(sPath + "说明书.pdf");
				Window_SizeChanged(null, null);
			}
		}

		#region 点名功能
		/// <summary>
		/// Touch drag of the tool panel: the offset from the touch point to the panel's corner is
		/// stored, and sty2 above 0 marks a drag in progress until TouchUp.
		/// </summary>
		private void ca2_TouchDown(object sender, System.Windows.Input.TouchEventArgs e) {
			sty2 = 3;
			p.X = Canvas.GetLeft(ca2) - e.GetTouchPoint(canvas).Position.X;
			p.Y = Canvas.GetTop(ca2) - e.GetTouchPoint(canvas).Position.Y;
		}

		private void ca2_TouchMove(object sender, System.Windows.Input.TouchEventArgs e) {
			if (sty2 > 0) {
				Canvas.SetLeft(ca2, p.X + e.GetTouchPoint(canvas).Position.X);
				Canvas.SetTop(ca2, p.Y + e.GetTouchPoint(canvas).Position.Y);
			}
		}

		/// <summary>
		/// Mouse drag with either button. The mouse is captured so the drag continues when the
		/// pointer leaves the panel.
		/// </summary>
		private void ca2_MouseDown(object sender, MouseButtonEventArgs e) {
			if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right) {
				MouseC(sender, e);
				sty2 = 3;
				p.X = Canvas.GetLeft(ca2) - e.GetPosition(canvas).X;
				p.Y = Canvas.GetTop(ca2) - e.GetPosition(canvas).Y;
			}
		}

		private void ca2_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
			if (sty2 > 0)
				if (e.LeftButton == MouseButtonState.Pressed | e.RightButton == MouseButtonState.Pressed) {
					Canvas.SetLeft(ca2, p.X + e.GetPosition(canvas).X);
					Canvas.SetTop(ca2, p.Y + e.GetPosition(canvas).Y);
				}
		}

		private void ca2_TouchUp(object sender, System.Windows.Input.TouchEventArgs e) {
			sty2 = 0;
		}

		private void ca2_MouseUp(object sender, MouseButtonEventArgs e) {
			sty2 = 0;
			MouseC(sender, e);
		}
		#endregion

		/// <summary>
		/// Records which pane has focus and passes that number to all four panes through idFc.
		/// </summary>
		private void u1_GotFocus(object sender, RoutedEventArgs e) {
			if (sender == u1) ujsFocused = 1;
			if (sender == u2) ujsFocused = 2;
			if (sender == u3) ujsFocused = 3;
			if (sender == u4) ujsFocused = 4;
			for (int i = 1; i < 5; i++) u[i].idFc = ujsFocused;
			Console.WriteLine("ujsFocused: " + ujsFocused);
		}

		/// <summary>
		/// Forwards keys to the focused pane only. During gesture replay each key toggles pause;
		/// otherwise the pause flag is cleared.
		/// </summary>
		private void win_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (ujsFocused == 1) u1.UserControl_PreviewKeyDown(sender, e);
			if (ujsFocused == 2) u2.UserControl_PreviewKeyDown(sender, e);
			if (ujsFocused == 3) u3.UserControl_PreviewKeyDown(sender, e);
			if (ujsFocused == 4) u4.UserControl_PreviewKeyDown(sender, e);
			if (jccollectTimer.IsEnabled) yszt=!yszt;else yszt=false;
		}
		#region 51个单元grid.SizeChanged



		/// <summary>
		/// Each host grid resizes its pane to fill it. Panes move between hosts when the layout
		/// changes, so the other handlers skip grids that are empty; g11 always holds u1.
		/// </summary>
		private void g11_SizeChanged(object sender, SizeChangedEventArgs e) {
			u1.Height = e.NewSize.Height; u1.Width = e.NewSize.Width;
		}

		private void g111_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (((Grid)sender).Children.Count == 0) return;
			u2.Height = e.NewSize.Height; u2.Width = e.NewSize.Width;
		}

		private void g12_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (((Grid)sender).Children.Count == 0) return;
			u3.Height = e.NewSize.Height; u3.Width = e.NewSize.Width;
		}

		private void g121_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (((Grid)sender).Children.Count == 0) return;
			u4.Height = e.NewSize.Height; u4.Width = e.NewSize.Width;
		}

		private void g21_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (((Grid)sender).Children.Count == 0) return;
			u2.Height = e.NewSize.Height; u2.Width = e.NewSize.Width;
		}

		private void g22_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (((Grid)sender).Children.Count == 0) return;
			u4.Height = e.NewSize.Height; u4.Width = e.NewSize.Width;
		}

		private void g3_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (((Grid)sender).Children.Count == 0) return;
			u3.Height = e.NewSize.Height; u3.Width = e.NewSize.Width;
		}
		#endregion

		/// <summary>
		/// Rearranges the panes for layout index 0 to 8. u2 moves beside u1 in the top row for
		/// layout 6, u4 beside u3 in the bottom row for layout 5, and u3 into the third column g3
		/// for layout 7. Tracks are opened by giving them Auto, star or splitter sizes and closed
		/// with the saved zero sizes.
		/// </summary>
		private void cgn_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			sxp = cgn.SelectedIndex;
			if (sxp > 9) sxp = cgn.SelectedIndex;
			if (sxp == 6) { SetParent(u2, g111); g01.ColumnDefinitions[2].Width = sau; g01.ColumnDefinitions[1].Width = sw1; }
			else { SetParent(u2, g21); g01.ColumnDefinitions[2].Width = sw0; g01.ColumnDefinitions[1].Width = sw0; }

			if (sxp == 5) { SetParent(u4, g121); g02.ColumnDefinitions[2].Width = sau; g02.ColumnDefinitions[1].Width = sw1; }
			else { SetParent(u4, g22); g02.ColumnDefinitions[2].Width = sw0; g02.ColumnDefinitions[1].Width = sw0; }

			if (sxp == 7) {
				SetParent(u3, g3); g0.ColumnDefinitions[4].Width = new GridLength(1, GridUnitType.Star); g0.ColumnDefinitions[3].Width = sau;
				g3.Visibility = System.Windows.Visibility.Visible;
			}
			else { SetParent(u3, g12); g0.ColumnDefinitions[4].Width = sw0; g0.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star); 
			g3.Visibility = System.Windows.Visibility.Hidden;
			}
			// The right column g2 is hidden in layouts 0, 2, 5 and 6, where no pane lives there;
			// otherwise it gets the same width as the left column.
			if (sxp == 0 | sxp == 2 | sxp == 5 | sxp == 6) { g0.ColumnDefinitions[2].Width = sw0; g0.ColumnDefinitions[1].Width = sw0; g2.Visibility = System.Windows.Visibility.Hidden; }
			else { g0.ColumnDefinitions[2].Width = g0.ColumnDefinitions[0].Width; g0.ColumnDefinitions[1].Width = sw1; g2.Visibility = System.Windows.Visibility.Visible; }

			// Uindex 2 goes to the pane in the bottom-right corner of the layout and 1 to the
			// others: u1 alone in layout 0, u2 in 1 and 4, u3 in 2 and 6, u4 in 3, 5 and 8. Layout
			// 7 gives every pane 1.
			if (sxp == 0) {
				u1.Uindex = 2;
			}
			else {
				u1.Uindex = 1;
			}

			if (sxp == 1 | sxp == 4) {
				u2.Uindex = 2;
			}
			else {
				u2.Uindex = 1;
			}

			if (sxp == 2 | sxp == 6) {
				u3.Uindex = 2;
			}
			else {
				u3.Uindex = 1;
			}

			if (sxp == 3 | sxp == 5 | sxp == 8) {
				u4.Uindex = 2;
			}
			else {
				u4.Uindex = 1;
			}

			// The lower row of the left column opens except in layouts 0, 1, 3 and 7, and the
			// lower row of the right column except in 0, 1, 4 and 7, matching where u3 and u4 are
			// shown.
			if (sxp == 0 | sxp == 1 | sxp == 3 | sxp == 7) { g1.RowDefinitions[2].Height = sh0; g1.RowDefinitions[1].Height = sh0;
			}
			else { g1.RowDefinitions[2].Height = g1.RowDefinitions[0].Height; g1.RowDefinitions[1].Height = sh1;
			}
			if (sxp == 0 | sxp == 1 | sxp == 4 | sxp == 7) { g2.RowDefinitions[2].Height = sh0; g2.RowDefinitions[1].Height = sh0; 
			}
			else { g2.RowDefinitions[2].Height = g2.RowDefinitions[0].Height; g2.RowDefinitions[1].Height = sh1;
			}
		}

		/// <summary>
		/// Restores the normal border and its 25-pixel allowance, then redoes the layout.
		/// </summary>
		private void CheckBox_bk_Unchecked(object sender, RoutedEventArgs e) { ybk = 25; WindowStyle = System.Windows.WindowStyle.SingleBorderWindow; Window_SizeChanged(null, null); }
		

		private void button_Click(object sender, RoutedEventArgs e) {
		}

		private void button1_Click_1(object sender, RoutedEventArgs e) {
			using (MemoryStream ms = new MemoryStream()) {
				using (FileStream temp = new FileStream("file.bin", FileMode.Open, FileAccess.Read)) {
					byte[] buffer = new byte[temp.Length];
					temp.Read(buffer, 0, (int)temp.Length);
					ms.Write(buffer, 0, (int)temp.Length);
				}
			}
		}
		private void button3_Click(object sender, RoutedEventArgs e) {
			button4.AppendText("button3_Click\r\n");
		}

		private void button3_MouseDown(object sender, MouseButtonEventArgs e) {
			button4.Text += "button3_MouseDown\r\n";
		}

		private void button3_MouseLeave(object sender, MouseEventArgs e) {
			button4.Text += "button3_MouseLeave\r\n";
		}
		private void button3_MouseUp(object sender, MouseButtonEventArgs e) {
			button4.Text += "button3_MouseUp\r\n";
		}

		private void button3_TouchDown(object sender, TouchEventArgs e) {
			button4.Text += "button3_TouchDown\r\n";
		}

		private void button3_TouchUp(object sender, TouchEventArgs e) {
			button4.Text += "button3_TouchUp\r\n";
		}

		private void button3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			button4.Text += "MouseLeftButtonDown\r\n";
		}

		private void button3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			button4.Text += "MouseLeftButtonUp\r\n";
		}

		/// <summary>
		/// Copies all four sync boxes into the panes whichever box was clicked, so one handler
		/// serves them all.
		/// </summary>
		private void cktbu1_Click(object sender, RoutedEventArgs e) {
			u1.btbu = cktbu1.IsChecked.Value;
			u2.btbu = cktbu2.IsChecked.Value;
			u3.btbu = cktbu3.IsChecked.Value;
			u4.btbu = cktbu4.IsChecked.Value;
		}

		/// <summary>
		/// Borderless mode drops the title-bar allowance, so the grid grows by 25 pixels.
		/// </summary>
		private void CheckBox_bk_Checked(object sender, RoutedEventArgs e) {
			ybk = 0; WindowStyle = System.Windows.WindowStyle.None; Window_SizeChanged(null, null);
		}

		/// <summary>
		/// Both mode radio buttons route through u1_ev1 code 3 with their digit.
		/// </summary>
		private void radio0_Click(object sender, RoutedEventArgs e) {
			if (sender.Equals(radio0)) u1_ev1(3, "0");
			if (sender.Equals(radio1)) u1_ev1(3, "1");
		}

		/// <summary>
		/// Moves a pane to another host grid. The current parent must be a Grid, because the child
		/// is removed from it before being added to the new one.
		/// </summary>
		private void SetParent(UserControl1 child, Grid newParent) {
			((Grid)child.Parent).Children.Remove(child);
			newParent.Children.Add(child);
		}
		/// <summary>
		/// Dispatches numbered requests raised by the panes: 0 close, 1 show the tool panel, 2
		/// help, 3 mode s (tick radio s and call Sub1 on every pane), 4 hide, 5 show, 8 toggle
		/// maximize, and 10 or 11 call setcy with false or true on every pane.
		/// </summary>
		private void u1_ev1(int i, string s) {
			if (i == 0) { Close(); }
			if (i == 1) { Canvas.SetTop(ca2, 222); }
			if (i == 2) { btHelp_Click(null, null); }
			if (i == 3) {
				System.Windows.Controls.RadioButton modeRadio = (System.Windows.Controls.RadioButton)this.FindName("radio" + s);
				if (modeRadio.IsChecked == false) modeRadio.IsChecked = true;
				u1.Sub1(int.Parse(s));
				u2.Sub1(int.Parse(s));
				u3.Sub1(int.Parse(s));
				u4.Sub1(int.Parse(s));
			}
			if (i == 4) { Hide(); }
			if (i == 5) { Show(); }
			if (i == 6) {
			}
			if (i == 8) { button2_Click(null, null); }
			if (i == 9) { }
			if (i == 10) { u1.setcy(false); u2.setcy(false); u3.setcy(false); u4.setcy(false); }
			if (i == 11) { u1.setcy(true); u2.setcy(true); u3.setcy(true); u4.setcy(true); }
		}
		/// <summary>
		/// Load-button handler: shows ... while loading, picks the pane from the button, and keeps
		/// the busy caption for at least 200 ms.
		/// </summary>
		private void bld1_Click(object sender, RoutedEventArgs e) {//上一节
			string zt = ((Button)sender).Content.ToString();
			((Button)sender).Content = "...";
			DoEvents();
			int n = 1;
			if (sender.Equals(bld2)) n = 2;
			if (sender.Equals(bld3)) n = 3;
			if (sender.Equals(bld4)) n = 4;
			LoadPane(n);
			sleepms(200);
			((Button)sender).Content = zt;
		}
		

		/// <summary>
		/// Loads the given pane from the 上一节 folder. Files come from pane Pfi once a save button has
		/// been used, so after 存2 the 取3 button loads P2.Png and P2.dr into u3; while Pfi is still
		/// 0, each pane loads its own number. A missing picture passes an empty path to setP. Ink
		/// from the .dr file is added to the strokes already present, and Nedit 0 marks the pane
		/// unedited.
		/// </summary>
		private void LoadPane(int pane) {//上一节
			string pdir = sPath + "上一节\\"; if (!Directory.Exists(pdir)) Directory.CreateDirectory(pdir);
			nm = pdir + "P" + s1s2(Pfi, pane) + ".Png";
			if (File.Exists(nm))
			{ u[pane].setP(nm); }
			else
			{ u[pane].setP(""); }
			string inkPath = pdir + "P" + s1s2(Pfi, pane) + ".dr";
			if (File.Exists(inkPath)) LoadIsf(u[pane], inkPath);
			u[pane].Nedit = 0; u[pane].scr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto; u[pane].scr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
		}
		private int s1s2(int v1,int v2) {
			if (v1 == 0) return v2; else return v1;
		}
		/// <summary>
		/// Save button: records in Pfi which pane was saved, marks that pane edited and writes its
		/// files.
		/// </summary>
		private void bsv1_Click(object sender, RoutedEventArgs e) {
			string pdir = sPath + "上一节\\"; if (!Directory.Exists(pdir)) Directory.CreateDirectory(pdir);
			string zt = ((Button)sender).Content.ToString();
			((Button)sender).Content = "...";
			DoEvents();
			if (sender.Equals(bsv1)) Pfi = 1;
			if (sender.Equals(bsv2)) Pfi = 2;
			if (sender.Equals(bsv3)) Pfi = 3;
			if (sender.Equals(bsv4)) Pfi = 4;
			u[Pfi].Nedit = 2;bsv(Pfi);
			sleepms(200);
			((Button)sender).Content = zt;
		}

	/// <param name="i">1-4</param>
	private void bsv(int i) {
		// Writes pane i's strokes to Pi.dr and its picture to Pi.Png in the 上一节 folder, leaving
		// select mode first. If the pane's image1 is not larger than 1×1, the old Pi.Png is
		// deleted so that a later load does not bring back a stale picture.
		string pdir = sPath + "上一节\\"; if (!Directory.Exists(pdir)) Directory.CreateDirectory(pdir);
			if (u[i].inkCanvas.EditingMode == InkCanvasEditingMode.Select) u[i].inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
			SaveAsIsf(u[i].inkCanvas, pdir + "P" + i + ".dr");

			nm = pdir + "P" + i + ".Png";
			if (u[i].image1.Height > 1 & u[i].image1.Width > 1)
			{
				u[i].Img1.Save(nm, System.Drawing.Imaging.ImageFormat.Png);
			}
			else
			{
				if (File.Exists (nm)) File.Delete(nm);
			}
		}
		/// <summary>
		/// Strokes are written in the ink serialized format, replacing any existing file.
		/// </summary>
		private void SaveAsIsf(System.Windows.Controls.InkCanvas inkCanvas, string filePath) {
			using (FileStream fs = new FileStream(filePath, FileMode.Create)) {
				inkCanvas.Strokes.Save(fs);
			}
		}

		private static void ZipSetp(string file, string ZipFileName) {
		}

		/// <summary>
		/// Reads a stroke file and appends its strokes to the pane's current ink rather than
		/// replacing it.
		/// </summary>
		private void LoadIsf(UserControl1 uc, string filePath) {
			using (FileStream fs = new FileStream(filePath, FileMode.Open)) {
				uc.inkCanvas.Strokes.Add(new System.Windows.Ink.StrokeCollection(fs));
			}
		}

		private void button_KeyDown(object sender, KeyEventArgs e) {
			button.Content = "K:" + e.Key;
		}

		private void butqx_Click(object sender, RoutedEventArgs e) {
			Window2 w2 = new Window2();
			w2.Show();
		}

		private void button5_Copy_Drop(object sender, DragEventArgs e) {

		}

		private void button5_Copy_Click(object sender, RoutedEventArgs e) {
			PdfPrint w2 = new PdfPrint();
			w2.Show();
			w2.Top = SystemParameters.WorkArea.Height * 0.6;
		}
		/// <summary>
		/// Live stroke sync while drawing. Until the 60 ms deadline lapses, only the pane in ACU
		/// gets through. For ii 0, the stylus points of the drawing pane's stroke replace those of
		/// the last stroke in every other synced pane. Exceptions are ignored.
		/// </summary>
		private void u1_ev22(int id, int ii, System.Windows.Ink.Stroke s0) {
			try {
				if (DateTime.Now < dtbu & !(id == ACU)) return;
				dtbu = DateTime.Now.AddMilliseconds(60); ACU = id;
				for (int i = 1; i < 5; i++)
					if (!(i == ACU))
						if (ii == 0) {
							if (u[i].btbu) {
								u[i].inkCanvas.Strokes[u[i].inkCanvas.Strokes.Count - 1].StylusPoints = s0.StylusPoints;
							}
						}
			} catch (Exception ) {

			}
		}
		/// <summary>
		/// Opens the link fetched at startup.
		/// </summary>
		private void butff_Click(object sender, RoutedEventArgs e) {
			OpenLink(urlLink);
		}
		private void button_TouchMove(object sender, TouchEventArgs e) {
			Console.WriteLine("TouchMove: T" + DateTime.Now.Second + "‘" + DateTime.Now.Millisecond + ",D" + e.TouchDevice.Id + ",x" + e.GetTouchPoint(this).Position.X + ",y" + e.GetTouchPoint(this).Position.Y);
		}

		private void button_TouchDown(object sender, TouchEventArgs e) {
			Console.WriteLine("TouchDown: T" + DateTime.Now.Second + "‘" + DateTime.Now.Millisecond + ",D" + e.TouchDevice.Id + ",x" + e.GetTouchPoint(this).Position.X + ",y" + e.GetTouchPoint(this).Position.Y);
		}


		//控制精灵
		private void jcTimer_Tick(object sender, EventArgs e) {
			// Plays one 100 ms step of the gesture script. While jctI is above 0, the fingers that
			// are down are injected again unchanged; when it reaches 0, the next token is read. 慢
			// makes each step last 10 ticks and 快 one tick. d1 or d2 with x,y puts finger 1 or 2
			// down, m1 or m2 moves it, and u1 or u2 lifts it. A token like 2d2 puts finger 2 down
			// again where it was, cN calls u1.SetColourSlot(N, 1), and any other token, including
			// an empty one, is skipped.
			string jgs;int x,y;
			// While paused the countdown stops, so the current contacts keep being re-sent.
			if (!yszt) jctI--;
			if (jctI > 0) {
				if (jcpN == 1) TouchInjector.InjectTouchInput(1, new PointerTouchInfo[] { contact1 });
				if (jcpN == 2) TouchInjector.InjectTouchInput(2, new PointerTouchInfo[] { contact1, contact2 });
			}
			else {
				jgs = jcs[jcsI];
				if (jgs=="慢"){jctN=10;jctI=jctN;jcsI++;}
						else
						if (jgs=="快"){jctN=1;jctI=jctN;jcsI++;}
							else{
				jctI = jctN;
				x = 0;y = 0;
				if (jcsI < jcsN - 2)if (jgs == "d1" | jgs == "d2" | jgs == "m1" | jgs == "m2") {
						// Script coordinates are relative to the window: in a normal window at
						// Left 100, Top 50, d1,150,550 touches screen point 250,600, while a
						// maximized window uses them unchanged. The bound check ensures both
						// numbers exist.
						x = int.Parse(jcs[jcsI + 1]) + (iif(WindowState == System.Windows.WindowState.Maximized ,0,(int)Left));
						y = int.Parse(jcs[jcsI + 2]) + (iif(WindowState == System.Windows.WindowState.Maximized, 0, (int)Top));
				}
				if (jgs == "d1")
				{
					contact1 = MakePointerTouchInfo(x, y, 5, 1);
					// A new contact is sent once with DOWN, then its flags become UPDATE so that
					// later repeats and moves continue the same touch.
					contact1.PointerInfo.PointerFlags = PointerFlags.DOWN | PointerFlags.INRANGE | PointerFlags.INCONTACT;
					TouchInjector.InjectTouchInput(1, new PointerTouchInfo[] { contact1 });
					jcsI += 3; jcpN = 1;
					contact1.PointerInfo.PointerFlags = PointerFlags.UPDATE | PointerFlags.INRANGE | PointerFlags.INCONTACT;
				}
				else
				if (jgs == "d2")
				{
					contact2 = MakePointerTouchInfo(x, y, 5, 1);
					contact2.PointerInfo.PointerFlags = PointerFlags.DOWN | PointerFlags.INRANGE | PointerFlags.INCONTACT;
					TouchInjector.InjectTouchInput(2, new PointerTouchInfo[] { contact1, contact2 });
					jcsI += 3; jcpN = 2;
					contact2.PointerInfo.PointerFlags = PointerFlags.UPDATE | PointerFlags.INRANGE | PointerFlags.INCONTACT;
					
				}
				else
				if (jgs == "m1")
				{
					contact1.PointerInfo.PtPixelLocation.X = x;
					contact1.PointerInfo.PtPixelLocation.Y = y;
					TouchInjector.InjectTouchInput(jcpN, new PointerTouchInfo[] { contact1, contact2 });
					jcsI += 3;
				}
				else
				if (jgs == "m2")
				{
					contact2.PointerInfo.PtPixelLocation.X = x;
					contact2.PointerInfo.PtPixelLocation.Y = y;
					TouchInjector.InjectTouchInput(jcpN, new PointerTouchInfo[] { contact1, contact2 });
					jcsI += 3;
				}
				else
				if (jgs == "u1")
				{
					// Lifting finger 1 sends only the first contact and sets jcpN to 0, so nothing
					// is re-sent until a finger goes down again.
					contact1.PointerInfo.PointerFlags = PointerFlags.UP;

					TouchInjector.InjectTouchInput(1, new PointerTouchInfo[] { contact1, contact2 });
					jcsI++; jcpN = 0;
				}
				else
				if (jgs == "u2")
				{
					// Lifting finger 2 sends both contacts and leaves finger 1 as the only contact
					// re-sent.
					contact2.PointerInfo.PointerFlags = PointerFlags.UP;
					TouchInjector.InjectTouchInput(2, new PointerTouchInfo[] { contact1, contact2 });
					jcsI++; jcpN = 1;
				}
				else
				if (jgs.IndexOf("d2") == 1)
				{
					contact2.PointerInfo.PointerFlags = PointerFlags.DOWN | PointerFlags.INRANGE | PointerFlags.INCONTACT;
					TouchInjector.InjectTouchInput(2, new PointerTouchInfo[] { contact1, contact2 });
					jcsI++;jcpN = 2;
					contact2.PointerInfo.PointerFlags = PointerFlags.UPDATE | PointerFlags.INRANGE | PointerFlags.INCONTACT;
				}else
				if (jgs.IndexOf("c")==0){
						jcsI++;
						u1.SetColourSlot(int.Parse(jgs[1].ToString() ?? ""),1);
						// Setting jctI to 1 reads the next token on the following tick instead of
						// waiting a full step.
						jctI = 1;
				}else{
					jcsI++;
				}
				// The replay timer stops after the last token.
				if (jcsI== jcsN){
					jccollectTimer.IsEnabled = false;
				}
							}
			}
		}

		/// <summary>
		/// Starts a gesture script chosen by i and j: it lower-cases the script, splits it on
		/// commas and enables the replay timer. For the first script, while jctN is still 0, a
		/// short warm-up is prepended that puts two fingers down at 50,150 and 50,151 and lifts
		/// them. Unknown values of i or j leave only that warm-up, or an empty script.
		/// </summary>
		private void u1_evgj(int i,int j) {
			string jc="";
			if (i==1) if (j == 0) {//除法
					jc = "d1,150,550,慢,d2,550,550,,m2,450,550,,m2,400,400,,m2,450,550,m2,550,550,u2,u1,";
					}
			if (i==1)if (j == 1) {//连等
					jc = "c2,慢,d1,50,120,d2,250,80,,m2,250,70,m1,50,100,u2,u1,,d1,50,120,d2,250,120,m2,200,150,m2,250,120,u2,u1";
					}
			if (i==1)if (j == 2) {//不等
					jc = "c2,慢,d1,50,150,d2,250,150,u2,2d2,u2,u1,d1,50,170,d2,250,170,u2,2d2,u2,3d2,u2,u1";
					}
			if (i==1)if (j == 3) {//消
					jc = "c3,慢,d1,150,250,d2,250,250,u2,2d2,u2,d2,220,230,,u2,d2,220,230,m2,220,240,m2,220,250,快,m2,220,260,m2,220,270,m2,220,280,m2,200,280,m2,180,280,m2,150,280,m2,120,280,m2,100,280,m2,80,280,m2,80,270,m2,80,260,m2,80,250,m2,80,240,m2,80,230,u2,慢,,d2,220,230,u2,u1";

					}
			if (i==1)if (j == 4) {//替换
					jc = "c4,慢,d1,50,300,d2,150,260,u2,d2,250,260,u2,d2,250,300,,u2,u1";
					}
			if (i==1)if (j == 5) {
					jc = "c2,d1,30,350,d2,260,350,u2,u1,c5,慢,d1,50,350,d2,150,300,m2,67,325,u2,d2,100,300,u2,d2,133,325,u2,d2,150,350,u2,d2,167,375,u2,d2,200,400,u2,d2,233,375,u2,d2,250,350,,u2,2d2,,u2,u1";
					}
			if (i==1)if (j == 6) {//底数注
					jc = "c3,d1,50,500,d2,160,500,u2,2d2,u2,3d2,u2,u1,d1,50,500,d2,100,410,u2,2d2,u2,3d2,u2,u1,,c2,慢,d1,50,500,d2,100,410,u2,d2,160,500,,u2,2d2,,u2,u1";
					}
			if (i==1)if (j == 7) {//齐次
					jc = "c4,d1,250,500,d2,350,420,u2,2d2,u2,3d2,u2,u1,,c2,慢,d1,250,500,d2,350,420,u2,d2,280,420,,u2,2d2,,u2,u1";
					}
			if (jctN==0) {
				jc = "d1,50,150,d2,50,151,m2,50,151,m1,50,151,u2,u1," + jc;
			}
			jc = jc.ToLower();
			jcs=jc.Split(',');
			// Starting jctI at 1 means the first tick drops it to 0 and reads the first token at
			// once.
			jctN=1;jctI=1;jcsN= jcs.Length;
			jcsI=0;jcpN=0;
			jccollectTimer.IsEnabled=true;//控制精灵开始
		}

		/// <summary>
		/// Builds a touch contact at screen pixel (x, y) with a square contact area 2 × radius
		/// wide, a new unique pointer id, and the given orientation and pressure. Radius 5 at
		/// 250,600 covers 245 to 255 across and 595 to 605 down.
		/// </summary>
		private PointerTouchInfo MakePointerTouchInfo(int x, int y, int radius, uint orientation = 90, uint pressure = 32000) {
			PointerTouchInfo contact = new PointerTouchInfo();
			contact.PointerInfo.pointerType = PointerInputType.TOUCH;
			contact.TouchFlags = TouchFlags.NONE;
			contact.Orientation = orientation;
			contact.Pressure = pressure;
			contact.TouchMasks = TouchMask.CONTACTAREA | TouchMask.ORIENTATION | TouchMask.PRESSURE;
			contact.PointerInfo.PtPixelLocation.X = x;
			contact.PointerInfo.PtPixelLocation.Y = y;
			uint id = IdGenerator.GetUinqueUInt();
			System.Console.WriteLine("PointerId    " + id);
			contact.PointerInfo.PointerId = id;
			contact.ContactArea.left = x - radius;
			contact.ContactArea.right = x + radius;
			contact.ContactArea.top = y - radius;
			contact.ContactArea.bottom = y + radius;
			return contact;
		}


		/// <summary>
		/// Last stroke collection received in u1_ev2 whose top is not above -20; poo draws its last
		/// stroke as a filled shape.
		/// </summary>
		private System.Windows.Ink.StrokeCollection s_1;
		/// <summary>
		/// Copies a finished stroke collection from pane id to every other pane with sync on, using
		/// the same 60 ms throttle as u1_ev22; a null collection makes those panes call shanl
		/// instead. When the new strokes reach above y -20, each target pane also gets a polygon
		/// filled with c, traced from the last stroke remembered in s_1. Exceptions are ignored.
		/// </summary>
		private void u1_ev2(int id, StrokeCollection s, SolidColorBrush c) {
			try {
				if (DateTime.Now < dtbu & !(id == ACU)) return;
				dtbu = DateTime.Now.AddMilliseconds(60); ACU = id;
				for (int i = 1; i < 5; i++)
					if (!(i == ACU)) 
						if (u[i].btbu) {
							if (s == null) {
								u[i].shanl();
							} else {
								if(s.GetBounds().Top < -20) {
									u[i].inkCanvas.Children.Add(poo(c));
								}
								u[i].inkCanvas.Strokes.Add(s.Clone());

							}
						}
				if(s != null)if(s.GetBounds().Top> -20)s_1 = s;
			} catch (Exception ) {

			}
		}
		/// <summary>
		/// Builds a polygon from the stylus points of the last stroke in s_1, with zero offsets A
		/// and B, filled with C; s_1 must already hold a stroke.
		/// </summary>
		private Polygon poo(SolidColorBrush C) {
			Polygon poly;
			int A =0,B = 0;
			poly = new Polygon();
			Point point = new Point();point.X = 0;point.Y = 0;
			PointCollection pc1;pc1 = poly.Points;
			var sj = s_1[s_1.Count - 1].StylusPoints;
			for (int i = 0;i<sj.Count;i++){
				point.X = sj[i].X - A;point.Y = sj[i].Y - B;pc1.Add(point);
			}
			poly.Points = pc1;poly.Margin = new Thickness(A , B , 0, 0);poly.Fill = C;
			return poly;
		}

		/// <summary>
		/// Captures the mouse on MouseDown and releases it on MouseUp, chosen by routed-event name,
		/// so drags on the handle and the panel keep receiving moves outside them.
		/// </summary>
		private void MouseC(object sender, MouseButtonEventArgs e) {
			if (e.RoutedEvent.Name == "MouseDown") {
				((UIElement)sender).CaptureMouse();
			}
			if (e.RoutedEvent.Name == "MouseUp") {
				((UIElement)sender).ReleaseMouseCapture();
			}
		}
		/// <summary>
		/// Opens the link with the shell only when it is an absolute http or https URI. Anything
		/// else, including the empty default, does nothing.
		/// </summary>
		private void OpenLink(string urlLink) {
			Uri uri;
			if (!Uri.TryCreate(urlLink, UriKind.Absolute, out uri)) return;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return;
			ProcessStartInfo sInfo = new ProcessStartInfo(uri.AbsoluteUri);
			sInfo.UseShellExecute = true;
			Process.Start(sInfo);
		}
		/// <summary>
		/// Downloads url and decodes it. Network errors return an empty string, which the startup
		/// check treats as no data.
		/// </summary>
		public string GetUrl(string url, Encoding encoding) {
			string str = "";
			WebClient client = new WebClient();
			client.Credentials = System.Net.CredentialCache.DefaultCredentials;
			try {
				byte[] b = client.DownloadData(url);
				str = encoding.GetString(b);
			} catch (WebException) {
			}
			Console.WriteLine(str);
			return str;
		}

		//抓取HTTP数据存入本地PATH
		public void GetContextByClient(string url, string path, Encoding encoding) {
			// Saves the raw downloaded bytes to path unchanged; the decoded text only goes to the
			// console, and download or write errors are not caught.
			WebClient client = new WebClient();
			client.Credentials = System.Net.CredentialCache.DefaultCredentials;
			byte[] data = client.DownloadData(url);
			string result = encoding.GetString(data);
			Console.WriteLine(result);
			File.WriteAllBytes(path, data);
		}
	}
}
