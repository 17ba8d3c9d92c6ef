using System;

using CFG = Act.UI.Core.Resources.Strings;

namespace IxviVex
{
    /// <summary>
    ///   Provides information about Country
    /// </summary>
    public class Country
    {
        /// <summary>
        /// The constructor always overwrites this initial value.
        /// </summary>
        private int _CountryCode = 1; // US
        private string _Name;

        /// <summary>
        ///   Gets the numeric country code.
        /// </summary>
        /// <value>The country code.</value>
        public int CountryCode
        {
            get { return _CountryCode; }
        }

        /// <summary>
        ///   Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Gets the display text.
        /// </summary>
        /// <value>The display text.</value>
        public string Display
        {
            // The layout comes from a localized resource string, with the name as argument 0 and
            // the code as argument 1.
            get { return String.Format(CFG.COUNTRY, Name, CountryCode.ToString()); }
        }

        /// <summary>
        /// Internal, so only this assembly creates Country objects.
        /// </summary>
        internal Country(int countryCode, string name)
        {
            _CountryCode = countryCode;
            _Name = name;
        }

        /// <summary>
        /// See <see cref="Display"/>.
        /// </summary>
        /// <returns></returns>
        public override string ToString() { return String.Format(CFG.COUNTRY, Name, CountryCode.ToString()); }
    }
}
