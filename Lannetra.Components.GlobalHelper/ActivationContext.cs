/*
 * Loads a Windows activation context from a manifest and activates it on the current thread, so
 * that DLLs loaded afterwards are resolved through that manifest. The constructor first looks for
 * the manifest as a resource inside a module that sits next to the given assembly, or next to the
 * process executable. If that fails, it looks for a .manifest file beside the module. Close or
 * Dispose undo this: they deactivate with the saved cookie and then release the handle. If neither
 * creation attempt succeeds, nothing is activated and IsValid stays false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Lannetra.Components.GlobalHelper.NativeMethods;

namespace Lannetra.Components.GlobalHelper
{
    public class ActivationContext : IDisposable
    {
        /// <summary>
        /// Starts as the invalid handle, so IsValid and Dispose treat a failed construction as
        /// having nothing to release.
        /// </summary>
        private IntPtr _hActCtx = ActCtx.INVALID_HANDLE_VALUE;
        /// <summary>
        /// Set by ActivateActCtx; a zero cookie tells Dispose to skip deactivation.
        /// </summary>
        private IntPtr _cookie = IntPtr.Zero;
        private bool _disposed;

        /// <param name="resourceID">ID of the manifest</param>
        /// <param name="moduleName">Name of the supporting library where the manifest is (e.g. msproj.dll)</param>
        public ActivationContext(uint resourceID, string moduleName, Assembly assembly = null)
        {
            ActCtx.ACTCTX initActCtx = ActCtx.ACTCTX.Create();
            initActCtx.dwFlags = ActCtx.ACTCTX_FLAG_RESOURCE_NAME_VALID | ActCtx.ACTCTX_FLAG_APPLICATION_NAME_VALID; // we're going to specify the resource identifier
            initActCtx.lpResourceName = resourceID;
            // Example: for an assembly at C:\App\x.dll and moduleName msproj.dll, the source is
            // C:\App\msproj.dll.
            initActCtx.lpSource = GetModulePath(moduleName, assembly);

            _hActCtx = ActCtx.CreateActCtx(ref initActCtx);

            if(_hActCtx == ActCtx.INVALID_HANDLE_VALUE)
            {
                // we use assembly manifest fallback (*.exe.manifest)
                initActCtx.dwFlags = ActCtx.ACTCTX_FLAG_APPLICATION_NAME_VALID; // unset ACTCTX_FLAG_RESOURCE_NAME_VALID
                initActCtx.lpResourceName = 0;
                // Continuing the example, the fallback source becomes C:\App\msproj.manifest; the
                // resource name is cleared together with its flag.
                initActCtx.lpSource = Path.ChangeExtension(initActCtx.lpSource, ".manifest");

                _hActCtx = ActCtx.CreateActCtx(ref initActCtx);

                if (_hActCtx == ActCtx.INVALID_HANDLE_VALUE)
                {
                    // Inactive context, fallbacks to default DLL loading behavior
                    return;
                }
            }

            // We can now activate this context...
            ActCtx.ActivateActCtx(_hActCtx, out _cookie);
        }

        /// <summary>
        /// Uses the directory of assembly.Location when an assembly is given, otherwise the
        /// directory of the process's main module; if moduleName is rooted, Path.Combine returns it
        /// unchanged.
        /// </summary>
        private string GetModulePath(string moduleName, Assembly assembly = null)
        {
            string path = null;
            if (assembly != null)
            {
                path = assembly.Location;
            }
            else
            {
                path = Process.GetCurrentProcess().MainModule.FileName;
            }
            return Path.Combine(Path.GetDirectoryName(path), moduleName);
        }

        public void Close()
        {
            Dispose(true);
        }

        public bool IsValid => _hActCtx != ActCtx.INVALID_HANDLE_VALUE;

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. Deactivation must come before release, and since activation is per thread it
        /// belongs on the thread that ran the constructor.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(_disposed)
            {
                return;
            }

            if(_hActCtx != ActCtx.INVALID_HANDLE_VALUE)
            {
                if(_cookie != IntPtr.Zero)
                {
                    ActCtx.DeactivateActCtx(0, _cookie);
                }

                ActCtx.ReleaseActCtx(_hActCtx);
            }

            _disposed = true;
            // Resetting the handle makes IsValid report false after disposal.
            _hActCtx = ActCtx.INVALID_HANDLE_VALUE;
            _cookie = IntPtr.Zero;
        }
    }
}
