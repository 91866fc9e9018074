using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace LicenseActivation
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		private class LicenseSettings
		{
			private static Dictionary<string, int> settingIndexes;

			internal string Signature;

			internal ArrayList Items;

			internal bool AllowOffline;

			internal bool AllowNetwork;

			internal bool RequireActivation;

			internal bool RequireRegistration;

			internal bool AllowRoaming;

			internal bool CheckClock;

			internal bool EnableLogging;

			internal bool UseProxy;

			internal bool ShowTrayIcon;

			internal bool AutoUpdate;

			internal bool ReportUsage;

			internal string ServerAddress;

			internal bool AllowCopy;

			internal bool AdditionalFlag;

			internal bool AllowSharing;

			internal string ProductName;

			internal string LicenseKey;

			internal int GraceDays;

			internal int MaxInstances;

			internal bool AllowVirtualMachine;

			internal bool AllowDebug;

			internal int TrialLength;

			internal bool AllowEvaluation;

			internal DateTime ExpiryDate;

			internal bool WarnBeforeExpiry;

			internal int WarningDays;

			internal bool AllowFallback;

			internal int RetryCount;

			internal bool AllowOfflineActivation;

			internal int PollInterval;

			internal bool StrictMode;

			internal int CheckIntervalDays;

			internal bool AllowReactivation;

			internal bool EnableEncryption;

			internal bool UseHardwareId;

			internal bool UseDiskId;

			internal bool UseMacAddress;

			internal bool UseCpuId;

			internal bool ValidateSignature;

			internal bool ValidateTimestamp;

			internal bool AllowTransfer;

			internal bool AllowUpgrade;

			internal bool AllowDowngrade;

			internal bool ShowAboutDialog;

			internal bool ShowLicenseDialog;

			internal bool AllowTrialExtension;

			internal string MessageNoLicense;

			internal string MessageExpired;

			internal string MessageTrial;

			internal string MessageInvalid;

			internal string MessageRegistered;

			internal string MessageBlocked;

			internal string MessageOffline;

			internal string MessageUpgrade;

			internal string ContactEmail;

			internal string SupportUrl;

			internal Hashtable Properties;

			public LicenseSettings()
			{
				StartupGuard.SLV0fFIsptsZtjvFft17();
				Signature = "";
				Items = new ArrayList();
				AllowOffline = true;
				AllowNetwork = true;
				CheckClock = true;
				ShowTrayIcon = true;
				ServerAddress = "";
				AllowCopy = true;
				ProductName = StringResolver.LocalizedStrings.BHDLhq6o7(117648);
				LicenseKey = StorageKeys.DecodedText12;
				GraceDays = 5;
				TrialLength = 31;
				ExpiryDate = DateTime.Now.AddDays(1.0);
				WarningDays = 20;
				RetryCount = 10;
				PollInterval = 60;
				CheckIntervalDays = 1;
				EnableEncryption = true;
				UseHardwareId = true;
				UseDiskId = true;
				UseMacAddress = true;
				UseCpuId = true;
				ValidateSignature = true;
				ValidateTimestamp = true;
				AllowTransfer = true;
				AllowUpgrade = true;
				AllowDowngrade = true;
				ShowAboutDialog = true;
				ShowLicenseDialog = true;
				MessageNoLicense = StringResolver.LocalizedStrings.BHDLhq6o7(117666);
				MessageExpired = StringResolver.LocalizedStrings.BHDLhq6o7(117978);
				MessageTrial = StringResolver.LocalizedStrings.BHDLhq6o7(118200);
				MessageInvalid = StringResolver.LocalizedStrings.BHDLhq6o7(118628);
				MessageRegistered = StringResolver.LocalizedStrings.BHDLhq6o7(118898);
				MessageBlocked = StringResolver.LocalizedStrings.BHDLhq6o7(119072);
				MessageOffline = StringResolver.LocalizedStrings.BHDLhq6o7(119406);
				MessageUpgrade = StringResolver.LocalizedStrings.BHDLhq6o7(119460);
				ContactEmail = "";
				SupportUrl = StringResolver.LocalizedStrings.BHDLhq6o7(119622);
				Properties = new Hashtable();
			}

			internal bool LoadVerified(byte[] data)
			{
				try
				{
					MemoryStream memoryStream = new MemoryStream(data);
					BinaryReader binaryReader = new BinaryReader(memoryStream);
					memoryStream.Position = 0L;
					byte[] key = binaryReader.ReadBytes(binaryReader.ReadInt32());
					byte[] ivArray = binaryReader.ReadBytes((int)(memoryStream.Length - 4 - key.Length));
					binaryReader.Close();
					if (ActivationLicenseProvider.cg(ActivationLicenseProvider.Twbdh1TG6(StringResolver.LocalizedStrings.BHDLhq6o7(119644)), ivArray, key))
					{
						return true;
					}
					return false;
				}
				catch
				{
					return false;
				}
			}

			private static Dictionary<string, int> GetSettingIndexes()
			{
				if (settingIndexes == null)
				{
					Dictionary<string, int> indexes = new Dictionary<string, int>(57);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120478), 0);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120522), 1);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120556), 2);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120578), 3);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120600), 4);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120628), 5);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120638), 6);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120648), 7);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120660), 8);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120668), 9);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120692), 10);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120718), 11);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120728), 12);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120750), 13);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120778), 14);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120798), 15);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120828), 16);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120852), 17);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120896), 18);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120928), 19);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120966), 20);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(120998), 21);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121042), 22);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121074), 23);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121118), 24);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121142), 25);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121178), 26);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121196), 27);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121226), 28);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121250), 29);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121286), 30);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121308), 31);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121342), 32);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121358), 33);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121406), 34);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121460), 35);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121486), 36);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121520), 37);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121568), 38);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121594), 39);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121620), 40);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121658), 41);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121704), 42);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121740), 43);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121770), 44);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121794), 45);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121826), 46);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121864), 47);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121902), 48);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(121952), 49);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122010), 50);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122058), 51);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122100), 52);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122136), 53);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122180), 54);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122224), 55);
					indexes.Add(StringResolver.LocalizedStrings.BHDLhq6o7(122250), 56);
					settingIndexes = indexes;
				}
				return settingIndexes;
			}

			internal bool ParseSettings(byte[] data)
			{
				try
				{
					MemoryStream memoryStream = new MemoryStream(data);
					BinaryReader binaryReader = new BinaryReader(memoryStream);
					memoryStream.Position = 0L;
					byte[] key = binaryReader.ReadBytes(binaryReader.ReadInt32());
					byte[] bytes = binaryReader.ReadBytes((int)(memoryStream.Length - 4 - key.Length));
					binaryReader.Close();
					string text = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
					Items.Clear();
					Properties.Clear();
					string[] array = text.Split('|');
					for (int i = 0; i < array.Length / 2; i++)
					{
						int index;
						if (!GetSettingIndexes().TryGetValue(array[i * 2], out index))
						{
							continue;
						}
                        switch (index)
                        {
                            case 0:
                                RequireActivation = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 1:
                                RequireRegistration = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 2:
                                AllowOffline = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 3:
                                AllowNetwork = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 4:
                                AllowRoaming = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 5:
                                CheckClock = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 6:
                                EnableLogging = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 7:
                                ShowTrayIcon = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 8:
                                AutoUpdate = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 9:
                                ReportUsage = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 10:
                                ServerAddress = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 11:
                                UseProxy = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 12:
                                AllowCopy = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 13:
                                AdditionalFlag = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 14:
                                AllowSharing = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 15:
                                ProductName = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 16:
                                LicenseKey = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 17:
                                GraceDays = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 18:
                                MaxInstances = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 19:
                                AllowVirtualMachine = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 20:
                                AllowDebug = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 21:
                                TrialLength = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 22:
                                AllowEvaluation = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 23:
                                ExpiryDate = ParseDate(array[i * 2 + 1]);
                                continue;
                            case 24:
                                WarnBeforeExpiry = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 25:
                                WarningDays = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 26:
                                AllowFallback = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 27:
                                RetryCount = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 28:
                                AllowOfflineActivation = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 29:
                                PollInterval = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 30:
                                StrictMode = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 31:
                                CheckIntervalDays = ParseInt(array[i * 2 + 1]);
                                continue;
                            case 32:
                                AllowReactivation = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 33:
                                EnableEncryption = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 34:
                                UseHardwareId = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 35:
                                UseDiskId = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 36:
                                UseMacAddress = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 37:
                                UseCpuId = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 38:
                                ValidateSignature = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 39:
                                ValidateTimestamp = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 40:
                                AllowTransfer = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 41:
                                AllowDowngrade = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 42:
                                ShowAboutDialog = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 43:
                                ShowLicenseDialog = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 44:
                                AllowTrialExtension = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 45:
                                AllowUpgrade = ParseBool(array[i * 2 + 1]);
                                continue;
                            case 46:
                                MessageNoLicense = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 47:
                                MessageExpired = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 48:
                                MessageTrial = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 49:
                                MessageInvalid = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 50:
                                MessageRegistered = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 51:
                                MessageBlocked = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 52:
                                MessageUpgrade = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 53:
                                MessageOffline = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 54:
                                ContactEmail = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 55:
                                SupportUrl = DecodeText(array[i * 2 + 1]);
                                continue;
                            case 56:
                                {
                                    string[] array2 = DecodeText(array[i * 2 + 1]).Split('|');
                                    for (int j = 0; j < array2.Length / 2; j++)
                                    {
                                        Properties.Add(array2[j * 2], array2[j * 2 + 1]);
                                    }

                                    break;
                                }
                        }
                    }
				}
				catch
				{
					return false;
				}
				return true;
			}

			internal bool ParseBool(string value)
			{
				if (value == StringResolver.LocalizedStrings.BHDLhq6o7(122280))
				{
					return true;
				}
				return false;
			}

			internal int ParseInt(string value)
			{
				return Convert.ToInt32(value);
			}

			internal string DecodeText(string value)
			{
				if (value.Length != 0)
				{
					byte[] bytes = Convert.FromBase64String(value);
					return Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
				}
				return "";
			}

			internal DateTime ParseDate(string value)
			{
				string s = value.Substring(0, 4);
				string s2 = value.Substring(4, 2);
				string s3 = value.Substring(6, 2);
				return new DateTime(Convert.ToInt32(s), Convert.ToInt32(s2), Convert.ToInt32(s3));
			}
		}

		internal partial class LicenseState
		{
			internal bool DecryptFields(string text, byte[] key, byte[] iv)
			{
				byte[] array = Convert.FromBase64String(text);
				RijndaelManaged val = new RijndaelManaged();
				val.Mode = CipherMode.CBC;
				ICryptoTransform transform = val.CreateDecryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(array, 0, array.Length);
				cryptoStream.FlushFinalBlock();
				byte[] array2 = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				text = Encoding.Unicode.GetString(array2, 0, array2.Length);
				try
				{
					string[] array3 = text.Split('|');
					for (int i = 0; i < array3.Length / 2; i++)
					{
						if (array3[i * 2] == StorageKeys.DecodedText25)
						{
							LicenseType = ParseInt(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText26)
						{
							ErrorCount = ParseInt(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText27)
						{
							TrialDays = ParseInt(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText28)
						{
							Level = ParseInt(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText29)
						{
							MachineId = ParseULong(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText30)
						{
							CreatedDate = ParseDate(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText31)
						{
							ExpiresOn = ParseDate(array3[i * 2 + 1]);
						}
						else if (array3[i * 2] == StorageKeys.DecodedText32)
						{
							Label = array3[i * 2 + 1];
						}
					}
				}
				catch
				{
					return false;
				}
				return true;
			}

			internal bool IsValidProductKey(string text)
			{
				if (text == StringResolver.LocalizedStrings.BHDLhq6o7(117570))
				{
					return true;
				}
				return false;
			}

			internal int ParseInt(string text)
			{
				return Convert.ToInt32(text);
			}

			internal ulong ParseULong(string text)
			{
				return Convert.ToUInt64(text);
			}

			internal DateTime ParseDate(string text)
			{
				string s = text.Substring(0, 4);
				string s2 = text.Substring(4, 2);
				string s3 = text.Substring(6, 2);
				return new DateTime(Convert.ToInt32(s), Convert.ToInt32(s2), Convert.ToInt32(s3));
			}

			internal string EncryptFields(byte[] key, byte[] iv)
			{
				encodedFields = "";
				AppendField(StorageKeys.DecodedText25);
				AppendValue(LicenseType);
				AppendField(StorageKeys.DecodedText26);
				AppendValue(ErrorCount);
				AppendField(StorageKeys.DecodedText27);
				AppendValue(TrialDays);
				AppendField(StorageKeys.DecodedText28);
				AppendValue(Level);
				AppendField(StorageKeys.DecodedText29);
				AppendValue(MachineId);
				AppendField(StorageKeys.DecodedText30);
				AppendValue(CreatedDate);
				AppendField(StorageKeys.DecodedText31);
				AppendValue(ExpiresOn);
				AppendField(StorageKeys.DecodedText32);
				AppendValue(Label);
				byte[] bytes = Encoding.Unicode.GetBytes(encodedFields);
				RijndaelManaged val = new RijndaelManaged();
				val.Mode = CipherMode.CBC;
				ICryptoTransform transform = val.CreateEncryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(bytes, 0, bytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] inArray = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				encodedFields = Convert.ToBase64String(inArray);
				return encodedFields;
			}

			internal void AppendField(string text)
			{
				if (encodedFields.Length > 0)
				{
					encodedFields += StringResolver.LocalizedStrings.BHDLhq6o7(117576);
				}
				encodedFields += text;
			}

			internal void AppendValue(object value)
			{
				encodedFields += StringResolver.LocalizedStrings.BHDLhq6o7(117582);
				if (value is int)
				{
					encodedFields += ((int)value).ToString();
				}
				else if (value is DateTime)
				{
					string text = encodedFields;
					DateTime dateTime = (DateTime)value;
					encodedFields = text + dateTime.Year.ToString(StringResolver.LocalizedStrings.BHDLhq6o7(117588)) + dateTime.Month.ToString(StringResolver.LocalizedStrings.BHDLhq6o7(117596)) + dateTime.Day.ToString(StringResolver.LocalizedStrings.BHDLhq6o7(117604));
				}
				else if (value is ulong)
				{
					encodedFields += ((ulong)value).ToString();
				}
				else
				{
					if (!(value is string))
					{
						throw new Exception(StringResolver.LocalizedStrings.BHDLhq6o7(117612));
					}
					encodedFields += value.ToString();
				}
			}
		}

		[DebuggerStepThrough]
		[WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
		[DesignerCategory("code")]
		[GeneratedCode("wsdl", "2.0.50727.42")]
		internal partial class ActivationService : SoapHttpClientProtocol
		{
			private SendOrPostCallback activateCompletedCallback;

			private ActivateCompletedEventHandler activateCompletedHandler;

			public ActivationService(string url)
			{
				StartupGuard.SLV0fFIsptsZtjvFft17();
				base.Url = url;
			}
		}
	}
}
