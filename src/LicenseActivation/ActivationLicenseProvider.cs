/*
 * Keeps all of this license provider's state in static fields, so every instance and caller shares
 * one set of flags, codes, caches, locks and cipher buffers. The static constructor runs once,
 * before any static member is first used, and gives almost every field a starting value: empty
 * strings, false flags, empty sorted lists and fixed-size byte arrays.
 */
namespace LicenseActivation
{
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Policy;

    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        private static string licenseCode;
        private static SortedList licenseCache;
        private static byte[] cipherIv;
        private static string machineCode;
        private static bool isInitialized;
        private static bool isValidated;
        private static byte[] emptyBuffer;
        private static string productId;
        private static string userName;
        private static object checkLock;
        private static byte[] cipherKey;
        private static string serialNumber;
        private static SortedList settingsCache;
        private static string registryPath;
        private static string storagePath;
        private static string activationCode;
        private static bool isActivated;
        private static bool isExpired;
        private static bool isTrial;
        private static string lastError;
        private static bool isRegistered;
        private static object syncLock;
        private static object currentLicense;
        private static bool isChecked;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ActivationLicenseProvider()
        {
            // Two distinct lock objects, so code that locks on one does not block code that locks
            // on the other.
            syncLock = new object();
            checkLock = new object();
            settingsCache = new SortedList();
            licenseCache = new SortedList();
            emptyBuffer = new byte[0];
            // The key buffer holds 32 bytes and the IV buffer 16; both lengths are fixed here.
            cipherKey = new byte[0x20];
            cipherIv = new byte[0x10];
            // isTrial is the only field not assigned below; it keeps the language default of
            // false.
            activationCode = "";
            currentLicense = null;
            productId = "";
            licenseCode = "";
            userName = "";
            isRegistered = false;
            storagePath = "";
            isValidated = false;
            serialNumber = "";
            isExpired = false;
            registryPath = "";
            isInitialized = false;
            machineCode = "";
            isActivated = false;
            lastError = "";
            isChecked = false;
        }
    }
}
