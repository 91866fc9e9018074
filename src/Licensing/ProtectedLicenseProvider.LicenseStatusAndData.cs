/*
 * Holds licensing settings and message texts, checks a signed license blob, and converts a license
 * record to and from encrypted text. LicenseStatus starts with fixed defaults and messages drawn
 * from the numbered string table. Its VerifySignature splits a blob into a length-prefixed
 * signature and the payload after it, then hands both to a check. LookupKeys fills, once, the tag
 * strings that name each record field. LicenseData writes its fields as alternating tag and value
 * text, encrypts that with a CBC cipher and Base64-encodes it. TryDecodeLicense reverses those
 * steps, so both sides depend on the same tags, field formats, key and IV.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
namespace Licensing
{
	[DesignTimeVisible(false)]
	internal partial class ProtectedLicenseProvider : LicenseProvider
	{
		internal partial class LicenseStatus
		{
			internal static v0vdshESvmI29nk5hy SharedState;
			internal string ProductName;
			internal ArrayList ErrorList;
			internal bool CheckOnStartup;
			internal bool AllowOffline;
			internal bool ShowReminder;
			internal bool AllowTrialExtension;
			internal bool EnforceExpiry;
			internal string SupportEmail;
			internal string SupportUrl;
			internal bool LogEvents;
			internal bool ValidateOnline;
			internal bool ShowWatermark;
			internal bool UseSecureStorage;
			internal bool AutoRenew;
			internal bool AllowExport;
			internal bool RequireActivation;
			internal bool BlockOnTamper;
			internal bool NotifyByMail;
			internal string BannerText;
			internal bool ShowBanner;
			internal bool ForceUpgrade;
			internal bool AllowDowngrade;
			internal string BuyUrl;
			internal bool ShowPrices;
			internal int ReminderDays;
			internal string DefaultLabel;
			internal int RetryCount;
			internal int GraceDays;
			internal bool IsEnabled;
			internal bool AllowRemote;
			internal int TrialDays;
			internal bool HasTrial;
			internal DateTime NextCheck;
			internal bool LogToFile;
			internal int MaxRetries;
			internal bool ShowDialog;
			internal int TimeoutSeconds;
			internal bool CacheLocally;
			internal int CacheMinutes;
			internal bool AllowProxy;
			internal int MinVersion;
			internal bool Verbose;
			internal bool ShowTrayIcon;
			internal bool AllowOfflineActivation;
			internal bool CheckClock;
			internal bool EnableTelemetry;
			internal bool ShowSplashScreen;
			internal bool ReadOnly;
			internal bool AllowCopy;
			internal bool AllowPrint;
			internal bool ShowAbout;
			internal bool AllowSharing;
			internal bool StrictMode;
			internal bool AutoUpdate;
			internal bool AllowBeta;
			internal bool ShowHelp;
			internal bool AllowReset;
			internal bool ShowNag;
			internal string TrialMessage;
			internal string ExpiredMessage;
			internal string ActivationMessage;
			internal string RenewalMessage;
			internal string ErrorMessage;
			internal string SuccessMessage;
			internal string ContactMessage;
			internal string PurchaseMessage;
			internal string UpgradeMessage;
			internal string NoticeMessage;
			internal string TamperMessage;
			internal bool IsValid;
			internal int WarningDays;
			internal string LicenseKey;
			internal string KeyFormat;
			internal Hashtable ValuesByName;
			/// <summary>
			/// Fields not assigned here keep their type defaults (false, 0 or null), so only the
			/// listed settings start switched on.
			/// </summary>
			public LicenseStatus()
			{
				Bootstrap2.BootstrapHelper.Initialize();
				ProductName = "";
				ErrorList = new ArrayList();
				CheckOnStartup = true;
				AllowOffline = true;
				SupportEmail = "";
				SupportUrl = "";
				ShowWatermark = true;
				AllowExport = true;
				BannerText = "";
				ShowBanner = true;
				BuyUrl = Resources.StringLookup.dRxfdpXGkd(91698);
				ReminderDays = 28;
				// Reading this static field runs the LookupKeys static constructor first, so the
				// tag strings are filled before the label is copied.
				DefaultLabel = ProtectedLicenseProvider.LookupKeys.TagDefaultLabel;
				RetryCount = 5;
				TrialDays = 31;
				// Set relative to local time when the object is built, so the next check falls one
				// day after construction.
				NextCheck = DateTime.Now.AddDays(1.0);
				MaxRetries = 20;
				TimeoutSeconds = 10;
				CacheMinutes = 60;
				MinVersion = 1;
				ShowTrayIcon = true;
				AllowOfflineActivation = true;
				CheckClock = true;
				EnableTelemetry = true;
				ShowSplashScreen = true;
				ReadOnly = true;
				AllowCopy = true;
				AllowPrint = true;
				ShowAbout = true;
				AllowSharing = true;
				StrictMode = true;
				AutoUpdate = true;
				ShowHelp = true;
				AllowReset = true;
				ShowNag = true;
				TrialMessage = Resources.StringLookup.dRxfdpXGkd(91716);
				ExpiredMessage = Resources.StringLookup.dRxfdpXGkd(92028);
				ActivationMessage = Resources.StringLookup.dRxfdpXGkd(92250);
				RenewalMessage = Resources.StringLookup.dRxfdpXGkd(92678);
				ErrorMessage = Resources.StringLookup.dRxfdpXGkd(92948);
				SuccessMessage = Resources.StringLookup.dRxfdpXGkd(93122);
				ContactMessage = Resources.StringLookup.dRxfdpXGkd(93456);
				PurchaseMessage = Resources.StringLookup.dRxfdpXGkd(93510);
				UpgradeMessage = Resources.StringLookup.dRxfdpXGkd(93672);
				NoticeMessage = Resources.StringLookup.dRxfdpXGkd(93864);
				TamperMessage = Resources.StringLookup.dRxfdpXGkd(94050);
				IsValid = true;
				WarningDays = 90;
				LicenseKey = "";
				KeyFormat = Resources.StringLookup.dRxfdpXGkd(94160);
				ValuesByName = new Hashtable();
			}
			/// <summary>
			/// Expects a blob laid out as a 4-byte little-endian Int32 length, that many signature
			/// bytes, then the payload to the end. For a 100-byte blob whose length field is 64,
			/// the signature is bytes 4 to 67 and the payload is the last 32 bytes. The answer is
			/// just the result of the iQ1n4v8KTT check on payload and signature.
			/// </summary>
			internal bool VerifySignature(byte[] data)
			{
				try
				{
					MemoryStream stream = new MemoryStream(data);
					BinaryReader reader = new BinaryReader(stream);
					stream.Position = 0L;
					int signatureLength = reader.ReadInt32();
					byte[] signature = reader.ReadBytes(signatureLength);
					// Uses the signature bytes actually read rather than the declared length, so a
					// length larger than the blob leaves an empty payload instead of a negative
					// count.
					byte[] payload = reader.ReadBytes((int)(stream.Length - 4L - (long)signature.Length));
					reader.Close();
					bool result;
					if (!ProtectedLicenseProvider.iQ1n4v8KTT(ProtectedLicenseProvider.PmenRcQDUi(Resources.StringLookup.dRxfdpXGkd(88056), 2048), payload, signature))
					{
						result = false;
					}
					else
					{
						result = true;
					}
					return result;
				}
				catch
				{
					// Null data, a negative length field or any failure inside the check all end
					// here, so callers only ever see false for a broken blob.
					return false;
				}
			}
			/// <summary>
			/// Reads a chunk whose length is the single byte at offset, which limits it to 0 to 255
			/// bytes. With offset 3 and buffer[3] equal to 5, it copies bytes 4 to 8 and moves
			/// offset to 9. Array.Copy throws if the buffer ends early.
			/// </summary>
			private static byte[] ReadLengthPrefixed(ref int offset, byte[] buffer)
			{
				byte[] chunk = new byte[(int)buffer[offset]];
				Array.Copy(buffer, offset + 1, chunk, 0, chunk.Length);
				offset = offset + 1 + chunk.Length;
				return chunk;
			}
		}
		internal partial class LookupKeys
		{
			/// <summary>
			/// The runtime runs this once, before the first use of any static member. The tag
			/// values set here are the keys that EncryptLicense writes and TryDecodeLicense
			/// matches, so changing one breaks reading of records written earlier.
			/// </summary>
			static LookupKeys()
			{
				Bootstrap2.BootstrapHelper.Initialize();
				ProtectedLicenseProvider.LookupKeys.LookupText01 = Resources.StringLookup.dRxfdpXGkd(90620);
				ProtectedLicenseProvider.LookupKeys.LookupText02 = Resources.StringLookup.dRxfdpXGkd(90666);
				ProtectedLicenseProvider.LookupKeys.LookupText03 = Resources.StringLookup.dRxfdpXGkd(90682);
				ProtectedLicenseProvider.LookupKeys.LookupText04 = Resources.StringLookup.dRxfdpXGkd(90732);
				ProtectedLicenseProvider.LookupKeys.LookupText05 = Resources.StringLookup.dRxfdpXGkd(90772);
				ProtectedLicenseProvider.LookupKeys.LookupText06 = Resources.StringLookup.dRxfdpXGkd(90810);
				ProtectedLicenseProvider.LookupKeys.LookupText07 = Resources.StringLookup.dRxfdpXGkd(90842);
				ProtectedLicenseProvider.LookupKeys.LookupText08 = Resources.StringLookup.dRxfdpXGkd(90880);
				ProtectedLicenseProvider.LookupKeys.LookupText09 = Resources.StringLookup.dRxfdpXGkd(90922);
				ProtectedLicenseProvider.LookupKeys.LookupText10 = Resources.StringLookup.dRxfdpXGkd(90964);
				ProtectedLicenseProvider.LookupKeys.LookupText11 = Resources.StringLookup.dRxfdpXGkd(91002);
				ProtectedLicenseProvider.LookupKeys.LookupText12 = Resources.StringLookup.dRxfdpXGkd(91040);
				ProtectedLicenseProvider.LookupKeys.LookupText13 = Resources.StringLookup.dRxfdpXGkd(91086);
				ProtectedLicenseProvider.LookupKeys.TagDefaultLabel = Resources.StringLookup.dRxfdpXGkd(91120);
				ProtectedLicenseProvider.LookupKeys.LookupText14 = Resources.StringLookup.dRxfdpXGkd(91182);
				ProtectedLicenseProvider.LookupKeys.LookupText15 = Resources.StringLookup.dRxfdpXGkd(91214);
				ProtectedLicenseProvider.LookupKeys.BIOY9DtcgF = Resources.StringLookup.dRxfdpXGkd(91240);
				ProtectedLicenseProvider.LookupKeys.LookupText17 = Resources.StringLookup.dRxfdpXGkd(91270);
				ProtectedLicenseProvider.LookupKeys.LookupText18 = Resources.StringLookup.dRxfdpXGkd(91294);
				ProtectedLicenseProvider.LookupKeys.LookupText19 = Resources.StringLookup.dRxfdpXGkd(91332);
				ProtectedLicenseProvider.LookupKeys.CHFY7yk8qe = Resources.StringLookup.dRxfdpXGkd(91364);
				ProtectedLicenseProvider.LookupKeys.LookupText21 = Resources.StringLookup.dRxfdpXGkd(91406);
				ProtectedLicenseProvider.LookupKeys.LookupText22 = Resources.StringLookup.dRxfdpXGkd(91442);
				ProtectedLicenseProvider.LookupKeys.LookupText23 = Resources.StringLookup.dRxfdpXGkd(91480);
				ProtectedLicenseProvider.LookupKeys.LookupText24 = Resources.StringLookup.dRxfdpXGkd(91514);
				ProtectedLicenseProvider.LookupKeys.LookupText25 = Resources.StringLookup.dRxfdpXGkd(91550);
				ProtectedLicenseProvider.LookupKeys.TagLicenseType = Resources.StringLookup.dRxfdpXGkd(91578);
				ProtectedLicenseProvider.LookupKeys.TagUserLimit = Resources.StringLookup.dRxfdpXGkd(91584);
				ProtectedLicenseProvider.LookupKeys.TagRevision = Resources.StringLookup.dRxfdpXGkd(91590);
				ProtectedLicenseProvider.LookupKeys.TagMaxClients = Resources.StringLookup.dRxfdpXGkd(13078);
				ProtectedLicenseProvider.LookupKeys.TagSerialNumber = Resources.StringLookup.dRxfdpXGkd(91596);
				ProtectedLicenseProvider.LookupKeys.OdDYWOLfam = Resources.StringLookup.dRxfdpXGkd(91602);
				ProtectedLicenseProvider.LookupKeys.TagEndDate = Resources.StringLookup.dRxfdpXGkd(91608);
				ProtectedLicenseProvider.LookupKeys.TagCustomerName = Resources.StringLookup.dRxfdpXGkd(91614);
				ProtectedLicenseProvider.LookupKeys.TagLastCheckDate = Resources.StringLookup.dRxfdpXGkd(1854);
				ProtectedLicenseProvider.LookupKeys.dqMYG1Ffdy = Resources.StringLookup.dRxfdpXGkd(91620);
				ProtectedLicenseProvider.LookupKeys.TagProductCode = Resources.StringLookup.dRxfdpXGkd(91626);
				ProtectedLicenseProvider.LookupKeys.TagNotes = Resources.StringLookup.dRxfdpXGkd(91632);
				ProtectedLicenseProvider.LookupKeys.LookupText26 = Resources.StringLookup.dRxfdpXGkd(91638);
				ProtectedLicenseProvider.LookupKeys.LookupText27 = Resources.StringLookup.dRxfdpXGkd(7968);
			}
		}
		/// <summary>
		/// One license record. EncryptLicense writes the twelve tagged fields, and TryDecodeLicense
		/// reads them back.
		/// </summary>
		internal class LicenseData
		{
			internal DateTime StartDate;
			internal DateTime EndDate;
			internal DateTime LastCheckDate;
			internal int LicenseType;
			internal int UserLimit;
			internal int Revision;
			internal ulong SerialNumber;
			internal int MaxClients;
			internal string CustomerName;
			internal bool IsTrial;
			internal string ProductCode;
			internal string Notes;
			/// <summary>
			/// Holds the tag and value text while EncryptLicense builds it, and keeps the Base64
			/// result afterwards.
			/// </summary>
			private string serialBuffer;
			public LicenseData()
			{
				Bootstrap2.BootstrapHelper.Initialize();
				// Only the local date is kept. The time part is midnight, which matches what
				// ParseDate produces.
				StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				// Starts earlier than any date a record can carry until a decoded record sets it.
				LastCheckDate = new DateTime(1700, 1, 1);
				Revision = 1;
				CustomerName = "";
				IsTrial = true;
				ProductCode = "";
				Notes = "";
				serialBuffer = "";
			}
			/// <summary>
			/// Base64 decoding and decryption happen outside the try block. Bad Base64 throws
			/// FormatException, and a wrong key or IV usually throws CryptographicException to the
			/// caller rather than returning false. Only the field parsing is turned into a false
			/// result.
			/// </summary>
			internal bool TryDecodeLicense(string license, byte[] key, byte[] iv)
			{
				byte[] cipherBytes = Convert.FromBase64String(license);
				SymmetricAlgorithm symmetricAlgorithm = Resources.StringLookup.gpvfQmMn0S();
				symmetricAlgorithm.Mode = CipherMode.CBC;
				ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] plainBytes = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				// Must use the same UTF-16 encoding as EncryptLicense, or the text will not match
				// the tags.
				license = Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);
				string[] parts;
				int i;
				bool result;
				try
				{
					parts = license.Split(new char[]
					{
						'|'
					});
					// Parts are read as tag and value pairs. With 5 parts, pairs 0-1 and 2-3 are
					// read and part 4 is ignored. Unknown tags are skipped, a repeated tag lets
					// the later value win, and missing tags leave earlier values in place. The
					// split is on '|', so text values read back intact only when they contain no
					// '|', and the separator written by AppendKey and AppendValue must be that
					// same character.
					for (i = 0; i < parts.Length / 2; i++)
					{
						if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagLicenseType)
						{
							LicenseType = ParseInt(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagUserLimit)
						{
							UserLimit = ParseInt(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagRevision)
						{
							Revision = ParseInt(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagMaxClients)
						{
							MaxClients = ParseInt(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagSerialNumber)
						{
							SerialNumber = ParseULong(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.OdDYWOLfam)
						{
							StartDate = ParseDate(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagEndDate)
						{
							EndDate = ParseDate(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagLastCheckDate)
						{
							LastCheckDate = ParseDate(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.dqMYG1Ffdy)
						{
							IsTrial = ParseBool(parts[i * 2 + 1]);
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagCustomerName)
						{
							CustomerName = parts[i * 2 + 1];
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagProductCode)
						{
							ProductCode = parts[i * 2 + 1];
						}
						else if (parts[i * 2] == ProtectedLicenseProvider.LookupKeys.TagNotes)
						{
							Notes = parts[i * 2 + 1];
						}
					}
				}
				catch
				{
					// Fields parsed before the failing pair keep their new values, so a false
					// result can leave the record partly updated.
					result = false;
					return result;
				}
				result = true;
				return result;
			}
			/// <summary>
			/// True only for an exact match with the text AppendValue writes for true. Any other
			/// text, including the false text, gives false.
			/// </summary>
			internal bool ParseBool(string value)
			{
				return value == Resources.StringLookup.dRxfdpXGkd(51136);
			}
			/// <summary>
			/// Convert.ToInt32 returns 0 for null and throws FormatException or OverflowException
			/// for bad text, which makes TryDecodeLicense return false.
			/// </summary>
			internal int ParseInt(string value)
			{
				return Convert.ToInt32(value);
			}
			/// <summary>
			/// Text with a minus sign or a value above ulong's range throws OverflowException.
			/// </summary>
			internal ulong ParseULong(string value)
			{
				return Convert.ToUInt64(value);
			}
			/// <summary>
			/// Reads fixed positions: four year digits, then two month digits, then two day digits,
			/// ignoring anything after the eighth character. Shorter text, or a month or day out of
			/// range, throws ArgumentOutOfRangeException.
			/// </summary>
			internal DateTime ParseDate(string value)
			{
				string year = value.Substring(0, 4);
				string month = value.Substring(4, 2);
				string day = value.Substring(6, 2);
				return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
			}
			/// <summary>
			/// Always writes all twelve pairs in one fixed order, starting from an empty buffer, so
			/// repeated calls give the same text for the same fields. The key and IV must suit the
			/// algorithm from gpvfQmMn0S, or CreateEncryptor throws.
			/// </summary>
			internal string EncryptLicense(byte[] key, byte[] iv)
			{
				serialBuffer = "";
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagLicenseType);
				AppendValue(LicenseType);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagUserLimit);
				AppendValue(UserLimit);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagRevision);
				AppendValue(Revision);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagMaxClients);
				AppendValue(MaxClients);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagSerialNumber);
				AppendValue(SerialNumber);
				AppendKey(ProtectedLicenseProvider.LookupKeys.OdDYWOLfam);
				AppendValue(StartDate);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagEndDate);
				AppendValue(EndDate);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagLastCheckDate);
				AppendValue(LastCheckDate);
				AppendKey(ProtectedLicenseProvider.LookupKeys.dqMYG1Ffdy);
				AppendValue(IsTrial);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagCustomerName);
				AppendValue(CustomerName);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagProductCode);
				AppendValue(ProductCode);
				AppendKey(ProtectedLicenseProvider.LookupKeys.TagNotes);
				AppendValue(Notes);
				// FlushFinalBlock below writes the final padded block, which the decryptor needs
				// to finish without error.
				byte[] bytes = Encoding.Unicode.GetBytes(serialBuffer);
				SymmetricAlgorithm symmetricAlgorithm = Resources.StringLookup.gpvfQmMn0S();
				symmetricAlgorithm.Mode = CipherMode.CBC;
				ICryptoTransform transform = symmetricAlgorithm.CreateEncryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(bytes, 0, bytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] inArray = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				// The result is kept in serialBuffer as well as returned.
				serialBuffer = Convert.ToBase64String(inArray);
				return serialBuffer;
			}
			/// <summary>
			/// Adds the separator only when text already exists, so the output never starts with
			/// it. After a first pair "K1 sep V1", this adds "sep K2".
			/// </summary>
			internal void AppendKey(string key)
			{
				if (serialBuffer.Length > 0)
				{
					serialBuffer += Resources.StringLookup.dRxfdpXGkd(9576);
				}
				serialBuffer += key;
			}
			/// <summary>
			/// Every value is preceded by the separator, so pairs come out as key, separator,
			/// value. The type is chosen from the boxed value, and any type not listed, including a
			/// null string, reaches the exception at the end.
			/// </summary>
			internal void AppendValue(object value)
			{
				serialBuffer += Resources.StringLookup.dRxfdpXGkd(9576);
				if (value is int)
				{
					serialBuffer += ((int)value).ToString();
					return;
				}
				if (value is DateTime)
				{
					// ParseDate reads this back by fixed positions, so the two format strings must
					// give four year characters and two each for month and day.
					serialBuffer = serialBuffer + ((DateTime)value).Year.ToString(Resources.StringLookup.dRxfdpXGkd(91646)) + ((DateTime)value).Month.ToString(Resources.StringLookup.dRxfdpXGkd(91654)) + ((DateTime)value).Day.ToString(Resources.StringLookup.dRxfdpXGkd(91654));
					return;
				}
				if (value is ulong)
				{
					serialBuffer += ((ulong)value).ToString();
					return;
				}
				if (value is string)
				{
					serialBuffer += value.ToString();
					return;
				}
				// The true text is the same string ParseBool compares against. The false text only
				// has to differ from it.
				if (value is bool)
				{
					if ((bool)value)
					{
						serialBuffer += Resources.StringLookup.dRxfdpXGkd(51136);
						return;
					}
					serialBuffer += Resources.StringLookup.dRxfdpXGkd(20160);
					return;
				}
				throw new Exception(Resources.StringLookup.dRxfdpXGkd(91662));
			}
		}
	}
}
