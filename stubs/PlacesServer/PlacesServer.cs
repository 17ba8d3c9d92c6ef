// Stand-in for Google's web APIs that 002 (the address look-up add-on) calls, which can't be had here: Places
// autocomplete (.../place/autocomplete/json), place details (.../place/details/json) and geocoding (.../geocode/json),
// answered in those APIs' JSON shapes from a data file of places (places.json: Google place objects) that it searches.
//   - autocomplete: the places whose name and address hold every word of "input" (as the start of a word), limited
//     by "components=country:xx"; at most 5 predictions;
//   - details: the place with that "place_id" (NOT_FOUND otherwise);
//   - geocode: the places whose address (or name) holds every word of "address", best match first.
// No key is checked. Start: mono PlacesServer.exe --port N --data places.json; the add-on's setting
// Google_API_BaseUrl then is http://127.0.0.1:N/maps/api/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.PlacesServer
{
	public class PlacesServer : LocalServer
	{
		private List<JObject> places = new List<JObject>();

		/// <summary>The requests answered (path and query), in order.</summary>
		public readonly List<string> Requests = new List<string>();

		public static int Main(string[] args)
		{
			var server = new PlacesServer();
			return HttpHost.Run(args, "PlacesServer", server.Start, server.Stop);
		}

		/// <summary>Reads the places of the data file (places.json).</summary>
		protected override void Open()
		{
			places = JArray.Parse(File.ReadAllText(data)).Cast<JObject>().ToList();
		}

		protected override void Handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			var query = context.Request.QueryString;
			lock (Requests) Requests.Add(context.Request.Url.PathAndQuery);
			JObject answer;
			if (path.EndsWith("/place/autocomplete/json"))
				answer = Autocomplete(query["input"], query["components"]);
			else if (path.EndsWith("/place/details/json"))
				answer = Details(query["place_id"]);
			else if (path.EndsWith("/geocode/json"))
				answer = Geocode(query["address"]);
			else
			{
				HttpHost.Reply(context, 404, "text/plain", "not found");
				return;
			}
			HttpHost.Reply(context, 200, "application/json; charset=utf-8", answer.ToString(Formatting.None));
		}

		private JObject Autocomplete(string input, string components)
		{
			if (string.IsNullOrWhiteSpace(input)) return Status("INVALID_REQUEST", "input is missing");
			string country = components != null && components.StartsWith("country:") ? components.Substring(8) : null;
			var found = places.Where(p => country == null || string.Equals(Component(p, "country", "short_name"), country, StringComparison.OrdinalIgnoreCase))
				.Where(p => Matches(Words(input), Words(Text(p, true)))).Take(5)
				.Select(p => new JObject
				{
					["description"] = p.Value<string>("name") + ", " + p.Value<string>("formatted_address"),
					["place_id"] = p["place_id"],
					["structured_formatting"] = new JObject { ["main_text"] = p["name"], ["secondary_text"] = p["formatted_address"] },
					["types"] = p["types"] ?? new JArray(),
				}).ToList();
			return Results("predictions", found);
		}

		private JObject Details(string placeId)
		{
			JObject place = places.FirstOrDefault(p => p.Value<string>("place_id") == placeId);
			if (place == null) return Status("NOT_FOUND", "no place with that place_id");
			var answer = Status("OK", null);
			answer["result"] = place;
			return answer;
		}

		private JObject Geocode(string address)
		{
			if (string.IsNullOrWhiteSpace(address)) return Status("INVALID_REQUEST", "address is missing");
			List<string> asked = Words(address);
			var found = places.Where(p => Matches(asked, Words(Text(p, false))) || Matches(asked, Words(Text(p, true))))
				.OrderByDescending(p => Words(Text(p, false)).Count(w => asked.Contains(w)))
				.Select(p => (JObject)p.DeepClone()).ToList();
			foreach (JObject p in found) { p.Remove("name"); p.Remove("formatted_phone_number"); p.Remove("website"); }
			return Results("results", found);
		}

		/// <summary>Every word asked is the start of a word of the place.</summary>
		private static bool Matches(List<string> asked, List<string> words)
		{
			return asked.Count > 0 && asked.All(a => words.Any(w => w.StartsWith(a)));
		}

		/// <summary>The place's address (and name) with the long and short forms of each part.</summary>
		private static string Text(JObject place, bool withName)
		{
			var parts = new List<string> { place.Value<string>("formatted_address") };
			if (withName) parts.Add(place.Value<string>("name"));
			foreach (JObject c in place["address_components"] ?? new JArray())
			{
				parts.Add(c.Value<string>("long_name"));
				parts.Add(c.Value<string>("short_name"));
			}
			return string.Join(" ", parts);
		}

		private static List<string> Words(string text)
		{
			return (text ?? "").ToLowerInvariant().Split(" ,.;:/-'()".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
		}

		private static string Component(JObject place, string type, string form)
		{
			var c = (place["address_components"] ?? new JArray()).FirstOrDefault(x => (x["types"] ?? new JArray()).Values<string>().Contains(type));
			return c == null ? null : c.Value<string>(form);
		}

		private static JObject Results(string name, List<JObject> found)
		{
			var answer = Status(found.Count > 0 ? "OK" : "ZERO_RESULTS", null);
			answer[name] = new JArray(found);
			return answer;
		}

		private static JObject Status(string status, string message)
		{
			var answer = new JObject { ["status"] = status };
			if (message != null) answer["error_message"] = message;
			return answer;
		}
	}
}
