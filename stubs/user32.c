/*
 * Stand-in for the Windows user32 library, for running under Mono on Linux, where there is none.
 * It exports the one user32 entry point the program calls:
 *   SendMessage  (ExtendedRichTextBox.RefreshText: WM_SETREDRAW, EM_GETEVENTMASK, EM_SETEVENTMASK)
 * It does nothing and returns 0: Mono's own Windows Forms controls already redraw and raise
 * their events without these messages.
 * Built into libuser32.so by Telvonix.Gui.Controls.csproj; mapped by the dllmap in
 * Telvonix.Gui.Controls.dll.config.
 */
#include <stdint.h>

intptr_t SendMessage(void *hWnd, int msg, int wParam, intptr_t lParam)
{
	return 0;
}
