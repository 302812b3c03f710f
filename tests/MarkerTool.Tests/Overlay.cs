using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CMCCommon;
using DrawControl;
using Xunit;

namespace MarkerTool.Tests
{
	public class Owner : IMarkerOwner
	{
		public int Closed;

		public void OnMarkerClosed()
		{
			Interlocked.Increment(ref this.Closed);
		}
	}

	/// <summary>
	/// The desktop the overlays open on: a window manager, so that windows are activated, a root
	/// window of a known colour to capture, and the output folder, which holds the language files,
	/// as the working directory.
	/// </summary>
	public class Desktop : IDisposable
	{
		public static readonly Color Root = Color.FromArgb(0x33, 0x66, 0x99);
		private Process _windowManager;

		public Desktop()
		{
			Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(Desktop).Assembly.Location));
			this._windowManager = Process.Start("openbox");
			Thread.Sleep(1000);
			Process.Start("xsetroot", "-solid #336699").WaitForExit();
		}

		public void Dispose()
		{
			if (!this._windowManager.HasExited)
			{
				this._windowManager.Kill();
			}
		}
	}

	[CollectionDefinition("Desktop")]
	public class DesktopCollection : ICollectionFixture<Desktop>
	{
	}

	/// <summary>
	/// An overlay started through Marker as a host starts it, driven on its own thread.
	/// </summary>
	public class Overlay : IDisposable
	{
		public Owner Owner = new Owner();
		public Marker Marker;
		public MarkerToolCanvas Form;
		public Canvas Canvas;

		public Overlay()
		{
			this.Marker = new Marker(this.Owner);
			this.Marker.Start();
			this.Attach();
		}

		/// <summary>
		/// Follows the overlay that Marker holds, once it is activated and shows its capture.
		/// </summary>
		public void Attach()
		{
			this.Form = (MarkerToolCanvas)Get(this.Marker, "canvas");
			WaitFor(() => this.Form.IsHandleCreated && Get(this.Form, "_canvas") != null);
			this.Canvas = (Canvas)Get(this.Form, "_canvas");
			WaitFor(() => Get(this.Canvas, "_backgroundImage") != null);
		}

		/// <summary>
		/// Stops the overlay and waits for its thread to end, when its window has left the screen
		/// that the next overlay captures.
		/// </summary>
		public void Dispose()
		{
			Thread thread = (Thread)Get(this.Form, "_thread");
			this.Marker.Stop();
			WaitFor(() => !thread.IsAlive);
		}

		public ArrayList Graphs
		{
			get { return (ArrayList)Get(this.Canvas, "_graphList"); }
		}

		public static object Get(object o, string field)
		{
			return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		public static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// Runs action on the overlay's thread.
		/// </summary>
		public void On(Action action)
		{
			this.Form.Invoke(action);
		}

		public T Control<T>(string name)
		{
			return (T)Get(this.Form, name);
		}

		/// <summary>
		/// Clicks a toolbar button, as the toolbar reports it.
		/// </summary>
		public void Click(string button)
		{
			ToolBar toolBar = this.Control<ToolBar>("toolBar");
			this.On(() => Call(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(this.Control<ToolBarButton>(button))));
		}

		public void PickMenuItem(string menu, int index)
		{
			this.On(() => this.Control<ContextMenu>(menu).MenuItems[index].PerformClick());
		}

		/// <summary>
		/// A left-button drag over control through the points, pressed at the first and released
		/// at the last.
		/// </summary>
		public void Drag(Control control, params Point[] points)
		{
			this.On(() =>
			{
				Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, points[0].X, points[0].Y, 0));
				for (int i = 1; i < points.Length; i++)
				{
					Call(control, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, points[i].X, points[i].Y, 0));
				}
				Point last = points[points.Length - 1];
				Call(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, last.X, last.Y, 0));
			});
		}

		public void Draw(string button, params Point[] points)
		{
			this.Click(button);
			this.Drag(this.Canvas, points);
		}

		public static bool SameImage(Image a, Image b)
		{
			Bitmap x = new Bitmap(a);
			Bitmap y = new Bitmap(b);
			if (x.Size != y.Size)
			{
				return false;
			}
			for (int i = 0; i < x.Width; i++)
			{
				for (int j = 0; j < x.Height; j++)
				{
					if (x.GetPixel(i, j) != y.GetPixel(i, j))
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
