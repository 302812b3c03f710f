/*
 * Stand-in for the Windows gdi32.dll and user32.dll calls with which MarkerToolCanvas captures
 * the desktop: BitBlt, CreateCompatibleBitmap, CreateCompatibleDC, DeleteDC, DeleteObject,
 * SelectObject, GetDesktopWindow, GetWindowDC, ReleaseDC and GetWindowRect, for Mono on X11.
 * The desktop window is the X root window, a bitmap is a libgdiplus bitmap (what Mono's
 * Image.FromHbitmap reads) and BitBlt copies the screen's pixels into it with XGetImage.
 * MarkerTool.dll.config maps both DLL names to this library.
 */
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

/* The libgdiplus calls used here, as libgdiplus exports them. */
typedef struct { int X, Y, Width, Height; } GpRect;
typedef struct { unsigned int Width, Height; int Stride; int PixelFormat; void *Scan0; uintptr_t Reserved; } BitmapData;
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapLockBits(void *bitmap, const GpRect *rect, unsigned int flags, int format, BitmapData *data);
int GdipBitmapUnlockBits(void *bitmap, BitmapData *data);
int GdipDisposeImage(void *image);

#define PIXEL_FORMAT_32BPP_RGB 0x00022009
#define IMAGE_LOCK_MODE_WRITE 2

/* A device context: the window it reads from and the bitmap selected into it. */
typedef struct { Window window; void *bitmap; } DC;
typedef struct { int left, top, right, bottom; } RECT;

static Display *display(void)
{
	static Display *connection = NULL;
	if (connection == NULL)
		connection = XOpenDisplay(NULL);
	return connection;
}

void *GetDesktopWindow(void)
{
	return (void *)DefaultRootWindow(display());
}

void *GetWindowDC(void *window)
{
	DC *dc = calloc(1, sizeof(DC));
	dc->window = (Window)window;
	return dc;
}

void *CreateCompatibleDC(void *dc)
{
	return calloc(1, sizeof(DC));
}

int ReleaseDC(void *window, DC *dc)
{
	free(dc);
	return 1;
}

int DeleteDC(DC *dc)
{
	free(dc);
	return 1;
}

void *GetWindowRect(void *window, RECT *rect)
{
	Window root;
	int x, y;
	unsigned int width, height, border, depth;
	if (!XGetGeometry(display(), (Window)window, &root, &x, &y, &width, &height, &border, &depth))
		return NULL;
	rect->left = x;
	rect->top = y;
	rect->right = x + (int)width;
	rect->bottom = y + (int)height;
	return (void *)1;
}

void *CreateCompatibleBitmap(void *dc, int width, int height)
{
	void *bitmap = NULL;
	GdipCreateBitmapFromScan0(width, height, 0, PIXEL_FORMAT_32BPP_RGB, NULL, &bitmap);
	return bitmap;
}

void *SelectObject(DC *dc, void *object)
{
	void *old = dc->bitmap;
	dc->bitmap = object;
	return old;
}

int DeleteObject(void *object)
{
	return GdipDisposeImage(object) == 0;
}

/* Copies the source window's pixels into the destination's bitmap; the only raster operation
 * the caller uses is SRCCOPY. */
int BitBlt(DC *dest, int x, int y, int width, int height, DC *source, int sourceX, int sourceY, unsigned int rop)
{
	GpRect rect = { x, y, width, height };
	BitmapData data;
	XImage *image = XGetImage(display(), source->window, sourceX, sourceY, width, height, AllPlanes, ZPixmap);
	if (image == NULL)
		return 0;
	if (GdipBitmapLockBits(dest->bitmap, &rect, IMAGE_LOCK_MODE_WRITE, PIXEL_FORMAT_32BPP_RGB, &data) == 0)
	{
		for (int row = 0; row < height; row++)
		{
			uint32_t *line = (uint32_t *)((char *)data.Scan0 + row * data.Stride);
			for (int column = 0; column < width; column++)
				line[column] = 0xFF000000u | (uint32_t)XGetPixel(image, column, row);
		}
		GdipBitmapUnlockBits(dest->bitmap, &data);
	}
	XDestroyImage(image);
	return 1;
}
