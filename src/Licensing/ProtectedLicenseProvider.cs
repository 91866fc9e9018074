/*
 * Hands out licenses to the component-model licensing system and runs a one-time startup
 * validation, both through ValidateLicense, with the static IsValidating flag stopping validation
 * from re-entering itself. The static constructor first compares an encoded form of the host
 * assembly's public key token with a fixed string and never returns if they differ; otherwise it
 * gives most shared static fields empty starting values. Those statics hold license state such as
 * status, days remaining, registered user and organization and key material, shared by every
 * instance. The native imports give raw file access, the module path, window enabling, process
 * termination and network adapter queries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Licensing {
	[DesignTimeVisible(false)]
	internal partial class ProtectedLicenseProvider : LicenseProvider {
		/// <summary>
		/// Equals 2^-31, so an int from 0 to int.MaxValue multiplied by it lands in [0, 1).
		/// </summary>
		private const double IntScale = 4.656612873077393e-10;
		/// <summary>
		/// Equals 2^-32, so any uint multiplied by it lands in [0, 1).
		/// </summary>
		private const double UIntScale = 2.3283064365386963e-10;
		private const uint SeedY = 842502087u;
		private const uint SeedZ = 3579807591u;
		private const uint SeedW = 273326509u;
		/// <summary>
		/// These access rights, share modes and creation dispositions match the Win32 CreateFile
		/// constants passed to the native CreateFile imports.
		/// </summary>
		private const uint GenericWrite = 1073741824u;
		private const uint GenericRead = 2147483648u;
		private const uint FileShareRead = 1u;
		private const uint FileShareWrite = 2u;
		private const uint CreateNew = 1u;
		private const uint CreateAlways = 2u;
		private const uint OpenExisting = 3u;
		private const uint OpenAlways = 4u;

		/// <summary>
		/// Records that a license was requested before doing anything else, so the refresher sees
		/// the request even when the nested-call shortcut below returns early.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			xWoIhnV020lgtfNujX.LicenseRefresher.LicenseRequested = true;
			// A request that arrives while a validation is already running gets an empty-key
			// license at once instead of starting a second, recursive validation.
			if (IsValidating) {
				return new ProviderLicense(this, "");
			}
			IsValidating = true;
			License license = ValidateLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
			IsValidating = false;
			// Refresh runs only after IsValidating is cleared, so any license request it triggers
			// goes through full validation.
			xWoIhnV020lgtfNujX.LicenseRefresher.Refresh();
			return license;
		}

		private uint randomX;
		private uint randomY;
		private uint randomZ;
		private uint randomW;
		private uint randomBitBuffer;

		/// <summary>
		/// IsInitialized is set before the lock and before validating, so later calls return at
		/// once; the validation itself runs under SyncRoot.
		/// </summary>
		internal static void InitializeLicensing() {
			if (!IsInitialized) {
				IsInitialized = true;
				lock (SyncRoot)
				{
					// Validates against the host type with no license context, using a fresh
					// instance because the state it touches is static.
					new ProtectedLicenseProvider().ValidateLicense(null, Type.GetTypeFromHandle(ResourceHost.HostTypes.GetTypeHandle(33554451)), true, true, false, false, false, "", "", null, false, false, false);
					xWoIhnV020lgtfNujX.LicenseRefresher.Refresh();
				}
			}
		}

		[DllImport("user32.dll", EntryPoint = "EnableWindow")] internal static extern bool EnableWindow(IntPtr hWnd, bool enable);
		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)] public static extern uint GetModuleFileName([In] IntPtr module, [Out] StringBuilder fileName, [In][MarshalAs(UnmanagedType.U4)] int size);
		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)] internal static extern bool TerminateProcess(IntPtr process, int exitCode);
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)] internal static extern IntPtr GetCurrentProcess();

		internal static object SyncRoot;

		/// <summary>
		/// Builds a message from a table format string, a description of the current LicenseManager
		/// context, and the host assembly's simple name joined to the caller's message by another
		/// table string.
		/// </summary>
		internal static string FormatLicenseInfo(string message) {
			string contextDescription = DescribeContext(LicenseManager.CurrentContext);
			return string.Format(StringTable.StringTable.GetString(87766), contextDescription, Type.GetTypeFromHandle(ResourceHost.HostTypes.GetTypeHandle(33554444)).Assembly.GetName().Name + StringTable.StringTable.GetString(58454) + message);
		}

		internal static object StateLock;
		private static SortedList licenseCache;
		private static SortedList typeCache;
		private static bool IsValidating;
		private static bool IsInitialized;
		internal static byte[] CachedKeyData;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ProtectedLicenseProvider()
		{
			// The key-token check comes before any field is set, so a mismatch leaves every static
			// at its default.
			if (StringTable.StringTable.Encode(Convert.ToBase64String(Type.GetTypeFromHandle(ResourceHost.HostTypes.GetTypeHandle(33554451)).Assembly.GetName().GetPublicKeyToken()), "MqpBBYSNb") != "t0wW4QLDEJVtsG/PUya+HLmxHxspggsNJBbeSpUhZVo=")
			{
				// The loop never ends even if Fail returns, so the type initializer never finishes
				// and other threads that touch the class wait on it.
				while (true)
				{
					StringTable.StringTable.Fail();
				}
			}
			SyncRoot = new object();
			StateLock = new object();
			licenseCache = new SortedList();
			typeCache = new SortedList();
			IsValidating = false;
			IsInitialized = false;
			CachedKeyData = new byte[0];
			// Placeholder key material.
			LicenseBlob = new byte[32];
			// Placeholder key material.
			LicenseKeyBytes = new byte[16];
			// Strings start empty rather than null, so code that reads them before validation gets
			// "" and not a null reference.
			ProductKey = "";
			ProductVersion = "";
			serialBytes = new byte[0];
			serialLoaded = false;
			serialPart1 = string.Empty;
			serialPart2 = string.Empty;
			serialPart3 = string.Empty;
			serialPart4 = string.Empty;
			serialFlag1 = false;
			serialFlag2 = false;
			timerLock = new object();
			timerStarted = false;
			IsActivated = false;
			DaysRemaining = -1;
			CurrentStatus = null;
			licenseFilePath = null;
			RegisteredUser = "";
			RegisteredOrganization = "";
			extraValue1 = "";
			extraFlag1 = false;
			extraValue2 = "";
			extraFlag2 = false;
			extraValue3 = "";
			extraFlag3 = false;
			extraValue4 = "";
			extraFlag4 = false;
			extraValue5 = "";
			extraFlag5 = false;
			extraValue6 = "";
			extraFlag6 = false;
			extraValue7 = "";
			extraFlag7 = false;
			extraValue8 = "";
			extraFlag8 = false;
			extraValue9 = "";
			extraFlag9 = false;
		}

		/// <summary>
		/// expirationTimer and expirationDate are not set in the static constructor, so they keep
		/// their defaults of null and DateTime.MinValue until assigned.
		/// </summary>
		internal static byte[] LicenseBlob; internal static byte[] LicenseKeyBytes; internal static string ProductKey; internal static string ProductVersion; private static System.Timers.Timer expirationTimer; private static DateTime expirationDate; private static byte[] serialBytes; private static bool serialLoaded; private static string serialPart1; private static string serialPart2; private static string serialPart3; private static string serialPart4; private static bool serialFlag1; private static bool serialFlag2; private static object timerLock; private static bool timerStarted; internal static bool IsActivated; internal static int DaysRemaining;
		/// <summary>
		/// These imports use uint file handles, which pair with the uint-returning CreateFile
		/// below; CreateFileHandle returns an IntPtr instead and does not fit them directly.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)] private static extern uint GetFileSize(uint file, IntPtr fileSizeHigh);
		[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)] private static extern uint ReadFile(uint file, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);
		[DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)] private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
		[DllImport("kernel32.dll", EntryPoint = "CreateFile")] private static extern IntPtr CreateFileHandle(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);
		/// <summary>
		/// The static constructor starts each extraValue at "" and each extraFlag at false.
		/// </summary>
		internal static ProtectedLicenseProvider.LicenseStatus CurrentStatus; private static string licenseFilePath; internal static string RegisteredUser; internal static string RegisteredOrganization; private static string extraValue1; private static bool extraFlag1; private static string extraValue2; private static bool extraFlag2; private static string extraValue3; private static bool extraFlag3; private static string extraValue4; private static bool extraFlag4; private static string extraValue5; private static bool extraFlag5; private static string extraValue6; private static bool extraFlag6; private static string extraValue7; private static bool extraFlag7; private static string extraValue8; private static bool extraFlag8; private static string extraValue9; private static bool extraFlag9;
		[DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)] private static extern bool WriteFile(uint file, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);
		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)] private static extern bool CloseHandle(uint handle);
		[DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)] internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long size);
	}
}
