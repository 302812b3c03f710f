/*
 * Exercises the canvas through a live overlay: each test clicks a toolbar button or menu item,
 * drags over the canvas with synthetic mouse events, and then reads the strokes, colour and width
 * of the graphics from the canvas's list. Every number checked follows from the pen width of 5
 * that a fresh overlay uses, which sets both the gap of doubled strokes (5 + 3 = 8) and the hit
 * tolerance (5 / 2.0 + 3 = 5.5).
 */
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace MarkerTool.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another, so only one overlay captures and
	/// covers the screen at a time.
	/// </summary>
	[Collection("Desktop")]
	public class CanvasTests
	{
		private static Point[] Stroke(Overlay o, int graph, int stroke)
		{
			// Strokes holds Point arrays, and a graph index counts graphics in the order they were
			// added.
			return (Point[])((GraphBase)o.Graphs[graph]).Strokes[stroke];
		}

		[Fact]
		public void LineToolsDrawInTheDefaultPenAndPushTheirButtons()
		{
			using (Overlay o = new Overlay())
			{
				Point press = new Point(100, 100);
				Point release = new Point(300, 180);
				// The release repeats the last point, so the line keeps just the press and the
				// release.
				o.Draw("buttonDirectLine", press, new Point(200, 150), release);
				Assert.True(o.Control<ToolBarButton>("buttonDirectLine").Pushed);
				Assert.False(o.Control<ToolBarButton>("buttonEraser").Pushed);
				Assert.Equal(new Point[] { press, release }, Stroke(o, 0, 0));
				Assert.Equal(Color.Red, Overlay.Get(o.Graphs[0], "_color"));
				// No colour or width was picked, so these are the pen that the overlay sets on a
				// fresh canvas.
				Assert.Equal(5, Overlay.Get(o.Graphs[0], "_width"));

				o.Draw("buttonSingleLine", press, release);
				Assert.Equal(new Point[] { press, new Point(300, 100) }, Stroke(o, 1, 0));

				// The second stroke stands the pen width and three pixels below the first.
				o.Draw("buttonDoubleLine", press, release);
				Assert.Equal(new Point[] { press, new Point(300, 100) }, Stroke(o, 2, 0));
				Assert.Equal(new Point[] { new Point(100, 108), new Point(300, 108) }, Stroke(o, 2, 1));

				// The press adds the first point, each move adds one, and the release matches the
				// last move and is not added again, which gives four points.
				o.Draw("buttonFreeLine", press, new Point(150, 160), new Point(120, 200), release);
				Assert.Equal(new Point[] { press, new Point(150, 160), new Point(120, 200), release }, Stroke(o, 3, 0));
			}
		}

		[Fact]
		public void DoubleSquareItemsSetThePointerAndToolAndDrawTwoNestedRectangles()
		{
			using (Overlay o = new Overlay())
			{
				object pointer = Overlay.Get(o.Canvas, "_pointerImage");
				// Menu item 3 is expected to change the pointer image as well as the tool and the
				// pushed button.
				o.PickMenuItem("contextMenuFont", 3);
				Assert.NotSame(pointer, Overlay.Get(o.Canvas, "_pointerImage"));
				Assert.Equal(Canvas.UtilType.UtilLineFont, o.Canvas.ActiveUtil);
				Assert.True(o.Control<ToolBarButton>("buttonDoubleSquare").Pushed);

				// The drag runs up and to the left, but the rectangle is built from the smaller
				// and larger coordinates, so its corners start at the top left (100, 100); the
				// inner one is shrunk by 8 on each side to (108, 108)–(192, 172).
				o.Drag(o.Canvas, new Point(200, 180), new Point(100, 100));
				Assert.Equal(new Point[] { new Point(100, 100), new Point(200, 100), new Point(200, 180), new Point(100, 180), new Point(100, 100) }, Stroke(o, 0, 0));
				Assert.Equal(new Point[] { new Point(108, 108), new Point(192, 108), new Point(192, 172), new Point(108, 172), new Point(108, 108) }, Stroke(o, 0, 1));
			}
		}

		[Fact]
		public void TextIsPlacedInTheCanvasFontAndPenColour()
		{
			using (Overlay o = new Overlay())
			{
				o.PickMenuItem("contextMenuColor", 11);
				o.Draw("buttonText", new Point(50, 60));
				// The open entry is the only child control of the canvas until Enter ends it.
				TextBox entry = (TextBox)o.Canvas.Controls[0];
				Assert.Equal(new Point(50, 60), entry.Location);
				Assert.Equal(FontFamily.GenericSansSerif.Name, entry.Font.FontFamily.Name);
				Assert.Equal(12, entry.Font.Size);
				o.On(() =>
				{
					entry.Text = "note";
					// Enter turns the text into a graphic at the entry's location and removes and
					// disposes the entry, which the last assertion checks.
					Overlay.Call(entry, "OnKeyDown", new KeyEventArgs(Keys.Enter));
				});
				GraphBase text = (GraphBase)o.Graphs[0];
				Assert.Equal("note", Overlay.Get(text, "_text"));
				Assert.Equal(Color.FromArgb(0, 128, 0), Overlay.Get(text, "_color"));
				Assert.Equal(50, text.Bounds.X);
				Assert.Empty(o.Canvas.Controls);
			}
		}

		[Fact]
		public void SelectPicksTheGraphicUnderThePressAndMovesIt()
		{
			using (Overlay o = new Overlay())
			{
				o.Draw("buttonDirectLine", new Point(100, 100), new Point(300, 100));
				// A press on empty space selects nothing, so the line stays unselected.
				o.Draw("buttonSelect", new Point(400, 400));
				Assert.False(((GraphBase)o.Graphs[0]).Selected);

				// The press at y 104 is 4 pixels from the line, within 5.5; the move of (30, 40)
				// shifts both ends of the stroke.
				o.Drag(o.Canvas, new Point(200, 104), new Point(230, 144));
				Assert.True(((GraphBase)o.Graphs[0]).Selected);
				Assert.Equal(new Point[] { new Point(130, 140), new Point(330, 140) }, Stroke(o, 0, 0));
			}
		}

		[Fact]
		public void EraseRemovesOnlyTheGraphicsUnderTheDrag()
		{
			using (Overlay o = new Overlay())
			{
				o.Draw("buttonDirectLine", new Point(100, 100), new Point(300, 100));
				o.Draw("buttonDirectLine", new Point(100, 300), new Point(300, 300));
				o.Draw("buttonDirectLine", new Point(100, 200), new Point(300, 200));
				// The press at y 98 and the last point at y 302 are each 2 pixels from a line,
				// while the middle point at y 250 is 50 from both remaining lines, so only the
				// line at y 200 is left.
				o.Draw("buttonEraser", new Point(150, 98), new Point(150, 250), new Point(200, 302));
				Assert.Single(o.Graphs);
				Assert.Equal(new Point(100, 200), Stroke(o, 0, 0)[0]);
			}
		}

		[Fact]
		public void HitTestReachesHalfThePenWidthAndThreePixelsBeyondAStroke()
		{
			using (Overlay o = new Overlay())
			{
				o.Draw("buttonDirectLine", new Point(100, 100), new Point(300, 100));
				// A press and release at the same point makes a line stroke with two equal points,
				// tested as a single point.
				o.Draw("buttonDirectLine", new Point(500, 500));
				GraphBase line = (GraphBase)o.Graphs[0];
				GraphBase dot = (GraphBase)o.Graphs[1];
				Assert.True(line.HitTest(new Point(200, 105)));
				Assert.False(line.HitTest(new Point(200, 106)));
				// Past the end the distance is measured to the endpoint, so 5 pixels hits and 6
				// misses.
				Assert.True(line.HitTest(new Point(305, 100)));
				Assert.False(line.HitTest(new Point(306, 100)));
				// The distance is the square root of 3² + 4² = 5, within 5.5, while (5, 4) gives
				// about 6.4.
				Assert.True(dot.HitTest(new Point(503, 504)));
				Assert.False(dot.HitTest(new Point(505, 504)));
			}
		}
	}
}
