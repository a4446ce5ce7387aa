using System.Windows.Forms;
using Xunit;

namespace peltaza.Tests
{
	public class DialogTests
	{
		static T Get<T>(Form f, string name) where T : Control
		{
			return (T)f.Controls[name];
		}

		[Fact]
		public void InputBoxGivesTypedTextAfterOkAndEmptyAfterCancel()
		{
			InputBox ok = new InputBox();
			ok.setmsg("元件");
			ok.Shown += (s, e) => { Get<TextBox>(ok, "textBox1").Text = "齿轮"; Get<Button>(ok, "buttonOK").PerformClick(); };
			ok.ShowDialog();
			Assert.Equal("齿轮", ok.msg);

			InputBox cancel = new InputBox();
			cancel.setmsg("元件");
			cancel.Shown += (s, e) => Get<Button>(cancel, "buttonCancel").PerformClick();
			cancel.ShowDialog();
			Assert.Equal("", cancel.msg);
		}

		[Fact]
		public void AboutBoxPngHoldsFilledValuesAfterOk()
		{
			AboutBoxPNG w = new AboutBoxPNG();
			w.fn = "Pdf.Png";
			w.setpg("1-9");
			w.spg = "";
			w.Shown += (s, e) =>
			{
				Get<TextBox>(w, "textSize").Text = "80";
				Get<TextBox>(w, "textPg").Text = "1-3,5";
				Get<TextBox>(w, "textFn").Text = "课件.Png";
				Get<TextBox>(w, "textYse").Text = "FF102030";
				Get<NumericUpDown>(w, "nUpDwuc").Value = 40;
				Get<CheckBox>(w, "checkLl").Checked = true;
				Get<NumericUpDown>(w, "nUpDjg").Value = 15;
				Get<CheckBox>(w, "checkLl21").Checked = true;
				Get<Button>(w, "buttonOK").PerformClick();
			};
			w.ShowDialog();
			Assert.Equal(DialogResult.OK, w.DialogResult);
			Assert.Equal(new object[] { "80", "1-3,5", "课件.Png", "FF102030", true, true, true, 40, 15 },
				new object[] { w.size, w.spg, w.fn, w.yse, w.Bfs, w.Bll, w.Bll21, w.wuc, w.jgxs });
		}
	}
}
