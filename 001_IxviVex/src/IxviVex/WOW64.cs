using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace IxviVex
{
    /// <summary>
    /// This class provides methods for accessing the Windows registry.
    /// 
    /// See:
    /// http://stackoverflow.com/questions/238285/when-is-it-appropriate-to-use-the-usingwindows-microsoft-win32-system-and-de
    /// http://www.codeproject.com/KB/cs/64bitjitissue.aspx
    /// http://arstechnica.com/civis/viewtopic.php?f=22&t=915983
    /// http://code.msdn.microsoft.com/KB/WinVista/Release/WOW64.zip
    /// http://www.codeproject.com/KB/cs/jitissue64.aspx
    /// http://www.developerfusion.com/forums/p/103440/452682.aspx
    /// http://www.codeproject.com/Articles/19647/Check-WOW64-to-detect-Windows-XP-x64
    /// </summary>
    public class WOW64
    {
        // ============================================================= Constants
        #region Constants

        private const int KEY_QUERY_VALUE = 1;
        private const int KEY_SET_VALUE = 2;
        private const int KEY_CREATE_SUB_KEY = 4;
        private const int KEY_ENUMERATE_SUB_KEYS = 8;
        private const int KEY_NOTIFY = 16;
        private const int KEY_READ = (131097);
        private const int KEY_WRITE = (131103);
        private const int KEY_CREATE_LINK = 32;
        private const int ERROR_SUCCESS = 0;

        #endregion

        // ============================================================= Enumerations
        #region Enumerations

        /// <summary>
        /// Specifies the supported root keys in the Windows registry.
        /// </summary>
        public enum RegHive : uint
        {
            HKEY_CLASSES_ROOT = (0x80000000),
            HKEY_CURRENT_USER = (0x80000001),
            HKEY_LOCAL_MACHINE = (0x80000002),
            HKEY_USERS = (0x80000003),
            HKEY_CURRENT_CONFIG = (0x80000005),
        }

        /// <summary>
        /// Provides access to the specified view of the registry.
        /// </summary>
        public enum RegView
        {
            /// <summary>
            /// Views the registry using default options (native bitness), no reflection.
            /// </summary>
            Default = 0,
            /// <summary>
            /// Views the registry as 32-bit.
            /// </summary>
            KEY_WOW64_32KEY = 512,
            /// <summary>
            /// Views the registry as 64-bit.
            /// </summary>
            KEY_WOW64_64KEY = 256
        }

        #endregion

        // ============================================================= IMPORTS
        #region Unsafe methods

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out UIntPtr hkResult);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegCloseKey(UIntPtr hKey);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        internal static extern Int32
            RegQueryInfoKey(UIntPtr hKey, StringBuilder lpClass, int[] lpcbClass, IntPtr lpReserved, ref Int32 lpcSubKeys,
            int[] lpcbMaxSubKeyLen, int[] lpcbMaxClassLen, ref Int32 lpcValues, int[] lpcbMaxValueNameLen,
            int[] lpcbMaxValueLen, int[] lpcbSecurityDescriptor, int[] lpftLastWriteTime);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegEnumValue(UIntPtr hKey, Int32 dwIndex, ref byte lpValueName, ref Int32 lpcValueName,
            Int32 lpReserved, ref Int32 lpType, ref Byte lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        internal static extern Int32
            RegEnumKeyEx(UIntPtr hKey, Int32 dwIndex, StringBuilder lpName, out Int32 lpcbName, int[] lpReserved, StringBuilder lpClass,
            int[] lpcbClass, long[] lpftLastWriteTime);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern Int32 RegSetValueEx(UIntPtr hKey, string lpSubKey, Int32 reserved, Int32 dwType, ref Byte lpData,
            Int32 cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref Int32 lpType,
            [Out] byte[] lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref Int32 lpType,
            StringBuilder lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref Int32 lpType,
            ref Int32 lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref Int32 lpType,
            [Out] char[] lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegQueryValueEx(UIntPtr hKey, string lpValueName, int[] lpReserved, ref Int32 lpType,
            ref Int64 lpData, ref Int32 lpcbData);

        #endregion

        // ============================================================= Registry raw access
        #region Registry access

        /// <summary>
        /// Opens the specified key.
        /// </summary>
        /// <param name="hive">Root key to open.</param>
        /// <param name="view">View of the <paramref name="hive"/> to open.</param>
        /// <param name="key">The key to open.</param>
        /// <param name="writable">Opens the key for write operations.</param>
        /// <returns>Key opened or UIntPtr.Zero.</returns>
        private static UIntPtr RegOpenKey(RegHive hive, RegView view, string key, bool writable)
        {
            UIntPtr lres = UIntPtr.Zero;
            // The view flag is ORed into the access mask, so one key path reaches the 32-bit or
            // 64-bit registry depending on view; Default adds no flag and uses the native view.
            var rights = (writable ? KEY_WRITE : KEY_READ) | (int) view;
            // A failed open and a zero handle both come back as UIntPtr.Zero, which every caller
            // treats as "key not available".
            return RegOpenKeyEx((UIntPtr) (uint) hive, key, 0, rights, out lres) == ERROR_SUCCESS && lres != UIntPtr.Zero
                ? lres
                : UIntPtr.Zero;
        }

        /// <summary>
        /// Optimized method to get RegistryKey.SubKeyCount.
        /// </summary>
        /// <param name="hkKey">Key to query.</param>
        /// <returns>Number of subkeys.</returns>
        private static int RegSubkeyCount(UIntPtr hkKey)
        {
            int q = 0, q2 = 0;
            // Only the subkey and value counts are requested; the null arrays tell the API to skip
            // the other outputs.
            var rc = RegQueryInfoKey(hkKey, null, null, IntPtr.Zero, ref q, null, null, ref q2,
                null, null, null, null);
            // -1 marks a failed query so it can be told apart from a key that has no subkeys.
            return rc != ERROR_SUCCESS ? -1 : q;
        }

        /// <summary>
        /// Gets names of subkeys for the specified key.
        /// </summary>
        /// <param name="hkKey">The key to work with.</param>
        /// <returns>Array of subkey names.</returns>
        private static string[] RegGetSubkeyNames(UIntPtr hkKey)
        {
            int q = RegSubkeyCount(hkKey);
            // A failed count becomes an empty array, and q is reset to 0 so the loop below never
            // runs.
            var names = new string[q == -1 ? q = 0 : q];
            if (q > 0)
            {
                // names[] contains sequence of items, extract them.
                var lName = new StringBuilder(256);
                for (var n = 0; n < q; ++n)
                {
                    // The length is in/out and holds the last name's length after each call, so it
                    // must be reset to the capacity before every call.
                    int lNameLen = lName.Capacity;
                    if (RegEnumKeyEx(hkKey, n, lName, out lNameLen, null, null, null, null) != ERROR_SUCCESS)
                    {
                        // On failure the loop stops early; the array keeps its full length and the
                        // entries not reached stay null.
                        break;
                    }
                    names[n] = lName.ToString();
                }
            }
            return names;
        }

        /// <summary>
        /// Gets a value or default of specified type.
        /// </summary>
        /// <param name="key">Key to query.</param>
        /// <param name="name">Name of the value to query.</param>
        /// <returns>Value or null.</returns>
        private static object RegQueryValue(UIntPtr key, string name)
        {
            object ret = null;
            var size = 0;
            var dType = 0;
            // The first call passes no buffer and only learns the type and the byte size; code 234
            // is accepted alongside success so this size probe does not count as a failure.
            var result = RegQueryValueEx(key, name, null, ref dType, (byte[]) null, ref size);
            if (result != ERROR_SUCCESS && result != 234)
            {
                return ret;
            }

            // Types without a matching case, including the ones listed first, return null.
            switch (dType)
            {
                case 0: // REG_NONE
                case 6: // REG_LINK
                case 8: // REG_RESOURCE_LIST
                case 9: // REG_FULL_RESOURCE_DESCRIPTOR
                case 10: // REG_RESOURCE_REQUIREMENTS_LIST
                    break;

                case 1: // REG_SZ
                    // size is in bytes and each character is two bytes, so a 20-byte value gets a
                    // 10-character buffer.
                    var sb = new StringBuilder(size / 2);
                    result = RegQueryValueEx(key, name, null, ref dType, sb, ref size);
                    ret = sb.ToString();
                    break;

                case 2: // REG_EXPAND_SZ
                    sb = new StringBuilder(size / 2);
                    result = RegQueryValueEx(key, name, null, ref dType, sb, ref size);
                    // Environment variable references are expanded before returning, so callers
                    // never see the unexpanded text.
                    ret = Environment.ExpandEnvironmentVariables(sb.ToString());
                    break;

                case 3: // REG_BINARY
                case 5: // REG_DWORD_BIG_ENDIAN
                    // Big-endian DWORDs are handed back as raw bytes, not converted to an int.
                    var b = new byte[size];
                    result = RegQueryValueEx(key, name, null, ref dType, b, ref size);
                    ret = b;
                    break;

                case 4: // REG_DWORD
                    Int32 l = 0;
                    result = RegQueryValueEx(key, name, null, ref dType, ref l, ref size);
                    ret = l;
                    break;

                case 7: // REG_MULTI_SZ
                    IList multiString = new ArrayList();
                    // The buffer covers the whole value including its null separators; for example
                    // "a\0b\0\0" is 10 bytes and gives 5 characters.
                    var sz = new char[size / 2];
                    result = RegQueryValueEx(key, name, null, ref dType, sz, ref size);
                    var offset = 0;
                    var length = sz.Length;
                    // Walks the null-separated strings one by one and stops at once if the second
                    // read failed.
                    while (result == ERROR_SUCCESS && offset < length)
                    {
                        int next;
                        // Find the end of the current string.
                        for (next = offset; next < length && sz[next] != 0; ++next)
                        {
                            ;
                        }
                        if (next < length)
                        {
                            // For "a\0\0b\0\0" this keeps "a", then the empty string at index 2,
                            // then "b", and drops the final terminator, giving {"a", "", "b"}.
                            if (next - offset > 0) // Non-empty string
                            {
                                multiString.Add(new string(sz, offset, next - offset));
                            }
                            else if (next != length - 1) // Empty string not at the end
                            {
                                multiString.Add(string.Empty);
                            }
                        }
                        else
                        {
                            // A final string with no terminating null is still kept.
                            multiString.Add(new string(sz, offset, length - offset));
                        }
                        // Move to the start of next string.
                        offset = next + 1;
                    }
                    // Copy each string to the output array.
                    ret = new string[multiString.Count];
                    // The list is copied into a string[] so callers get a typed array rather than
                    // an ArrayList.
                    multiString.CopyTo((Array) ret, 0);
                    break;

                case 11: // REG_QWORD_LITTLE_ENDIAN
                    long ll = 0;
                    // The 8-byte value is read straight into a long.
                    result = RegQueryValueEx(key, name, null, ref dType, ref ll, ref size);
                    ret = ll;
                    break;
            }
            return ret;
        }

        #endregion

        // ============================================================= Simplified access methods
        #region Simple key queries

        /// <summary>
        /// Sees if a specified key exists.
        /// </summary>
        /// <param name="hive">Root key to open.</param>
        /// <param name="view">View of the <paramref name="hive"/> to open.</param>
        /// <param name="key">The key to open.</param>
        /// <param name="writable">Opens the key for write operations.</param>
        /// <returns><c>true</c> if key exists, <c>false</c> otherwise.</returns>
        public static bool RegCanOpenKey(RegHive hive, RegView view, string key, bool writable)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                using (var k = OpenFrameworkKey(hive, view, key, writable))
                    return k != null;
            // The handle is closed right away; only whether the key opens with the requested
            // access is reported, so passing writable checks write rights too.
            var h = RegOpenKey(hive, view, key, writable);
            if (h == UIntPtr.Zero)
            {
                return false;
            }
            RegCloseKey(h);
            return true;
        }

        /// <summary>
        /// Gets the specified value from the given key.
        /// </summary>
        /// <param name="hive">Root key to open.</param>
        /// <param name="view">View of the <paramref name="hive"/> to open.</param>
        /// <param name="key">The key to query.</param>
        /// <param name="name">Name of the value to query.</param>
        /// <returns>Value contents or <c>null</c>.</returns>
        public static object RegGetValue(RegHive hive, RegView view, string key, string name)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                using (var k = OpenFrameworkKey(hive, view, key, false))
                    return k?.GetValue(name);
            object ret = null;
            var h = RegOpenKey(hive, view, key, false);
            if (h == UIntPtr.Zero)
            {
                return ret;
            }
            // Returns null both when the value is missing and when its type is not handled; the
            // handle is closed in either case.
            ret = RegQueryValue(h, name);
            RegCloseKey(h);
            return ret;
        }

        /// <summary>
        /// Gets names of child keys of the specified parent key.
        /// </summary>
        /// <param name="hive">Root key to open.</param>
        /// <param name="view">View of the <paramref name="hive"/> to open.</param>
        /// <param name="key">The parent key to query.</param>
        /// <returns>Subkey names or empty array.</returns>
        public static string[] RegGetSubKeyNames(RegHive hive, RegView view, string key)
        {
            // Callers always get an array, empty when the key cannot be opened, never null.
            var res = new string[0];
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                using (var k = OpenFrameworkKey(hive, view, key, false))
                    return k == null ? res : k.GetSubKeyNames();
            var h = RegOpenKey(hive, view, key, false);
            if (h == UIntPtr.Zero)
            {
                return res;
            }
            res = RegGetSubkeyNames(h);
            RegCloseKey(h);
            return res;
        }

        /// <summary>
        /// advapi32 exists only on Windows; elsewhere the framework's own registry holds the same keys.
        /// </summary>
        private static Microsoft.Win32.RegistryKey OpenFrameworkKey(RegHive hive, RegView view, string key, bool writable)
        {
            try
            {
                return Microsoft.Win32.RegistryKey.OpenBaseKey((Microsoft.Win32.RegistryHive)(int)hive, (Microsoft.Win32.RegistryView)(int)view).OpenSubKey(key, writable);
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException)
            {
                // As RegOpenKeyEx does, a key that can't be opened with the access asked for is "not available".
                return null;
            }
        }

        #endregion

    }
}
