/* Stand-in for the Windows DLL user32 (not on Linux): the few calls the components make, built into
   libuser32.so beside the assemblies, where Mono finds it for DllImport("user32.dll"). */

/* SystemParametersInfo: answers SPI_GETUIEFFECTS (0x1022) with "effects off"; other queries fail. */
int SystemParametersInfo(unsigned int action, unsigned int param, int *value, unsigned int winIni)
{
	if (action != 0x1022 || value == 0)
		return 0;
	*value = 0;
	return 1;
}

/* AnimateWindow: succeeds without an effect (the effects are off). */
int AnimateWindow(void *hwnd, int time, int flags) { return 1; }

/* HideCaret: succeeds; Mono's text boxes draw their own caret. */
int HideCaret(void *hwnd) { return 1; }

/* GetKeyState: no key is pressed (high bit clear). */
short GetKeyState(int virtKey) { return 0; }
