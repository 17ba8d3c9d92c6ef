// IxviVex.Google.APIs.Geocoding: Google geocoding, an address to its places with latitude and longitude (the add-on's
// geocoding client is missing; written for Addresses4act's geocoding jobs).
using System.Collections.Generic;
using IxviVex.Google.Models;

namespace IxviVex.Google.APIs
{
    public class Geocoding
    {
        public string API_Key { get; set; }
        public string language { get; set; }

        public Geocoding(string API_Key) { this.API_Key = API_Key; }

        /// <summary>The places that match the address, best first (an empty list when none).</summary>
        public List<Place> SendRequest(string address)
        {
            return Google_Request.Get("geocode/json", new Dictionary<string, string>
            {
                { "address", address },
                { "key", API_Key },
                { "language", language },
            }).results ?? new List<Place>();
        }
    }
}
