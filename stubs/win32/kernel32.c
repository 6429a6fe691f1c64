/* Stand-in for the Windows DLL kernel32 (not on Linux): the activation-context calls of
   Lannetra.Components.GlobalHelper, built into libkernel32.so; that assembly's .dll.config maps
   kernel32.dll to it (Mono maps kernel32 itself otherwise). There are no side-by-side manifests
   here, so no activation context can be created. */

#define INVALID_HANDLE_VALUE ((void *)-1)

/* CreateActCtx: fails with INVALID_HANDLE_VALUE. */
void *CreateActCtx(void *actctx) { return INVALID_HANDLE_VALUE; }
void *CreateActCtxW(void *actctx) { return INVALID_HANDLE_VALUE; }

/* ActivateActCtx / DeactivateActCtx: fail, there is no context to (de)activate. */
int ActivateActCtx(void *actctx, void **cookie) { return 0; }
int DeactivateActCtx(unsigned int flags, void *cookie) { return 0; }

/* ReleaseActCtx: nothing to release. */
void ReleaseActCtx(void *actctx) { }
