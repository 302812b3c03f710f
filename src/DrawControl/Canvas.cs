using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
	public delegate void GraphAddedHandler(GraphBase graph);
	public delegate void GraphChangedHandler(ArrayList graphList);
	public delegate void PasteEnabledHandler(bool enabled);
	public delegate void ContextMenuColorAndWidthHandler(int type, Point point);
	public delegate void UndoEnabledHandler(bool enabled);

	/// <summary>
	/// The surface the overlay draws on: it paints the backdrop, then the drawn graphics, and turns
	/// mouse input into graphics with the active tool.
	/// </summary>
	public class Canvas : Control
	{
		public enum UtilType
		{
			UtilSelect,
			UtilLine,
			UtilSingle,
			UtilDoubleLine,
			UtilFreeLine,
			UtilEraser,
			UtilText,
			UtilLineFont,
		}

		public enum OwnerType
		{
			OwnerTypeMarker,
		}

		// Raised when a graphic is added, and with the whole list whenever the list changes.
		public event GraphAddedHandler GraphAdded;
		public event GraphChangedHandler GraphChanged;
		// The owner listens for these too; this canvas has no paste, menu or undo to report.
		public event PasteEnabledHandler PasteEnabled;
		public event ContextMenuColorAndWidthHandler ShowContextMenu;
		public event UndoEnabledHandler UndoEnabled;

		#region Class Variables

		private ArrayList	_graphList		= new ArrayList();
		// The designer pushes the eraser button, so the canvas starts with the eraser.
		private UtilType	_activeUtil		= UtilType.UtilEraser;
		private OwnerType	_type			= OwnerType.OwnerTypeMarker;
		private Image		_backgroundImage;
		private bool		_stretch		= false;
		private Image		_pointerImage;
		private Point		_mousePos;
		private bool		_mouseInside	= false;
		// Defaults that new graphics take
		private Color		_penColor		= Color.Red;
		private int			_penWidth		= 1;
		private FontFamily	_fontFamily		= FontFamily.GenericSansSerif;
		private int			_fontSize		= 12;
		private FontStyle	_fontStyle		= FontStyle.Regular;
		// Drag state: the graphic being drawn, the free hand path, the selection
		private bool		_pressed		= false;
		private bool		_moved			= false;
		private Point		_pressPos;
		private Point		_lastPos;
		private GraphBase	_current;
		private ArrayList	_path;
		private GraphBase	_selected;
		private TextBox		_textBox;

		#endregion

		#region class methods

		public Canvas()
		{
			// The canvas paints all of itself, and nothing until it has a backdrop: the owner may
			// capture the screen after the canvas shows, and the capture must hold the screen, not
			// the canvas.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
		}

		public UtilType ActiveUtil
		{
			get { return this._activeUtil; }
		}

		public OwnerType Type
		{
			get { return this._type; }
			set { this._type = value; }
		}

		/// <summary>
		/// The canvas's place in the owner form.
		/// </summary>
		public Rectangle OwnerBounds
		{
			get { return this.Bounds; }
			set { this.Bounds = value; }
		}

		/// <summary>
		/// Readies an empty canvas.
		/// </summary>
		public void Initialize()
		{
			this.commitText();
			this._current = null;
			this._pressed = false;
			this.ClearGraphList();
		}

		public void SetActiveUtil(UtilType util)
		{
			// An open text entry is kept and the selection is dropped when the tool changes.
			this.commitText();
			this.select(null);
			this._activeUtil = util;
			this.Invalidate();
		}

		/// <summary>
		/// Removes every graphic.
		/// </summary>
		public void ClearGraphList()
		{
			this._graphList.Clear();
			this._selected = null;
			this.raiseGraphChanged();
			this.Invalidate();
		}

		/// <summary>
		/// The canvas owns the image from now on, and disposes the one it replaces. stretch fits it
		/// to the canvas; clearGraphs removes the drawings, which otherwise stay over the new image.
		/// </summary>
		public void SetBackgroundImage(Image image, bool stretch, bool clearGraphs)
		{
			if (this._backgroundImage != null && this._backgroundImage != image)
			{
				this._backgroundImage.Dispose();
			}
			this._backgroundImage = image;
			this._stretch = stretch;
			// Double buffered from now on, so dragging does not flicker; an empty buffer would
			// cover the screen.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			if (clearGraphs)
			{
				this.ClearGraphList();
			}
			this.Invalidate();
		}

		// The setters below change the defaults that new graphics take; isDefault is true at
		// every call the overlay makes.

		/// <summary>
		/// The image shown at the mouse position over the canvas.
		/// </summary>
		public void SetPointerImage(Image image, bool isDefault)
		{
			this.invalidatePointer();
			this._pointerImage = image;
			this.invalidatePointer();
		}

		public void SetPenColor(Color color, bool isDefault)
		{
			this._penColor = color;
		}

		public void SetPenWidth(int width, bool isDefault)
		{
			this._penWidth = width;
		}

		public void SetFontFamily(FontFamily family, bool isDefault)
		{
			this._fontFamily = family;
		}

		public void SetFontSize(int size, bool isDefault)
		{
			this._fontSize = size;
		}

		public void SetFontStyle(FontStyle style, bool isDefault)
		{
			this._fontStyle = style;
		}

		#endregion

		#region Mouse and paint

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			this._pressed = true;
			this._pressPos = e.Location;
			this._lastPos = e.Location;
			switch (this._activeUtil)
			{
				case UtilType.UtilSelect:
					// The topmost graphic under the press is selected.
					this.select(this.graphAt(e.Location));
					break;
				case UtilType.UtilEraser:
					this.eraseAt(e.Location);
					break;
				case UtilType.UtilText:
					// A click ends any open entry and opens a new one there.
					this._pressed = false;
					this.commitText();
					this.openTextEntry(e.Location);
					break;
				default:
					// A new graphic follows the drag in the current pen.
					this._current = new GraphBase(this._penColor, this._penWidth);
					this._path = new ArrayList();
					this.shape(e.Location);
					break;
			}
			this.Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// The pointer image follows the mouse.
			this.invalidatePointer();
			this._mousePos = e.Location;
			this._mouseInside = true;
			this.invalidatePointer();
			if (!this._pressed)
			{
				return;
			}
			if (this._activeUtil == UtilType.UtilSelect && this._selected != null)
			{
				// The selection moves by the distance since the last event.
				this._selected.Offset(e.X - this._lastPos.X, e.Y - this._lastPos.Y);
				this._moved = true;
			}
			else if (this._activeUtil == UtilType.UtilEraser)
			{
				this.eraseAt(e.Location);
			}
			else if (this._current != null)
			{
				this.shape(e.Location);
			}
			this._lastPos = e.Location;
			this.Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!this._pressed)
			{
				return;
			}
			this._pressed = false;
			if (this._current != null)
			{
				// The finished graphic joins the list.
				this.shape(e.Location);
				GraphBase graph = this._current;
				this._current = null;
				this.addGraph(graph);
			}
			else if (this._moved)
			{
				this.raiseGraphChanged();
			}
			this._moved = false;
			this.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this._mouseInside = false;
			this.invalidatePointer();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// The backdrop under everything; without one the screen behind stays as it is
			if (this._backgroundImage == null)
			{
				return;
			}
			Size size = this._stretch ? this.ClientSize : this._backgroundImage.Size;
			g.DrawImage(this._backgroundImage, new Rectangle(Point.Empty, size));
			// The graphics in the order they were drawn, then the one being drawn
			foreach (GraphBase graph in this._graphList)
			{
				graph.Draw(g);
			}
			if (this._current != null)
			{
				this._current.Draw(g);
			}
			// The pointer image at the mouse
			if (this._pointerImage != null && this._mouseInside)
			{
				g.DrawImage(this._pointerImage, new Rectangle(this._mousePos, this._pointerImage.Size));
			}
			base.OnPaint(e);
		}

		#endregion

		#region Tools

		/// <summary>
		/// Gives the graphic being drawn its strokes for a drag from the press to p.
		/// </summary>
		private void shape(Point p)
		{
			Point s = this._pressPos;
			// The second stroke of a double line or square stands this far from the first.
			int gap = this._penWidth + 3;
			ArrayList strokes = this._current.Strokes;
			strokes.Clear();
			switch (this._activeUtil)
			{
				case UtilType.UtilLine:
					strokes.Add(new Point[] { s, p });
					break;
				case UtilType.UtilSingle:
					// An underline at the press height
					strokes.Add(new Point[] { s, new Point(p.X, s.Y) });
					break;
				case UtilType.UtilDoubleLine:
					strokes.Add(new Point[] { s, new Point(p.X, s.Y) });
					strokes.Add(new Point[] { new Point(s.X, s.Y + gap), new Point(p.X, s.Y + gap) });
					break;
				case UtilType.UtilFreeLine:
					// A point that repeats the last one adds nothing to the path.
					if (this._path.Count == 0 || !p.Equals(this._path[this._path.Count - 1]))
					{
						this._path.Add(p);
					}
					strokes.Add((Point[])this._path.ToArray(typeof(Point)));
					break;
				case UtilType.UtilLineFont:
					// A rectangle from the press to p, and a second one inside it
					Rectangle r = Rectangle.FromLTRB(Math.Min(s.X, p.X), Math.Min(s.Y, p.Y), Math.Max(s.X, p.X), Math.Max(s.Y, p.Y));
					strokes.Add(corners(r));
					r.Inflate(-gap, -gap);
					if (r.Width > 0 && r.Height > 0)
					{
						strokes.Add(corners(r));
					}
					break;
			}
		}

		private static Point[] corners(Rectangle r)
		{
			return new Point[] { new Point(r.Left, r.Top), new Point(r.Right, r.Top), new Point(r.Right, r.Bottom), new Point(r.Left, r.Bottom), new Point(r.Left, r.Top) };
		}

		private GraphBase graphAt(Point p)
		{
			// The last drawn is on top.
			for (int i = this._graphList.Count - 1; i >= 0; i--)
			{
				GraphBase graph = (GraphBase)this._graphList[i];
				if (graph.HitTest(p))
				{
					return graph;
				}
			}
			return null;
		}

		private void select(GraphBase graph)
		{
			if (this._selected != null)
			{
				this._selected.Selected = false;
			}
			this._selected = graph;
			if (graph != null)
			{
				graph.Selected = true;
			}
		}

		private void eraseAt(Point p)
		{
			// Every graphic under p goes.
			bool erased = false;
			for (GraphBase graph = this.graphAt(p); graph != null; graph = this.graphAt(p))
			{
				this._graphList.Remove(graph);
				erased = true;
			}
			if (erased)
			{
				this.raiseGraphChanged();
			}
		}

		private void openTextEntry(Point p)
		{
			// An entry at the click, in the canvas font and pen colour; Enter ends it.
			this._textBox = new TextBox();
			this._textBox.Font = new Font(this._fontFamily, this._fontSize, this._fontStyle);
			this._textBox.ForeColor = this._penColor;
			this._textBox.Location = p;
			this._textBox.Width = 200;
			this._textBox.KeyDown += new KeyEventHandler(this.textBox_KeyDown);
			this.Controls.Add(this._textBox);
			this._textBox.Focus();
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				this.commitText();
			}
		}

		/// <summary>
		/// Ends an open text entry: its text becomes a graphic where the entry stood.
		/// </summary>
		private void commitText()
		{
			if (this._textBox == null)
			{
				return;
			}
			TextBox box = this._textBox;
			this._textBox = null;
			if (box.Text.Length > 0)
			{
				this.addGraph(new GraphBase(box.Text, box.Font, box.ForeColor, box.Location));
			}
			this.Controls.Remove(box);
			box.Dispose();
		}

		private void addGraph(GraphBase graph)
		{
			this._graphList.Add(graph);
			if (this.GraphAdded != null)
			{
				this.GraphAdded(graph);
			}
			this.raiseGraphChanged();
			this.Invalidate();
		}

		private void raiseGraphChanged()
		{
			if (this.GraphChanged != null)
			{
				this.GraphChanged(this._graphList);
			}
		}

		private void invalidatePointer()
		{
			if (this._pointerImage != null)
			{
				this.Invalidate(new Rectangle(this._mousePos, this._pointerImage.Size));
			}
		}

		#endregion
	}
}
