// IxviVex.Properties.Resources: the add-on's resources (the .resx and its designer class are missing). Plainest form:
// the product's name, its web site, its logo (a blank placeholder) and K, the Google API key, which is the vendor's
// and not in this tree (empty: the local Places stand-in needs none).
using System.Drawing;

namespace IxviVex.Properties
{
    internal static class Resources
    {
        internal static string Product_Name { get { return "Addresses4Act"; } }
        internal static string Web_Site { get { return "https://vendor.example"; } }
        internal static string K { get { return PluginSettings.Get("Google_API_Key", ""); } }
        internal static Image Product_Logo { get { return new Bitmap(96, 48); } }
    }
}
