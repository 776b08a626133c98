/* Stand-in for Windows' user32.dll under Mono: PrintWindow copies a window into a device context.
   Under Mono a Form's Handle is its X11 window, and Graphics.GetHdc() hands over libgdiplus's Graphics,
   which stays busy until released: the window is read with XGetImage, the Graphics released, the pixels
   drawn with GdipDrawImageI, and the Graphics taken again so that the caller's ReleaseHdc still pairs. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

#define PixelFormat32bppRGB 0x00022009

int PrintWindow(unsigned long hwnd, void *hdc, unsigned flags)
{
    void *gdip = dlopen("libgdiplus.so.0", RTLD_NOW);
    if (!gdip) return 0;
    int (*releaseDC)(void *, void *) = (int (*)(void *, void *))dlsym(gdip, "GdipReleaseDC");
    int (*getDC)(void *, void **) = (int (*)(void *, void **))dlsym(gdip, "GdipGetDC");
    int (*bitmap)(int, int, int, int, void *, void **) = (int (*)(int, int, int, int, void *, void **))dlsym(gdip, "GdipCreateBitmapFromScan0");
    int (*draw)(void *, void *, int, int) = (int (*)(void *, void *, int, int))dlsym(gdip, "GdipDrawImageI");
    int (*dispose)(void *) = (int (*)(void *))dlsym(gdip, "GdipDisposeImage");
    Display *d = XOpenDisplay(NULL);
    if (!d) return 0;
    XWindowAttributes a;
    XImage *img = XGetWindowAttributes(d, hwnd, &a) ? XGetImage(d, hwnd, 0, 0, a.width, a.height, AllPlanes, ZPixmap) : NULL;
    int ok = 0;
    if (img)
    {
        uint32_t *pixels = malloc((size_t)a.width * a.height * 4);
        for (int y = 0; y < a.height; y++)
            for (int x = 0; x < a.width; x++)
                pixels[y * a.width + x] = 0xFF000000u | (uint32_t)(XGetPixel(img, x, y) & 0xFFFFFF);
        void *bmp = NULL, *again = NULL;
        releaseDC(hdc, hdc);
        if (bitmap(a.width, a.height, a.width * 4, PixelFormat32bppRGB, pixels, &bmp) == 0)
        {
            ok = draw(hdc, bmp, 0, 0) == 0;
            dispose(bmp);
        }
        getDC(hdc, &again);
        free(pixels);
        XDestroyImage(img);
    }
    XCloseDisplay(d);
    (void)flags;
    return ok;
}
