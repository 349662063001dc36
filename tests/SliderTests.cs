/*
 * xUnit tests that drive a Slider through its protected mouse handlers, a reflected OnKeyDown on
 * its inline editor, and a timer that reaches into the modal settings dialog. Every slider goes
 * onto one shared form, which Dispose releases after each test. The tests check range clamping,
 * dragging and clicking per mode, commit counts, typed entry, dialog OK and Cancel, alert
 * throttling through a private timestamp, and where the white value box is painted.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CryoCommon;
using Xunit;

namespace CryoCommon.Tests
{
	public class SliderTests : IDisposable
	{
		// Mouse input goes through the control's own handlers.
		class TestSlider : Slider
		{
			public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
			public void Release(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void ClickAt(int x, int y) { Press(x, y); Release(x, y); }
		}

		Form form = new Form();

		public void Dispose()
		{
			form.Dispose();
		}

		/// <summary>
		/// Showing the form before returning lets input and painting act on a laid-out control.
		/// </summary>
		TestSlider NewSlider(SliderInteractionMode mode)
		{
			TestSlider s = new TestSlider();
			s.InteractionMode = mode;
			form.Controls.Add(s);
			form.Show();
			return s;
		}

		// On the default 50x150 slider over 0..10 the scale runs from y 128 (0) to y 8 (10).
		static int Y(double value)
		{
			// Each unit is 12 pixels: Y(5) is 68, Y(7.5) is 38, and the int cast truncates
			// fractions.
			return (int)(128 - 12 * value);
		}

		static void Key(TextBox box, Keys key)
		{
			// OnKeyDown is protected, so reflection calls it directly, running the editor's key
			// handling without keyboard focus.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(key) });
		}

		// Acts on the settings dialog once its modal loop runs.
		static void OnDialog(Action<FormSliderSettings> act)
		{
			// A WinForms timer ticks on the UI thread, so it fires inside the modal loop that the
			// following click starts, polling every 50 ms until the dialog exists.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				FormSliderSettings frm = Application.OpenForms.OfType<FormSliderSettings>().FirstOrDefault();
				if (frm != null)
				{
					// Disposing first stops further ticks, so act runs only once.
					timer.Dispose();
					act(frm);
				}
			};
			timer.Start();
		}

		[Fact]
		public void HostValuesStayInRangeAndWaitForTheDrag()
		{
			TestSlider s = NewSlider(SliderInteractionMode.Drag);
			s.ValueSlider = 12;
			s.ValueBug = -3;
			Assert.Equal(10, s.ValueSlider);
			Assert.Equal(0, s.ValueBug);
			s.ValueBug = 9;
			// Lowering the maximum pulls both values to the new bound: 10 and 9 become 8.
			s.RangeMaximum = 8;
			Assert.Equal(8, s.ValueSlider);
			Assert.Equal(8, s.ValueBug);
			s.ValueSlider = 1;
			s.ValueBug = 1;
			s.RangeMinimum = 2;
			Assert.Equal(2, s.ValueSlider);
			Assert.Equal(2, s.ValueBug);

			// Pressing at y 128 starts a drag, and while it lasts the test expects host writes to
			// be ignored.
			s.Press(30, 128);
			s.ValueSlider = 5;
			Assert.Equal(2, s.ValueSlider);
		}

		[Fact]
		public void DragModesMoveAndCommitTheSlider()
		{
			foreach (SliderInteractionMode mode in new[] { SliderInteractionMode.Drag, SliderInteractionMode.Automation })
			{
				TestSlider s = NewSlider(mode);
				int commits = 0;
				s.SliderChangeCommitted += delegate { commits++; };
				s.Press(30, Y(0));
				s.MoveTo(30, Y(5));
				Assert.Equal(5, s.ValueSlider);
				// A point above the control clamps to the maximum of 10.
				s.MoveTo(30, -40);
				Assert.Equal(10, s.ValueSlider);
				Assert.Equal(0, commits);
				s.Release(30, -40);
				Assert.Equal(1, commits);

				// A click with no movement also moves the slider and commits.
				s.ClickAt(30, Y(2));
				Assert.Equal(2, s.ValueSlider);
				Assert.Equal(2, commits);
				s.Dispose();
			}
		}

		[Fact]
		public void BugModeMovesAndCommitsTheBug()
		{
			TestSlider s = NewSlider(SliderInteractionMode.IndicatorBug);
			int commits = 0;
			s.BugChangeCommitted += delegate { commits++; };
			s.ValueBug = 5;
			// Presses at x 5 act on the bug, and the slider value is expected to stay 0.
			s.Press(5, Y(5));
			s.MoveTo(5, Y(8));
			Assert.Equal(8, s.ValueBug);
			Assert.Equal(0, commits);
			s.Release(5, Y(8));
			Assert.Equal(1, commits);

			s.ClickAt(5, Y(2));
			Assert.Equal(2, s.ValueBug);
			Assert.Equal(0, s.ValueSlider);
			Assert.Equal(2, commits);
		}

		[Fact]
		public void InlineEditorSetsATypedValue()
		{
			TestSlider s = NewSlider(SliderInteractionMode.Drag);
			TextBox edit = (TextBox)s.Controls["numEdit"];
			int commits = 0;
			s.SliderChangeCommitted += delegate { commits++; };
			s.ValueSlider = 5;
			// Clicking at the slider's own value opens the editor instead, with no commit yet.
			s.ClickAt(30, Y(5));
			Assert.True(edit.Visible);
			Assert.Equal("5", edit.Text);
			Assert.Equal(0, commits);
			// Trailing unit text is still accepted as 7.5.
			edit.Text = "7.5 psi";
			Key(edit, Keys.Return);
			Assert.False(edit.Visible);
			Assert.Equal(7.5, s.ValueSlider);
			Assert.Equal(1, commits);

			s.ClickAt(30, Y(7.5));
			// A typed value above the range clamps to 10 and still commits.
			edit.Text = "50";
			Key(edit, Keys.Return);
			Assert.Equal(10, s.ValueSlider);
			Assert.Equal(2, commits);

			s.ClickAt(30, Y(10));
			// Unparseable text, Escape, and clicking elsewhere while editing all leave 10 with no
			// further commit.
			edit.Text = "abc";
			Key(edit, Keys.Return);
			s.ClickAt(30, Y(10));
			edit.Text = "3";
			Key(edit, Keys.Escape);
			Assert.False(edit.Visible);
			s.ClickAt(30, Y(10));
			edit.Text = "3";
			s.ClickAt(30, Y(5));
			Assert.False(edit.Visible);
			Assert.Equal(10, s.ValueSlider);
			Assert.Equal(2, commits);
		}

		[Fact]
		public void SettingsDialogAppliesOnOkOnly()
		{
			TestSlider s = NewSlider(SliderInteractionMode.Drag);
			s.SoundAlertHigh = SliderSound.PressureHigh;
			s.SoundAlertLow = SliderSound.PressureLow;
			s.AlertHigh = 8;
			s.AlertLow = 2;
			s.DecimalPlaces = 1;
			OnDialog(delegate(FormSliderSettings frm)
			{
				ComboBox mode = (ComboBox)frm.Controls["comboMode"];
				NumericUpDown high = (NumericUpDown)frm.Controls["numHigh"];
				NumericUpDown low = (NumericUpDown)frm.Controls["numLow"];
				// Index 2 is Drag, and the high field's maximum of 10 is the default range
				// maximum.
				Assert.Equal(2, mode.SelectedIndex);
				Assert.True(((CheckBox)frm.Controls["checkAlerts"]).Checked);
				Assert.Equal(8m, high.Value);
				Assert.Equal(2m, low.Value);
				Assert.Equal(10m, high.Maximum);
				Assert.Equal(1, low.DecimalPlaces);
				mode.SelectedIndex = 1;
				high.Value = 9.5m;
				low.Value = 1;
				((Button)frm.AcceptButton).PerformClick();
			});
			// Clicking at (20, 145) opens the settings dialog; OnDialog's callback runs inside its
			// modal loop, so the asserts below run after it closes.
			s.ClickAt(20, 145);
			Assert.Equal(SliderInteractionMode.IndicatorBug, s.InteractionMode);
			Assert.Equal(9.5, s.AlertHigh);
			Assert.Equal(1, s.AlertLow);

			// Cancel keeps everything, and a range above the limits still opens.
			s.RangeMaximum = 100;
			s.RangeMinimum = 20;
			OnDialog(delegate(FormSliderSettings frm)
			{
				// The 9.5 high limit lies below the new minimum, so ShowLimit clamps the field to
				// 20.
				Assert.Equal(20m, ((NumericUpDown)frm.Controls["numHigh"]).Value);
				((ComboBox)frm.Controls["comboMode"]).SelectedIndex = 0;
				((Button)frm.CancelButton).PerformClick();
			});
			s.ClickAt(20, 145);
			Assert.Equal(SliderInteractionMode.IndicatorBug, s.InteractionMode);
			Assert.Equal(9.5, s.AlertHigh);
			Assert.Equal(1, s.AlertLow);

			// Unchecking alerts turns the sounds off.
			OnDialog(delegate(FormSliderSettings frm)
			{
				((CheckBox)frm.Controls["checkAlerts"]).Checked = false;
				((Button)frm.AcceptButton).PerformClick();
			});
			s.ClickAt(20, 145);
			Assert.Equal(SliderSound.None, s.SoundAlertHigh);
			Assert.Equal(SliderSound.None, s.SoundAlertLow);
		}

		[Fact]
		public void AlertsPlayOnceAMinute()
		{
			TestSlider s = NewSlider(SliderInteractionMode.Drag);
			// DateTime.MinValue in this private field means no alert has played yet.
			FieldInfo lastAlert = typeof(Slider).GetField("timeLastAlert", BindingFlags.NonPublic | BindingFlags.Instance);
			s.SoundAlertHigh = SliderSound.TempHigh;
			s.SoundAlertLow = SliderSound.TempLow;
			s.ValueSlider = 0;
			Assert.Equal(DateTime.MinValue, lastAlert.GetValue(s));

			s.AlertHigh = 8;
			s.AlertLow = 2;
			s.ValueSlider = 5;
			Assert.Equal(DateTime.MinValue, lastAlert.GetValue(s));
			// Reaching the high limit of 8 plays an alert and stamps the time.
			s.ValueSlider = 8;
			object played = lastAlert.GetValue(s);
			Assert.NotEqual(DateTime.MinValue, played);
			Thread.Sleep(20);
			s.ValueSlider = 1;
			// A low alert 20 ms later is held back, leaving the stamp unchanged.
			Assert.Equal(played, lastAlert.GetValue(s));

			s.AlertLow = 2;
			s.ValueSlider = 1.5;
			Assert.NotEqual(DateTime.MinValue, lastAlert.GetValue(s));
		}

		[Fact]
		public void EveryModePaintsTheValueBoxAtTheValue()
		{
			foreach (SliderInteractionMode mode in Enum.GetValues(typeof(SliderInteractionMode)))
			{
				// The four low bits switch OriginIsTop, ShowReverse, ShowSetupArea and
				// IsBigButton, so all 16 combinations are drawn for each mode.
				for (int bits = 0; bits < 16; bits++)
				{
					TestSlider s = NewSlider(mode);
					s.OriginIsTop = (bits & 1) != 0;
					s.ShowReverse = (bits & 2) != 0;
					s.ShowSetupArea = (bits & 4) != 0;
					s.IsBigButton = (bits & 8) != 0;
					s.ValueSlider = 8;
					Bitmap bmp = new Bitmap(s.Width, s.Height);
					s.DrawToBitmap(bmp, new Rectangle(0, 0, s.Width, s.Height));
					// Rows holding any pure white pixel; the midpoint of the first and last is
					// taken as the value box's centre.
					int[] white = Enumerable.Range(0, s.Height).Where(y => Enumerable.Range(0, s.Width).Any(x => bmp.GetPixel(x, y).ToArgb() == Color.White.ToArgb())).ToArray();
					int pad = s.ShowSetupArea || s.IsBigButton ? 22 : 9;
					// With height 150 and pad 9, value 8 gives scale 8*133/10 = 106.4, so expected
					// is 150-9-106.4 = 34.6 from the bottom origin, or 114.4 from the top.
					float scale = 8 * (s.Height - pad - 8) / 10f;
					float expected = s.OriginIsTop ? 8 + scale : s.Height - pad - scale;
					// Allows 2 pixels of rounding either way.
					Assert.True(Math.Abs((white.Min() + white.Max()) / 2f - expected) <= 2, mode + " " + bits + ": " + white.Min() + ".." + white.Max() + " for " + expected);
					s.Dispose();
				}
			}
		}
	}
}
