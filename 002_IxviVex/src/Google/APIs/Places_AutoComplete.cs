// IxviVex.Google.APIs.Places_AutoComplete: Google Places autocomplete (missing; written from ActPlugin.mnu_LookupAddress,
// frmAutocompleteResults and Addresses4act).
using System;
using System.Collections.Generic;
using IxviVex.Google.Models;

namespace IxviVex.Google.APIs
{
    public class Places_AutoComplete
    {
        public string API_Key { get; set; }
        /// <summary>Groups an autocomplete call and the details call that follows into one session.</summary>
        public string session_token { get; set; }
        /// <summary>Two-letter country code that the suggestions are limited to (empty: no limit).</summary>
        public string limit_to_country { get; set; }
        /// <summary>Metres around the location bias.</summary>
        public int radius { get; set; }
        public string Input { get; set; }
        public string language { get; set; }

        public static string new_uuid() { return Guid.NewGuid().ToString(); }

        /// <summary>The suggestions for Input (an empty list when there are none).</summary>
        public List<Prediction> SendRequest()
        {
            var response = Google_Request.Get("place/autocomplete/json", new Dictionary<string, string>
            {
                { "input", Input },
                { "key", API_Key },
                { "sessiontoken", session_token },
                { "components", string.IsNullOrEmpty(limit_to_country) ? null : "country:" + limit_to_country },
                { "radius", radius > 0 ? radius.ToString() : null },
                { "language", language },
            });
            return response.predictions ?? new List<Prediction>();
        }
    }
}
