/*
 * A vertical WinForms slider control that draws a numeric scale with major and minor ticks, a
 * value indicator, an optional drag grab, an optional "bug" marker and a settings gear.
 * RecalcLayoutVariables turns the control height and the value range into _oneInterval, the pixels
 * per value unit. GetSliderY, GetBugY and ConvertYtoValueSlider use that figure and originIsTop to
 * map values to pixels and back. The mouse handlers hit-test the grab, the bug, the scale and the
 * gear, update values live while dragging, and raise the commit events when the button is
 * released. A click on the grab that ends with no vertical movement opens an inline text box, and
 * its Validating handler parses and commits the typed value.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using CryoCommon.Properties;
using System.Text.RegularExpressions;
using System.IO;
using System.Media;

namespace CryoCommon
{
	[DefaultEvent("ModeChangedToDirector")]
	public class Slider : Control
	{
		double rangeMinimum;
		double rangeMaximum;
		double majorTickInterval;
		double minorTickInterval;
		double valueSlider;
		double valueBug;
		SliderInteractionMode interactionMode;
		int decimalPlaces;
		bool showSetupArea;
		bool originIsTop;
		SliderSound soundAlertHigh;
		SliderSound soundAlertLow;
		double alertHigh;
		double alertLow;
		bool showReverse;
		bool isBigButton;

		/// <summary>
		/// X position of the vertical scale line. RecalcLayoutVariables always sets it to 0, so the
		/// bar sits at the left edge and the ticks, labels and pointers extend to the right of it.
		/// </summary>
		int _xbar;
		const int _wTick = 6;//size of major ticks
		const int _paddingTop = 8;
		/// <summary>
		/// Gap kept below the scale. It is 22 px when the gear is shown or the big button is used,
		/// and 9 px otherwise. ShowSetupArea and IsBigButton must call RecalcLayoutVariables after
		/// changing it.
		/// </summary>
		int _paddingBot = 22;
		/// <summary>
		/// Pixels per value unit. It is 0 when the range is empty, which skips tick drawing and
		/// makes ConvertYtoValueSlider return 0.
		/// </summary>
		float _oneInterval;
		/// <summary>
		/// Drag state. OnMouseDown sets these flags and OnMouseUp clears all of them.
		/// </summary>
		bool _mouseIsDown;
		Point _mouseDownPos;
		bool _isDraggingSlider;
		bool _isDraggingBug;
		/// <summary>
		/// True while the pointer is over the bug label; OnPaint then shows the bug's number.
		/// </summary>
		bool _mouseIsOnBug;
		TextBox numEdit;
		TextBox textHidden;
		/// <summary>
		/// Set by Escape, or by a mouse click on the control while editing, so that the next
		/// Validating hides the box without parsing the text.
		/// </summary>
		bool _isEscapeEdit;
		/// <summary>
		/// Throttle for PlayAlerts. At most one alert plays per spanAlertWait, counted from
		/// timeLastAlert.
		/// </summary>
		TimeSpan spanAlertWait;
		DateTime timeLastAlert;

		#region properties
		[Category("Misc")]
		[Description("The minimum value showing on the scale.")]
		[DefaultValue((double)0)]
		public double RangeMinimum
		{
			get { return rangeMinimum; }
			// Only values below the new minimum are moved. For example, with the slider at 2,
			// setting the minimum to 5 moves it to 5. The new minimum is not checked against the
			// maximum.
			set
			{
				rangeMinimum = value;
				if (valueSlider < rangeMinimum)
				{
					valueSlider = rangeMinimum;
				}
				if (valueBug < rangeMinimum)
				{
					valueBug = rangeMinimum;
				}
				RecalcLayoutVariables();
				Invalidate();
			}
		}

		[Category("Misc")]
		[Description("The maximum value showing on the scale.")]
		[DefaultValue((double)10)]
		public double RangeMaximum
		{
			get{return rangeMaximum;}
			set
			{
				// Mirrors RangeMinimum: only values above the new maximum are pulled down to it.
				rangeMaximum = value;
				if (valueSlider > rangeMaximum)
				{
					valueSlider = rangeMaximum;
				}
				if (valueBug > rangeMaximum)
				{
					valueBug = rangeMaximum;
				}
				RecalcLayoutVariables();
				Invalidate();
			}
		}

		[Category("Misc")]
		[Description("The numeric interval between major ticks, starting with the RangeMinimum.")]
		[DefaultValue((double)5)]
		public double MajorTickInterval
		{
			get { return majorTickInterval; }
			set
			{
				majorTickInterval = value;
				RecalcLayoutVariables();
				Invalidate();
			}
		}

		[Category("Misc")]
		[Description("The numeric interval between minor ticks.")]
		[DefaultValue((double)1)]
		public double MinorTickInterval
		{
			get { return minorTickInterval; }
			set
			{
				minorTickInterval = value;
				RecalcLayoutVariables();
				Invalidate();
			}
		}

		[Category("Misc")]
		[Description("The position where the main slider will show.  User may or may not have control over the slider value.  It's infinitely adjustable and doesn't coerce or round values except for display.")]
		[DefaultValue((double)0)]
		public double ValueSlider
		{
			get { return valueSlider; }
			set 
			{ 
				// External updates are ignored during a drag so they don't move the slider away
				// from the user's pointer. A drag writes the field directly in OnMouseMove and
				// never comes through here.
				if(_isDraggingSlider) return;
				if (value > rangeMaximum)
				{
					valueSlider = rangeMaximum;
				}
				else if (value < rangeMinimum)
				{
					valueSlider = rangeMinimum;
				}
				else
				{
					valueSlider = value;
				}
				// Alerts are checked only when the value is set through this property. Drag moves
				// do not trigger them.
				PlayAlerts();
				Invalidate(); 
			}
		}

		[Category("Misc")]
		[Description("The position where the blue bug will show.  Generally under user control.")]
		[DefaultValue((double)0)]
		public double ValueBug
		{
			get { return valueBug; }
			set 
			{
				// Clamped to the range like ValueSlider, but with no drag guard and no alerts.
				if (value > rangeMaximum)
				{
					valueBug = rangeMaximum;
				}
				else if (value < rangeMinimum)
				{
					valueBug = rangeMinimum;
				}
				else
				{
					valueBug = value;
				}
				Invalidate(); 
			}
		}

		[Category("Misc")]
		[Description("0=Indicator, 1=IndicatorBug, 2=Drag, 3=DragDirector")]
		[DefaultValue((double)0)]
		public SliderInteractionMode InteractionMode
		{
			get{return interactionMode;}
			set { interactionMode = value; Invalidate(); }
		}

		[Category("Misc")]
		[Description("When formatting number on the slider value indicator, how many digits after the decimal.")]
		[DefaultValue(0)]
		public int DecimalPlaces
		{
			get { return decimalPlaces; }
			set { decimalPlaces = value; Invalidate(); }
		}

		[Category("Misc")]
		[Description("Show the setup gear at the bottom.  Not needed in GraphAndSlider.")]
		[DefaultValue(true)]
		public bool ShowSetupArea
		{
			get { return showSetupArea; }
			set
			{
				showSetupArea = value;
				// With the gear shown, or with big buttons, the bottom padding stays at 22 px.
				if (showSetupArea)
				{
					_paddingBot = 22;
				}
				else
				{
					//there's a little less padding at the bottom for slider pump and heat
					if(isBigButton) {
						_paddingBot = 22;
					} else {
						_paddingBot = 9;
					}
				}
				RecalcLayoutVariables();
				Invalidate();
			}
		}

		[Browsable(false)]
		public override string Text
		{
			get{return base.Text;}
			set{base.Text = value;}
		}

		[Category("Misc")]
		[Description("If set to true, then the slider operates upside down, with the minimum origin at the top.")]
		[DefaultValue(false)]
		public bool OriginIsTop
		{
			get { return originIsTop; }
			set { originIsTop = value; Invalidate(); }
		}

		[Category("Misc")]
		[Description("The sound that will play when the alert high point is reached.  AlertHigh and AlertLow should not be left at zero.")]
		[DefaultValue(SliderSound.None)]
		public SliderSound SoundAlertHigh
		{
			get { return soundAlertHigh; }
			set {  soundAlertHigh = value; }
		}

		[Category("Misc")]
		[Description("The sound that will play when the alert low point is reached.  AlertHigh and AlertLow should not be left at zero.")]
		[DefaultValue(SliderSound.None)]
		public SliderSound SoundAlertLow
		{
			get { return soundAlertLow; }
			set { soundAlertLow = value; }
		}		
		
		[Category("Misc")]
		[Description("The slider value at which SoundAlertHigh will play.")]
		[DefaultValue((double)0)]
		public double AlertHigh
		{
			get{return alertHigh;}
			// Resetting the timestamp lets the next ValueSlider change alert at once, without
			// waiting out the throttle.
			set{alertHigh = value; timeLastAlert = DateTime.MinValue; }
		}

		[Category("Misc")]
		[Description("The slider value at which SoundAlertLow will play.")]
		[DefaultValue((double)0)]
		public double AlertLow
		{
			get{return alertLow;}
			set{alertLow = value; timeLastAlert = DateTime.MinValue; }
		}

		[Category("Misc")]
		[Description("If set to true, shows 'reverse' in big letters for the pump.")]
		[DefaultValue(false)]
		public bool ShowReverse
		{
			get{return showReverse;}
			set{showReverse = value; Invalidate();}
		}

		[Category("Misc")]
		[Description("If set to true, uses big slider for easier touch control.")]
		[DefaultValue(false)]
		public bool IsBigButton
		{
			get{return isBigButton;}
			set
			{
				// Uses the same padding rule as ShowSetupArea, so both setters must be kept in
				// step.
				isBigButton = value;
				if(showSetupArea)
				{
					_paddingBot = 22;
				} 
				else 
				{
					//there's a little less padding at the bottom for slider pump and heat
					if (isBigButton) {
						_paddingBot = 22;
					} else {
						_paddingBot = 9;
					}
				}
				RecalcLayoutVariables();
				Invalidate();
			}
		}
		#endregion properties


		public Slider()
		{
			// The fields are set before RecalcLayoutVariables because _oneInterval is derived from
			// the range.
			rangeMinimum = 0;
			rangeMaximum = 10;
			majorTickInterval = 5;
			minorTickInterval = 1;
			showSetupArea = true;
			soundAlertLow = SliderSound.None;
			soundAlertHigh = SliderSound.None;
			// Alerts are throttled to one per 60 seconds.
			spanAlertWait = TimeSpan.FromSeconds(60);
			RecalcLayoutVariables();
			InitializeComponent();
			InitializeTextBoxes();
			// Double buffering avoids flicker from the frequent Invalidate calls during drags.
			DoubleBuffered = true;
		}

		private void InitializeTextBoxes()
		{
			numEdit = new TextBox();
			numEdit.BorderStyle = BorderStyle.None;
			// Multiline lets OnMouseUp set an explicit height, which a single-line TextBox would
			// replace with a height based on its font.
			numEdit.Multiline = true;
			numEdit.Name = "numEdit";
			numEdit.TabIndex = 0;
			numEdit.Visible = false;
			numEdit.Validating += new CancelEventHandler(numEdit_Validating);
			numEdit.KeyDown += new KeyEventHandler(numEdit_KeyDown);
			Controls.Add(numEdit);

			//this is a bit of a hack to escape the text box that the user selects
			textHidden = new TextBox();
			textHidden.TabIndex = 1;
			textHidden.Visible = false;
			Controls.Add(textHidden);
		}

		protected override Size DefaultSize
		{
			// 50x150 px; with paddings of 8 and 22 this leaves 120 px of scale.
			get{	return new Size(50, 150);	}
		}


		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			g.FillRectangle(new SolidBrush(this.BackColor), 0, 0, this.Width, this.Height);
			Pen penVert;
			Brush brText;
			if (showReverse)
			{
				string strText = "REVERSE";
				using (SolidBrush red = new SolidBrush(Color.Red))
				{
					Font fReverse = new Font(FontFamily.GenericSansSerif, 16);
					for (int i = 0; i < strText.Length; i++)
					{
						// Letters are stacked vertically 30 px apart, with the first one starting
						// 87 px above the middle.
						g.DrawString(strText.Substring(i, 1), fReverse, red, 5, Height / 2 - 87 + 30 * i);
					}
				}
			}
			penVert = new Pen(ForeColor);
			brText = new SolidBrush(ForeColor);
			g.DrawLine(penVert, _xbar, _paddingTop, _xbar, this.Height - _paddingBot);

				// The positive checks prevent an endless loop when the interval is zero and avoid
				// drawing with an empty or inverted range. For example, Height 150 and range 0–10
				// give 12 px per unit, so the major ticks land at y 128, 68 and 8 for the values
				// 0, 5 and 10.
				if (_oneInterval > 0 && majorTickInterval > 0)
				{
					double dvalue = rangeMinimum;
					double dDistFromOrigin = 0;
					while (dvalue <= rangeMaximum)
					{
						float y;
						if (originIsTop)
						{
							y = (float)(_paddingTop + dDistFromOrigin * _oneInterval);
						}
						else
						{
							y = (float)(this.Height - _paddingBot - dDistFromOrigin * _oneInterval);
						}
						g.DrawLine(penVert, _xbar, y, _xbar + _wTick, y);
						// Major labels use the plain ToString output and ignore DecimalPlaces.
						String str = dvalue.ToString();
						float xvalue = _xbar + _wTick + 1;
						float yvalue = y - g.MeasureString(str, this.Font).Height / 2;
						g.DrawString(str, this.Font, brText, xvalue, yvalue);
						dvalue += majorTickInterval;
						dDistFromOrigin += majorTickInterval;
					}
				}

				// Minor ticks are 2 px shorter than major ticks. They are stepped from the origin
				// and also pass over the major positions.
				if (_oneInterval > 0 && minorTickInterval > 0)
				{
					double dDistFromOrigin = 0;
					while (dDistFromOrigin <= rangeMaximum - rangeMinimum)
					{
						float y;
						if (originIsTop)
						{
							y = (float)(_paddingTop + dDistFromOrigin * _oneInterval);
						}
						else
						{
							y = (float)(this.Height - _paddingBot - dDistFromOrigin * _oneInterval);
						}
						g.DrawLine(penVert, _xbar, y, _xbar + _wTick - 2, y);
						dDistFromOrigin += minorTickInterval;
					}
				}


			g.SmoothingMode = SmoothingMode.HighQuality;
			Color colorBug = Color.FromArgb(111, 204, 221);

			//draw the bug
			if (interactionMode == SliderInteractionMode.IndicatorBug)
			{
				PointF pt = new PointF(_xbar + 2, GetBugY());
				GraphicsPath pthBug = GetPathBug(pt);
				g.FillPath(new SolidBrush(colorBug), pthBug);
				g.DrawPath(new Pen(Color.CadetBlue), pthBug);
			}

			//draw the slider
			Font fntSlider = Font;
			if (isBigButton)
				fntSlider = new Font(FontFamily.GenericSansSerif, 22);
			GraphicsPath pth = GetPathSlider(g);
			if (InteractionMode == SliderInteractionMode.Automation)
			{
				//can't use antialiased when mousing around because it doesn't erase all the pixels and leaves a weird smudge
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}
			g.FillPath(Brushes.White, pth);
			g.DrawPath(Pens.DimGray, pth);

			// Only the height is measured here, so measuring the unformatted string is enough to
			// centre the formatted text vertically.
			float fontHeightSlider = g.MeasureString(valueSlider.ToString(), fntSlider).Height;
			float yvalueSlider = GetSliderY() + 1 - fontHeightSlider / 2;
			if (isBigButton)
				yvalueSlider += 2;
			g.DrawString(valueSlider.ToString("f"+decimalPlaces.ToString()), fntSlider, Brushes.Black, _xbar+5, yvalueSlider);

			// Only the draggable modes get the gradient grab at the right edge.
			if (interactionMode == SliderInteractionMode.Drag || interactionMode == SliderInteractionMode.Automation)
			{
				GraphicsPath pthGrab = GetPathSliderGrab();
				RectangleF rectGrab = pthGrab.GetBounds();
				LinearGradientBrush brGrab = new LinearGradientBrush(new Point((int)rectGrab.Left, (int)rectGrab.Top), new Point((int)rectGrab.Right, (int)rectGrab.Bottom), Color.White, Color.DimGray);
				g.FillPath(brGrab, pthGrab);
				g.DrawPath(Pens.DimGray, pthGrab);
			}

			if (interactionMode == SliderInteractionMode.IndicatorBug)
			{
				//draw bug number
				if (_mouseIsOnBug || _isDraggingBug)
				{
					PointF pt = new PointF(_xbar + 2, GetBugY());
					GraphicsPath pthBugNum = GetPathBugNum(g, pt);
					g.FillPath(new SolidBrush(colorBug), pthBugNum);
					g.DrawPath(Pens.CadetBlue, pthBugNum);
					string str = valueBug.ToString("f"+decimalPlaces.ToString());
					float fontHeight = g.MeasureString(str, Font).Height;
					g.DrawString(str, Font, Brushes.Black, _xbar + 5, GetBugY() + 1 - fontHeight / 2);
				}
			}

			//draw the settings button
			if (showSetupArea)
				g.DrawImage(Resources.gear2, _xbar+2, Height - 16);
		}

		/// <summary>
		/// Maps valueSlider to a pixel row. With Height 150, range 0–10 and value 2.5, the result
		/// is 128 - 2.5*12 = 98. With originIsTop the result is 8 + 30 = 38.
		/// </summary>
		private float GetSliderY()
		{
			float y;
			if (originIsTop)
			{
				y = (float)(_paddingTop + (valueSlider - rangeMinimum) * _oneInterval);
			}
			else
			{
				y = (float)(this.Height - _paddingBot - (valueSlider - rangeMinimum) * _oneInterval);
			}
			return y;
		}

		/// <summary>
		/// Same mapping as GetSliderY, applied to valueBug.
		/// </summary>
		private float GetBugY()
		{
			float y;
			if (originIsTop)
			{
				y = (float)(_paddingTop + (valueBug - rangeMinimum) * _oneInterval);
			}
			else
			{
				y = (float)(this.Height - _paddingBot - (valueBug - rangeMinimum) * _oneInterval);
			}
			return y;
		}

		/// <summary>
		/// Builds a pointer whose tip touches the bar at the slider's Y. The tip slants out by
		/// xflat into a box of half-height hh that reaches wright. In the indicator modes the box
		/// is sized to the formatted text plus 7 px; in the drag modes it stretches to the
		/// control's right edge. HitTestSliderGrab also uses this path for hit-testing.
		/// </summary>
		private GraphicsPath GetPathSlider(Graphics g)
		{
			int wright = Width - 1;
			int hh = 8;//half height
			int xflat = 3;
			if (isBigButton)
			{
				hh = 19;
				xflat = 5;
			}
			if (interactionMode == SliderInteractionMode.Indicator || interactionMode == SliderInteractionMode.IndicatorBug)
			{
				float strWidth = g.MeasureString(valueSlider.ToString("f" + decimalPlaces.ToString()), isBigButton ? new Font(FontFamily.GenericSansSerif, 22) : Font).Width;
				wright = _xbar + (int)strWidth + 7;
			}
			GraphicsPath m_pathSlider = new GraphicsPath();
			float y = GetSliderY();

			float x = _xbar+1;
			m_pathSlider.AddLine(x, y, x + xflat, y - xflat);
			m_pathSlider.AddLine(x + xflat, y - xflat, x + xflat, y - hh);
			m_pathSlider.AddLine(x + xflat, y - hh, wright, y - hh);
			m_pathSlider.AddLine(wright, y - hh, wright, y + hh);
			m_pathSlider.AddLine(wright, y + hh, x + xflat, y + hh);
			m_pathSlider.AddLine(x + xflat, y + hh, x + xflat, y + xflat);
			m_pathSlider.AddLine(x + xflat, y + xflat, x, y);
			return m_pathSlider;
		}

		/// <summary>
		/// A rectangle wgrab px wide against the right edge, with the same half-height as the
		/// slider box.
		/// </summary>
		private GraphicsPath GetPathSliderGrab()
		{
			int wright = Width - 1;
			int wgrab = 6;
			int hh = 8;//half height
			if (isBigButton)
			{
				hh = 19;
				wgrab = 8;
			}
			GraphicsPath m_pathGrab = new GraphicsPath();
			float y = GetSliderY();
			m_pathGrab.AddLine(wright, y - hh, wright - wgrab, y - hh);
			m_pathGrab.AddLine(wright - wgrab, y - hh, wright - wgrab, y + hh);
			m_pathGrab.AddLine(wright - wgrab, y + hh, wright, y + hh);
			m_pathGrab.AddLine(wright, y + hh, wright, y - hh);
			return m_pathGrab;

		}

		/// <summary>
		/// A 16 px tall outline from pt.X-2 to pt.X+3, with a notch whose point is at pt.
		/// </summary>
		private GraphicsPath GetPathBug(PointF pt)
		{
			GraphicsPath m_pathBug = new GraphicsPath();
			m_pathBug.AddLine(pt.X, pt.Y, pt.X + 3, pt.Y - 3);
			m_pathBug.AddLine(pt.X + 3, pt.Y - 3, pt.X + 3, pt.Y - 8);
			m_pathBug.AddLine(pt.X + 3, pt.Y - 8, pt.X - 2, pt.Y - 8);
			m_pathBug.AddLine(pt.X - 2, pt.Y - 8, pt.X - 2, pt.Y + 8);
			m_pathBug.AddLine(pt.X - 2, pt.Y + 8, pt.X + 3, pt.Y + 8);
			m_pathBug.AddLine(pt.X + 3, pt.Y + 8, pt.X + 3, pt.Y + 3);
			m_pathBug.AddLine(pt.X + 3, pt.Y + 3, pt.X, pt.Y);
			return m_pathBug;
		}

		/// <summary>
		/// Same pointer shape as the slider, with a fixed half-height of 8 px and a width that fits
		/// the bug text. HitTestBugNum tests the same bounds.
		/// </summary>
		private GraphicsPath GetPathBugNum(Graphics g, PointF pt)
		{
			float strWidth = g.MeasureString(valueBug.ToString("f" + decimalPlaces.ToString()), Font).Width;
			int wright = _xbar + (int)strWidth + 7;
			GraphicsPath m_pathBugNum = new GraphicsPath();
			m_pathBugNum.AddLine(pt.X, pt.Y, pt.X + 3, pt.Y - 3);
			m_pathBugNum.AddLine(pt.X + 3, pt.Y - 3, pt.X + 3, pt.Y - 8);
			m_pathBugNum.AddLine(pt.X + 3, pt.Y - 8, wright, pt.Y - 8);
			m_pathBugNum.AddLine(wright, pt.Y - 8, wright, pt.Y + 8);
			m_pathBugNum.AddLine(wright, pt.Y + 8, pt.X + 3, pt.Y + 8);
			m_pathBugNum.AddLine(pt.X + 3, pt.Y + 8, pt.X + 3, pt.Y + 3);
			m_pathBugNum.AddLine(pt.X + 3, pt.Y + 3, pt.X, pt.Y);
			return m_pathBugNum;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// _oneInterval depends on Height, so it must be recomputed before the next paint.
			RecalcLayoutVariables();
			Invalidate();
		}

		private void RecalcLayoutVariables()
		{
			Graphics g = CreateGraphics();
			_xbar = 0;
			// Usable height between the paddings. For example, 150 - 22 - 8 = 120.
			float h = this.Height - _paddingBot - (_paddingTop); 
			double dr = rangeMaximum - rangeMinimum;
			// An empty range gives 0, which the drawing code and ConvertYtoValueSlider treat as
			// "no scale". A reversed range gives a negative value, and the tick loops skip it as
			// well.
			if (dr == 0)
			{
				//there is no scale!
				_oneInterval = 0;
			}
			else
			{
				_oneInterval = h / (float)dr;
			}
			g.Dispose();
		}



		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			_mouseIsDown = true;
			_mouseDownPos = e.Location;
			// While the edit box is open, a click only ends the edit: the escape flag makes
			// Validating discard the text.
			if (numEdit.Visible)
			{
				_isEscapeEdit = true;
				textHidden.Select();
				return;
			}
			else
			{
				// The hit tests run in priority order: slider, then bug, then scale, then gear.
				// The first hit wins.
				_isDraggingSlider = HitTestSliderGrab(_mouseDownPos);
				if (_isDraggingSlider)
				{
					return;
				}
				_isDraggingBug = HitTestBugNum(_mouseDownPos);
				if (_isDraggingBug)
				{
					return;
				}
				else
				{
					if (HitTestScale(_mouseDownPos))
					{
						if (InteractionMode == SliderInteractionMode.IndicatorBug)
						{
							// In bug mode a click on the scale moves the bug at once and commits.
							ValueBug = ConvertYtoValueSlider(e.Y);
							OnBugChangeCommitted();
						}
						if (InteractionMode == SliderInteractionMode.Drag ||  InteractionMode == SliderInteractionMode.Automation)
						{
							// The property clamps the value and can trigger alerts before the
							// commit event is raised.
							ValueSlider = ConvertYtoValueSlider(e.Y);
							OnSliderChangeCommitted();
						}
					}
					else
					{
						// HitTestScale covers everything down to Height - _paddingBot, so the gear
						// can only be reached below that line.
						if (HitTestSettingButton(_mouseDownPos))
						{
							FormSliderSettings frm = new FormSliderSettings();
							frm.InteractionMode = interactionMode;
							// Alerts count as enabled only when both sounds are set.
							if (soundAlertHigh != SliderSound.None && soundAlertLow != SliderSound.None)
							{
								frm.AlertsEnabled = true;
							}
							else
							{
								frm.AlertsEnabled = false;
							}
							frm.AlertHigh = alertHigh;
							frm.AlertLow = alertLow;
							frm.DecimalPlaces = decimalPlaces;
							frm.RangeMaximum = rangeMaximum;
							frm.RangeMinimum = rangeMinimum;
							Point pt = PointToScreen(e.Location);
							pt.X += 12;
							// Keeps the dialog from extending below the bottom of the top-level
							// window.
							if (pt.Y + frm.Height > TopLevelControl.Bottom)
							{
								pt.Y = TopLevelControl.Bottom - frm.Height;
							}
							frm.Location = pt;
							frm.ShowDialog();
							if (frm.DialogResult == DialogResult.OK)
							{
								// Only the mode and the alert settings are read back. The range
								// and decimal places sent to the form are not applied.
								InteractionMode = frm.InteractionMode;
								// Limits are copied only when alerts stay enabled and a limit
								// actually changed, so the throttle timer is not reset by an
								// unchanged OK. Turning alerts off clears both sounds.
								if (frm.AlertsEnabled)
								{
									if (alertHigh != frm.AlertHigh || alertLow != frm.AlertLow)
									{
										alertHigh = frm.AlertHigh;
										alertLow = frm.AlertLow;
										timeLastAlert = DateTime.MinValue;
									}
								}
								else
								{
									soundAlertHigh = SliderSound.None;
									soundAlertLow = SliderSound.None;
								}
							}
							frm.Dispose();
						}
					}
				}
			}
		}



		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Repaints only when the hover state changes, which shows or hides the bug number.
			bool oldOnBug = _mouseIsOnBug;
			_mouseIsOnBug = HitTestBugNum(e.Location);
			if (oldOnBug != _mouseIsOnBug)
			{
				Invalidate();
			}
			if(!_mouseIsDown)
			{
				return;
			}
			if (_isDraggingSlider)
			{
				// The value is clamped here because the field is written directly. The ValueSlider
				// setter would return early during a drag.
				double d = ConvertYtoValueSlider(e.Y);
				if (d > rangeMaximum)
				{
					valueSlider = rangeMaximum;
				}
				else if (d < rangeMinimum)
				{
					valueSlider = rangeMinimum;
				}
				else
				{
					valueSlider = d;
				}
				Invalidate();
			}
			else if (_isDraggingBug)
			{
				// The bug goes through its property, which clamps the value and repaints.
				ValueBug = ConvertYtoValueSlider(e.Y);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_isDraggingSlider)
			{
				// A release at the same row as the press counts as a click and opens the editor;
				// any vertical movement commits the drag instead. Horizontal movement is ignored.
				if (Math.Abs(e.Y - _mouseDownPos.Y) == 0)
				{
					//pop up a textbox
					if (isBigButton)
					{
						//the numbers on big sliders are font 22
						numEdit.Font = new Font(FontFamily.GenericSansSerif, 22);
						// The box is placed over the slider's number, sized for the 22 pt font on
						// big sliders or the default font otherwise.
						numEdit.Location = new Point(_xbar + 10, (int)(GetSliderY()) - 15);
						numEdit.Size = new Size(Width - 16, 34);
					}
					else
					{
						numEdit.Location = new Point(_xbar + 7, (int)(GetSliderY()) - 6);
						numEdit.Size = new Size(Width - 14, 13);
					}
					numEdit.Text = valueSlider.ToString("f"+decimalPlaces.ToString());
					numEdit.Visible = true;
					numEdit.Select();
					// Places the caret after the text without selecting it.
					numEdit.SelectionLength = 0;
					numEdit.SelectionStart = numEdit.Text.Length;
				}
				else
				{
					OnSliderChangeCommitted();
				}
			}
			if (_isDraggingBug)
			{
				// The bug commits on every release after a bug press, even when it did not move.
				OnBugChangeCommitted();
			}
			_mouseIsDown = false;
			_isDraggingSlider = false;
			_isDraggingBug = false;
			Invalidate();
		}

		private void numEdit_Validating(object sender, CancelEventArgs e)
		{
			if (_isEscapeEdit)
			{
				_isEscapeEdit = false;
				numEdit.Visible = false;
				Invalidate();
				return;
			}
			//remove all non-digits and decimal points
			string strNum = Regex.Replace(numEdit.Text, @"[^\d\.]", "");
			try
			{
				// If parsing fails, the value stays where it was and nothing is committed.
				ValueSlider = double.Parse(strNum);
				OnSliderChangeCommitted();
			}
			catch
			{
				//just ignore... use the slider position
			}
			numEdit.Visible = false;
			Invalidate();
		}

		private void numEdit_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Moving focus away triggers Validating, which commits the value.
				textHidden.Select();
			}
			if(e.KeyCode == Keys.Escape)
			{
				// The flag is set before focus moves, so Validating discards the edit.
				_isEscapeEdit = true;
				textHidden.Select();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_mouseIsOnBug)
			{
				_mouseIsOnBug = false;
				Invalidate();
			}
		}

		/// <summary>
		/// Inverse of GetSliderY. With Height 150, range 0–10 and y = 98, the result is (150 - 22 -
		/// 98) / 12 = 2.5. The result is not clamped; callers clamp it.
		/// </summary>
		private double ConvertYtoValueSlider(int y)
		{
			if (_oneInterval == 0)
			{
				return 0;
			}
			else if (originIsTop)
			{
				return rangeMinimum + (y - _paddingTop) / _oneInterval;
			}
			else
				return rangeMinimum + (this.Height - _paddingBot - y) / _oneInterval;
		}

		private bool HitTestSliderGrab(Point point)
		{
			// Only Drag and Automation can start a slider drag. The whole slider pointer is the
			// hit area, not just the grab rectangle.
			if (interactionMode == SliderInteractionMode.Indicator || interactionMode == SliderInteractionMode.IndicatorBug)
			{
				return false;//can't drag indicator/indicatorBug modes
			}
			bool isHit;
			using (Graphics g = CreateGraphics())
			{

				GraphicsPath m_pathThumb = GetPathSlider(g);
				isHit = m_pathThumb.IsVisible(point);
			}
			return isHit;
		}

		private bool HitTestBugNum(Point point)
		{
			if (interactionMode != SliderInteractionMode.IndicatorBug)
			{
				return false;
			}
			float strWidth = 0;
			int wright = 0;
			using (Graphics g = CreateGraphics())
			{
				strWidth = g.MeasureString(valueBug.ToString("f" + decimalPlaces.ToString()), Font).Width;
				wright = _xbar + (int)strWidth + 7;
			}
			float y = GetBugY();
			// The hit box is 8 px above and below the bug, from the left edge to the end of its
			// label, matching GetPathBugNum.
			if (point.Y < y - 8)
			{
				return false;
			}
			else if (point.Y > y + 8)
			{
				return false;
			}
			else if (point.X > wright)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		private bool HitTestSettingButton(Point point)
		{
			// The bottom 13 px of the control act as the settings button while the gear is shown.
			if (!showSetupArea || point.Y < Height - 13)
			{
				return false;
			}
			return true;
		}

		private bool HitTestScale(Point point)//includes bar and scale with tick marks and left and right range labels
		{
			// The top 5 px are excluded, slightly less than the 8 px top padding. Any X counts.
			if (point.Y < 5)
			{
				return false;
			}
			if (point.Y > (this.Height - _paddingBot))
			{
				return false;
			}
			return true;
		}

		#region events
		[Category("Action")]
		[Description("Occurs when user has dragged the slider.  This fires when they let go of the slider.  If in automation mode, the parent form should then reset control variable to prevent slider from jumping out of the chosen spot.")]
		public event EventHandler SliderChangeCommitted = null;

		[Category("Action")]
		[Description("Occurs when user has dragged the bug.  This fires when they let go of the slider.  Automation will need to react to this bug change.")]
		public event EventHandler BugChangeCommitted = null;
		
		/// <summary>
		/// Raised after a drag release, a typed value that parses, or a scale click in the drag
		/// modes.
		/// </summary>
		protected void OnSliderChangeCommitted()
		{
			EventArgs e = new EventArgs();
			if (SliderChangeCommitted != null)
			{
				SliderChangeCommitted(this, e);
			}
		}

		protected void OnBugChangeCommitted()
		{
			EventArgs e = new EventArgs();
			if (BugChangeCommitted != null)
			{
				BugChangeCommitted(this, e);
			}
		}
		#endregion events

		private void PlayAlerts()
		{
			// Equal limits, including both left at 0, turn alerts off.
			if (alertHigh == alertLow)
			{
				return;
			}
			// One throttle is shared by the high and low alerts.
			if (timeLastAlert + spanAlertWait > DateTime.Now)
			{
				return;
			}
			// For example, with high 8 and low 2, setting the value to 9 plays the high sound.
			// Setting it to 1 within 60 s is silent; after 60 s the low sound plays.
			if (valueSlider >= alertHigh && soundAlertHigh != SliderSound.None)
			{
				SoundPlayer sp = new SoundPlayer();
				if (soundAlertHigh == SliderSound.PressureHigh)
				{
					sp.Stream = CryoCommon.Properties.Resources.PressureHigh;
				}
				else if (soundAlertHigh == SliderSound.PressureLow)
				{
					sp.Stream = CryoCommon.Properties.Resources.PressureLow;
				}
				else if (soundAlertHigh == SliderSound.TempHigh)
				{
					sp.Stream = CryoCommon.Properties.Resources.TempHigh;
				}
				else if (soundAlertHigh == SliderSound.TempLow)
				{
					sp.Stream = CryoCommon.Properties.Resources.TempLow;
				}
				sp.Play();
				timeLastAlert = DateTime.Now;
			}
			if (valueSlider <= alertLow && soundAlertLow != SliderSound.None)
			{
				SoundPlayer sp = new SoundPlayer();
				if (soundAlertLow == SliderSound.PressureHigh)
				{
					sp.Stream = CryoCommon.Properties.Resources.PressureHigh;
				}
				else if (soundAlertLow == SliderSound.PressureLow)
				{
					sp.Stream = CryoCommon.Properties.Resources.PressureLow;
				}
				else if (soundAlertLow == SliderSound.TempHigh)
				{
					sp.Stream = CryoCommon.Properties.Resources.TempHigh;
				}
				else if (soundAlertLow == SliderSound.TempLow)
				{
					sp.Stream = CryoCommon.Properties.Resources.TempLow;
				}
				sp.Play();
				timeLastAlert = DateTime.Now;
			}
		}



		#region horrible windows forms crap
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// numEdit and textHidden are in Controls, so base.Dispose disposes them along with the
			// other child controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Slider
			// 
			this.ResumeLayout(false);

		}


		#endregion
		#endregion
	}

}
