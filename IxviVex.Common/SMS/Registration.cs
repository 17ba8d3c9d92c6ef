// IxviVex.Registration: the trial account record that 003's trial REST client (TrialRegistration.RegistrationClient)
// sends and receives as JSON; no file held it. Its members are the ones the callers read and set.
using System;

namespace IxviVex
{
    public class Registration
    {
        public string email { get; set; }
        public string location { get; set; }
        public string name { get; set; }
        public string company { get; set; }
        public string trialToken { get; set; }
        public bool isTrial { get; set; }
        public DateTime? trialExpiry { get; set; }
        public int? trialCredits { get; set; }

        /// <summary>The trial's credits and expiry in one line, shown by the compose and settings forms.</summary>
        public string ToShortTrialString()
        {
            return string.Format("Trial: {0} credits, expires {1}", trialCredits ?? 0, trialExpiry.HasValue ? trialExpiry.Value.ToShortDateString() : "-");
        }

        public override string ToString()
        {
            return ToShortTrialString();
        }
    }
}
