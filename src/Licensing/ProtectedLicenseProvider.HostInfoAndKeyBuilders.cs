/*
 * Builds and reports licensing details for the running program: it reads assembly metadata,
 * resolves the path of the entry executable, shows messages to the user, and produces six-group
 * license keys. BuildLicenseKey and BuildLicenseKeyAlt hash machine-identity strings group by
 * group, or reuse a cached key through FormatLicenseKey. GetLicenseKey picks one of the builders
 * by comparing the mode marker. The key builders serialize on StateLock, and GetEntryLocation
 * caches its result in activationCode.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Security.Permissions;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Management;
using System.Windows.Forms;
using static StringTable.StringTable;

namespace Licensing
{
    internal partial class ProtectedLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Returns one metadata value picked by attributeType, or an empty string for any type not
        /// handled here. typeof(Version) and typeof(string) are not attributes and act only as
        /// selectors for the version text and the simple assembly name.
        /// </summary>
        string GetAssemblyAttributeValue(Assembly assembly, Type attributeType)
        {
            try
            {
                // Each attribute branch indexes the first element of GetCustomAttributes. If the
                // assembly lacks that attribute the indexing throws, and the catch below turns
                // that into an empty string.
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    AssemblyCompanyAttribute companyAttribute = ((AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0]);
                    return companyAttribute.Company.ToString();
                }
                else if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute copyrightAttribute = ((AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0]);
                    return copyrightAttribute.Copyright.ToString();
                }
                else if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute descriptionAttribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return descriptionAttribute.Description.ToString();
                }
                else if (attributeType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return productAttribute.Product.ToString();
                }
                else if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return titleAttribute.Title.ToString();
                }
                else if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute trademarkAttribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return trademarkAttribute.Trademark.ToString();
                }
                else if (attributeType == typeof(Version))
                {
                    // Two string-table values are removed from the formatted version before it is
                    // returned.
                    Version version = assembly.GetName().Version;
                    return version.ToString().Replace(GetString(89236), "").Replace(GetString(89244), "");
                }
                else if (attributeType == typeof(string))
                {
                    return assembly.GetName().Name;
                }
            }
            catch
            {
                // Any failure, including a missing attribute or a null property, yields an empty
                // string instead of an exception.
                return "";
            }
            return "";
        }

        /// <summary>
        /// Sends a message to the first available channel and never throws. It first tries a static
        /// handler found by attribute, then a MessageBox, then LogFallbackMessage.
        /// </summary>
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    // Scans every type in this assembly for one carrying an attribute whose type
                    // has this exact full name. It stops at the first match.
                    Type[] types = typeof(ProtectedLicenseProvider).Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        foreach (object attribute in types[i].GetCustomAttributes(false))
                        {
                            if (attribute.GetType().FullName == "tFC5QtQ7FyrOPUwsvi.eO9B14sSt0i8U0vTGS")
                            {
                                // A null target with InvokeMember calls a static member on the
                                // matched type, and the message is its only argument. The return
                                // after it keeps the MessageBox from also appearing.
                                types[i].InvokeMember(GetString(89250), BindingFlags.InvokeMethod, null, null, new object[] { message });
                                return;
                            }
                        }
                    }
                }
                catch
                {

                }
                // Reached when no type matched or the reflective call threw, because the empty
                // catch above swallows those failures.
                try
                {
                    MessageBox.Show(message);
                }
                catch
                {
                    // Used only when MessageBox.Show throws. The message is wrapped between two
                    // string-table values before it is passed on.
                    LogFallbackMessage(GetString(89276) + message + GetString(89356));
                }
            }
            catch
            {

            }
        }

        internal static void LogFallbackMessage(string message)
        {

        }

        /// <summary>
        /// Returns the full path or URI of the program's entry executable and caches it in
        /// activationCode, so later calls return the stored value. On any unhandled failure it
        /// returns an empty string without caching.
        /// </summary>
        static string GetEntryLocation()
        {
            try
            {
                if (activationCode == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    // GetEntryAssembly returns null when no managed entry assembly exists, for
                    // example in some hosted or unmanaged-started processes. In that case the path
                    // comes from the process module.
                    if (entryAssembly == null)
                    {
                        try
                        {
                            // The capacity of 260 matches the classic Windows path limit. The same
                            // value is passed as the buffer size.
                            StringBuilder buffer = new StringBuilder(260);
                            GetModuleFileName(IntPtr.Zero, buffer, buffer.Capacity);
                            activationCode = Path.GetFullPath(buffer.ToString());
                        }
                        catch
                        {
                            // Used when the native lookup fails. It falls back to this executing
                            // assembly's code base rather than the entry assembly.
                            string fallbackCodeBase = Assembly.GetExecutingAssembly().EscapedCodeBase;
                            Uri fallbackUri = new Uri(fallbackCodeBase);
                            // A URI whose scheme matches this string-table value is converted to a
                            // local path. Any other scheme is kept as the full URI text.
                            if (fallbackUri.Scheme == GetString(89386))
                            {
                                activationCode = ToLocalPath(fallbackCodeBase);
                            }
                            else
                            {
                                activationCode = fallbackUri.ToString();
                            }
                        }
                        return activationCode;
                    }
                    // EscapedCodeBase is a URI string, so it is parsed before deciding how to
                    // render it.
                    string codeBase = entryAssembly.EscapedCodeBase;
                    Uri uri = new Uri(codeBase);
                    if (uri.Scheme == GetString(89386))
                    {
                        activationCode = ToLocalPath(codeBase);
                    }
                    else
                    {
                        activationCode = uri.ToString();
                    }
                }
                return activationCode;
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// Converts a URI string to a local path. The fragment is appended because Uri.LocalPath
        /// leaves out any fragment part. Throws UriFormatException on input that is not a valid
        /// URI.
        /// </summary>
        internal static string ToLocalPath(string url)
        {
            Uri uri = new Uri(url);
            return uri.LocalPath + uri.Fragment;
        }

        /// <summary>
        /// Builds a key of six groups joined by the GetString(1860) separator. The parameters are
        /// ordered part2 to part5, then part1, then part6, while the groups are emitted in order 1
        /// to 6. An enabled part adds bytes 3 and 11 of the hash of a machine-identity string. A
        /// disabled part adds two bytes from the hash of the key built so far, so that group
        /// depends only on the earlier groups. Hash must return at least 16 bytes, since index 15
        /// is read.
        /// </summary>
        internal static string BuildLicenseKey(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6, bool useCached)
        {
            lock (StateLock)
            {
                // A cached signatureText is used only when it holds at least 29 characters. That
                // is six four-character groups plus five separators, the length FormatLicenseKey's
                // substrings require.
                if (useCached && signatureText != null && signatureText.Length >= 29)
                {
                    return FormatLicenseKey(signatureText, part2, part3, part4, part5, part1, part6);
                }
                string key = "";
                if (part1)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart1()));
                    key = hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    // With part1 disabled the key starts from a fixed string-table value, and
                    // every later disabled group is derived from it. For example, with part1 and
                    // part2 both false, group two comes from bytes 6 and 7 of the hash of that
                    // fixed text.
                    key = GetString(89406);
                }
                if (part2)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart2()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    // Each disabled group hashes the whole current key, separators included, and
                    // uses its own pair of byte indices: 6/7, 15/7, 2/14, 1/9 and 6/8. Changing
                    // any index changes every key built with that part turned off.
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(GetString(89398));
                    key += hash[7].ToString(GetString(89398)) + GetString(1860);
                }
                if (part3)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart3()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(GetString(89398));
                    key += hash[7].ToString(GetString(89398)) + GetString(1860);
                }
                if (part4)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart4()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(GetString(89398));
                    key += hash[14].ToString(GetString(89398)) + GetString(1860);
                }
                if (part5)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart5()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(GetString(89398));
                    key += hash[9].ToString(GetString(89398)) + GetString(1860);
                }
                if (part6)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart6()));
                    key += hash[3].ToString(GetString(89398));
                    // The last group gets no trailing separator.
                    key += hash[11].ToString(GetString(89398));
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(GetString(89398));
                    key += hash[8].ToString(GetString(89398));
                }
                return key;
            }
        }

        internal static string GetFixedToken()
        {
            return GetString(87984);
        }

        internal static string GetModeMarker()
        {
            return GetString(89420);
        }

        /// <summary>
        /// Returns BuildLicenseKeyAlt's result when the mode marker equals the GetString(89420)
        /// value, and BuildLicenseKeyClassic's otherwise. Caching is always allowed here.
        /// </summary>
        internal static string GetLicenseKey(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6)
        {
            if (GetModeMarker() == GetString(89420))
            {
                return BuildLicenseKeyAlt(part2, part3, part4, part5, part1, part6, true);
            }
            else
            {
                return BuildLicenseKeyClassic(part2, part3, part4, part5, part1, part6, true);
            }
        }


        /// <summary>
        /// Matches BuildLicenseKey step for step with two differences. The cache comes from
        /// wiweWS9lGM instead of signatureText, and the fifth group hashes GetMachineIdPart5Alt.
        /// Keys built by the two methods differ only when part5 is enabled, or through the cached
        /// text.
        /// </summary>
        internal static string BuildLicenseKeyAlt(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6, bool useCached)
        {
            lock (StateLock)
            {
                if (useCached && wiweWS9lGM != null && wiweWS9lGM.Length >= 29)
                {
                    return FormatLicenseKey(wiweWS9lGM, part2, part3, part4, part5, part1, part6);
                }
                string key = "";
                if (part1)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart1()));
                    key = hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    key = GetString(89406);
                }
                if (part2)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart2()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(GetString(89398));
                    key += hash[7].ToString(GetString(89398)) + GetString(1860);
                }
                if (part3)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart3()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(GetString(89398));
                    key += hash[7].ToString(GetString(89398)) + GetString(1860);
                }
                if (part4)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart4()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(GetString(89398));
                    key += hash[14].ToString(GetString(89398)) + GetString(1860);
                }
                if (part5)
                {
                    // This is the only hardware source that differs from BuildLicenseKey.
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart5Alt()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398)) + GetString(1860);
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(GetString(89398));
                    key += hash[9].ToString(GetString(89398)) + GetString(1860);
                }
                if (part6)
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(GetMachineIdPart6()));
                    key += hash[3].ToString(GetString(89398));
                    key += hash[11].ToString(GetString(89398));
                }
                else
                {
                    byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(GetString(89398));
                    key += hash[8].ToString(GetString(89398));
                }
                return key;
            }
        }


        /// <summary>
        /// Rebuilds a key from a cached one while still honouring the part flags. Enabled parts
        /// copy four characters at offsets 0, 5, 10, 15, 20 and 25. Disabled parts are recomputed
        /// from the hash of the key built so far, using the same byte indices as the builders. So a
        /// cached key and a fresh one agree whenever the cache came from the same machine.
        /// storedKey must have at least 29 characters or Substring throws; both callers check this
        /// first.
        /// </summary>
        internal static string FormatLicenseKey(string storedKey, bool part2, bool part3, bool part4, bool part5, bool part1, bool part6)
        {
            string key = "";
            if (part1)
            {
                // Only the four group characters are copied; separators are always re-added from
                // GetString(1860). A stored key with other separators therefore comes out with the
                // current one.
                key = storedKey.Substring(0, 4) + GetString(1860);
            }
            else
            {
                key = GetString(89406);
            }
            if (part2)
            {
                key = key + storedKey.Substring(5, 4) + GetString(1860);
            }
            else
            {
                byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                key += hash[6].ToString(GetString(89398));
                key = key + hash[7].ToString(GetString(89398)) + GetString(1860);
            }
            if (part3)
            {
                key = key + storedKey.Substring(10, 4) + GetString(1860);
            }
            else
            {
                byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                key += hash[15].ToString(GetString(89398));
                key = key + hash[7].ToString(GetString(89398)) + GetString(1860);
            }
            if (part4)
            {
                key = key + storedKey.Substring(15, 4) + GetString(1860);
            }
            else
            {
                byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                key += hash[2].ToString(GetString(89398));
                key = key + hash[14].ToString(GetString(89398)) + GetString(1860);
            }
            if (part5)
            {
                key = key + storedKey.Substring(20, 4) + GetString(1860);
            }
            else
            {
                byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                key += hash[1].ToString(GetString(89398));
                key = key + hash[9].ToString(GetString(89398)) + GetString(1860);
            }
            if (part6)
            {
                // As in the builders, the sixth group ends the key with no separator. Any
                // characters after offset 28 in storedKey are ignored.
                key += storedKey.Substring(25, 4);
            }
            else
            {
                byte[] hash = Hash(Encoding.Unicode.GetBytes(key));
                key += hash[6].ToString(GetString(89398));
                key += hash[8].ToString(GetString(89398));
            }
            return key;
        }

    }
}
