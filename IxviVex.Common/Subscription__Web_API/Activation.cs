// Subscription__Web_API.Models.Activation: the activation request and reply that the plug-ins exchange with the
// subscription web API as JSON (the API's model assembly is missing; fields from 001 SubscriptionChecker and
// 002 ActClass_Subscriptions.Activate_Subscription).
using System;

namespace Subscription__Web_API.Models
{
    public class Activation
    {
        public string company { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string serial_number { get; set; }
        public Guid product_id { get; set; }
        public string machine_id { get; set; }
        public string plugin_guid { get; set; }
        /// <summary>The signed licence text that the server hands back on success.</summary>
        public string atl { get; set; }
        public string error { get; set; }
    }
}
