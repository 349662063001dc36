/*
 * Builds a demo window with two sliders: a drag-mode setpoint shown to one decimal place, and a
 * pressure slider in indicator-bug mode with high and low alert sounds at 8 and 2. Committing the
 * setpoint copies its value onto the pressure slider, and both commit events print to the console.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CryoCommon;

namespace SliderDemo
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Slider setpoint = new Slider();
			setpoint.Name = "Setpoint";
			setpoint.InteractionMode = SliderInteractionMode.Drag;
			setpoint.DecimalPlaces = 1;
			setpoint.Location = new Point(12, 12);

			Slider pressure = new Slider();
			pressure.Name = "Pressure";
			pressure.InteractionMode = SliderInteractionMode.IndicatorBug;
			pressure.SoundAlertHigh = SliderSound.PressureHigh;
			pressure.SoundAlertLow = SliderSound.PressureLow;
			pressure.AlertHigh = 8;
			pressure.AlertLow = 2;
			pressure.Location = new Point(80, 12);

			// The host's part: the setpoint drives the pressure reading, and both report what the
			// user committed.
			setpoint.SliderChangeCommitted += delegate
			{
				pressure.ValueSlider = setpoint.ValueSlider;
				Console.WriteLine("setpoint committed: " + setpoint.ValueSlider);
			};
			pressure.BugChangeCommitted += delegate
			{
				Console.WriteLine("bug committed: " + pressure.ValueBug);
			};

			Form form = new Form();
			form.Text = "SliderDemo";
			form.ClientSize = new Size(142, 174);
			form.Controls.Add(setpoint);
			form.Controls.Add(pressure);
			// Application.Run shows the form and blocks until it closes, on the STA thread Main is
			// marked with.
			Application.Run(form);
		}
	}
}
