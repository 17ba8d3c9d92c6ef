using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TrialRegistration
{
	internal partial class RegistrationClient
	{
		private string baseUrl;

		private string trialPath;

		private string registerPath;

		private string smsPath;

		private IxviVex.ActClass2 actHost;

		private IxviVex.ActClass_SMS smsHost;

		public IxviVex.Registration RegisterSync(IxviVex.Registration registration)
		{
			// Blocks on .Result, so a caller on the UI thread waits for the whole request.
			HttpResponseMessage response = k9x9vkWS94RyUyACi8.HttpApiClient.PostWithAuthHeader(this.baseUrl + this.trialPath, null, JsonConvert.SerializeObject(registration), StringTable.StringTable.WBPbIhuf66(75852), null, null).Result;
			if (response.IsSuccessStatusCode)
			{
				string text = response.Content.ReadAsStringAsync().Result;
				return JsonConvert.DeserializeObject<IxviVex.Registration>(text);
			}
			// A failed trial request is not an error to the caller: it gets its own object back,
			// marked as no trial with zero credits, so the trial ends rather than stays open.
			registration.isTrial = false;
			registration.trialExpiry = null;
			registration.trialCredits = new int?(0);
			return registration;
		}

		public async Task<IxviVex.Registration> FetchTrialAsync(string trialToken)
		{
			HttpResponseMessage response = await k9x9vkWS94RyUyACi8.HttpApiClient.GetResponse(this.baseUrl + this.trialPath + trialToken);
			if (response.IsSuccessStatusCode)
			{
				string text = response.Content.ReadAsStringAsync().Result;
				return JsonConvert.DeserializeObject<IxviVex.Registration>(text);
			}
			// A failure gives a fresh object marked no trial with zero credits, never null.
			IxviVex.Registration registration = new IxviVex.Registration();
			registration.isTrial = false;
			registration.trialExpiry = null;
			registration.trialCredits = new int?(0);
			return registration;
		}

		public async Task<IxviVex.Registration> RegisterAsync(IxviVex.Registration registration)
		{
			HttpResponseMessage response = await k9x9vkWS94RyUyACi8.HttpApiClient.PostWithAuthHeader(this.baseUrl + this.registerPath, null, JsonConvert.SerializeObject(registration), StringTable.StringTable.WBPbIhuf66(128440), null, null);
			// Unlike the trial calls, a failed registration returns null, so callers must check
			// for it.
			if (!response.IsSuccessStatusCode)
			{
				return null;
			}
			string text = response.Content.ReadAsStringAsync().Result;
			return JsonConvert.DeserializeObject<IxviVex.Registration>(text);
		}

		public async Task<string> SendSmsAsync(IxviVex.SmsRecord message)
		{
			HttpResponseMessage response = await k9x9vkWS94RyUyACi8.HttpApiClient.PostWithAuthHeader(this.baseUrl + this.smsPath, null, JsonConvert.SerializeObject(message), StringTable.StringTable.WBPbIhuf66(128476), null, null);
			if (!response.IsSuccessStatusCode)
			{
				// A failure returns a fixed reply string instead of throwing.
				return StringTable.StringTable.WBPbIhuf66(128512);
			}
			string text = response.Content.ReadAsStringAsync().Result;
			// The body must be a JSON string literal, not bare text.
			return JsonConvert.DeserializeObject<string>(text);
		}
	}
}
