/*
 * Wraps single framework calls in static methods. The areas covered are strings, SortedList,
 * ArrayList and Hashtable, AppDomain and assembly reflection, files, processes, dates, streams and
 * symmetric encryption, plus forwarders into BindingTarget. Nearly every wrapper takes and returns
 * object, casts to the real type, and makes exactly one call, so a wrong argument type surfaces at
 * run time as InvalidCastException inside the wrapper, not at compile time. The encryption
 * wrappers follow the library's required order: set the cipher mode, create the encryptor, write
 * bytes through a stream, flush the final block, take the memory stream's array, then
 * Base64-encode it. StorageKeys fills its static text fields once, the first time the type is
 * used. LicenseState starts with both dates on today's date and one trial day.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace LicenseActivation
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Casts target to BindingTarget and passes args to its smu8cxjPw. A target of any other
        /// type throws InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyChangeArgs(object target, ChangeEventArgs args)
        {
            ((BindingTarget)target).smu8cxjPw(args);
        }
        /// <summary>
        /// This and the next two wrappers share one signature but reach different BindingTarget
        /// methods. Swapping one call for another still compiles while sending the payload
        /// somewhere else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HandleEventPayload(object target, EventPayload payload)
        {
            ((BindingTarget)target).xZ7LoaM7t(payload);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ProcessEventPayload(object target, EventPayload payload)
        {
            ((BindingTarget)target).BQCrgNwMn(payload);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DispatchEventPayload(object target, EventPayload payload)
        {
            ((BindingTarget)target).ey(payload);
        }
        /// <summary>
        /// The indexer adds the key when it is absent and overwrites the value when it is present,
        /// so repeated keys never throw here, unlike AddToSortedList. A null key throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSortedListItem(object list, object key, object value)
        {
            ((SortedList)list)[key] = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringOf(object text, int start, int length)
        {
            // Throws ArgumentOutOfRangeException when start plus length runs past the end. For
            // example, "ABCDE" with start 1 and length 3 gives "BCD".
            return ((string)text).Substring(start, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreStringsDifferent(object left, object right)
        {
            // String inequality compares characters ordinally, not references. Two nulls give
            // false and exactly one null gives true.
            return (string)left != (string)right;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetLicenseUsageMode(object context)
        {
            // Returns Designtime when the context belongs to a designer and Runtime otherwise.
            return ((LicenseContext)context).UsageMode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentAppDomain()
        {
            return AppDomain.CurrentDomain;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainAssemblies(object domain)
        {
            // Returns an array of the assemblies loaded at the moment of the call; assemblies
            // loaded later are not in it.
            return ((AppDomain)domain).GetAssemblies();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHashtableEnumerator(object table)
        {
            // The returned enumerator starts before the first entry, so MoveEnumeratorNext must
            // succeed before GetEnumeratorKey or GetEnumeratorValue is read. Entry order is not
            // defined.
            return ((Hashtable)table).GetEnumerator();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnumeratorKey(object enumerator)
        {
            // Throws InvalidOperationException before the first MoveNext or after MoveNext has
            // returned false.
            return ((IDictionaryEnumerator)enumerator).Key;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnumeratorValue(object enumerator)
        {
            return ((IDictionaryEnumerator)enumerator).Value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveEnumeratorNext(object enumerator)
        {
            // Returns false once the entries are exhausted. Changing the table during enumeration
            // makes the next call throw InvalidOperationException.
            return ((IEnumerator)enumerator).MoveNext();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FillRandomBytes(object random, object buffer)
        {
            ((Random)random).NextBytes((byte[])buffer);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyArray(object source, int sourceIndex, object destination, int destinationIndex, int length)
        {
            // Throws when either range runs past its array. When source and destination are the
            // same array, overlapping ranges are still copied correctly.
            Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64Segment(object data, int offset, int length)
        {
            // Emits four characters for each started group of three bytes, padded with '=': five
            // bytes from the offset give eight characters ending in one '='. A length of zero
            // gives an empty string.
            return Convert.ToBase64String((byte[])data, offset, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCallingAssembly()
        {
            // NoInlining matters most here. GetCallingAssembly reports the assembly of the method
            // that called this wrapper, and inlining would move the answer one frame up.
            return Assembly.GetCallingAssembly();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddToArrayList(object list, object value)
        {
            // Returns the index the value landed at, which equals the count before the add.
            return ((ArrayList)list).Add(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryAssembly()
        {
            // Returns null when the process was not started from a managed executable.
            return Assembly.GetEntryAssembly();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssembly()
        {
            // Always the assembly that contains this class, whoever calls the wrapper.
            return Assembly.GetExecutingAssembly();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            // Throws for a null or empty oldValue. A null newValue removes every occurrence.
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetArrayListItem(object list, int index)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            return ((ArrayList)list)[index];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListManifestResourceNames(object assembly)
        {
            // Returns an empty array when the assembly embeds no resources.
            return ((Assembly)assembly).GetManifestResourceNames();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text)
        {
            // Uses the current culture, so the same text can upper-case differently on machines
            // with different locale settings.
            return ((string)text).ToUpper();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStream(object stream, object buffer, int offset, int count)
        {
            // May return fewer bytes than count, and returns 0 only at the end of the stream, so a
            // full read needs a loop until the total is reached.
            return ((Stream)stream).Read((byte[])buffer, offset, count);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetArrayListCount(object list)
        {
            return ((ArrayList)list).Count;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFallbackObject()
        {
            return cc();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBaseDirectory(object domain)
        {
            return ((AppDomain)domain).BaseDirectory;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            // Returns false instead of throwing for a null, empty or malformed path, or one the
            // process may not access.
            return Directory.Exists((string)path);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfInArrayList(object list, object value)
        {
            // Matches with Equals and returns the first matching index, or -1 when nothing
            // matches.
            return ((ArrayList)list).IndexOf(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSetupInformation(object domain)
        {
            return ((AppDomain)domain).SetupInformation;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPrivateBinPath(object setup)
        {
            // Null when the domain was set up without private paths. Otherwise it is a
            // semicolon-separated list under the base directory.
            return ((AppDomainSetup)setup).PrivateBinPath;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainData(object domain, object name)
        {
            // Returns null for a name that was never set in the domain.
            return ((AppDomain)domain).GetData((string)name);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDirectoryFiles(object path, object pattern)
        {
            // Throws DirectoryNotFoundException for a missing folder, so DirectoryExists should
            // pass first. The pattern uses wildcards such as "*.dll".
            return Directory.GetFiles((string)path, (string)pattern);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcess2()
        {
            // Each call returns a new Process component for the same running process.
            return Process.GetCurrentProcess();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object process)
        {
            // IntPtr.Zero when the process has no visible main window.
            return ((Process)process).MainWindowHandle;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisplayMessage(object message)
        {
            ShowMessage((string)message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            // Local wall-clock time, so anything compared with it depends on the system clock and
            // time zone.
            return DateTime.Now;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ChangeEventArgs GetChangeArgs(object target)
        {
            return ((BindingTarget)target).LLbNarEIy();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static EventPayload GetEventPayload(object target)
        {
            return ((BindingTarget)target).c4hW07Q6Q();
        }
        /// <summary>
        /// Each setter in this run forwards one value to a different BindingTarget method. Two
        /// setters with the same parameter type can be swapped without a compile error but would
        /// change which member receives the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag01(object target, bool value)
        {
            ((BindingTarget)target).RWRWjRALMp(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag02(object target, bool value)
        {
            ((BindingTarget)target).VHIUi8I6v(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount01(object target, int value)
        {
            ((BindingTarget)target).XReKMhteg(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount02(object target, int value)
        {
            ((BindingTarget)target).BuJFOFPty(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag03(object target, bool value)
        {
            ((BindingTarget)target).fb(value);
        }
        /// <summary>
        /// The DateTime is passed on unchanged, including its Kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetTime(object target, DateTime value)
        {
            ((BindingTarget)target).ez(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag04(object target, bool value)
        {
            ((BindingTarget)target).D2wi9QtC0(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount03(object target, int value)
        {
            ((BindingTarget)target).UXeM23O1t(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount04(object target, int value)
        {
            ((BindingTarget)target).P77vanJM2(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag05(object target, bool value)
        {
            ((BindingTarget)target).ZT8xZdNrk(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount05(object target, int value)
        {
            ((BindingTarget)target).RW20npgH9(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount06(object target, int value)
        {
            ((BindingTarget)target).fOMn9ayBE(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag06(object target, bool value)
        {
            ((BindingTarget)target).aTJW3749Ys(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount07(object target, int value)
        {
            ((BindingTarget)target).cmlwD7uZY(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag07(object target, bool value)
        {
            ((BindingTarget)target).W924RALn3(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount08(object target, int value)
        {
            ((BindingTarget)target).blwSgL9EF(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetState(object target)
        {
            return ((BindingTarget)target).CvxWV8nu7H();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSortedList(object list)
        {
            ((SortedList)list).Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToSortedList(object list, object key, object value)
        {
            ((SortedList)list).Add(key, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag08(object target, bool value)
        {
            ((BindingTarget)target).Kv0V2QP2o(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetText01(object target, object value)
        {
            ((BindingTarget)target).tnlR0jgZE((string)value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetText02(object target, object value)
        {
            ((BindingTarget)target).sPyWPxPd8j((string)value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag09(object target, bool value)
        {
            ((BindingTarget)target).fh(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag10(object target, bool value)
        {
            ((BindingTarget)target).aeFW9XqCdy(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag11(object target, bool value)
        {
            ((BindingTarget)target).WX2WdhRsjt(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag12(object target, bool value)
        {
            ((BindingTarget)target).PUIWQdBPPB(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag13(object target, bool value)
        {
            ((BindingTarget)target).JPdWCkLDTR(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag14(object target, bool value)
        {
            ((BindingTarget)target).fl(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag15(object target, bool value)
        {
            ((BindingTarget)target).fm(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCount09(object target, int value)
        {
            ((BindingTarget)target).sQcWhNnjfn(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetFlag16(object target, bool value)
        {
            ((BindingTarget)target).hmtWpxdf1d(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process)
        {
            // The name has no path and no ".exe" extension, so it can be passed straight to
            // FindProcessesByName.
            return ((Process)process).ProcessName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindProcessesByName(object name)
        {
            // Expects the name without extension and returns an empty array when nothing matches.
            return Process.GetProcessesByName((string)name);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AbsoluteValue(int value)
        {
            // For example, -5 gives 5, but int.MinValue has no positive counterpart and throws
            // OverflowException.
            return Math.Abs(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareDateTimes(DateTime first, DateTime second)
        {
            // Compares ticks only and ignores Kind. The result is negative when first is earlier,
            // zero when equal, and positive when later.
            return DateTime.Compare(first, second);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDateNotEarlier(DateTime first, DateTime second)
        {
            // Equal dates count as not earlier, so today compared with today gives true.
            return first >= second;
        }
        /// <summary>
        /// Constant result. Unlike the wrappers above, it carries no NoInlining, so the JIT may
        /// fold it into its caller.
        /// </summary>
        internal static bool IsTrue()
        {
            return true;
        }
        internal static bool IsFalse()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateEncryptor2(object algorithm, object key, object iv)
        {
            // Key and IV lengths must be sizes the algorithm accepts, otherwise a
            // CryptographicException is thrown.
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding()
        {
            // UTF-16 little-endian with two bytes per ordinary character, and GetBytes adds no
            // byte-order mark, so "AB" becomes four bytes.
            return Encoding.Unicode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStream(object stream, object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(object stream)
        {
            ((CryptoStream)stream).FlushFinalBlock();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToMemoryArray(object stream)
        {
            // ToArray still works after the MemoryStream is closed, so the stream can be closed
            // before the bytes are taken.
            return ((MemoryStream)stream).ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64(object data)
        {
            return Convert.ToBase64String((byte[])data);
        }
        /// <summary>
        /// Constant true, inlinable like IsTrue.
        /// </summary>
        internal static bool IsAlwaysEnabled()
        {
            return true;
        }
        internal static bool IsNeverEnabled()
        {
            return false;
        }
        /// <summary>
        /// Static text fields shared by the whole program, filled once by the static constructor.
        /// </summary>
        internal class StorageKeys
        {
            internal static string DecodedText01;
            internal static string DecodedText02;
            internal static string DecodedText03;
            internal static string DecodedText04;
            internal static string DecodedText05;
            internal static string DecodedText06;
            internal static string DecodedText07;
            internal static string DecodedText08;
            internal static string DecodedText09;
            internal static string DecodedText10;
            internal static string DecodedText11;
            internal static string DecodedText12;
            internal static string DecodedText13;
            internal static string DecodedText14;
            internal static string DecodedText15;
            internal static string DecodedText16;
            internal static string DecodedText17;
            internal static string DecodedText18;
            internal static string DecodedText19;
            internal static string DecodedText20;
            internal static string DecodedText21;
            internal static string DecodedText22;
            internal static string DecodedText23;
            internal static string DecodedText24;
            internal static string DecodedText25;
            internal static string DecodedText26;
            internal static string DecodedText27;
            internal static string DecodedText28;
            internal static string DecodedText29;
            internal static string DecodedText30;
            internal static string DecodedText31;
            internal static string DecodedText32;
            internal static string DecodedText33;
            internal static string DecodedText34;
            public StorageKeys()
            {
                // All fields are static, so creating an instance only runs the bootstrap call.
                ComponentBootstrap.SLV0fFIsptsZtjvFft17();
            }
            static StorageKeys()
            {
                // The bootstrap call runs before any field is decoded.
                ComponentBootstrap.SLV0fFIsptsZtjvFft17();
                // Each field takes the decoded text for a fixed numeric argument. The fields are
                // assigned once, before any field of the type is read.
                StorageKeys.DecodedText01 = StringDecoder.BHDLhq6o7(116636);
                StorageKeys.DecodedText02 = StringDecoder.BHDLhq6o7(116686);
                StorageKeys.DecodedText03 = StringDecoder.BHDLhq6o7(116702);
                StorageKeys.DecodedText04 = StringDecoder.BHDLhq6o7(116740);
                StorageKeys.DecodedText05 = StringDecoder.BHDLhq6o7(116772);
                StorageKeys.DecodedText06 = StringDecoder.BHDLhq6o7(116810);
                StorageKeys.DecodedText07 = StringDecoder.BHDLhq6o7(116852);
                StorageKeys.DecodedText08 = StringDecoder.BHDLhq6o7(116894);
                StorageKeys.DecodedText09 = StringDecoder.BHDLhq6o7(116932);
                StorageKeys.DecodedText10 = StringDecoder.BHDLhq6o7(116970);
                StorageKeys.DecodedText11 = StringDecoder.BHDLhq6o7(117016);
                StorageKeys.DecodedText12 = StringDecoder.BHDLhq6o7(117050);
                StorageKeys.DecodedText13 = StringDecoder.BHDLhq6o7(117112);
                StorageKeys.DecodedText14 = StringDecoder.BHDLhq6o7(117144);
                StorageKeys.DecodedText15 = StringDecoder.BHDLhq6o7(117170);
                StorageKeys.DecodedText16 = StringDecoder.BHDLhq6o7(117200);
                StorageKeys.DecodedText17 = StringDecoder.BHDLhq6o7(117224);
                StorageKeys.DecodedText18 = StringDecoder.BHDLhq6o7(117262);
                StorageKeys.DecodedText19 = StringDecoder.BHDLhq6o7(117294);
                StorageKeys.DecodedText20 = StringDecoder.BHDLhq6o7(117336);
                StorageKeys.DecodedText21 = StringDecoder.BHDLhq6o7(117372);
                StorageKeys.DecodedText22 = StringDecoder.BHDLhq6o7(117410);
                StorageKeys.DecodedText23 = StringDecoder.BHDLhq6o7(117444);
                StorageKeys.DecodedText24 = StringDecoder.BHDLhq6o7(117480);
                StorageKeys.DecodedText25 = StringDecoder.BHDLhq6o7(117508);
                StorageKeys.DecodedText26 = StringDecoder.BHDLhq6o7(117514);
                StorageKeys.DecodedText27 = StringDecoder.BHDLhq6o7(117520);
                StorageKeys.DecodedText28 = StringDecoder.BHDLhq6o7(117526);
                StorageKeys.DecodedText29 = StringDecoder.BHDLhq6o7(117532);
                StorageKeys.DecodedText30 = StringDecoder.BHDLhq6o7(117538);
                StorageKeys.DecodedText31 = StringDecoder.BHDLhq6o7(117544);
                StorageKeys.DecodedText32 = StringDecoder.BHDLhq6o7(117550);
                StorageKeys.DecodedText33 = StringDecoder.BHDLhq6o7(117556);
                StorageKeys.DecodedText34 = StringDecoder.BHDLhq6o7(117564);
            }
        }
        internal partial class LicenseState
        {
            /// <summary>
            /// Set by the constructor to today's date with no time part.
            /// </summary>
            internal DateTime CreatedDate;
            internal DateTime ExpiresOn;
            internal int LicenseType;
            internal int ErrorCount;
            internal int TrialDays;
            internal ulong MachineId;
            internal int Level;
            internal string Label;
            private string encodedFields;
            /// <summary>
            /// Numeric fields not set here, such as LicenseType, ErrorCount, MachineId and Level,
            /// start at zero.
            /// </summary>
            public LicenseState()
            {
                ComponentBootstrap.SLV0fFIsptsZtjvFft17();
                // Builds the date from year, month and day, so the time is midnight and Kind is
                // Unspecified. CreatedDate and ExpiresOn start equal.
                this.CreatedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                this.ExpiresOn = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                this.TrialDays = 1;
                // Empty strings rather than null, so string calls on these fields do not throw
                // before they are assigned.
                this.Label = "";
                this.encodedFields = "";
            }
        }
    }
}
