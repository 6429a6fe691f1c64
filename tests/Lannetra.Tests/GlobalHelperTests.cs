/*
 * Covers the global helper components: TLS protocol setup, encrypted credential storage, the retry
 * executor, activation contexts built from manifest files, and the registry lookups for remote
 * sessions, Windows versions and installation types. Tests that need registry values write them
 * through RegistryValues, whose undo list restores each previous value on dispose so later tests
 * see the registry as before. Environment variables and the process-wide ServicePointManager
 * setting are restored in finally blocks for the same reason.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using Lannetra.Components.GlobalHelper;
using Lannetra.Components.GlobalHelper.SystemInfo;
using Microsoft.Win32;
using Xunit;

namespace Lannetra.Tests
{
	/// <summary>
	/// Sets registry values for one test and puts the previous ones back afterwards. HKLM goes to a
	/// temporary folder (MONO_REGISTRY_PATH, unless already set before the first registry access).
	/// </summary>
	internal sealed class RegistryValues : IDisposable
	{
		/// <summary>
		/// Holds one undo action per Set call, in call order. Dispose runs them reversed, so a
		/// value set twice ends with its first saved state. For example, setting GlassSessionId to
		/// 5 and then to 6, when it did not exist before, records "restore to absent" and then
		/// "restore to 5"; reversed, 5 is written first and the value is then deleted.
		/// </summary>
		private readonly List<Action> undo = new List<Action>();

		static RegistryValues()
		{
			if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "Lannetra.Tests.registry"));
		}

		/// <summary>
		/// Opens the subkey (creating it if needed), records the current value and its kind, then
		/// writes or deletes the new one. Returns this so several values can be set in one chained
		/// expression.
		/// </summary>
		public RegistryValues Set(RegistryKey root, string path, string name, object value)
		{
			using (var key = root.CreateSubKey(path))
			{
				object old = key.GetValue(name);
				// GetValueKind is only called for a value that exists. For an absent value the
				// undo deletes instead, so Unknown is never written.
				var kind = old == null ? RegistryValueKind.Unknown : key.GetValueKind(name);
				// A null value removes the entry. Tests use this to check the behaviour when a
				// registry value is missing.
				if (value == null)
					key.DeleteValue(name, false);
				else
					key.SetValue(name, value);
				// The undo opens the key again because the handle from this Set is disposed when
				// the method returns. Passing the saved kind writes the old value back with its
				// original registry type.
				undo.Add(() =>
				{
					using (var k = root.CreateSubKey(path))
						if (old == null) k.DeleteValue(name, false); else k.SetValue(name, old, kind);
				});
			}
			return this;
		}

		public void Dispose()
		{
			undo.Reverse();
			undo.ForEach(u => u());
		}
	}

	public class GlobalHelperTests
	{
		/// <summary>
		/// Key the OS tests write version values into.
		/// </summary>
		private const string CurrentVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
		/// <summary>
		/// Key the remote-desktop test writes GlassSessionId into.
		/// </summary>
		private const string TerminalServerKey = @"SYSTEM\CurrentControlSet\Control\Terminal Server";

		/// <summary>
		/// POSIX getsid from the C library: with pid 0 it returns the session ID of the calling
		/// process.
		/// </summary>
		[DllImport("libc")]
		private static extern int getsid(int pid);

		/// <summary>
		/// ServicePointManager.SecurityProtocol is process-wide, so the original value is saved and
		/// put back in finally. Otherwise other tests would run with the flags left here.
		/// </summary>
		[Fact]
		public void InitializeAddsTls12ToTheEnabledProtocols()
		{
			var before = ServicePointManager.SecurityProtocol;
			try
			{
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
				// Initialize is expected to add Tls12 to the flags already set: Tls11 becomes
				// Tls11 | Tls12.
				Initialization.Initialize();
				Assert.Equal(SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12, ServicePointManager.SecurityProtocol);

				// With reset: true, the existing flags are replaced instead of extended, leaving
				// only Tls12.
				Network.SetSecurityProtocol(reset: true);
				Assert.Equal(SecurityProtocolType.Tls12, ServicePointManager.SecurityProtocol);
			}
			finally
			{
				ServicePointManager.SecurityProtocol = before;
			}
		}

		[Fact]
		public void CredentialsAreSavedEncryptedReadBackAndDeletedOnce()
		{
			// The credential file is placed under XDG_CONFIG_HOME, so a fresh folder per run keeps
			// tests apart. The old value is restored in finally; if it was null, setting it back
			// removes the variable.
			string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string profile = Path.Combine(Path.GetTempPath(), "Lannetra.Tests.profile-" + Guid.NewGuid());
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", profile);
			try
			{
				// The stored target name is expected to hold a fixed prefix followed by the first
				// constructor argument and the password name.
				var saver = new WindowsCredentialsSaver("Test", "Entropie");

				Assert.True(saver.SavePassword("Bank", "geheim-123"));
				Assert.Equal("geheim-123", saver.GetPassword("Bank"));
				// Reads the credentials file directly to check it holds the target name but never
				// the plain password.
				string stored = File.ReadAllText(Path.Combine(profile, "CredentialManagement", "credentials.xml"));
				Assert.Contains("Tallatix__TestBank", stored);
				Assert.DoesNotContain("geheim-123", stored);

				// The first delete returns true. Deleting the same name again throws
				// ApplicationException with a German message instead of returning false.
				Assert.True(saver.DeletePassword("Bank"));
				Assert.Null(saver.GetPassword("Bank"));
				var e = Assert.Throws<ApplicationException>(() => saver.DeletePassword("Bank"));
				Assert.Equal("Das Passwort konnte an folgendem Ort nicht gelöscht werden: Windows Credentials", e.Message);
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
				Directory.Delete(profile, true);
			}
		}

		[Fact]
		public void RetryExecutorRetriesUntilTheActionSucceeds()
		{
			// Worked case: calls 1 and 2 throw and call 3 returns 3. With three tries, OnRetry and
			// OnError each fire twice and OnFail never does.
			int calls = 0, retries = 0, errors = 0, fails = 0;
			var executor = new RetryExecutor(3, 0) { OnRetry = () => retries++, OnError = e => errors++, OnFail = e => fails++ };

			int result = executor.Execute(() => ++calls < 3 ? throw new IOException() : calls);

			Assert.Equal(3, result);
			Assert.Equal((2, 2, 0), (retries, errors, fails));
		}

		[Fact]
		public void RetryExecutorGivesUpAfterMaxTries()
		{
			int calls = 0, fails = 0;
			var executor = new RetryExecutor(2, 0) { OnFail = e => fails++ };
			// Always throws, so every run uses up all its tries.
			Action failing = () => { calls++; throw new IOException("weg"); };

			// Execute rethrows the final exception after two calls. TryExecute returns false and
			// hands out the exception after two more. That gives 4 calls, and OnFail fires once
			// per exhausted run, giving 2.
			Assert.Equal("weg", Assert.Throws<IOException>(() => executor.Execute(failing)).Message);
			Assert.False(executor.TryExecute(failing, out Exception thrown));
			Assert.IsType<IOException>(thrown);
			Assert.Equal((4, 2), (calls, fails));

			// With MaxTries 0, TryExecute returns false without calling the action even once, so
			// calls stays at 4.
			executor.MaxTries = 0;
			Assert.False(executor.TryExecute(failing, out thrown));
			Assert.Equal(4, calls);
		}

		[Fact]
		public void ActivationContextComesFromTheManifestBesideTheModule()
		{
			string dir = Path.Combine(Path.GetTempPath(), "Lannetra.Tests.manifests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			try
			{
				// A valid win32 assembly manifest, named like the module with .manifest in place
				// of .dll.
				File.WriteAllText(Path.Combine(dir, "Modul.manifest"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n"
					+ "<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\">\r\n"
					+ "  <assemblyIdentity type=\"win32\" name=\"Modul\" version=\"1.0.0.0\" />\r\n</assembly>");
				// Well-formed XML but not an assembly manifest. Together with the module that has
				// no manifest at all, it gives the two cases expected to be invalid.
				File.WriteAllText(Path.Combine(dir, "Konfiguration.manifest"), "<?xml version=\"1.0\"?>\r\n<configuration />");
				foreach (var (module, valid) in new[] { ("Modul.dll", true), ("Konfiguration.dll", false), ("Fehlt.dll", false) })
				{
					// Fully qualified because the using of System also brings
					// System.ActivationContext into scope.
					var context = new Lannetra.Components.GlobalHelper.ActivationContext(1, Path.Combine(dir, module), typeof(GlobalHelperTests).Assembly);
					Assert.Equal(valid, context.IsValid);
					// Close is expected to leave the context invalid in every case, including
					// those that were never valid.
					context.Close();
					Assert.False(context.IsValid);
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void RemoteDesktopSessionIsASessionOtherThanTheConsoles()
		{
			// Session ID of this process. When GlassSessionId equals it, the process counts as the
			// console session; any other value makes it a remote session.
			int session = getsid(0);
			using (var values = new RegistryValues().Set(Registry.LocalMachine, TerminalServerKey, "GlassSessionId", session))
			{
				Assert.False(TerminalServer.IsRemoteDesktopSession());

				values.Set(Registry.LocalMachine, TerminalServerKey, "GlassSessionId", session + 1);
				Assert.True(TerminalServer.IsRemoteDesktopSession());
				Assert.False(TerminalServer.IsTerminalServicesSession);    // no WMI under Mono: no terminal-services role found

				// A missing GlassSessionId gives false rather than an error.
				values.Set(Registry.LocalMachine, TerminalServerKey, "GlassSessionId", null);
				Assert.False(TerminalServer.IsRemoteDesktopSession());
			}
		}

		[Fact]
		public void OSNamesTheWindowsVersionSetInTheRegistry()
		{
			var hklm = Registry.LocalMachine;
			using (var values = new RegistryValues()
				.Set(hklm, CurrentVersion, "ProductName", "Windows 10 Pro")
				.Set(hklm, CurrentVersion, "CurrentMajorVersionNumber", 10)
				.Set(hklm, CurrentVersion, "CurrentMinorVersionNumber", 0)
				.Set(hklm, CurrentVersion, "CurrentBuild", "22631")
				.Set(hklm, CurrentVersion, "EditionID", "Professional")
				.Set(hklm, CurrentVersion, "InstallationType", "Client"))
			{
				// ProductName says Windows 10, but build 22631 is expected to be named Windows 11.
				// The build number, not ProductName, decides the name here.
				Assert.Equal("10.0", OS.RealVersion);
				Assert.Equal("Windows 11", OS.RealProductName);
				// The full name puts EditionID after the product name, followed by " - " and
				// further text.
				Assert.StartsWith("Windows 11 Professional - ", OS.GetFullRealProductName());
				Assert.True(OS.IsWin11OrHigher);

				// Both changes are recorded in the same RegistryValues, so dispose restores them
				// along with the first set. With InstallationType Server and build 17763, a server
				// release name is expected.
				values.Set(hklm, CurrentVersion, "InstallationType", "Server").Set(hklm, CurrentVersion, "CurrentBuild", "17763");
				Assert.Equal("Windows Server 2019", OS.RealProductName);
			}
		}

		[Fact]
		public void OSNamesAnUnknownVersionByTheProductNameElseUnknown()
		{
			var hklm = Registry.LocalMachine;
			using (var values = new RegistryValues()
				.Set(hklm, CurrentVersion, "CurrentMajorVersionNumber", 9)      // above the kernel version Mono reports
				.Set(hklm, CurrentVersion, "ProductName", "Windows Neu"))
			{
				// An unrecognised major version falls back to ProductName. Once ProductName is
				// removed, "Unknown" is expected.
				Assert.Equal("Windows Neu", OS.RealProductName);
				values.Set(hklm, CurrentVersion, "ProductName", null);
				Assert.Equal("Unknown", OS.RealProductName);
			}
		}

		/// <summary>
		/// Without the monitor value: LXDBEZ gives SinglePlace, and LXDBSRV gives Server with a
		/// local data path, Client with a UNC path, and Unknown with no path. A monitor value
		/// decides on its own: 1 and 2 give Client, 3 gives SinglePlace and 4 gives Unknown,
		/// whatever the engine says.
		/// </summary>
		[Theory]
		[InlineData(null, null, null, InstallationType.Unknown)]
		[InlineData(null, "LXDBEZ", null, InstallationType.SinglePlace)]
		[InlineData(null, "LXDBSRV", @"D:\Daten", InstallationType.Server)]
		[InlineData(null, "LXDBSRV", @"\\server\daten", InstallationType.Client)]
		[InlineData(null, "LXDBSRV", null, InstallationType.Unknown)]
		[InlineData(1, "LXDBEZ", @"\\server\daten", InstallationType.Client)]   // the monitor's type comes first
		[InlineData(2, null, null, InstallationType.Client)]
		[InlineData(3, "LXDBSRV", @"D:\Daten", InstallationType.SinglePlace)]
		[InlineData(4, "LXDBEZ", null, InstallationType.Unknown)]
		public void InstallationTypeAndDataPathFollowTheRegistry(int? monitorType, string engine, string dataPath, InstallationType expected)
		{
			var hklm = Registry.LocalMachine;
			// A unique product name keeps each row's keys apart. The monitor key is shared by all
			// rows and restored by RegistryValues.
			string product = "Test" + Guid.NewGuid().ToString("N");
			using (new RegistryValues()
				.Set(hklm, @"SOFTWARE\Tallatix\Installiert\PostgreSQLMonitor", "Lx_InstallType", monitorType)
				.Set(hklm, @"SOFTWARE\Tallatix\" + product, "EngineName", engine)
				.Set(hklm, @"SOFTWARE\Tallatix\" + product + @"\Verzeichnisse", "Daten", dataPath))
			{
				Assert.Equal(expected, ApplicationEnvironment.GetInstallationType(product));
				// The data path comes back exactly as stored, or null when the value is absent.
				Assert.Equal(dataPath, ApplicationEnvironment.GetDataPath(product));
			}
			// RegistryValues only restores values, so the product key tree created for this row is
			// removed here.
			hklm.DeleteSubKeyTree(@"SOFTWARE\Tallatix\" + product);
		}
	}
}
