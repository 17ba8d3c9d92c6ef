// Sends one request to Google's web APIs and reads the JSON answer. The address of the web APIs is the setting
// "Google_API_BaseUrl" (PluginSettings), by default Google's own; a local stand-in (stubs/PlacesServer) answers the same.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using IxviVex.Google.Models;
using Newtonsoft.Json;

namespace IxviVex.Google.APIs
{
    internal static class Google_Request
    {
        public static string BaseUrl { get { return PluginSettings.Get("Google_API_BaseUrl", "https://maps.googleapis.com/maps/api/"); } }

        /// <summary>GETs <paramref name="path"/> with the non-empty parameters; throws when Google answers an error status.</summary>
        public static Google_Response Get(string path, IDictionary<string, string> parameters)
        {
            string query = string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            string url = BaseUrl.TrimEnd('/') + "/" + path + "?" + query;
            using (var client = new HttpClient())
            {
                string json = client.GetStringAsync(url).Result;
                Google_Response response = JsonConvert.DeserializeObject<Google_Response>(json);
                if (response == null || (response.status != "OK" && response.status != "ZERO_RESULTS"))
                    throw new Exception("Google " + path + ": " + (response == null ? "no answer" : response.status + " " + response.error_message));
                return response;
            }
        }
    }
}
