/*
 * Stand-in for the Windows user32 library, for running under Mono on Linux, where there is none.
 * It exports only the entry points the program's [DllImport("user32")] declarations name:
 *   SendMessage  (ExtendedRichTextBox.RefreshText: WM_SETREDRAW, EM_GETEVENTMASK, EM_SETEVENTMASK)
 *   GetDC, ReleaseDC  (the crash handler's screen capture in BaseExceptionManager)
 * Each does nothing and returns 0: Mono's own Windows Forms controls already redraw and raise
 * their events without these messages, and there is no Win32 device context to hand out.
 * Built into libuser32.so by Telvonix.Gui.Controls.csproj; mapped by the dllmap in
 * Telvonix.Gui.Controls.dll.config (and in the exe's config for the crash handler).
 */
#include <stdint.h>

intptr_t SendMessage(void *hWnd, int msg, int wParam, intptr_t lParam)
{
	return 0;
}

int GetDC(int hwnd)
{
	return 0;
}

int ReleaseDC(int hwnd, int hdc)
{
	return 0;
}
