// Settings of the add-on that name other machines (the Google web API address, the subscription API address):
// read from the host program's appSettings, else from this plug-in's own <dll>.config, else the given default.
using System.Configuration;

namespace IxviVex
{
    internal static class PluginSettings
    {
        public static string Get(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
            {
                try
                {
                    var own = ConfigurationManager.OpenExeConfiguration(typeof(PluginSettings).Assembly.Location).AppSettings.Settings[key];
                    if (own != null) value = own.Value;
                }
                catch (ConfigurationException) { }
            }
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
