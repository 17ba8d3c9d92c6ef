using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace IxviVex
{
    /// <summary>
    /// Reads registry values and subkey names through advapi32 directly so the caller can pick the
    /// 32- or 64-bit view. Every handle opened here is closed before the public method returns.
    /// </summary>
    public class RegistryAccess
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegCloseKey(UIntPtr hKey);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        internal static extern int RegQueryInfoKey(UIntPtr hKey, StringBuilder lpClass, int[] lpcbClass, IntPtr lpReserved, ref int lpcSubKeys, int[] lpcbMaxSubKeyLen, int[] lpcbMaxClassLen, ref int lpcValues, int[] lpcbMaxValueNameLen, int[] lpcbMaxValueLen, int[] lpcbSecurityDescriptor, int[] lpftLastWriteTime);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegEnumValue(UIntPtr hKey, int dwIndex, ref byte lpValueName, ref int lpcValueName, int lpReserved, ref int lpType, ref byte lpData, ref int lpcbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        internal static extern int RegEnumKeyEx(UIntPtr hKey, int dwIndex, StringBuilder lpName, out int lpcbName, int[] lpReserved, StringBuilder lpClass, int[] lpcbClass, long[] lpftLastWriteTime);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(UIntPtr hKey, string lpSubKey, int reserved, int dwType, ref byte lpData, int cbData);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref int lpType, [Out] byte[] lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref int lpType, StringBuilder lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref int lpType, ref int lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref int lpType, [Out] char[] lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref int lpType, ref long lpData, ref int lpcbData);

        /// <summary>
        /// Predefined root key handles; OpenSubKey passes them straight to RegOpenKeyEx as handle
        /// values.
        /// </summary>
        public enum RegHive : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002,
            HKEY_USERS = 0x80000003,
            HKEY_CURRENT_CONFIG = 0x80000005
        }

        /// <summary>
        /// These flags are ORed into the access mask. Default adds nothing, so the view follows the
        /// process bitness.
        /// </summary>
        public enum RegView
        {
            Default = 0,
            KEY_WOW64_32KEY = 0x200,
            KEY_WOW64_64KEY = 0x100
        }

        private const int REG_DWORD = 4;
        private const int REG_DWORD_BIG_ENDIAN = 5;
        private const int REG_QWORD = 11;
        private const int REG_BINARY = 3;
        private const int REG_EXPAND_SZ = 2;
        private const int REG_SZ = 1;
        private const int REG_MULTI_SZ = 7;
        private const int KEY_QUERY_VALUE = 1;
        private const int KEY_WRITE = 131103;
        private const int KEY_READ = 131097;
        private const int KEY_SET_VALUE = 2;
        private const int KEY_CREATE_SUB_KEY = 4;
        private const int KEY_ENUMERATE_SUB_KEYS = 8;
        private const int KEY_NOTIFY = 16;
        private const int KEY_CREATE_LINK = 32;
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_MORE_DATA = 234;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static UIntPtr OpenSubKey(RegHive hive, RegView view, string key, bool writable)
        {
            // The view flag is ORed into the access mask, for example KEY_READ | 0x100 opens the
            // 64-bit view.
            int options = (writable ? KEY_WRITE : KEY_READ) | (int)view;
            UIntPtr hkey;
            // A failed open and a zero handle both come back as UIntPtr.Zero, so callers test only
            // for zero.
            return RegOpenKeyEx((UIntPtr)(uint)hive, key, 0, options, out hkey) == ERROR_SUCCESS && hkey != UIntPtr.Zero ? hkey : UIntPtr.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetSubKeyCount(UIntPtr hkey)
        {
            int subKeyCount = 0;
            int valueCount = 0;
            // Only the subkey count is wanted. The value count is a required ref argument and is
            // ignored.
            int result = RegQueryInfoKey(hkey, null, null, IntPtr.Zero, ref subKeyCount, null, null, ref valueCount, null, null, null, null);
            // A return of -1 marks a failed query, which callers treat as no subkeys.
            return result == ERROR_SUCCESS ? subKeyCount : -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] GetSubKeys(UIntPtr hkey)
        {
            int subKeyCount = GetSubKeyCount(hkey);
            if (subKeyCount == -1)
                subKeyCount = 0;
            string[] subKeys = new string[subKeyCount];

            if (subKeyCount > 0)
            {
                // One 256-char buffer is shared by every index. A name that does not fit makes the
                // enumeration call fail.
                StringBuilder name = new StringBuilder(256);
                for (int i = 0; i < subKeyCount; i++)
                {
                    // The length is reset on each pass because the call overwrites it with the
                    // length of the name it returned.
                    int length = name.Capacity;
                    // On the first failure the loop stops, and the remaining array slots stay
                    // null.
                    if (RegEnumKeyEx(hkey, i, name, out length, null, null, null, null) != 0)
                        break;
                    subKeys[i] = name.ToString();
                }
            }
            return subKeys;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object GetValue(UIntPtr hkey, string name)
        {
            object value = null;
            int result;
            int lpType = 0;
            int lpcbData = 0;
            int type = 0;
            // The first call passes no buffer and only learns the type and byte size. Success and
            // ERROR_MORE_DATA both mean the value exists.
            switch (result = RegQueryValueEx(hkey, name, null, ref lpType, (byte[])null, ref lpcbData))
            {
                case ERROR_SUCCESS:
                case ERROR_MORE_DATA:
                    // Value types not listed here return null, as does a failed first query.
                    switch (lpType)
                    {
                        case REG_SZ:
                            // The byte count becomes a char capacity, so 20 bytes gives 10 chars.
                            StringBuilder sz = new StringBuilder(lpcbData / sizeof(char));
                            result = RegQueryValueEx(hkey, name, null, ref type, sz, ref lpcbData);
                            value = sz.ToString();
                            break;
                        case REG_EXPAND_SZ:
                            StringBuilder expand_sz = new StringBuilder(lpcbData / sizeof(char));
                            result = RegQueryValueEx(hkey, name, null, ref type, expand_sz, ref lpcbData);
                            // Environment references are expanded before returning, so callers
                            // never see the raw %VAR% text.
                            value = Environment.ExpandEnvironmentVariables(expand_sz.ToString());
                            break;
                        case REG_BINARY:
                        // Big-endian DWORDs are returned as their raw bytes, not converted to an
                        // int.
                        case REG_DWORD_BIG_ENDIAN:
                            byte[] binary = new byte[lpcbData];
                            result = RegQueryValueEx(hkey, name, null, ref type, binary, ref lpcbData);
                            value = binary;
                            break;
                        case REG_MULTI_SZ:
                            ArrayList strings = new ArrayList();
                            char[] chars = new char[lpcbData / sizeof(char)];
                            result = RegQueryValueEx(hkey, name, null, ref type, chars, ref lpcbData);
                            int length, start = 0, end = chars.Length;
                            // The data is split on NUL chars. For "a\0b\0\0" this yields
                            // {"a","b"}.
                            while (result == ERROR_SUCCESS && start < end)
                            {
                                for (length = start; length < end; length++)
                                {
                                    if (chars[length] == 0) break;
                                }
                                if (length < end)
                                {
                                    if (length > start)
                                    {
                                        strings.Add(new string(chars, start, length - start));
                                    }
                                    else if (length != end - 1)
                                    {
                                        strings.Add(string.Empty);
                                    }
                                }
                                else
                                {
                                    strings.Add(new string(chars, start, end - start));
                                }
                                start = length + 1;
                            }
                            value = new string[strings.Count];
                            strings.CopyTo((string[])value, 0);
                            break;
                        case REG_DWORD:
                            int dword = 0;
                            result = RegQueryValueEx(hkey, name, null, ref type, ref dword, ref lpcbData);
                            value = dword;
                            break;
                        case REG_QWORD:
                            long qword = 0;
                            result = RegQueryValueEx(hkey, name, null, ref type, ref qword, ref lpcbData);
                            value = qword;
                            break;
                    }
                    break;
            }
            return value;
        }

        /// <summary>
        /// Opens the key only to test access, then closes it at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RegCanOpenKey(RegHive hive, RegView view, string key, bool writable)
        {
            UIntPtr hkey = RegistryAccess.OpenSubKey(hive, view, key, writable);
            if (hkey == UIntPtr.Zero)
                return false;
            RegistryAccess.RegCloseKey(hkey);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object RegGetValue(RegHive hive, RegView view, string key, string name)
        {
            object value = null;
            UIntPtr hkey = RegistryAccess.OpenSubKey(hive, view, key, false);
            bool failed = hkey == UIntPtr.Zero;
            if (!failed)
            {
                value = GetValue(hkey, name);
                RegistryAccess.RegCloseKey(hkey);
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] RegGetSubKeyNames(RegHive hive, RegView view, string key)
        {
            string[] subKeys = new string[0];
            UIntPtr hkey = RegistryAccess.OpenSubKey(hive, view, key, false);
            if (hkey != UIntPtr.Zero)
            {
                subKeys = GetSubKeys(hkey);
                RegistryAccess.RegCloseKey(hkey);
            }
            return subKeys;
        }
    }
}
