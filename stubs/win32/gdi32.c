/* Stand-in for gdi32.dll (the Windows desktop, not rebuilt): device contexts and bitmaps over the
 * virtual desktop that user32.dll keeps. The screen DC is handle 1; memory DCs and bitmaps are
 * allocated here. */
#include <stdlib.h>
#include <string.h>
#include "desktop.h"

#define SCREEN_DC ((void *)(intptr_t)1)

typedef struct Bitmap {
    int magic;
    int width, height;
    uint32_t *pixels;
} Bitmap;

typedef struct MemoryDC {
    int magic;
    Bitmap *selected;
    Bitmap initial;
} MemoryDC;

enum { BITMAP_MAGIC = 0x424d5031, DC_MAGIC = 0x44435031 };

void *CreateCompatibleDC(void *hdc)
{
    MemoryDC *dc = calloc(1, sizeof(MemoryDC));
    dc->magic = DC_MAGIC;
    dc->initial = (Bitmap){BITMAP_MAGIC, 1, 1, calloc(1, sizeof(uint32_t))};
    dc->selected = &dc->initial;
    return dc;
}

void *CreateCompatibleBitmap(void *hdc, int width, int height)
{
    if (width <= 0 || height <= 0) return NULL;
    Bitmap *bitmap = calloc(1, sizeof(Bitmap));
    *bitmap = (Bitmap){BITMAP_MAGIC, width, height, calloc((size_t)width * height, sizeof(uint32_t))};
    return bitmap;
}

void *SelectObject(void *hdc, void *object)
{
    MemoryDC *dc = hdc;
    Bitmap *bitmap = object;
    if (!dc || hdc == SCREEN_DC || dc->magic != DC_MAGIC || !bitmap || bitmap->magic != BITMAP_MAGIC) return NULL;
    Bitmap *previous = dc->selected;
    dc->selected = bitmap;
    return previous;
}

static uint32_t read_pixel(void *hdc, int x, int y)
{
    if (hdc == SCREEN_DC) return desktop_pixel(x, y);
    MemoryDC *dc = hdc;
    if (!dc || dc->magic != DC_MAGIC) return CLR_INVALID;
    Bitmap *b = dc->selected;
    if (x < 0 || y < 0 || x >= b->width || y >= b->height) return CLR_INVALID;
    return b->pixels[(size_t)y * b->width + x];
}

/* Copies a block of pixels; only copying (SRCCOPY) is done. */
int BitBlt(void *dest, int x_dest, int y_dest, int width, int height, void *src, int x_src, int y_src, uint32_t rop)
{
    MemoryDC *dc = dest;
    if (!dc || dest == SCREEN_DC || dc->magic != DC_MAGIC) return 0;
    Bitmap *b = dc->selected;
    if (src == SCREEN_DC) {
        /* Clip to the bitmap, then paint the screen region straight into it. */
        if (x_dest < 0) { x_src -= x_dest; width += x_dest; x_dest = 0; }
        if (y_dest < 0) { y_src -= y_dest; height += y_dest; y_dest = 0; }
        if (x_dest + width > b->width) width = b->width - x_dest;
        if (y_dest + height > b->height) height = b->height - y_dest;
        if (width > 0 && height > 0) desktop_copy_region(x_src, y_src, width, height, b->pixels + (size_t)y_dest * b->width + x_dest, b->width);
        return 1;
    }
    for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
            int tx = x_dest + x, ty = y_dest + y;
            if (tx < 0 || ty < 0 || tx >= b->width || ty >= b->height) continue;
            uint32_t colour = read_pixel(src, x_src + x, y_src + y);
            b->pixels[(size_t)ty * b->width + tx] = colour == CLR_INVALID ? 0 : colour;
        }
    }
    return 1;
}

uint32_t GetPixel(void *hdc, int x, int y)
{
    return read_pixel(hdc, x, y);
}

int DeleteObject(void *object)
{
    Bitmap *bitmap = object;
    if (!bitmap || bitmap->magic != BITMAP_MAGIC) return 0;
    bitmap->magic = 0;
    free(bitmap->pixels);
    free(bitmap);
    return 1;
}

int DeleteDC(void *hdc)
{
    MemoryDC *dc = hdc;
    if (!dc || hdc == SCREEN_DC || dc->magic != DC_MAGIC) return 0;
    dc->magic = 0;
    free(dc->initial.pixels);
    free(dc);
    return 1;
}
