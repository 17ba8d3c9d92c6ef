// IxviVex.Google.Models.Google_Countries: a country's two-letter code for Google's "components=country:" filter
// (missing; written from ActPlugin.mnu_LookupAddress and Addresses4act). The countries are the framework's regions.
using System;
using System.Globalization;
using System.Linq;

namespace IxviVex.Google.Models
{
    public static class Google_Countries
    {
        /// <summary>The ISO two-letter code of a country given by name or by its two- or three-letter code; "" when unknown.</summary>
        public static string Get_CountryCode(string country)
        {
            if (string.IsNullOrWhiteSpace(country)) return "";
            country = country.Trim();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try { region = new RegionInfo(culture.Name); } catch (ArgumentException) { continue; }
                if (new[] { region.EnglishName, region.DisplayName, region.NativeName, region.TwoLetterISORegionName, region.ThreeLetterISORegionName }
                        .Any(n => string.Equals(n, country, StringComparison.OrdinalIgnoreCase)))
                    return region.TwoLetterISORegionName.ToLowerInvariant();
            }
            return "";
        }
    }
}
