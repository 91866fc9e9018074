/*
 * Finds and stores the license record and checks its key. IsLicenseValid compares a 29-character
 * key, in six 4-character blocks, against up to three computed keys and finally a fixed token,
 * counting mismatches only in the blocks whose options are enabled. The Load methods each take the
 * current best LicenseData by ref and replace it only with a decoded record that has a higher
 * SerialNumber, so calling them in turn leaves the newest record found. SaveLicense encrypts the
 * chosen record and writes it back to the registry, the assembly's folder and the common
 * application data folder, each in its own try block.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using Microsoft.Win32;

namespace Licensing
{
	internal partial class ProtectedLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Each enabled option selects one block of DefaultLabel, at offsets 0, 5, 10, 15, 20 and
		/// 25, and each differing block adds one mismatch. Example: with AllowExport and AutoRenew
		/// on, and blocks 0 and 10 both differing, the count is 2. With GraceDays 1, 1 - 2 &lt; 0,
		/// so the alternate key is tried; if it differs in only block 10, the count drops to 1. The
		/// final test then uses allowedMismatches, not GraceDays. DefaultLabel must be at least 29
		/// characters when any check is enabled, or Substring throws.
		/// </summary>
		private static bool IsLicenseValid(int allowedMismatches, ProtectedLicenseProvider.LicenseStatus status)
		{
			bool result;
			string expectedKey = ProtectedLicenseProvider.ComputeLicenseKey(status.UseSecureStorage, status.AutoRenew, status.CheckFourthSegment, status.ShowWatermark, status.AllowExport, status.RequireActivation, true);
			// A computed key that is not exactly 29 characters fails at once, without trying the
			// alternate keys.
			if (expectedKey.Length == 29)
			{
				int mismatches = 0;
				if (status.AllowExport && status.DefaultLabel.Substring(0, 4) != expectedKey.Substring(0, 4))
				{
					mismatches++;
				}
				if (status.UseSecureStorage && status.DefaultLabel.Substring(5, 4) != expectedKey.Substring(5, 4))
				{
					mismatches++;
				}
				if (status.AutoRenew && status.DefaultLabel.Substring(10, 4) != expectedKey.Substring(10, 4))
				{
					mismatches++;
				}
				if (status.CheckFourthSegment && status.DefaultLabel.Substring(15, 4) != expectedKey.Substring(15, 4))
				{
					mismatches++;
				}
				if (status.ShowWatermark && status.DefaultLabel.Substring(20, 4) != expectedKey.Substring(20, 4))
				{
					mismatches++;
				}
				if (status.RequireActivation && status.DefaultLabel.Substring(25, 4) != expectedKey.Substring(25, 4))
				{
					mismatches++;
				}
				// The alternate keys are tried only while the count exceeds GraceDays, so a key
				// already within GraceDays is never compared against them.
				if (status.GraceDays - mismatches < 0)
				{
					expectedKey = ProtectedLicenseProvider.BuildLicenseKeyAlt(status.UseSecureStorage, status.AutoRenew, status.CheckFourthSegment, status.ShowWatermark, status.AllowExport, status.RequireActivation, true);
					// If this key is not 29 characters long, the count from the previous key is
					// kept and carried into the next test.
					if (expectedKey.Length == 29)
					{
						mismatches = 0;
						if (status.AllowExport && status.DefaultLabel.Substring(0, 4) != expectedKey.Substring(0, 4))
						{
							mismatches++;
						}
						if (status.UseSecureStorage && status.DefaultLabel.Substring(5, 4) != expectedKey.Substring(5, 4))
						{
							mismatches++;
						}
						if (status.AutoRenew && status.DefaultLabel.Substring(10, 4) != expectedKey.Substring(10, 4))
						{
							mismatches++;
						}
						if (status.CheckFourthSegment && status.DefaultLabel.Substring(15, 4) != expectedKey.Substring(15, 4))
						{
							mismatches++;
						}
						if (status.ShowWatermark && status.DefaultLabel.Substring(20, 4) != expectedKey.Substring(20, 4))
						{
							mismatches++;
						}
						if (status.RequireActivation && status.DefaultLabel.Substring(25, 4) != expectedKey.Substring(25, 4))
						{
							mismatches++;
						}
					}
					if (status.GraceDays - mismatches < 0)
					{
						expectedKey = ProtectedLicenseProvider.BuildLicenseKey(status.UseSecureStorage, status.AutoRenew, status.CheckFourthSegment, status.ShowWatermark, status.AllowExport, status.RequireActivation, true);
						if (expectedKey.Length == 29)
						{
							mismatches = 0;
							if (status.AllowExport && status.DefaultLabel.Substring(0, 4) != expectedKey.Substring(0, 4))
							{
								mismatches++;
							}
							if (status.UseSecureStorage && status.DefaultLabel.Substring(5, 4) != expectedKey.Substring(5, 4))
							{
								mismatches++;
							}
							if (status.AutoRenew && status.DefaultLabel.Substring(10, 4) != expectedKey.Substring(10, 4))
							{
								mismatches++;
							}
							if (status.CheckFourthSegment && status.DefaultLabel.Substring(15, 4) != expectedKey.Substring(15, 4))
							{
								mismatches++;
							}
							if (status.ShowWatermark && status.DefaultLabel.Substring(20, 4) != expectedKey.Substring(20, 4))
							{
								mismatches++;
							}
							if (status.RequireActivation && status.DefaultLabel.Substring(25, 4) != expectedKey.Substring(25, 4))
							{
								mismatches++;
							}
						}
						// When no computed key is close enough, an exact match with the fixed
						// token clears all mismatches, unless the token equals the excluded
						// string.
						if (status.GraceDays - mismatches < 0)
						{
							string fixedToken = ProtectedLicenseProvider.GetFixedToken();
							if (status.DefaultLabel == fixedToken && fixedToken != Resources.StringLookup.GetString(87984))
							{
								mismatches = 0;
							}
						}
					}
				}
				// Passes when the mismatch count is at most allowedMismatches, so zero mismatches
				// always passes.
				if (allowedMismatches - mismatches < 0)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The organization record is read first, so on equal serial numbers it is kept over the
		/// user record.
		/// </summary>
		internal static void LoadRegistryLicense(ref ProtectedLicenseProvider.LicenseData license, string registryPath, bool includeOrganization)
		{
			if (includeOrganization)
			{
				ProtectedLicenseProvider.ReadRegistryLicense(ref license, registryPath, ProtectedLicenseProvider.RegisteredOrganization);
			}
			ProtectedLicenseProvider.ReadRegistryLicense(ref license, registryPath, ProtectedLicenseProvider.RegisteredUser);
		}

		/// <summary>
		/// With no registryPath given, the LookupText03 path under HKEY_CURRENT_USER is read only
		/// when the LookupText01 path does not exist. Any exception leaves license unchanged.
		/// </summary>
		internal static void ReadRegistryLicense(ref ProtectedLicenseProvider.LicenseData license, string registryPath, string name)
		{
			try
			{
				string primaryPath = ProtectedLicenseProvider.LookupKeys.LookupText01;
				string fallbackPath = ProtectedLicenseProvider.LookupKeys.LookupText03;
				string keyName = name + Resources.StringLookup.GetString(1720);
				RegistryKey registryKey = null;
				registryKey = Registry.CurrentUser;
				RegistryKey registryKey2 = null;
				if (registryPath == null)
				{
					registryKey2 = registryKey.OpenSubKey(primaryPath + keyName, false);
					if (registryKey2 == null)
					{
						registryKey2 = registryKey.OpenSubKey(fallbackPath + keyName, false);
					}
				}
				else
				{
					registryKey2 = registryKey.OpenSubKey(registryPath + keyName, false);
				}
				if (registryKey2 != null)
				{
					ProtectedLicenseProvider.LicenseData candidate = new ProtectedLicenseProvider.LicenseData();
					candidate.TryDecodeLicense((string)registryKey2.GetValue(Resources.StringLookup.GetString(51136)), ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes);
					// A null current record takes the first decoded candidate. After that, only a
					// strictly higher SerialNumber replaces it, so on ties the earlier source
					// wins.
					if (license == null)
					{
						license = candidate;
					}
					if (candidate.SerialNumber > license.SerialNumber)
					{
						license = candidate;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads a license file from the folder of the type's assembly. The file name is
		/// RegisteredUser unless a non-empty fileName is passed.
		/// </summary>
		internal static void LoadAssemblyLicense(ref ProtectedLicenseProvider.LicenseData license, Type type, string fileName)
		{
			try
			{
				string licenseFileName = ProtectedLicenseProvider.RegisteredUser;
				if (fileName != null && fileName.Length > 0)
				{
					licenseFileName = fileName;
				}
				// Skipped when the assembly path is empty or does not name an existing file.
				if (Resources.StringLookup.GetAssemblyPath(type.Assembly).ToString().Length > 0 && File.Exists(Resources.StringLookup.GetAssemblyPath(type.Assembly).ToString()))
				{
					ProtectedLicenseProvider.LicenseData candidate = new ProtectedLicenseProvider.LicenseData();
					string content = ProtectedLicenseProvider.ReadLicenseFile(Path.GetDirectoryName(Resources.StringLookup.GetAssemblyPath(type.Assembly).ToString()), licenseFileName);
					// Null or empty file content is ignored, so the current record stays.
					if (content != null && content.Length > 0)
					{
						candidate.TryDecodeLicense(content, ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes);
						if (license == null)
						{
							license = candidate;
						}
						if (candidate.SerialNumber > license.SerialNumber)
						{
							license = candidate;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The user file is read before the organization file, the reverse of the registry order,
		/// so here the user record wins ties.
		/// </summary>
		internal static void LoadCommonLicense(ref ProtectedLicenseProvider.LicenseData license, string folder, bool includeOrganization)
		{
			ProtectedLicenseProvider.ReadCommonFileLicense(ref license, folder, ProtectedLicenseProvider.RegisteredUser);
			if (includeOrganization)
			{
				ProtectedLicenseProvider.ReadCommonFileLicense(ref license, folder, ProtectedLicenseProvider.RegisteredOrganization);
			}
		}

		/// <summary>
		/// The file path is built by plain concatenation with no separator added, so subFolder must
		/// supply its own path separators.
		/// </summary>
		internal static void ReadCommonFileLicense(ref ProtectedLicenseProvider.LicenseData license, string folder, string fileName)
		{
			try
			{
				string subFolder = ProtectedLicenseProvider.LookupKeys.LookupText04;
				if (folder != null)
				{
					subFolder = folder;
				}
				if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + subFolder + fileName))
				{
					ProtectedLicenseProvider.LicenseData candidate = new ProtectedLicenseProvider.LicenseData();
					// The file bytes are decoded as UTF-16, matching the encoding SaveLicense uses
					// for this file.
					candidate.TryDecodeLicense(Encoding.Unicode.GetString(ProtectedLicenseProvider.ReadFileBytes(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + subFolder + fileName)), ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes);
					if (license == null)
					{
						license = candidate;
					}
					if (candidate.SerialNumber > license.SerialNumber)
					{
						license = candidate;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes to up to four places. Each has its own try block, so a failure at one still lets
		/// the others be written. The registry writes always go to the LookupText01 path, whatever
		/// path the Load methods read from.
		/// </summary>
		internal static void SaveLicense(ref ProtectedLicenseProvider.LicenseData license, Type type, bool saveOrganization, string fileName)
		{
			string licenseFileName = ProtectedLicenseProvider.RegisteredUser;
			if (fileName != null && fileName.Length > 0)
			{
				licenseFileName = fileName;
			}
			if (saveOrganization)
			{
				try
				{
					string primaryPath = ProtectedLicenseProvider.LookupKeys.LookupText01;
					string keyName = ProtectedLicenseProvider.RegisteredOrganization + Resources.StringLookup.GetString(1720);
					RegistryKey registryKey = Registry.CurrentUser;
					// The key is opened read-only first, created only if it is missing, then
					// reopened writable, because the read-only handle cannot take SetValue.
					RegistryKey registryKey2 = registryKey.OpenSubKey(primaryPath + keyName, false);
					if (registryKey2 == null)
					{
						registryKey = Registry.CurrentUser;
						registryKey2 = registryKey.CreateSubKey(primaryPath + keyName);
					}
					registryKey = Registry.CurrentUser;
					registryKey2 = registryKey.OpenSubKey(primaryPath + keyName, true);
					if (registryKey2 != null)
					{
						string value = license.EncryptLicense(ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes);
						registryKey2.SetValue(Resources.StringLookup.GetString(51136), value);
						registryKey2.Close();
					}
				}
				catch
				{
				}
			}
			try
			{
				string primaryPath2 = ProtectedLicenseProvider.LookupKeys.LookupText01;
				// This registry key is named after licenseFileName, so a custom fileName also
				// changes the registry key written.
				string keyName2 = licenseFileName + Resources.StringLookup.GetString(1720);
				RegistryKey registryKey3 = Registry.CurrentUser;
				RegistryKey registryKey4 = registryKey3.OpenSubKey(primaryPath2 + keyName2, false);
				if (registryKey4 == null)
				{
					registryKey3 = Registry.CurrentUser;
					registryKey4 = registryKey3.CreateSubKey(primaryPath2 + keyName2);
				}
				registryKey3 = Registry.CurrentUser;
				registryKey4 = registryKey3.OpenSubKey(primaryPath2 + keyName2, true);
				if (registryKey4 != null)
				{
					string value2 = license.EncryptLicense(ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes);
					registryKey4.SetValue(Resources.StringLookup.GetString(51136), value2);
					registryKey4.Close();
				}
			}
			catch
			{
			}
			try
			{
				// The copy in the assembly folder is written only when the assembly path names an
				// existing file, as in LoadAssemblyLicense.
				if (Resources.StringLookup.GetAssemblyPath(type.Assembly).ToString().Length > 0 && File.Exists(Resources.StringLookup.GetAssemblyPath(type.Assembly).ToString()))
				{
					ProtectedLicenseProvider.WriteLicenseFile(Path.GetDirectoryName(Resources.StringLookup.GetAssemblyPath(type.Assembly).ToString()), licenseFileName, license.EncryptLicense(ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes));
				}
			}
			catch
			{
			}
			try
			{
				// FileMode.Create overwrites any existing file. The text is written as UTF-16 so
				// that ReadCommonFileLicense can decode it. This always uses LookupText04, never a
				// caller's folder.
				FileStream fileStream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ProtectedLicenseProvider.LookupKeys.LookupText04 + licenseFileName, FileMode.Create, FileAccess.ReadWrite);
				byte[] bytes = Encoding.Unicode.GetBytes(license.EncryptLicense(ProtectedLicenseProvider.LicenseBlob, ProtectedLicenseProvider.LicenseKeyBytes));
				fileStream.Write(bytes, 0, bytes.Length);
				fileStream.Close();
			}
			catch
			{
			}
		}
	}
}
