/* Stand-in for user32.dll (the Windows desktop, not rebuilt): the Win32 calls the game makes, each
 * doing its job on one virtual desktop, plus desktop_* calls with which the start, the tests and a
 * user's try set that desktop up. */
#include <stdlib.h>
#include <string.h>
#include "desktop.h"

#define MAX_MONITORS 8
#define MAX_WINDOWS 64
#define MONITOR_DEFAULTTONULL 0
#define MONITOR_DEFAULTTOPRIMARY 1
#define VK_LBUTTON 1

typedef struct {
    int used;
    char title[256];
    int visible;
    RECT rect;
    uint32_t fill; /* CLR_INVALID: nothing painted, the desktop shows through */
    int32_t style;
    int32_t ex_style;
    int topmost;
    uint8_t alpha; /* layered opacity, 255 opaque */
} Window;

typedef struct {
    RECT rect;
    int32_t ex_style;
    int32_t topmost;
    int32_t alpha;
    int32_t glass;
} WindowState;

#define GWL_STYLE (-16)
#define GWL_EXSTYLE (-20)
#define WS_EX_TOPMOST 0x00000008
#define HWND_TOPMOST ((void *)(intptr_t)-1)
#define HWND_NOTOPMOST ((void *)(intptr_t)-2)
#define HWND_BOTTOM ((void *)(intptr_t)1)
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define SWP_NOZORDER 0x0004
#define SWP_SHOWWINDOW 0x0040
#define SWP_HIDEWINDOW 0x0080

typedef struct {
    uint32_t cbSize;
    RECT rcMonitor;
    RECT rcWork;
    uint32_t dwFlags;
} MONITORINFO;

static RECT monitors[MAX_MONITORS];
static int monitor_count;
static uint32_t background;
static Window windows[MAX_WINDOWS];
static int z_order[MAX_WINDOWS]; /* window indices, topmost first */
static int window_count;
static int active_window;
static POINT cursor;
static int buttons;
static int initialised;

void desktop_reset(void);

static void ensure(void)
{
    if (!initialised) desktop_reset();
}

/* Handles are index + 1, so that 0 stays the null handle. */
static Window *window_of(void *hwnd)
{
    intptr_t index = (intptr_t)hwnd - 1;
    if (index < 0 || index >= MAX_WINDOWS || !windows[index].used) return NULL;
    return &windows[index];
}

/* Takes the window out of the z-order and puts it back at the top of its band: topmost windows
 * above all others, the rest below them. */
static void place_on_top(int index)
{
    for (int i = 0; i < window_count; i++) {
        if (z_order[i] != index) continue;
        memmove(z_order + i, z_order + i + 1, (window_count - i - 1) * sizeof(int));
        window_count--;
        break;
    }
    int at = 0;
    if (!windows[index].topmost) {
        while (at < window_count && windows[z_order[at]].topmost) at++;
    }
    memmove(z_order + at + 1, z_order + at, (window_count - at) * sizeof(int));
    z_order[at] = index;
    window_count++;
}

static int contains(RECT r, int32_t x, int32_t y)
{
    return x >= r.left && x < r.right && y >= r.top && y < r.bottom;
}

void desktop_reset(void)
{
    memset(windows, 0, sizeof windows);
    window_count = 0;
    monitor_count = 1;
    monitors[0] = (RECT){0, 0, 1920, 1080};
    background = 0x00302020u;
    active_window = 0;
    cursor = (POINT){960, 540};
    buttons = 0;
    initialised = 1;
}

int desktop_add_monitor(int32_t left, int32_t top, int32_t width, int32_t height)
{
    ensure();
    if (monitor_count >= MAX_MONITORS) return 0;
    monitors[monitor_count] = (RECT){left, top, left + width, top + height};
    return ++monitor_count;
}

void desktop_set_background(uint32_t colorref)
{
    ensure();
    background = colorref;
}

/* Opens a window on top of the others and returns its handle. */
void *desktop_open_window(const char *title, int32_t left, int32_t top, int32_t width, int32_t height, uint32_t fill, int visible)
{
    ensure();
    for (int i = 0; i < MAX_WINDOWS; i++) {
        if (windows[i].used) continue;
        Window *w = &windows[i];
        w->used = 1;
        strncpy(w->title, title ? title : "", sizeof w->title - 1);
        w->title[sizeof w->title - 1] = 0;
        w->visible = visible;
        w->rect = (RECT){left, top, left + width, top + height};
        w->fill = fill;
        w->alpha = 255;
        z_order[window_count++] = i;
        place_on_top(i);
        return (void *)(intptr_t)(i + 1);
    }
    return NULL;
}

void desktop_close_window(void *hwnd)
{
    Window *w = window_of(hwnd);
    if (!w) return;
    int index = (int)(w - windows);
    for (int i = 0; i < window_count; i++) {
        if (z_order[i] != index) continue;
        memmove(z_order + i, z_order + i + 1, (window_count - i - 1) * sizeof(int));
        window_count--;
        break;
    }
    if (active_window == index + 1) active_window = 0;
    w->used = 0;
}

/* The window that the player owns: GetActiveWindow returns it. */
void desktop_set_active_window(void *hwnd)
{
    active_window = window_of(hwnd) ? (int)(intptr_t)hwnd : 0;
}

/* What a window's styles, layering and place say, for the tests and a user's try. */
int desktop_window_state(void *hwnd, WindowState *state)
{
    Window *w = window_of(hwnd);
    if (!w || !state) return 0;
    state->rect = w->rect;
    state->ex_style = w->ex_style;
    state->topmost = w->topmost;
    state->alpha = w->alpha;
    state->glass = w->fill == CLR_INVALID;
    return 1;
}

/* Called by dwmapi: the window's frame covers its whole client area, which shows what lies
 * behind wherever the window draws nothing. */
void desktop_make_glass(void *hwnd)
{
    Window *w = window_of(hwnd);
    if (w) w->fill = CLR_INVALID;
}

void desktop_set_cursor(int32_t x, int32_t y)
{
    ensure();
    cursor = (POINT){x, y};
}

void desktop_set_left_button(int down)
{
    buttons = down ? 1 : 0;
}

uint32_t desktop_pixel(int32_t x, int32_t y)
{
    ensure();
    int on_monitor = 0;
    for (int m = 0; m < monitor_count && !on_monitor; m++) on_monitor = contains(monitors[m], x, y);
    if (!on_monitor) return CLR_INVALID;
    for (int i = 0; i < window_count; i++) {
        Window *w = &windows[z_order[i]];
        if (w->visible && w->fill != CLR_INVALID && contains(w->rect, x, y)) return w->fill;
    }
    return background;
}

static void fill(RECT area, RECT clip, int32_t x, int32_t y, uint32_t colour, uint32_t *out, int32_t stride)
{
    int32_t left = area.left > clip.left ? area.left : clip.left;
    int32_t right = area.right < clip.right ? area.right : clip.right;
    int32_t top = area.top > clip.top ? area.top : clip.top;
    int32_t bottom = area.bottom < clip.bottom ? area.bottom : clip.bottom;
    for (int32_t row = top; row < bottom; row++) {
        uint32_t *line = out + (size_t)(row - y) * stride - x;
        for (int32_t col = left; col < right; col++) line[col] = colour;
    }
}

/* Painter's order: the background on each monitor, then the windows from the bottom up, each
 * clipped to the monitor, so every pixel ends as desktop_pixel gives it. */
void desktop_copy_region(int32_t x, int32_t y, int32_t width, int32_t height, uint32_t *out, int32_t stride)
{
    ensure();
    RECT region = {x, y, x + width, y + height};
    for (int32_t row = 0; row < height; row++) memset(out + (size_t)row * stride, 0, (size_t)width * sizeof(uint32_t));
    for (int m = 0; m < monitor_count; m++) {
        fill(monitors[m], region, x, y, background, out, stride);
        for (int i = window_count - 1; i >= 0; i--) {
            Window *w = &windows[z_order[i]];
            if (!w->visible || w->fill == CLR_INVALID) continue;
            RECT clip = monitors[m];
            if (clip.left < region.left) clip.left = region.left;
            if (clip.top < region.top) clip.top = region.top;
            if (clip.right > region.right) clip.right = region.right;
            if (clip.bottom > region.bottom) clip.bottom = region.bottom;
            fill(w->rect, clip, x, y, w->fill, out, stride);
        }
    }
}

/* ---- user32 ---- */

typedef int (*WNDENUMPROC)(void *hwnd, intptr_t lparam);

int EnumWindows(WNDENUMPROC callback, intptr_t lparam)
{
    ensure();
    int order[MAX_WINDOWS];
    int count = window_count;
    memcpy(order, z_order, count * sizeof(int));
    for (int i = 0; i < count; i++) {
        if (!windows[order[i]].used) continue;
        if (!callback((void *)(intptr_t)(order[i] + 1), lparam)) break;
    }
    return 1;
}

int GetWindowTextLength(void *hwnd)
{
    Window *w = window_of(hwnd);
    return w ? (int)strlen(w->title) : 0;
}

int GetWindowText(void *hwnd, char *text, int max_count)
{
    Window *w = window_of(hwnd);
    if (!w || !text || max_count <= 0) return 0;
    strncpy(text, w->title, max_count - 1);
    text[max_count - 1] = 0;
    return (int)strlen(text);
}

int IsWindowVisible(void *hwnd)
{
    Window *w = window_of(hwnd);
    return w && w->visible;
}

int GetWindowRect(void *hwnd, RECT *rect)
{
    Window *w = window_of(hwnd);
    if (!w) return 0;
    *rect = w->rect;
    return 1;
}

void *GetActiveWindow(void)
{
    return (void *)(intptr_t)active_window;
}

static long long distance_to(RECT r, int32_t x, int32_t y)
{
    long long dx = x < r.left ? r.left - x : x >= r.right ? x - r.right + 1 : 0;
    long long dy = y < r.top ? r.top - y : y >= r.bottom ? y - r.bottom + 1 : 0;
    return dx * dx + dy * dy;
}

/* Monitor handles are index + 1. */
void *MonitorFromPoint(POINT pt, uint32_t flags)
{
    ensure();
    int nearest = 0;
    for (int m = 0; m < monitor_count; m++) {
        if (contains(monitors[m], pt.x, pt.y)) return (void *)(intptr_t)(m + 1);
        if (distance_to(monitors[m], pt.x, pt.y) < distance_to(monitors[nearest], pt.x, pt.y)) nearest = m;
    }
    if (flags == MONITOR_DEFAULTTONULL) return NULL;
    return (void *)(intptr_t)((flags == MONITOR_DEFAULTTOPRIMARY ? 0 : nearest) + 1);
}

/* The monitor that holds the largest part of the window. */
void *MonitorFromWindow(void *hwnd, uint32_t flags)
{
    Window *w = window_of(hwnd);
    if (!w) return flags == MONITOR_DEFAULTTONULL ? NULL : (void *)1;
    long long best_area = 0;
    int best = -1;
    for (int m = 0; m < monitor_count; m++) {
        RECT a = w->rect, b = monitors[m];
        long long width = (a.right < b.right ? a.right : b.right) - (a.left > b.left ? a.left : b.left);
        long long height = (a.bottom < b.bottom ? a.bottom : b.bottom) - (a.top > b.top ? a.top : b.top);
        if (width > 0 && height > 0 && width * height > best_area) {
            best_area = width * height;
            best = m;
        }
    }
    if (best >= 0) return (void *)(intptr_t)(best + 1);
    POINT centre = {(w->rect.left + w->rect.right) / 2, (w->rect.top + w->rect.bottom) / 2};
    return MonitorFromPoint(centre, flags);
}

int GetMonitorInfo(void *hmonitor, MONITORINFO *info)
{
    intptr_t index = (intptr_t)hmonitor - 1;
    if (index < 0 || index >= monitor_count || !info) return 0;
    info->rcMonitor = monitors[index];
    info->rcWork = monitors[index];
    info->dwFlags = index == 0 ? 1 : 0;
    return 1;
}

int GetCursorPos(POINT *point)
{
    ensure();
    *point = cursor;
    return 1;
}

short GetAsyncKeyState(int virtual_key)
{
    return virtual_key == VK_LBUTTON && buttons ? (short)0x8000 : 0;
}

/* The screen's device context; gdi32 reads the desktop through it. */
void *GetDC(void *hwnd)
{
    return hwnd ? NULL : (void *)(intptr_t)1;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    return hdc != NULL;
}

int32_t GetWindowLong(void *hwnd, int index)
{
    Window *w = window_of(hwnd);
    if (!w) return 0;
    if (index == GWL_EXSTYLE) return w->ex_style | (w->topmost ? WS_EX_TOPMOST : 0);
    if (index == GWL_STYLE) return w->style;
    return 0;
}

/* Returns the previous value. WS_EX_TOPMOST is only changed through SetWindowPos, as on Windows. */
int32_t SetWindowLong(void *hwnd, int index, int32_t value)
{
    Window *w = window_of(hwnd);
    if (!w) return 0;
    int32_t previous = GetWindowLong(hwnd, index);
    if (index == GWL_EXSTYLE) w->ex_style = value & ~WS_EX_TOPMOST;
    if (index == GWL_STYLE) w->style = value;
    return previous;
}

int SetLayeredWindowAttributes(void *hwnd, uint32_t key, uint8_t alpha, uint32_t flags)
{
    Window *w = window_of(hwnd);
    if (!w) return 0;
    w->alpha = alpha;
    return 1;
}

int SetWindowPos(void *hwnd, void *insert_after, int x, int y, int cx, int cy, uint32_t flags)
{
    Window *w = window_of(hwnd);
    if (!w) return 0;
    if (!(flags & SWP_NOMOVE)) {
        int width = w->rect.right - w->rect.left, height = w->rect.bottom - w->rect.top;
        w->rect = (RECT){x, y, x + width, y + height};
    }
    if (!(flags & SWP_NOSIZE)) {
        w->rect.right = w->rect.left + cx;
        w->rect.bottom = w->rect.top + cy;
    }
    if (flags & SWP_SHOWWINDOW) w->visible = 1;
    if (flags & SWP_HIDEWINDOW) w->visible = 0;
    if (!(flags & SWP_NOZORDER)) {
        if (insert_after == HWND_TOPMOST) w->topmost = 1;
        else if (insert_after == HWND_NOTOPMOST) w->topmost = 0;
        if (insert_after != HWND_BOTTOM) place_on_top((int)(w - windows));
    }
    return 1;
}
