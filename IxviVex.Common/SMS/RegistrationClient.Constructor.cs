// The missing constructor of 003's trial REST client (TrialRegistration/RegistrationClient.cs): its address is the
// application setting "TrialRegistration_Url" (the host's or the plug-in's config file). The trial, register and SMS
// paths were hidden texts of the constructor that is lost, so they are the settings "TrialRegistration_TrialPath",
// "TrialRegistration_RegisterPath" and "TrialRegistration_SmsPath" (empty when not set).
using System.Configuration;

namespace TrialRegistration
{
	internal partial class RegistrationClient
	{
		public RegistrationClient()
		{
			baseUrl = ConfigurationManager.AppSettings["TrialRegistration_Url"] ?? "";
			trialPath = ConfigurationManager.AppSettings["TrialRegistration_TrialPath"] ?? "";
			registerPath = ConfigurationManager.AppSettings["TrialRegistration_RegisterPath"] ?? "";
			smsPath = ConfigurationManager.AppSettings["TrialRegistration_SmsPath"] ?? "";
		}
	}
}
