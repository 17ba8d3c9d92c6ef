/*
 * Reads the Windows registry through advapi32 P/Invoke so that a caller can choose the 32-bit or
 * 64-bit view regardless of the process's own bitness. Each public static method follows the same
 * path: RegOpenKey turns a hive, view and path into a native handle, a private helper queries that
 * handle, and RegCloseKey releases it before returning. Any failure to open gives a neutral result
 * (false, null or an empty array) instead of an exception. RegGetValue converts the native value
 * type into a .NET object: a string, a byte array, an int, a string array or a long.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Win32;
using System.Collections;

namespace IxviVex
{
    /// <summary>
    /// generic 32/64 utility class for reading from the registry
    /// </summary>
    /// 		<filterpriority>2</filterpriority>
    public partial class WOW64
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WOW64()
        {
            InitializeComponent();
        }
        // ===============================
        // registry hives
        public enum RegHive : UInt32
        {
            /// <summary>
            /// These are the Win32 predefined root-key handle values; RegOpenKey wraps them in a
            /// UIntPtr and passes them as the parent handle, so the numbers must stay exact.
            /// </summary>
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002,
            HKEY_USERS = 0x80000003,
            HKEY_CURRENT_CONFIG = 0x80000005
        }
        // ===============================
        // views/masks to read/write in 32bit or 64bit registry
        public enum RegView
        {
            /// <summary>
            /// OR'd into the access mask when a key is opened; Default adds no flag, so the
            /// process's own view applies, while the WOW64 flags force the 32-bit or 64-bit view.
            /// </summary>
            Default = 0x0,
            KEY_WOW64_32KEY = 0x0200,
            KEY_WOW64_64KEY = 0x0100
        }

        // ===============================
        // wrappers around pinvoke advapi32.dll methods
        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_SET_VALUE = 0x0002;
        private const int KEY_CREATE_SUB_KEY = 0x0004;
        private const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
        private const int KEY_NOTIFY = 0x0010;
        /// <summary>
        /// KEY_READ and KEY_WRITE are the combined access masks that RegOpenKey chooses between
        /// before it adds the view flag.
        /// </summary>
        private const int KEY_READ = 0x20019;
        private const int KEY_WRITE = 0x2001F;
        private const int KEY_CREATE_LINK = 0x0020;
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyEx")]
        private static extern int RegOpenKeyEx(
              UIntPtr hKey,
              string subKey,
              uint options,
              int sam,
              out UIntPtr phkResult);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegCloseKey")]
        public static extern int RegCloseKey(UIntPtr hKey);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        internal static extern int RegQueryInfoKey(
              UIntPtr hKey,
              StringBuilder lpClass,
              int[] lpcbClass,
              IntPtr lpReserved_MustBeZero,
              ref int lpcSubKeys,
              int[] lpcbMaxSubKeyLen,
              int[] lpcbMaxClassLen,
              ref int lpcValues,
              int[] lpcbMaxValueNameLen,
              int[] lpcbMaxValueLen,
              int[] lpcbSecurityDescriptor,
              int[] lpftLastWriteTime);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegEnumValue")]
        internal static extern int RegEnumValue(
              UIntPtr hKey,
              int dwIndex,
              ref byte lpValueName,
              ref int lpcbValueName,
              int lpReserved,
              ref int lpType,
              ref byte lpData,
              ref int lpcbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        internal static extern int RegEnumKeyEx(
              UIntPtr hKey,
              int dwIndex,
              StringBuilder lpName,
              out int lpcbName,
              int[] lpReserved,
              StringBuilder lpClass,
              int[] lpcbClass,
              long[] lpftLastWriteTime);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegSetValueEx")]
        public static extern int RegSetValueEx(
              UIntPtr hKey,
              string lpSubKey,
              int reserved,
              int dwType,
              ref byte lpData,
              int cbData);
        /// <summary>
        /// The RegQueryValueEx imports all bind the same native function and differ only in the
        /// type of the data buffer, so one call can fill a byte array, StringBuilder, int, char
        /// array or long.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueEx")]
        internal static extern int RegQueryValueEx_Binary(
              UIntPtr hKey,
              string lpValueName,
              int[] lpReserved, ref int lpType,
              [Out()] byte[] lpData,
              ref int lpcbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueEx")]
        internal static extern int RegQueryValueEx_Unicode(
              UIntPtr hKey,
              string lpValueName,
              int[] lpReserved,
              ref int lpType,
              StringBuilder lpData,
              ref int lpcbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueEx")]
        internal static extern int RegQueryValueEx_Dword(
              UIntPtr hKey,
              string lpValueName,
              int[] lpReserved,
              ref int lpType,
              ref int lpData,
              ref int lpcbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueEx")]
        internal static extern int RegQueryValueEx_CharArr(
              UIntPtr hKey,
              string lpValueName,
              int[] lpReserved,
              ref int lpType,
              [Out()] char[] lpData,
              ref int lpcbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueEx")]
        internal static extern int RegQueryValueEx_QWord(
              UIntPtr hKey,
              string lpValueName,
              int[] lpReserved,
              ref int lpType,
              ref long lpData,
              ref int lpcbData);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static UIntPtr RegOpenKey(RegHive hive, RegView view, string key, bool writable)
        {
            UIntPtr rethKey = UIntPtr.Zero;
            // Example: a read in the 64-bit view gives 0x20019 | 0x0100 = 0x20119.
            int sam = writable ? KEY_WRITE : KEY_READ;
            sam |= (int)view;
            bool opened;
            if (RegOpenKeyEx(new UIntPtr((uint)hive), key, 0u, sam, out rethKey) != 0)
            {
                opened = false;
            }
            else
            {
                // A zero status with a zero handle is also treated as failure, so callers only
                // need to test for UIntPtr.Zero.
                opened = rethKey != UIntPtr.Zero;
            }
            if (!opened)
            {
                return UIntPtr.Zero;
            }
            return rethKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int RegGetSubKeyCount(UIntPtr hKey)
        {
            int lpcSubKeys = 0;
            int lpcValues = 0;
            // Only the subkey and value counts are requested; the null arrays tell the API to skip
            // the other outputs. The value count is not used.
            int num = RegQueryInfoKey(hKey, null, null, IntPtr.Zero, ref lpcSubKeys, null, null, ref lpcValues, null, null, null, null);
            if (num != 0)
            {
                // -1 signals a failed query; RegGetSubKeyNames turns it into zero names.
                return -1;
            }
            return lpcSubKeys;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] RegGetSubKeyNames(UIntPtr hKey)
        {
            int count = RegGetSubKeyCount(hKey);
            if (count == -1)
            {
                count = 0;
            }
            string[] names = new string[count];
            if (count > 0)
            {
                // One 256-character buffer is reused for every subkey, and enumeration stops at
                // the first nonzero status.
                StringBuilder sb = new StringBuilder(256);
                for (int i = 0; i < count; i++)
                {
                    int lpcbName = sb.Capacity;
                    if (RegEnumKeyEx(hKey, i, sb, out lpcbName, null, null, null, null) != 0)
                    {
                        break;
                    }
                    names[i] = sb.ToString();
                }
            }
            return names;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object RegGetValue(UIntPtr hKey, string name)
        {
            int lpType = 0;
            int lpcbData = 0;
            // First pass: with a null buffer, the call reports only the type and the byte size.
            // ERROR_MORE_DATA is accepted here because it still fills in both of them.
            int result = RegQueryValueEx_Binary(hKey, name, null, ref lpType, null, ref lpcbData);
            // 234 = ERROR_MORE_DATA
            if (result != 0 && result != 234)
            {
                return null;
            }
            switch (lpType)
            {
                case 1: // REG_SZ
                    {
                        // lpcbData counts bytes of UTF-16 text, so halving it gives the capacity
                        // in characters, including the terminator.
                        StringBuilder sb = new StringBuilder(lpcbData / 2);
                        result = RegQueryValueEx_Unicode(hKey, name, null, ref lpType, sb, ref lpcbData);
                        return sb.ToString();
                    }
                case 2: // REG_EXPAND_SZ
                    {
                        StringBuilder sb = new StringBuilder(lpcbData / 2);
                        result = RegQueryValueEx_Unicode(hKey, name, null, ref lpType, sb, ref lpcbData);
                        // Placeholders such as %SystemRoot% are expanded against the current
                        // process environment before the string is returned.
                        return Environment.ExpandEnvironmentVariables(sb.ToString());
                    }
                case 3: // REG_BINARY
                case 5: // REG_DWORD_BIG_ENDIAN
                    {
                        // Big-endian DWORDs are not converted to a number; they are returned as
                        // their raw bytes, like REG_BINARY.
                        byte[] lpData = new byte[lpcbData];
                        result = RegQueryValueEx_Binary(hKey, name, null, ref lpType, lpData, ref lpcbData);
                        return lpData;
                    }
                case 4: // REG_DWORD
                    {
                        int lpData = 0;
                        result = RegQueryValueEx_Dword(hKey, name, null, ref lpType, ref lpData, ref lpcbData);
                        return lpData;
                    }
                case 7: // REG_MULTI_SZ
                    {
                        ArrayList arrayList = new ArrayList();
                        // The buffer holds NUL-separated strings, so its length in characters is
                        // half the reported byte size.
                        char[] lpData = new char[lpcbData / 2];
                        result = RegQueryValueEx_CharArr(hKey, name, null, ref lpType, lpData, ref lpcbData);
                        int start = 0;
                        int length = lpData.Length;
                        // Splits the buffer at each NUL. Trace for the characters a b NUL c NUL
                        // NUL (length 6): segment 0..2 adds "ab", segment 3..4 adds "c", and the
                        // empty segment at index 5 is the final terminator (end == length-1), so
                        // nothing is added and the result is {"ab","c"}. An empty segment anywhere
                        // earlier adds an empty string. Trailing text with no NUL is kept as a
                        // last element.
                        while (result == 0 && start < length)
                        {
                            int end = start;
                            while (end < length && lpData[end] != 0)
                            {
                                end++;
                            }
                            if (end < length)
                            {
                                if (end - start > 0)
                                {
                                    arrayList.Add(new string(lpData, start, end - start));
                                }
                                else if (end != length - 1)
                                {
                                    arrayList.Add(string.Empty);
                                }
                            }
                            else
                            {
                                arrayList.Add(new string(lpData, start, length - start));
                            }
                            start = end + 1;
                        }
                        string[] values = new string[arrayList.Count];
                        arrayList.CopyTo(values, 0);
                        return values;
                    }
                case 11: // REG_QWORD
                    {
                        long lpData = 0L;
                        result = RegQueryValueEx_QWord(hKey, name, null, ref lpType, ref lpData, ref lpcbData);
                        return lpData;
                    }
                default:
                    // Types not handled above, such as REG_NONE or REG_LINK, produce null, the
                    // same result as a missing value.
                    return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RegCanOpenKey(RegHive hive, RegView view, string key, bool writable)
        {
            // Opening the key is the whole test; the handle is closed at once and never returned
            // to the caller.
            UIntPtr hKey = RegOpenKey(hive, view, key, writable);
            if (hKey == UIntPtr.Zero)
            {
                return false;
            }
            RegCloseKey(hKey);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object RegGetValue(RegHive hive, RegView view, string key, string name)
        {
            object result = null;
            // Always opened read-only. Null comes back both when the key cannot be opened and when
            // the value is missing or has an unhandled type.
            UIntPtr hKey = RegOpenKey(hive, view, key, false);
            if (hKey != UIntPtr.Zero)
            {
                result = RegGetValue(hKey, name);
                RegCloseKey(hKey);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] RegGetSubKeyNames(RegHive hive, RegView view, string key)
        {
            // Starts as an empty array, so a key that cannot be opened gives no names rather than
            // null.
            string[] result = new string[0];
            UIntPtr hKey = RegOpenKey(hive, view, key, false);
            if (hKey != UIntPtr.Zero)
            {
                result = RegGetSubKeyNames(hKey);
                RegCloseKey(hKey);
            }
            return result;
        }
    }
}
