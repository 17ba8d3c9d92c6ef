// RegClass.clsRegistry: the registry helper that 001, 002 and 003 call (its library is missing; written from the
// callers' GetStringValue/SetStringValue). Microsoft.Win32.Registry does the work; under Mono it is file-backed.
using Microsoft.Win32;

namespace RegClass
{
    public class clsRegistry
    {
        /// <summary>The value as text, or null when the key or value is missing.</summary>
        public string GetStringValue(RegistryKey hive, string subKey, string name)
        {
            using (RegistryKey key = hive.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? null : value.ToString();
            }
        }

        /// <summary>Writes the value, creating the key when needed.</summary>
        public void SetStringValue(RegistryKey hive, string subKey, string name, string value)
        {
            using (RegistryKey key = hive.CreateSubKey(subKey))
                key.SetValue(name, value, RegistryValueKind.String);
        }
    }
}
