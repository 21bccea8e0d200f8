/*
 * Stand-in for Windows Mobile's aygshell.dll. There is no shell, soft input panel, vibrator, camera
 * or notification tray here: the shell calls succeed doing nothing, and the device calls write one
 * line of what they were asked to standard error (the notifications their caption and text).
 *
 * Exported C signatures (BOOL, int, DWORD and UINT are 4 bytes; HWND, LRESULT and pointers are
 * pointer-sized; WCHAR strings are UTF-16; HRESULT is 4 bytes):
 *
 *   BOOL    SHFullScreen(HWND hwndRequester, DWORD dwState);
 *   BOOL    SHSipPreference(HWND hwnd, int st);
 *   DWORD   SHRecognizeGesture(void *shrg);                       (SHRGINFO *; always 0, no gesture)
 *   HRESULT Vibrate(DWORD cvn, const void *rgvn, BOOL fRepeat, DWORD dwTimeout);
 *   HRESULT VibrateStop(void);
 *   HRESULT SHCameraCapture(void *pshcc);                         (SHCAMERACAPTURE *; fails, E_FAIL)
 *   LRESULT SHNotificationAdd(SHNOTIFICATIONDATA *pndAdd);
 *   LRESULT SHNotificationUpdate(DWORD grnumUpdateMask, SHNOTIFICATIONDATA *pndNew);
 *   LRESULT SHNotificationRemove(const GUID *pclsid, DWORD dwID);
 *
 * SHNOTIFICATIONDATA as aygshell.h lays it out (natural alignment; offsets are for 64 bits):
 *   DWORD cbStruct (0); DWORD dwID (4); int npPriority (8); DWORD csDuration (12);
 *   HICON hicon (16); DWORD grfFlags (24); GUID clsid (28); HWND hwndSink (48);
 *   const WCHAR *pszHTML (56); const WCHAR *pszTitle (64); LPARAM lParam (72);
 *   union { SOFTKEYMENU skm; SOFTKEYNOTIFY rgskn[2]; } (80, 32 bytes);
 *   const WCHAR *pszTodaySK (112); const WCHAR *pszTodayExec (120).
 */
#include <stdint.h>
#include <stdio.h>

typedef int32_t BOOL, HRESULT;
typedef uint32_t DWORD, UINT;
typedef uint16_t WCHAR;
typedef void *HWND;
typedef intptr_t LRESULT;

typedef struct
{
	uint32_t Data1;
	uint16_t Data2, Data3;
	uint8_t Data4[8];
} GUID;

typedef struct
{
	DWORD cbStruct;
	DWORD dwID;
	int npPriority;
	DWORD csDuration;
	void *hicon;
	DWORD grfFlags;
	GUID clsid;
	HWND hwndSink;
	const WCHAR *pszHTML;
	const WCHAR *pszTitle;
	intptr_t lParam;
	union
	{
		struct { void *hMenu; void *prgskc; UINT cskc; } skm;
		struct { const WCHAR *pszTitle; DWORD skc; } rgskn[2];
	};
	const WCHAR *pszTodaySK;
	const WCHAR *pszTodayExec;
} SHNOTIFICATIONDATA;

#define E_FAIL ((HRESULT)0x80004005)

/* Writes a UTF-16 string to standard error as UTF-8. */
static void put16(const WCHAR *s)
{
	uint32_t c;

	if (!s)
	{
		fputs("(none)", stderr);
		return;
	}
	for (; *s; s++)
	{
		c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (c < 0x80)
			fputc(c, stderr);
		else if (c < 0x800)
			fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else
			fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
}

static void notification(const char *call, const SHNOTIFICATIONDATA *d)
{
	flockfile(stderr);
	fprintf(stderr, "aygshell: %s(%u): ", call, d->dwID);
	put16(d->pszTitle);
	fputs(": ", stderr);
	put16(d->pszHTML);
	fputc('\n', stderr);
	funlockfile(stderr);
}

BOOL SHFullScreen(HWND hwndRequester, DWORD dwState)
{
	return 1;
}

BOOL SHSipPreference(HWND hwnd, int st)
{
	return 1;
}

DWORD SHRecognizeGesture(void *shrg)
{
	return 0;
}

HRESULT Vibrate(DWORD cvn, const void *rgvn, BOOL fRepeat, DWORD dwTimeout)
{
	fprintf(stderr, "aygshell: Vibrate(%u notes, repeat %d, timeout %u)\n", cvn, fRepeat, dwTimeout);
	return 0;
}

HRESULT VibrateStop(void)
{
	fprintf(stderr, "aygshell: VibrateStop()\n");
	return 0;
}

HRESULT SHCameraCapture(void *pshcc)
{
	fprintf(stderr, "aygshell: SHCameraCapture(): no camera\n");
	return E_FAIL;
}

LRESULT SHNotificationAdd(SHNOTIFICATIONDATA *pndAdd)
{
	notification("SHNotificationAdd", pndAdd);
	return 0;
}

LRESULT SHNotificationUpdate(DWORD grnumUpdateMask, SHNOTIFICATIONDATA *pndNew)
{
	notification("SHNotificationUpdate", pndNew);
	return 0;
}

LRESULT SHNotificationRemove(const GUID *pclsid, DWORD dwID)
{
	fprintf(stderr, "aygshell: SHNotificationRemove(%u)\n", dwID);
	return 0;
}
