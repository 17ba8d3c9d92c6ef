/*
 * Orders FileInfo objects by last write time, reads registry values and subkey names through
 * advapi32 with an explicit 32-bit or 64-bit registry view, and keeps an ArrayList-backed list of
 * Country objects. The public registry methods open a key through the private RegOpenKey, work on
 * the raw handle, and close it before returning. Registry failures come back as false, null or
 * empty arrays rather than exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace IxviVex
{
    /// <summary>
    /// Comparer that tolerates nulls: a null FileInfo sorts before any non-null one, and two nulls
    /// compare equal. Non-null entries are ordered by UTC write time, so no local-time conversion
    /// enters the comparison.
    /// </summary>
    internal class SortFileInfo_ByModifiedDate : IComparer<FileInfo>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(
          FileInfo x,
          FileInfo y)
        {
            int num;
            // For example, x non-null and y null gives 1, which puts the null first in an
            // ascending sort.
            if (x != null && y == null)
                num = 1;
            else if (x == null && y != null)
                num = -1;
            else if (x == null)
                num = 0;
            else
                num = x.LastWriteTimeUtc.CompareTo(y.LastWriteTimeUtc);
            return num;
        }
    }
    public class WOW64
    {
        private const int KEY_QUERY_VALUE = 1;
        private const int KEY_SET_VALUE = 2;
        private const int KEY_CREATE_SUB_KEY = 4;
        private const int KEY_ENUMERATE_SUB_KEYS = 8;
        private const int KEY_NOTIFY = 16;
        /// <summary>
        /// 131097 is 0x20019, which is 0x20000 plus the query, enumerate and notify bits.
        /// </summary>
        private const int KEY_READ = 131097;
        /// <summary>
        /// 131103 is 0x2001F, which is 0x20000 plus the query, set-value, create-subkey, enumerate
        /// and notify bits.
        /// </summary>
        private const int KEY_WRITE = 131103;
        private const int KEY_CREATE_LINK = 32;
        /// <summary>
        /// The values are the predefined root-key handles (0x80000000 upward), which RegOpenKey
        /// passes to RegOpenKeyEx as UIntPtr.
        /// </summary>
        public enum RegHive : uint
        {
            HKEY_CLASSES_ROOT = 2147483648,
            HKEY_CURRENT_USER = 2147483649,
            HKEY_LOCAL_MACHINE = 2147483650,
            HKEY_USERS = 2147483651,
            HKEY_CURRENT_CONFIG = 2147483653,
        }
        /// <summary>
        /// RegView is OR'ed into the access mask. Default adds no flag, so the process's own
        /// bitness decides which view is opened.
        /// </summary>
        public enum RegView
        {
            Default = 0,
            KEY_WOW64_32KEY = 512,
            KEY_WOW64_64KEY = 256
        }

        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(
          UIntPtr hKey,
          string subKey,
          uint options,
          int sam,
          out UIntPtr phkResult);

        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Unicode)]
        public static extern int RegCloseKey(UIntPtr hKey);

        /// <summary>
        /// Null arrays marshal as null pointers, which lets callers skip outputs they do not need.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryInfoKey", CharSet = CharSet.Auto)]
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

        [DllImport("advapi32.dll", EntryPoint = "RegEnumValue", CharSet = CharSet.Unicode)]
        internal static extern int RegEnumValue(
          UIntPtr hKey,
          int dwIndex,
          ref byte lpValueName,
          ref int lpcbValueName,
          int lpReserved,
          ref int lpType,
          ref byte lpData,
          ref int lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegEnumKeyEx", CharSet = CharSet.Auto)]
        internal static extern int RegEnumKeyEx(
          UIntPtr hKey,
          int dwIndex,
          StringBuilder lpName,
          out int lpcbName,
          int[] lpReserved,
          StringBuilder lpClass,
          int[] lpcbClass,
          long[] lpftLastWriteTime);

        [DllImport("advapi32.dll", EntryPoint = "RegSetValueEx", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(
          UIntPtr hKey,
          string lpSubKey,
          int reserved,
          int dwType,
          ref byte lpData,
          int cbData);

        /// <summary>
        /// The RegQueryValueEx aliases differ only in how the data buffer is marshaled, so each
        /// registry type can be read into a matching managed buffer.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx_Binary(
          UIntPtr hKey,
          string lpValueName,
          int[] lpReserved,
          ref int lpType,
          [Out] byte[] lpData,
          ref int lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx_Unicode(
          UIntPtr hKey,
          string lpValueName,
          int[] lpReserved,
          ref int lpType,
          StringBuilder lpData,
          ref int lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx_Dword(
          UIntPtr hKey,
          string lpValueName,
          int[] lpReserved,
          ref int lpType,
          ref int lpData,
          ref int lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx_CharArr(
          UIntPtr hKey,
          string lpValueName,
          int[] lpReserved,
          ref int lpType,
          [Out] char[] lpData,
          ref int lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx_QWord(
          UIntPtr hKey,
          string lpValueName,
          int[] lpReserved,
          ref int lpType,
          ref long lpData,
          ref int lpcbData);

        /// <summary>
        /// Returns UIntPtr.Zero when the open fails. A non-zero handle must be released with
        /// RegCloseKey by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static UIntPtr RegOpenKey(
          WOW64.RegHive hive,
          WOW64.RegView view,
          string key,
          bool writable)
        {
            UIntPtr r = UIntPtr.Zero;
            UIntPtr x = UIntPtr.Zero;
            int num = writable ? KEY_WRITE : KEY_READ;
            // Example: a read-only open with the 64-bit view gives 0x20019 | 0x100 = 0x20119.
            num |= (int)view;
            if (RegOpenKeyEx(new UIntPtr((uint)hive), key, 0U, num, out x) == 0 && x != UIntPtr.Zero)
                r = x;
            return r;
        }

        /// <summary>
        /// Only the subkey count is used. The value count goes into a local and is dropped, and -1
        /// signals that the query failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int RegGetSubKeyCount(UIntPtr hKey)
        {
            int num1 = 0;
            int num5 = 0;
            int num3 = RegQueryInfoKey(hKey, null, null, IntPtr.Zero, ref num1, null, null, ref num5, null, null, null,
                null);
            if (num3 != 0)
                return -1;
            return num1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] RegGetSubKeyNames(UIntPtr hKey)
        {
            int subKeyCount = RegGetSubKeyCount(hKey);
            // A failed count query becomes an empty result instead of a negative array size.
            if (subKeyCount == -1)
                subKeyCount = 0;
            string[] strArray = new string[subKeyCount];
            if (subKeyCount > 0)
            {
                // 256 characters covers a registry key name, which is limited to 255 characters.
                StringBuilder stringBuilder = new StringBuilder(256);
                for (int index = 0; index < subKeyCount; index++)
                {
                    int capacity = stringBuilder.Capacity;
                    // Enumeration stops at the first error, so later entries stay null. For
                    // example, with a count of 3 and a failure at index 1, the result is [name0,
                    // null, null].
                    if (RegEnumKeyEx(hKey, index, stringBuilder, out capacity, null, null, null, null) != 0)
                        break;
                    strArray[index] = stringBuilder.ToString();
                }
            }
            return strArray;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object RegGetValue(UIntPtr hKey, string name)
        {
            object obj = null;
            int type = 0;
            int size = 0;
            // A first call with a null buffer returns only the type and the needed size in bytes.
            // 234 (ERROR_MORE_DATA) is accepted because no buffer was given, and any other error
            // returns null.
            int num2 = RegQueryValueEx_Binary(hKey, name, null, ref type, null, ref size);
            if (num2 != 0 && num2 != 234)
                return obj;
            // The cases are the standard types: 1 REG_SZ, 2 REG_EXPAND_SZ, 3 REG_BINARY, 4
            // REG_DWORD, 5 REG_DWORD_BIG_ENDIAN (returned as raw bytes), 7 REG_MULTI_SZ and 11
            // REG_QWORD. Other types give null.
            switch (type)
            {
                case 1:
                    // size counts bytes and UTF-16 uses two per character, so size/2 characters
                    // includes the terminator.
                    StringBuilder stringBuilder = new StringBuilder(size / 2);
                    num2 = RegQueryValueEx_Unicode(hKey, name, null, ref type, stringBuilder, ref size);
                    obj = stringBuilder.ToString();
                    break;
                case 2:
                    StringBuilder stringBuilder2 = new StringBuilder(size / 2);
                    num2 = RegQueryValueEx_Unicode(hKey, name, null, ref type, stringBuilder2, ref size);
                    // Variables are expanded against the current process environment, not the
                    // environment of the user who owns the key.
                    obj = Environment.ExpandEnvironmentVariables(stringBuilder2.ToString());
                    break;
                case 3:
                case 5:
                    byte[] data = new byte[size];
                    num2 = RegQueryValueEx_Binary(hKey, name, null, ref type, data, ref size);
                    obj = data;
                    break;
                case 4:
                    int num3 = 0;
                    num2 = RegQueryValueEx_Dword(hKey, name, null, ref type, ref num3, ref size);
                    obj = num3;
                    break;
                case 7:
                    IList arrayList = new ArrayList();
                    // Splits the buffer on NUL characters. Tracing "a\0\0b\0\0" (length 6) gives
                    // "a" from index 0, an empty string at 2 (not the last character), "b" at 3,
                    // and skips the final terminator at 5. The result is ["a","","b"].
                    char[] chArray = new char[size / 2];
                    num2 = RegQueryValueEx_CharArr(hKey, name, null, ref type, chArray, ref size);
                    int start = 0;
                    int length = chArray.Length;
                    // If the second query fails, nothing is parsed and an empty array is returned.
                    while (num2 == 0 && start < length)
                    {
                        int index = start;
                        while (index < length && chArray[index] != '\0')
                            index++;
                        // A run with no terminator before the end of the buffer is still kept as
                        // the last string.
                        if (index >= length)
                            arrayList.Add(new string(chArray, start, length - start));
                        else if (index - start > 0)
                            arrayList.Add(new string(chArray, start, index - start));
                        else if (index != length - 1)
                            arrayList.Add(string.Empty);
                        start = index + 1;
                    }
                    string[] strArray = new string[arrayList.Count];
                    arrayList.CopyTo(strArray, 0);
                    obj = strArray;
                    break;
                case 11:
                    long num6 = 0;
                    num2 = RegQueryValueEx_QWord(hKey, name, null, ref type, ref num6, ref size);
                    obj = num6;
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Tests access by opening the key with the requested rights and closing it at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RegCanOpenKey(
          WOW64.RegHive hive,
          WOW64.RegView view,
          string key,
          bool writable)
        {
            UIntPtr num = RegOpenKey(hive, view, key, writable);
            if (num == UIntPtr.Zero)
                return false;
            RegCloseKey(num);
            return true;
        }

        /// <summary>
        /// Returns null if the key cannot be opened, if the value is missing, or if its type has no
        /// case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object RegGetValue(
          WOW64.RegHive hive,
          WOW64.RegView view,
          string key,
          string name)
        {
            object obj = null;
            UIntPtr num2 = RegOpenKey(hive, view, key, false);
            if (num2 == UIntPtr.Zero)
                return obj;
            obj = RegGetValue(num2, name);
            RegCloseKey(num2);
            return obj;
        }

        /// <summary>
        /// Returns an empty array when the key cannot be opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] RegGetSubKeyNames(
          WOW64.RegHive hive,
          WOW64.RegView view,
          string key)
        {
            string[] subKeyNames = new string[0];
            UIntPtr hKey = RegOpenKey(hive, view, key, false);
            if (hKey == UIntPtr.Zero)
                return subKeyNames;
            subKeyNames = RegGetSubKeyNames(hKey);
            RegCloseKey(hKey);
            return subKeyNames;
        }
    }
    /// <summary>
    /// Untyped ArrayList storage. Add accepts only Country, which is why the indexer's cast and
    /// ToArray's typed copy work. Remove and Contains rely on Country's Equals, and the internal
    /// constructor keeps creation inside the assembly.
    /// </summary>
    public class CountryListCollection : IEnumerable
    {
        private ArrayList countryList;
        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return countryList.Count;
            }
        }
        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the ArrayList.
        /// </summary>
        public Country this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Country)countryList[index];
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal CountryListCollection()
        {
            countryList = new ArrayList();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator GetEnumerator()
        {
            // The enumerator comes from the ArrayList, so changing the list while enumerating
            // throws InvalidOperationException.
            return countryList.GetEnumerator();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Country country)
        {
            countryList.Add(country);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            countryList.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(Country country)
        {
            // Removes only the first matching entry. Removing a country that is not present does
            // nothing.
            countryList.Remove(country);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(Country country)
        {
            return countryList.Contains(country);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Country[] ToArray()
        {
            // Builds a new Country[] each call, so changes to the returned array do not affect the
            // collection.
            return (Country[])countryList.ToArray(typeof(Country));
        }
    }
}
