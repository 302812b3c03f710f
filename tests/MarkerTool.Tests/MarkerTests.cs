/*
 * Drives the overlay as a host would, through Marker and the IMarkerOwner that Overlay supplies,
 * and checks the start and stop life cycle, how many times the owner hears of a close, the
 * language property, the toolbar's drop downs and buttons, and moving the toolbar. Screen state is
 * checked against the root colour that the Desktop fixture paints, and anything that happens on
 * the overlay's thread is polled with WaitFor.
 */
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace MarkerTool.Tests
{
	[Collection("Desktop")]
	public class MarkerTests
	{
		[Fact]
		public void StartShowsTheScreenCaptureWithTheToolbarTopRightAndASecondStartReplacesIt()
		{
			using (Overlay o = new Overlay())
			{
				Bitmap backdrop = (Bitmap)Overlay.Get(o.Canvas, "_backgroundImage");
				Assert.Equal(Screen.PrimaryScreen.Bounds.Size, backdrop.Size);
				// The pixel near the bottom left lies away from the toolbar at the top right, so
				// the capture shows the plain root colour.
				Assert.Equal(Desktop.Root.ToArgb(), backdrop.GetPixel(20, backdrop.Height - 20).ToArgb());
				Panel panel = o.Control<Panel>("panel1");
				Assert.Equal(new Point(o.Form.Width - o.Control<ToolBar>("toolBar").Width, 0), panel.Location);

				MarkerToolCanvas first = o.Form;
				// A second Start on the same Marker puts a new form in its field; Attach follows
				// it, and the first form closes with one call to the owner.
				o.Marker.Start();
				o.Attach();
				Assert.NotSame(first, o.Form);
				Overlay.WaitFor(() => !first.Visible);
				Assert.Equal(1, o.Owner.Closed);
			}
		}

		[Fact]
		public void StopClosesTheOverlayTellsTheOwnerOnceAndLeavesNoOverlay()
		{
			using (Overlay o = new Overlay())
			{
				o.Marker.Stop();
				Overlay.WaitFor(() => !o.Form.Visible);
				// A second Stop adds no call to the owner, and once stopped the property calls
				// report -1 and null.
				o.Marker.Stop();
				Assert.Equal(1, o.Owner.Closed);
				Assert.Equal(-1L, o.Marker.SetProperty(MarkerToolCanvas.Property.Language, "ja-JP"));
				Assert.Null(o.Marker.GetProperty(MarkerToolCanvas.Property.Language, null));
			}
		}

		[Fact]
		public void LanguageRelocalizesTheTooltipsFromTheLanguageFiles()
		{
			Marker idle = new Marker(new Owner());
			// A Marker that was never started answers the same way as a stopped one.
			Assert.Equal(-1L, idle.SetProperty(MarkerToolCanvas.Property.Language, "ja-JP"));
			Assert.Null(idle.GetProperty(MarkerToolCanvas.Property.Language, null));
			using (Overlay o = new Overlay())
			{
				ToolBarButton select = o.Control<ToolBarButton>("buttonSelect");
				// 0 means the language was set; the tooltip text comes from the language files in
				// the working directory that Desktop sets.
				Assert.Equal(0L, o.Marker.SetProperty(MarkerToolCanvas.Property.Language, "ja-JP"));
				Assert.Equal("ja-JP", o.Marker.GetProperty(MarkerToolCanvas.Property.Language, null));
				Assert.Equal("選択", select.ToolTipText);
				Assert.Equal("ツールを閉じる", o.Control<ToolBarButton>("buttonExit").ToolTipText);
				o.Marker.SetProperty(MarkerToolCanvas.Property.Language, "en-US");
				Assert.Equal("Select", select.ToolTipText);
				// A value that is not a string is refused with -1.
				Assert.Equal(-1L, o.Marker.SetProperty(MarkerToolCanvas.Property.Language, 42));
			}
		}

		[Fact]
		public void ColourAndWidthDropDownsSetThePenAndTheButtonFaces()
		{
			using (Overlay o = new Overlay())
			{
				ImageList faces = o.Control<ImageList>("imageListToolBar");
				o.PickMenuItem("contextMenuColor", 13);
				o.PickMenuItem("contextMenuWidth", 2);
				// The picked colour and width images are expected to become faces 8 and 9 of the
				// toolbar's image list.
				Assert.True(Overlay.SameImage(o.Control<ImageList>("imageListColor").Images[13], faces.Images[8]));
				Assert.True(Overlay.SameImage(o.Control<ImageList>("imageListWidth").Images[2], faces.Images[9]));
				Assert.Equal(Color.FromArgb(0, 0, 255), new Bitmap(faces.Images[8]).GetPixel(8, 8));
				o.Draw("buttonDirectLine", new Point(100, 100), new Point(200, 100));
				GraphBase line = (GraphBase)o.Graphs[0];
				Assert.Equal(Color.FromArgb(0, 0, 255), Overlay.Get(line, "_color"));
				// Width item 2 is expected to give a pen width of 3.
				Assert.Equal(3, Overlay.Get(line, "_width"));
			}
		}

		[Fact]
		public void RefreshRemovesAllDrawings()
		{
			using (Overlay o = new Overlay())
			{
				o.Draw("buttonDirectLine", new Point(100, 100), new Point(200, 100));
				o.Draw("buttonFreeLine", new Point(100, 200), new Point(150, 250));
				Assert.Equal(2, o.Graphs.Count);
				o.Click("buttonRefresh");
				Assert.Empty(o.Graphs);
			}
		}

		[Fact]
		public void ClearAllHidesTheOverlayUntilItIsActivatedAndCapturedAgain()
		{
			using (Overlay o = new Overlay())
			{
				o.Draw("buttonDirectLine", new Point(100, 100), new Point(200, 100));
				Image first = (Image)Overlay.Get(o.Canvas, "_backgroundImage");
				// Clearing hides the toolbar and minimizes the form instead of removing the
				// drawings.
				o.Click("buttonClear");
				Assert.False(o.Control<ToolBar>("toolBar").Visible);
				Overlay.WaitFor(() => o.Form.WindowState == FormWindowState.Minimized);

				o.On(() => o.Form.Activate());
				// Activating the form again takes a new capture and shows the toolbar; the line
				// drawn before is still in the list.
				Overlay.WaitFor(() => Overlay.Get(o.Canvas, "_backgroundImage") != first);
				Overlay.WaitFor(() => o.Control<ToolBar>("toolBar").Visible);
				Assert.Single(o.Graphs);
			}
		}

		[Fact]
		public void CloseToolClosesTheOverlayAndTellsTheOwner()
		{
			using (Overlay o = new Overlay())
			{
				o.Click("buttonExit");
				Overlay.WaitFor(() => !o.Form.Visible);
				// Stop after the exit button adds no second call to the owner.
				o.Marker.Stop();
				Assert.Equal(1, o.Owner.Closed);
			}
		}

		[Fact]
		public void DraggingTheGripMovesTheToolbarAndKeepsItOnTheScreen()
		{
			using (Overlay o = new Overlay())
			{
				Panel panel = o.Control<Panel>("panel1");
				Point start = panel.Location;
				Rectangle grip = o.Control<ToolBarButton>("buttonInit").Rectangle;
				// The press is at the centre of the grip button, within the toolbar.
				Point press = new Point(grip.X + grip.Width / 2, grip.Y + grip.Height / 2);
				ToolBar toolBar = o.Control<ToolBar>("toolBar");

				o.Drag(toolBar, press, new Point(press.X - 300, press.Y + 200));
				Assert.Equal(new Point(start.X - 300, start.Y + 200), panel.Location);
				// A drag far past the top left leaves the panel at (0, 0) rather than off the
				// screen.
				o.Drag(toolBar, press, new Point(press.X - 5000, press.Y - 5000));
				Assert.Equal(Point.Empty, panel.Location);
			}
		}
	}
}
