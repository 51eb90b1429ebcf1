/* Stand-in for dwmapi.dll (the Windows desktop, not rebuilt): the desktop window manager call the
 * game makes, on the virtual desktop that user32.dll keeps. */
#include <stdint.h>

typedef struct { int32_t left, right, top, bottom; } MARGINS;

void desktop_make_glass(void *hwnd);

/* Negative margins extend the frame over the whole window: it becomes a sheet of glass. */
int32_t DwmExtendFrameIntoClientArea(void *hwnd, const MARGINS *margins)
{
    if (!hwnd || !margins) return (int32_t)0x80070057; /* E_INVALIDARG */
    if (margins->left < 0 || margins->right < 0 || margins->top < 0 || margins->bottom < 0) desktop_make_glass(hwnd);
    return 0;
}
