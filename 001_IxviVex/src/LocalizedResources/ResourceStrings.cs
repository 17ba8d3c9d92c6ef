/*
 * Looks up localized strings from the resources embedded for this class, falling back to a
 * caller-supplied default.
 */
using System;
using System.Resources;

namespace LocalizedResources
{
    internal class ResourceStrings
    {
        private static ResourceManager _resourceManager;

        internal static string GetStringOrDefault(string psKey, string psDefault)
        {
            string sResult = string.Empty;
            try
            {
                // Lookup failures are swallowed, so an exception, a missing key (null) or an empty
                // string all return psDefault.
                sResult = Manager.GetString(psKey);

            }
            catch (Exception)
            {
            }

            return (sResult != null && sResult != string.Empty) ? sResult : psDefault;
        }

        private static ResourceManager Manager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager(typeof(ResourceStrings));
                    // Keys then match regardless of case.
                    _resourceManager.IgnoreCase = true;
                }

                return _resourceManager;
            }
        }
    }
}
