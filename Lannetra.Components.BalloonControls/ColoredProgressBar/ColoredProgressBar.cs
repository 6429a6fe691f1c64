/*
 * Draws a horizontal progress bar whose filled part is proportional to Value over MaxValue, with
 * optional rounded corners, a border and centered text. Each appearance setter stores its field
 * and calls Invalidate only when the value actually changes. Value instead repaints through the
 * ValueChanged event, which the constructor wires to a handler that invalidates. OnPaint builds
 * outer, inner, bar and text rectangles, then either fills plain rectangles when CornerRadius is
 * zero or fills and strokes paths from CreateRoundedRectangle. The control also tracks its
 * parent's background color, re-subscribing whenever the parent changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Lannetra.Components.BalloonControls.ColoredProgressBar
{
	public class ColoredProgressBar : Control
	{
		private float _value = 20f;

		private int _maxValue = 100;

		private int _borderWidth = 1;

		private Color _borderColor = Color.FromArgb(216, 216, 216);

		private Color _barColor = Color.Red;

		private string _text = string.Empty;

		private float _cornerRadius = -1f;

		private Color _backColor = Color.White;

		private Control _parent;

		[Description("The  current value of the progress bar in the range between 0 and the specified maximum value.")]
		[DefaultValue(20)]
		public float Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Accepts only 0 through MaxValue inclusive and throws otherwise, so the fill
				// width computed in OnPaint never exceeds the inner rectangle.
				if (value <= MaxValue && value >= 0f)
				{
					if (value != _value)
					{
						_value = value;
						// Raising the event is also what repaints the control, because the
						// constructor subscribes a handler that calls Invalidate.
						this.ValueChanged(this, EventArgs.Empty);
					}
					return;
				}
				throw new ArgumentOutOfRangeException("value", value, "The value should be between 0 and the specified maximum value, " + _maxValue.ToString() + ".");
			}
		}

		[Description("The upper bound of the range this progress bar is working with.")]
		[DefaultValue(100)]
		public int MaxValue
		{
			get
			{
				return _maxValue;
			}
			set
			{
				// Non-positive maximums are ignored, which keeps the divisor in OnPaint non-zero.
				// A maximum below the current value lowers the value to it.
				if (value > 0 && value != _maxValue)
				{
					_maxValue = value;
					// Assigning through the property rather than the field raises ValueChanged
					// when the clamp changes it, for example 80 dropping to 50.
					Value = Math.Min(_value, value);
					Invalidate();
				}
			}
		}

		[Description("The width of the Border in pixels. If you don't want no border, make this Number 0.")]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int BorderWidth
		{
			get
			{
				return _borderWidth;
			}
			set
			{
				// Zero is accepted and removes the border; negative widths are ignored.
				if (value >= 0 && value != _borderWidth)
				{
					_borderWidth = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[Description("The Color of the Border.")]
		[DefaultValue("216; 216; 216")]
		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				if (value != _borderColor)
				{
					_borderColor = value;
					Invalidate();
				}
			}
		}

		[DefaultValue("Color.Red")]
		[Category("Appearance")]
		[Description("The Color of the progress bar.")]
		public Color BarColor
		{
			get
			{
				return _barColor;
			}
			set
			{
				if (value != _barColor)
				{
					_barColor = value;
					Invalidate();
				}
			}
		}

		[Description("The text shown in the middle of the progress bar. To show no text leave this String null or empty.")]
		public override string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (value != _text)
				{
					_text = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(-1)]
		[Category("Appearance")]
		[Description("The radius of the edges of the Progressbar. Any value below 0 will set the radius to half of the height.")]
		public float CornerRadius
		{
			get
			{
				return _cornerRadius;
			}
			set
			{
				if (value != _cornerRadius)
				{
					_cornerRadius = value;
					Invalidate();
				}
			}
		}

		public override Color BackColor
		{
			get
			{
				// In design mode the getter reports the stored field, otherwise the base color
				// that the parent handlers keep in sync. The setter only updates the field, which
				// OnPaint uses to fill the background.
				if (base.DesignMode)
				{
					return _backColor;
				}
				return base.BackColor;
			}
			set
			{
				_backColor = value;
				Invalidate();
			}
		}

		public event EventHandler ValueChanged;

		public ColoredProgressBar()
		{
			// This color applies only until a parent is assigned, when the ParentChanged handler
			// copies the parent's color.
			base.BackColor = SystemColors.Control;
			ValueChanged += ColoredProgressBar_ValueChanged;
			ParentChanged += ColoredProgressBar_ParentChanged;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The pen is centered on the outline, so offsetting by (BorderWidth - 1) / 2 and
			// shrinking by BorderWidth keeps the stroke inside the control; with BorderWidth 3 on
			// a 100x20 control this starts at (1,1) and is 97x17.
			RectangleF outerRect = new RectangleF(new PointF((BorderWidth - 1) / 2f, (BorderWidth - 1) / 2f), new Size(Width - BorderWidth, Height - BorderWidth));
			float innerOffset = BorderWidth - 0.5f;
			// For the same 100x20 control with BorderWidth 3, the inner area starts at 2.5 and is
			// 94x14.
			RectangleF innerRect = new RectangleF(new PointF(innerOffset, innerOffset), new SizeF(Size.Width - 2 * BorderWidth, Size.Height - 2 * BorderWidth));
			// Fill width scales linearly: Value 25 of MaxValue 100 gives a quarter of 94, which is
			// 23.5 pixels.
			RectangleF barRect = new RectangleF(innerRect.Location, new SizeF(innerRect.Width * Value / MaxValue, innerRect.Height));
			RectangleF textRect = new RectangleF(innerRect.Location, innerRect.Size);
			if (!base.DesignMode)
			{
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			}
			using (SolidBrush backBrush = new SolidBrush(_backColor))
			{
				using (SolidBrush barBrush = new SolidBrush(_barColor))
				{
					using (Pen borderPen = new Pen(BorderColor, BorderWidth))
					{
						// Only an exact zero gives square corners; any other value, including
						// negatives, uses rounded paths.
						if (CornerRadius == 0f)
						{
							e.Graphics.FillRectangle(backBrush, outerRect);
							e.Graphics.FillRectangle(barBrush, barRect);
							e.Graphics.DrawRectangles(borderPen, new RectangleF[1]
							{
								outerRect
							});
						}
						else
						{
							// With the automatic radius, a bar narrower than the inner height is
							// widened to that height so its rounded ends stay intact; for example,
							// a 5-pixel bar in a 14-pixel-high area is drawn 14 wide.
							if (barRect.Width < innerRect.Height && CornerRadius == -1f)
							{
								barRect.Width = innerRect.Height;
							}
							using (GraphicsPath backgroundPath = CreateRoundedRectangle(outerRect))
							{
								e.Graphics.FillPath(backBrush, backgroundPath);
								using (GraphicsPath barPath = CreateRoundedRectangle(barRect))
								{
									e.Graphics.FillPath(barBrush, barPath);
								}
								// The border is stroked last so it lies over both fills.
								e.Graphics.DrawPath(borderPen, backgroundPath);
							}
						}
					}
				}
			}
			// Whitespace-only text is skipped, as are null and empty strings.
			if (!string.IsNullOrWhiteSpace(Text))
			{
				StringFormat stringFormat = new StringFormat();
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				using (stringFormat)
				{
					using (SolidBrush textBrush = new SolidBrush(ForeColor))
					{
						// Text uses the parent's font and the control's ForeColor, centered in the
						// inner rectangle.
						e.Graphics.DrawString(_text, Parent.Font, textBrush, textRect, stringFormat);
					}
				}
			}
			base.OnPaint(e);
		}

		private void ColoredProgressBar_ParentChanged(object sender, EventArgs e)
		{
			// Unhooks from the previous parent before hooking the new one, so only the current
			// parent's color changes are followed.
			if (_parent != null)
			{
				_parent.BackColorChanged -= Parent_BackColorChanged;
			}
			_parent = Parent;
			if (Parent != null)
			{
				base.BackColor = Parent.BackColor;
				Parent.BackColorChanged += Parent_BackColorChanged;
			}
		}

		private void Parent_BackColorChanged(object sender, EventArgs e)
		{
			base.BackColor = Parent.BackColor;
		}

		private void ColoredProgressBar_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Builds the outline at the origin, then translates it to the rectangle's position.
		/// </summary>
		private GraphicsPath CreateRoundedRectangle(RectangleF rectangle)
		{
			float width = rectangle.Width;
			float height = rectangle.Height;
			// A positive CornerRadius is used as given, while zero or negative means half the
			// height. The radius is then capped at half the smaller side, so a 40x14 rectangle
			// with radius 10 gets radius 7.
			float radius = ((_cornerRadius > 0f) ? _cornerRadius : (height / 2f));
			if (radius * 2f > Math.Min(height, width))
			{
				radius = Math.Min(height, width) / 2f;
			}
			float diameter = radius * 2f;
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.StartFigure();
			// When the radius is zero, as for a zero-width bar, the arcs are skipped and only the
			// straight edges remain.
			if (radius > 0f)
			{
				// Arcs run clockwise from the top-left corner with lines between them, so the
				// figure traces the perimeter once.
				graphicsPath.AddArc(new RectangleF(0f, 0f, diameter, diameter), 180f, 90f);
			}
			graphicsPath.AddLine(radius, 0f, width - radius, 0f);
			if (radius > 0f)
			{
				graphicsPath.AddArc(new RectangleF(width - diameter, 0f, diameter, diameter), 270f, 90f);
			}
			graphicsPath.AddLine(width, radius, width, height - radius);
			if (radius > 0f)
			{
				graphicsPath.AddArc(new RectangleF(width - diameter, height - diameter, diameter, diameter), 0f, 90f);
			}
			graphicsPath.AddLine(width - radius, height, radius, height);
			if (radius > 0f)
			{
				graphicsPath.AddArc(new RectangleF(0f, height - diameter, diameter, diameter), 90f, 90f);
			}
			graphicsPath.AddLine(0f, height - radius, 0f, radius);
			graphicsPath.CloseFigure();
			using (Matrix matrix = new Matrix())
			{
				matrix.Translate(rectangle.X, rectangle.Y);
				graphicsPath.Transform(matrix);
			}
			return graphicsPath;
		}
	}
}
