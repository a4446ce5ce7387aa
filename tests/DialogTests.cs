/*
 * Each test drives a modal dialog without a user: a Shown handler fills the named controls and
 * clicks a button, which ends ShowDialog, then the dialog's public fields are checked.
 */
using System.Windows.Forms;
using Xunit;

namespace peltaza.Tests
{
	public class DialogTests
	{
		/// <summary>
		/// Looks only among the form's direct children, so a control nested in a panel or a missing
		/// name gives null.
		/// </summary>
		static T Get<T>(Form f, string name) where T : Control
		{
			return (T)f.Controls[name];
		}

		[Fact]
		public void InputBoxGivesTypedTextAfterOkAndEmptyAfterCancel()
		{
			InputBox ok = new InputBox();
			ok.setmsg("元件");
			// Shown fires once the dialog's loop runs, so the typed text is in place before OK
			// closes it.
			ok.Shown += (s, e) => { Get<TextBox>(ok, "textBox1").Text = "齿轮"; Get<Button>(ok, "buttonOK").PerformClick(); };
			ok.ShowDialog();
			Assert.Equal("齿轮", ok.msg);

			InputBox cancel = new InputBox();
			cancel.setmsg("元件");
			cancel.Shown += (s, e) => Get<Button>(cancel, "buttonCancel").PerformClick();
			cancel.ShowDialog();
			// Cancel leaves msg empty, not the prompt passed to setmsg.
			Assert.Equal("", cancel.msg);
		}

		[Fact]
		public void AboutBoxPngHoldsFilledValuesAfterOk()
		{
			AboutBoxPNG aboutBox = new AboutBoxPNG();
			aboutBox.fn = "Pdf.Png";
			aboutBox.setpg("1-9");
			// spg is cleared after setpg, so the expected "1-3,5" can only come from textPg.
			aboutBox.spg = "";
			aboutBox.Shown += (s, e) =>
			{
				Get<TextBox>(aboutBox, "textSize").Text = "80";
				Get<TextBox>(aboutBox, "textPg").Text = "1-3,5";
				Get<TextBox>(aboutBox, "textFn").Text = "课件.Png";
				Get<TextBox>(aboutBox, "textYse").Text = "FF102030";
				Get<NumericUpDown>(aboutBox, "nUpDwuc").Value = 40;
				Get<CheckBox>(aboutBox, "checkLl").Checked = true;
				Get<NumericUpDown>(aboutBox, "nUpDjg").Value = 15;
				Get<CheckBox>(aboutBox, "checkLl21").Checked = true;
				Get<Button>(aboutBox, "buttonOK").PerformClick();
			};
			aboutBox.ShowDialog();
			Assert.Equal(DialogResult.OK, aboutBox.DialogResult);
			Assert.Equal(new object[] { "80", "1-3,5", "课件.Png", "FF102030", true, true, true, 40, 15 },
				new object[] { aboutBox.size, aboutBox.spg, aboutBox.fn, aboutBox.yse, aboutBox.Bfs, aboutBox.Bll, aboutBox.Bll21, aboutBox.wuc, aboutBox.jgxs });
		}
	}
}
