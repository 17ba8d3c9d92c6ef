// The JSON shapes of Google's Places (autocomplete, place details) and geocoding web API answers that the add-on reads
// (the add-on's Google models are missing; fields as those web APIs publish them, only the ones used here).
using System.Collections.Generic;
using System.Linq;

namespace IxviVex.Google.Models
{
    public class Structured_Formatting
    {
        public string main_text { get; set; }
    }

    /// <summary>One autocomplete suggestion.</summary>
    public class Prediction
    {
        public string description { get; set; }
        public string place_id { get; set; }
        public Structured_Formatting structured_formatting { get; set; }
        public override string ToString() { return description; }
    }

    public class Address_Component
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
    }

    /// <summary>A place: a place-details result or a geocoding result.</summary>
    public class Place
    {
        public string formatted_phone_number { get; set; }
        public string website { get; set; }
        public List<Address_Component> address_components { get; set; }
        public Geometry geometry { get; set; }

        /// <summary>The component of this type (e.g. "postal_code"), or null.</summary>
        public Address_Component Component(string type)
        {
            return address_components == null ? null : address_components.FirstOrDefault(c => c.types != null && c.types.Contains(type));
        }

        public string Long(string type) { var c = Component(type); return c == null ? null : c.long_name; }
        public string Short(string type) { var c = Component(type); return c == null ? null : c.short_name; }
    }

    /// <summary>The envelope of every answer: a status ("OK", "ZERO_RESULTS", or an error) and the results.</summary>
    public class Google_Response
    {
        public string status { get; set; }
        public string error_message { get; set; }
        public List<Prediction> predictions { get; set; }
        public Place result { get; set; }
        public List<Place> results { get; set; }
    }
}
