/*
 * Sends an email by posting a JSON object with recipient, subject and body to a configured HTTP
 * endpoint, using Basic authentication built from a product Guid, and returns an empty string on a
 * success status or the posted JSON otherwise.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;

namespace IxviVex
{
    class EmailApi
    {
        public static Guid getCurrentAssemblyGuid()
        {
            string str = "00000000-0000-0000-0000-000000000000";
            return new Guid(str);
        }

        /// <summary>
        /// _BodyText must not be null, because Replace is called on it while the payload is built.
        /// </summary>
        public static async Task<string> SendEmail_ViaApi(string _To, string _Subject, string _BodyText, string productId)
        {
            // A blank or whitespace productId falls back to the fixed Guid; any other value must
            // parse as a Guid, or the constructor throws a FormatException before any request is
            // made.
            var productGuid = string.IsNullOrWhiteSpace(productId) ? getCurrentAssemblyGuid() : new Guid(productId);

            using (HttpClient http = new HttpClient())
            {
                // The address comes from the program's setting EmailApi_Url (App.config), if set.
                string url = System.Configuration.ConfigurationManager.AppSettings["EmailApi_Url"] ?? "https://static-api.example/?api%2F2024%2F02%2Femail";

                http.DefaultRequestHeaders.Accept.Clear();
                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The credential is only the Guid's hyphenated text, with no user:password pair,
                // encoded with the system default code page and then Base64.
                var __auth = Encoding.Default.GetBytes(productGuid.ToString());
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(__auth));

                // Double quotes in the body become single quotes; line breaks and tabs are escaped.
                string _QueryJson = Newtonsoft.Json.JsonConvert.SerializeObject(new { _To, _Subject, _BodyText = _BodyText.Replace("\"", "'") });

                var response = http.PostAsync(url, new StringContent(_QueryJson, Encoding.UTF8, "application/json")).Result;
                string responseContent = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    return ""; // do not report "success"
                }
                else
                {
                    return _QueryJson;
                }
            }
        } // END: SendEmail_ViaApi
    } // END: EmailApi
} // END: namespace IxviVex
