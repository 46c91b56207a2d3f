/* Stand-in for shell32.dll on this host: SHGetFileInfo hands back a real icon handle (a GDI+
 * icon, as Mono's System.Drawing uses them) for an existing file, coloured after the file's
 * first bytes, 16x16 with SHGFI_SMALLICON and 32x32 without. Returns 0 for a missing file. A backslash
 * in the path is a folder separator, as MONO_IOMAP=all makes it for the program's own file access. */
#include <stdio.h>
#include <stdint.h>

#define SHGFI_ICON 0x100
#define SHGFI_SMALLICON 0x1
#define PixelFormat32bppARGB 0x26200A

typedef struct { void *hIcon; int iIcon; unsigned int dwAttributes; } SHFILEINFO;

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, uint32_t argb);
int GdipCreateHICONFromBitmap(void *bitmap, void **hicon);
int GdipDisposeImage(void *image);

uintptr_t SHGetFileInfo(const char *path, unsigned int attributes, SHFILEINFO *info, unsigned int size, unsigned int flags)
{
    char unixPath[4096];
    FILE *file;
    uint32_t colour = 0x808080;
    int c, i, n = (flags & SHGFI_SMALLICON) ? 16 : 32;
    void *bitmap = NULL;

    if (!path)
        return 0;
    for (i = 0; path[i] && i < (int)sizeof unixPath - 1; i++)
        unixPath[i] = path[i] == '\\' ? '/' : path[i];
    unixPath[i] = 0;
    if (!(file = fopen(unixPath, "rb")))
        return 0;
    for (i = 0; i < 64 && (c = fgetc(file)) != EOF; i++)
        colour = colour * 31 + (uint32_t)c;
    fclose(file);
    info->hIcon = NULL;
    info->iIcon = 0;
    info->dwAttributes = attributes;
    if ((flags & SHGFI_ICON) && GdipCreateBitmapFromScan0(n, n, 0, PixelFormat32bppARGB, NULL, &bitmap) == 0) {
        for (i = 0; i < n * n; i++)
            GdipBitmapSetPixel(bitmap, i % n, i / n, 0xFF000000u | (colour & 0xFFFFFFu));
        GdipCreateHICONFromBitmap(bitmap, &info->hIcon);
        GdipDisposeImage(bitmap);
    }
    return 1;
}
