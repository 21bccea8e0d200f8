/*
 * Stand-in for Windows Mobile's ril.dll (the radio interface layer). There is no radio here: every
 * call writes one line to standard error and fails with E_FAIL.
 *
 * Exported C signatures (DWORD is 4 bytes; HRIL is a pointer; the HRESULT is returned sign-extended
 * to pointer size, as the program declares these returns IntPtr):
 *
 *   intptr_t RIL_Initialize(DWORD dwIndex, void *pfnResult, void *pfnNotify,
 *                           DWORD dwNotificationClasses, DWORD dwParam, HRIL *lphRil);
 *   intptr_t RIL_GetCellTowerInfo(HRIL hRil);
 *   intptr_t RIL_Hangup(HRIL hRil);
 *   intptr_t RIL_Deinitialize(HRIL hRil);
 */
#include <stdint.h>
#include <stdio.h>

typedef uint32_t DWORD;
typedef void *HRIL;

#define E_FAIL ((intptr_t)(int32_t)0x80004005)

intptr_t RIL_Initialize(DWORD dwIndex, void *pfnResult, void *pfnNotify, DWORD dwNotificationClasses, DWORD dwParam, HRIL *lphRil)
{
	fprintf(stderr, "ril: RIL_Initialize(%u): no radio\n", dwIndex);
	*lphRil = NULL;
	return E_FAIL;
}

intptr_t RIL_GetCellTowerInfo(HRIL hRil)
{
	fprintf(stderr, "ril: RIL_GetCellTowerInfo(): no radio\n");
	return E_FAIL;
}

intptr_t RIL_Hangup(HRIL hRil)
{
	fprintf(stderr, "ril: RIL_Hangup(): no radio\n");
	return E_FAIL;
}

intptr_t RIL_Deinitialize(HRIL hRil)
{
	fprintf(stderr, "ril: RIL_Deinitialize(): no radio\n");
	return E_FAIL;
}
