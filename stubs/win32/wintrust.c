/* Stand-in for the Windows DLL wintrust (not on Linux), built into libwintrust.so beside the
   assemblies, where Mono finds it for DllImport("wintrust.dll"). */

#define TRUST_E_NOSIGNATURE ((int)0x800B0100)

/* WinVerifyTrust: refuses every file; no Authenticode signature can be checked here. */
int WinVerifyTrust(void *hwnd, void *action, void *data) { return TRUST_E_NOSIGNATURE; }
