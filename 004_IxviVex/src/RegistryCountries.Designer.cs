namespace IxviVex {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class RegistryCountries {
        
        private static global::System.Resources.ResourceManager resourceManager;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public RegistryCountries() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        private static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxviVex.RegistryCountries", typeof(RegistryCountries).Assembly);
                    resourceManager = temp;
                    resourceManager.IgnoreCase = true;
                }
                return resourceManager;
            }
        }

        internal static string GetResourcedName(string key, string name) {
            try {
                string tmp = ResourceManager.GetString(key);
 if(tmp!=null) if(tmp!="")
	name = tmp;				
            }
            catch(Exception) { }
            return name;
        }
    }
}
