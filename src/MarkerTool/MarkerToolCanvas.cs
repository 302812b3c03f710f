/*
 * Shows a borderless, topmost, full-screen form on which the user draws over a captured image of
 * the desktop, with a draggable toolbar panel for choosing the drawing tool, pen color, pen width
 * and pointer image. A host passes an IMarkerOwner to the constructor, calls Start to run the form
 * as a modal dialog on a new thread, may set the language through SetProperty, and calls Stop to
 * close it; closing reports back through OnMarkerClosed. Toolbar clicks and the owner-drawn
 * drop-down menus pass each choice to the DrawControl.Canvas, then copy the chosen image into slot
 * 7, 8 or 9 of the toolbar image list, so the drop-down buttons show the current choice. Each
 * activation captures the desktop again as the canvas background, and each deactivation hides the
 * toolbar and minimizes the form. Tooltip texts come from a file-based resource set named
 * MarkerTool in the current directory, chosen by the UI culture.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Threading;
using System.Runtime.InteropServices;
using CMCCommon;
using DrawControl;

namespace MarkerTool
{
	/// <summary>
	/// Marker Tool Class
	/// </summary>
	public class MarkerToolCanvas : Form
	{  
		/// <summary>
		/// Keys accepted by SetProperty and GetProperty; Language is the only member, and any other
		/// value falls to their default branches, which do nothing.
		/// </summary>
		public enum Property : int
		{
			Language = 0,
		}
	
		#region UI Class Variables

		/// <summary>
		/// Thread that runs ThreadProc and so the modal loop of this form; the constructor creates
		/// one, and Start replaces it with a fresh thread before starting it, so Stop and the exit
		/// button interrupt whichever thread Start last stored.
		/// </summary>
		private Thread					_thread			= null;
		/// <summary>
		/// Host that the Closing handler notifies when the form closes.
		/// </summary>
		private IMarkerOwner			_owner;
		// Resource file to use for locale strings.
		private string					_resourceFile	= "";
		/// <summary>
		/// Set by setLocalCulture; until then it is null, and getResourceString then returns null
		/// through its catch.
		/// </summary>
		private ResourceManager			_resourceManager;
		/// <summary>
		/// Culture name passed to CultureInfo; setLocale replaces null with en-US before using it.
		/// </summary>
		string							_language		= "";
		/// <summary>
		/// True only from a left press on the grip separator until the next mouse-up on the
		/// toolbar; toolBar_MouseMove moves the panel only while it is set.
		/// </summary>
		bool							_flgDragToolBar= false;
		/// <summary>
		/// Press point in toolbar client coordinates; it stays fixed for the whole drag because the
		/// toolbar moves along with the mouse.
		/// </summary>
		Point							_prevPos;
		/// <summary>
		/// Cursor saved at each left press and restored on mouse-up.
		/// </summary>
		System.Windows.Forms.Cursor _oldCursor;

		#endregion

		#region UI Definition Class Variables
		// Settings
		private ToolBar toolBar;
		/// <summary>
		/// Leading separator used as the drag grip; the mouse handlers hit-test its Rectangle to
		/// start a drag and to show the move cursor.
		/// </summary>
		private ToolBarButton buttonInit;
		//--------------------------------------------------------
		// Line
		//--------------------------------------------------------
		// Select
		private ToolBarButton buttonSelect;
		/// <summary>
		/// Separators only group the buttons; no branch in toolBar_ButtonClick matches them.
		/// </summary>
		private ToolBarButton buttonSep;
		// Direct line
		private ToolBarButton buttonDirectLine;
		// Single Line
		private ToolBarButton buttonSingleLine;
		// DoubleLine
		private ToolBarButton buttonDoubleLine;
		// Free line
		private ToolBarButton buttonFreeLine;
		private ToolBarButton buttonSep2;
		// line color
		private ToolBarButton buttonLineColor;
		// line width
		private ToolBarButton buttonLineWidth;
		//--------------------------------------------------------
		// Base
		//--------------------------------------------------------
		private ToolBarButton buttonEraser;
		//--------------------------------------------------------
		// Figure
		//--------------------------------------------------------
		// Double Square
		private ToolBarButton buttonDoubleSquare;
		private ToolBarButton buttonSep4;
		//--------------------------------------------------------
		// Font
		//--------------------------------------------------------
		/// <summary>
		/// 文字
		/// </summary>
		private ToolBarButton buttonText;
		//--------------------------------------------------------
		//	Back ground
		//--------------------------------------------------------
		// clear drawings
		private ToolBarButton buttonRefresh;
		private ToolBarButton buttonSep5;
		// hide canvas
		private ToolBarButton buttonClear;
		private ToolBarButton buttonSep6;
		// Exit
		private ToolBarButton buttonExit;
		/// <summary>
		/// Drop-down of eight owner-drawn pointer pictures for the double-square button, built by
		/// makeContextMenu.
		/// </summary>
		private ContextMenu contextMenuFont;
		/// <summary>
		/// Drop-down of ten owner-drawn widths, 1 to 10, built by makeLineWidthContextMenu.
		/// </summary>
		private ContextMenu contextMenuWidth;
		/// <summary>
		/// Drop-down of forty owner-drawn swatches, one per _colors entry, laid out in five columns
		/// of eight by makeLineColorContextMenu.
		/// </summary>
		private ContextMenu contextMenuColor;
		/// <summary>
		/// Toolbar icons; slots 7, 8 and 9 are overwritten at run time with the current pointer,
		/// color and width images.
		/// </summary>
		private ImageList imageListToolBar;
		private ImageList imageListLineMenu;
		/// <summary>
		/// 32x32 pointer images; one index selects both the picture drawn in the font menu and the
		/// image passed to Canvas.SetPointerImage.
		/// </summary>
		private ImageList imageListPointer;
		/// <summary>
		/// Color button images, indexed like _colors.
		/// </summary>
		private ImageList imageListColor;
		/// <summary>
		/// Width button images, where image i stands for width i+1.
		/// </summary>
		private ImageList imageListWidth;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Bordered container of the toolbar; dragging moves this panel, so the toolbar keeps its
		/// 1,1 offset inside it.
		/// </summary>
		private Panel panel1;
		/// <summary>
		/// Drawing surface filling the form; every tool, color, width, pointer and font choice is
		/// passed to it.
		/// </summary>
		private Canvas _canvas;

		#endregion

		#region class methods
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner">CMC_Owner</param>
		public MarkerToolCanvas(IMarkerOwner owner)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			// Load does the layout and canvas defaults, Activated captures the background,
			// Deactivate hides the form, and Closing notifies the owner.
			this.Load += new EventHandler(MarkerToolCanvas_Load);
			this.Activated += new EventHandler(MarkerToolCanvas_Activated);
			this.Deactivate += new EventHandler(MarkerToolCanvas_Deactivate);
			this.Closing += new CancelEventHandler(MarkerToolCanvas_Closing);

			// setup context menus
			makeContextMenu();
			// The menus must exist before Load, which then replaces the slot 8 and 9 images chosen
			// here with the red and width-5 defaults.
			makeLineColorContextMenu();
			makeLineWidthContextMenu();

			// set toolbar's action
			this.toolBar.ButtonClick +=new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
			// Down, move and up together drag the panel by the grip separator.
			this.toolBar.MouseDown +=new MouseEventHandler(toolBar_MouseDown);
			this.toolBar.MouseMove +=new MouseEventHandler(toolBar_MouseMove);
			this.toolBar.MouseUp +=new MouseEventHandler(toolBar_MouseUp);

			// Create Canvas
			_canvas = new DrawControl.Canvas();
			// set canvas's event handler
			_canvas.GraphAdded += new GraphAddedHandler(_canvas_GraphAddedHandler);
			_canvas.GraphChanged += new GraphChangedHandler(_canvas_GraphChangedHandler);
			_canvas.PasteEnabled += new PasteEnabledHandler(_canvas_PasteEnabledHandler);
			_canvas.ShowContextMenu += new ContextMenuColorAndWidthHandler(_canvas_ShowContextMenu);
			_canvas.UndoEnabled += new UndoEnabledHandler(_canvas_UndoEnabledHandler);
			
			// add control to parent form
			this.Controls.Add(_canvas);
			// Covers the whole primary screen; Load and Activated set this again.
			this.Bounds = Screen.PrimaryScreen.Bounds;
			// set toolbar position
			int x = this.Bounds.Right - this.toolBar.Width;
			int y =  this.Bounds.Top;
			// Puts the panel at the top right, e.g. with a 1920-pixel screen at 0,0 and the
			// 386-pixel toolbar, x = 1920 - 386 = 1534 and y = 0.
			panel1.Location = new Point(Math.Abs(x),Math.Abs(y));

			// Copy owner
			_owner = owner;

			panel1.BorderStyle = BorderStyle.FixedSingle;
			// Panel width is toolbar width plus 6, e.g. 386 + 6 = 392; Load recomputes the size
			// with toolbar height plus 2 instead of minus 2.
			panel1.Size = new Size(toolBar.Size.Width + 6,toolBar.Height- 2);
			this.toolBar.Location = new Point(1,1);
			// A thread is prepared here, but Start creates and starts its own.
			this._thread = new Thread(new ThreadStart(this.ThreadProc));
		}

			/// <summary>
			/// Setting the language reloads the resources and tooltips at once, on the setting
			/// thread, through setLocale.
			/// </summary>
			public string Language
		{
			get 
			{
				return _language;
			}
			set
			{
				// Copy
				_language = value;
				// Call locale method
				setLocale();
			}
		} 

		/// <summary>
		/// Runs the form modally on a new thread and returns at once; the result is always 0,
		/// because any exception while creating or starting the thread is swallowed.
		/// </summary>
		public long Start()
		{
			try
			{
				// Create new Thread
				this._thread = new Thread(new ThreadStart(this.ThreadProc));
				// Start Thread
				this._thread.Start();
			}
			catch(System.Exception)
			{

			}
			return 0;
		}

		/// <summary>
		/// Closing the form raises Closing and so notifies the owner, then the dialog thread is
		/// interrupted; the result is always 0 and any exception is swallowed.
		/// </summary>
		public long Stop()
		{
			try
			{
				// Exit
				this.Close();
				// Kill Thread
				this._thread.Interrupt();
			}
			catch(System.Exception)
			{

			}
			return 0;
		}

		/// <summary>
		/// Returns 0 on success and -1 when the value fails the cast, e.g. an int given for
		/// Language; a null value casts to a null string, and setLocale then falls back to en-US.
		/// </summary>
		public long SetProperty(Property property,object propertyValue)
		{
			long rv = 0;
			// エラーチェック
			try
			{
				// switch
				switch(property)
				{
					case Property.Language:
						// Set lefnguage 
						this.Language = (string)propertyValue;
						break;
					default:
						break;
				}
			}
			catch
			{
				rv = -1;
			}
			return rv;
		}

		/// <summary>
		/// Returns the stored language for Language and null for any other key; propertyValue is
		/// not read.
		/// </summary>
		public object GetProperty(Property property,object propertyValue)
		{
			object rv = null;
			switch(property)
			{
				case Property.Language:
					rv = _language;
					break;
				default:
					break;
			}
			return rv;
		}

		/// <summary>
		/// ShowDialog blocks this thread in the form's modal loop until the form closes, so the
		/// thread ends with the form.
		/// </summary>
		private void ThreadProc()
		{
			// Start
			this.ShowDialog();
		}
		#endregion 

		#region UI defintion

		/// <summary>
		/// Builds the controls and image lists from the embedded resources of MarkerToolCanvas; the
		/// AddRange order fixes the buttons' order on screen, and other methods rely on ImageIndex
		/// 7, 8 and 9 of the double-square, color and width buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MarkerToolCanvas));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.buttonInit = new System.Windows.Forms.ToolBarButton();
			this.buttonSelect = new System.Windows.Forms.ToolBarButton();
			this.buttonSep = new System.Windows.Forms.ToolBarButton();
			this.buttonDirectLine = new System.Windows.Forms.ToolBarButton();
			this.buttonSingleLine = new System.Windows.Forms.ToolBarButton();
			this.buttonDoubleLine = new System.Windows.Forms.ToolBarButton();
			this.buttonFreeLine = new System.Windows.Forms.ToolBarButton();
			this.buttonEraser = new System.Windows.Forms.ToolBarButton();
			this.buttonSep2 = new System.Windows.Forms.ToolBarButton();
			this.buttonText = new System.Windows.Forms.ToolBarButton();
			this.buttonDoubleSquare = new System.Windows.Forms.ToolBarButton();
			this.buttonSep4 = new System.Windows.Forms.ToolBarButton();
			this.buttonLineColor = new System.Windows.Forms.ToolBarButton();
			this.buttonLineWidth = new System.Windows.Forms.ToolBarButton();
			this.buttonSep5 = new System.Windows.Forms.ToolBarButton();
			this.buttonRefresh = new System.Windows.Forms.ToolBarButton();
			this.buttonSep6 = new System.Windows.Forms.ToolBarButton();
			this.buttonClear = new System.Windows.Forms.ToolBarButton();
			this.buttonExit = new System.Windows.Forms.ToolBarButton();
			this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuFont = new System.Windows.Forms.ContextMenu();
			this.contextMenuWidth = new System.Windows.Forms.ContextMenu();
			this.contextMenuColor = new System.Windows.Forms.ContextMenu();
			this.imageListLineMenu = new System.Windows.Forms.ImageList(this.components);
			this.imageListPointer = new System.Windows.Forms.ImageList(this.components);
			this.imageListColor = new System.Windows.Forms.ImageList(this.components);
			this.imageListWidth = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.buttonInit,
            this.buttonSelect,
            this.buttonSep,
            this.buttonDirectLine,
            this.buttonSingleLine,
            this.buttonDoubleLine,
            this.buttonFreeLine,
            this.buttonEraser,
            this.buttonSep2,
            this.buttonText,
            this.buttonDoubleSquare,
            this.buttonSep4,
            this.buttonLineColor,
            this.buttonLineWidth,
            this.buttonSep5,
            this.buttonRefresh,
            this.buttonSep6,
            this.buttonClear,
            this.buttonExit});
			this.toolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageListToolBar;
			this.toolBar.Location = new System.Drawing.Point(1, 1);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(386, 26);
			this.toolBar.TabIndex = 2;
			// 
			// buttonInit
			// 
			this.buttonInit.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonSelect
			// 
			this.buttonSelect.ImageIndex = 0;
			this.buttonSelect.ToolTipText = "Select";
			// 
			// buttonSep
			// 
			this.buttonSep.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonDirectLine
			// 
			this.buttonDirectLine.ImageIndex = 1;
			this.buttonDirectLine.ToolTipText = "Direct Line";
			// 
			// buttonSingleLine
			// 
			this.buttonSingleLine.ImageIndex = 2;
			this.buttonSingleLine.ToolTipText = "Single Line";
			// 
			// buttonDoubleLine
			// 
			this.buttonDoubleLine.ImageIndex = 3;
			this.buttonDoubleLine.ToolTipText = "Double Line";
			// 
			// buttonFreeLine
			// 
			this.buttonFreeLine.ImageIndex = 4;
			this.buttonFreeLine.ToolTipText = "Free Hand Line";
			// 
			// buttonEraser
			// 
			this.buttonEraser.ImageIndex = 5;
			this.buttonEraser.Pushed = true;
			this.buttonEraser.ToolTipText = "Erase";
			// 
			// buttonSep2
			// 
			this.buttonSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonText
			// 
			this.buttonText.ImageIndex = 6;
			this.buttonText.ToolTipText = "Text";
			// 
			// buttonDoubleSquare
			// 
			this.buttonDoubleSquare.ImageIndex = 7;
			this.buttonDoubleSquare.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.buttonDoubleSquare.ToolTipText = "Double Square";
			// 
			// buttonSep4
			// 
			this.buttonSep4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonLineColor
			// 
			this.buttonLineColor.ImageIndex = 8;
			this.buttonLineColor.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.buttonLineColor.ToolTipText = "Line Style";
			// 
			// buttonLineWidth
			// 
			this.buttonLineWidth.ImageIndex = 9;
			this.buttonLineWidth.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.buttonLineWidth.ToolTipText = "Pen Width";
			// 
			// buttonSep5
			// 
			this.buttonSep5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.ImageIndex = 10;
			this.buttonRefresh.ToolTipText = "Refresh";
			// 
			// buttonSep6
			// 
			this.buttonSep6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonClear
			// 
			this.buttonClear.ImageIndex = 11;
			this.buttonClear.ToolTipText = "Clear all";
			// 
			// buttonExit
			// 
			this.buttonExit.ImageIndex = 12;
			this.buttonExit.ToolTipText = "Close Tool";
			// 
			// imageListToolBar
			// 
			this.imageListToolBar.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
			this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListLineMenu
			// 
			this.imageListLineMenu.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListLineMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLineMenu.ImageStream")));
			this.imageListLineMenu.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListPointer
			// 
			this.imageListPointer.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListPointer.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPointer.ImageStream")));
			this.imageListPointer.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListColor
			// 
			this.imageListColor.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListColor.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListColor.ImageStream")));
			this.imageListColor.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListWidth
			// 
			this.imageListWidth.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListWidth.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListWidth.ImageStream")));
			this.imageListWidth.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(103)))), ((int)(((byte)(161)))), ((int)(((byte)(219)))));
			this.panel1.Controls.Add(this.toolBar);
			this.panel1.Location = new System.Drawing.Point(96, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(390, 30);
			this.panel1.TabIndex = 3;
			// 
			// MarkerToolCanvas
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(500, 500);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MarkerToolCanvas";
			this.Text = "Canvas";
			this.TopMost = true;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region Event handlers

		#region Win32 API
		/// <summary>
		/// Win32 GDI and window functions, called only by GetScreenShot to copy the desktop into a
		/// bitmap.
		/// </summary>
		[DllImport("gdi32.dll",EntryPoint="BitBlt",CharSet=CharSet.Auto)] 
		private static extern bool BitBlt(IntPtr hdcDest,int xDest,int yDest,int wDest,int hDest,IntPtr hdcSource,int xSrc,int ySrc,int RasterOp);
		[DllImport("gdi32.dll",EntryPoint="CreateCompatibleBitmap",CharSet=CharSet.Auto)]
		private static extern IntPtr CreateCompatibleBitmap(IntPtr hDC,int nWidth,int nHeight);            
		[DllImport("gdi32.dll",EntryPoint="CreateCompatibleDC",CharSet=CharSet.Auto)]
		private static extern IntPtr CreateCompatibleDC(IntPtr hDC);
		[DllImport("gdi32.dll",EntryPoint="DeleteDC",CharSet=CharSet.Auto)] 
		private static extern bool DeleteDC(IntPtr hDC);
		[DllImport("gdi32.dll",EntryPoint="DeleteObject",CharSet=CharSet.Auto)] 
		private static extern bool DeleteObject(IntPtr hObject);
		[DllImport("gdi32.dll",EntryPoint="SelectObject",CharSet=CharSet.Auto)] 
		private static extern IntPtr SelectObject(IntPtr hDC,IntPtr hObject);            
		[DllImport("user32.dll",EntryPoint="GetDesktopWindow",CharSet=CharSet.Auto)] 
		private static extern IntPtr GetDesktopWindow();
		[DllImport("user32.dll",EntryPoint="GetWindowDC",CharSet=CharSet.Auto)] 
		private static extern IntPtr GetWindowDC(IntPtr hWnd);
		[DllImport("user32.dll",EntryPoint="ReleaseDC",CharSet=CharSet.Auto)] 
		private static extern IntPtr ReleaseDC(IntPtr hWnd,IntPtr hDC);
		[DllImport("user32.dll",EntryPoint="GetWindowRect",CharSet=CharSet.Auto)] 
		private static extern IntPtr GetWindowRect(IntPtr hWnd,ref WindowRect rect);
		/// <summary>
		/// Managed copy of the Win32 RECT filled by GetWindowRect; struct fields are laid out in
		/// declaration order by default, so the order Left, Top, Right, Bottom must stay.
		/// </summary>
		private struct WindowRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}
		#endregion

		/// <summary>
		/// Captures the whole desktop window; Activated sets the result as the canvas background.
		/// </summary>
		private System.Drawing.Image GetScreenShot()
		{
			return GetScreenShot(GetDesktopWindow());            
		}
		/// <summary>
		/// Gets the window DC, creates a compatible memory DC and bitmap of the window's size,
		/// blits the pixels, then restores, deletes and releases in reverse order before wrapping
		/// the bitmap as a managed image.
		/// </summary>
		private System.Drawing.Image GetScreenShot(IntPtr handle)
		{
			IntPtr hdcScreen=GetWindowDC(handle);
			WindowRect windowRect=new WindowRect();
			GetWindowRect(handle,ref windowRect);

            IntPtr hbitmap;
			// Size from the window rectangle, e.g. Left 0 and Right 1920 give a width of 1920.
			int nWidth=windowRect.Right-windowRect.Left;
			int nHeight=windowRect.Bottom-windowRect.Top;
			IntPtr hdcCompatible=CreateCompatibleDC(hdcScreen);
			hbitmap=CreateCompatibleBitmap(hdcScreen,nWidth,nHeight);
			// The previous object is kept so it can be selected back before the memory DC is
			// deleted.
			IntPtr hOld=SelectObject(hdcCompatible,hbitmap);
            // Source pixels are copied unchanged into the memory bitmap.
            BitBlt(hdcCompatible,0,0,nWidth,nHeight,hdcScreen,0,0,(int)CopyPixelOperation.SourceCopy);
			// The bitmap must be deselected before DeleteDC and before DeleteObject frees it.
			SelectObject(hdcCompatible,hOld);
			DeleteDC(hdcCompatible);
			ReleaseDC(handle,hdcScreen);
			// FromHbitmap makes a managed copy, so the GDI bitmap can be deleted right after while
			// the returned image stays valid.
			Bitmap bmp=System.Drawing.Image.FromHbitmap(hbitmap);
			DeleteObject(hbitmap);
			return bmp;
		}

        /// <summary>
        /// Palette indexed by color-menu item index, so it must keep forty entries in the same
        /// order as imageListColor; entry 16 is pure red, the default pen color whose button image
        /// Load takes from color image 16.
        /// </summary>
        private Color[] _colors = {
                Color.FromArgb( 0,  0,  0), // black
                Color.FromArgb(153, 51,  0), // brown（レンガ）
                Color.FromArgb( 51, 51,  0), // olive（オリーブ）
                Color.FromArgb(  0, 51,  0), // dark_green（濃い緑）
                Color.FromArgb(  0, 51, 102), // dark_teal（碧（緑がかった青））
                Color.FromArgb(  0,  0, 128), // dark_blue（紺）
                Color.FromArgb( 51, 51, 153), // indigo（藍）
                Color.FromArgb( 51, 51,  51), // dark_gray（濃いグレー）
                // 明度/80%	│標準
                Color.FromArgb(128,  0,  0), // dark_red（えんじ）
                Color.FromArgb(255,102,  0), // orange（橙）
                Color.FromArgb(128,128,  0), //dark_yellow（暗黄）
                Color.FromArgb(  0,128,  0), // green（緑）
                Color.FromArgb(  0,128,128), // teal（青緑）
                Color.FromArgb(  0,  0,255), // blue（青）
                Color.FromArgb(102,102,153), // blue_gray（青灰）
                Color.FromArgb(128,128,128), // gray_50（グレー50％）
                // 明度/60%	│
            Color.FromArgb(255,  0,  0), // red（赤）
            Color.FromArgb(255,153,  0), // light_orange（薄いオレンジ）
            Color.FromArgb(153,204,  0), // lime（黄緑）
            Color.FromArgb( 51,153,102), // sea_green（シーグリーン）
            Color.FromArgb( 51,204,204), // aqua （水）
            Color.FromArgb( 51,102,255), // light_blue（薄い青）
            Color.FromArgb(128,  0,128), // violet（紫）
            Color.FromArgb(153,153,153), // gray_40（グレー40％）
                // 明度/40%	│
            Color.FromArgb(255, 0,  255), // pink（桃）
            Color.FromArgb(255,204,  0), // gold（金）
            Color.FromArgb(255,255,  0), // yellow（黄色）
            Color.FromArgb(  0,255,  0), // bright_green（蛍光グリーン）
            Color.FromArgb(  0,255,255), // turquoise（ターコイズ）
            Color.FromArgb(  0,204,255), // sky_blue（空色）
            Color.FromArgb(153, 51,102), // plum（プラム）
            Color.FromArgb(192,192,192), // gray_25（グレー25％）
                // 明度/20%	│
            Color.FromArgb(255,153,204), // rose（ローズ）
            Color.FromArgb(255,204,153), // tan（タン）
            Color.FromArgb(255,255,153), // light_yellow（淡黄）
            Color.FromArgb(204,255,204), // light_green（薄緑）
            Color.FromArgb(204,255,255), // cyan（シアン）
            Color.FromArgb(153,204,255), // pale_blue（パールブルー）
            Color.FromArgb(204,153,255), // lavender（ラベンダー）
            Color.FromArgb(255,255,255), //white
            };



        /// <summary>
        /// Runs on the dialog thread before the form is shown: repeats the layout, loads the locale
        /// texts, initializes the canvas and sets its defaults (first pointer, red, width 5,
        /// 12-point regular sans-serif), then syncs the pushed buttons with the canvas's active
        /// tool.
        /// </summary>
        private void MarkerToolCanvas_Load(object sender, EventArgs e)
		{
			TopMost = true;
			WindowState = FormWindowState.Normal;
			this.Bounds = Screen.PrimaryScreen.Bounds;
			// set toolbar position
			int x = this.Bounds.Right - this.toolBar.Width;
			int y =  this.Bounds.Top;
			panel1.Location = new Point(Math.Abs(x),Math.Abs(y));

			panel1.BorderStyle = BorderStyle.FixedSingle;
			// Here the panel height is toolbar height plus 2, e.g. 26 + 2 = 28.
			panel1.Size = new Size(toolBar.Size.Width + 6,toolBar.Height+ 2);
			this.toolBar.Location = new Point(1,1);
			// set locale string
			setLocale();
			// 描画実行
			_canvas.Initialize();
			// Set pointer and color
			_canvas.Type = Canvas.OwnerType.OwnerTypeMarker;
			_canvas.SetPointerImage(imageListPointer.Images[0],true);	// set default pointer image
			_canvas.SetPenColor(Color.Red,true);					// set default pen color
			// Color image 16 matches _colors[16], the red set just above, so the button shows the
			// actual default.
			imageListToolBar.Images[8] = imageListColor.Images[16];	// set lncolor button image
			_canvas.SetPenWidth(5,true);							// set default pen width
			// Width image 4 stands for width 5, following the width-1 rule in widthMenuSelect.
			imageListToolBar.Images[9] = imageListWidth.Images[4];	// set width button image
            _canvas.SetFontFamily(FontFamily.GenericSansSerif, true);
            _canvas.SetFontSize(12, true);					
            _canvas.SetFontStyle(FontStyle.Regular, true);	
			// Set push button
			buttonSelect.Pushed		= (_canvas.ActiveUtil == Canvas.UtilType.UtilSelect);
			buttonDirectLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilLine);
			buttonSingleLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilSingle);
			buttonDoubleLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilDoubleLine);
			buttonFreeLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilFreeLine);
			buttonEraser.Pushed		= (_canvas.ActiveUtil == Canvas.UtilType.UtilEraser);
			buttonText.Pushed = (_canvas.ActiveUtil == Canvas.UtilType.UtilText);
			buttonDoubleSquare.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilLineFont);
			// canvas setting
			Rectangle r = this.Bounds;
			// Canvas bounds are the form bounds moved one pixel right and down and shrunk by one,
			// e.g. 0,0,1920,1080 becomes 1,1,1919,1079.
			r.X = r.X+1;
			r.Y = r.Y+1;
			r.Width = r.Width -1;
			r.Height = r.Height - 1;
			_canvas.OwnerBounds = r;
		}

		/// <summary>
		/// Each activation captures the desktop again, so drawing happens over what was on screen
		/// at that moment, then shows the toolbar and restores full-screen bounds.
		/// </summary>
		private void MarkerToolCanvas_Activated(object sender, EventArgs e)
		{ 
			_canvas.SetBackgroundImage(GetScreenShot(),false,false);
			toolBar.Show();
			this.Bounds = Screen.PrimaryScreen.Bounds;
		}

		/// <summary>
		/// Hides the toolbar and minimizes the form whenever it loses activation; buttonClearClick
		/// raises this event to get the same effect.
		/// </summary>
		private void MarkerToolCanvas_Deactivate(object sender, EventArgs e)
		{
			toolBar.Hide();
			this.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Tells the owner the marker has closed; exceptions from the owner are swallowed so they
		/// do not escape the closing form.
		/// </summary>
		private void MarkerToolCanvas_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// Event Close
				_owner.OnMarkerClosed();
			}
			catch(System.Exception)
			{
				// Exception
			}
		}
		#endregion

		#region Context Menu Operations

		/// <summary>
		/// Builds eight owner-drawn items for the double-square drop-down; item index i stands for
		/// pointer image i and line-menu image i.
		/// </summary>
		private void makeContextMenu()
		{
			// ---------------------------
			// 項目初期化
			// ---------------------------
			for( int i= 0 ;i <= 7;i++ )
			{
				// Make menu Item
				MenuItem item = new MenuItem();
				item.OwnerDraw = true;
				item.DrawItem +=new DrawItemEventHandler(drawFontList);
				item.MeasureItem +=new MeasureItemEventHandler(measureFontItem);
				item.Click +=new EventHandler(fontMenuSelect);
				// Font Form
				contextMenuFont.MenuItems.Add(item);
			}
			// Slot 7 starts with the first line-menu image.
			imageListToolBar.Images[7] = imageListLineMenu.Images[0];	// Set button image
			// Set as drop down mode
			buttonDoubleSquare.ImageIndex = 7;
			buttonDoubleSquare.DropDownMenu = contextMenuFont;
			// Refresh toolbar
			toolBar.Refresh();
		}

		private void measureFontItem( object sender, MeasureItemEventArgs e )
		{
			// Set width and height
			e.ItemHeight = 16*2;	// Font height
			// Items are 32 pixels high for the 32x32 pointer pictures drawn by drawFontList.
			e.ItemWidth  = 20;		// Width
		}

		private void drawFontList( object sender, DrawItemEventArgs e )
		{
			// Picture area is 32x32 at the item's top left, matching imageListPointer's image
			// size.
			Rectangle	r	= new Rectangle(e.Bounds.X,e.Bounds.Y,32,32);
			MenuItem	item = (MenuItem)sender;
			Brush		brush;
			// Change back ground and letter color
			if((e.State & DrawItemState.Selected) == 0)
			{
				brush = new SolidBrush(SystemColors.Control);
			}
			else
			{
				brush = new SolidBrush(SystemColors.Highlight);
			}
			// fill rectangle
			e.Graphics.FillRectangle(brush,e.Bounds);
			// Draw imageList
			switch(item.Index)
			{
				// Each case draws pointer image item.Index; an index above 7 draws no picture,
				// only the background.
				case 0:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 1:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 2:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 3:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 4:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 5:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 6:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
				case 7:
					e.Graphics.DrawImage(imageListPointer.Images[item.Index],r);
					break;
			}
			// Release brush
			brush.Dispose();
		}

		/// <summary>
		/// Picking a pointer updates three things by the same index: toolbar slot 7, the canvas
		/// pointer image and the active tool, which becomes UtilLineFont; the pushed states are
		/// then resynced.
		/// </summary>
		private void fontMenuSelect(Object sender,EventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			// Copy menu's image
			imageListToolBar.Images[7] = imageListLineMenu.Images[item.Index];
			// change button image
			buttonDoubleSquare.ImageIndex = 7;
			_canvas.SetPointerImage(imageListPointer.Images[item.Index],true);
			_canvas.SetActiveUtil(Canvas.UtilType.UtilLineFont);
			// Refresh toolbar
			toolBar.Refresh();
			// Set push button
			buttonSelect.Pushed		= (_canvas.ActiveUtil == Canvas.UtilType.UtilSelect);
			buttonDirectLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilLine);
			buttonSingleLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilSingle);
			buttonDoubleLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilDoubleLine);
			buttonFreeLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilFreeLine);
			buttonEraser.Pushed		= (_canvas.ActiveUtil == Canvas.UtilType.UtilEraser);
			buttonText.Pushed = (_canvas.ActiveUtil == Canvas.UtilType.UtilText);
			buttonDoubleSquare.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilLineFont);
		}

		#region color context menu operations
		/// <summary>
		/// Adds forty swatch items, eight per pass over five passes; the first item of each pass
		/// has Break set, so each pass opens a new column and index runs down the columns, e.g.
		/// column 3, row 2 is index 2*8 + 1 = 17.
		/// </summary>
		private void makeLineColorContextMenu()
		{
			// ---------------------------
			// メニュ −項目作成
			// ---------------------------
			for( int i= 0 ;i <= 4;i++ )
			{
				// New Menu Item
				MenuItem item1 = new MenuItem();
				// Set behavior
				item1.OwnerDraw = true;
				// Add event handler
				item1.DrawItem +=new DrawItemEventHandler(drawColorList);
				item1.MeasureItem +=new MeasureItemEventHandler(measureColorItem);
				item1.Click +=new EventHandler(colorMenuSelect);
                // Break is set on this first item of the pass, so it begins a new column.
                contextMenuColor.MenuItems.Add(item1);
                // start a new column
                item1.Break = true;

                // The next seven items repeat the same setup without Break, filling the rest of
                // the column.
                MenuItem item2 = new MenuItem();
                item2.OwnerDraw = true;
                item2.DrawItem += new DrawItemEventHandler(drawColorList);
                item2.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item2.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item2);

                MenuItem item3 = new MenuItem();
                item3.OwnerDraw = true;
                item3.DrawItem += new DrawItemEventHandler(drawColorList);
                item3.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item3.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item3);

                MenuItem item4 = new MenuItem();
                item4.OwnerDraw = true;
                item4.DrawItem += new DrawItemEventHandler(drawColorList);
                item4.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item4.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item4);

                MenuItem item5 = new MenuItem();
                item5.OwnerDraw = true;
                item5.DrawItem += new DrawItemEventHandler(drawColorList);
                item5.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item5.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item5);

                MenuItem item6 = new MenuItem();
                item6.OwnerDraw = true;
                item6.DrawItem += new DrawItemEventHandler(drawColorList);
                item6.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item6.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item6);

                MenuItem item7 = new MenuItem();
                item7.OwnerDraw = true;
                item7.DrawItem += new DrawItemEventHandler(drawColorList);
                item7.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item7.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item7);

                MenuItem item8 = new MenuItem();
                item8.OwnerDraw = true;
                item8.DrawItem += new DrawItemEventHandler(drawColorList);
                item8.MeasureItem += new MeasureItemEventHandler(measureColorItem);
                item8.Click += new EventHandler(colorMenuSelect);
                contextMenuColor.MenuItems.Add(item8);
			}
			// ---------------------------
			// set button image
			// ---------------------------
			imageListToolBar.Images[8] = imageListColor.Images[0];
			// Attaching the menu lets the drop-down arrow open it; slot 8 starts with color image
			// 0 until Load replaces it.
			buttonLineColor.DropDownMenu = contextMenuColor;
			buttonLineColor.ImageIndex = 8;
			toolBar.Refresh();
		}

		private void measureColorItem( object sender, MeasureItemEventArgs e )
		{
			// Set width and height
			e.ItemHeight = 16;	// Font height
			// 16x16 cells hold the 14x14 swatch.
			e.ItemWidth  = 16;	// Width
		}

		private void drawColorList( object sender, DrawItemEventArgs e )
		{
			// Local variable
			Brush brush;
			// Get rectangle
			Rectangle	r = e.Bounds;
			// Calculate offset
			int cx = r.X - 3;
			// Swatch is 14x14, one pixel down and three pixels left of the item bounds, inside the
			// 16x16 background filled four pixels left.
			Rectangle	r2	= new Rectangle(cx,r.Y + 1,14,14);
			MenuItem	item = (MenuItem)sender;
			// if in the item
			if((e.State & DrawItemState.Selected) == 0)
			{
				brush = new SolidBrush(SystemColors.Control);
			}
			else
			{
				brush = new SolidBrush(SystemColors.Highlight);
			}
			// fill rectangle
			e.Graphics.FillRectangle(brush,new Rectangle(e.Bounds.X-4,e.Bounds.Y,16,16));
			brush.Dispose();
			// Draw inside color
			brush = new SolidBrush(_colors[item.Index]);
            // Swatch color is looked up by item index, so the items and _colors must stay in step.
            e.Graphics.FillRectangle(brush,r2);
            
			brush.Dispose();
		}

		private void colorMenuSelect(Object sender,EventArgs e)
		{
			// Declare local variables
			MenuItem item		= (MenuItem)sender;
			// One index picks both the pen color and the button image, e.g. index 16 selects red
			// and color image 16.
			Color color			= _colors[item.Index];
			// Set color
			_canvas.SetPenColor(color,true);
			// Change toolbar button image
			imageListToolBar.Images[8] = imageListColor.Images[item.Index];
			buttonLineColor.ImageIndex = 8;
			toolBar.Refresh();
		}
		#endregion

		#region width context menu operations
		private void makeLineWidthContextMenu()
		{
			// Ten items whose index i stands for width i+1.
			for( int i= 0 ;i <= 9;i++ )
			{
				MenuItem item = new MenuItem();
				item.OwnerDraw = true;
				item.DrawItem +=new DrawItemEventHandler(drawWidthList);
				item.MeasureItem +=new MeasureItemEventHandler(measureWidthItem);
				item.Click +=new EventHandler(widthMenuSelect);
				contextMenuWidth.MenuItems.Add(item);
			}
			// ---------------------------
			imageListToolBar.Images[9] = imageListWidth.Images[0];
			buttonLineWidth.DropDownMenu = contextMenuWidth;
			buttonLineWidth.ImageIndex = 9;
			toolBar.Refresh();
		}

		private void measureWidthItem( object sender, MeasureItemEventArgs e )
		{

			// Set width and height
			e.ItemHeight = 16+4;	// Font height
			// 20x20 cells hold a sample line up to 10 pixels thick.
			e.ItemWidth  = 16+4;		// Width
		}

		private void drawWidthList( object sender, DrawItemEventArgs e )
		{
			int	x		= e.Bounds.X;
			int y		= e.Bounds.Y + 1;
			// Sample area is inset one pixel at top and bottom and two pixels narrower.
			int width	= e.Bounds.Width - 2;
			int height	= e.Bounds.Height - 2;
			Rectangle	r	= new Rectangle(x,y,width,height);
			MenuItem	item= (MenuItem)sender;
			Pen			p;
			Brush		brush;
			// change pen attribute
			if((e.State & DrawItemState.Selected) == 0)
			{
				// Sample pen width equals the width the item selects, index + 1; black on the
				// normal background, white on the highlight.
				p = new Pen(Color.Black,item.Index+1);
				brush = new SolidBrush(SystemColors.Control);
			}
			else
			{
				p = new Pen(Color.White,item.Index+1);
				brush = new SolidBrush(SystemColors.Highlight);
			}
			// fill rectangle
			e.Graphics.FillRectangle(brush,e.Bounds);
			// The sample line sits at the vertical middle: with bounds Y 0 and height 20, r runs
			// from 1 to 19 and the line is at 19 - 18/2 = 10.
			brush.Dispose();
			// calculate y coordinate
			int		ay	   = r.Bottom - r.Height/2;
			// draw sample line
			e.Graphics.DrawLine(p,new Point(r.X +4,ay),new Point(r.X+r.Width-2,ay));
			// Release pen
			p.Dispose();
		}

		private void widthMenuSelect(Object sender,EventArgs e)
		{
			MenuItem item =(MenuItem)sender;
			// Item index 0 to 9 maps to width 1 to 10, and the button image is width - 1, e.g.
			// index 4 gives width 5 and image 4.
			int width = item.Index+1;
			_canvas.SetPenWidth(width,true);
			// Change image
			imageListToolBar.Images[9] = imageListWidth.Images[width-1];
			buttonLineWidth.ImageIndex = 9;
			toolBar.Refresh();
            
		}
		#endregion
		#endregion

		#region ToolBar operations
		//---------------------------------------------------------------
		// private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		//---------------------------------------------------------------
		// onclick event of toolbar
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	object sender				object using
		//				ToolBarButtonClickEventArgs	event parameters
		//---------------------------------------------------------------
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{

			// button1 (separator)
			// buttonSelect 
			if(e.Button == buttonSelect)
			{
				// Each tool button only changes the canvas's active tool; which button looks
				// pushed is read back from the canvas below.
				buttonSelectClick();
			}
			// buttonDirectLine
			else if(e.Button == buttonDirectLine)
			{
				buttonDirectLineClick();
			}
			// buttonSingleLine
			else if(e.Button == buttonSingleLine)
			{
				buttonSingleLineClick();
			}
			// buttonDoubleLine
			else if(e.Button == buttonDoubleLine)
			{
				buttonDoubleLineClick();
			}
			// buttonFreeLine
			else if(e.Button == buttonFreeLine)
			{
				buttonFreeLineClick();
			}
			// buttonEraser
			else if(e.Button == buttonEraser)
			{
				buttonEraserClick();
			}
			// buttonText
			else if(e.Button == buttonText)
			{
				buttonTextClick();
			}
			// buttonDoubleSquare
			else if(e.Button == buttonDoubleSquare)
			{
				buttonDoubleSquareClick();
			}
			// buttonRefresh
			else if(e.Button == buttonRefresh)
			{
				buttonRefreshClick();
			}
			// buttonClear
			else if(e.Button == buttonClear)
			{
				buttonClearClick();
			}
			// buttonExit
			else if(e.Button == buttonExit)
			{
				// The color and width buttons have no branch; only their drop-down menus act.
				buttonExitClick();
			}
			// Set push button
			buttonSelect.Pushed		= (_canvas.ActiveUtil == Canvas.UtilType.UtilSelect);
			// All eight tool buttons are recomputed after every click, including Refresh, Clear or
			// a separator, so only the button matching the canvas's active tool stays pushed, and
			// none if no button matches.
			buttonDirectLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilLine);
			buttonSingleLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilSingle);
			buttonDoubleLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilDoubleLine);
			buttonFreeLine.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilFreeLine);
			buttonEraser.Pushed		= (_canvas.ActiveUtil == Canvas.UtilType.UtilEraser);
			buttonText.Pushed = (_canvas.ActiveUtil == Canvas.UtilType.UtilText);
			buttonDoubleSquare.Pushed	= (_canvas.ActiveUtil == Canvas.UtilType.UtilLineFont);
		}
		//---------------------------------------------------------------
		// Mouse down event handler
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	object sender					Object using
		//				MouseEventArgs e				Mouse Information
		//---------------------------------------------------------------
		private void toolBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// if left click
			if(e.Button == MouseButtons.Left)
			{
				// Saved on every left press, not only on the grip, because mouse-up restores it
				// unconditionally.
				_oldCursor = System.Windows.Forms.Cursor.Current;
				_prevPos = new Point(e.X,e.Y);
				// if init area
				if(buttonInit.Rectangle.Contains(_prevPos))
				{
					// Only a press inside the leading separator starts a drag.
					_flgDragToolBar = true;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
				}
			}
		}
		//---------------------------------------------------------------
		// tool bar mouse move event handler
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	object sender				object using
		//				MouseEventArgs e			mouse information
		//---------------------------------------------------------------
		private void toolBar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// if left button down and flgDrag
			if(e.Button == MouseButtons.Left && _flgDragToolBar == true)
			{
				// Offset from the press point; the toolbar moves with the panel, so after each
				// step the pointer is back over the same toolbar point, e.g. a grab at x 5 and a
				// 20-pixel move right gives e.X 25, offset 20, then x 5 again.
				Point p = new Point(e.X - _prevPos.X,e.Y - _prevPos.Y);
				this.panel1.Location = new Point(this.panel1.Location.X + p.X,this.panel1.Location.Y + p.Y);
				// change pos
				if(!this.Bounds.Contains(panel1.Left,this.Bounds.Y))
				{
					// move toolbar to left
					panel1.Left = this.Bounds.Left;
				}
				// limit right
				if(!this.Bounds.Contains(panel1.Right,this.Bounds.Y))
				{
					// move toolbar from right
					panel1.Left = this.Bounds.Right - panel1.Width;
				}
				// limit top
				if(!this.Bounds.Contains(this.Bounds.X,panel1.Top))
				{
					// Each edge is checked against the form bounds separately; Rectangle.Contains
					// treats the Right and Bottom lines as outside, so a panel ending exactly on
					// the right or bottom edge is set to that same flush position again.
					panel1.Top = this.Bounds.Top;
				}
				// limit bottom
				if(!this.Bounds.Contains(this.Bounds.X, panel1.Bottom))
				{
					// e.g. on a form 1080 high, a 28-high panel whose bottom passes 1080 ends with
					// its top at 1052.
					panel1.Top = this.Bounds.Bottom - panel1.Height;
				}
				// Refresh
				this.Refresh();
			}
			// if init area
			if(buttonInit.Rectangle.Contains(e.X,e.Y))
			{
				// The move cursor shows whenever the pointer is over the grip, dragging or not.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
			}
		}

		/// <summary>
		/// Any mouse-up on the toolbar ends a drag, including one that never started.
		/// </summary>
		private void toolBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// off
			_flgDragToolBar = false;
			// restore cursor
			System.Windows.Forms.Cursor.Current = _oldCursor;
		} 
		#endregion

		#region button click event handlers
		//---------------------------------------------------------------
		// void buttonSelectClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonSelectClick()
		{
			// Set select mode
			_canvas.SetActiveUtil(Canvas.UtilType.UtilSelect);
		}
		//---------------------------------------------------------------
		// void buttonDirectLineClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonDirectLineClick()
		{
			// Set line mode
			_canvas.SetActiveUtil(Canvas.UtilType.UtilLine);
		}
		//---------------------------------------------------------------
		// void buttonSingleLineClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonSingleLineClick()
		{
			// Set single line mode
			_canvas.SetActiveUtil(Canvas.UtilType.UtilSingle);
		}
		//---------------------------------------------------------------
		// void buttonDoubleLineClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonDoubleLineClick()
		{
			// Set double line mode
			_canvas.SetActiveUtil(Canvas.UtilType.UtilDoubleLine);
		}
		//---------------------------------------------------------------
		// void ButtonFreeLineClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonFreeLineClick()
		{
			// Set freeline mode
			_canvas.SetActiveUtil(Canvas.UtilType.UtilFreeLine);
		}
		//---------------------------------------------------------------
		// void buttonEraserClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonEraserClick()
		{
			// Change line erase
			_canvas.SetActiveUtil(Canvas.UtilType.UtilEraser);
		}
		//---------------------------------------------------------------
		// void buttonDoubleSquareClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonDoubleSquareClick()
		{
			// Sets the same tool as fontMenuSelect but leaves the pointer image as it is.
			_canvas.SetActiveUtil(Canvas.UtilType.UtilLineFont);
		}
		//---------------------------------------------------------------
		// void buttonTextClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonTextClick()
		{
			_canvas.SetActiveUtil(Canvas.UtilType.UtilText);
		}
		//---------------------------------------------------------------
		// void buttonRefreshClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonRefreshClick()
		{
			// Removes the drawn graphics from the canvas, then repaints it to show the result.
			_canvas.ClearGraphList();
			this._canvas.Refresh();
		}
		//---------------------------------------------------------------
		// void buttonClearClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonClearClick()
		{
 			// Raises Deactivate directly, so the toolbar hides and the form minimizes as if
 			// activation had moved elsewhere.
 			this.OnDeactivate(new System.EventArgs());
 		}
		//---------------------------------------------------------------
		// void buttonExitClick()
		//---------------------------------------------------------------
		// OUTPUT:	none
		//---------------------------------------------------------------
		// INPUT:	none
		//---------------------------------------------------------------
		private void buttonExitClick()
		{
			// Same shutdown as Stop: Close raises Closing and so notifies the owner, then the
			// dialog thread is interrupted; exceptions are swallowed.
			try
			{
				// Exit
				this.Close();
				// Kill Thread
				this._thread.Interrupt();
			}
			catch(System.Exception)
			{

			}
		}
        #endregion

        #region Canvas Event Handlers

        /*-------------------------------------------------------------
		 * 機能	    ：グラフィック追加のイベントハンドラ
		 *-------------------------------------------------------------*/
        private void _canvas_GraphAddedHandler(GraphBase graphic)
        {
        }

        /*-------------------------------------------------------------
         * 機能	    ：グラフィック変更のイベントハンドラ
         *-------------------------------------------------------------*/
        private void _canvas_GraphChangedHandler(ArrayList graphList)
        {
        }

        /*-------------------------------------------------------------
            * 機能	    ：アンドゥ有効／無効のイベントハンドラ
            *-------------------------------------------------------------*/
        private void _canvas_UndoEnabledHandler(bool sender)
        {
        }

        /*-------------------------------------------------------------
         * 機能	    ：コンテキストメニューのイベントハンドラ
         *-------------------------------------------------------------*/
        private void _canvas_ShowContextMenu( int type, Point point)
        {
        }

        /*-------------------------------------------------------------
         * 機能	    ：ペースト有効／無効のイベントハンドラ
         *-------------------------------------------------------------*/
        private void _canvas_PasteEnabledHandler(bool sender)
        {
        }

		#endregion

		#region locale method

		/// <summary>
		/// Always uses the MarkerTool resource set; the tooltips change only when the probe string
		/// is found, otherwise the texts set in InitializeComponent stay.
		/// </summary>
		private void setLocale()
		{
			// Default
			_resourceFile = "MarkerTool";
			// error check
			if(_language == null)
			{
				// Default Language
				_language = "en-US";
			}
			// Set Locale
			if(setLocalCulture(_language))
			{
				// Localize
				LocalizeUITexts();
			}
		}

		/// <summary>
		/// Sets the calling thread's UI culture and builds a manager reading MarkerTool resources
		/// from the current directory, then probes mt_tb_select. A found string compares greater
		/// than null, so the else branch gives true; a missing key yields null, calling CompareTo
		/// on it throws, and the catch gives false, as does an unknown culture name.
		/// </summary>
		public bool setLocalCulture(string cult)
		{
			bool rv = false;
			try
			{
				// ロケール設定
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cult);
				// Resorce生成
				_resourceManager = ResourceManager.CreateFileBasedResourceManager(_resourceFile,System.IO.Directory.GetCurrentDirectory(), null);
				// リソースが見つからない場合
				if(getResourceString("mt_tb_select").CompareTo(null) == 0)
				{
					// デフォルトで設定
					rv = false;
				}
				else
				{
					rv = true;
				}
			}
			catch(System.Exception)
			{
				// リソースが見つからない場合
				rv = false;
			}
			return rv;
		}

		/// <summary>
		/// Overwrites all thirteen tooltips from their resource keys; a key missing from the set
		/// leaves that tooltip null.
		/// </summary>
		public void LocalizeUITexts()
		{
			this.buttonSelect.ToolTipText = getResourceString("mt_tb_select");
			this.buttonDirectLine.ToolTipText = getResourceString("mt_tb_direct_line");
			this.buttonSingleLine.ToolTipText = getResourceString("mt_tb_single_line");
			this.buttonDoubleLine.ToolTipText = getResourceString("mt_tb_double_line");
			this.buttonFreeLine.ToolTipText = getResourceString("mt_tb_free_line");
			this.buttonEraser.ToolTipText = getResourceString("mt_tb_erace");
			this.buttonText.ToolTipText = getResourceString("mt_tb_font");
			this.buttonDoubleSquare.ToolTipText = getResourceString("mt_tb_dsquare");
			this.buttonLineColor.ToolTipText = getResourceString("mt_tb_linecolor");
			this.buttonLineWidth.ToolTipText = getResourceString("mt_tb_lineswidth");
			this.buttonRefresh.ToolTipText = getResourceString("mt_tb_refreash");
			this.buttonClear.ToolTipText = getResourceString("mt_tb_clear");
			this.buttonExit.ToolTipText = getResourceString("mt_tb_close");
		}

		/// <summary>
		/// Returns null instead of throwing, both for a missing key and when the manager is unset
		/// or its resource file cannot be read.
		/// </summary>
		private string getResourceString(string name)
		{
			string str = null;
			try
			{
				// 文字列の取得
				str = _resourceManager.GetString(name);
			}
			catch(System.Exception)
			{
				// リドースが見つからない場合
				str = null;
			}
			return str;
		}
		#endregion 

	}
}
