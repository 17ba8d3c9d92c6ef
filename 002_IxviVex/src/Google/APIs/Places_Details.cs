// IxviVex.Google.APIs.Places_Details: Google place details (missing; written from ActPlugin.mnu_LookupAddress and Addresses4act).
using System.Collections.Generic;
using IxviVex.Google.Models;

namespace IxviVex.Google.APIs
{
    public class Places_Details
    {
        public string API_Key { get; set; }
        public string place_id { get; set; }
        public string session_token { get; set; }
        public string language { get; set; }

        public Places_Details(string API_Key) { this.API_Key = API_Key; }

        /// <summary>The place, or null when Google knows no place of that id.</summary>
        public Place SendRequest()
        {
            return Google_Request.Get("place/details/json", new Dictionary<string, string>
            {
                { "place_id", place_id },
                { "key", API_Key },
                { "sessiontoken", session_token },
                { "language", language },
            }).result;
        }
    }
}
