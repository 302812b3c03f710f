using System;
using System.Threading;
using CMCCommon;
using MarkerTool;

namespace Example
{
	/// <summary>
	/// The shortest host: starts the overlay, sets the language given as the first argument, and
	/// stops the overlay on Enter unless it was closed from its toolbar first.
	/// </summary>
	class Program : IMarkerOwner
	{
		private ManualResetEvent _closed = new ManualResetEvent(false);

		public void OnMarkerClosed()
		{
			Console.WriteLine("OnMarkerClosed");
			this._closed.Set();
		}

		static void Main(string[] args)
		{
			Program owner = new Program();
			Marker marker = new Marker(owner);
			marker.Start();
			if (args.Length > 0)
			{
				marker.SetProperty(MarkerToolCanvas.Property.Language, args[0]);
			}
			Console.WriteLine("Language: " + marker.GetProperty(MarkerToolCanvas.Property.Language, null));
			// Enter, read on another thread, stops the overlay; closing it from the toolbar ends too.
			new Thread(delegate () { Console.ReadLine(); marker.Stop(); }) { IsBackground = true }.Start();
			owner._closed.WaitOne();
		}
	}
}
