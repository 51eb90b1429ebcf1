/* Stand-in for the Windows desktop (host program, not rebuilt): the state that user32.dll keeps and
 * gdi32.dll reads. One virtual desktop of monitors, a background colour, top-level windows in
 * z-order (the first is topmost), the cursor and the mouse buttons. */
#ifndef DESKTOP_H
#define DESKTOP_H

#include <stdint.h>

#define CLR_INVALID 0xFFFFFFFFu

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

/* The colour (0x00BBGGRR) shown at a desktop point: the topmost visible painted window there,
 * else the background; CLR_INVALID off every monitor. */
uint32_t desktop_pixel(int32_t x, int32_t y);

/* Paints the desktop region (x, y, width, height) into rows of `stride` pixels at `out`, as
 * desktop_pixel would give each pixel, with 0 off every monitor. */
void desktop_copy_region(int32_t x, int32_t y, int32_t width, int32_t height, uint32_t *out, int32_t stride);

#endif
