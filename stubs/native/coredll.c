/*
 * Stand-in for Windows CE's coredll.dll: power, window, keyboard, GDI and CryptoAPI calls.
 *
 * GDI is handed on to libgdiplus. Under Mono an HDC from Graphics.GetHdc() is a libgdiplus
 * GpGraphics* and a font from Font.ToHfont() a GpFont*; each call draws through a graphics made
 * with GdipCreateFromHDC on that HDC. What GDI keeps in a DC (selected font, brush and pen, text
 * and background colour, background mode, clip rectangle) is kept here in a small table by HDC.
 * SHA-1 is handed on to GLib's GChecksum; random bytes come from /dev/urandom.
 *
 * Exported C signatures (BOOL, int and DWORD/UINT/ULONG/COLORREF are 4 bytes; HANDLE, HWND, HDC,
 * HGDIOBJ, HCRYPTPROV and HCRYPTHASH are pointer-sized; WCHAR strings are UTF-16; COLORREF is
 * 0x00BBGGRR; RECT is 4 ints left, top, right, bottom; POINT and SIZE are 2 ints):
 *
 *   BOOL     PowerPolicyNotify(DWORD dwMessage, DWORD dwData);
 *   HANDLE   SetPowerRequirement(const WCHAR *pvDevice, int DeviceState, ULONG DeviceFlags,
 *                                const WCHAR *pvSystemState, ULONG StateFlags);
 *   DWORD    ReleasePowerRequirement(HANDLE hPowerReq);
 *   HWND     GetForegroundWindow(void);
 *   HWND     GetActiveWindow(void);
 *   BOOL     SetForegroundWindow(HWND hWnd);
 *   DWORD    GetWindowThreadProcessId(HWND hWnd, DWORD *lpdwProcessId);
 *   void     keybd_event(BYTE bVk, BYTE bScan, DWORD dwFlags, DWORD dwExtraInfo);
 *   void     mouse_event(DWORD dwFlags, DWORD dx, DWORD dy, DWORD dwData, ULONG_PTR dwExtraInfo);
 *
 *   HDC      GetDC(HWND hWnd);
 *   int      ReleaseDC(HWND hWnd, HDC hDC);
 *   HGDIOBJ  CreateRectRgn(int left, int top, int right, int bottom);
 *   int      SelectClipRgn(HDC hdc, HGDIOBJ hrgn);
 *   BOOL     DeleteObject(HGDIOBJ hObject);
 *   HGDIOBJ  GetStockObject(int fnObject);
 *   HGDIOBJ  SelectObject(HDC hdc, HGDIOBJ hgdiobj);
 *   HGDIOBJ  CreatePen(int fnPenStyle, int nWidth, COLORREF crColor);
 *   HGDIOBJ  CreateSolidBrush(COLORREF crColor);
 *   COLORREF SetTextColor(HDC hdc, COLORREF crColor);
 *   COLORREF SetBkColor(HDC hdc, COLORREF crColor);
 *   COLORREF GetBkColor(HDC hdc);
 *   int      SetBkMode(HDC hdc, int iBkMode);
 *   BOOL     ExtTextOutW(HDC hdc, int X, int Y, UINT fuOptions, const RECT *lprc,
 *                        const WCHAR *lpString, UINT cbCount, const int *lpDx);
 *   BOOL     GetTextExtentExPointW(HDC hdc, const WCHAR *lpszStr, int cchString, int nMaxExtent,
 *                                  int *lpnFit, int *alpDx, SIZE *lpSize);
 *   int      DrawTextW(HDC hDC, const WCHAR *lpString, int nCount, RECT *lpRect, UINT uFormat);
 *   int      FillRect(HDC hDC, const RECT *lprc, HGDIOBJ hbr);
 *   BOOL     Rectangle(HDC hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
 *   BOOL     Polygon(HDC hdc, const POINT *lpPoints, int nCount);
 *   BOOL     Polyline(HDC hdc, const POINT *lppt, int cPoints);
 *
 *   BOOL     CryptAcquireContextW(HCRYPTPROV *phProv, const WCHAR *pszContainer,
 *                                 const WCHAR *pszProvider, DWORD dwProvType, DWORD dwFlags);
 *   BOOL     CryptReleaseContext(HCRYPTPROV hProv, DWORD dwFlags);
 *   BOOL     CryptCreateHash(HCRYPTPROV hProv, DWORD Algid, HCRYPTKEY hKey, DWORD dwFlags,
 *                            HCRYPTHASH *phHash);                 (Algid CALG_SHA1 = 0x8004 only)
 *   BOOL     CryptHashData(HCRYPTHASH hHash, const BYTE *pbData, DWORD dwDataLen, DWORD dwFlags);
 *   BOOL     CryptGetHashParam(HCRYPTHASH hHash, DWORD dwParam, BYTE *pbData, DWORD *pdwDataLen,
 *                              DWORD dwFlags);                    (HP_HASHVAL = 2, HP_HASHSIZE = 4)
 *   BOOL     CryptDestroyHash(HCRYPTHASH hHash);
 *   BOOL     CryptGenRandom(HCRYPTPROV hProv, DWORD dwLen, BYTE *pbBuffer);
 */
#include <dlfcn.h>
#include <math.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef uint32_t DWORD, UINT, ULONG, COLORREF;
typedef uint8_t BYTE;
typedef uint16_t WCHAR;
typedef void *HANDLE, *HWND, *HDC, *HGDIOBJ;
typedef uintptr_t HCRYPTPROV, HCRYPTHASH, HCRYPTKEY;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;
typedef struct { int32_t cx, cy; } SIZE;

#define TRUE 1
#define FALSE 0

/* Power and windows: every request succeeds, and the program's own window is the one in front. */

BOOL PowerPolicyNotify(DWORD dwMessage, DWORD dwData)
{
	return TRUE;
}

HANDLE SetPowerRequirement(const WCHAR *pvDevice, int DeviceState, ULONG DeviceFlags, const WCHAR *pvSystemState, ULONG StateFlags)
{
	return (HANDLE)1;
}

DWORD ReleasePowerRequirement(HANDLE hPowerReq)
{
	return 0;
}

HWND GetForegroundWindow(void)
{
	return (HWND)1;
}

HWND GetActiveWindow(void)
{
	return (HWND)1;
}

BOOL SetForegroundWindow(HWND hWnd)
{
	return TRUE;
}

DWORD GetWindowThreadProcessId(HWND hWnd, DWORD *lpdwProcessId)
{
	if (lpdwProcessId)
		*lpdwProcessId = getpid();
	return getpid();
}

void keybd_event(BYTE bVk, BYTE bScan, DWORD dwFlags, DWORD dwExtraInfo)
{
	fprintf(stderr, "coredll: keybd_event(vk 0x%02x, flags 0x%x)\n", bVk, dwFlags);
}

void mouse_event(DWORD dwFlags, DWORD dx, DWORD dy, DWORD dwData, uintptr_t dwExtraInfo)
{
	fprintf(stderr, "coredll: mouse_event(flags 0x%x, %d, %d)\n", dwFlags, (int)dx, (int)dy);
}

/* GDI over libgdiplus */

typedef int GpStatus;
typedef struct { float X, Y, Width, Height; } GpRectF;

static struct
{
	GpStatus (*CreateFromHDC)(HDC hdc, void **graphics);
	GpStatus (*DeleteGraphics)(void *graphics);
	GpStatus (*SetClipRectI)(void *graphics, int x, int y, int width, int height, int combineMode);
	GpStatus (*CreateSolidFill)(uint32_t argb, void **brush);
	GpStatus (*DeleteBrush)(void *brush);
	GpStatus (*CreatePen1)(uint32_t argb, float width, int unit, void **pen);
	GpStatus (*SetPenDashStyle)(void *pen, int dashStyle);
	GpStatus (*DeletePen)(void *pen);
	GpStatus (*CreateStringFormat)(int flags, int language, void **format);
	GpStatus (*SetStringFormatAlign)(void *format, int align);
	GpStatus (*SetStringFormatLineAlign)(void *format, int align);
	GpStatus (*SetStringFormatTrimming)(void *format, int trimming);
	GpStatus (*DeleteStringFormat)(void *format);
	GpStatus (*DrawString)(void *graphics, const WCHAR *s, int length, void *font, const GpRectF *layout, void *format, void *brush);
	GpStatus (*MeasureString)(void *graphics, const WCHAR *s, int length, void *font, const GpRectF *layout, void *format, GpRectF *box, int *fitted, int *lines);
	GpStatus (*GetFontHeight)(void *font, void *graphics, float *height);
	GpStatus (*GetGenericFontFamilySansSerif)(void **family);
	GpStatus (*CreateFont)(void *family, float size, int style, int unit, void **font);
	GpStatus (*FillRectangleI)(void *graphics, void *brush, int x, int y, int width, int height);
	GpStatus (*FillPolygonI)(void *graphics, void *brush, const POINT *points, int count, int fillMode);
	GpStatus (*DrawPolygonI)(void *graphics, void *pen, const POINT *points, int count);
	GpStatus (*DrawLinesI)(void *graphics, void *pen, const POINT *points, int count);
} gdip;

#define LOAD(table, lib, prefix, name) (*(void **)&table.name = dlsym(lib, prefix #name))

static void gdip_load(void)
{
	void *lib = dlopen("libgdiplus.so.0", RTLD_NOW);

	LOAD(gdip, lib, "Gdip", CreateFromHDC);
	LOAD(gdip, lib, "Gdip", DeleteGraphics);
	LOAD(gdip, lib, "Gdip", SetClipRectI);
	LOAD(gdip, lib, "Gdip", CreateSolidFill);
	LOAD(gdip, lib, "Gdip", DeleteBrush);
	LOAD(gdip, lib, "Gdip", CreatePen1);
	LOAD(gdip, lib, "Gdip", SetPenDashStyle);
	LOAD(gdip, lib, "Gdip", DeletePen);
	LOAD(gdip, lib, "Gdip", CreateStringFormat);
	LOAD(gdip, lib, "Gdip", SetStringFormatAlign);
	LOAD(gdip, lib, "Gdip", SetStringFormatLineAlign);
	LOAD(gdip, lib, "Gdip", SetStringFormatTrimming);
	LOAD(gdip, lib, "Gdip", DeleteStringFormat);
	LOAD(gdip, lib, "Gdip", DrawString);
	LOAD(gdip, lib, "Gdip", MeasureString);
	LOAD(gdip, lib, "Gdip", GetFontHeight);
	LOAD(gdip, lib, "Gdip", GetGenericFontFamilySansSerif);
	LOAD(gdip, lib, "Gdip", CreateFont);
	LOAD(gdip, lib, "Gdip", FillRectangleI);
	LOAD(gdip, lib, "Gdip", FillPolygonI);
	LOAD(gdip, lib, "Gdip", DrawPolygonI);
	LOAD(gdip, lib, "Gdip", DrawLinesI);
}

/* libgdiplus values */
#define UnitPixel 2
#define UnitPoint 3
#define CombineModeReplace 0
#define CombineModeIntersect 1
#define StringFormatFlagsMeasureTrailingSpaces 0x800
#define StringFormatFlagsNoWrap 0x1000
#define StringFormatFlagsNoClip 0x4000
#define StringTrimmingEllipsisCharacter 3

/* GDI values */
#define OBJ_PEN 1
#define OBJ_BRUSH 2
#define OBJ_FONT 6
#define OBJ_REGION 8
#define PS_DASH 1
#define PS_NULL 5
#define BS_NULL 1
#define TRANSPARENT 1
#define OPAQUE 2
#define SIMPLEREGION 2
#define ETO_OPAQUE 2
#define ETO_CLIPPED 4
#define DT_CENTER 0x1
#define DT_RIGHT 0x2
#define DT_VCENTER 0x4
#define DT_BOTTOM 0x8
#define DT_WORDBREAK 0x10
#define DT_SINGLELINE 0x20
#define DT_NOCLIP 0x100
#define DT_CALCRECT 0x400
#define DT_END_ELLIPSIS 0x8000

/* Pens, brushes and regions made here start with MAGIC; any other object is a GpFont*. */
#define MAGIC 0x47444931

typedef struct
{
	uint32_t magic;
	int kind;
	COLORREF color;
	int style;
	int width;
	RECT rect;
} gdiobj;

static gdiobj stock[18] = {
	[0] = { MAGIC, OBJ_BRUSH, 0xFFFFFF },		/* WHITE_BRUSH */
	[1] = { MAGIC, OBJ_BRUSH, 0xC0C0C0 },		/* LTGRAY_BRUSH */
	[2] = { MAGIC, OBJ_BRUSH, 0x808080 },		/* GRAY_BRUSH */
	[3] = { MAGIC, OBJ_BRUSH, 0x404040 },		/* DKGRAY_BRUSH */
	[4] = { MAGIC, OBJ_BRUSH, 0x000000 },		/* BLACK_BRUSH */
	[5] = { MAGIC, OBJ_BRUSH, 0, BS_NULL },		/* NULL_BRUSH */
	[6] = { MAGIC, OBJ_PEN, 0xFFFFFF, 0, 1 },	/* WHITE_PEN */
	[7] = { MAGIC, OBJ_PEN, 0x000000, 0, 1 },	/* BLACK_PEN */
	[8] = { MAGIC, OBJ_PEN, 0, PS_NULL },		/* NULL_PEN */
	[13] = { MAGIC, OBJ_FONT },			/* SYSTEM_FONT */
	[17] = { MAGIC, OBJ_FONT },			/* DEFAULT_GUI_FONT */
};

typedef struct
{
	HDC hdc;
	void *font;	/* GpFont*, or NULL for the system font */
	gdiobj *brush;
	gdiobj *pen;
	COLORREF text;
	COLORREF bk;
	uint32_t mode;
	int clipped;
	RECT clip;
} dcstate;

/* Enough for every DC in use at once; the oldest entry is reused for a new HDC. */
#define NSTATES 64

static dcstate states[NSTATES];
static int nextstate;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static gdiobj *mine(HGDIOBJ h)
{
	gdiobj *o = h;
	return (o && o->magic == MAGIC) ? o : NULL;
}

static gdiobj *newobj(int kind, COLORREF color, int style, int width)
{
	gdiobj *o = calloc(1, sizeof(gdiobj));
	o->magic = MAGIC;
	o->kind = kind;
	o->color = color;
	o->style = style;
	o->width = width;
	return o;
}

/* Call with the lock held. A DC not yet seen starts with GDI's defaults. */
static dcstate *state(HDC hdc)
{
	dcstate *s;
	int i;

	for (i = 0; i < NSTATES; i++)
		if (states[i].hdc == hdc)
			return &states[i];

	s = &states[nextstate];
	nextstate = (nextstate + 1) % NSTATES;
	*s = (dcstate) { hdc, NULL, &stock[0], &stock[7], 0x000000, 0xFFFFFF, OPAQUE, 0 };
	return s;
}

static dcstate *lock_state(HDC hdc)
{
	pthread_mutex_lock(&lock);
	return state(hdc);
}

/* Takes the lock and makes a graphics drawing on the HDC's surface, clipped as the DC is. */
static void *begin(HDC hdc, dcstate **s)
{
	void *g = NULL;

	pthread_once(&once, gdip_load);
	*s = lock_state(hdc);
	gdip.CreateFromHDC(hdc, &g);
	if ((*s)->clipped)
		gdip.SetClipRectI(g, (*s)->clip.left, (*s)->clip.top, (*s)->clip.right - (*s)->clip.left, (*s)->clip.bottom - (*s)->clip.top, CombineModeReplace);
	return g;
}

static void end(void *g)
{
	if (g)
		gdip.DeleteGraphics(g);
	pthread_mutex_unlock(&lock);
}

static uint32_t argb(COLORREF c)
{
	return 0xFF000000 | (c & 0xFF) << 16 | (c & 0xFF00) | (c >> 16 & 0xFF);
}

static void fill(void *g, COLORREF c, int x, int y, int w, int h)
{
	void *brush;

	gdip.CreateSolidFill(argb(c), &brush);
	gdip.FillRectangleI(g, brush, x, y, w, h);
	gdip.DeleteBrush(brush);
}

/* libgdiplus brush and pen for a DC's selection; NULL for the null brush or pen. */
static void *brush_of(gdiobj *o)
{
	void *brush = NULL;

	if (o->style != BS_NULL)
		gdip.CreateSolidFill(argb(o->color), &brush);
	return brush;
}

static void *pen_of(gdiobj *o)
{
	void *pen = NULL;

	if (o->style == PS_NULL)
		return NULL;
	gdip.CreatePen1(argb(o->color), o->width > 0 ? o->width : 1, UnitPixel, &pen);
	if (o->style == PS_DASH)
		gdip.SetPenDashStyle(pen, 1);
	return pen;
}

static void *font_of(dcstate *s)
{
	static void *system_font;
	void *family;

	if (s->font)
		return s->font;
	if (!system_font)
	{
		gdip.GetGenericFontFamilySansSerif(&family);
		gdip.CreateFont(family, 9, 0, UnitPoint, &system_font);
	}
	return system_font;
}

/* One line of text as GDI lays it out: no wrapping, trailing spaces counted. */
static void *line_format(void)
{
	static void *format;

	if (!format)
		gdip.CreateStringFormat(StringFormatFlagsNoWrap | StringFormatFlagsMeasureTrailingSpaces | StringFormatFlagsNoClip, 0, &format);
	return format;
}

static int measure(void *g, void *font, const WCHAR *s, int n, void *format, float width, int *height)
{
	GpRectF layout = { 0, 0, width, 0 }, box = { 0 };

	if (n > 0)
		gdip.MeasureString(g, s, n, font, &layout, format, &box, NULL, NULL);
	if (height)
		*height = (int)ceilf(box.Height);
	return (int)ceilf(box.Width);
}

static void draw(void *g, dcstate *s, const WCHAR *str, int n, const GpRectF *layout, void *format)
{
	void *brush;
	int w, h;

	if (s->mode == OPAQUE)
	{
		w = measure(g, font_of(s), str, n, format, layout->Width, &h);
		fill(g, s->bk, layout->X, layout->Y, w, h);
	}
	gdip.CreateSolidFill(argb(s->text), &brush);
	gdip.DrawString(g, str, n, font_of(s), layout, format, brush);
	gdip.DeleteBrush(brush);
}

/* There are no window DCs here: drawing goes through HDCs from Graphics.GetHdc(). */
HDC GetDC(HWND hWnd)
{
	return NULL;
}

int ReleaseDC(HWND hWnd, HDC hDC)
{
	return 0;
}

HGDIOBJ CreateRectRgn(int left, int top, int right, int bottom)
{
	gdiobj *o = newobj(OBJ_REGION, 0, 0, 0);
	o->rect = (RECT) { left, top, right, bottom };
	return o;
}

int SelectClipRgn(HDC hdc, HGDIOBJ hrgn)
{
	dcstate *s = lock_state(hdc);
	gdiobj *o = mine(hrgn);

	s->clipped = o != NULL;
	if (o)
		s->clip = o->rect;
	pthread_mutex_unlock(&lock);
	return SIMPLEREGION;
}

/* Fonts belong to their managed Font, so only objects made here are freed. */
BOOL DeleteObject(HGDIOBJ hObject)
{
	gdiobj *o = mine(hObject);
	int i;

	if (!o || (o >= stock && o < stock + 18))
		return hObject != NULL;

	pthread_mutex_lock(&lock);
	for (i = 0; i < NSTATES; i++)
	{
		if (states[i].brush == o)
			states[i].brush = &stock[0];
		if (states[i].pen == o)
			states[i].pen = &stock[7];
	}
	pthread_mutex_unlock(&lock);
	o->magic = 0;
	free(o);
	return TRUE;
}

HGDIOBJ GetStockObject(int fnObject)
{
	return (fnObject >= 0 && fnObject < 18 && stock[fnObject].magic == MAGIC) ? &stock[fnObject] : NULL;
}

HGDIOBJ SelectObject(HDC hdc, HGDIOBJ hgdiobj)
{
	gdiobj *o = mine(hgdiobj);
	HGDIOBJ old = NULL;
	dcstate *s;

	if (!hgdiobj)
		return NULL;

	s = lock_state(hdc);
	if (!o || o->kind == OBJ_FONT)
	{
		old = s->font ? s->font : (HGDIOBJ)&stock[13];
		s->font = o ? NULL : hgdiobj;
	}
	else if (o->kind == OBJ_BRUSH)
	{
		old = s->brush;
		s->brush = o;
	}
	else if (o->kind == OBJ_PEN)
	{
		old = s->pen;
		s->pen = o;
	}
	pthread_mutex_unlock(&lock);
	return old;
}

HGDIOBJ CreatePen(int fnPenStyle, int nWidth, COLORREF crColor)
{
	return newobj(OBJ_PEN, crColor, fnPenStyle, nWidth);
}

HGDIOBJ CreateSolidBrush(COLORREF crColor)
{
	return newobj(OBJ_BRUSH, crColor, 0, 0);
}

/* Sets (or with a NULL value only reads) the DC's text colour, background colour or mode. */
static uint32_t exchange(HDC hdc, size_t field, const uint32_t *value)
{
	dcstate *s = lock_state(hdc);
	uint32_t *p = (uint32_t *)((char *)s + field), old = *p;

	if (value)
		*p = *value;
	pthread_mutex_unlock(&lock);
	return old;
}

COLORREF SetTextColor(HDC hdc, COLORREF crColor)
{
	return exchange(hdc, offsetof(dcstate, text), &crColor);
}

COLORREF SetBkColor(HDC hdc, COLORREF crColor)
{
	return exchange(hdc, offsetof(dcstate, bk), &crColor);
}

COLORREF GetBkColor(HDC hdc)
{
	return exchange(hdc, offsetof(dcstate, bk), NULL);
}

int SetBkMode(HDC hdc, int iBkMode)
{
	uint32_t mode = iBkMode;

	return exchange(hdc, offsetof(dcstate, mode), &mode);
}

BOOL ExtTextOutW(HDC hdc, int X, int Y, UINT fuOptions, const RECT *lprc, const WCHAR *lpString, UINT cbCount, const int *lpDx)
{
	dcstate *s;
	void *g = begin(hdc, &s);
	GpRectF at = { X, Y, 0, 0 };

	if (lprc && (fuOptions & ETO_OPAQUE))
		fill(g, s->bk, lprc->left, lprc->top, lprc->right - lprc->left, lprc->bottom - lprc->top);
	if (lprc && (fuOptions & ETO_CLIPPED))
		gdip.SetClipRectI(g, lprc->left, lprc->top, lprc->right - lprc->left, lprc->bottom - lprc->top, CombineModeIntersect);
	if (lpString && cbCount > 0)
		draw(g, s, lpString, cbCount, &at, line_format());
	end(g);
	return TRUE;
}

/* alpDx receives the extent of each leading substring, for the characters that fit in
 * nMaxExtent (or all of them when lpnFit is NULL). */
BOOL GetTextExtentExPointW(HDC hdc, const WCHAR *lpszStr, int cchString, int nMaxExtent, int *lpnFit, int *alpDx, SIZE *lpSize)
{
	dcstate *s;
	void *g = begin(hdc, &s);
	void *font = font_of(s);
	float height = 0;
	int total = measure(g, font, lpszStr, cchString, line_format(), 0, NULL);
	int fit = 0, extent;

	if (total <= nMaxExtent && !alpDx)
		fit = cchString;
	else
		for (; fit < cchString; fit++)
		{
			extent = measure(g, font, lpszStr, fit + 1, line_format(), 0, NULL);
			if (lpnFit && extent > nMaxExtent)
				break;
			if (alpDx)
				alpDx[fit] = extent;
		}

	gdip.GetFontHeight(font, g, &height);
	if (lpnFit)
		*lpnFit = fit;
	if (lpSize)
		*lpSize = (SIZE) { total, (int)ceilf(height) };
	end(g);
	return TRUE;
}

/* Returns the height of the text. DT_CALCRECT measures only, setting right and bottom. */
int DrawTextW(HDC hDC, const WCHAR *lpString, int nCount, RECT *lpRect, UINT uFormat)
{
	dcstate *s;
	void *g = begin(hDC, &s);
	void *format;
	int wrap = (uFormat & DT_WORDBREAK) && !(uFormat & DT_SINGLELINE);
	int width = lpRect->right - lpRect->left, w, h;
	GpRectF layout = { lpRect->left, lpRect->top, width, lpRect->bottom - lpRect->top };

	if (nCount < 0)
		for (nCount = 0; lpString[nCount]; nCount++)
			;

	gdip.CreateStringFormat((wrap ? 0 : StringFormatFlagsNoWrap) | StringFormatFlagsMeasureTrailingSpaces | ((uFormat & DT_NOCLIP) ? StringFormatFlagsNoClip : 0), 0, &format);
	gdip.SetStringFormatAlign(format, (uFormat & DT_CENTER) ? 1 : (uFormat & DT_RIGHT) ? 2 : 0);
	if (uFormat & DT_SINGLELINE)
		gdip.SetStringFormatLineAlign(format, (uFormat & DT_VCENTER) ? 1 : (uFormat & DT_BOTTOM) ? 2 : 0);
	if (uFormat & DT_END_ELLIPSIS)
		gdip.SetStringFormatTrimming(format, StringTrimmingEllipsisCharacter);

	w = measure(g, font_of(s), lpString, nCount, format, wrap ? width : 0, &h);
	if (uFormat & DT_CALCRECT)
	{
		lpRect->right = lpRect->left + w;
		lpRect->bottom = lpRect->top + h;
	}
	else if (nCount > 0)
		draw(g, s, lpString, nCount, &layout, format);

	gdip.DeleteStringFormat(format);
	end(g);
	return h;
}

int FillRect(HDC hDC, const RECT *lprc, HGDIOBJ hbr)
{
	gdiobj *o = mine(hbr);
	dcstate *s;
	void *g;

	if (!o || o->kind != OBJ_BRUSH)
		return 0;
	g = begin(hDC, &s);
	if (o->style != BS_NULL)
		fill(g, o->color, lprc->left, lprc->top, lprc->right - lprc->left, lprc->bottom - lprc->top);
	end(g);
	return 1;
}

/* Fills the area with the DC's brush (unless area is NULL), then draws the outline with its pen,
 * closed or open. */
static BOOL shape(HDC hdc, const POINT *area, const POINT *outline, int n, int closed)
{
	dcstate *s;
	void *g = begin(hdc, &s);
	void *brush = area ? brush_of(s->brush) : NULL, *pen = pen_of(s->pen);

	if (brush)
	{
		gdip.FillPolygonI(g, brush, area, n, 0);
		gdip.DeleteBrush(brush);
	}
	if (pen)
	{
		(closed ? gdip.DrawPolygonI : gdip.DrawLinesI)(g, pen, outline, n);
		gdip.DeletePen(pen);
	}
	end(g);
	return TRUE;
}

/* The outline lies inside the bounds, on the last column and row. */
BOOL Rectangle(HDC hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect)
{
	POINT area[4] = { { nLeftRect, nTopRect }, { nRightRect, nTopRect }, { nRightRect, nBottomRect }, { nLeftRect, nBottomRect } };
	POINT outline[4] = { { nLeftRect, nTopRect }, { nRightRect - 1, nTopRect }, { nRightRect - 1, nBottomRect - 1 }, { nLeftRect, nBottomRect - 1 } };

	return shape(hdc, area, outline, 4, TRUE);
}

BOOL Polygon(HDC hdc, const POINT *lpPoints, int nCount)
{
	return shape(hdc, lpPoints, lpPoints, nCount, TRUE);
}

BOOL Polyline(HDC hdc, const POINT *lppt, int cPoints)
{
	return shape(hdc, NULL, lppt, cPoints, FALSE);
}

/* CryptoAPI: SHA-1 hashes through GLib's GChecksum; one provider handle serves all. */

#define CALG_SHA1 0x8004
#define HP_HASHVAL 2
#define HP_HASHSIZE 4
#define G_CHECKSUM_SHA1 1

static struct
{
	void *(*checksum_new)(int type);
	void (*checksum_update)(void *checksum, const BYTE *data, intptr_t length);
	void (*checksum_get_digest)(void *checksum, BYTE *buffer, size_t *length);
	void (*checksum_free)(void *checksum);
} glib;

static pthread_once_t glib_once = PTHREAD_ONCE_INIT;

static void glib_load(void)
{
	void *lib = dlopen("libglib-2.0.so.0", RTLD_NOW);

	LOAD(glib, lib, "g_", checksum_new);
	LOAD(glib, lib, "g_", checksum_update);
	LOAD(glib, lib, "g_", checksum_get_digest);
	LOAD(glib, lib, "g_", checksum_free);
}

BOOL CryptAcquireContextW(HCRYPTPROV *phProv, const WCHAR *pszContainer, const WCHAR *pszProvider, DWORD dwProvType, DWORD dwFlags)
{
	*phProv = 1;
	return TRUE;
}

BOOL CryptReleaseContext(HCRYPTPROV hProv, DWORD dwFlags)
{
	return TRUE;
}

BOOL CryptCreateHash(HCRYPTPROV hProv, DWORD Algid, HCRYPTKEY hKey, DWORD dwFlags, HCRYPTHASH *phHash)
{
	if (Algid != CALG_SHA1)
		return FALSE;
	pthread_once(&glib_once, glib_load);
	*phHash = (HCRYPTHASH)glib.checksum_new(G_CHECKSUM_SHA1);
	return TRUE;
}

BOOL CryptHashData(HCRYPTHASH hHash, const BYTE *pbData, DWORD dwDataLen, DWORD dwFlags)
{
	glib.checksum_update((void *)hHash, pbData, dwDataLen);
	return TRUE;
}

/* A NULL pbData asks only for the size. */
BOOL CryptGetHashParam(HCRYPTHASH hHash, DWORD dwParam, BYTE *pbData, DWORD *pdwDataLen, DWORD dwFlags)
{
	size_t length = 20;

	if (dwParam == HP_HASHSIZE)
	{
		if (pbData)
			*(DWORD *)pbData = 20;
		*pdwDataLen = sizeof(DWORD);
		return TRUE;
	}
	if (dwParam != HP_HASHVAL || (pbData && *pdwDataLen < 20))
		return FALSE;
	if (pbData)
		glib.checksum_get_digest((void *)hHash, pbData, &length);
	*pdwDataLen = 20;
	return TRUE;
}

BOOL CryptDestroyHash(HCRYPTHASH hHash)
{
	glib.checksum_free((void *)hHash);
	return TRUE;
}

BOOL CryptGenRandom(HCRYPTPROV hProv, DWORD dwLen, BYTE *pbBuffer)
{
	FILE *f = fopen("/dev/urandom", "rb");
	BOOL ok = fread(pbBuffer, 1, dwLen, f) == dwLen;

	fclose(f);
	return ok;
}
