using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrawControl
{
	/// <summary>
	/// One drawn graphic: strokes (each an array of points joined by lines) or a text, in the pen
	/// colour and width it was drawn with.
	/// </summary>
	public class GraphBase
	{
		#region Class Variables

		// Point[] each
		private ArrayList	_strokes	= new ArrayList();
		private string		_text		= null;
		private Font		_font		= null;
		private Rectangle	_textBounds	= Rectangle.Empty;
		private Color		_color;
		private int			_width;
		private bool		_selected	= false;

		#endregion

		#region class methods

		public GraphBase(Color color, int width)
		{
			this._color = color;
			this._width = width;
		}

		/// <summary>
		/// A text graphic whose top left corner is at location.
		/// </summary>
		public GraphBase(string text, Font font, Color color, Point location) : this(color, 1)
		{
			this._text = text;
			this._font = font;
			this._textBounds = new Rectangle(location, System.Windows.Forms.TextRenderer.MeasureText(text, font));
		}

		public ArrayList Strokes
		{
			get { return this._strokes; }
		}

		public bool Selected
		{
			get { return this._selected; }
			set { this._selected = value; }
		}

		/// <summary>
		/// The smallest rectangle that holds every point of the strokes, or the text.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				if (this._text != null)
				{
					return this._textBounds;
				}
				Rectangle r = Rectangle.Empty;
				foreach (Point[] stroke in this._strokes)
				{
					foreach (Point p in stroke)
					{
						// the first point starts the rectangle
						r = (r == Rectangle.Empty) ? new Rectangle(p, new Size(1, 1)) : Rectangle.Union(r, new Rectangle(p, new Size(1, 1)));
					}
				}
				return r;
			}
		}

		public void Draw(Graphics g)
		{
			if (this._text != null)
			{
				// text in the pen colour
				using (Brush brush = new SolidBrush(this._color))
				{
					g.DrawString(this._text, this._font, brush, this._textBounds.Location);
				}
			}
			using (Pen pen = new Pen(this._color, this._width))
			{
				pen.StartCap = LineCap.Round;
				pen.EndCap = LineCap.Round;
				pen.LineJoin = LineJoin.Round;
				foreach (Point[] stroke in this._strokes)
				{
					// a stroke of one point is a dot
					if (stroke.Length == 1)
					{
						g.DrawLine(pen, stroke[0], new Point(stroke[0].X + 1, stroke[0].Y));
					}
					else
					{
						g.DrawLines(pen, stroke);
					}
				}
			}
			// a selected graphic is framed by a dashed rectangle
			if (this._selected)
			{
				using (Pen frame = new Pen(Color.Gray, 1))
				{
					frame.DashStyle = DashStyle.Dash;
					Rectangle r = this.Bounds;
					r.Inflate(this._width / 2 + 3, this._width / 2 + 3);
					g.DrawRectangle(frame, r);
				}
			}
		}

		/// <summary>
		/// True when p is on the text, or within half the pen width and three pixels of a stroke.
		/// </summary>
		public bool HitTest(Point p)
		{
			if (this._text != null)
			{
				return this._textBounds.Contains(p);
			}
			double tolerance = this._width / 2.0 + 3;
			foreach (Point[] stroke in this._strokes)
			{
				// each segment, or the single point of a dot
				for (int i = 0; i < Math.Max(1, stroke.Length - 1); i++)
				{
					Point a = stroke[i];
					Point b = stroke[Math.Min(i + 1, stroke.Length - 1)];
					if (DistanceToSegment(p, a, b) <= tolerance)
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Offset(int dx, int dy)
		{
			this._textBounds.Offset(dx, dy);
			foreach (Point[] stroke in this._strokes)
			{
				for (int i = 0; i < stroke.Length; i++)
				{
					stroke[i].Offset(dx, dy);
				}
			}
		}

		private static double DistanceToSegment(Point p, Point a, Point b)
		{
			double dx = b.X - a.X;
			double dy = b.Y - a.Y;
			double lengthSquared = dx * dx + dy * dy;
			// the projection of p on the segment, clamped to its ends
			double t = (lengthSquared == 0) ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
			double x = a.X + t * dx - p.X;
			double y = a.Y + t * dy - p.Y;
			return Math.Sqrt(x * x + y * y);
		}

		#endregion
	}
}
